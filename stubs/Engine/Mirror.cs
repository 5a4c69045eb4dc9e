// Stand-in for Mirror in one process and one world (host mode): the server and every client share the same objects,
// so SyncVars need no copying and a Command or ClientRpc runs at once. There is no weaver: a Command's
// `NetworkConnectionToClient conn = null` stays null, and authority is not enforced.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mirror
{
    public class SyncVarAttribute : Attribute { public string hook; }
    public class CommandAttribute : Attribute { public bool requiresAuthority = true; }
    public class ClientRpcAttribute : Attribute { }
    public class ServerAttribute : Attribute { }
    public class ClientCallbackAttribute : Attribute { }

    public class NetworkConnectionToClient
    {
        public readonly int connectionId;
        public NetworkIdentity identity;
        internal readonly HashSet<NetworkIdentity> owned = new HashSet<NetworkIdentity>();
        internal NetworkConnectionToClient(int id) { connectionId = id; }
    }

    public class NetworkIdentity : Behaviour
    {
        internal bool spawned;
        public uint netId { get; internal set; }
        public uint assetId { get; internal set; }
        public NetworkConnectionToClient connectionToClient { get; private set; }
        public bool isServer => spawned && NetworkServer.active;
        /// <summary>
        /// Mirror sets isOwned on the client from server messages. Here it is computed from the
        /// current NetworkClient.connection, so switching that connection changes which objects
        /// count as owned.
        /// </summary>
        public bool isOwned => connectionToClient != null && connectionToClient == NetworkClient.connection;
        public bool isLocalPlayer => NetworkClient.connection?.identity == this;

        public void AssignClientAuthority(NetworkConnectionToClient conn)
        {
            connectionToClient = conn;
            conn.owned.Add(this);
        }

        public void RemoveClientAuthority()
        {
            connectionToClient?.owned.Remove(this);
            connectionToClient = null;
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity identity => GetComponent<NetworkIdentity>();
        public bool isServer => identity?.isServer == true;
        public bool isOwned => identity?.isOwned == true;
        public bool isLocalPlayer => identity?.isLocalPlayer == true;
        public NetworkConnectionToClient connectionToClient => identity?.connectionToClient;
        public virtual void OnStartServer() { }
    }

    public static class NetworkClient
    {
        public static bool active { get; internal set; }
        // The client whose view the typed input is.
        public static NetworkConnectionToClient connection { get; internal set; }
        public static NetworkIdentity localPlayer => connection?.identity;
    }

    public static class NetworkServer
    {
        public static bool active { get; internal set; }
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        static uint lastNetId;
        static int lastConnectionId = -1;

        internal static void Reset()
        {
            active = NetworkClient.active = false;
            NetworkClient.connection = null;
            connections.Clear();
            lastNetId = 0;
            lastConnectionId = -1;
        }

        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection = null)
        {
            var identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogError("Spawn: " + obj.name + " has no NetworkIdentity");
                return;
            }
            identity.netId = ++lastNetId;
            identity.spawned = true;
            if (ownerConnection != null) identity.AssignClientAuthority(ownerConnection);
            // Only OnStartServer runs. In host mode Mirror's Spawn also runs client-side start
            // callbacks such as OnStartClient, which this NetworkBehaviour does not declare.
            foreach (NetworkBehaviour behaviour in obj.components.OfType<NetworkBehaviour>().ToList()) behaviour.OnStartServer();
        }

        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            conn.identity = player.GetComponent<NetworkIdentity>();
            Spawn(player, conn);
            return true;
        }

        public static void Destroy(GameObject obj)
        {
            obj.GetComponent<NetworkIdentity>()?.RemoveClientAuthority();
            UnityEngine.Object.Destroy(obj);
        }

        public static void DestroyPlayerForConnection(NetworkConnectionToClient conn)
        {
            foreach (NetworkIdentity identity in conn.owned) UnityEngine.Object.Destroy(identity.gameObject);
            if (conn.identity != null) UnityEngine.Object.Destroy(conn.identity.gameObject);
        }

        // A client connects: its typed input is now the local one.
        internal static void Connect()
        {
            var conn = new NetworkConnectionToClient(++lastConnectionId);
            connections[conn.connectionId] = conn;
            NetworkClient.connection = conn;
            NetworkManager.singleton.OnServerAddPlayer(conn);
        }

        internal static void Disconnect(int connectionId)
        {
            NetworkConnectionToClient conn = connections[connectionId];
            connections.Remove(connectionId);
            if (NetworkClient.connection == conn) NetworkClient.connection = connections[0];
            NetworkManager.singleton.OnServerDisconnect(conn);
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton { get; private set; }
        public GameObject playerPrefab;
        public int numPlayers => NetworkServer.connections.Values.Count(c => c.identity != null);

        // The host's own client is the first connection.
        public void StartHost()
        {
            singleton = this;
            NetworkServer.active = NetworkClient.active = true;
            foreach (NetworkIdentity identity in FindObjectsOfType<NetworkIdentity>()) NetworkServer.Spawn(identity.gameObject);
            NetworkServer.Connect();
        }

        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn) =>
            NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab));

        public virtual void OnServerDisconnect(NetworkConnectionToClient conn) => NetworkServer.DestroyPlayerForConnection(conn);
    }
}
