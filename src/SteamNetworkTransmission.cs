/*
 * Carries the Steam lobby's messages. A client's ready state reaches the host's lobby entries,
 * and a client's own entry reaches the host; the host's entries and player data reach the
 * clients.
 */
using MoreMountains.Tools;
using Unity.Netcode;
using UnityEngine;

public class SteamNetworkTransmission : NetworkBehaviour
{
    public static SteamNetworkTransmission Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    [ServerRpc(RequireOwnership = false)]
    public void IsTheClientReadyServerRpc(bool ready, ulong clientId)
    {
        SteamLobbyManager lobbyManager = MMSingleton<SteamLobbyManager>.Instance;
        if (lobbyManager.playerInfo.TryGetValue(clientId, out GameObject box))
        {
            SteamLobbyPlayerInfo info = box.GetComponent<SteamLobbyPlayerInfo>();
            info.isReady = ready;
            info.readyImage.gameObject.SetActive(ready);
        }

        // Only the host starts the game.
        if (IsServer)
        {
            lobbyManager.CheckIfPlayersAllReady();
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void AddToDicServerRpc(ulong steamId, string steamName, ulong clientId)
    {
        // RefleshPlayerToDic on a client sends this, so only the host handles it.
        if (!IsServer)
        {
            return;
        }

        SteamLobbyManager lobbyManager = MMSingleton<SteamLobbyManager>.Instance;
        lobbyManager.RefleshPlayerToDic();
        if (lobbyManager.playerInfo.TryGetValue(clientId, out GameObject box))
        {
            // The client's save name replaces its Steam name.
            box.GetComponent<SteamLobbyPlayerInfo>().steamName = steamName;
        }
        lobbyManager.UpdateClients();
    }

    [ClientRpc]
    public void UpdatePlayerInfoClientRpc(ulong clientId, ulong steamId, string steamName)
    {
        SteamLobbyManager lobbyManager = MMSingleton<SteamLobbyManager>.Instance;
        lobbyManager.AddPlayerToDic(clientId, steamId, steamName);
        if (lobbyManager.playerInfo.TryGetValue(clientId, out GameObject box))
        {
            SteamLobbyPlayerInfo info = box.GetComponent<SteamLobbyPlayerInfo>();
            info.steamId = steamId;
            info.steamName = steamName;
        }
    }

    [ClientRpc]
    public void ChangeDataClientRpc(ulong clientId, int model, int spinner, int anim, int accessory,
        string playerName, int point, int rank)
    {
        // The host keeps its list through MultiplayDataManager's OnSetData.
        if (IsServer)
        {
            return;
        }

        var datas = SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas;
        int index = datas.FindIndex((a) => a.PlayerID == clientId);
        MultiplayDataManager.MultiPlayerData data = index < 0 ? new MultiplayDataManager.MultiPlayerData { PlayerID = clientId } : datas[index];
        data.modelId = model;
        data.spinnerId = spinner;
        data.animId = anim;
        data.accessoryId = accessory;
        data.PlayerName = playerName;
        data.Point = point;
        data.Rank = rank;
        if (index < 0)
        {
            datas.Add(data);
        }
        else
        {
            datas[index] = data;
        }

        if (MMSingleton<SteamLobbyManager>.Instance.lobbyMultiObjects != null)
        {
            MMSingleton<SteamLobbyManager>.Instance.lobbyMultiObjects.DisplayUpdate();
        }
    }
}
