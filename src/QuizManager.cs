using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuizManager : MonoBehaviour
{
    public TMP_Text questionText; // Текст вопроса
    public TMP_Text gmCanvasText; // Текст для вывода рузельтата итогового 
    public Button[] answerButtons; // Кнопки для вариантов ответа
    public InputField inputField; // Поле для ввода ответа
    public Button submitButton; // Кнопка для отправки ответа
    public Button closeButton; // Кнопка для закрытия панели
    public TMP_Text resultText; // Текст для вывода результата

    public QuizData quizData; // Вопросы

    private int currentQuestionIndex = 0;
    private int correctAnswersCount = 0;

    void Start()
    {
        // Устанавливаем все UI-элементы как неактивные в начале
        SetAllUiElementsActive(false);

        // Инициализация и загрузка первого вопроса
        currentQuestionIndex = 0;
        ShowQuestion();
    }

    // Метод для переключения активности всех UI-элементов
    private void SetAllUiElementsActive(bool isActive)
    {
        // Устанавливаем активность для всех UI-элементов
        if (questionText != null) questionText.gameObject.SetActive(isActive);
        foreach (var button in answerButtons)
        {
            if (button != null) button.gameObject.SetActive(isActive);
        }
        if (inputField != null) inputField.gameObject.SetActive(isActive);
        if (submitButton != null) submitButton.gameObject.SetActive(isActive);
        if (resultText != null) resultText.gameObject.SetActive(isActive);

        // Кнопка закрытия также получает обработчик нажатия
        closeButton.gameObject.SetActive(isActive);
        closeButton.onClick.AddListener(ClosePanel);
    }

    public void ShowQuestion()
    {
        // Поле ввода и кнопка отправки видны только у вопроса на заполнение
        if (inputField != null) inputField.gameObject.SetActive(false);
        if (submitButton != null) submitButton.gameObject.SetActive(false);

        if (currentQuestionIndex < quizData.questions.Length)
        {
            // Отобразить только текстовый вопрос
            if (questionText != null)
            {
                questionText.text = quizData.questions[currentQuestionIndex].questionText;
                questionText.gameObject.SetActive(true); // Сделаем его видимым
            }

            // Сначала скрываем все кнопки
            foreach (var button in answerButtons)
            {
                if (button != null) button.gameObject.SetActive(false);
            }

            if (quizData.questions[currentQuestionIndex].answers != null)
            {
                // Вопрос с множественными вариантами ответа
                for (int i = 0; i < quizData.questions[currentQuestionIndex].answers.Length; i++)
                {
                    if (i < answerButtons.Length && answerButtons[i] != null)
                    {
                        // Появляется кнопка с ответом
                        answerButtons[i].GetComponentInChildren<TMP_Text>().text = quizData.questions[currentQuestionIndex].answers[i];
                        answerButtons[i].gameObject.SetActive(true); // Сделаем кнопку видимой

                        int index = i; // Захватываем индекс для замыкания
                        answerButtons[i].onClick.RemoveAllListeners();
                        answerButtons[i].onClick.AddListener(() => OnAnswerClicked(index));
                    }
                }
            }
            else
            {
                // Вопрос на заполнение
                if (inputField != null && submitButton != null)
                {
                    inputField.gameObject.SetActive(true); // Поле ввода становится видимым
                    submitButton.gameObject.SetActive(true); // Кнопка отправки становится видимой
                    submitButton.onClick.RemoveAllListeners();
                    submitButton.onClick.AddListener(OnSubmitButton);
                }
            }
        }
        else
        {
            resultText.text = "Тест завершен! Правильных ответов: " + correctAnswersCount + " из " + quizData.questions.Length;
            gmCanvasText.text = correctAnswersCount + " из " + quizData.questions.Length;

            resultText.gameObject.SetActive(true); // Выводим результат
            if (questionText != null) questionText.gameObject.SetActive(false); // Скрываем вопрос
            foreach (var button in answerButtons)
            {
                if (button != null) button.gameObject.SetActive(false); // Скрываем кнопки
            }

            closeButton.gameObject.SetActive(true);
        }
    }

    public void OnAnswerClicked(int index)
    {
        if (index == quizData.questions[currentQuestionIndex].correctAnswerIndex)
        {
            correctAnswersCount++;
        }
        currentQuestionIndex++;
        ShowQuestion();
    }

    public void OnSubmitButton()
    {
        currentQuestionIndex++;
        ShowQuestion();
    }

    private void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
