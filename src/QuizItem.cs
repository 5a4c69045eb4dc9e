using UnityEngine;
using UnityEngine.UI;

public class QuizItem : MonoBehaviour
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

    // Метод, который срабатывает при клике на объект
    void OnMouseDown()
    {
        // Активируем UI-панель
        playerUI.ActivateQuizPanel(num);
        gameObject.SetActive(false);
    }
    
}
