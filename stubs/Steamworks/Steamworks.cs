// Stand-in for Facepunch.Steamworks (Steamworks, Steamworks.Data): a local sign-in and platform in memory.
// SteamClient.Init signs in the user named by STEAM_USER_NAME / STEAM_USER_ID (default "Player"); stats are kept in
// memory (StoreStats keeps them across a sign-out); lobbies live in this process, and other members join and leave
// them through the stand-in-only SteamMatchmaking.StubCreateLobby / StubMemberJoin / StubMemberLeave; Steam asking
// the game to join a lobby (an accepted invite, a friend's game) is the stand-in-only SteamFriends.StubJoinRequest.
// StubRuntime.Reset signs out and clears stats, lobbies and event handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Steamworks.Data;
using UnityEngine;

namespace Steamworks
{
    public struct SteamId
    {
        public ulong Value;

        public uint AccountId => (uint)(Value & 0xFFFFFFFFul);

        public static implicit operator SteamId(ulong value) => new SteamId { Value = value };
        public static implicit operator ulong(SteamId id) => id.Value;

        public override string ToString() => Value.ToString();
    }

    public struct Friend
    {
        public SteamId Id;

        // Stand-in only: a user with this id and persona name.
        public Friend(SteamId id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Name { get; }
    }

    public static class SteamClient
    {
        public const ulong DefaultSteamId = 76561197960265729ul;

        static SteamClient()
        {
            StubRuntime.Resetting += Shutdown;
        }

        public static bool IsValid { get; private set; }
        public static string Name { get; private set; }
        public static SteamId SteamId { get; private set; }

        internal static Friend User => new Friend(SteamId, Name);

        public static void Init(uint appid)
        {
            if (IsValid)
            {
                throw new InvalidOperationException("Calling SteamClient.Init but is already initialized");
            }
            Name = Environment.GetEnvironmentVariable("STEAM_USER_NAME") ?? "Player";
            SteamId = ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_USER_ID"), out ulong id) ? id : DefaultSteamId;
            IsValid = true;
            SteamUserStats.RequestCurrentStats();
        }

        public static void Shutdown()
        {
            IsValid = false;
            Name = null;
            SteamId = default;
        }

        internal static void Require()
        {
            if (!IsValid)
            {
                throw new InvalidOperationException("Steam is not initialized");
            }
        }
    }

    public static class SteamUserStats
    {
        static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        static readonly Dictionary<string, int> stored = new Dictionary<string, int>();

        /// <summary>
        /// Never raised in this stub, which keeps no achievements. Steam raises it when achievement
        /// progress is shown to the user.
        /// </summary>
        public static event Action<Achievement, int, int> OnAchievementProgress;

        /// <summary>
        /// True as soon as the user is signed in, since Init loads the stored stats at once. With
        /// Steam it becomes true only when the stats arrive from the server.
        /// </summary>
        public static bool StatsRecieved => SteamClient.IsValid;

        static SteamUserStats()
        {
            StubRuntime.Resetting += Clear;
        }

        static void Clear()
        {
            stats.Clear();
            stored.Clear();
            OnAchievementProgress = null;
        }

        /// <summary>
        /// Any name is accepted and stored here. Steam only sets stats defined for the app and
        /// returns false for an unknown name.
        /// </summary>
        public static bool SetStat(string name, int value)
        {
            SteamClient.Require();
            stats[name] = value;
            return true;
        }

        public static int GetStatInt(string name)
        {
            SteamClient.Require();
            return stats.TryGetValue(name, out int value) ? value : 0;
        }

        public static bool StoreStats()
        {
            SteamClient.Require();
            Copy(stats, stored);
            return true;
        }

        public static bool RequestCurrentStats()
        {
            SteamClient.Require();
            Copy(stored, stats);
            return true;
        }

        /// <summary>
        /// includeAchievements is ignored, as there are no achievements to clear.
        /// </summary>
        public static bool ResetAll(bool includeAchievements)
        {
            SteamClient.Require();
            stats.Clear();
            stored.Clear();
            return true;
        }

        static void Copy(Dictionary<string, int> from, Dictionary<string, int> to)
        {
            to.Clear();
            foreach (KeyValuePair<string, int> pair in from)
            {
                to[pair.Key] = pair.Value;
            }
        }
    }

    public static class SteamFriends
    {
        public static event Action<Lobby, SteamId> OnGameLobbyJoinRequested;

        static SteamFriends()
        {
            StubRuntime.Resetting += () => OnGameLobbyJoinRequested = null;
        }

        // Stand-in only: the user accepts an invite to the lobby or joins the friend's game there.
        public static void StubJoinRequest(Lobby lobby, SteamId friend) => OnGameLobbyJoinRequested?.Invoke(lobby, friend);
    }

    public enum RoomEnter
    {
        Success = 1,
        DoesntExist = 2,
        Full = 4,
        Error = 5,
    }

    public static class SteamMatchmaking
    {
        internal sealed class LobbyState
        {
            public int MaxMembers;
            public readonly List<Friend> Members = new List<Friend>();
            public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
        }

        internal static readonly Dictionary<ulong, LobbyState> Lobbies = new Dictionary<ulong, LobbyState>();
        static ulong lastLobbyId = 109775240000000000ul;

