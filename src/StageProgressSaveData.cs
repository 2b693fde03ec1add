/*
 * Serializable stage snapshot (transform, speed, state, timer, held item ids) plus a record
 * holding item ids alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StageProgressSaveData
{
	public Vector3 Pos;
	public Vector3 EulerAngle;
	public Vector2 Speed;
	public float Angle;
	public Vector3 NewPosition;
	public int State;
	public float Time;
	public List<int> haveItemIds;
}

[Serializable]
public class InventoryProgressSaveData
{
    public List<int> haveItemIds;
}
