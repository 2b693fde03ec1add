/*
 * Keeps the shared session data for a networked match: a server-written list of player records
 * (Steam account id, network client id, PoiId, display name) that every peer can read, and a
 * per-peer table of scores and damage. The server adds its own record on spawn. Others arrive
 * through AddPlayerServerRpc, which ignores a repeated Steam id. Lookups scan the list by Steam id
 * or by client id and return Empty or -1 on a miss. Damage updates and resets run on the server or
 * host first, then reach the other peers through client RPCs, which those peers apply locally so
 * their tables follow the host's.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

public class MultiPlayShareData : NetworkBehaviour
{
    /// <summary>
    /// Both counters start at 0, every peer can read them, and only the server can write them.
    /// </summary>
    public NetworkVariable<int> testInt = new NetworkVariable<int>(0 , NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    public NetworkVariable<int> playerNum = new NetworkVariable<int>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    /// <summary>
    /// Equals compares only SteamId and LocalId, so two records that differ only in PoiId or Name
    /// count as equal.
    /// </summary>
    [Serializable]
    public struct PlayerData : INetworkSerializable, IEquatable<PlayerData>
    {
        [SerializeField]
        public uint SteamId;
        [SerializeField]
        public ulong LocalId;
        [SerializeField]
        public ulong PoiId;
        [SerializeField]
        public FixedString64Bytes Name;

        /// <summary>
        /// Each read builds a new all-default record; the lookups below return it when nothing
        /// matches.
        /// </summary>
        public static PlayerData Empty
        {
            get
            {
                return new PlayerData
                {
                    LocalId = 0,
                    SteamId = 0,
                    PoiId = 0,
                    Name = "",
                };
            }
        }

        public bool Equals(PlayerData other)
        {
            return SteamId == other.SteamId && LocalId == other.LocalId;
        }

        /// <summary>
        /// Both branches must keep the same field order (SteamId, LocalId, PoiId, Name). If one
        /// side is reordered, the other side reads bytes into the wrong fields.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            if (serializer.IsReader)
            {
                FastBufferReader reader = serializer.GetFastBufferReader();
                reader.ReadValueSafe(out SteamId);
                reader.ReadValueSafe(out LocalId);
                reader.ReadValueSafe(out PoiId);
                reader.ReadValueSafe(out Name);

            }
            else
            {
                FastBufferWriter writer = serializer.GetFastBufferWriter();
                writer.WriteValueSafe(SteamId);
                writer.WriteValueSafe(LocalId);
                writer.WriteValueSafe(PoiId);
                writer.WriteValueSafe(Name);
            }
        }

        /// <summary>
        /// This changes only this struct value. A copy read from playerDatas does not update the
        /// list, which is why the list-level SetPoiId below replaces the whole element.
        /// </summary>
        public void SetPoiId(ulong id)
        {
            PoiId = id;
        }
        public void SetName(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Writes are server-only, so Add, RemoveAt and indexer assignment on this list must run on the
    /// server.
    /// </summary>
    [SerializeField]
    public NetworkList<PlayerData> playerDatas = new NetworkList<PlayerData>(null, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

    /// <summary>
    /// This table is not a network variable. Each peer keeps its own copy, and the client RPCs
    /// below keep them in step.
    /// </summary>
    public PointDataList pointDataList = new PointDataList();

    [Serializable]
    public class PointData
    {
        public ulong clientId;
        public int point;
        public int combo;
        public int maxCombo;
        public float damage;
        public int count;
        public List<int> getDataIds;
    }
    [Serializable]
    public class PointDataList
    {
        public List<PointData> pointDatas = new List<PointData>();
    }

    /// <summary>
    /// The server registers itself as soon as it spawns, using its own client id and Steam account
    /// id. The name comes from the save-data manager's stored or Steam name.
    /// </summary>
    public override void OnNetworkSpawn()
    {
        if (IsServer)
        {
            playerDatas.Add(new PlayerData
            {
                LocalId = NetworkManager.Singleton.LocalClientId,
                SteamId = SteamClient.SteamId.AccountId,
                Name = MoreMountains.Tools.MMPersistentSingleton<MoreMountains.Tools.SaveDataManager>.Instance.GetSaveNameOrSteamName()
            });
            playerDatas.SetDirty(true);
        }
    }

    /// <summary>
    /// Because ownership is not required, any client can call this. Its arguments pass straight to
    /// AddPlayer on the server.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void AddPlayerServerRpc(ulong LocalClientId, uint SteamId, string name)
    {
        AddPlayer(LocalClientId, SteamId, name);
    }

    public void AddPlayer(ulong LocalClientId, uint SteamId, string name)
    {
        PlayerData newPost = new PlayerData
        {
            LocalId = LocalClientId,

            SteamId = SteamId,
            Name = name
        };

        // Duplicates are detected by Steam id alone. If the same account joins again under a new
        // client id (for example 5 after 2), the old record with client id 2 stays and the new one
        // is dropped.
        foreach (PlayerData item in playerDatas)
        {
            if (item.SteamId == newPost.SteamId)
            {
                return;
            }
        }

        playerDatas.Add(newPost);
        playerDatas.SetDirty(true);
    }

    public bool ContainsStamId(uint SteamId)
    {
        foreach (PlayerData item in playerDatas)
        {
            if(item.SteamId == SteamId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A uint argument selects this Steam-id overload, and a ulong argument selects the client-id
    /// overload below. The argument's type decides which field is compared.
    /// </summary>
    public PlayerData GetData(uint SteamId)
    {
        for (int i = 0; i < playerDatas.Count; i++)
        {
            PlayerData item = playerDatas[i];
            if (item.SteamId == SteamId)
            {
                return item;
            }
        }
        return PlayerData.Empty;
    }

    public PlayerData GetData(ulong clientId)
    {
        for (int i = 0; i < playerDatas.Count; i++)
        {
            PlayerData item = playerDatas[i];
            if (item.LocalId == clientId)
            {
                return item;
            }
        }
        return PlayerData.Empty;
    }

    /// <summary>
    /// Returns the index of the first record with this client id, so the result can be passed
    /// straight to the list indexer. A miss returns -1.
    /// </summary>
    public int GetDataIndex(ulong clientId)
    {
        for (int i = 0; i < playerDatas.Count; i++)
        {
            if (playerDatas[i].LocalId == clientId)
            {
                return i;
            }
        }
        return -1;
    }

    public int GetDataIndex(uint SteamId)
    {
        for (int i = 0; i < playerDatas.Count; i++)
        {
            if (playerDatas[i].SteamId == SteamId)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Removes only the first record with this Steam id. Nothing changes when there is no match.
    /// </summary>
    public void RemoveData(uint SteamId)
    {
        int index = -1;
        for (int i = 0; i < playerDatas.Count; i++)
        {
            PlayerData item = playerDatas[i];
            if (item.SteamId == SteamId)
            {
                index = i;
                break;
            }
        }
        if (index != -1)
        {
            playerDatas.RemoveAt(index);
        }
    }

    /// <summary>
    /// The loop does not stop at the first match, so every record with this Steam id is updated.
    /// Each one is replaced with a rebuilt struct, because the indexer returns a copy.
    /// </summary>
    public void SetPoiId(uint SteamId, ulong id)
    {
        for (int i = 0; i < playerDatas.Count; i++)
        {
            PlayerData item = playerDatas[i];
            if (item.SteamId == SteamId)
            {
                playerDatas[i] = new PlayerData
                {
                    LocalId = playerDatas[i].LocalId,
                    SteamId = playerDatas[i].SteamId,
                    PoiId = id,
                    Name = playerDatas[i].Name,
                };
            }
        }
        // This runs even when no record matched.
        playerDatas.SetDirty(true);
    }

    // Start is called before the first frame update
    void Start()
    {
    }


    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            SomeData someData = new SomeData
            {
                SomeFloatData = 0f,
                SomeIntData = 0,
            };
            someData.SomeListOfValues.Add(1000000L);
            someData.SomeListOfValues.Add(2000000L);
            someData.SomeListOfValues.Add(3000000L);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void SetMoveServerRpc(Vector3 move, ulong clientId)
    {
        PlayManager ins = PlayManager.Instance;
    }
    [ServerRpc(RequireOwnership = false)]
    public void SetRollServerRpc(float angle, ulong clientId)
    {
        PlayManager ins = PlayManager.Instance;
    }

    [ServerRpc(RequireOwnership = false)]
    public void SetClientMouseMoveServerRpc(Vector2 mouse, ulong clientId)
    {
        PlayManager ins = PlayManager.Instance;
    }

    [ServerRpc(RequireOwnership = false)]
    public void SetClientMouseLeftServerRpc(bool left, ulong clientId)
    {
        PlayManager ins = PlayManager.Instance;
    }
    [ServerRpc(RequireOwnership = false)]
    public void SetClientMouseRightServerRpc(bool right, ulong clientId)
    {
        PlayManager ins = PlayManager.Instance;
    }

    [ClientRpc]
    public void SetPlayTimeClientRpc(float time)
    {
        if (!IsServer)
        {
            PlayManager pm = PlayManager.Instance;
        }
    }

    [ClientRpc]
    public void ChangeGameStateClientRpc(int state)
    {
        if (IsHost)
        {
            return;
        }
        PlayManager pm = PlayManager.Instance;
        GameState typeState = (GameState)state;
    }


    [ClientRpc]
    public void AddPointClientRpc(int point, int combo, int goldfishId ,ulong clientId)
    {
    }

    [ClientRpc]
    public void GetSkillClientRpc(int skillId, ulong id)
    {
    }
    /// <summary>
    /// Sets the peer's damage to the given value rather than adding to it. A new entry starts with
    /// count 1 and point 0, and its combo and maxCombo stay at their default of 0.
    /// </summary>
    public void UpdateDamage(float damage, ulong clientId)
    {
        if (pointDataList.pointDatas.Exists(a => a.clientId == clientId))
        {
            pointDataList.pointDatas.Find(a => a.clientId == clientId).damage = damage;
        }
        else
        {
            pointDataList.pointDatas.Add(new PointData
            {
                clientId = clientId,
                point = 0,
                count = 1,
                damage = damage,
                getDataIds = new List<int>(),
            });
        }
        // Only the server forwards the value, so the update spreads out from the server once.
        if (IsServer)
        {
            UpdateDamageClientRpc(damage, clientId);
        }
    }

    [ClientRpc]
    public void UpdateDamageClientRpc(float damage, ulong clientId)
    {
        // A client RPC also runs on the host. Returning here stops the host from applying the same
        // update twice, and stops the server from calling UpdateDamage again, which would send the
        // RPC again.
        if (IsServer)
            return;
        UpdateDamage(damage,clientId);
    }

    /// <summary>
    /// The combo sets a multiplier, and the point value is scaled and rounded down. For example,
    /// combo 25 gives a rate of 2, so 7 points become 14. Combo 12 gives 1.5, so 9 points become
    /// 13, since 13.5 rounds down. Any combo under 10, including a negative one, keeps a rate of 1.
    /// </summary>
    public void AddPoint(int point , int combo,int goldfishId,ulong clientId)
    {
        float comboRate = 1;
        if (combo < 10)
        {
           comboRate = 1f;
        }else if (combo < 20)
        {
            comboRate = 1.5f;
        }
        else if (combo < 30)
        {
            comboRate = 2f;
        }else if(combo < 40)
        {
            comboRate = 2.5f;
        }
        else
        {
            comboRate = 3f;

        }
        point = Mathf.FloorToInt(point * comboRate);

        // On an existing entry, count goes up by one, the scaled points are added, combo is
        // overwritten with the current value, and maxCombo keeps the running maximum.
        if (pointDataList.pointDatas.Exists(a => a.clientId == clientId))
        {
            PointData p = pointDataList.pointDatas.Find(a => a.clientId == clientId);
            p.count++;
            p.point += point;
            // A negative goldfishId means no id is recorded for this hit.
            if (goldfishId >= 0)
            {
                p.getDataIds.Add(goldfishId);
            }
            p.combo = combo;
            p.maxCombo = combo > p.maxCombo ? combo : p.maxCombo;
  
        }
        else
        {
            // A first hit creates the entry with count 1 and sets both combo and maxCombo to the
            // current combo.
            pointDataList.pointDatas.Add(new PointData
            {
                clientId = clientId,
                point = point,
                count = 1,
                damage = 0,
                combo = combo,
                maxCombo = combo,
                getDataIds = goldfishId < 0 ? new List<int>() : new List<int> { goldfishId },
            });
        }
    }



    /// <summary>
    /// SetPoint has no body, so calling it has no effect.
    /// </summary>
    public void SetPoint()
    {
    }

    /// <summary>
    /// Returns the stored instance itself, so any change the caller makes edits this table. A miss
    /// returns null.
    /// </summary>
    public PointData GetPointData(ulong clientId)
    {
        if (pointDataList.pointDatas.Exists(a => a.clientId == clientId))
        {
            return pointDataList.pointDatas.Find(a => a.clientId == clientId);
        }
        return null;
    }

    /// <summary>
    /// Values are zeroed and lists cleared, but the entries stay in the table, so each client id is
    /// still present afterwards. Only a host sends the reset on to clients.
    /// </summary>
    public void Reset()
    {
        foreach (PointData item in pointDataList.pointDatas)
        {
            item.count = 0;
            item.damage = 0;
            item.point = 0;
            item.combo = 0;
            item.maxCombo = 0;
            item.getDataIds.Clear();
        }
        if (IsHost)
        {
            ResetClientRpc();
        }

    }
    [ClientRpc]
    public void ResetClientRpc()
    {
        // The host has already reset its own table in Reset, so it skips the repeat here.
        if (IsHost)
            return;
        foreach (PointData item in pointDataList.pointDatas)
        {
            item.count = 0;
            item.damage = 0;
            item.point = 0;
            item.combo = 0;
            item.maxCombo = 0;
            item.getDataIds.Clear();
        }
    }

    

    public void GetSkill(int skillId, ulong id)
    {


    }

    /// <summary>
    /// On a non-server peer, the id is sent to the server through RetryServerRpc.
    /// </summary>
    public void Retry(ulong id)
    {
        if (!IsServer)
        {
            RetryServerRpc(id);
        }
       
    }


    [ServerRpc(RequireOwnership = false)]
    public void RetryServerRpc(ulong id)
    {
        Retry(id);
    }

    /// <summary>
    /// Only the server broadcasts the event to clients.
    /// </summary>
    public void PlayEvent()
    {
        if (IsServer)
        {
            PlayEventClientRpc();
          }
    }

    [ClientRpc]
    public void PlayEventClientRpc()
    {
    }
}
