/*
 * Drives the lobby and netcode parts of the scene through stubbed Steam, Netcode and GUILayout
 * layers. The tests cover host and client start-up, lobby membership and readiness, player
 * numbering and scores, networked input, and how a network variable is written and read. Tests
 * call server and client RPC methods directly to play the part of messages from other peers. They
 * also use StubConnectClient, StubMemberJoin and StubMemberLeave, and StubJoinRequest to bring
 * peers in and out. Ui reaches SteamLobbyManager's private serialized objects, so tests press the
 * same buttons a player would. Begin starts the scene and runs 0.2 seconds; Host presses the
 * menu's host button.
 */
using System.Collections.Generic;
using System.Reflection;
using MoreMountains.Tools;
using Steamworks;
using Steamworks.Data;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NetworkTests : SceneTest
{
    /// <summary>
    /// A fixed Steam friend who acts as the other player: a member of the host's lobby, or the
    /// owner of a lobby this client joins.
    /// </summary>
    static readonly Friend Bob = new Friend(76561198000000002ul, "Bob");

    static NetworkManager Net => NetworkManager.Singleton;
    static SteamLobbyManager LobbyUi => SteamLobbyManager.Instance;

    // The lobby UI objects the scene gave SteamLobbyManager's serialized fields.
    static GameObject Ui(string field) => (GameObject)typeof(SteamLobbyManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(LobbyUi);

    static void Begin()
    {
        Start();
        Run(0.2f);
    }

    static void Host()
    {
        // The button is found by child name under the menu object.
        Ui("menu").transform.Find("HostButton").GetComponent<Button>().onClick.Invoke();
        Run(0.1f);
    }

    [Fact]
    public void LocalNetworkManagerStartsHostOrClientAndItsGuiButtonsStartNetcodeDirectly()
    {
        Begin();
        LocalNetworkManager local = LocalNetworkManager.Instance;
        // The log is cleared so only what StartHost and StartClient print is compared.
        Debug.Logged.Clear();
        local.StartHost();
        Assert.True(Net.IsHost);
        Assert.NotNull(local.MultiplayDataManager);
        Assert.NotSame(local.MultiplayDataManagerPrefab, local.MultiplayDataManager);
        // The host logs "0", its client id; the client start below logs its LocalClientId.
        Assert.Equal(new[] { "0" }, Debug.Logged);

        Net.Shutdown();
        local.StartClient();
        Assert.True(Net.IsClient && !Net.IsServer);
        Assert.Equal(new[] { "0", Net.LocalClientId.ToString() }, Debug.Logged);
        // Two MultiplayDataManager instances are expected here, and still two after the server
        // start below.
        Assert.Equal(2, Object.FindObjectsOfType<MultiplayDataManager>().Length);

        Net.Shutdown();
        // One step draws the GUI so "Server" is listed; the button takes effect on the step after
        // StubClick.
        StubRuntime.Step(Step);
        Assert.Contains("Server", GUILayout.Shown);
        GUILayout.StubClick("Server");
        StubRuntime.Step(Step);
        Assert.True(Net.IsServer && !Net.IsClient);
        Assert.Equal(2, Object.FindObjectsOfType<MultiplayDataManager>().Length);
        StubRuntime.Step(Step);
        // Once serving, only the "LoadMap" button is drawn.
        Assert.Equal(new[] { "LoadMap" }, GUILayout.Shown);
        NoErrors();
    }

    [Fact]
    public void SteamLobbyHostListsTheSecondMemberReadiesBothAndLeaves()
    {
        Begin();
        Host();
        // currentLobby is nullable; hosting must have set it.
        Lobby lobby = SteamNetworkManager.Instance.currentLobby.Value;
        Assert.True(Net.IsHost && LobbyUi.isHost);
        Assert.True(Ui("lobby").activeSelf);
        Assert.False(Ui("menu").activeSelf);
        // A new lobby starts locked; turning the private toggle off writes "FALSE" to the lobby's
        // "Lock" data.
        Assert.Equal("TRUE", lobby.GetData("Lock"));
        Ui("privateToggle").GetComponent<Toggle>().isOn = false;
        Assert.Equal("FALSE", lobby.GetData("Lock"));

        // Bob joins in two ways, as a Steam lobby member and as a netcode client; the client id
        // from the second is what the lobby UI keys on.
        SteamMatchmaking.StubMemberJoin(lobby, Bob);
        ulong bob = Net.StubConnectClient();
        // Bob's client sends its entry with its save name.
        SteamNetworkTransmission.Instance.AddToDicServerRpc(Bob.Id, "BobSave", bob);
        Run(0.1f);
        // Keys are the host, 0, then Bob's client id.
        Assert.Equal(new ulong[] { 0, bob }, LobbyUi.playerInfo.Keys);
        SteamLobbyPlayerInfo info = LobbyUi.playerInfo[bob].GetComponent<SteamLobbyPlayerInfo>();
        Assert.Equal("BobSave", info.steamName);
        Assert.Same(Ui("playerBox").transform, info.transform.parent);
        // The second player's slot shows the second render texture.
        Assert.Same(LobbyUi.lobbyMultiObjects.renderTextures2[1], info.SlimeImage.texture);

        // After the host readies, the start button stays hidden until Bob is ready too;
        // un-readying the host hides it again.
        Ui("readyBtn").GetComponent<Button>().onClick.Invoke();
        Assert.True(Ui("notReadyBtn").activeSelf);
        Assert.False(Ui("startBtn").activeSelf);
        SteamNetworkTransmission.Instance.IsTheClientReadyServerRpc(true, bob);
        Assert.True(info.readyImage.gameObject.activeSelf);
        Assert.True(Ui("startBtn").activeSelf);
        Ui("notReadyBtn").GetComponent<Button>().onClick.Invoke();
        Assert.False(Ui("startBtn").activeSelf);

        // When Bob leaves, his entry is removed, he is disconnected and his UI object is
        // destroyed; the test checks this with Unity's == null, not a plain reference check.
        SteamMatchmaking.StubMemberLeave(lobby, Bob);
        Run(0.1f);
        Assert.Equal(new ulong[] { 0 }, LobbyUi.playerInfo.Keys);
        Assert.False(Net.ConnectedClients.ContainsKey(bob));
        Assert.True(info == null);

        // Leaving returns to the menu, stops serving and empties both the player list and the
        // lobby.
        Ui("lobby").transform.Find("LeaveButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(Ui("menu").activeSelf);
        Assert.False(Ui("lobby").activeSelf);
        Assert.False(Net.IsServer || LobbyUi.connected);
        Assert.Empty(LobbyUi.playerInfo);
        Assert.Equal(0, lobby.MemberCount);
        NoErrors();
    }

    [Fact]
    public void JoiningAnotherLobbyConnectsAsClientUnlessItIsPrivate()
    {
        Begin();
        // A lobby whose "Lock" is "TRUE" turns the join request away: this side is not a client,
        // and Bob stays the only member.
        Lobby lobby = SteamMatchmaking.StubCreateLobby(Bob, SteamNetworkManager.MAX_PLAYER);
        lobby.SetData("Lock", "TRUE");
        SteamFriends.StubJoinRequest(lobby, Bob.Id);
        Assert.False(Net.IsClient);
        Assert.Equal(1, lobby.MemberCount);

        // Once unlocked, the same request joins as a client, showing the ready button but not the
        // host-only private toggle.
        lobby.SetData("Lock", "FALSE");
        SteamFriends.StubJoinRequest(lobby, Bob.Id);
        Assert.True(Net.IsClient && !Net.IsServer);
        Assert.True(Ui("lobby").activeSelf && Ui("readyBtn").activeSelf);
        Assert.False(Ui("privateToggle").activeSelf || LobbyUi.isHost);
        Assert.True(LobbyUi.connected);

        // The host's entries reach this client once each.
        ulong me = Net.LocalClientId;
        SteamNetworkTransmission.Instance.UpdatePlayerInfoClientRpc(0, Bob.Id, "Bob");
        SteamNetworkTransmission.Instance.UpdatePlayerInfoClientRpc(me, SteamClient.SteamId, "Me");
        // A repeated entry for the host adds no second row; the player box keeps two children.
        SteamNetworkTransmission.Instance.UpdatePlayerInfoClientRpc(0, Bob.Id, "Bob");
        Assert.Equal(new ulong[] { 0, me }, LobbyUi.playerInfo.Keys);
        Assert.Equal(2, Ui("playerBox").transform.childCount);
        Assert.Equal("Me", LobbyUi.playerInfo[me].GetComponent<SteamLobbyPlayerInfo>().steamName);

        // The host's game ids, in the order its players changed state; then the last player leaves.
        MultiplayDataManager ids = SteamNetworkManager.Instance.MultiplayDataManager;
        // The third argument is the game id: me + 1 gets 2, the host gets 0 and me gets 1, yet
        // Values lists 0, 1, 2.
        ids.OnClientChangeStateClientRpc(me + 1, 0, 2);
        ids.OnClientChangeStateClientRpc(0, 0, 0);
        ids.OnClientChangeStateClientRpc(me, 0, 1);
        Assert.Equal(new[] { 0, 1, 2 }, ids.PlayerGameIDs.Values);
        ids.RemoveStateClientRpc(me + 1);
        Assert.Equal(new[] { 0, 1 }, ids.PlayerGameIDs.Values);

        // The host's player data reaches this client.
        SteamNetworkTransmission.Instance.ChangeDataClientRpc(0, 1, 2, 3, 4, "Bob", 100, 1);
        MultiplayDataManager.MultiPlayerData data = SteamNetworkManager.Instance.MultiplayDataManager.multiPlayerDatas[0];
        Assert.Equal(("Bob", 100, 4), (data.PlayerName, data.Point, data.accessoryId));

        // The host leaving ends the session.
        SteamMatchmaking.StubMemberLeave(lobby, Bob);
        Assert.True(Ui("menu").activeSelf);
        Assert.False(Net.IsClient || LobbyUi.connected);
        NoErrors();
    }

    [Fact]
    public void DataManagerNumbersPlayersByClientIdAndKeepsTheirData()
    {
        Begin();
        Host();
        MultiplayDataManager data = SteamNetworkManager.Instance.MultiplayDataManager;
        ulong bob = Net.StubConnectClient();
        // Game ids follow client id, not call order: Bob's state arrives first, but the host,
        // client 0, gets 0 and Bob gets 1.
        data.ChangeStateServerRpc(bob, 1);
        data.ChangeStateServerRpc(0, 0);
        Assert.Equal(0, data.GetMyGameId());
        Assert.Equal(1, data.GetGameId(bob));

        // A second ChangeData for Bob replaces his entry instead of adding one: the list keeps Bob
        // first, then the host, and holds Bob's latest accessory 6, 150 points and rank 1.
        data.ChangeData(bob, 2, 3, 4, 5, "Bob", 120, 2);
        data.ChangeData(bob, 2, 3, 4, 6, "Bob", 150, 1);
        data.ChangeData(0, 1, 1, 1, 1, "Host", 90, 2);
        Assert.Equal(new ulong[] { bob, 0 }, data.multiPlayerDatas.ConvertAll(d => d.PlayerID));
        Assert.Equal((6, 150, 1), (data.multiPlayerDatas[0].accessoryId, data.multiPlayerDatas[0].Point, data.multiPlayerDatas[0].Rank));

        // With Bob gone, Carol is numbered 1.
        data.RemoveState(bob);
        Assert.Equal(new ulong[] { 0 }, data.PlayerStates.Keys);
        ulong carol = Net.StubConnectClient();
        data.ChangeStateServerRpc(carol, 1);
        Assert.Equal(new[] { 0, 1 }, data.PlayerGameIDs.Values);

        // A dedicated server drops a leaving player's id as well.
        Net.Shutdown();
        Net.StartServer();
        data.ChangeStateServerRpc(Net.StubConnectClient(), 1);
        data.RemoveState(carol);
        Assert.Equal(new[] { 0, 1 }, data.PlayerGameIDs.Values);
        NoErrors();
    }

    [Fact]
    public void ShareDataListsTheHostOnceAndScoresWithTheComboBonus()
    {
        Begin();
        SettingUiManager setting = SettingUiManager.Instance;
        // With live mode on, the saved name "Nemo" becomes the host's entry name, next to its
        // Steam AccountId and local id 0.
        setting.LiveModeToggle.isOn = true;
        setting.SaveNameInput.text = "Nemo";
        setting.SaveNameButton.onClick.Invoke();
        MultiPlayShareData share = Find<MultiPlayShareData>();
        GUILayout.StubClick("Host");
        StubRuntime.Step(Step);
        Assert.Equal(1, share.playerDatas.Count);
        Assert.Equal((SteamClient.SteamId.AccountId, 0ul, "Nemo"), (share.playerDatas[0].SteamId, share.playerDatas[0].LocalId, share.playerDatas[0].Name.ToString()));
        // A second player with the same Steam id 42 is ignored, and the first name stays.
        share.AddPlayerServerRpc(1, 42, "Bob");
        share.AddPlayerServerRpc(2, 42, "Bob again");
        Assert.Equal(2, share.playerDatas.Count);
        Assert.Equal("Bob", share.GetData(42u).Name.ToString());

        // Each call adds 10 plus a bonus tied to the second argument: 9 gives 10, 10 gives 15, 39
        // gives 25, 40 gives 30 and 2 gives 10 again, 90 in all. That argument also becomes combo,
        // the last one, and maxCombo, the highest one. A data id of -1 is not recorded.
        share.AddPoint(10, 9, 3, 1);
        share.AddPoint(10, 10, -1, 1);
        share.AddPoint(10, 39, 4, 1);
        share.AddPoint(10, 40, -1, 1);
        share.AddPoint(10, 2, -1, 1);
        MultiPlayShareData.PointData points = share.GetPointData(1);
        Assert.Equal(10 + 15 + 25 + 30 + 10, points.point);
        Assert.Equal((5, 2, 40), (points.count, points.combo, points.maxCombo));
        Assert.Equal(new List<int> { 3, 4 }, points.getDataIds);

        // Damage is stored per player, the last argument.
        share.UpdateDamage(12.5f, 2);
        share.UpdateDamage(3f, 1);
        Assert.Equal((12.5f, 3f), (share.GetPointData(2).damage, points.damage));
        // points was fetched before Reset, so Reset must clear that same object in place.
        share.Reset();
        Assert.Equal((0, 0, 0, 0f), (points.point, points.count, points.maxCombo, share.GetPointData(2).damage));
        Assert.Empty(points.getDataIds);
        NoErrors();
    }

    [Fact]
    public void NetworkInputOnTheHostReachesTheAllocatedInputManager()
    {
        Begin();
        InputManagerContainer container = InputManagerContainer.Instance;
        // "Local" is mapped to Player2, so network input must land there and leave Player1's jump
        // Off.
        container.Allcation("Local", "Player2");
        MachoInputManager input = container.GetInputManagerAllcation("Local");
        NetworkInput network = Find<NetworkInput>();
        network.SetInputManager(input);
        GUILayout.StubClick("Host");
        StubRuntime.Step(Step);
        network.ChangeJumpState((int)MMInput.ButtonStates.ButtonDown);
        network.ChangeInteractState((int)MMInput.ButtonStates.ButtonPressed);
        network.ChangePrimaryMovement(new Vector2(0.5f, -1f));
        Assert.Equal(MMInput.ButtonStates.ButtonDown, input.JumpButton.State.CurrentState);
        Assert.Equal(MMInput.ButtonStates.ButtonPressed, input.InteractButton.State.CurrentState);
        Assert.Equal(new Vector2(0.5f, -1f), input.PrimaryMovement);
        Assert.Equal(MMInput.ButtonStates.Off, container.GetInputManager("Player1").JumpButton.State.CurrentState);
        NoErrors();
    }

    [Fact]
    public void DataListNetworkVariableReadsBackWhatItWrote()
    {
        DataListNetworkVariable sent = new DataListNetworkVariable();
        // ulong.MaxValue checks that list values keep all 64 bits.
        sent.SomeDataToSynchronize.Add(new SomeData { SomeIntData = 5, SomeFloatData = 1.5f, SomeListOfValues = { 7, ulong.MaxValue } });
        sent.SomeDataToSynchronize.Add(new SomeData { SomeIntData = -3, SomeFloatData = 0.25f });
        // Starts at 8 bytes and may grow up to 1024, so the two entries fit.
        FastBufferWriter writer = new FastBufferWriter(8, Unity.Collections.Allocator.Temp, 1024);
        sent.WriteField(writer);

        DataListNetworkVariable received = new DataListNetworkVariable();
        // The pre-filled entry checks that ReadField replaces the list: two entries come back, not
        // three.
        received.SomeDataToSynchronize.Add(new SomeData());
        received.ReadField(new FastBufferReader(writer, Unity.Collections.Allocator.Temp));
        Assert.Equal(2, received.SomeDataToSynchronize.Count);
        Assert.Equal((5, 1.5f), (received.SomeDataToSynchronize[0].SomeIntData, received.SomeDataToSynchronize[0].SomeFloatData));
        Assert.Equal(new List<ulong> { 7, ulong.MaxValue }, received.SomeDataToSynchronize[0].SomeListOfValues);
        Assert.Equal((-3, 0.25f), (received.SomeDataToSynchronize[1].SomeIntData, received.SomeDataToSynchronize[1].SomeFloatData));
        Assert.Empty(received.SomeDataToSynchronize[1].SomeListOfValues);
    }

    [Fact]
    public void InputManagerContainerAllocatesAndLooksUp()
    {
        Begin();
        InputManagerContainer container = InputManagerContainer.Instance;
        Assert.Equal("Player2", container.GetInputManager("Player2").PlayerID);
        // A second mapping for "A" overwrites the first.
        container.Allcation("A", "Player1");
        container.Allcation("A", "Player2");
        Assert.Equal("Player2", container.GetInputManagerAllcation("A").PlayerID);
        Assert.Equal("Player2", container.GetInputManagerAllcationKey("A"));
        // "Multi", an empty id and an unknown player id all give no manager; an unknown key gives
        // an empty string.
        container.Allcation("B", "Multi");
        container.Allcation("C", "");
        container.Allcation("D", "Player9");
        Assert.Null(container.GetInputManagerAllcation("B"));
        Assert.Null(container.GetInputManagerAllcation("C"));
        Assert.Null(container.GetInputManagerAllcation("D"));
        Assert.Null(container.GetInputManagerAllcation("Nobody"));
        Assert.Equal("", container.GetInputManagerAllcationKey("Nobody"));
        container.AllcationClear();
        Assert.Null(container.GetInputManagerAllcation("A"));
        NoErrors();
    }
}
