/*
 * Exercises the Edit menu end to end through simulated mouse, wheel and menu input: holding and
 * placing objects, renaming a fish, raising and lowering the soil, deleting, resetting, the light
 * and wall colours and the camera orbit. Each test builds its tank with EditTank, which starts
 * food mode, places a rock and two fish, enters Edit mode and leaves the mouse over an empty
 * point. Hover, Hold and Drag set stubbed input, run frames and release what they pressed, so each
 * next action starts from a neutral mouse. The static properties read the live singletons and the
 * save data that the tests check after each action.
 */
using System;
using System.Linq;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Editing objects, the soil, deleting and the colours, through the Edit menu.
public class EditTests : SceneTest
{
    static ScreenMenu Menu => ScreenMenu.Instance;
    static CatchObj Hand => AquariumGameManager.Instance.catchObj;
    static AquariumSaveData Saved => SaveDataManager.Instance.GetData().aquariumSaveData;
    static MeshEdit Soil => ObjectContainer.Instance.soilObject.GetComponent<MeshEdit>();
    /// <summary>
    /// An empty point in the tank, away from the rock and both fish, used to hover over nothing.
    /// </summary>
    static readonly Vector3 Aside = new Vector3(-0.45f, 0.28f, -0.3f);

    // Food mode, a rock on the soil to the right and a fish on each side, then Edit mode and `mode`.
    static (AquariumObject rock, Fish left, Fish right) EditTank(Func<ScreenMenu, Button> mode = null)
    {
        StartToFood();
        AquariumObject rock = ObjectContainer.Instance.GenerateObject(1, "", "");
        rock.SetPos(new Vector3(0.3f, -0.2f, 0));
        Fish left = FishContainer.Instance.GenerateObject(1, "", "");
        left.transform.position = left.pos = new Vector3(-0.2f, 0.1f, 0);
        Fish right = FishContainer.Instance.GenerateObject(2, "", "");
        right.transform.position = right.pos = new Vector3(0.15f, 0.1f, 0);
        // The clicker power is set to the total of the two fish; the delete and reset tests later
        // check how it changes.
        MMSingleton<ClickerManager>.Instance.SetPower(FishContainer.Instance.GetTotalAutoPower());
        Run(0.1f);
        Menu.EditModeButton.onClick.Invoke();
        mode?.Invoke(Menu).onClick.Invoke();
        // Ending over Aside means no object starts out highlighted.
        Hover(Aside);
        return (rock, left, right);
    }

    static void Hover(Vector3 world)
    {
        Input.StubSetMousePosition(ScreenOf(world));
        Run(2 * Step);
    }

    static void Hold(Vector3 world, int button, float seconds)
    {
        Input.StubSetMousePosition(ScreenOf(world));
        Input.StubSetMouseButton(button, true);
        Run(seconds);
        Input.StubSetMouseButton(button, false);
        // One frame after the release lets the release take effect before the next action.
        Run(Step);
    }

    // A right drag along one mouse axis for a frame.
    static void Drag(string axis, float value)
    {
        Input.StubSetMouseButton(1, true);
        Input.StubSetAxis(axis, value);
        Run(Step);
        Input.StubSetMouseButton(1, false);
        // Both the button and the axis are cleared and a frame run, so the drag lasts exactly one
        // frame and does not carry into the next action.
        Input.StubSetAxis(axis, 0);
        Run(Step);
    }

    /// <summary>
    /// The tests read 1 as no highlight, 4 as the hover highlight in object mode and 2 as the one
    /// in delete mode.
    /// </summary>
    static uint Outline(Component c) => c.GetComponentInChildren<Renderer>().renderingLayerMask;

    /// <summary>
    /// Several windows of one type may exist; exactly one must be active, or Single throws.
    /// </summary>
    static T Window<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>().Single(w => w.gameObject.activeSelf);

    /// <summary>
    /// Soil heights in vertex order; the tests index fixed vertices, 19 under the mouse, 35 away
    /// from it and the first six on the front edge.
    /// </summary>
    static float[] Heights() => Soil.GetVertices().Select(v => v.y).ToArray();

