/*
 * Builds the prefabs, each kept out of the scene until instantiated, before the scene objects that
 * hold them in their fields, and calls StartHost on the network manager as the very last step.
 * Small helpers compose the objects: Make names, tags and parents a bare object, Btn adds a
 * captioned button, Thing a clickable object in the room, Piece a draggable networked prefab and
 * Avatar a networked player body. Fields are set just after AddComponent, which has already run
 * Awake on components of active scene objects, so scripts can count on those fields only from
 * Start, on the first frame after this method returns. SetField reaches fields that are private or
 * named by number through reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

// The game's start: in Unity the engine loads a scene, which is not written here. This builds, in code, the plainest
// scene that the scripts look up or bind, with the fields set as the editor would set them, then starts hosting,
// so that the host is the game master. Pictures are blank.
public static class SceneSetup
{
    /// <summary>
    /// The wall prefab's layer; the light's mask 1 &lt;&lt; 6 = 64 covers this layer only, so the
    /// door prefab, left on layer 0, is outside it.
    /// </summary>
    const int WallLayer = 6;

    /// <summary>
    /// Unity runs a static method with this attribute once at startup, after the first scene has
    /// loaded, with no instance needed.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void BuildScene()
    {
        Make("GMCam", null, "GMCam").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        // The player camera sits over the room built below at (-1111, -1111), far from the game
        // master camera at the origin; z = -10 puts both cameras in front of sprites at z = 0.
        Make("PlayerCam", null, "PlayerCam").AddComponent<Camera>().transform.position = new Vector3(-1111, -1111, -10);

        // Prefabs
        GameObject cell = Engine.Prefab("Cell");
        cell.AddComponent<SpriteRenderer>();
        cell.AddComponent<NetworkIdentity>();
        GameObject gridManager = Engine.Prefab("GridManager");
        gridManager.AddComponent<NetworkIdentity>();
        // GridTest gets the cell prefab itself, not a scene copy, so scene lookups never meet it
        // until it is instantiated.
        gridManager.AddComponent<GridTest>().cellPrefab = cell;

        // A wall or a door spans its local y from 0 to 1.9, so that WallManager's scale of distance / 1.9 reaches the end point
        GameObject wall = Piece(Engine.Prefab("Wall", "Wall"), new Vector2(0.2f, 1.9f), new Vector2(0, 0.95f));
        wall.layer = WallLayer;
        GameObject door = Piece(Engine.Prefab("Door", "Door"), new Vector2(0.2f, 1.9f), new Vector2(0, 0.95f));
        door.AddComponent<DoorController>();
        foreach (GameObject saveable in new[] { wall, door })
        {
            // prefabName keeps the plain name, "Wall" or "Door", while copies are named
            // "Wall(Clone)"; registering under "Prefabs/" + that name lets
            // Resources.Load("Prefabs/Wall") return this very prefab.
            saveable.AddComponent<SaveableObject>().prefabName = saveable.name;
            Engine.Resource("Prefabs/" + saveable.name, saveable);
        }
        GameObject map = Piece(Engine.Prefab("Map", "GMMap"), new Vector2(4, 4));
        GameObject gmToken = Piece(Engine.Prefab("GMToken", "GM"), Vector2.one);
        GameObject playerToken = Piece(Engine.Prefab("PlayerToken", "Player"), Vector2.one);
        playerToken.AddComponent<LightManager>().wallLayerMask = 1 << WallLayer;

        GameObject gameMaster = Avatar(Engine.Prefab("GameMaster", "GM"));
        WallManager wallManager = gameMaster.AddComponent<WallManager>();
        wallManager.linePrefab = wall;
        wallManager.doorPrefab = door;
        GameObject player = Avatar(Engine.Prefab("Player", "Player"));

        GameObject row = Engine.Prefab("PlayerRow");
        Make("Name", row.transform).AddComponent<Text>();
        // The seven colours keep this order, so dropdown index 0 is white and 6 is black.
        Make("Color", row.transform).AddComponent<TMP_Dropdown>().AddOptions(new List<string>
            { "Белый", "Красный", "Синий", "Жёлтый", "Зелёный", "Пурпурный", "Чёрный" });
        Btn("Create", row.transform, "Создать");

        // The game master's canvas
        Transform gmCanvas = Make("GMCanvas").transform;
        GameMasterUi gmUi = gmCanvas.gameObject.AddComponent<GameMasterUi>();
        gmUi.btnGeneratePanel = Btn("BtnGrid", gmCanvas, "Создать сетку");
        gmUi.btnSpawnTokenPanel = Btn("BtnTokens", gmCanvas, "Создать Токены");
        gmUi.btnLoadMap = Btn("BtnSaveMap", gmCanvas, "Сохранить карту");
        // localPlayer is read on each click, not here, where hosting has not started yet.
        Btn("BtnAddMap", gmCanvas, "Добавить карту").onClick.AddListener(() => gmUi.AddMap(NetworkClient.localPlayer));
        gmUi.battleState = Make("BattleState", gmCanvas).AddComponent<TextMeshProUGUI>();
        gmUi.mapPrefab = map;
        // One result text on the game master's canvas, shared by all four quiz panels below.
        TMP_Text quizResult = Make("QuizResult", gmCanvas).AddComponent<TextMeshProUGUI>();

        gmUi.generateGridPanel = Make("GridPanel", gmCanvas);
        GenerateGridUi gridUi = gmUi.generateGridPanel.AddComponent<GenerateGridUi>();
        gridUi.width = Make("Width", gmUi.generateGridPanel.transform).AddComponent<TMP_InputField>();
        gridUi.heigth = Make("Height", gmUi.generateGridPanel.transform).AddComponent<TMP_InputField>();
        gridUi.cellSize = Make("CellSize", gmUi.generateGridPanel.transform).AddComponent<TMP_InputField>();
        gridUi.generateButton = Btn("Generate", gmUi.generateGridPanel.transform, "Создать");

        gmUi.spawnTokenPanel = Make("TokenPanel", gmCanvas);
        SpawnTokenUi spawnToken = gmUi.spawnTokenPanel.AddComponent<SpawnTokenUi>();
        spawnToken.playerInfoPrefab = row;
        spawnToken.playerListContainer = Make("PlayerList", gmUi.spawnTokenPanel.transform).transform;
        spawnToken.playerPrefab = playerToken;
        spawnToken.gmPrefab = gmToken;

        CustomNetworkManager manager = Make("NetworkManager").AddComponent<CustomNetworkManager>();
        manager.gameMasterPrefab = gameMaster;
        manager.playerPrefab = manager.myplayerPrefab = player;
        manager.gridManagerPrefab = gridManager;
        manager.playerUIManager = spawnToken;
        manager.gmUI = gmUi;

        // The players' canvas
        Transform playerCanvas = Make("PlayerCanvas").transform;
        PlayerUI playerUi = playerCanvas.gameObject.AddComponent<PlayerUI>();
        playerUi.ImagePanel = Make("ImagePanel", playerCanvas);
        playerUi.image = Make("Hint", playerUi.ImagePanel.transform).AddComponent<RawImage>();
        playerUi.ImagePanel.AddComponent<ImagePanel>().closePanelBtn = Btn("CloseHint", playerUi.ImagePanel.transform, "Закрыть");
        // The nine pictures go into private fields hint1 to hint9; each blank texture is named
        // after its field, e.g. "hint3", so it can be told apart.
        for (int i = 1; i <= 9; i++) SetField(playerUi, "hint" + i, new Texture2D(1, 1) { name = "hint" + i });

        QuizData quiz = ScriptableObject.CreateInstance<QuizData>();
        // All four panels share this one QuizData; the second question sets no answers, so its
        // answers and correctAnswerIndex keep QuestionData's defaults.
        quiz.questions = new[]
        {
            new QuestionData { questionText = "Сколько будет 2 + 2?", answers = new[] { "3", "4", "5" }, correctAnswerIndex = 1 },
            new QuestionData { questionText = "Как зовут ведущего игры?" },
            new QuestionData { questionText = "Какого цвета небо?", answers = new[] { "Зелёное", "Голубое" }, correctAnswerIndex = 1 }
        };
        for (int i = 1; i <= 4; i++)
        {
            GameObject panel = Make("QuizPanel" + i, playerCanvas);
            // Deactivated before AddComponent, so QuizManager's Awake waits until the panel is
            // first shown, by which time every field set below is in place.
            panel.SetActive(false);
            QuizManager quizManager = panel.AddComponent<QuizManager>();
            quizManager.quizData = quiz;
            quizManager.gmCanvasText = quizResult;
            quizManager.questionText = Make("Question", panel.transform).AddComponent<TextMeshProUGUI>();
            quizManager.answerButtons = new[] { Btn("Answer1", panel.transform, ""), Btn("Answer2", panel.transform, ""), Btn("Answer3", panel.transform, "") };
            quizManager.inputField = Make("Answer", panel.transform).AddComponent<InputField>();
            quizManager.submitButton = Btn("Submit", panel.transform, "Ответить");
            quizManager.closeButton = Btn("QuizClose", panel.transform, "Закрыть");
            quizManager.resultText = Make("Result", panel.transform).AddComponent<TextMeshProUGUI>();
            // Panel i goes to playerUi's field named "QuizPanel" + i, e.g. QuizPanel3.
            SetField(playerUi, "QuizPanel" + i, panel);
        }

        // The players' room
        Transform room = Make("Room").transform;
        room.position = new Vector3(-1111, -1111);
        for (int i = 1; i <= 9; i++)
        {
            // Hint i lies at x = -1121 + 2i, from -1119 for Hint1 to -1103 for Hint9, two units
            // apart along y = -1105; its num matches i.
            Item item = Thing("Hint" + i, room, new Vector3(-1121 + 2 * i, -1105)).AddComponent<Item>();
            item.num = i;
            item.playerUI = playerUi;
        }
        for (int i = 1; i <= 4; i++)
        {
            // Quiz items stand three units apart, at x = -1117, -1114, -1111 and -1108, along y =
            // -1117.
            QuizItem item = Thing("Quiz" + i, room, new Vector3(-1120 + 3 * i, -1117)).AddComponent<QuizItem>();
            item.num = i;
            item.playerUI = playerUi;
        }
        // Unlike the door prefab, the room's door is a plain scene object: a DoorController with
        // the Door tag and a collider, but no NetworkIdentity or TokenController.
        Thing("RoomDoor", room, new Vector3(-1104, -1111), "Door").AddComponent<DoorController>();
        for (int i = 1; i <= 2; i++)
        {
            // Lights sit at x = -1114 and -1108; each also gets a TokenController, though no
            // NetworkIdentity.
            GameObject light = Thing("Light" + i, room, new Vector3(-1120 + 6 * i, -1108), "Light");
            light.AddComponent<Light2D>();
            light.AddComponent<TokenController>();
        }
        GameObject final = Thing("FinalMinigame", room, new Vector3(-1111, -1121));
        // FinalMinigame's teleportController is the TeleportController on its own object.
        final.AddComponent<FinalMinigame>().teleportController = final.AddComponent<TeleportController>();

        // The dropdown sample
        DropdownSample sample = Make("DropdownSample").AddComponent<DropdownSample>();
        SetField(sample, "text", Make("SampleText", sample.transform).AddComponent<TextMeshProUGUI>());
        SetField(sample, "dropdownWithoutPlaceholder", Make("DropdownA", sample.transform).AddComponent<TMP_Dropdown>());
        TMP_Dropdown withPlaceholder = Make("DropdownB", sample.transform).AddComponent<TMP_Dropdown>();
        // Only the placeholder dropdown starts at -1; the other keeps its default value.
        withPlaceholder.value = -1;
        SetField(sample, "dropdownWithPlaceholder", withPlaceholder);
        Btn("SampleButton", sample.transform, "Показать").onClick.AddListener(sample.OnButtonClick);

        // Called last, once every object above exists and every field that the scripts read has
        // been set.
        manager.StartHost();
    }

    /// <summary>
    /// A new object starts as a root of the scene; with a parent it moves under it, and children of
    /// a prefab, such as PlayerRow's, stay out of the scene along with it.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    static Button Btn(string name, Transform parent, string caption)
    {
        // The caption is a TextMeshPro child named "Text"; the Button is added last and returned
        // so callers can store it or add listeners.
        GameObject go = Make(name, parent);
        Make("Text", go.transform).AddComponent<TextMeshProUGUI>().text = caption;
        return go.AddComponent<Button>();
    }

    // Something in the world that the mouse can click
    static GameObject Thing(string name, Transform parent, Vector3 position, string tag = "Untagged")
    {
        GameObject go = Make(name, parent, tag);
        go.transform.position = position;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    // A token or map piece that the game master drags
    static GameObject Piece(GameObject prefab, Vector2 size, Vector2 offset = default)
    {
        prefab.AddComponent<SpriteRenderer>();
        BoxCollider2D box = prefab.AddComponent<BoxCollider2D>();
        box.size = size;
        box.offset = offset;
        prefab.AddComponent<NetworkIdentity>();
        prefab.AddComponent<TokenController>();
        return prefab;
    }

    static GameObject Avatar(GameObject prefab)
    {
        // Every avatar gets these four components; the game master's also receives a WallManager
        // after this returns.
        prefab.AddComponent<NetworkIdentity>();
        prefab.AddComponent<Rigidbody2D>();
        prefab.AddComponent<PlayerData>();
        prefab.AddComponent<PlayerController>();
        return prefab;
    }

    // What the editor sets in fields that the scripts keep private or name by number
    static void SetField(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}
