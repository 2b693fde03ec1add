using System.Collections.Generic;
using System.Reflection;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

// The Main scene's multiplayer part: Netcode's NetworkManager, the local and Steam lobby managers.
public static partial class MainScene
{
    static void Network()
    {
        Make<NetworkManager>("NetworkManager");
        MultiplayDataManager data = Make<MultiplayDataManager>("MultiplayDataManager");
        data.gameObject.AddComponent<NetworkObject>();
        StubRuntime.MakePrefab(data);
        Make<LocalNetworkManager>("LocalNetworkManager").MultiplayDataManagerPrefab = data;
        SteamNetworkManager steam = Make<SteamNetworkManager>("SteamNetworkManager");
        steam.MultiplayDataManagerPrefab = data;
        Make<NetworkObject>("SteamNetworkTransmission").gameObject.AddComponent<SteamNetworkTransmission>();
        Make<NetworkObject>("MultiPlayShareData").gameObject.AddComponent<MultiPlayShareData>();

        InputManagerContainer inputs = Make<InputManagerContainer>("InputManagerContainer");
        for (int i = 1; i <= 2; i++)
        {
            MachoInputManager input = Make<MachoInputManager>("Player" + i, inputs.transform);
            input.PlayerID = "Player" + i;
            inputs.inputManagers.Add(input);
        }
        Make<NetworkObject>("NetworkInput").gameObject.AddComponent<NetworkInput>();

        // The lobby's player entry, copied into playerBox for each member.
        SteamLobbyPlayerInfo entry = Wire(Make<SteamLobbyPlayerInfo>("SinglePlayerBox"));
        StubRuntime.MakePrefab(entry);
        LobbyMultiObjects objects = Make<LobbyMultiObjects>("LobbyMultiObjects");
        objects.renderTextures = new List<RenderTexture>();
        objects.renderTextures2 = new List<RenderTexture>();
        objects.renderers = new List<MeshRenderer>();
        for (int i = 0; i < SteamNetworkManager.MAX_PLAYER; i++)
        {
            objects.renderTextures.Add(new RenderTexture(256, 256, 16) { name = "Slime" + i });
            objects.renderTextures2.Add(new RenderTexture(256, 256, 16) { name = "SlimeIcon" + i });
            MeshRenderer slime = Make<MeshRenderer>("Slime" + i, objects.transform);
            slime.sharedMaterial = Mat("Slime" + i);
            objects.renderers.Add(slime);
        }

        SteamLobbyManager lobbyManager = Make<SteamLobbyManager>("SteamLobby", canvas);
        lobbyManager.lobbyMultiObjects = objects;
        Set(lobbyManager, "singlePlayerBox", entry.gameObject);
        Wire(lobbyManager);
        GameObject Field(string name) => (GameObject)typeof(SteamLobbyManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(lobbyManager);
        GameObject menu = Field("menu"), lobby = Field("lobby"), ready = Field("readyBtn"), notReady = Field("notReadyBtn");
        lobby.SetActive(false);
        Field("search").SetActive(false);
        Make<Button>("HostButton", menu.transform).onClick.AddListener(steam.StartHost);
        Make<Button>("LeaveButton", lobby.transform).onClick.AddListener(steam.Leave);
        foreach (string name in new[] { "playerBox", "readyBtn", "notReadyBtn", "startBtn", "privateToggle" })
        {
            Field(name).transform.SetParent(lobby.transform, false);
        }
        Button readyButton = ready.AddComponent<Button>();
        readyButton.onClick.AddListener(() => lobbyManager.ReadyBtn(true));
        readyButton.onClick.AddListener(() => ready.SetActive(false));
        readyButton.onClick.AddListener(() => notReady.SetActive(true));
        Button notReadyButton = notReady.AddComponent<Button>();
        notReadyButton.onClick.AddListener(() => lobbyManager.ReadyBtn(false));
        notReadyButton.onClick.AddListener(() => notReady.SetActive(false));
        notReadyButton.onClick.AddListener(() => ready.SetActive(true));
        Field("startBtn").AddComponent<Button>().onClick.AddListener(lobbyManager.StartMap);
        Field("privateToggle").AddComponent<Toggle>();
    }
}