    [Fact]
    public void EditObjectsPickMovePlaceAndRenameAFish()
    {
        (AquariumObject rock, Fish fish, _) = EditTank();
        Hover(fish.transform.position);
        Assert.Equal(4u, Outline(fish));
        Hover(Aside);
        Assert.Equal(1u, Outline(fish));

        // Clicking the rock picks it up; hovering then carries it exactly to the point under the
        // mouse, and a second click drops it and writes its position to the save.
        Click(ScreenOf(rock.transform.position));
        Assert.Same(rock.gameObject, Hand.catchingTarget);
        Vector3 spot = new Vector3(-0.2f, -0.25f, 0.1f);
        Hover(spot);
        Assert.Equal(spot, rock.transform.position);
        Click(ScreenOf(spot));
        Assert.Null(Hand.catchingTarget);
        Assert.Equal(spot, Saved.GetAquariumObjectSaveData().aquariumObjectSaveDatas[0].position);

        // Clicking a fish opens its name window instead of picking it up; the new name shows at
        // once, is saved, and the mode stays Edit.
        Click(ScreenOf(fish.transform.position));
        Assert.True(Menu.FishNameWindow.activeSelf);
        Menu.FishNameButton.onClick.Invoke();
        Menu.FishNameEditWindowText.text = "Bubbles";
        Menu.FishNameEditWindowButton.onClick.Invoke();
        Assert.Equal("Bubbles", Menu.FishName.text);
        Assert.Equal("Bubbles", Saved.GetAquariumMachoSaveData().aquariumMachoSaveDatas[0].name);
        Assert.Equal(AquariumGameManager.Mode.Edit, AquariumGameManager.Instance.GetMode());
        NoErrors();
    }

    [Fact]
    public void SoilRisesAndSinksWithinItsLimitsAndResetAsksFirst()
    {
        EditTank();
        // The player first turns the camera to look down on the soil.
        Drag("Mouse Y", -10);
        Menu.EditSoilModeButton.onClick.Invoke();
        TipsObjects tips = Find<TipsObjects>();
        // Soil mode shows the edit and soil tips and hides the food and object tips.
        Assert.Equal(new[] { false, true, false, true }, new[] { tips.foodTips, tips.editTips, tips.objectTips, tips.soilTips }.Select(t => t[0].activeSelf));
        float[] start = Heights();
        Vector3 near = new Vector3(-0.3f, -0.25f, 0.06f);
        // A 0.1 s press raises vertex 19 part way, above 0 and below editMax, and leaves the far
        // vertex 35 flat.
        Hold(near, 0, 0.1f);
        float[] raised = Heights();
        Assert.True(raised[19] > 0 && raised[19] < Soil.editMax);
        Assert.Equal(0, raised[35]);
        // Held on the raised soil, the vertices under the mouse rise to the limit and the front edge stays.
        Hold(near, 0, 3);
        Assert.Equal(Soil.editMax, Heights()[19], 4);
        Assert.Equal(new float[6], Heights().Take(6));
        Assert.Equal(0, Heights()[35]);
        // The right button lowers the soil, which stops at 0 instead of going below it, within
        // 1e-6.
        Hold(near, 1, 3);
        Assert.Equal(0, Heights()[19]);
        Assert.All(Heights(), y => Assert.True(y > -1e-6f));

        Hold(near, 0, 0.5f);
        float[] edited = Heights();
        // Answering no keeps the edit; yes restores the starting heights at once, without a frame
        // being run.
        Menu.EditSoilResetButton.onClick.Invoke();
        Window<MessageWindow>().noButton.onClick.Invoke();
        Run(Step);
        Assert.Equal(edited, Heights());
        Menu.EditSoilResetButton.onClick.Invoke();
        Assert.Equal("Reset the soil?", Window<MessageWindow>().messageText.text);
        Window<MessageWindow>().yesButton.onClick.Invoke();
        Assert.Equal(start, Heights());
        NoErrors();
    }

