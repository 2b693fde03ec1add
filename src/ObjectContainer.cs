/*
 * Keeps the scene's registry of placed aquarium objects and of dropped clicker objects, and
 * applies house, sky, light, wall and soil settings. A placed object is instantiated from data
 * looked up by id, parented under AquariumArea, given a guid that no other entry in
 * aquariumObjects has, initialized and then added to the list. Loading from save data clears the
 * list and rebuilds each entry through that same path. Clicker objects are parented under
 * AquariumTF, pushed by a small random impulse and tracked so fish can ask whether any exist,
 * whether a guid is still present, and which one is nearest. Start must run before ResetSoil,
 * since it captures the soil vertices that ResetSoil restores.
 */
using JetBrains.Annotations;
using MoreMountains.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reached elsewhere through MMSingleton&lt;ObjectContainer&gt;.Instance, as the fish code does
/// every frame.
/// </summary>
public class ObjectContainer : MMSingleton<ObjectContainer>
{
    /// <summary>
    /// Filled only by GenerateObject; the guid uniqueness check runs against this list.
    /// </summary>
    public List<AquariumObject> aquariumObjects = new List<AquariumObject>();
    /// <summary>
    /// Fish read this list every frame to pick a target to eat.
    /// </summary>
    public List<ClickerObject> clickerObjects = new List<ClickerObject>();

    [SerializeField]
    public List<HouseObjectLink> houseObjectLinks = new List<HouseObjectLink>();
    public GameObject soilObject;
    /// <summary>
    /// Stays null until Start runs.
    /// </summary>
    Vector3[] defaultSoilVertices;

    public Transform AquariumTF;
    public Transform AquariumArea;
    public GameObject wallObject;
    public MeshRenderer LightObject;
    public Light AquariumLight;

    protected override void Awake()
    {
        base.Awake();
    }

