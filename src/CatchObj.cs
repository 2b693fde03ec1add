/*
 * The edit hand: holds an object until a click on the soil places it, picks up, names and
 * deletes what the mouse points at in Edit mode, and orbits and zooms the camera.
 */
using System;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.EventSystems;

public class CatchObj : MonoBehaviour
{
    public GameObject catchingTarget;

    public Transform cameraTarget;
    public float rotateSpeed = 3f;
    public float zoomSpeed = 0.05f;
    public float zoomMin = -1f;
    public float zoomMax = 0.5f;
    public float turnAngle = 15f;
    public float rayDistance = 15f;
    /// <summary>
    /// Bit mask of layer 8 alone: UpdateCatching places the held object only on hits in it, and
    /// FindTarget stops at them.
    /// </summary>
    public int placeLayerMask = 1 << 8;
    /// <summary>
    /// Every layer except 18, so the edit ray passes through that layer.
    /// </summary>
    public int editLayerMask = ~(1 << 18);

    /// <summary>
    /// The camera-to-target distance at Start; the zoom limits and GetZoomValue are measured from
    /// it.
    /// </summary>
    float baseDistance;
    /// <summary>
    /// The object whose renderers carry a hover mask now; SetHover puts it back to mask 1 when the
    /// hover moves.
    /// </summary>
    GameObject hoverObject;

    void Start()
    {
        baseDistance = Vector3.Distance(Camera.main.transform.position, cameraTarget.position);
    }

