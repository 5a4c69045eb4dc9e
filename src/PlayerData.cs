/*
 * Marks each player object as game master or not, synced to clients.
 */
using Mirror;
using UnityEngine;

public class PlayerData : NetworkBehaviour
{
    [SyncVar] public bool isGameMaster;
}
