/*
 * Connects to Steam once for the whole game and writes stats keyed by each StatsName member's
 * name. Awake starts the client and listens for achievement progress, and quitting shuts the
 * client down.
 */
using UnityEngine;
using MoreMountains.Tools;
using Steamworks;
using Steamworks.Data;

public class SimpleSteamManager : MMPersistentSingleton<SimpleSteamManager>
{
    /// <summary>
    /// Names are the Steam stat keys; the order fixes the numbers 4 to 11 that ShopManager casts.
    /// </summary>
    public enum StatsName
    {
        fish_num,
        fish_up,
        fish_feed,
        p_in_p,
        shop_fish_max,
        shop_natural_max,
        shop_object_max,
        shop_soil_max,
        shop_wall_max,
        shop_room_max,
        shop_tank_max,
        shop_all_max,
    }

    public uint AppId = 480;

    protected override void Awake()
    {
        base.Awake();
        try
        {
            // A failed start is swallowed, so the game continues without Steam.
            SteamClient.Init(AppId);
        }
        catch (System.Exception e)
        {
        }

        SteamUserStats.OnAchievementProgress += AchievementChanged;
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnApplicationQuit()
    {
        SteamClient.Shutdown();
    }

    public void GetAchievement()
    {
    }

    void AchievementChanged( Achievement ach, int currentProgress, int progress )
    {
        if (ach.State)
        {
            // This would indicate we unlocked this achievement
            Debug.Log(ach.Name + " WAS UNLOCKED!");
        }
    }

    public void ResetStats()
    {
        // Clears all stats and achievements, saves that, then re-requests stored values.
        SteamUserStats.ResetAll(true);
        SteamUserStats.StoreStats();
        SteamUserStats.RequestCurrentStats();
    }

    /// <summary>
    /// Writes and saves immediately; if that throws before stats arrived, a not-logged-in message
    /// appears.
    /// </summary>
    public void SetStat(StatsName statsName, int value)
    {
        try
        {
            SteamUserStats.SetStat(statsName.ToString(), value); 
            SteamUserStats.StoreStats();
        }
        catch
        {
            if (SteamUserStats.StatsRecieved == false)
            {
                Debug.LogError("NOT LOGIN STEAM");
                MessageWindow.Play("NOT LOGIN STEAM", null, null, true, false);
            }
        }
    }

    public int GetStat(StatsName statsName)
    {
        return SteamUserStats.GetStatInt(statsName.ToString());
    }
}