    [Fact]
    public void DeleteModeClickDeletesAnObjectOrAFishAndSaves()
    {
        (AquariumObject rock, Fish left, Fish right) = EditTank(m => m.EditDeleteModeButton);
        // Delete mode highlights with 2; a click removes the rock from the list and from the save
        // at once, while the object itself is gone only after a frame.
        Hover(rock.transform.position);
        Assert.Equal(2u, Outline(rock));
        Click(ScreenOf(rock.transform.position));
        Assert.Empty(ObjectContainer.Instance.aquariumObjects);
        Assert.Empty(Saved.GetAquariumObjectSaveData().aquariumObjectSaveDatas);
        Run(Step);
        Assert.True(rock == null);

        // Deleting the right fish leaves only the left one, the auto power drops to the left
        // fish's alone, and the save keeps only its guid.
        Click(ScreenOf(right.transform.position));
        Assert.Equal(new[] { left }, FishContainer.Instance.Fishes);
        Assert.Equal(left.AutoPower, MMSingleton<ClickerManager>.Instance.autoPower);
        Assert.Equal(left.guid, Saved.GetAquariumMachoSaveData().aquariumMachoSaveDatas.Single().uniqueId);
        NoErrors();
    }

    [Fact]
    public void LightAndWallColourSlidersChangeTheTankAndComeBackAfterARestart()
    {
        EditTank();
        // The light mode button stays disabled until SetPossibleLight(1).
        Assert.False(Menu.EditLightModeButton.interactable);
        // What the shop's light colour upgrade and its wall 2 purchase call.
        SaveDataManager.Instance.SetPossibleLight(1);
        Assert.True(Menu.EditLightModeButton.interactable);
        Menu.EditLightModeButton.onClick.Invoke();
        Assert.True(Menu.LightColorUI.activeSelf);
        Menu.R.value = 0.2f;
        Menu.G.value = 0.4f;
        Menu.B.value = 0.6f;
        // The sliders set the light directly, and GetLightColor is expected to be the colour times
        // 4: 0.2 × 4 = 0.8, 0.4 × 4 = 1.6, 0.6 × 4 = 2.4.
        Menu.Intensity.value = 0.5f;
        ObjectContainer tank = ObjectContainer.Instance;
        Assert.Equal(new Color(0.2f, 0.4f, 0.6f), tank.AquariumLight.color);
        Assert.Equal(0.5f, tank.AquariumLight.intensity);
        Assert.Equal(new Color(0.8f, 1.6f, 2.4f), tank.GetLightColor());

        // After SetWall(2) the wall sliders recolour the wall's material, and the colour button
        // closes the panel.
        SaveDataManager.Instance.SetWall(2);
        Menu.OpenWallColorUi();
        Menu.WallR.value = 0.3f;
        Menu.WallG.value = 0.2f;
        Menu.WallB.value = 0.1f;
        Assert.Equal(new Color(0.3f, 0.2f, 0.1f), tank.wallObject.GetComponent<MeshRenderer>().material.color);
        Menu.WallColorButton.onClick.Invoke();
        Assert.False(Menu.WallColorUI.activeSelf);

        // After quitting, a runtime reset and a fresh start, the light colour, intensity and wall
        // colour must come back.
        Application.Quit();
        StubRuntime.Reset();
        Start();
        Run(0.1f);
        tank = ObjectContainer.Instance;
        Assert.Equal(new Color(0.2f, 0.4f, 0.6f), tank.AquariumLight.color);
        Assert.Equal(0.5f, tank.AquariumLight.intensity);
        Assert.Equal(new Color(0.3f, 0.2f, 0.1f), tank.wallObject.GetComponent<MeshRenderer>().material.color);
        NoErrors();
    }

