/*
 * Serializable customization choices stored as integer ids, all starting at zero.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomizeSaveData
{
	public int body;
	public int spinner;
    public int anim;
    public int accessory;
    public CustomizeSaveData()
    {
        body = 0;
        spinner = 0;
        anim = 0;
        accessory = 0;
    }
}
