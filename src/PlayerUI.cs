/*
 * Shows hint images and quiz panels by number: ActivateImagePanel puts one of nine hint textures
 * on the RawImage and opens the image panel, and ActivateQuizPanel opens one of four quiz panels
 * and asks its QuizManager for a question.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour
{
                        //панель с подсказками
    public GameObject ImagePanel;
    public RawImage image;
    // ссылки на текстуры с подсказками
    public Texture2D hint1;
    public Texture2D hint2;
    public Texture2D hint3;
    public Texture2D hint4;
    public Texture2D hint5;
    public Texture2D hint6;
    public Texture2D hint7;
    public Texture2D hint8;
    public Texture2D hint9;


                         //панели с вопросами
    public GameObject QuizPanel1; // ссылка (переменная) на панель с вопросами
    public GameObject ImagePanel3;
    public GameObject ImagePanel4;
    public GameObject QuizPanel2;
    public GameObject QuizPanel3;
    public GameObject QuizPanel4;

    private void Start()
    {
        // Only the image panel and the first quiz panel are hidden at start; the others keep their
        // scene state.
        ImagePanel.SetActive(false);

        QuizPanel1.SetActive(false);
    }



    public void ActivateImagePanel(int num)
    {
        switch (num)
        {
            case 1:
                image.texture = hint1;
                break;
            case 2:
                image.texture = hint2;
                break;
            case 3:
                image.texture = hint3;
                break;
            case 4:
                image.texture = hint4;
                break;
            case 5:
                image.texture = hint5;
                break;
            case 6:
                image.texture = hint6;
                break;
            case 7:
                image.texture = hint7;
                break;
            case 8:
                image.texture = hint8;
                break;
            case 9:
                image.texture = hint9;
                break;
            // Numbers outside 1–9 return without changing the texture or opening the panel.
            default:
                return;
        }

        ImagePanel.SetActive(true);
    }



    public void ActivateQuizPanel(int num)
    { 
        // Numbers outside 1–4 map to null and do nothing; a matched panel must carry a QuizManager
        // component.
        var obj = num switch
        {
            1 => QuizPanel1,
            2 => QuizPanel2,
            3 => QuizPanel3,
            4 => QuizPanel4,
            _ => null
        };

        if (obj != null)
        {
            obj.SetActive(true);
            obj.GetComponent<QuizManager>().ShowQuestion();
        }
    }
}
