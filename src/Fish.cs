/*
 * Drives one aquarium fish each frame: it finds nearby fish in its SimFish parent, chases and eats
 * the nearest clicker object while ObjectContainer has one reserved, and otherwise wanders on a
 * random timer with short torque bursts and occasional special poses picked from its FishData.
 * Update gathers steering into the shared accel field from the food chase, wall checks and
 * obstacle raycasts, then UpdateMove turns it into velocity and position and clears it, so
 * steering has to run before UpdateMove each frame. While a special motion started through
 * SetMotion plays, movement and motion-state updates are skipped until its timer coroutine clears
 * SpMotion. Power and AutoPower come from FishData and the saved shop level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;
using System.Linq;
using System.Security.Cryptography;
using System;
using System.Runtime.ExceptionServices;
using Unity.Collections;
using Unity.Netcode;
using Unity.Netcode.Components;
using MoreMountains.CorgiEngine;
using BigInteger = System.Numerics.BigInteger;

public class Fish : MonoBehaviour
{
    public enum MotionState
    {
        /// <summary>
        /// The integer values are written to the Animator "Pose" integer, and motion data casts its
        /// Motion number to this enum, so the values must match the animator.
        /// </summary>
        None = 0, Idle = 1, Swim = 2, Swim2 = 3, a = 4, b = 5, c = 6, udetate = 7, butterfly = 8, walk = 13, pose = 22
    }
    public enum MotionPattern
    {
        /// <summary>
        /// Cast from each motion entry's Pattern number in JudgeSpMotion; NONE (0) means the entry
        /// has no condition.
        /// </summary>
        NONE = 0, UnderMesh, BarbellIn, NearOther, SpinnerIn, Night
    }
    public float turnTime = 0.0f;
    public float countTurnTime = 8.0f;
    public float buoyancy = 0.01f;
    public float gravity = 0.01f;
    public FishData data;
    public Vector3 goMove = Vector3.zero;


    public GameObject macho;

    public ulong lastHavePlayer = 999;

    //食べた餌に対する経験値
    public float exp;

    public string guid = "";

    //ファイルから読み込んだ際に使用する名前
    public string Name = "";

    /// <summary>
    /// Recomputed from FishData.Power, which is parsed from a string, and the saved level by
    /// Initialize and RefreshData.
    /// </summary>
    public BigInteger Power = 1;
    public BigInteger AutoPower = 1;

    protected Animator machoAnim;
    protected Animator[] animators;

    [NonSerialized]
    public bool editRayFlag = false;
    protected bool preEditRayFlag = false;

    protected RagdollController RC;
    protected bool animPlay = false;
    protected float eatTimeMax = 1;
    protected float eatTime = 0.0f;
    /// <summary>
    /// The clicker object being chased; the guid below is kept so Update can ask ObjectContainer
    /// whether the object still exists before using it.
    /// </summary>
    protected ClickerObject targetClickerObject = null;
    protected string targetClickerObjectGuid = "";
    protected float damageSpan = 1;
    protected float damageTime = 0.0f;

    /// <summary>
    /// Its position is copied into colPos, the point used for every neighbor, wall and ray test
    /// instead of the fish's own transform.
    /// </summary>
    public Transform BasePositionObject;
    public Vector3 pos = Vector3.zero;
    protected Vector3 prePos = Vector3.zero;
    /// <summary>
    /// Steering summed during a frame by the food chase, UpdateWalls and UpdateObstruct, then used
    /// and reset to zero by UpdateMove.
    /// </summary>
    protected Vector3 accel = Vector3.zero;
    protected Vector3 preAccel = Vector3.zero;
    protected bool wallJudge = false;

    /// <summary>
    /// Rebuilt every frame by UpdateNeighbors; stays empty when there is no SimFish parent.
    /// </summary>
    protected List<Fish> neighbors = new List<Fish>();

    [SerializeField] protected float rotationSpeed = 0.01f;
    /// <summary>
    /// rotation_Interval is the current wait between wander decisions and is re-rolled after each
    /// one; base_rotation_Interval keeps the value it had in Start as the lower bound for those
    /// rolls.
    /// </summary>
    [SerializeField] protected float rotation_Interval = 3.0f;
    protected float base_rotation_Interval = 3.0f;
    protected Vector3 currentTorque = Vector3.zero;
    protected float currentTorquePower = 0.0f;
    public float firstTorquePower = 0.01f;
    public float torqueTime = 0.5f;
    /// <summary>
    /// Seconds since the last wander decision in UpdateMotionState.
    /// </summary>
    protected float t = 0;
    protected MotionState motionState = MotionState.Idle;
    /// <summary>
    /// An obstacle hit closer than this pushes the fish back; a farther hit only makes it slide
    /// along the surface.
    /// </summary>
    protected float rayRange = 0.05f;
    /// <summary>
    /// True while a pose from SetMotion plays; it blocks movement, wander decisions and further
    /// SetMotion calls.
    /// </summary>
    protected bool SpMotion = false;
    /// <summary>
    /// Handle of the MotionTimeCount coroutine, so another fish can stop it in JudgeSpMotion.
    /// </summary>
    public Coroutine currentCoroutine = null;

    /// <summary>
    /// Start reads data.initSpeed, so this has to run before Start does.
    /// </summary>
    public void Initialize(FishData goldfishData, string _guid, string name)
    {
        data = goldfishData;
        gameObject.SetActive(true);
        GameObject prefab = data.prefab;
        guid = _guid;
        machoAnim = GetComponent<Animator>();

        pos = transform.position;

        // A missing level record counts as level 1, and a saved Level n gives levelInt n + 1.
        FishLevelData level = MMPersistentSingleton<SaveDataManager>.Instance.GetShopData().FishLevelDataList.GetData(data.Id);
        int levelInt = 1;
        if (level != null)
        {
            levelInt = level.Level + 1;
        }
        // percent is the bonus as a whole percentage: levelInt 3, CalcValue 0.5 and CalcPow 2 give
        // 1.5² = 2.25, so 225, and Power = base + base × 225 / 100 with BigInteger division
        // truncating. At levelInt 1 the bonus is skipped and Power equals the base.
        int percent = (int)(Mathf.Pow(levelInt * data.CalcValue, data.CalcPow) * 100);
        BigInteger basePower = BigInteger.Parse(data.Power);
        BigInteger addPower = basePower * percent / 100;
        Power = (levelInt == 1 ? basePower : basePower + addPower);

        basePower = BigInteger.Parse(data.AutoPower);
        addPower = basePower * percent / 100;
        AutoPower = (levelInt == 1 ? basePower : basePower + addPower);

        Name = name;
    }

    public SimFish simFish { get; set; }
    public Vector3 velocity { get; protected set; }
    public Vector3 colPos { get; protected set; }

    /// <summary>
    /// simFish stays null when the parent has no SimFish, and that turns off neighbor and wall
    /// handling; BasePositionObject must be assigned because colPos is read from it here.
    /// </summary>
    protected virtual void Start()
    {
        pos = transform.position;
        velocity = transform.forward * data.initSpeed;

        colPos = BasePositionObject.transform.position;
        simFish = transform.parent.GetComponent<SimFish>();
        base_rotation_Interval = rotation_Interval;

    }

    protected virtual void Update()
    {
        UpdateNeighbors();

        // Food seeking runs only while ObjectContainer reports a reserved clicker object; the fish
        // then faces its target and steers straight at it.
        if (MMSingleton<ObjectContainer>.Instance.IsReserveClickerObject())
        {
            if (targetClickerObject != null)
            {
                if (MMSingleton<ObjectContainer>.Instance.IsContainClickerObjectGUID(targetClickerObjectGuid))
                {
                    transform.LookAt(targetClickerObject.transform.position);
                    // butterfly doubles and walk halves maxSpeed, so with maxSpeed 1 the pull is 2
                    // or 0.5.
                    accel = (targetClickerObject.transform.position - transform.position).normalized * data.maxSpeed * (motionState == MotionState.butterfly ? 2.0f : (motionState == MotionState.walk ? 0.5f : 1.0f));
                }
                else
                {
                    // The target was removed elsewhere, so it is dropped and a new one is searched
                    // for below in the same frame.
                    targetClickerObject = null;
                    targetClickerObjectGuid = "";
                }
            }
            if (targetClickerObject == null)
            {
                // Only clicker objects within 0.4 units become targets; if none is in range the
                // target stays null.
                float range = 0.4f;

                targetClickerObject = MMSingleton<ObjectContainer>.Instance.GetMostNearClickerObject(transform.position, range);
                if (targetClickerObject != null)
                    targetClickerObjectGuid = targetClickerObject.GetGuid();
            }
            // Within 0.1 units the fish feeds: eatTime adds up frame time, and each time it
            // reaches eatTimeMax the object is credited with Power and the timer restarts.
            if (targetClickerObject != null && Vector3.Distance(transform.position, targetClickerObject.transform.position) < 0.1f)
            {
                eatTime += Time.deltaTime;
                if (eatTime >= eatTimeMax)
                {
                    targetClickerObject.SuccessObject(Power, true);
                    MMSingleton<TutorialManager>.Instance.CheckTutorial((int)TutorialData.Category.feed);
                    eatTime = 0.0f;
                    MMSingleton<AquariumGameManager>.Instance.PlayPointGetUi(transform.position, Power);

                }
            }
        }

        EditOutline();
        // During a special motion the food targeting above still runs, but walls, obstacles,
        // movement and state changes are skipped.
        if (SpMotion)
        {
            return;
        }
        wallJudge = false;
        // The order matters: these two add into accel, UpdateMove uses and clears it, and
        // UpdateMotionState then picks the state the animator receives.
        UpdateWalls();
        UpdateObstruct();
        UpdateMove();
        UpdateMotionState();
        machoAnim.SetInteger("Pose", (int)motionState);
    }

    protected virtual void UpdateMove()
    {
        // In Idle the fish only levels its x rotation and does not move.
        if (motionState == MotionState.Idle)
        {
            transform.localEulerAngles = (new Vector3(0, transform.localEulerAngles.y, transform.localEulerAngles.z));
            return;
        }
        float deltaTime = Time.deltaTime;
        // Acceleration is scaled by frame time, while the torque vector from ApplyTorque is added
        // to velocity as it is each frame.
        velocity += accel * deltaTime;
        if (currentTorque != Vector3.zero)
        {
            velocity += currentTorque;
        }
        Vector3 dir = velocity.normalized;
        float speed = velocity.magnitude;
        // Speed is clamped between minSpeed and maxSpeed × factor and the direction is kept: with
        // minSpeed 0.1 and maxSpeed 1 in butterfly, a speed of 3 becomes 2 and a speed of 0.05
        // becomes 0.1.
        velocity = Mathf.Clamp(speed, data.minSpeed, data.maxSpeed * (motionState == MotionState.butterfly ? 2.0f : (motionState == MotionState.walk ? 0.5f : 1.0f))) * dir;
        pos += velocity * deltaTime;

        Quaternion rot = Quaternion.LookRotation(velocity);
        this.transform.SetPositionAndRotation(pos, rot);
        colPos = BasePositionObject.transform.position;


        // Clearing accel here makes each frame's steering start from zero.
        accel = Vector3.zero;
        preAccel = Vector3.zero;
    }

    protected virtual void UpdateWalls()
    {
        if (!simFish)
        {
            return;
        }

        // The tank bounds come from the second BoxCollider returned by GetComponentsInParent,
        // centred on the parent's position. minx, miny and minz hold the negated lower bounds, so
        // -minx is parent x minus half the width.
        BoxCollider[] sizes = GetComponentsInParent<BoxCollider>();
        float maxx = sizes[1].size.x * 0.5f + transform.parent.position.x;
        float minx = sizes[1].size.x * 0.5f - transform.parent.position.x;
        float maxy = sizes[1].size.y * 0.5f + transform.parent.position.y;
        float miny = sizes[1].size.y * 0.5f - transform.parent.position.y;
        float maxz = sizes[1].size.z * 0.5f + transform.parent.position.z;
        float minz = sizes[1].size.z * 0.5f - transform.parent.position.z;

        // Each of the six walls pushes inward: the low x wall pushes toward +x, the high x wall
        // toward -x, and the same for y and z.
        accel +=
        CalcAccelAgainstWall(-minx - colPos.x, Vector3.right, colPos.x < -minx)
        + CalcAccelAgainstWall(-miny - colPos.y, Vector3.up, colPos.y < -miny)
        + CalcAccelAgainstWall(-minz - colPos.z, Vector3.forward, colPos.z < -minz)
        + CalcAccelAgainstWall(maxx - colPos.x, Vector3.left, colPos.x > maxx)
        + CalcAccelAgainstWall(maxy - colPos.y, Vector3.down, colPos.y > maxy)
        + CalcAccelAgainstWall(maxz - colPos.z, Vector3.back, colPos.z > maxz);
    }

    /// <summary>
    /// Returns a push of wallWeight × wallDistance / distance once the fish is closer than
    /// wallDistance or already outside. With wallDistance 0.2, wallWeight 1 and distance 0.1 the
    /// strength is 2; at 0.2 or more inside the wall it is zero.
    /// </summary>
    protected virtual Vector3 CalcAccelAgainstWall(float distance, Vector3 dir, bool isover)
    {
        distance = Mathf.Abs(distance);
        if (distance < data.wallDistance || isover)
        {
            return dir * (data.wallWeight / Mathf.Abs(distance / data.wallDistance));
        }
        return Vector3.zero;
    }

    protected virtual void UpdateNeighbors()
    {
        neighbors.Clear();
        if (!simFish)
        {
            return;
        }

        // A fish counts as a neighbor only if it is closer than neighborDistance and inside a cone
        // of half-angle neighborFov around the current heading. With neighborFov 90 the cosine is
        // 0, so any fish ahead of the side plane qualifies.
        float fovCos = Mathf.Cos(data.neighborFov * Mathf.Deg2Rad);
        float closeDistance = data.neighborDistance;

        List<Fish> fishes = simFish.Fishes;
        foreach (Fish boid in fishes)
        {
            if (boid == this)
            {
                continue;
            }

            Vector3 diff = boid.colPos - colPos;
            if (diff.magnitude >= closeDistance)
            {
                continue;
            }

            Vector3 diffDir = diff.normalized;
            if (Vector3.Dot(velocity.normalized, diffDir) <= fovCos)
            {
                continue;
            }

            neighbors.Add(boid);
        }
    }

    /// <summary>
    /// Adds the average unit direction away from each neighbor, scaled by separationWeight; with no
    /// neighbors it returns before dividing by the count.
    /// </summary>
    protected virtual void UpdateSeparation()
    {
        if (neighbors.Count == 0)
        {
            return;
        }

        Vector3 separation = Vector3.zero;
        foreach (Fish neighbor in neighbors)
        {
            separation += (colPos - neighbor.colPos).normalized;
        }
        separation /= neighbors.Count;

        accel += separation * data.separationWeight;
    }

    /// <summary>
    /// Pulls velocity toward the neighbors' mean velocity, by alignmentWeight times the difference.
    /// </summary>
    protected virtual void UpdateAlignment()
    {
        if (neighbors.Count == 0)
        {
            return;
        }

        Vector3 avgDir = Vector3.zero;
        foreach (Fish neighbor in neighbors)
        {
            avgDir += neighbor.velocity;
        }
        avgDir /= neighbors.Count;

        accel += (avgDir - velocity) * data.alignmentWeight;
    }

    /// <summary>
    /// Pulls toward the neighbors' mean colPos, by cohesionWeight times the offset.
    /// </summary>
    protected virtual void UpdateCohesion()
    {
        if (neighbors.Count == 0)
        {
            return;
        }

        Vector3 avgPos = Vector3.zero;
        foreach (Fish neighbor in neighbors)
        {
            avgPos += neighbor.colPos;
        }
        avgPos /= neighbors.Count;

        accel += (avgPos - colPos) * data.cohesionWeight;
    }

    protected virtual void UpdateMotionState()
    {
        if (SpMotion)
        {
            return;
        }
        // With a food target the state only switches between Idle (within 0.01) and Swim, and the
        // wander timer does not advance.
        if (targetClickerObject != null)
        {
            if (Vector3.Distance(targetClickerObject.transform.position, transform.position) <= 0.01f)
            {
                motionState = MotionState.Idle;
            }
            else
            {
                motionState = MotionState.Swim;
            }
            return;
        }
        t += Time.deltaTime;

        // Once t reaches rotation_Interval, a special motion from JudgeSpMotion comes first.
        // Otherwise a roll from 0 to 6 picks one of six torque directions, each setting Swim, or
        // picks Idle on 6.
        if (t >= rotation_Interval)
        {
            if (JudgeSpMotion())
            {
                return;
            }

            int ra = UnityEngine.Random.Range(0, 7);
            if (ra == 0)
            {
                StartCoroutine(ApplyTorque(-transform.up, -transform.right));
                motionState = MotionState.Swim;
            }
            else if (ra == 1)
            {
                StartCoroutine(ApplyTorque(-transform.up, transform.right));
                motionState = MotionState.Swim;
            }
            else if (ra == 2)
            {
                StartCoroutine(ApplyTorque(transform.up, -transform.right));
                motionState = MotionState.Swim;
            }
            else if (ra == 3)
            {
                StartCoroutine(ApplyTorque(transform.up, transform.right));
                motionState = MotionState.Swim;
            }
            else if (ra == 4)
            {
                StartCoroutine(ApplyTorque(transform.right));
                motionState = MotionState.Swim;
            }
            else if (ra == 5)
            {
                StartCoroutine(ApplyTorque(-transform.right));
                motionState = MotionState.Swim;
            }
            else if (ra == 6)
            {
                motionState = MotionState.Idle;
            }

            // The next wait is rolled between base and base + 1. A Swim result then has a 10 %
            // chance to become butterfly with a wait up to base + 5; failing that, a separate 3 %
            // roll makes it walk with a wait up to base + 10.
            rotation_Interval = UnityEngine.Random.Range(base_rotation_Interval, base_rotation_Interval + 1);
            if (motionState == MotionState.Swim)
            {
                if (UnityEngine.Random.Range(0f, 100f) < 10f)
                {
                    motionState = MotionState.butterfly;
                    rotation_Interval = UnityEngine.Random.Range(base_rotation_Interval, base_rotation_Interval + 5f);
                }
                else if (UnityEngine.Random.Range(0f, 100f) < 3f)
                {
                    motionState = MotionState.walk;
                    rotation_Interval = UnityEngine.Random.Range(base_rotation_Interval, base_rotation_Interval + 10f);
                }
            }
            t = 0;
        }
    }

    /// <summary>
    /// Fades currentTorque linearly from firstTorquePower to zero over torqueTime, along the
    /// normalized sum of both directions, then sets it to zero. With torqueTime 0.5 and
    /// firstTorquePower 0.01 it is about 0.005 at 0.25 s. The default second vector is zero, and
    /// the local t hides the field t.
    /// </summary>
    protected IEnumerator ApplyTorque(Vector3 v1, Vector3 v2 = new Vector3())
    {
        float t = 0;
        while (t < torqueTime)
        {
            t += Time.deltaTime;
            currentTorquePower = Mathf.Lerp(firstTorquePower, 0, t / torqueTime);
            currentTorque = (v1 + v2).normalized * currentTorquePower;
            yield return 0;
        }
        currentTorque = Vector3.zero;
    }

    protected void UpdateObstruct()
    {
        if (velocity == Vector3.zero)
        {
            return;
        }
        // The same mask value is used by the downward rays in JudgeSpMotion.
        int judgeLayer = 321;

        RaycastHit hit;
        // Velocity is split into its x, y and z parts, and each is probed separately with a reach
        // of rayRange plus that part's length.
        Vector3 moveX = new Vector3(velocity.x, 0, 0);
        Vector3 moveY = new Vector3(0, velocity.y, 0);
        Vector3 moveZ = new Vector3(0, 0, velocity.z);
        Vector3 obsAccel = new Vector3();

        Ray ray = new Ray(colPos, moveX.normalized);
        if (Physics.Raycast(ray, out hit, rayRange + moveX.magnitude, judgeLayer))
        {
            Vector3 normal = hit.normal;
            // A hit nearer than rayRange pushes back against the ray, from 3 times the part's
            // length at contact down to 1 at rayRange. A farther hit adds the ray direction
            // projected onto the surface, so the fish slides along it.
            if (hit.distance < rayRange)
            {
                obsAccel -= ray.direction * moveX.magnitude * Mathf.Lerp(3, 1, (hit.distance / rayRange));
            }
            else
            {
                Vector3 projectionDir = Vector3.ProjectOnPlane(ray.direction, normal);
                obsAccel += (projectionDir) * moveX.magnitude;
            }
        }
        ray.direction = moveY.normalized;
        if (Physics.Raycast(ray, out hit, rayRange + moveY.magnitude, judgeLayer))
        {
            Vector3 normal = hit.normal;
            if (hit.distance < rayRange)
            {
                obsAccel -= ray.direction * moveY.magnitude * Mathf.Lerp(3, 1, (hit.distance / rayRange));
            }
            else
            {
                Vector3 projectionDir = Vector3.ProjectOnPlane(ray.direction, normal);
                obsAccel += (projectionDir) * moveY.magnitude;
            }
        }
        ray.direction = moveZ.normalized;
        if (Physics.Raycast(ray, out hit, rayRange + moveZ.magnitude, judgeLayer))
        {
            Vector3 normal = hit.normal;
            if (hit.distance < rayRange)
            {
                obsAccel -= ray.direction * moveZ.magnitude * Mathf.Lerp(3, 1, (hit.distance / rayRange));
            }
            else
            {
                Vector3 projectionDir = Vector3.ProjectOnPlane(ray.direction, normal);
                obsAccel += (projectionDir) * moveZ.magnitude;
            }
        }


        // Five rays along the full velocity act as a wider feeler: one from colPos and four from
        // points 0.1 units off it, up, right, down and left in BasePositionObject's frame. Close
        // hits here push back harder, from 10 times at contact down to 1.
        ray.direction = velocity.normalized;
        Vector3[] vec = { new Vector3(0, 0, 0),
            BasePositionObject.transform.up,
            BasePositionObject.transform.right,
            -BasePositionObject.transform.up,
            -BasePositionObject.transform.right};
        foreach (Vector3 v in vec)
        {
            ray.origin = colPos + v * 0.1f;
            if (Physics.Raycast(ray, out hit, rayRange + velocity.magnitude, judgeLayer))
            {
                Vector3 normal = hit.normal;
                if (hit.distance < rayRange)
                {
                    obsAccel -= ray.direction * velocity.magnitude * Mathf.Lerp(10, 1, (hit.distance / rayRange));
                }
                else
                {
                    Vector3 projectionDir = Vector3.ProjectOnPlane(ray.direction, normal);
                    obsAccel += (projectionDir) * velocity.magnitude;
                }
            }
        }

        accel += obsAccel;
    }

    /// <summary>
    /// editRayFlag is a one-frame request that is cleared after every call, so something must set
    /// it each frame to keep the highlight. Renderers change only on the frame the flag flips: when
    /// set, every mesh and skinned mesh renderer gets rendering layer mask 4 in Object edit mode
    /// and 2 otherwise; when cleared, they get 1.
    /// </summary>
    public void EditOutline()
    {
        if (preEditRayFlag != editRayFlag)
        {
            if (editRayFlag == false)
            {
                foreach (MeshRenderer renderer in transform.GetComponentsInChildren<MeshRenderer>())
                {
                    renderer.renderingLayerMask = 1;
                }
                foreach (SkinnedMeshRenderer renderer in transform.GetComponentsInChildren<SkinnedMeshRenderer>())
                {
                    renderer.renderingLayerMask = 1;
                }
            }
            else
            {
                foreach (MeshRenderer renderer in transform.GetComponentsInChildren<MeshRenderer>())
                {
                    if (MMSingleton<AquariumGameManager>.Instance.GetEditMode() == AquariumGameManager.EditMode.Object)
                    {
                        renderer.renderingLayerMask = 4;
                    }
                    else
                    {
                        renderer.renderingLayerMask = 2;
                    }
                }
                foreach (SkinnedMeshRenderer renderer in transform.GetComponentsInChildren<SkinnedMeshRenderer>())
                {
                    if (MMSingleton<AquariumGameManager>.Instance.GetEditMode() == AquariumGameManager.EditMode.Object)
                    {
                        renderer.renderingLayerMask = 4;
                    }
                    else
                    {
                        renderer.renderingLayerMask = 2;
                    }
                }
            }
        }
        preEditRayFlag = editRayFlag;
        editRayFlag = false;
    }

    /// <summary>
    /// Credits Power to the game's points directly, without a clicker object, and shows the same
    /// popup and tutorial check as feeding in Update.
    /// </summary>
    public void EatFood()
    {
        MMSingleton<AquariumGameManager>.Instance.UpdatePoint(Power);
        MMSingleton<TutorialManager>.Instance.CheckTutorial((int)TutorialData.Category.feed);
        MMSingleton<AquariumGameManager>.Instance.PlayPointGetUi(transform.position, Power);
    }

    /// <summary>
    /// Repeats the power calculation from Initialize, so Power and AutoPower follow the current
    /// saved level.
    /// </summary>
    public void RefreshData()
    {
        FishLevelData level = MMPersistentSingleton<SaveDataManager>.Instance.GetShopData().FishLevelDataList.GetData(data.Id);
        int levelInt = 1;
        if (level != null)
        {
            levelInt = level.Level + 1;
        }
        int percent = (int)(Mathf.Pow(levelInt * data.CalcValue, data.CalcPow) * 100);
        BigInteger basePower = BigInteger.Parse(data.Power);
        BigInteger addPower = basePower * percent / 100;
        Power = (levelInt == 1 ? basePower : basePower + addPower);

        basePower = BigInteger.Parse(data.AutoPower);
        addPower = basePower * percent / 100;
        AutoPower = (levelInt == 1 ? basePower : basePower + addPower);
    }

    /// <summary>
    /// Ignored while another special motion runs; otherwise it sets the state, fires the animator
    /// trigger and starts the timer that clears SpMotion after time seconds.
    /// </summary>
    public void SetMotion(MotionState state, float time)
    {
        if (SpMotion)
        {
            return;
        }
        motionState = state;
        machoAnim.SetTrigger("PoseTrigger");
        SpMotion = true;
        currentCoroutine = StartCoroutine(MotionTimeCount(time));
    }

    /// <summary>
    /// Stops the timer but leaves SpMotion and currentCoroutine unchanged, so callers reset
    /// SpMotion themselves, as JudgeSpMotion does for the other fish.
    /// </summary>
    public void CancelCurrentCoroutine()
    {
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
    }

    /// <summary>
    /// Waits frame by frame until the summed frame time reaches time; a time of zero or less ends
    /// the motion before StartCoroutine returns.
    /// </summary>
    public IEnumerator MotionTimeCount(float time)
    {
        for (float i = 0; i < time; i += Time.deltaTime)
        {
            yield return 0;
        }
        SpMotion = false;
        currentCoroutine = null;
    }

    /// <summary>
    /// Picks at most one special motion from data.motionDatas. n is drawn from 0 to 100 × the entry
    /// count, and entry i owns the slice from 100i to 100i + Rate, so with three entries of Rate 20
    /// the second fires for n between 100 and 120. An entry with a Pattern must first pass its
    /// condition or is skipped by continue, and a Priority entry may fire early on its own roll.
    /// </summary>
    public bool JudgeSpMotion()
    {
        if (data.motionDatas != null)
        {
            float n = UnityEngine.Random.Range(0f, 100f * data.motionDatas.Count);

            for (int i = 0; i < data.motionDatas.Count; i++)
            {
                if (data.motionDatas[i].Pattern > 0)
                {
                    switch ((MotionPattern)data.motionDatas[i].Pattern)
                    {
                        // UnderMesh needs a hit within 1.5 × rayRange straight below colPos.
                        case MotionPattern.UnderMesh:
                            { 
                            RaycastHit hit;
                            int layerMask = 321;
                            Ray ray = new Ray(colPos, Vector3.down);
                            if (!Physics.Raycast(ray, out hit, rayRange * 1.5f, layerMask))
                            {
                                continue;
                            }
                            break;
                            }
                        case MotionPattern.BarbellIn:
                            if (!MMSingleton<ObjectContainer>.Instance.CheckInObject(36))
                            {
                                continue;
                            }
                            break;
                        // SpinnerIn needs FishContainer.CheckInObject(10) and, like UnderMesh, a
                        // hit below within 1.5 × rayRange.
                        case MotionPattern.SpinnerIn:
                            if (!MMSingleton<FishContainer>.Instance.CheckInObject(10))
                            {
                                continue;
                            }
                            {
                            RaycastHit hit;
                            int layerMask = 321;
                            Ray ray = new Ray(colPos, Vector3.down);
                            if (!Physics.Raycast(ray, out hit, rayRange * 1.5f, layerMask))
                            {
                                continue;
                            }
                            break;
                            }
                        // Night entries are skipped only when the real hour is 7 to 19 and either
                        // the debug flag is off or the debug hour is also 7 to 19.
                        case MotionPattern.Night:
                            {
                                var dayTime = DateTime.Now;
                                if (dayTime.Hour > 6 && dayTime.Hour < 20 &&
                                    (!MMSingleton<RealTimeLightingManager>.Instance.DebugFlag || (MMSingleton<RealTimeLightingManager>.Instance.DebugHour > 6 && MMSingleton<RealTimeLightingManager>.Instance.DebugHour < 20)))
                                {
                                    continue;
                                }
                            }
                            break;
                    }

                    // A Priority entry that passed its condition plays at once with a chance of
                    // Rate percent; if that roll fails it still competes in the slice check below.
                    if (data.motionDatas[i].Priority && UnityEngine.Random.Range(0f, 100f) <= data.motionDatas[i].Rate)
                    {
                        SetMotion((MotionState)data.motionDatas[i].Motion, data.motionDatas[i].Time);
                        return true;
                    }
                }

                float upper = (i * 100);

                if (upper <= n && n <= data.motionDatas[i].Rate + upper)
                {
                    // The fish's x rotation is zeroed before it poses.
                    this.transform.localEulerAngles = (new Vector3(0, transform.localEulerAngles.y, transform.localEulerAngles.z));

                    if (data.motionDatas[i].Pattern > 0)
                    {
                        switch ((MotionPattern)data.motionDatas[i].Pattern)
                        {
                            // NearOther needs another fish within 0.2 units that is not a
                            // SpinnerFish. Both fish turn to face each other, and the other fish
                            // is forced into the same motion.
                            case MotionPattern.NearOther:
                                float distance = 0.2f;
                                Fish fish1 = MMSingleton<FishContainer>.Instance.GetNearObject(transform.position, distance);
                                if (fish1 == null || fish1 is SpinnerFish)
                                {
                                    continue;
                                }
                                Quaternion rot = Quaternion.LookRotation(fish1.transform.position - this.pos);
                                this.transform.SetPositionAndRotation(this.pos, rot);
                                rot = Quaternion.LookRotation(this.transform.position - fish1.pos);
                                fish1.transform.SetPositionAndRotation(fish1.pos, rot);
                                // SpMotion is cleared before cancelling, so the other fish's
                                // SetMotion is not ignored.
                                fish1.SpMotion = false;
                                fish1.CancelCurrentCoroutine();
                                fish1.SetMotion((MotionState)data.motionDatas[i].Motion, data.motionDatas[i].Time);
                                fish1.machoAnim.SetInteger("Pose", (int)fish1.motionState);
                                break;
                        }
                    }

                    SetMotion((MotionState)data.motionDatas[i].Motion, data.motionDatas[i].Time);

                    return true;
                }
            }
        }
        // Returned when motionDatas is null or no entry qualified.
        return false;
    }

}