    void Start()
    {
        defaultSoilVertices = soilObject.GetComponent<MeshEdit>().GetVertices();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Empty guid and name make GenerateObject create a fresh guid and use the data's default name.
    /// </summary>
    public void GenerateObjectDebugButton(int id)
    {
        var obj = GenerateObject(id, "", "");
        MMSingleton<AquariumGameManager>.Instance.catchObj.CatchObject(obj.gameObject);
    }

    public AquariumObject GenerateObject(int id, string guid, string name)
    {
        AquariumObjData data = MMPersistentSingleton<AquariumObjectDatas>.Instance.GetData(id);

        return GenerateObject(data, AquariumArea, guid, name);
    }

    public AquariumObject GenerateObject(AquariumObjData data, Transform parent, string guid,
        string name)
    {
        var obj = Instantiate(data.aquariumObject);
        obj.transform.parent = parent;
        // Uniform scale relative to the parent: a DefaultScale of 2 gives (2, 2, 2).
        obj.transform.localScale = Vector3.one * data.DefaultScale;
        obj.transform.localPosition = Vector3.zero;

        // An empty guid marks a new object; format "N" gives 32 hex digits with no hyphens.
        if (guid == "")
        {
            guid = System.Guid.NewGuid().ToString("N");
        }
        // Regenerates until no registered object shares the guid, so a saved guid that collides
        // with an earlier entry is silently replaced by a new one.
        while (true)
        {
            bool isOk = true;
            foreach (var o in aquariumObjects)
            {
                if (o.GetGuid() == guid)
                {
                    isOk = false;
                    break;
                }
            }
            if (isOk) break;
            guid = System.Guid.NewGuid().ToString("N");
        }

        obj.Initialize(data, guid, name == "" ? data.Name : name);

        // Added only after the guid check, so the object never compares against itself.
        aquariumObjects.Add(obj);

        return obj;
    }

    public void LoadObjectsFromSaveData(AquariumObjectSaveDataList aquariumObjectSaveDataList)
    {
        // A null list leaves the current objects in place, while an empty list still clears them
        // all.
        if (aquariumObjectSaveDataList != null && aquariumObjectSaveDataList.aquariumObjectSaveDatas != null)
        {
            // Destroy only takes effect at the end of the frame, so the list can still be iterated
            // here and cleared afterwards.
            foreach (var obj in aquariumObjects)
            {
                Destroy(obj.gameObject);
                Destroy(obj);
            }
            aquariumObjects.Clear();

            foreach (var obj in aquariumObjectSaveDataList.aquariumObjectSaveDatas)
            {
                var aqobj = GenerateObject(obj.id, obj.uniqueId, obj.name);
                // The saved transform is applied directly and is also passed to the object's own
                // setters.
                aqobj.transform.localPosition = obj.position;
                aqobj.transform.localEulerAngles = obj.angle;
                aqobj.SetSize(obj.sizePer);
                aqobj.SetPos(obj.position);
                aqobj.SetRot(obj.angle);
            }
        }
    }

    public void DeleteObj(AquariumObject obj)
    {
        // Objects not in the list are ignored, so deleting the same object twice does nothing.
        if (aquariumObjects.Contains(obj))
        {
            aquariumObjects.Remove(obj);
            GameObject.Destroy(obj.gameObject);
            Destroy(obj);
        }
    }

    /// <summary>
    /// Takes an existing ClickerObject rather than instantiating one; it must carry a Rigidbody for
    /// the impulse.
    /// </summary>
    public void GenerateClickerObject(ClickerObject obj, Vector3 pos)
    {
        obj.transform.parent = AquariumTF;
        obj.transform.localPosition = pos;
        var rd = obj.GetComponent<Rigidbody>();
        obj.transform.localScale = Vector3.one * 0.01f;
        // Impulse ranges: x from -0.01 to 0.01, y from -0.03 to -0.02 (always downward in world
        // space), and z from -0.002 to 0.002 after the 0.2 factor.
        rd.AddForce(new Vector3(UnityEngine.Random.Range(-0.01f, 0.01f), UnityEngine.Random.Range(-0.02f, -0.03f),
            UnityEngine.Random.Range(-0.01f, 0.01f) * 0.2f), ForceMode.Impulse);

        clickerObjects.Add(obj);
    }

    public void RemoveClickerObject(ClickerObject obj)
    {
        // Destroy runs even when the object was not in the list.
        clickerObjects.Remove(obj);
        GameObject.Destroy(obj.gameObject);
    }

    public bool IsReserveClickerObject()
    {
        return clickerObjects.Count > 0;
    }

    public bool IsContainClickerObjectGUID(string guid)
    {
        // Lets a fish notice that the target it still references has been removed.
        return clickerObjects.Exists((obj) => obj.GetGuid() == guid);
    }

    /// <summary>
    /// The distance argument is an exclusive upper bound. With a bound of 0.4 and objects at 0.3
    /// and 0.2, the 0.2 object is returned; if none is closer than the bound, the result is null.
    /// </summary>
    public ClickerObject GetMostNearClickerObject(Vector3 pos, float distance)
    {
        ClickerObject result = null;
        float diss = distance;

        foreach (var obj in clickerObjects)
        {
            float dis = Vector3.Distance(obj.transform.position, pos);
            if (dis < diss)
            {
                diss = dis;
                result = obj;
            }
        }
        return result;
    }

    /// <summary>
    /// If Sky1 is null, the plain sky material is set as the skybox; otherwise the lighting manager
    /// chooses one. Only houses whose ID matches are shown, so an id with no match hides every
    /// house.
    /// </summary>
    public void SetVisibleHouse(int id, Material sky, Gradient gradient, Material Sky1, Material Sky2, Material Sky3, Material Sky4)
    {
        MMSingleton<RealTimeLightingManager>.Instance.Sky1 = Sky1;
        MMSingleton<RealTimeLightingManager>.Instance.Sky2 = Sky2;
        MMSingleton<RealTimeLightingManager>.Instance.Sky3 = Sky3;
        MMSingleton<RealTimeLightingManager>.Instance.Sky4 = Sky4;
        if (MMSingleton<RealTimeLightingManager>.Instance.Sky1 == null)
        {
            RenderSettings.skybox = sky;
        }
        else
        {
            MMSingleton<RealTimeLightingManager>.Instance.SetSkyBox();
        }
        foreach (var link in houseObjectLinks)
        {
            if (link.ID == id)
            {
                link.House.SetActive(true);
            }
            else
            {
                link.House.SetActive(false);
            }
        }
        MMSingleton<RealTimeLightingManager>.Instance.skyBoxGradient = gradient;
    }

    public void ChangeLightColor(float r, float g, float b, float intensity)
    {
        // The factor is 2^2 = 4, so the emission colour is HDR: an r of 0.5 becomes 2. The Light
        // itself gets the unscaled colour.
        float factor = Mathf.Pow(2, 2f);
        LightObject.material.SetColor("_EmissionColor", new Color(r * factor, g * factor, b * factor));
        AquariumLight.intensity = intensity;
        AquariumLight.color = new Color(r, g, b);
        MMPersistentSingleton<SaveDataManager>.Instance.GetData().aquariumSaveData.SetLight(r, g, b, intensity);
    }


    /// <summary>
    /// Returns the emission colour, which is four times the r, g, b passed to ChangeLightColor.
    /// </summary>
    public Color GetLightColor()
    {
        return LightObject.material.GetColor("_EmissionColor");
    }

    public void ResetSoil()
    {
        soilObject.GetComponent<MeshEdit>().UpdateVertices(defaultSoilVertices);
    }

    public void ChangeWallColor(float r, float g, float b)
    {
        wallObject.GetComponent<MeshRenderer>().material.color = new Color(r, g, b);
        MMPersistentSingleton<SaveDataManager>.Instance.GetData().aquariumSaveData.SetWallColor(r, g, b);
    }

    public void DeleteAllObj()
    {
        // Destruction is deferred, so the indexes stay valid until the list is cleared after the
        // loop.
        for (int i = 0; i < aquariumObjects.Count; i++)
        {
            var obj = aquariumObjects[i];

            GameObject.Destroy(obj.gameObject);
            Destroy(obj);
        }
        aquariumObjects.Clear();
    }

    public bool CheckInObject(int id)
    {
        // True if any placed object's data id matches, whatever its guid.
        return aquariumObjects.Exists((a) => a.GetData().id == id);
    }
}


/// <summary>
/// Pairs a house id with the GameObject that SetVisibleHouse toggles; serializable so it can be
/// edited in the inspector.
/// </summary>
[System.Serializable]
public class HouseObjectLink
{
    public int ID;
    public GameObject House;
}
