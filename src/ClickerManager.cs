/*
 * Handles food-mode clicking and passive income. In Food mode, a ray is cast each frame from the
 * mouse against layer 18 within 10 units. A left click that hits spawns a ClickerObject at an
 * adjusted point inside the aquarium. When AutoClicker is on, that spot is remembered and further
 * objects spawn there every 0.375 seconds until a click misses. Independently of the mode,
 * autoPower points are added each time autoClickTime reaches autoSpeed seconds. The Update*Data
 * methods set click power, speed and auto power from ClickerDatas by Id, and
 * AquariumGameManager.Load sets autoPower through SetPower.
 */
using System.Linq;
using System.Numerics;
using HSVPicker;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using static AquariumGameManager;
using Vector3 = UnityEngine.Vector3;

public class ClickerManager : MMSingleton<ClickerManager>
{
    public BigInteger clickPower = 1;
    public BigInteger clickCount = 0;
    /// <summary>
    /// Seconds since the last passive payout.
    /// </summary>
    public float autoClickTime = 0;
    /// <summary>
    /// Seconds between passive payouts.
    /// </summary>
    public float autoSpeed = 1;
    /// <summary>
    /// Points per passive payout; zero disables the payout.
    /// </summary>
    public BigInteger autoPower = 0;
    protected bool isInitialized;
    public ClickerObject clickerObject;
    public bool AutoClicker;
    /// <summary>
    /// True while a remembered auto-spawn position is active.
    /// </summary>
    private bool SetAutoClicker;
    /// <summary>
    /// Seconds since the last automatic spawn.
    /// </summary>
    float AutoClickerCount = 0;
    /// <summary>
    /// Aquarium-local spawn point reused by the auto clicker.
    /// </summary>
    public Vector3 AutoClickPos;

    /// <summary>
    /// Volume that spawn points are pushed into or checked against.
    /// </summary>
    public BoxCollider baseClickerBox;

    public int PlayFoodCount = 10;
    void Start()
    {
        autoClickTime = 0;
    }

    public void Init()
    {

        ShopSaveData dats = MMPersistentSingleton<SaveDataManager>.Instance.GetShopData();

        ClickerDatas data = MMPersistentSingleton<ClickerDatas>.Instance;
        isInitialized = true;
    }

    public void SetPower(BigInteger set)
    {
        autoPower = set;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isInitialized)
        {
            Init();
        }

        if (MMSingleton<AquariumGameManager>.Instance.GetMode() == Mode.Food)
        {

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();
            int layerMask = 1 << 18;
            bool isHit = Physics.Raycast(ray, out hit, 10f, layerMask);
            if (Input.GetMouseButtonDown(0))
            {
                if (isHit)
                {
                    for (int i = 0; i < 1; i++)
                    {
                        ClickerObject obj = Instantiate(clickerObject);
                        // Each spawned object gives 1 point per success, lives 5 seconds and is
                        // removed after 3 successes.
                        obj.Initialize(1, 5, 3);


                        Vector3 objPos = hit.point;
                        // When the hit object has a BoxCollider, the point moves 0.3 units further
                        // along the ray, but only if the new point lies inside baseClickerBox.
                        if (hit.transform.gameObject.TryGetComponent<BoxCollider>(out BoxCollider box))
                        {
                            if (baseClickerBox.bounds.Contains(objPos + ray.direction * 0.3f))
                            {
                                objPos += ray.direction * 0.3f;
                            }
                        }
                        else if (hit.transform.gameObject.TryGetComponent<Collider>(out Collider c) && !baseClickerBox.bounds.Contains(objPos))
                        {
                            // For another collider whose hit lies outside baseClickerBox, the ray
                            // restarts 0.01 units past that surface to find the next layer-18
                            // surface, and the same 0.3 push applies there. If nothing is found,
                            // the auto position is cleared and the loop exits before the object is
                            // handed to ObjectContainer.
                            ray.origin = objPos + ray.direction * 0.01f;
                            if (Physics.Raycast(ray, out hit, 10f, layerMask))
                            {
                                objPos = hit.point;
                                if (baseClickerBox.bounds.Contains(objPos + ray.direction * 0.3f))
                                {
                                    objPos += ray.direction * 0.3f;
                                }
                            }
                            else
                            {
                                if (AutoClicker && SetAutoClicker)
                                {
                                    SetAutoClicker = false;

                                }
                                break;
                            }
                        }

                        // The point is converted to the aquarium's local space before spawning, so
                        // the stored auto position follows the aquarium transform.
                        Vector3 LocalPos = MMSingleton<ObjectContainer>.Instance.AquariumTF.InverseTransformPoint(objPos);
                        MMSingleton<ObjectContainer>.Instance.GenerateClickerObject(obj, LocalPos);
                        if (AutoClicker)
                        {
                            AutoClickPos = LocalPos;
                            SetAutoClicker = true;
                            AutoClickerCount = 0;
                        }
                        MMSingleton<SoundManager>.Instance.PlaySe(1);
                    }

                }
                else
                {
                    // A click that misses layer 18 turns off the remembered auto position.
                    if (AutoClicker && SetAutoClicker)
                    {
                        SetAutoClicker = false;
                    }
                }
            }



            // Shows the food cursor only while the mouse is over a valid target.
            if (isHit)
            {
                Cursor.SetCursor(MMSingleton<AquariumGameManager>.Instance.foodCursor, MMSingleton<AquariumGameManager>.Instance.cursolPos, CursorMode.Auto);
            }
            else
            {
                Cursor.SetCursor(null, MMSingleton<AquariumGameManager>.Instance.cursolPos, CursorMode.Auto);
            }
        }


        // For example, autoSpeed 1 and autoPower 5 add 5 points about once per second.
        // autoClickTime resets to 0, so any overshoot past autoSpeed is dropped.
        autoClickTime += Time.deltaTime;
        if (autoClickTime >= autoSpeed && autoPower > 0)
        {
            MMSingleton<AquariumGameManager>.Instance.UpdatePoint(autoPower);
            autoClickTime = 0;
        }

        if (AutoClicker && SetAutoClicker)
        {
            AutoClickerCount += Time.deltaTime;
            // While the auto position is active, an object spawns at AutoClickPos every 3/8 =
            // 0.375 seconds.
            if (AutoClickerCount >= (1f / 8f) * 3f)
            {
                AutoClickerCount = 0;
                ClickerObject obj = Instantiate(clickerObject);
                obj.Initialize(1, 5, 3);
                MMSingleton<SoundManager>.Instance.PlaySe(1);
                MMSingleton<ObjectContainer>.Instance.GenerateClickerObject(obj, AutoClickPos);
            }
        }
    }

    public void UpdateClickerPoints(BigInteger add)
    {
    }

    /// <summary>
    /// Each of these looks up one entry by Id and copies a single value from it.
    /// </summary>
    public void UpdateClickPowerData(int id)
    {
        ClickerDatas data = MMPersistentSingleton<ClickerDatas>.Instance;
        clickPower = data.ClickPointDatas.Find(a => a.Id == id).GetAdd();
    }

    public void UpdateAutoSpeedData(int id)
    {
        ClickerDatas data = MMPersistentSingleton<ClickerDatas>.Instance;
        autoSpeed = data.AutoSpeedDatas.Find(a => a.Id == id).Speed;

    }
    public void UpdateAutoPointData(int id)
    {
        ClickerDatas data = MMPersistentSingleton<ClickerDatas>.Instance;
        autoPower = data.AutoPointDatas.Find(a => a.Id == id).GetAdd();

    }
}
