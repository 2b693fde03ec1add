/*
 * Keeps the shared player bookkeeping for a Netcode for GameObjects session: a state or seat index
 * per client, a compact game id per client, and each player's cosmetic and score data. Clients
 * send changes through server RPCs, which raise OnChangeState or OnSetData. After Initialize, the
 * server's own handlers apply those changes to its maps and list and push the results out through
 * client RPCs, which non-server clients apply to their own copies. Game ids are renumbered 0 to
 * n-1 in ascending client id order after each join or removal, so peers holding the same key set
 * get the same ids. Each change also asks the Steam lobby display to refresh when it exists.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using Steamworks;
using Steamworks.Data;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

public class MultiplayDataManager : NetworkBehaviour
{
    /// <summary>
    /// Maps a client id to the last state or seat index reported for it. Entries are added or
    /// overwritten on each state change and dropped by RemoveState.
    /// </summary>
    public Dictionary<ulong, int> PlayerStates = new Dictionary<ulong, int>();
    /// <summary>
    /// Maps a client id to its game id. Because it is sorted, renumbering in key order gives ids in
    /// ascending client id order; for example, keys 0, 3 and 5 get ids 0, 1 and 2.
    /// </summary>
    public SortedDictionary<ulong, int> PlayerGameIDs = new SortedDictionary<ulong, int>();
    /// <summary>
    /// Starts at -1 and is written only by ChangeStateServerRpc on the host and by
    /// SetMyGameIdClientRpc on the matching client. GetMyGameId reads PlayerGameIDs instead of this
    /// field.
    /// </summary>
    int myGameId = -1;
    /// <summary>
    /// Holds one player's cosmetic ids, name, points and rank, sent across the network as a single
    /// value.
    /// </summary>
    [System.Serializable]
    public struct MultiPlayerData : INetworkSerializable, System.IEquatable<MultiPlayerData>
    {
        public ulong PlayerID;
        public int modelId;
        public int spinnerId;
        public int animId;
        public int accessoryId;
        public string PlayerName;
        public int Point;

        public int Rank;
        // INetworkSerializable
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            // Reads and writes walk the fields in the same order, and that order must stay
            // matched. Adding or reordering a field on one side only would shift every later
            // value.
            if (serializer.IsReader)
            {
                var reader = serializer.GetFastBufferReader();
                reader.ReadValueSafe(out PlayerID);
                reader.ReadValueSafe(out modelId);
                reader.ReadValueSafe(out spinnerId);
                reader.ReadValueSafe(out animId);
                reader.ReadValueSafe(out accessoryId);
                reader.ReadValueSafe(out PlayerName);
                reader.ReadValueSafe(out Point);
                reader.ReadValueSafe(out Rank);
            }
            else
            {
                var writer = serializer.GetFastBufferWriter();
                writer.WriteValueSafe(PlayerID);
                writer.WriteValueSafe(modelId);
                writer.WriteValueSafe(spinnerId);
                writer.WriteValueSafe(animId);
                writer.WriteValueSafe(accessoryId);
                writer.WriteValueSafe(PlayerName);
                writer.WriteValueSafe(Point);
                writer.WriteValueSafe(Rank);
            }
        }

        /// <summary>
        /// Equality looks only at PlayerID, so two entries for the same player compare equal even
        /// when their cosmetic or score fields differ.
        /// </summary>
        public bool Equals(MultiPlayerData other)
        {
            return PlayerID == other.PlayerID;
        }
    }

    /// <summary>
    /// Created by Initialize, so it is null until that runs. On the server it is filled by
    /// OnClientChangeData; on other clients it is filled by ServerDataCallbackClientRpc.
    /// </summary>
    public List<MultiPlayerData> multiPlayerDatas;

    void Start()
    {
    }

    public void Initialize()
    {
        multiPlayerDatas = new List<MultiPlayerData>();
        // Only the server subscribes these handlers. On a client, raising OnChangeState or
        // OnSetData therefore has no effect here unless something else subscribes.
        if (NetworkManager.Singleton.IsServer)
        {
            NetworkManager.Singleton.SceneManager.OnSceneEvent += OnSceneEvent;
            OnChangeState += OnClientChangeState;
            OnSetData += OnClientChangeData;
        }
    }

    protected void Awake()
    {
        // Kept across scene loads so the player maps and the list are not lost when the scene
        // changes.
        DontDestroyOnLoad(this);
    }

    public override void OnDestroy()
    {
        // NetworkManager.Singleton is checked for null because it may already be destroyed during
        // shutdown. These unsubscribes mirror the server-only subscribes in Initialize.
        if (NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer)
        {
            NetworkManager.Singleton.SceneManager.OnSceneEvent -= OnSceneEvent;
            OnChangeState -= OnClientChangeState;
            OnSetData -= OnClientChangeData;
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Carries a Color as four floats so it can go through SerializeValue. The same ref calls
    /// handle both reading and writing.
    /// </summary>
    public struct MultiStateColorData : INetworkSerializable
    {
        float r, g, b, a;
        public MultiStateColorData(Color color)
        {
            r = color.r;
            g = color.g;
            b = color.b;
            a = color.a;
        }

        public Color GetColor()
        {
            return new Color(r, g, b, a);
        }

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref r);
            serializer.SerializeValue(ref g);
            serializer.SerializeValue(ref b);
            serializer.SerializeValue(ref a);
        }
    }

    /// <summary>
    /// Wraps a single int state. The implicit conversions let an int and this struct be used in
    /// each other's place.
    /// </summary>
    public struct PlayerStateData : INetworkSerializable
    {
        int State;

        public PlayerStateData(int state)
        {
            State = state;
        }

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref State);
        }

        public void SetValue(int value)
        {
            State = value;
        }

        public int GetValue()
        {
            return State;
        }

        public static implicit operator int(PlayerStateData s) => s.State;

        public static implicit operator PlayerStateData(int s) => new PlayerStateData(s) { State = s };
    }

    /// <summary>
    /// Raised with a client id and its state or seat index. On the server, OnClientChangeState
    /// handles it.
    /// </summary>
    public event System.Action<ulong, int> OnChangeState;

    /// <summary>
    /// Raised with the same values, in the same order, as the fields of MultiPlayerData. On the
    /// server, OnClientChangeData stores them.
    /// </summary>
    public event System.Action<ulong, int, int, int, int, string,
        int,
        int>
        OnSetData;

    /// <summary>
    /// Any client may call this, not only the owner. The event runs first so that, on a server
    /// after Initialize, OnClientChangeState has already added the caller to PlayerGameIDs before
    /// the lookups below; without that entry the indexer throws KeyNotFoundException. Client 0 is
    /// the host itself, so its id is stored directly rather than sent by RPC.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void ChangeStateServerRpc(ulong clientId, int seatIdx)
    {
        OnChangeState?.Invoke(clientId, seatIdx);
        if (clientId != 0)
        {
            SetMyGameIdClientRpc(clientId, PlayerGameIDs[clientId]);
        }
        else
        {
            myGameId = PlayerGameIDs[clientId];
        }
    }

    /// <summary>
    /// Runs on every client. Each one compares the target id with its own LocalClientId, so only
    /// the matching client stores the id.
    /// </summary>
    [ClientRpc]
    public void SetMyGameIdClientRpc(ulong clientId, int id)
    {
        if (NetworkManager.Singleton.LocalClientId == clientId)
        {
            myGameId = id;
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException if the local client has no entry yet, for example before its
    /// first state change has reached this peer.
    /// </summary>
    public int GetMyGameId()
    {
        return PlayerGameIDs[NetworkManager.LocalClientId];
    }

    public int GetGameId(ulong id)
    {
        return PlayerGameIDs[id];
    }

    [ServerRpc(RequireOwnership = false)]
    public void ChangeDataServerRpc(ulong clientId, int model, int spinner, int anim, int accessory,
        string playerName,
        int point, int rank)
    {
        OnSetData?.Invoke(clientId, model, spinner, anim, accessory, playerName, point, rank);
    }

    /// <summary>
    /// Can run on the server or a client. The server renumbers game ids only when the client
    /// actually had one, then forwards the removal. For example, keys 0, 3 and 5 with ids 0, 1 and
    /// 2 become keys 0 and 5 with ids 0 and 1 after removing 3.
    /// </summary>
    public void RemoveState(ulong clientId)
    {
        PlayerStates.Remove(clientId);
        if (IsServer && PlayerGameIDs.Remove(clientId))
        {
            int count = 0;
            // Keys are copied to a list first because writing values through the indexer while
            // enumerating the dictionary's key view would invalidate the enumerator.
            var list = PlayerGameIDs.Keys.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                PlayerGameIDs[list[i]] = count++;
            }
        }
        if (MMSingleton<SteamLobbyManager>.Instance.lobbyMultiObjects != null)
        {
            MMSingleton<SteamLobbyManager>.Instance.lobbyMultiObjects.DisplayUpdate();
        }

        if (IsServer)
        {
            RemoveStateClientRpc(clientId);
        }
    }

    [ClientRpc]
    public void RemoveStateClientRpc(ulong clientId)
    {
        // The host is also a client and has already applied the removal in RemoveState, so only
        // non-server clients act here.
        if (IsServer == false)
        {
            PlayerStates.Remove(clientId);
            if (PlayerGameIDs.ContainsKey(clientId))
            {
                var pair = PlayerGameIDs.First(a => a.Key == clientId);

                var baseValue = pair.Value;
                PlayerGameIDs.Remove(clientId);
                int count = 0;
                var list = PlayerGameIDs.Keys.ToList();
                for (int i = 0; i < list.Count; i++)
                {
                    PlayerGameIDs[list[i]] = count++;
                }
            }

            if (MMSingleton<SteamLobbyManager>.Instance.lobbyMultiObjects != null)
            {
                MMSingleton<SteamLobbyManager>.Instance.lobbyMultiObjects.DisplayUpdate();
            }
        }
    }

    /// <summary>
    /// Applies the change locally through OnSetData, then resends every stored player entry, not
    /// only the changed one, through SteamNetworkTransmission.
    /// </summary>
    public void ChangeData(ulong clientId, int model, int spinner, int anim, int accessory, string playerName,
        int point, int rank)
    {
        OnSetData?.Invoke(clientId, model, spinner, anim, accessory, playerName, point, rank);

        for (int i = 0; i < SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas.Count; i++)
        {
            SteamNetworkTransmission.Instance.ChangeDataClientRpc(
                SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas[i].PlayerID,
                SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas[i].modelId,
                SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas[i].spinnerId,
                SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas[i].animId,
                SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas[i].accessoryId,
                SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas[i].PlayerName,
                SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas[i].Point,
                SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas[i].Rank
            );
        }
    }

    /// <summary>
    /// Raises the state event locally only. Unlike ChangeStateServerRpc, it sends no game id back
    /// to the client.
    /// </summary>
    public void ChangeState(ulong clientId, int seatIdx)
    {
        OnChangeState?.Invoke(clientId, seatIdx);
    }

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
    }

    public override void OnNetworkDespawn()
    {
        base.OnNetworkDespawn();
        bool isOnline = NetworkManager.Singleton;
    }

    private void OnSceneEvent(SceneEvent sceneEvent)
    {
        switch (sceneEvent.SceneEventType)
        {
        }
    }

    /// <summary>
    /// A new client first gets an id equal to the current count, and the renumbering then reorders
    /// by client id. For example, with keys 0 and 5, client 3 is added as 2 and ends with 0 to 0, 3
    /// to 1 and 5 to 2.
    /// </summary>
    private void OnClientChangeState(ulong clientId, int stateIdx)
    {
        if (PlayerStates.ContainsKey(clientId) == false)
        {
            PlayerStates.Add(clientId, stateIdx);
        }
        else
        {
            PlayerStates[clientId] = stateIdx;
        }

        int id = PlayerGameIDs.Count;
        if (PlayerGameIDs.ContainsKey(clientId) == false)
        {
            PlayerGameIDs.Add(clientId, id);
        }
        else
        {
            id = PlayerGameIDs[clientId];
        }

        int count = 0;
        var list = PlayerGameIDs.Keys.ToList();
        for (int i = 0; i < list.Count; i++)
        {
            PlayerGameIDs[list[i]] = count++;
        }

        if (MMSingleton<SteamLobbyManager>.Instance.lobbyMultiObjects != null)
        {
            MMSingleton<SteamLobbyManager>.Instance.lobbyMultiObjects.DisplayUpdate();
        }

        // Every stored state is rebroadcast with its game id, so a client that joined late also
        // learns about earlier players.
        if (IsServer)
        {
            foreach (var obj in PlayerStates)
                OnClientChangeStateClientRpc(obj.Key, obj.Value, PlayerGameIDs[obj.Key]);
        }
    }

    [ClientRpc]
    public void OnClientChangeStateClientRpc(ulong clientId, int stateIdx, int id)
    {
        // The host already updated its maps in OnClientChangeState.
        if (IsServer)
        {
            return;
        }

        if (PlayerStates.ContainsKey(clientId) == false)
        {
            PlayerStates.Add(clientId, stateIdx);
        }
        else
        {
            PlayerStates[clientId] = stateIdx;
        }

        // Key 0 is seeded so the host, whose client id is 0, is counted in the numbering even
        // before its own entry arrives. This keeps the ids in step with the server's.
        if (PlayerGameIDs.ContainsKey(0) == false)
        {
            PlayerGameIDs.Add(0, 0);
        }


        // The id sent by the server is used only for the first insert, and the renumbering below
        // overwrites it. Matching the server's ids therefore depends on holding the same set of
        // keys.
        if (PlayerGameIDs.ContainsKey(clientId) == false)
        {
            PlayerGameIDs.Add(clientId, id);
        }

        int count = 0;
        var list = PlayerGameIDs.Keys.ToList();
        for (int i = 0; i < list.Count; i++)
        {
            PlayerGameIDs[list[i]] = count++;
        }

        if (MMSingleton<SteamLobbyManager>.Instance.lobbyMultiObjects != null)
        {
            MMSingleton<SteamLobbyManager>.Instance.lobbyMultiObjects.DisplayUpdate();
        }
    }

    private void OnClientChangeData(ulong clientId, int model, int spinner, int anim,
        int accessory, string playerName, int point, int rank)
    {
        // Updates the entry for clientId if one exists; otherwise it appends a new one.
        bool isData = false;
        for (int i = 0; i < multiPlayerDatas.Count; i++)
        {
            if (multiPlayerDatas[i].PlayerID == clientId)
            {
                isData = true;
                // MultiPlayerData is a struct, so the entry is copied, changed and written back.
                // Changes made only to the copy would be lost.
                MultiPlayerData data = multiPlayerDatas[i];
                data.spinnerId = spinner;
                data.animId = anim;
                data.modelId = model;
                data.PlayerName = playerName;
                data.accessoryId = accessory;
                data.Point = point;
                data.Rank = rank;
                multiPlayerDatas[i] = data;
                break;
            }
        }

        if (!isData)
        {
            multiPlayerDatas.Add(new MultiPlayerData
            {
                PlayerID = clientId,
                modelId = model,
                spinnerId = spinner,
                animId = anim,
                accessoryId = accessory,
                PlayerName = playerName,
                Point = point,
                Rank = rank,
            });
        }


        if (MMSingleton<SteamLobbyManager>.Instance.lobbyMultiObjects != null)
        {
            MMSingleton<SteamLobbyManager>.Instance.lobbyMultiObjects.DisplayUpdate();
            if (SteamNetworkManager.Instance.MultiplayDataManager != null)
            {
                for (int i = 0; i < SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas.Count; i++)
                {
                }
            }
        }
    }

    [ClientRpc]
    public void ServerDataCallbackClientRpc(ulong clientId, int model, int spinner, int anim,
        int accessory)
    {
        // Only non-server clients apply this, and only the four cosmetic ids are updated. A newly
        // added entry has a null name and zero Point and Rank until fuller data arrives.
        if (IsServer == false)
        {
            bool isData = false;
            for (int i = 0; i < multiPlayerDatas.Count; i++)
            {
                if (multiPlayerDatas[i].PlayerID == clientId)
                {
                    isData = true;
                    MultiPlayerData data = multiPlayerDatas[i];
                    data.spinnerId = spinner;
                    data.animId = anim;
                    data.modelId = model;
                    data.accessoryId = accessory;
                    multiPlayerDatas[i] = data;
                    break;
                }
            }

            if (!isData)
            {
                multiPlayerDatas.Add(new MultiPlayerData
                {
                    PlayerID = clientId,
                    modelId = model,
                    spinnerId = spinner,
                    animId = anim,
                    accessoryId = accessory,
                });
            }

            if (MMSingleton<SteamLobbyManager>.Instance.lobbyMultiObjects != null)
            {
                MMSingleton<SteamLobbyManager>.Instance.lobbyMultiObjects.DisplayUpdate();
            }
        }
    }


    [ServerRpc(RequireOwnership = false)]
    public void DataToClientServerRpc(ulong clientId)
    {
        if (IsServer)
        {
        }
        else
        {
        }
    }


    [ServerRpc(RequireOwnership = false)]
    public void ChangePosServerRpc(ulong clientId, Vector3 pos)
    {
    }

    public void Update()
    {
        var networkManager = NetworkManager.Singleton;
        bool isServer = networkManager.IsServer;
        bool isClient = networkManager.IsClient;
        if (isServer)
        {
        }
        else if (isClient)
        {
        }
        else
        {
        }
    }
}
