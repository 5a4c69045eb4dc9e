/*
 * Deactivates its own GameObject when the assigned close button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

class ImagePanel : MonoBehaviour
{
    public Button closePanelBtn;
    void Start()
    {
        closePanelBtn.onClick.AddListener(DisablePanel);
    }
    void DisablePanel()
    {
        gameObject.SetActive(false);
    }
}
