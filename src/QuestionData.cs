using UnityEngine;

[System.Serializable]
public class QuestionData
{
    public string questionText;
    public string[] answers; // Если null, то это вопрос-заполнение
    public int correctAnswerIndex; // Для вопросов с выбором
}

[CreateAssetMenu(fileName = "QuizData", menuName = "Quiz/QuizData")]
public class QuizData : ScriptableObject
{
    public QuestionData[] questions;
}
