/*
 * Serializable wrapper whose constructor creates a new SettingData.
 */
using System;
using UnityEngine;

[Serializable]
public class SettingSaveData
{
    public SettingData settingData;

    public SettingSaveData()
    {
        settingData = new SettingData();
    }
}
