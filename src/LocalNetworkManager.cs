/*
 * Keeps one persistent instance that starts Netcode as host or client and shows a debug menu.
 * StartHost and StartClient each create a MultiplayDataManager from the prefab first, then
 * subscribe a handler that logs the server start or a connected client ID. The OnGUI Host, Client
 * and Server buttons call NetworkManager directly, so they skip that setup. Once networking is
 * running, the menu shows only LoadMap.
 */
using Unity.Netcode;
using UnityEngine;

public class LocalNetworkManager : MonoBehaviour
{
    public const int MAX_PLAYER = 4;
    public static LocalNetworkManager Instance { get; private set; }

    public MultiplayDataManager MultiplayDataManagerPrefab;
    public MultiplayDataManager MultiplayDataManager;

    private void Awake()
    {
        // The first instance survives scene loads, and any later copy destroys its own GameObject,
        // so only one stays.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
        
    }

    public void StartHost()
    {
        MultiplayDataManager = Instantiate(MultiplayDataManagerPrefab);
        NetworkManager.Singleton.OnServerStarted += this.NetworkManager_OnServerStarted;
        NetworkManager.Singleton.StartHost();
      
    }
    public void StartClient()
    {
        MultiplayDataManager = Instantiate(MultiplayDataManagerPrefab);
        NetworkManager.Singleton.OnClientConnectedCallback += this.NetworkManager_OnClientConnectedCallback;
        NetworkManager.Singleton.StartClient();
        
    }

    public void LoadMap()
    {
      
    }

    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(10, 10, 300, 300));
        var networkManager = NetworkManager.Singleton;
        if (!networkManager.IsClient && !networkManager.IsServer)
        {
            if (GUILayout.Button("Host")) networkManager.StartHost();
            if (GUILayout.Button("Client")) networkManager.StartClient();
            if (GUILayout.Button("Server")) networkManager.StartServer();
        }
        else
        {
            if (GUILayout.Button("LoadMap"))
            {
                LoadMap();
            }
        }
        GUILayout.EndArea();

    }
    public void NetworkManager_OnClientConnectedCallback(ulong id)
    {
        // ID 0 is Netcode's server client ID, so only other clients are logged.
        if (id > 0)
        {
            Debug.Log(id);
        }
    }
    public void NetworkManager_OnServerStarted()
    {
        Debug.Log(0);
    }
}
