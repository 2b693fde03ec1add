/*
 * Drives the lobby screens and the roster of lobby members for a Steam session. The connection
 * callbacks set isHost and connected, and the non-rank ones also switch from the menu to the lobby
 * panel and reset the ready and start buttons; the two Disconnected methods undo this. playerInfo
 * maps a netcode client id to a spawned SteamLobbyPlayerInfo panel under playerBox. AddPlayerToDic
 * and RefleshPlayerToDic fill it, RemovePlayerFromDic and the Disconnected methods empty it, and
 * UpdateClients sends it from the host to the clients. Ready state reaches the host by ServerRpc,
 * and CheckIfPlayersAllReady decides whether the start button is shown.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using Steamworks.Data;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SteamLobbyManager : MMSingleton<SteamLobbyManager>
{
    [SerializeField] private GameObject menu;
    [SerializeField] private GameObject lobby;
    [SerializeField] private GameObject search;
    [SerializeField] private GameObject playerBox;
    [SerializeField] private GameObject singlePlayerBox;
    [SerializeField] private GameObject readyBtn;
    [SerializeField] private GameObject notReadyBtn;
    [SerializeField] private GameObject startBtn;
    public LobbyMultiObjects lobbyMultiObjects;
    [SerializeField] private GameObject privateToggle;

    public bool connected;
    public bool inGame;
    public bool isHost; // ホストかクライアントか
    public ulong myClientId; // 自分のClientId記録用

    public void HostCreated()
    {
        menu.SetActive(false);
        lobby.SetActive(true);
        search.SetActive(false);

        // ボタン表示設定
        readyBtn.SetActive(true);
        notReadyBtn.SetActive(false);
        startBtn.SetActive(false);

        isHost = true;
        connected = true;

        // Lobbyの公開変更トグルを表示
        privateToggle.SetActive(true);
        // Writes "Lock" as TRUE to the current lobby, so a new host lobby starts locked, which
        // matches the toggle being set silently on the next line.
        PrivateToggleUpdate(true);
        privateToggle.GetComponent<Toggle>().SetIsOnWithoutNotify(true);
        // Listeners are cleared before adding one, so hosting more than once does not stack
        // PrivateToggleUpdate calls.
        privateToggle.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        privateToggle.GetComponent<Toggle>().onValueChanged.AddListener(PrivateToggleUpdate);

        EventSystem.current.SetSelectedGameObject(readyBtn);
    }

    /// <summary>
    /// The rank variants only set the flags and leave the UI alone.
    /// </summary>
    public void RankHostCreated()
    {
        isHost = true;
        connected = true;
    }

    public void ConnectedAsClient()
    {
        menu.SetActive(false);
        lobby.SetActive(true);
        search.SetActive(false);

        readyBtn.SetActive(true);
        notReadyBtn.SetActive(false);
        startBtn.SetActive(false);

        isHost = false;
        connected = true;

        // Lobbyの公開変更トグルを非表示
        privateToggle.SetActive(false);

        EventSystem.current.SetSelectedGameObject(readyBtn);
    }

    public void ConnectedAsClientRank()
    {
        isHost = false;
        connected = true;
    }

    public void Disconnected()
    {
        playerInfo.Clear();

        if (playerBox != null)
        {
            // Unity defers Destroy to the end of the frame, so destroying children inside this
            // loop does not disturb the iteration.
            foreach (Transform box in playerBox.transform)
            {
                Destroy(box.gameObject);
            }
        }

        // Lobby UI の制御（非ランクモード／ランクモード共通）
        if (menu != null) menu.SetActive(true);
        if (lobby != null) lobby.SetActive(false);

        isHost = false;
        connected = false;
    }

    public void DisconnectedRankWaitCancel()
    {
        playerInfo.Clear();

        if (playerBox != null)
        {
            foreach (Transform box in playerBox.transform)
            {
                Destroy(box.gameObject);
            }
        }

        isHost = false;
        connected = false;
    }

    /// <summary>
    /// Keyed by netcode client id; each value is a panel that carries steamId, steamName and
    /// isReady.
    /// </summary>
    public Dictionary<ulong, GameObject> playerInfo = new Dictionary<ulong, GameObject>();

    public void AddPlayerToDic(ulong clientId, ulong steamId, string steamName)
    {
        // In rank mode no roster panels are kept.
        if (SteamNetworkManager.Instance.isRank)
        {
            return;
        }
        if (!playerInfo.ContainsKey(clientId))
        {
            SteamLobbyPlayerInfo panel = Instantiate(singlePlayerBox, playerBox.transform).GetComponent<SteamLobbyPlayerInfo>();
            panel.steamId = steamId;
            panel.steamName = steamName;
            playerInfo.Add(clientId, panel.gameObject);
            lobbyMultiObjects.DisplayUpdate();
        }
    }

    public void RemovePlayerFromDic(ulong steamId)
    {
        GameObject remove = null;
        ulong removeKey = 99;
        // Every entry is checked, so if two panels share a steamId, the last match wins.
        foreach (var item in playerInfo)
        {
            if (item.Value.GetComponent<SteamLobbyPlayerInfo>().steamId == steamId)
            {
                remove = item.Value;
                removeKey = item.Key;
            }
        }


        // If no panel matched, removeKey stays 99 and playerInfo is left unchanged; the
        // multiPlayerDatas lookup below still runs with that key.
        if (removeKey != 99)
        {
            playerInfo.Remove(removeKey);
        }
        // Drops the first entry whose PlayerID equals the removed client id, so the shared player
        // data stays in step with the roster.
        if (SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas.Exists((a) => a.PlayerID == removeKey))
        {
            SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas.Remove(SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas.Find((a) => a.PlayerID == removeKey));
        }
        if (remove != null)
        {
            Destroy(remove);
        }
        // Null-conditional, so the refresh is skipped when lobbyMultiObjects is unset.
        lobbyMultiObjects?.DisplayUpdate();
    }

    public void ReadyBtn(bool ready)
    {
        // Sends myClientId with the flag, so it must already be recorded.
        SteamNetworkTransmission.Instance.IsTheClientReadyServerRpc(ready, myClientId);
    }

    // Hostからの確認送信
    public bool CheckIfPlayersAllReady()
    {
        // Returns true only when every panel is ready and there are exactly two. For example, one
        // ready player gives false and leaves the button as it is. Two players with the first not
        // ready hides the button and gives false. An empty roster gives false.
        bool allReady = false;
        foreach (var info in playerInfo)
        {
            if (!info.Value.GetComponent<SteamLobbyPlayerInfo>().isReady)
            {
                startBtn.SetActive(false);
                return false;
            }
            if (playerInfo.Count == 2)
            {
                startBtn.SetActive(true);
                allReady = true;

            }
        }
        return allReady;
    }

    public void UpdateClients()
    {
        if (SteamNetworkManager.Instance.isRank)
        {
            return;
        }
        foreach (var playerData in playerInfo)
        {
            var item = playerData.Value.GetComponent<SteamLobbyPlayerInfo>();
            // Sends one RPC per entry so that clients can rebuild the host's roster.
            SteamNetworkTransmission.Instance.UpdatePlayerInfoClientRpc(playerData.Key, item.steamId, item.steamName);
        }
    }

    public void StartMap()
    {
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void SetMenu(GameObject menuG, GameObject lobbyG, GameObject playerBoxG, GameObject ready, GameObject noready, GameObject start, LobbyMultiObjects lobbyMultiObjectsG)
    {
        menu = menuG;
        lobby = lobbyG;
        playerBox = playerBoxG;
        readyBtn = ready;
        notReadyBtn = noready;
        startBtn = start;
        lobbyMultiObjects = lobbyMultiObjectsG;
    }

    public void DestroyPlayerBox()
    {
    }

    public void RefleshPlayerToDic()
    {
        // Clients do not build the roster themselves; they send their SteamId, display name and
        // client id to the server.
        if (!NetworkManager.Singleton.IsServer)
        {
            SteamNetworkTransmission.Instance.AddToDicServerRpc(
                Steamworks.SteamClient.SteamId,
                SaveDataManager.Instance.GetSaveNameOrSteamName(),
                NetworkManager.Singleton.LocalClientId
            );

            return;
        }

        if (SteamNetworkManager.Instance.isRank)
        {
            return;
        }

        // The host walks the Steam lobby members and pairs each one with a netcode client id.
        foreach (Steamworks.Friend member in SteamNetworkManager.Instance.currentLobby.Value.Members)
        {
            ulong clientId;

            if ((ulong)Steamworks.SteamClient.SteamId == member.Id)
            {
                clientId = NetworkManager.Singleton.LocalClientId;
            }
            else
            {
                // A member who is not the local user gets the first connected client id other than
                // the host's; First throws if no such client is connected, and the ContainsKey
                // check below keeps one panel per id.
                clientId = System.Linq.Enumerable.First(NetworkManager.Singleton.ConnectedClients, (a) => a.Key != NetworkManager.Singleton.LocalClientId).Key;
            }

            if (!playerInfo.ContainsKey(clientId))
            {
                SteamLobbyPlayerInfo panel = Instantiate(singlePlayerBox, playerBox.transform).GetComponent<SteamLobbyPlayerInfo>();
                panel.steamId = member.Id;
                panel.steamName = member.Name;
                playerInfo.Add(clientId, panel.gameObject);
            }
        }
        lobbyMultiObjects.DisplayUpdate();
    }

    public void PrivateToggleUpdate(bool value)
    {
        if (SteamNetworkManager.Instance.currentLobby.HasValue)
        {
            Lobby lobby = SteamNetworkManager.Instance.currentLobby.Value;
            // The lobby data is stored as the string "TRUE" or "FALSE".
            lobby.SetData("Lock", value ? "TRUE" : "FALSE");
        }
        else
        {
            // With no current lobby, the toggle is flipped back silently so it does not show a
            // setting that was never applied.
            privateToggle.GetComponent<Toggle>().SetIsOnWithoutNotify(!value);
        }
    }
}
