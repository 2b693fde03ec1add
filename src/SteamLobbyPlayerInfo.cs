/*
 * One roster panel: SteamLobbyManager sets steamName, steamId and isReady, and Start shows the
 * name and hides the ready marker.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class SteamLobbyPlayerInfo : MonoBehaviour
{
    [SerializeField] private Text playerName;
    public string steamName;
    public ulong steamId;
    public Image readyImage;
    public bool isReady;
    public RawImage SlimeImage;

    public List<RenderTexture> renderTextures;

    void Start()
    {
        playerName.text = steamName;
        readyImage.gameObject.SetActive(false);
    }
}
