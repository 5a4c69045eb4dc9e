/*
 * Keeps a UI list of connected players and spawns colored tokens for them. OnPlayerAdded adds a
 * row showing the player's netId with a color dropdown and a button; clicking the button spawns a
 * game master or player prefab in the chosen color, owned by that player's connection. Spawned
 * objects are tracked per connection and rows per identity, and OnPlayerDisconnected destroys
 * both.
 */
using System.Collections.Generic;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpawnTokenUi : MonoBehaviour
{
    [Header("UI")]
    public GameObject playerInfoPrefab;
    public Transform playerListContainer;

    [Header("Prefabs")]
    public GameObject playerPrefab;
    public GameObject gmPrefab;


    //Связь между игроком и его миниатюрой
    private Dictionary<NetworkConnectionToClient, List<GameObject>> playerObjects = new Dictionary<NetworkConnectionToClient, List<GameObject>>();
    /// <summary>
    /// Rows are keyed by identity while spawned objects are keyed by connection; on disconnect both
    /// are found from the same connection.
    /// </summary>
    private Dictionary<NetworkIdentity, GameObject> playerUIElements = new Dictionary<NetworkIdentity, GameObject>();

    public void OnPlayerAdded(NetworkConnectionToClient conn)
    {
        AddPlayerToUI(conn.identity);
    }

    public void OnPlayerDisconnected(NetworkConnectionToClient conn)
    {
        // Without a connection and its identity neither dictionary can be matched, so nothing is
        // cleaned up in that case.
        if (conn == null || conn.identity == null)
        {
            Debug.LogWarning("Connection or identity is null in OnPlayerDisconnected");
            return;
        }

        // Удаляем объект игрока
        if (playerObjects.ContainsKey(conn))
        {
            foreach (var item in playerObjects[conn])
            {
                Destroy(item);
            }
            playerObjects.Remove(conn);
        }

        // Удаляем элемент UI игрока
        var playerIdentity = conn.identity;
        if (playerUIElements.ContainsKey(playerIdentity))
        {
            Destroy(playerUIElements[playerIdentity]);
            playerUIElements.Remove(playerIdentity);
        }
    }


    /// <summary>
    /// Each call instantiates a new row; for an identity already present, the stored reference is
    /// replaced and the earlier row stays in the container.
    /// </summary>
    public void AddPlayerToUI(NetworkIdentity playerId)
    {
        // Создаем UI-элемент с разметкой из префаба:
        GameObject playerInfo = Instantiate(playerInfoPrefab, playerListContainer);

        // Настраиваем компоненты префаба:
        playerInfo.GetComponentInChildren<Text>().text = playerId.netId.ToString(); // Имя игрока
        TMP_Dropdown colorDropdown = playerInfo.GetComponentInChildren<TMP_Dropdown>(); // Выпадающий список цветов

        // Создаем префаб игрока с выбранным цветом
        playerInfo.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            // The dropdown is read when the button is clicked, not when the row is built, so the
            // current choice is used.
            Color selectedColor = GetSelectedColor(colorDropdown);
            CreatePlayerPrefab(playerId, selectedColor);
        });

        // Сохраняем UI-элемент по playerId:
        playerUIElements[playerId] = playerInfo;


    }

    private Color GetSelectedColor(TMP_Dropdown colorDropdown)
    {
        // Index 0–6 maps to white, red, blue, yellow, green, magenta, black; for example index 3
        // gives yellow, and any other index falls back to white.
        switch (colorDropdown.value)
        {
            case 0: return Color.white;
            case 1: return Color.red;
            case 2: return Color.blue;
            case 3: return Color.yellow;
            case 4: return Color.green;
            case 5: return Color.magenta;
            case 6: return Color.black;
            default: return Color.white;
        }
    }


    public void CreatePlayerPrefab(NetworkIdentity playerId, Color color)
    {
        // Does nothing when the identity has no client connection.
        if (playerId.connectionToClient != null)
        {
            GameObject prefabToSpawn;
            PlayerData playerData = playerId.GetComponent<PlayerData>();

            if (playerData.isGameMaster)
            {
                prefabToSpawn = gmPrefab;
            }
            else
            {
                prefabToSpawn = playerPrefab;
            }

            // Создаем префаб игрока с выбранным цветом
            GameObject playerObject = Instantiate(prefabToSpawn, new Vector3(Random.Range(0, 5), Random.Range(0, 5), -0.1f), Quaternion.identity);
            // The color goes on the token before NetworkServer.Spawn; x and y are whole numbers 0
            // to 4 and z is -0.1.
            TokenController token = playerObject.GetComponent<TokenController>();
            token.NetworktokenColor = color;

            NetworkServer.Spawn(playerObject, playerId.connectionToClient);
            token.SetOwner(playerId);
            // netId is passed in the same string form that PlayerController's P key compares with
            // TokenController.playerId.
            token.SetPlayerIdForToken(playerId.netId.ToString());

            // Ассоциируем префаб с игроком по conn
            if (!playerObjects.ContainsKey(playerId.connectionToClient))
            {
                playerObjects[playerId.connectionToClient] = new List<GameObject>();
            }
            playerObjects[playerId.connectionToClient].Add(playerObject);

            Debug.Log($"Created playerObject for playerId: {playerId.netId}, isGameMaster: {playerData.isGameMaster}");
            Debug.Log($"PlayerObject NetworkIdentity: {playerObject.GetComponent<NetworkIdentity>().assetId}");
        }
    }
}
