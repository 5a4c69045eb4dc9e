using UnityEngine;

public class Item : MonoBehaviour
{
    public PlayerUI playerUI;
    public int num;

    void Start()
    {
        // Привязываем PlayerUI, если поле не заполнено в инспекторе
        if (playerUI == null)
        {
            playerUI = FindAnyObjectByType<PlayerUI>();
        }
    }

    void OnMouseDown()
    {
        playerUI.ActivateImagePanel(num);
    }
}
