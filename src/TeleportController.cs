/*
 * Resets every token tagged Player to the origin on all clients; any client may trigger it because
 * the command requires no authority.
 */
using Mirror;
using UnityEngine;

public class TeleportController : NetworkBehaviour
{
    [Command(requiresAuthority = false)]
    public void CmdTeleportTokens()
    {
        Debug.Log("Called CmdTeleportTokens");
        PlayerController[] players = FindObjectsOfType<PlayerController>();
        foreach (var player in players)
        {
            if (player.gameObject.tag == "Player")
            {
                Debug.Log("Called CmdTeleportTokens on " + player.name);
                // The server only finds the tokens; each client moves its own copy through the
                // RPC.
                RpcTeleportToken(player.gameObject, new Vector3(0, 0, 0));
            }
        }
    }

    [ClientRpc]
    void RpcTeleportToken(GameObject token, Vector3 newPosition)
    {
        Debug.Log("Called RpcTeleportToken on " + token.name);
        token.transform.position = newPosition;
    }
}
