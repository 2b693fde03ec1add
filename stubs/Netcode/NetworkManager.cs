// Stand-in for Unity Netcode for GameObjects (Unity.Netcode, Unity.Netcode.Components): one process, no transport.
// NetworkManager starts as host, client or server, spawns the scene's NetworkObjects, and counts clients;
// a remote client is added with the stand-in-only StubConnectClient. Rpcs are plain methods: they run where called.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }

        readonly Dictionary<ulong, NetworkClient> clients = new Dictionary<ulong, NetworkClient>();
        ulong lastClientId;

        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public ulong LocalClientId { get; private set; }
        /// <summary>
        /// Can be read on a client here, where it holds the client's own entry. The library throws
        /// when ConnectedClients is read anywhere but on the server.
        /// </summary>
        public IReadOnlyDictionary<ulong, NetworkClient> ConnectedClients => clients;
        public NetworkSceneManager SceneManager { get; } = new NetworkSceneManager();

        public event Action OnServerStarted;
        public event Action<ulong> OnClientConnectedCallback;

        void Awake()
        {
            Singleton = this;
        }

        void OnDestroy()
        {
            if (ReferenceEquals(Singleton, this))
            {
                Singleton = null;
            }
        }

        public bool StartHost() => Launch(true, true);
        public bool StartServer() => Launch(true, false);
        /// <summary>
        /// Connects at once with no server and spawns the scene's objects locally. The library's
        /// client waits for a server to approve it and to send its id.
        /// </summary>
        public bool StartClient() => Launch(false, true);

        bool Launch(bool server, bool client)
        {
            if (IsServer || IsClient)
            {
                Debug.LogWarning("NetworkManager is already running");
                return false;
            }
            IsServer = server;
            IsClient = client;
            // The server is client 0; a client gets the next id the (absent) server would give it.
            LocalClientId = server ? 0 : ++lastClientId;
            if (client)
            {
                clients[LocalClientId] = new NetworkClient();
            }
            foreach (NetworkObject o in FindObjectsOfType<NetworkObject>())
            {
                o.SetSpawned(true);
            }
            if (server)
            {
                OnServerStarted?.Invoke();
            }
            if (client)
            {
                OnClientConnectedCallback?.Invoke(LocalClientId);
            }
            return true;
        }

        // Stand-in only: a remote client connects to this server; returns its client id.
        public ulong StubConnectClient()
        {
            if (!IsServer)
            {
                throw new InvalidOperationException("Only a server accepts clients");
            }
            ulong id = ++lastClientId;
            clients[id] = new NetworkClient();
            OnClientConnectedCallback?.Invoke(id);
            return id;
        }

        public void DisconnectClient(ulong clientId)
        {
            if (!IsServer)
            {
                throw new InvalidOperationException("Only the server can disconnect clients");
            }
            clients.Remove(clientId);
        }

        public void Shutdown()
        {
            foreach (NetworkObject o in FindObjectsOfType<NetworkObject>(true))
            {
                o.SetSpawned(false);
            }
            clients.Clear();
            IsServer = false;
            IsClient = false;
            LocalClientId = 0;
        }
    }

    public class NetworkClient
    {
    }

    public class NetworkSceneManager
    {
        public delegate void SceneEventDelegate(SceneEvent sceneEvent);

        /// <summary>
        /// Never raised in this stub, which loads no scenes. The library raises it at each step of
        /// a scene load or unload.
        /// </summary>
        public event SceneEventDelegate OnSceneEvent;
    }

    public class SceneEvent
    {
        public SceneEventType SceneEventType;
    }

    /// <summary>
    /// Empty here, unlike the library's, which names each kind of scene event.
    /// </summary>
    public enum SceneEventType
    {
    }

    public class NetworkObject : MonoBehaviour
    {
        public bool IsSpawned { get; private set; }

        internal void SetSpawned(bool spawned)
        {
            if (IsSpawned == spawned)
            {
                return;
            }
            IsSpawned = spawned;
            foreach (NetworkBehaviour b in GetComponentsInChildren<NetworkBehaviour>(true))
            {
                if (spawned)
                {
                    b.OnNetworkSpawn();
                }
                else
                {
                    b.OnNetworkDespawn();
                }
            }
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsHost => NetworkManager != null && NetworkManager.IsHost;

        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
        public virtual void OnDestroy() { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }
}

namespace Unity.Netcode.Components
{
    // Keeps the transform in step across peers; in one process there is nothing to send.
    public class NetworkTransform : NetworkBehaviour
    {
        protected virtual bool OnIsServerAuthoritative() => true;
    }
}
