/*
 * Keeps one persistent instance that runs Netcode over a two-player Steam lobby. StartHost creates
 * the lobby and JoinLobby enters another's lobby unless its host locked it with the private toggle;
 * Steam's join request (an accepted invite or joining a friend's game) goes through JoinLobby;
 * entering either way starts Netcode (host for the owner, client otherwise), creates the
 * MultiplayDataManager from the prefab as LocalNetworkManager does and opens the lobby screen.
 * Members joining or leaving update SteamLobbyManager's entries; Leave ends it all.
 */
using MoreMountains.Tools;
using Steamworks;
using Steamworks.Data;
using Unity.Netcode;
using UnityEngine;

public class SteamNetworkManager : MonoBehaviour
{
    public const int MAX_PLAYER = 2;
    public static SteamNetworkManager Instance { get; private set; }

    public MultiplayDataManager MultiplayDataManagerPrefab;
    public MultiplayDataManager MultiplayDataManager;
    public bool isRank;
    public Lobby? currentLobby;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
            SteamMatchmaking.OnLobbyEntered += OnLobbyEntered;
            SteamMatchmaking.OnLobbyMemberJoined += OnLobbyMemberJoined;
            SteamMatchmaking.OnLobbyMemberLeave += OnLobbyMemberLeave;
            SteamFriends.OnGameLobbyJoinRequested += OnGameLobbyJoinRequested;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(Instance, this))
        {
            SteamMatchmaking.OnLobbyEntered -= OnLobbyEntered;
            SteamMatchmaking.OnLobbyMemberJoined -= OnLobbyMemberJoined;
            SteamMatchmaking.OnLobbyMemberLeave -= OnLobbyMemberLeave;
            SteamFriends.OnGameLobbyJoinRequested -= OnGameLobbyJoinRequested;
        }
    }

    public void StartHost()
    {
        // Entering the new lobby (OnLobbyEntered) starts the host.
        SteamMatchmaking.CreateLobbyAsync(MAX_PLAYER);
    }

    public void JoinLobby(Lobby lobby)
    {
        if (lobby.GetData("Lock") == "TRUE")
        {
            return;
        }
        lobby.Join();
    }

    private void OnGameLobbyJoinRequested(Lobby lobby, SteamId friend)
    {
        JoinLobby(lobby);
    }

    public void Leave()
    {
        if (currentLobby.HasValue)
        {
            currentLobby.Value.Leave();
        }
        currentLobby = null;
        NetworkManager.Singleton.OnClientConnectedCallback -= NetworkManager_OnClientConnectedCallback;
        NetworkManager.Singleton.Shutdown();
        if (MultiplayDataManager != null)
        {
            Destroy(MultiplayDataManager.gameObject);
        }
        MMSingleton<SteamLobbyManager>.Instance.Disconnected();
    }

    private void OnLobbyEntered(Lobby lobby)
    {
        currentLobby = lobby;
        bool host = (ulong)lobby.Owner.Id == (ulong)SteamClient.SteamId;
        if (host)
        {
            NetworkManager.Singleton.StartHost();
            NetworkManager.Singleton.OnClientConnectedCallback += NetworkManager_OnClientConnectedCallback;
        }
        else
        {
            NetworkManager.Singleton.StartClient();
        }

        MultiplayDataManager = Instantiate(MultiplayDataManagerPrefab);
        MultiplayDataManager.Initialize();

        SteamLobbyManager lobbyManager = MMSingleton<SteamLobbyManager>.Instance;
        lobbyManager.myClientId = NetworkManager.Singleton.LocalClientId;
        if (host && isRank)
        {
            lobbyManager.RankHostCreated();
        }
        else if (host)
        {
            lobbyManager.HostCreated();
        }
        else if (isRank)
        {
            lobbyManager.ConnectedAsClientRank();
        }
        else
        {
            lobbyManager.ConnectedAsClient();
        }
        RefreshMembers();
    }

    private void OnLobbyMemberJoined(Lobby lobby, Friend friend)
    {
        RefreshMembers();
    }

    private void NetworkManager_OnClientConnectedCallback(ulong id)
    {
        RefreshMembers();
    }

    // A client sends its entry to the host. The host lists the members once each has connected,
    // since RefleshPlayerToDic pairs the other member with the other connected client.
    private void RefreshMembers()
    {
        NetworkManager networkManager = NetworkManager.Singleton;
        if (!networkManager.IsServer || currentLobby.Value.MemberCount <= networkManager.ConnectedClients.Count)
        {
            MMSingleton<SteamLobbyManager>.Instance.RefleshPlayerToDic();
        }
    }

    private void OnLobbyMemberLeave(Lobby lobby, Friend friend)
    {
        // In a lobby of two, the member a client sees leave is its host.
        if (!NetworkManager.Singleton.IsServer)
        {
            Leave();
            return;
        }

        SteamLobbyManager lobbyManager = MMSingleton<SteamLobbyManager>.Instance;
        foreach (var item in lobbyManager.playerInfo)
        {
            if (item.Value.GetComponent<SteamLobbyPlayerInfo>().steamId == friend.Id)
            {
                NetworkManager.Singleton.DisconnectClient(item.Key);
            }
        }
        lobbyManager.RemovePlayerFromDic(friend.Id);
    }
}