    [Fact]
    public void RightDragOrbitsAndTheWheelZoomsButAHeldObjectTurnsAndLocksTheMenu()
    {
        (AquariumObject rock, _, _) = EditTank();
        Transform cam = Camera.main.transform;
        // Drags one axis by 1 for a frame and returns how far the camera moved along x for Mouse
        // X, or along y for Mouse Y.
        float Moved(string axis)
        {
            Vector3 before = cam.position;
            Drag(axis, 1);
            return axis == "Mouse X" ? cam.position.x - before.x : cam.position.y - before.y;
        }
        float x = Moved("Mouse X"), y = Moved("Mouse Y");
        Assert.True(x != 0 && y != 0);
        // The orbit keeps the camera 1.2 from the origin, and the two reverse settings flip the
        // direction of their axes.
        Assert.Equal(1.2f, cam.position.magnitude, 4);
        SaveDataManager.Instance.SetCameraXReverse(true);
        SaveDataManager.Instance.SetCameraYReverse(true);
        Assert.True(Math.Sign(Moved("Mouse X")) == -Math.Sign(x) && Math.Sign(Moved("Mouse Y")) == -Math.Sign(y));

        // One frame of upward scroll sets the zoom to exactly zoomSpeed; two more seconds clamp it
        // at zoomMax.
        Input.StubSetScroll(new Vector2(0, 1));
        Run(Step);
        Assert.Equal(Hand.zoomSpeed, Hand.GetZoomValue(), 4);
        Run(2);
        Assert.Equal(Hand.zoomMax, Hand.GetZoomValue(), 4);
        Input.StubSetScroll(Vector2.zero);
        Run(Step);

        // While the rock is held, scrolling down turns the rock instead: the zoom stays put and
        // the rock's y angle becomes 345.
        Click(ScreenOf(rock.transform.position));
        float zoom = Hand.GetZoomValue();
        Input.StubSetScroll(new Vector2(0, -1));
        Run(Step);
        Input.StubSetScroll(Vector2.zero);
        Run(Step);
        Assert.Equal(zoom, Hand.GetZoomValue());
        Assert.Equal(345f, rock.GetRot().y, 3);
        // Mode buttons are ignored while something is held: the mode stays Edit with the Object
        // sub-mode, and the rock stays in hand.
        Menu.FoodModeButton.onClick.Invoke();
        Menu.EditDeleteModeButton.onClick.Invoke();
        Assert.Equal(AquariumGameManager.Mode.Edit, AquariumGameManager.Instance.GetMode());
        Assert.Equal(AquariumGameManager.EditMode.Object, AquariumGameManager.Instance.GetEditMode());
        Assert.Same(rock.gameObject, Hand.catchingTarget);
        NoErrors();
    }

    [Fact]
    public void ResetObjectsWindowClearsAllObjectsOnlyFishOnlyOrNothing()
    {
        EditTank();
        // The points display stays in every edit mode; each reset button shows in its own mode only.
        foreach (Button mode in new[] { Menu.EditObjectModeButton, Menu.EditSoilModeButton, Menu.EditLightModeButton, Menu.EditDeleteModeButton })
        {
            mode.onClick.Invoke();
            Assert.Equal((true, mode == Menu.EditSoilModeButton, mode == Menu.EditDeleteModeButton), (Menu.PointUi.gameObject.activeInHierarchy, Menu.EditSoilResetButton.gameObject.activeInHierarchy, Menu.ResetObjectButton.gameObject.activeInHierarchy));
        }
        // The loop ends in delete mode, where the reset button is shown.
        ObjectContainer objects = ObjectContainer.Instance;
        FishContainer fishes = FishContainer.Instance;
        // Opens the reset window, presses the chosen button and runs a frame.
        void Reset(Func<ResetObjectMessageWindow, Button> choice)
        {
            Menu.ResetObjectButton.onClick.Invoke();
            choice(Window<ResetObjectMessageWindow>()).onClick.Invoke();
            Run(Step);
        }
        // Counts as (objects, fish): no keeps (1, 2); fish gives (1, 0) with auto power 0 and no
        // saved fish; after one new fish, object gives (0, 1) and no saved objects; after one new
        // object, all gives (0, 0) and leaves no instances in the scene.
        Reset(w => w.noButton);
        Assert.True(objects.aquariumObjects.Count == 1 && fishes.Fishes.Count == 2);
        Reset(w => w.fishButton);
        Assert.True(objects.aquariumObjects.Count == 1 && fishes.Fishes.Count == 0);
        Assert.Equal(0, MMSingleton<ClickerManager>.Instance.autoPower);
        Assert.Empty(Saved.GetAquariumMachoSaveData().aquariumMachoSaveDatas);

        fishes.GenerateObject(1, "", "");
        Reset(w => w.objectButton);
        Assert.True(objects.aquariumObjects.Count == 0 && fishes.Fishes.Count == 1);
        Assert.Empty(Saved.GetAquariumObjectSaveData().aquariumObjectSaveDatas);

        objects.GenerateObject(2, "", "");
        Reset(w => w.allButton);
        Assert.True(objects.aquariumObjects.Count == 0 && fishes.Fishes.Count == 0);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<AquariumObject>());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Fish>());
        NoErrors();
    }
}
