/*
 * Gives each lobby mesh its render texture at start, and DisplayUpdate hands the second texture
 * set to lobby player entries. Start pairs renderers and renderTextures by index, so
 * renderTextures needs at least as many entries as renderers.
 */
using System.Collections.Generic;
using UnityEngine;

using MoreMountains.Tools;

public class LobbyMultiObjects : MonoBehaviour
{
    public List<RenderTexture> renderTextures;
    public List<RenderTexture> renderTextures2;
    public List<MeshRenderer> renderers;
    public Dictionary<ulong, int> ids;

    void Start()
    {
        for (int i = 0; i < renderers.Count; i++)
        {
            renderers[i].material.mainTexture = renderTextures[i];
        }
    }

    void Update()
    {
      
    }

    public void DisplayUpdate()
    {
        var v = SteamNetworkManager.Instance.MultiplayDataManager.PlayerGameIDs;
        //リスト番号
        int j = 0;

        // j follows the playerInfo dictionary's enumeration order, so that order decides each
        // player's texture.
        foreach (var item in MMSingleton<SteamLobbyManager>.Instance.playerInfo)
        {
            if (MMSingleton<SteamLobbyManager>.Instance.playerInfo.ContainsKey(item.Key))
            {
                MMSingleton<SteamLobbyManager>.Instance.playerInfo[item.Key].GetComponent<SteamLobbyPlayerInfo>().SlimeImage.texture = renderTextures2[j];
            }
            j++;
        }


    }
    
}
