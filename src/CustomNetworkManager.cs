using Mirror;
using UnityEngine;

public class CustomNetworkManager : NetworkManager
{
    [Header("Prefabs")]
    public GameObject gameMasterPrefab;
    public GameObject myplayerPrefab;

    [Header("Managers")]
    public GameObject gridManagerPrefab;
    public SpawnTokenUi playerUIManager;
    public GameMasterUi gmUI;

    private PlayerData playerData;

    // script for adding player on server
    public override void OnServerAddPlayer(NetworkConnectionToClient conn)
    {
        GameObject player;
        if (numPlayers == 0)
        {
            // spawn game master
            Vector3 spawnPosition = new Vector3(0, 0, 0);
            Quaternion rotation = Quaternion.identity;
            player = Instantiate(gameMasterPrefab, spawnPosition, rotation);
            playerData = player.GetComponent<PlayerData>();
            playerData.isGameMaster = true; // set true before adding player for connection
            player.name = "GameMaster";

            NetworkServer.AddPlayerForConnection(conn, player);
            // Create the GridManager for the GameMaster only (when they are added)
            NetworkServer.Spawn(Instantiate(gridManagerPrefab), conn);
        }
        else
        {
            // spawn other players
            Vector3 spawnPosition = new Vector3(-1111, -1111, 0);
            Quaternion rotation = Quaternion.identity;
            player = Instantiate(playerPrefab, spawnPosition, rotation);
            playerData = player.GetComponent<PlayerData>();
            playerData.isGameMaster = false; // set false before adding player for connection
            player.name = $"Player_{numPlayers}";

            NetworkServer.AddPlayerForConnection(conn, player);
        }

        // call spawn interface token ui after all data is set
        playerUIManager.OnPlayerAdded(conn);
    }

    // called when a client disconnects
    public override void OnServerDisconnect(NetworkConnectionToClient conn)
    {
        base.OnServerDisconnect(conn);
        playerUIManager.OnPlayerDisconnected(conn);
    }
}