        public static event Action<Lobby> OnLobbyEntered;
        public static event Action<Lobby, Friend> OnLobbyMemberJoined;
        public static event Action<Lobby, Friend> OnLobbyMemberLeave;

        static SteamMatchmaking()
        {
            StubRuntime.Resetting += Clear;
        }

        static void Clear()
        {
            Lobbies.Clear();
            OnLobbyEntered = null;
            OnLobbyMemberJoined = null;
            OnLobbyMemberLeave = null;
        }

        // The signed-in user creates and enters a lobby (OnLobbyEntered); null when not signed in.
        public static Task<Lobby?> CreateLobbyAsync(int maxMembers = 100)
        {
            if (!SteamClient.IsValid)
            {
                return Task.FromResult<Lobby?>(null);
            }
            Lobby lobby = StubCreateLobby(SteamClient.User, maxMembers);
            Entered(lobby);
            return Task.FromResult<Lobby?>(lobby);
        }

        // Stand-in only: a lobby owned by the given user (the first member is the owner).
        public static Lobby StubCreateLobby(Friend owner, int maxMembers)
        {
            LobbyState state = new LobbyState { MaxMembers = maxMembers };
            state.Members.Add(owner);
            Lobbies[++lastLobbyId] = state;
            return new Lobby(lastLobbyId);
        }

        // Stand-in only: another user joins; members (the local user among them) get OnLobbyMemberJoined.
        public static RoomEnter StubMemberJoin(Lobby lobby, Friend member)
        {
            RoomEnter result = Enter(lobby, member);
            if (result == RoomEnter.Success && IsLocalMember(lobby))
            {
                OnLobbyMemberJoined?.Invoke(lobby, member);
            }
            return result;
        }

        // Stand-in only: another user leaves; ownership passes to the next member; members get OnLobbyMemberLeave.
        public static void StubMemberLeave(Lobby lobby, Friend member)
        {
            if (Exit(lobby, member.Id) && IsLocalMember(lobby))
            {
                OnLobbyMemberLeave?.Invoke(lobby, member);
            }
        }

        internal static void Entered(Lobby lobby) => OnLobbyEntered?.Invoke(lobby);

        internal static RoomEnter Enter(Lobby lobby, Friend member)
        {
            if (!Lobbies.TryGetValue(lobby.Id, out LobbyState state))
            {
                return RoomEnter.DoesntExist;
            }
            if (state.Members.Any(m => m.Id.Value == member.Id.Value))
            {
                return RoomEnter.Success;
            }
            if (state.Members.Count >= state.MaxMembers)
            {
                return RoomEnter.Full;
            }
            state.Members.Add(member);
            return RoomEnter.Success;
        }

        internal static bool Exit(Lobby lobby, SteamId id)
        {
            if (!Lobbies.TryGetValue(lobby.Id, out LobbyState state) || state.Members.RemoveAll(m => m.Id.Value == id.Value) == 0)
            {
                return false;
            }
            if (state.Members.Count == 0)
            {
                Lobbies.Remove(lobby.Id);
            }
            return true;
        }

        static bool IsLocalMember(Lobby lobby) => SteamClient.IsValid && lobby.Members.Any(m => m.Id.Value == SteamClient.SteamId.Value);
    }
}

namespace Steamworks.Data
{
    /// <summary>
    /// Name and State have no setter and stay at their defaults here, null and false. With Steam
    /// they describe a real achievement.
    /// </summary>
    public struct Achievement
    {
        public string Name { get; }
        public bool State { get; }
    }

    public struct Lobby
    {
        internal Lobby(SteamId id)
        {
            Id = id;
        }

        public SteamId Id { get; }

        SteamMatchmaking.LobbyState State => SteamMatchmaking.Lobbies.TryGetValue(Id, out SteamMatchmaking.LobbyState s) ? s : null;

        /// <summary>
        /// Listed for any lobby that exists, even one the user is not in. Steam gives the member
        /// list only to members of the lobby.
        /// </summary>
        public IEnumerable<Friend> Members => State?.Members.ToArray() ?? Array.Empty<Friend>();
        public int MemberCount => State?.Members.Count ?? 0;
        public Friend Owner => State?.Members[0] ?? default;

        /// <summary>
        /// Works for any existing lobby, whoever calls, even when not signed in. Steam lets only
        /// the lobby owner set lobby data and returns false otherwise.
        /// </summary>
        public bool SetData(string key, string value)
        {
            if (State == null)
            {
                return false;
            }
            State.Data[key] = value;
            return true;
        }

        public string GetData(string key) => State != null && State.Data.TryGetValue(key, out string value) ? value : "";

        // The signed-in user enters (OnLobbyEntered on success).
        public Task<RoomEnter> Join()
        {
            RoomEnter result = SteamClient.IsValid ? SteamMatchmaking.Enter(this, SteamClient.User) : RoomEnter.Error;
            if (result == RoomEnter.Success)
            {
                SteamMatchmaking.Entered(this);
            }
            return Task.FromResult(result);
        }

        public void Leave()
        {
            SteamMatchmaking.Exit(this, SteamClient.SteamId);
        }
    }
}
