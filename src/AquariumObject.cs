/*
 * A placed aquarium object: Initialize stores its data asset, guid and display name, and the
 * getters and setters read and write its position, Euler rotation and scale relative to its
 * parent.
 */
using UnityEngine;

public class AquariumObject : MonoBehaviour
{
    AquariumObjData data;
    string guid = "";
    string objName = "";

    public void Initialize(AquariumObjData _data, string _guid, string name)
    {
        data = _data;
        guid = _guid;
        objName = name;
    }

    public string GetGuid()
    {
        return guid;
    }

    public string GetName()
    {
        return objName;
    }

    public void SetName(string name)
    {
        objName = name;
    }

    public AquariumObjData GetData()
    {
        return data;
    }

    public Vector3 GetPos()
    {
        return transform.localPosition;
    }

    public void SetPos(Vector3 pos)
    {
        transform.localPosition = pos;
    }

    public Vector3 GetRot()
    {
        return transform.localEulerAngles;
    }

    public void SetRot(Vector3 rot)
    {
        transform.localEulerAngles = rot;
    }

    // The size is kept as a factor of the data's DefaultScale, as the save data stores it.
    public float GetSize()
    {
        // Only the x axis is read, as SetSize scales all three axes evenly; for example,
        // DefaultScale 2 and localScale 3 give 1.5. Initialize must have set data first.
        return transform.localScale.x / data.DefaultScale;
    }

    public void SetSize(float per)
    {
        transform.localScale = Vector3.one * data.DefaultScale * per;
    }
}