    void Update()
    {
        AquariumGameManager manager = MMSingleton<AquariumGameManager>.Instance;
        AquariumGameManager.Mode mode = manager.GetMode();
        bool edit = mode == AquariumGameManager.Mode.Edit;
        // The camera may move in Food, Edit and PictInPicture modes, except while the Edit mode's
        // soil tool is active.
        bool view = (mode == AquariumGameManager.Mode.Food || edit || mode == AquariumGameManager.Mode.PictInPicture)
            && !(edit && manager.GetEditMode() == AquariumGameManager.EditMode.Soil);
        Texture2D cursor = null;

        // Right-drag orbits the camera even while an object is held.
        if (view && Input.GetMouseButton(1))
        {
            MoveCamera(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"), 0);
            cursor = manager.cameraCursor;
        }

        // While an object is held, the wheel turns it instead of zooming, and no hover outline is
        // shown.
        if (catchingTarget)
        {
            SetHover(null, 1);
            UpdateCatching(manager, ref cursor);
        }
        else
        {
            if (view && Input.mouseScrollDelta.y != 0)
            {
                MoveCamera(0, 0, Input.mouseScrollDelta.y);
            }
            if (edit)
            {
                UpdateEdit(manager, ref cursor);
            }
            else
            {
                SetHover(null, 1);
            }
        }

        // Outside Edit mode the cursor is changed only when a camera drag chose one; in Edit mode
        // a null cursor resets it to the system default.
        if (edit || cursor != null)
        {
            Cursor.SetCursor(cursor, manager.cursolPos, CursorMode.Auto);
        }
    }

    /// <summary>
    /// Makes target the held object, clearing any hover outline first; target must carry an
    /// AquariumObject, which UpdateCatching reads every frame.
    /// </summary>
    public void CatchObject(GameObject target)
    {
        SetHover(null, 1);
        catchingTarget = target;
    }

    // How far the camera has come nearer the target than at the start (negative when farther).
    public float GetZoomValue()
    {
        return baseDistance - Vector3.Distance(Camera.main.transform.position, cameraTarget.position);
    }

    void UpdateCatching(AquariumGameManager manager, ref Texture2D cursor)
    {
        AquariumObject obj = catchingTarget.GetComponent<AquariumObject>();
        float scroll = Input.mouseScrollDelta.y;
        if (scroll != 0)
        {
            // Each wheel step turns the object about its local y by turnAngle; for example, y 0
            // with one step up gives 15, and one step down gives 345.
            obj.SetRot(obj.GetRot() + Vector3.up * (scroll > 0 ? turnAngle : -turnAngle));
            cursor = manager.rotateCursor;
        }
        else if (cursor == null)
        {
            cursor = manager.moveCursor;
        }

        RaycastHit hit;
        // When the ray misses the placement layer the object stays where it was, and a click
        // cannot drop it.
        if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, rayDistance, placeLayerMask))
        {
            return;
        }
        // hit.point is in world space; converting it into the parent's space matches SetPos, which
        // writes localPosition, so the object needs a parent.
        obj.SetPos(obj.transform.parent.InverseTransformPoint(hit.point));
        // A click over the UI does not drop the object; dropping it saves the game.
        if (Input.GetMouseButtonDown(0) && !IsPointerOverUi())
        {
            catchingTarget = null;
            manager.Save();
        }
    }

    void UpdateEdit(AquariumGameManager manager, ref Texture2D cursor)
    {
        AquariumGameManager.EditMode editMode = manager.GetEditMode();
        bool delete = editMode == AquariumGameManager.EditMode.Delete;
        // Only the Object and Delete edit modes pick things; every other edit mode clears the
        // outline.
        if (editMode != AquariumGameManager.EditMode.Object && !delete)
        {
            SetHover(null, 1);
            return;
        }

        Component target = FindTarget();
        AquariumObject obj = target as AquariumObject;
        Fish fish = target as Fish;
        if (fish != null)
        {
            fish.editRayFlag = true;
        }
        // Objects get rendering layer mask 2 in Delete mode and 4 in Object mode, and mask 1
        // restores them; fish are never outlined.
        SetHover(obj != null ? obj.gameObject : null, delete ? 2u : 4u);
        if (obj != null && !delete && cursor == null)
        {
            cursor = manager.moveCursor;
        }

        // Acts only on a fresh left click, off the UI, with an object or fish under the mouse.
        if (target == null || !Input.GetMouseButtonDown(0) || IsPointerOverUi())
        {
            return;
        }
        if (delete)
        {
            if (obj != null)
            {
                MMSingleton<ObjectContainer>.Instance.DeleteObj(obj);
            }
            else
            {
                MMSingleton<FishContainer>.Instance.DeleteObj(fish);
                // Deleting a fish changes the fishes' total auto power, so the clicker's power is
                // set again from the new total.
                MMSingleton<ClickerManager>.Instance.SetPower(MMSingleton<FishContainer>.Instance.GetTotalAutoPower());
            }
            manager.Save();
        }
        else if (obj != null)
        {
            CatchObject(obj.gameObject);
        }
        else
        {
            // In Object mode a click on a fish opens its name window instead of picking it up.
            MMSingleton<ScreenMenu>.Instance.VisibleFishNameWindow(fish);
        }
    }

    // The nearest object or fish under the mouse: hits on other colliders (the tank's boxes,
    // its glass) are passed through; the soil hides what lies under it.
    Component FindTarget()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // At most 8 hits are stepped through, so the loop ends even when colliders keep being hit.
        for (int i = 0; i < 8 && Physics.Raycast(ray, out hit, rayDistance, editLayerMask); i++)
        {
            AquariumObject obj = hit.transform.GetComponentInParent<AquariumObject>();
            if (obj != null)
            {
                return obj;
            }
            Fish fish = hit.transform.GetComponentInParent<Fish>();
            if (fish != null)
            {
                return fish;
            }
            // A hit on the placement layer hides whatever lies behind it.
            if (((1 << hit.transform.gameObject.layer) & placeLayerMask) != 0)
            {
                return null;
            }
            // Restarts the ray just beyond the hit point, so the next cast finds what lies behind
            // that collider.
            ray.origin = hit.point + ray.direction * 0.001f;
        }
        return null;
    }

    void SetHover(GameObject target, uint mask)
    {
        // The old hover object goes back to mask 1 unless it is the new target, which then only
        // takes the new mask.
        if (hoverObject != null && hoverObject != target)
        {
            SetOutline(hoverObject, 1);
        }
        hoverObject = target;
        if (target != null)
        {
            SetOutline(target, mask);
        }
    }

    void SetOutline(GameObject target, uint mask)
    {
        foreach (Renderer renderer in target.GetComponentsInChildren<Renderer>())
        {
            renderer.renderingLayerMask = mask;
        }
    }

    // Orbits the camera around the target by the mouse deltas (reversed by the settings' CamX
    // and CamY) and moves it nearer by the zoom delta, within zoomMin and zoomMax.
    void MoveCamera(float x, float y, float zoom)
    {
        SettingData setting = MMPersistentSingleton<SaveDataManager>.Instance.GetData().settingSaveData.settingData;
        Transform cam = Camera.main.transform;
        Vector3 center = cameraTarget.position;
        Vector3 offset = cam.position - center;
        // The distance stays within baseDistance - zoomMax and baseDistance - zoomMin; with a
        // baseDistance of 5 that is 4.5 to 6, and one wheel step up from 5 gives 4.95.
        float distance = Mathf.Clamp(offset.magnitude - zoom * zoomSpeed, baseDistance - zoomMax, baseDistance - zoomMin);
        // Yaw is the offset's angle about the vertical axis, from atan2(x, z), plus the mouse
        // delta turned from degrees to radians.
        float yaw = MathF.Atan2(offset.x, offset.z) + x * rotateSpeed * Mathf.Deg2Rad * (setting.CamX ? -1 : 1);
        float pitch = MathF.Asin(Mathf.Clamp(offset.y / offset.magnitude, -1, 1)) - y * rotateSpeed * Mathf.Deg2Rad * (setting.CamY ? -1 : 1);
        // 1.4 radians is about 80 degrees, so the camera never reaches straight above or below the
        // target, where LookAt would flip the view.
        pitch = Mathf.Clamp(pitch, -1.4f, 1.4f);
        // Turns yaw, pitch and distance back into a position; this is the inverse of the two lines
        // above, so with no input the camera stays where it was.
        cam.position = center + new Vector3(Mathf.Cos(pitch) * Mathf.Sin(yaw), Mathf.Sin(pitch), Mathf.Cos(pitch) * Mathf.Cos(yaw)) * distance;
        cam.LookAt(center);
    }

    bool IsPointerOverUi()
    {
        // False when the scene has no EventSystem.
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }
}
