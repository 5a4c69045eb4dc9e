/*
 * Reads grid width, height and cell size from three input fields and asks the scene's GridTest to
 * build the grid when the button is clicked; Start fills the fields with the defaults 28, 17 and
 * 2.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GenerateGridUi : MonoBehaviour
{
    private GridTest _gridManager;

    public TMP_InputField width;
    public TMP_InputField heigth;
    public TMP_InputField cellSize;
    
    public Button generateButton;

    private void Start()
    {
        generateButton.onClick.AddListener(CreateGrid);

        width.text = "28";
        heigth.text = "17";
        cellSize.text = "2";
    }

    private void CreateGrid()
    {
        // Пошук GridManager у сцені
        _gridManager = FindAnyObjectByType<GridTest>();

        // Parsing runs before the GridTest check, so non-numeric text throws from Convert first;
        // cell size is parsed with the current culture's decimal separator.
        int xSize = System.Convert.ToInt32(width.text);
        int ySize = System.Convert.ToInt32(heigth.text);
        float cellS = (float)System.Convert.ToDouble(cellSize.text);

        // Перевірка, чи знайдено GridManager
        if (_gridManager != null)
        {
            // Викликаємо метод генерації сітки
            _gridManager.GenerateGridFromContextMenu(xSize, ySize, cellS);
        }
        else
        {
            Debug.LogError("GridManager not found!");
        }
    }
}
