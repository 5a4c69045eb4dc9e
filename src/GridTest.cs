/*
 * Builds a grid of cell prefabs on the server, spawns each cell over the network and keeps the
 * grid's width, height and cell size in sync variables. GetNearestCellCenter snaps a world
 * position to the closest cell using those synced values. SaveSceneState writes the grid size plus
 * the transform of each SaveableObject to a JSON file. LoadSceneState reads such a file, rebuilds
 * the grid and respawns each object from a prefab. OnStartServer runs that load from
 * sceneState.json in the persistent data folder.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using System.IO;

public class GridTest : NetworkBehaviour
{
    public GameObject cellPrefab;

    /// <summary>
    /// Synced to clients, so GetNearestCellCenter gives the same result on a client as on the
    /// server.
    /// </summary>
    [SyncVar] private int gridWidth;
    [SyncVar] private int gridHeight;
    [SyncVar] private float cellSize;

    [Command]
    public void CmdGenerateGridFromContextMenu(int width, int height, float size)
    {
        gridWidth = width;
        gridHeight = height;
        cellSize = size;

        GenerateGrid(width, height, size); // Генерация на сервере
    }

    public void GenerateGridFromContextMenu(int width, int height, float size)
    {
        // The command is sent only when isServer is true; otherwise only a warning is logged.
        if (isServer)
        {
            CmdGenerateGridFromContextMenu(width, height, size);
        }
        else
        {
            Debug.LogWarning("Only server can call this command.");
        }
    }

    private List<GameObject> gridCells = new List<GameObject>();

    private void GenerateGrid(int width, int height, float size)
    {
        ClearGrid();

        gridWidth = width;
        gridHeight = height;
        cellSize = size;

        // Rows first, then columns; with size 2, cell x=3, y=1 lands at (6, 2, 0).
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                Vector3 position = new Vector3(x * size, y * size, 0);

                GameObject cell = Instantiate(cellPrefab, position, Quaternion.identity, this.transform);

                Vector3 currentScale = cell.transform.localScale;
                // Scales the prefab's own x and y by cellSize so cells fill their spacing; z is
                // forced to 1.
                cell.transform.localScale = new Vector3(currentScale.x * cellSize, currentScale.y * cellSize, 1);

                if (isServer)
                {
                    // Spawning only on the server creates each cell on every client.
                    NetworkServer.Spawn(cell);
                }

                gridCells.Add(cell); // Добавляем в список
            }
        }
    }

    private void ClearGrid()
    {
        if (gridCells.Count > 0)
        {
            foreach (GameObject cell in gridCells)
            {
                // The server uses NetworkServer.Destroy so each cell is removed on clients as
                // well; elsewhere only the local copy is destroyed.
                if (isServer)
                {
                    NetworkServer.Destroy(cell); // Удаление на сервере
                }
                else
                {
                    Destroy(cell); // Удаление на клиенте
                }
            }

            gridCells.Clear(); // Очищаем список
        }
    }

    public Vector3 GetNearestCellCenter(Vector3 position)
    {
        // Rounds to the nearest multiple of cellSize; with cellSize 1 and width 5, (3.6, -2)
        // rounds to (4, -2), and the clamp turns y into 0, giving (4, 0, -0.1).
        int cellX = Mathf.RoundToInt(position.x / cellSize);
        int cellY = Mathf.RoundToInt(position.y / cellSize);

        int clampedX = Mathf.Clamp(cellX, 0, gridWidth - 1);
        cellY = Mathf.Clamp(cellY, 0, gridHeight - 1);

        return new Vector3(clampedX * cellSize, cellY * cellSize, -0.1f);
    }

    [System.Serializable]
    public class SceneState
    {
        public GridState gridState;
        public List<ObjectState> objectsStates = new List<ObjectState>();
    }

    [System.Serializable]
    public class GridState
    {
        public int width;
        public int height;
        public float cellSize;
    }

    [System.Serializable]
    public class ObjectState
    {
        public Vector3 position;
        public float angle;
        public float scale;
        public string prefabName;
    }

    
    [Server]
    public void SaveSceneState(string filePath)
    {
        SceneState sceneState = new SceneState
        {
            gridState = new GridState
            {
                width = gridWidth,
                height = gridHeight,
                cellSize = cellSize
            }
        };

        // Only the z rotation and the y scale are stored for each object.
        foreach (SaveableObject saveable in FindObjectsOfType<SaveableObject>())
        {
            var obj = saveable.gameObject;
            ObjectState objState = new ObjectState
            {
                position = obj.transform.position,
                angle = obj.transform.rotation.eulerAngles.z,
                scale = obj.transform.localScale.y,
                prefabName = saveable.prefabName
            };
            sceneState.objectsStates.Add(objState);
        }

        string json = JsonUtility.ToJson(sceneState);
        File.WriteAllText(filePath, json);
    }

    
    [Server]
    public void LoadSceneState(string filePath)
    {
        // With no file the method returns early and the current grid stays as it is.
        if (!File.Exists(filePath))
        {
            Debug.Log($"Файл не найден: {filePath}");
            return;
        }

        // Removes the existing cells before the saved grid is generated.
        ClearGrid();

        string json = File.ReadAllText(filePath);
        SceneState sceneState = JsonUtility.FromJson<SceneState>(json);

        GenerateGrid(
            sceneState.gridState.width,
            sceneState.gridState.height,
            sceneState.gridState.cellSize
        );

        foreach (var objState in sceneState.objectsStates)
        {
            // Each object is spawned with connectionToClient passed as its owning connection.
            CreateObject(objState.prefabName, objState.position, objState.angle, objState.scale, connectionToClient);
        }
    }


    [Server]
    private void CreateObject(string prefabName, Vector3 position, float angle, float scale, NetworkConnectionToClient conn = null)
    {
        // The saved name is looked up under Resources/Prefabs; an unknown name logs an error and
        // skips only that object.
        GameObject objectPrefab = Resources.Load<GameObject>("Prefabs/" + prefabName);
        if (objectPrefab == null)
        {
            Debug.LogError($"Префаб не найден: {prefabName}");
            return;
        }

        GameObject obj = Instantiate(objectPrefab, position, Quaternion.Euler(0, 0, angle));
        // Only y gets the saved scale; x and z keep the prefab's values, since only y was saved.
        obj.transform.localScale = new Vector3(obj.transform.localScale.x, scale, obj.transform.localScale.z);
        NetworkServer.Spawn(obj, conn);
    }

    public override void OnStartServer()
    {
        base.OnStartServer();

        string filePath = Application.persistentDataPath + "/sceneState.json";
        LoadSceneState(filePath);
    }
}
