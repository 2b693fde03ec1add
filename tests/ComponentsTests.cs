/*
 * Drives the game's sound, dialog and small UI and scene components through the stubbed runtime
 * and checks what each does in play. Sound tests wrap their body in Listening, which hooks OnPlay
 * and OnControl onto the sound events so every play request is logged in played and every control
 * id in stopped; Sound then checks one logged play. Each test starts the scene with StartToFood or
 * Start, acts through clicks, key presses, stubbed input and frame steps, and ends by calling
 * NoErrors. Ui builds a component under the scene's Canvas and Active finds the one live instance
 * of a component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using NormeVel.Classroom;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Tracks = MoreMountains.Tools.MMSoundManager.MMSoundManagerTracks;

// Sound, dialogs and the small components.
public class ComponentsTests : SceneTest
{
    /// <summary>
    /// Each play request seen by OnPlay, in order, as the clip's name and the options it came with;
    /// tests index it by position, so the order of plays matters.
    /// </summary>
    readonly List<(string Clip, MMSoundManagerPlayOptions Options)> played = new List<(string, MMSoundManagerPlayOptions)>();
    /// <summary>
    /// The id of each sound control event, in order and with repeats, so a count of stops can be
    /// checked.
    /// </summary>
    readonly List<int> stopped = new List<int>();

    // What MMSoundManager does with a play event: plays on the recycled source or a new one and hands it back.
    AudioSource OnPlay(AudioClip clip, MMSoundManagerPlayOptions options)
    {
        played.Add((clip.name, options));
        // A recycled source in the options is reused, which the solo music test relies on when it
        // expects the next track on the same source; otherwise a new AudioSource object is made.
        AudioSource source = options.RecycleAudioSource ?? new GameObject("MMAudioSource").AddComponent<AudioSource>();
        source.clip = clip;
        return source;
    }

    /// <summary>
    /// The control type is dropped; only the id is logged.
    /// </summary>
    void OnControl(MMSoundManagerSoundControlEventTypes type, int id) => stopped.Add(id);

    /// <summary>
    /// Registration goes through static calls, so the finally block unregisters even when an
    /// assertion throws, keeping later tests from logging into this instance's lists.
    /// </summary>
    void Listening(Action test)
    {
        MMSoundManagerSoundPlayEvent.Register(OnPlay);
        MMSoundManagerSoundControlEvent.Register(OnControl);
        try
        {
            test();
        }
        finally
        {
            MMSoundManagerSoundPlayEvent.Unregister(OnPlay);
            MMSoundManagerSoundControlEvent.Unregister(OnControl);
        }
    }

    /// <summary>
    /// Comparing one tuple instead of four separate asserts shows every field of a mismatch in one
    /// failure message.
    /// </summary>
    static void Sound((string Clip, MMSoundManagerPlayOptions Options) p, string clip, Tracks track, float volume, int id)
    {
        Assert.Equal((clip, track, volume, id), (p.Clip, p.Options.MmSoundManagerTrack, p.Options.Volume, p.Options.ID));
    }

    /// <summary>
    /// Places the new component under a Canvas found in the scene, at the given local position.
    /// </summary>
    static T Ui<T>(string name, Vector2 at) where T : Component
    {
        T ui = SceneKit.Make<T>(name, Object.FindObjectOfType<Canvas>().transform);
        ui.transform.localPosition = at;
        return ui;
    }

    /// <summary>
    /// Single throws when there are none or several, so this also asserts that exactly one instance
    /// exists.
    /// </summary>
    static T Active<T>() where T : Component => Object.FindObjectsOfType<T>().Single();

    [Fact]
    public void FeedingAndButtonsPlayTheirSounds()
    {
        Listening(() =>
        {
            // In food mode a click at the tank's centre plays exactly one sound: se1 on the UI
            // track at volume 0.3 with id 50.
            StartToFood();
            Click(ScreenOf(Vector3.zero));
            Sound(played.Single(), "se1", Tracks.UI, 0.3f, 50);

            // A button with its own ButtonSEPlayer plays the clip set on it, "buy" here.
            Button button = Ui<Button>("Buy", new Vector2(300, 300));
            button.gameObject.AddComponent<ButtonSEPlayer>().se = new AudioClip { name = "buy" };
            GameObject root = SceneKit.Make("Menu", Object.FindObjectOfType<Canvas>().transform);
            Button nested = SceneKit.Make<Button>("Close", SceneKit.Make("Panel", root.transform).transform);
            // After UpdateAll, a button two levels below a root listed for ButtonAllSePlayer is
            // expected to play se2 when clicked.
            ButtonAllSePlayer all = SceneKit.Make<ButtonAllSePlayer>("AllSe");
            SceneKit.Set(all, "rootObjects", new List<GameObject> { root });
            all.UpdateAll();
            StubRuntime.Step(Step);
            button.onClick.Invoke();
            nested.onClick.Invoke();
            Sound(played[1], "buy", Tracks.UI, 0.3f, 50);
            Sound(played[2], "se2", Tracks.UI, 0.3f, 50);
            // The menu's own edit mode button is expected to play se2 as well.
            ScreenMenu.Instance.EditModeButton.onClick.Invoke();
            Sound(played[3], "se2", Tracks.UI, 0.3f, 50);
            NoErrors();
        });
    }

    [Fact]
    public void SoloMusicIsNotRestartedForItsOwnClipAndStops()
    {
        Listening(() =>
        {
            StartToFood();
            SoundManager sound = SoundManager.Instance;
            AudioClip bgm = sound.BgmList[0];
            // The first solo track goes to the Music track at volume 0.2 with id 100, and one stop
            // event for id 100 is logged with it.
            sound.PlaySoloMusic(bgm, MMSoundManagerPlayOptions.Default);
            Sound(played.Single(), "bgm0", Tracks.Music, 0.2f, 100);
            Assert.Equal(new[] { 100 }, stopped);
            AudioSource source = Object.FindObjectOfType<AudioSource>();

            // With its source turned off, a different AudioClip object carrying the same name
            // counts as the track already playing: nothing new plays and the source is turned back
            // on.
            source.gameObject.SetActive(false);
            sound.PlaySoloMusic(new AudioClip { name = "bgm0" }, MMSoundManagerPlayOptions.Default);
            Assert.Single(played);
            Assert.True(source.gameObject.activeSelf);

            // Another clip plays on the same source, passed back as RecycleAudioSource.
            sound.PlaySoloMusic(new AudioClip { name = "night" }, MMSoundManagerPlayOptions.Default);
            Assert.Equal(("night", source), (played[1].Clip, played[1].Options.RecycleAudioSource));
            // A null clip plays nothing; across the five solo calls four stops for id 100 are
            // logged and only two plays.
            sound.PlaySoloMusic(null, MMSoundManagerPlayOptions.Default);
            sound.StopSoloMusic();
            Assert.Equal(new[] { 100, 100, 100, 100 }, stopped);
            Assert.Equal(2, played.Count);

            // Sound effect 3 goes to the Sfx track at full volume with id 50.
            sound.PlaySfx(3);
            Sound(played[2], "se3", Tracks.Sfx, 1f, 50);
            NoErrors();
        });
    }

    [Fact]
    public void DialogsRunTheirActionsAndClose()
    {
        StartToFood();
        ScreenMenu menu = ScreenMenu.Instance;
        MeshEdit soil = Find<MeshEdit>();
        Vector3[] flat = soil.GetVertices();
        // The soil is raised by 0.1 at every vertex so the reset below has something to undo.
        soil.UpdateVertices(flat.Select(v => v + Vector3.up * 0.1f).ToArray());

        menu.EditSoilResetButton.onClick.Invoke();
        MessageWindow message = Active<MessageWindow>();
        Assert.Equal("Reset the soil?", message.messageText.text);
        Assert.True(MessageWindow.CurrentOpenWindow);
        message.yesButton.onClick.Invoke();
        // The window is expected gone only after a frame; it is compared with == null because a
        // destroyed Unity object equals null while the C# reference is still set.
        StubRuntime.Step(Step);
        Assert.True(message == null && !MessageWindow.CurrentOpenWindow);
        Assert.Equal(flat, soil.GetVertices());

        NameWindow names = AquariumGameManager.Instance.nameWindow;
        string named = null;
        // Open is expected to prefill the input with the given text after a frame; Ok hands the
        // edited text to the callback and hides the window.
        names.Open("Rock", n => named = n);
        StubRuntime.Step(Step);
        Assert.Equal("Rock", names.inputField.text);
        names.inputField.text = "Pebble";
        names.Ok.onClick.Invoke();
        Assert.Equal("Pebble", named);
        Assert.False(names.gameObject.activeSelf);

        // The confirmation dialog starts hidden; yes hides it again and shows the result text.
        SaveLoadConfirmation load = Find<SaveLoadConfirmation>();
        Assert.False(load.confirmationDialog.activeSelf);
        load.ShowConfirmationDialog();
        Assert.Equal("Load this save?", load.confirmationText.GetComponent<TextMeshProUGUI>().text);
        load.yesButton.onClick.Invoke();
        Assert.False(load.confirmationDialog.activeSelf);
        Assert.True(load.loadResultText.gameObject.activeSelf);
        Assert.Equal("Loaded.", load.loadResultText.GetComponent<TextMeshProUGUI>().text);
        NoErrors();
    }

    [Fact]
    public void ResetWindowButtonsClearWhatTheyNameAndNoKeepsAll()
    {
        StartToFood();
        ObjectContainer objects = ObjectContainer.Instance;
        FishContainer fishes = FishContainer.Instance;
        // This adds one fish, so with the object that Choose generates the tank holds (1, 1) at
        // the first check.
        fishes.GenerateObjectDebugButton(1, "", "");
        // Each round adds one object, opens the reset window from the menu and presses one button;
        // the window is expected destroyed after one frame.
        void Choose(Func<ResetObjectMessageWindow, Button> button)
        {
            objects.GenerateObject(1, "", "");
            ScreenMenu.Instance.ResetObjectButton.onClick.Invoke();
            ResetObjectMessageWindow window = Active<ResetObjectMessageWindow>();
            Assert.True(ResetObjectMessageWindow.CurrentOpenWindow);
            button(window).onClick.Invoke();
            StubRuntime.Step(Step);
            Assert.True(window == null && !ResetObjectMessageWindow.CurrentOpenWindow);
        }
        // Counts as (objects, fish): no keeps (1, 1); fish adds an object then clears the fish,
        // giving (2, 0); after one new fish, object gives (0, 1); all turns (1, 1) into (0, 0).
        Choose(w => w.noButton);
        Assert.Equal((1, 1), (objects.aquariumObjects.Count, fishes.Fishes.Count));
        Choose(w => w.fishButton);
        Assert.Equal((2, 0), (objects.aquariumObjects.Count, fishes.Fishes.Count));
        fishes.GenerateObject(1, "", "");
        Choose(w => w.objectButton);
        Assert.Equal((0, 1), (objects.aquariumObjects.Count, fishes.Fishes.Count));
        Choose(w => w.allButton);
        Assert.Equal((0, 0), (objects.aquariumObjects.Count, fishes.Fishes.Count));

        // With these arguments the yes button is expected hidden; its action fails the test if it
        // ever runs, and no closes the window.
        MessageWindow.Play("Delete?", () => Assert.Fail("yes ran"), null, false, true);
        MessageWindow message = Active<MessageWindow>();
        Assert.False(message.yesButton.gameObject.activeSelf);
        message.noButton.onClick.Invoke();
        StubRuntime.Step(Step);
        Assert.True(message == null);
        NoErrors();
    }

    [Fact]
    public void CameraResetPointHoverAndPointPopupLayout()
    {
        StartToFood();
        Transform cam = Camera.main.transform;
        // The camera is moved and turned away from its rest pose so that pressing C has something
        // to reset, to (0, 0, -1.2) with no rotation.
        cam.position = new Vector3(0.3f, 0.2f, -0.9f);
        cam.Rotate(10, 20, 0);
        Press(KeyCode.C);
        Assert.Equal(new Vector3(0, 0, -1.2f), cam.position);
        Assert.Equal(Quaternion.identity, cam.rotation);

        ScreenMenu menu = ScreenMenu.Instance;
        // The mouse at screen (200, 1000) is expected over the points readout, which then shows
        // the total auto power in SI prefix form; at (1000, 200) the readout hides.
        Input.StubSetMousePosition(new Vector3(200, 1000));
        StubRuntime.Step(Step);
        Assert.True(menu.PointDPSObject.activeSelf);
        Assert.Equal(FishContainer.Instance.GetTotalAutoPower().ToSiPrefixString(), menu.PointDPSText.text);
        Input.StubSetMousePosition(new Vector3(1000, 200));
        StubRuntime.Step(Step);
        Assert.False(menu.PointDPSObject.activeSelf);

        // One fish is added before the click, and the loop steps up to 300 frames until a
        // PointGetUi exists; SingleOrDefault throws if more than one appears.
        FishContainer.Instance.GenerateObjectDebugButton(1, "", "");
        Click(ScreenOf(Vector3.zero));
        PointGetUi popup = null;
        for (int i = 0; i < 300 && popup == null; i++)
        {
            StubRuntime.Step(Step);
            popup = Object.FindObjectsOfType<PointGetUi>().SingleOrDefault();
        }
        Assert.NotNull(popup);
        // After one more frame the text shows the first fish's Power in SI prefix form, and the
        // layout group has placed the icon at x -130 and the text at x -50.
        StubRuntime.Step(Step);
        Assert.Equal(System.Numerics.BigInteger.Parse(Find<FishDatas>().Datas[0].Power).ToSiPrefixString(), popup.pointText.text);
        Transform icon = popup.horizontalLayoutGroup.transform.GetChild(0);
        Assert.Equal(new Vector2(-130, 0), (Vector2)icon.localPosition);
        Assert.Equal(new Vector2(-50, 0), (Vector2)popup.pointText.transform.localPosition);
        // The popup is expected destroyed within 1.1 seconds.
        Run(1.1f);
        Assert.True(popup == null);
        NoErrors();
    }

    [Fact]
    public void CharacterSpinRagdollAndUrl()
    {
        Start();
        Run(0.1f);
        // The cursor is unlocked first, so the Locked state after the step comes from the player's
        // controls; the later click locks it again.
        Cursor.lockState = CursorLockMode.None;
        GameObject player = new GameObject("Player");
        player.AddComponent<CharacterController>();
        CharacterControl control = player.AddComponent<CharacterControl>();
        SceneKit.Set(control, "_moveSpeed", 3f);
        SceneKit.Set(control, "_rotateSpeed", 2f);
        Spin spin = SceneKit.Make<Spin>("Spinner");
        Input.StubSetAxis("Vertical", 1);
        Input.StubSetAxis("Mouse X", 15);
        Input.StubSetAxis("Mouse Y", 5);
        // One step of 0.5 s: the player moves 3 × 1 × 0.5 = 1.5 along z, turns to yaw 30 = 15 × 2,
        // and the camera pitch reads 350 = 360 - 5 × 2.
        StubRuntime.Step(0.5f);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(1.5f, player.transform.position.z, 3);
        Assert.Equal(30f, player.transform.eulerAngles.y, 2);
        Assert.Equal(350f, Camera.main.transform.eulerAngles.x, 2);
        Assert.Equal(200f, spin.transform.eulerAngles.y, 2);
        Cursor.lockState = CursorLockMode.None;
        Click(new Vector3(10, 10));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        GameObject body = new GameObject("Ragdoll");
        Animator animator = body.AddComponent<Animator>();
        RagdollController ragdoll = body.AddComponent<RagdollController>();
        Rigidbody[] bones = { SceneKit.Make<Rigidbody>("Hip", body.transform), SceneKit.Make<Rigidbody>("Head", body.transform) };
        StubRuntime.Step(Step);
        // Animated means every bone is kinematic and the animator is enabled; Play is expected to
        // flip both and Off to restore them.
        bool Animated() => bones.All(b => b.isKinematic) && animator.enabled;
        Assert.True(Animated());
        ragdoll.Play();
        Assert.True(bones.All(b => !b.isKinematic) && !animator.enabled);
        ragdoll.Off();
        Assert.True(Animated());

        Button link = Ui<Button>("Link", new Vector2(300, 300));
        // GoToURL is hooked to the button by hand, and the address it opens is read back from
        // Application.OpenedURL.
        link.onClick.AddListener(link.gameObject.AddComponent<OpenURL>().GoToURL);
        link.onClick.Invoke();
        Assert.Equal("https://studio.example/home", Application.OpenedURL);
        NoErrors();
    }

    [Fact]
    public void GaugeMaskPadsByTheSliderDirectionAndScale()
    {
        Start();
        Run(0.1f);
        Slider slider = Ui<Slider>("Gauge", new Vector2(400, 400));
        AutoGaugeRectMask mask = SceneKit.Make<AutoGaugeRectMask>("Mask", slider.transform);
        mask.gameObject.AddComponent<RectMask2D>();
        ((RectTransform)mask.transform).sizeDelta = new Vector2(200, 50);
        mask.slider = slider;
        slider.minValue = 1;
        slider.maxValue = 5;
        slider.value = 2;
        Vector4 Padding(bool reverse, Slider.Direction direction)
        {
            mask.reverse = reverse;
            slider.direction = direction;
            StubRuntime.Step(Step);
            return mask.GetComponent<RectMask2D>().padding;
        }
        // Value 2 on a range of 1 to 5 fills (2 - 1) / (5 - 1) = 0.25, so 0.75 of the 200-wide
        // mask is padded: 150 on the right, or on the left when reversed; bottom to top uses the
        // 50-high side, 0.75 × 50 = 37.5 at the bottom. Padding reads left, bottom, right, top.
        Assert.Equal(new Vector4(0, 0, 150, 0), Padding(false, Slider.Direction.LeftToRight));
        Assert.Equal(new Vector4(150, 0, 0, 0), Padding(true, Slider.Direction.LeftToRight));
        Assert.Equal(new Vector4(0, 37.5f, 0, 0), Padding(true, Slider.Direction.BottomToTop));
        // Under a parent scaled (-2, 2, 1) the same reversed case pads 0.75 × 200 × 2 = 300, still
        // on the left, so the negative x scale is expected to change the amount but not the side.
        GameObject scaled = SceneKit.Make("Scaled", Object.FindObjectOfType<Canvas>().transform);
        scaled.transform.localScale = new Vector3(-2, 2, 1);
        slider.transform.SetParent(scaled.transform, false);
        Assert.Equal(new Vector4(300, 0, 0, 0), Padding(true, Slider.Direction.LeftToRight));
        NoErrors();
    }

    [Fact]
    public void CustomSelectableClickLongTapSubmitEnterAndExit()
    {
        StartToFood();
        // The button sits at (1500, 300) with an Image, and the mouse events below are aimed at
        // that screen point.
        CustomSelectable button = Ui<CustomSelectable>("Hold", new Vector2(1500, 300));
        button.gameObject.AddComponent<Image>();
        List<string> events = new List<string>();
        foreach ((CustomSelectable.ButtonClickedEvent e, string name) in new[] { (button.onClick, "click"), (button.onClickStart, "start"), (button.onClickFinish, "finish"),
            (button.onPointerDown, "down"), (button.onPointerUp, "up"), (button.onPointerLongTap, "long"), (button.onPointerEnter, "enter"), (button.onPointerExit, "exit") })
        {
            e.AddListener(() => events.Add(name));
        }

        // Holding the button for 2.1 s gives enter, down, long and up but no click; the short
        // click after it gives down, up and click.
        Input.StubSetMousePosition(new Vector3(1500, 300));
        Input.StubSetMouseButton(0, true);
        Run(2.1f);
        Input.StubSetMouseButton(0, false);
        StubRuntime.Step(Step);
        Click(new Vector3(1520, 320));
        Assert.Equal(new[] { "enter", "down", "long", "up", "down", "up", "click" }, events);

        events.Clear();
        // Holding Return on the selected button gives start, long and finish with no click; with
        // longTapTime 0 a short press gives click then finish, with no start.
        EventSystem.current.SetSelectedGameObject(button.gameObject);
        Input.StubSetKey(KeyCode.Return, true);
        Run(2.1f);
        Input.StubSetKey(KeyCode.Return, false);
        Run(0.1f);
        button.longTapTime = 0;
        EventSystem.current.SetSelectedGameObject(button.gameObject);
        Press(KeyCode.Return);
        Run(0.2f);
        Assert.Equal(new[] { "start", "long", "finish", "click", "finish" }, events);

        events.Clear();
        // A disabled button logs nothing for a click; only moving the mouse off it, to x 1700,
        // logs exit.
        button.interactable = false;
        Click(new Vector3(1500, 300));
        Input.StubSetMousePosition(new Vector3(1700, 300));
        StubRuntime.Step(Step);
        Assert.Equal(new[] { "exit" }, events);
        NoErrors();
    }

    [Fact]
    public void PointBoxShowsItsPlaneOnlyWhileTheCameraLooksFromInside()
    {
        StartToFood();
        GameObject box = SceneKit.Make("PointBox");
        box.transform.position = new Vector3(0, 0, -0.8f);
        // A 0.2-wide box centred at z -0.8.
        box.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        MeshFilter filter = box.AddComponent<MeshFilter>();
        filter.sharedMesh = new Mesh { name = "Box", triangles = new[] { 0, 1, 2 } };
        ClickerPointBoxController controller = box.AddComponent<ClickerPointBoxController>();
        // With reverse set, the triangle order of the mesh is flipped, 0, 1, 2 becoming 2, 1, 0,
        // and the plane is expected at the box's centre facing back, within 1e-4.
        controller.reverse = true;
        controller.plane = SceneKit.Make("Plane");
        StubRuntime.Step(Step);
        Assert.Equal(new[] { 2, 1, 0 }, filter.mesh.triangles);
        Assert.True(controller.plane.activeSelf);
        Assert.Equal(new Vector3(0, 0, -0.8f), controller.plane.transform.position);
        Assert.True(Vector3.Distance(Vector3.back, controller.plane.transform.forward) < 1e-4f);

        // Moving the camera to x 0.5 puts it beside the box rather than in line with it, and the
        // plane is expected hidden.
        Camera.main.transform.position = new Vector3(0.5f, 0, -1.2f);
        StubRuntime.Step(Step);
        Assert.False(controller.plane.activeSelf);
        NoErrors();
    }
}
