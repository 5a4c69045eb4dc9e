/*
 * Game master panel for a Mirror scene: two buttons toggle the grid-generation and token-spawn
 * panels, a third saves the scene state, and AddMap spawns a map object owned by a given player.
 * Start wires the listeners, caches the toggle buttons' labels and hides the battle text and both
 * panels, so each panel starts in step with its false flag.
 */
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameMasterUi : NetworkBehaviour{
    [Header("Buttons")]
    public Button startBattleButton;
    public Button btnGeneratePanel;
    public Button btnSpawnTokenPanel;
    public Button btnLoadMap;
    
    [Header("Panels")]
    public GameObject generateGridPanel;
    public GameObject spawnTokenPanel;

    [Header("TextFields")]
    public TMP_Text battleState;
    public GameObject mapPrefab;

    [Header("Managers")]
    public GridTest gridTest;

    private SpawnTokenUi spawnToken;

    private bool _showHideTokenPanel = false;
    private bool _showHideGridPanel = false;

    private TMP_Text _btnGridText;
    private TMP_Text _btnTokenText;

    private void Awake()
    {
        gridTest = FindAnyObjectByType<GridTest>();
    }

    private void Start()
    {
        spawnToken = FindAnyObjectByType<SpawnTokenUi>();
        // Добавление слушателей кнопок
        btnGeneratePanel.onClick.AddListener(ShowAndHideGridPanel);
        btnSpawnTokenPanel.onClick.AddListener(ShowAndHideSpawnTokenPanel);
        btnLoadMap.onClick.AddListener(OnSaveButtonClicked);

        // Expects each toggle button's TMP_Text label to be its first child; these cached labels
        // swap between a close caption and an open caption on every toggle.
        _btnGridText = btnGeneratePanel.transform.GetChild(0).gameObject.GetComponent<TMP_Text>();
        _btnTokenText = btnSpawnTokenPanel.transform.GetChild(0).gameObject.GetComponent<TMP_Text>();

        battleState.enabled = false;

        generateGridPanel.SetActive(_showHideGridPanel);
        spawnTokenPanel.SetActive(_showHideTokenPanel);
    }

    private void ShowAndHideGridPanel()
    {
        _showHideGridPanel = !_showHideGridPanel;

        if (_showHideGridPanel)
        {
            _btnGridText.text = "Закрыть";
        }
        else
        {
            _btnGridText.text = "Создать сетку";
        }

        generateGridPanel.SetActive(_showHideGridPanel);
    }

    private void ShowAndHideSpawnTokenPanel()
    {
        _showHideTokenPanel = !_showHideTokenPanel;

        if (_showHideTokenPanel)
        {
            _btnTokenText.text = "Закрыть";
        } 
        else
        {
            _btnTokenText.text = "Создать Токены";
        }

        spawnTokenPanel.SetActive(_showHideTokenPanel);
    }

    public void AddMap(NetworkIdentity playerId)
    {
        // Integer Random.Range excludes its upper bound, so x and y are whole numbers from 0 to 4
        // at z 0; the object is spawned with the player's connection as owner before SetOwner runs
        // on its TokenController.
        GameObject map = Instantiate(mapPrefab, new Vector3(Random.Range(0, 5), Random.Range(0, 5), 0), Quaternion.identity);
        TokenController token = map.GetComponent<TokenController>();

        NetworkServer.Spawn(map, playerId.connectionToClient);
        token.SetOwner(playerId);
    }

    public void OnSaveButtonClicked()
    {
        // GridTest is looked up again on each click, and saving goes ahead only when it exists and
        // reports isServer; the file is sceneState.json under Application.persistentDataPath.
        gridTest = FindAnyObjectByType<GridTest>();
        if (gridTest != null && gridTest.isServer)
        {
            Debug.Log("Успех ли");
            gridTest.SaveSceneState(Application.persistentDataPath + "/sceneState.json");
        }
        else
        { 
            Debug.Log("Неуспех ибо " + (gridTest == null ? "gridTest is null" : "isServer = " + gridTest.isServer));
        }
    }
}
