using System.Collections.Generic;
using DG.Tweening;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneKit;

// Unity's part for the "Main" scene: its GameObjects, their serialized fields and the data assets
// they reference, in their plainest form. Materials, sprites and clips are blank placeholders.
public static partial class MainScene
{
    public const int ClickLayer = 18;
    public const int SoilLayer = 8;

    public static void Register()
    {
        StubRuntime.RegisterScene("Main", Build);
    }

    static void Build()
    {
        Datas();
        World();
        Managers();
        Ui();
        Network();
        // The canvas's buttons play their sound: the list its inspector's UpdateAll fills.
        ButtonAllSePlayer sounds = canvas.gameObject.AddComponent<ButtonAllSePlayer>();
        Set(sounds, "rootObjects", new List<GameObject> { canvas.gameObject });
        sounds.UpdateAll();
    }

    static Material Mat(string name) => new Material { name = name };
    static Sprite Blank(string name) => Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), Vector2.zero);

    static Gradient Sky() => new Gradient { colorKeys = new[] { new GradientColorKey(new Color(0.2f, 0.2f, 0.4f), 0f), new GradientColorKey(Color.white, 0.5f), new GradientColorKey(new Color(0.2f, 0.2f, 0.4f), 1f) } };

    static void Datas()
    {
        Transform root = Make("Datas").transform;
        List<ShopData> shop = new List<ShopData>();
        void Product(int id, int category, int type, int content, string price, string name, float calcValue = 0.5f, float calcPow = 2f)
        {
            shop.Add(Asset<ShopData>(name, d =>
            {
                d.Id = id; d.Category = category; d.Type = type; d.ContentId = content; d.Price = price; d.Name = name;
                d.CalcValue = calcValue; d.CalcPow = calcPow; d.sprite = Blank(name);
            }));
        }
        Product(101, 1, 1, 1, "0", "Rock");
        Product(102, 1, 1, 2, "300", "Water plant");
        Product(103, 1, 2, 3, "500", "Treasure box");
        Product(1001, 2, 0, 1, "10", "Goldfish");
        Product(1002, 2, 0, 2, "200", "Guppy");
        Product(3001, 3, 0, 1, "0", "Sand");
        Product(3002, 3, 0, 2, "400", "Gravel");
        Product(4001, 4, 0, 1, "0", "Glass wall");
        Product(4002, 4, 0, 2, "600", "Colour wall");
        Product(5101, 5, 1, 1, "100", "Click power");
        Product(5201, 5, 2, 1, "100", "Auto power");
        Product(5301, 5, 3, 1, "100", "Auto speed");
        Product(5401, 5, 4, 1, "1000", "Bigger tank");
        Product(5501, 5, 5, 1, "1000", "Light colour");
        Product(5601, 5, 6, 1, "1000", "Save slots");
        Product(5701, 5, 7, 1, "1000", "Auto click");
        Product(6001, 6, 0, 1, "0", "Room");
        Product(6002, 6, 0, 2, "800", "Night room");
        Make<ShopDatas>("ShopDatas", root).shopDatas = shop;

        FishDatas fishes = Make<FishDatas>("FishDatas", root);
        fishes.Datas = new List<FishData> { FishAsset(1, "Goldfish", "2", "1"), FishAsset(2, "Guppy", "5", "3") };

        Make<SoilDatas>("SoilDatas", root).soilDatas = new List<SoilData>
        {
            Asset<SoilData>("Sand", d => { d.Id = 1; d.Name = d.Name_en = "Sand"; d.material = Mat("Sand"); }),
            Asset<SoilData>("Gravel", d => { d.Id = 2; d.Name = d.Name_en = "Gravel"; d.material = Mat("Gravel"); })
        };
        Make<WallDatas>("WallDatas", root).wallDatas = new List<WallData>
        {
            Asset<WallData>("Glass", d => { d.Id = 1; d.Name = d.Name_en = "Glass"; d.material = Mat("Glass"); }),
            Asset<WallData>("Colour", d => { d.Id = 2; d.Name = d.Name_en = "Colour"; d.material = Mat("Colour"); })
        };
        Make<HouseDatas>("HouseDatas", root).houseDatas = new List<HouseData>
        {
            Asset<HouseData>("Room", d => { d.Id = 1; d.sky = Mat("Sky"); d.gradient = Sky(); }),
            Asset<HouseData>("Night room", d =>
            {
                d.Id = 2; d.sky = Mat("Sky"); d.gradient = Sky();
                d.sky1 = Mat("Sky1"); d.sky2 = Mat("Sky2"); d.sky3 = Mat("Sky3"); d.sky4 = Mat("Sky4");
            })
        };
        Make<AquariumObjectDatas>("AquariumObjectDatas", root).Datas = new List<AquariumObjData>
        {
            ObjectAsset(1, "Rock", 0.1f), ObjectAsset(2, "Water plant", 0.08f), ObjectAsset(3, "Treasure box", 0.06f)
        };

        ClickerDatas clicker = Make<ClickerDatas>("ClickerDatas", root);
        clicker.ClickPointDatas = new List<ClickPointData> { Asset<ClickPointData>("Click1", d => { d.Id = 1; d.Add = "2"; d.Price = "100"; }) };
        clicker.AutoPointDatas = new List<AutoPointData> { Asset<AutoPointData>("Auto1", d => { d.Id = 1; d.Add = "2"; d.Price = "100"; }) };
        clicker.AutoSpeedDatas = new List<AutoSpeedData> { Asset<AutoSpeedData>("Speed1", d => { d.Id = 1; d.Speed = 0.5f; d.Price = "100"; }) };
        clicker.MaxFishNumDatas = new List<MaxFishNumData> { Asset<MaxFishNumData>("MaxFish1", d => { d.Id = 1; d.Value = 1; }) };
        clicker.MaxSaveFileDatas = new List<MaxSaveFileData> { Asset<MaxSaveFileData>("MaxSave1", d => { d.Id = 1; d.Value = 3; }) };
        clicker.PossibleLightDatas = new List<PossibleLightData> { Asset<PossibleLightData>("Light1", d => { d.Id = 1; d.Value = 1; }) };
        clicker.AutoClickerDatas = new List<AutoClickerData> { Asset<AutoClickerData>("AutoClick1", d => { d.Id = 1; d.Value = 1; }) };
    }

    static FishData FishAsset(int id, string name, string power, string autoPower)
    {
        GameObject prefab = Make(name);
        prefab.AddComponent<BoxCollider>().size = new Vector3(0.61f, 0.53f, 1.88f);
        prefab.AddComponent<Animator>();
        Fish fish = prefab.AddComponent<Fish>();
        fish.BasePositionObject = Make("Base", prefab.transform).transform;
        fish.macho = Make<SkinnedMeshRenderer>("Body", prefab.transform).gameObject;
        StubRuntime.MakePrefab(prefab);
        return Asset<FishData>(name, d =>
        {
            d.Id = id; d.Name = d.Name_en = name; d.prefab = prefab; d.Power = power; d.AutoPower = autoPower;
            d.CalcValue = 0.5f; d.CalcPow = 2f; d.initSpeed = 0.05f; d.minSpeed = 0.02f; d.maxSpeed = 0.1f;
            d.wallDistance = 0.1f; d.neighborDistance = 0.1f; d.CollectPicture = d.SmallCollectPicture = Blank(name);
            d.motionDatas = new List<FishData.MotionData> { new FishData.MotionData { Motion = (int)Fish.MotionState.Swim, Time = 5, Rate = 1 } };
        });
    }

    static AquariumObjData ObjectAsset(int id, string name, float scale)
    {
        AquariumObject prefab = Make<AquariumObject>(name);
        prefab.gameObject.AddComponent<BoxCollider>();
        prefab.gameObject.AddComponent<MeshRenderer>();
        StubRuntime.MakePrefab(prefab);
        return Asset<AquariumObjData>(name, d => { d.id = id; d.Name = name; d.DefaultScale = scale; d.aquariumObject = prefab; });
    }

    static Transform tank;
    static Transform area;
    static GameObject soil;
    static GameObject wall;
    static MeshRenderer lightObject;
    static Light aquariumLight;
    static Light mainLight;
    static BoxCollider clickBox;
    static List<HouseObjectLink> houses;

    static void World()
    {
        Camera cam = Make<Camera>("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -1.2f);
        cam.gameObject.AddComponent<CameraReset>();

        mainLight = Make<Light>("Directional Light");
        tank = Make("Aquarium").transform;
        clickBox = Make<BoxCollider>("ClickBox", tank, ClickLayer);
        clickBox.size = new Vector3(1f, 0.6f, 0.6f);
        area = Make("AquariumArea", tank, 2).transform;
        area.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.5f, 0.5f);
        area.gameObject.AddComponent<SimFish>();

        soil = Make("Soil", tank, SoilLayer);
        soil.transform.localPosition = new Vector3(0, -0.25f, 0);
        Mesh mesh = new Mesh { name = "SoilGrid" };
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        const int n = 6;
        for (int z = 0; z < n; z++)
        {
            for (int x = 0; x < n; x++)
            {
                vertices.Add(new Vector3(-0.5f + x / (n - 1f), 0, -0.3f + 0.6f * z / (n - 1f)));
                if (x > 0 && z > 0)
                {
                    int i = z * n + x;
                    triangles.AddRange(new[] { i - n - 1, i - 1, i, i - n - 1, i, i - n });
                }
            }
        }
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        soil.AddComponent<MeshFilter>().sharedMesh = mesh;
        soil.AddComponent<MeshCollider>().sharedMesh = mesh;
        soil.AddComponent<MeshRenderer>().sharedMaterial = Mat("Sand");
        MeshEdit edit = soil.AddComponent<MeshEdit>();
        // Brush and height fitted to this 1 x 0.6 tank, as the inspector fits them to the real one.
        edit.editDistance = 0.2f;
        edit.editPower = 0.05f;
        edit.editMax = 0.15f;

        wall = Make("Wall", tank);
        wall.transform.localPosition = new Vector3(0, 0, 0.32f);
        wall.AddComponent<MeshRenderer>().sharedMaterial = Mat("Glass");
        lightObject = Make<MeshRenderer>("AquariumLightObject", tank);
        lightObject.sharedMaterial = Mat("Emission");
        aquariumLight = Make<Light>("AquariumLight", tank);
        houses = new List<HouseObjectLink>();
        for (int id = 1; id <= 2; id++)
        {
            GameObject house = Make("House" + id);
            house.AddComponent<HouseObject>().volume = house.AddComponent<UnityEngine.Rendering.Volume>();
            houses.Add(new HouseObjectLink { ID = id, House = house });
        }
        GameObject glow = Make("GlowingCoral", tank);
        LuminousController luminous = glow.AddComponent<LuminousController>();
        luminous.material = Mat("Glow");
        luminous.skinnedMeshRenderer = glow.AddComponent<SkinnedMeshRenderer>();
        luminous.skinnedMeshRenderer.sharedMaterial = luminous.material;
        luminous.LightCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0), new Keyframe(1, 1));
    }

    static Transform canvas;

    static T Window<T>(string name, bool active = false) where T : Component
    {
        T window = Wire(Make<T>(name, canvas));
        window.gameObject.SetActive(active);
        return window;
    }

    static void Ui()
    {
        Make<EventSystem>("EventSystem");
        canvas = Make<Canvas>("Canvas").transform;
        canvas.gameObject.AddComponent<RectTransform>();
        canvas = canvas.GetComponent<RectTransform>();
        canvas.gameObject.AddComponent<CanvasGroup>();
        canvas.gameObject.AddComponent<ScreenshotHandler>().uiCanvas = canvas.GetComponent<Canvas>();

        MessageWindow message = Window<MessageWindow>("MessageWindow");
        message.PointGetText = "While you were away your fish earned {0} points";
        message.ResetDataText = "Delete the save data?";
        message.ResetSoilText = "Reset the soil?";
        message.ResetObjectText = "Clear the tank?";
        message.SaveMessageText = "Save the tank to this slot?";
        message.LoadAquariumMessageText = "Load {0}?";
        Window<ResetObjectMessageWindow>("ResetObjectMessageWindow");
        Window<NameWindow>("NameWindow");
        PointGetUi pointGet = Window<PointGetUi>("PointGetUi");
        pointGet.pointText.transform.SetParent(pointGet.horizontalLayoutGroup.transform, false);
        Window<SaveLoadConfirmation>("SaveLoadConfirmation", true);

        ProductObject product = Wire(Make<ProductObject>("Product", canvas));
        product.imageButton.gameObject.AddComponent<Button>();
        product.levelObj.AddComponent<HorizontalLayoutGroup>();
        product.levelText.transform.SetParent(product.levelObj.transform, false);
        foreach (GameObject mark in new[] { product.FullFishImage, product.TutorialImage1, product.TutorialImage2 })
        {
            mark.SetActive(false);
        }
        Wire(Make<ShopManager>("Shop", canvas)).baseProductObj = product;
        product.transform.SetParent(Make("ProductList", canvas.Find("Shop")).transform, false);
        ShopButtons(ShopManager.Instance, product);

        InventoryObject entry = Wire(Make<InventoryObject>("InventoryEntry", canvas));
        ClickCall.Add(entry.gameObject.AddComponent<Button>(), entry, nameof(InventoryObject.DisplayData));
        entry.gameObject.SetActive(false);
        InventoryManager inventory = Make<InventoryManager>("Inventory", canvas);
        inventory.gameObject.SetActive(false);
        Wire(inventory).baseObj = entry;
        entry.transform.SetParent(Make("EntryList", inventory.transform).transform, false);
        foreach (Component part in new Component[] { inventory.displayNameText, inventory.displaySellPriceText, inventory.SellButon, inventory.ChangeNameButton })
        {
            part.transform.SetParent(inventory.displayObject.transform, false);
        }

        TutorialManager tutorial = Wire(Make<TutorialManager>("Tutorial", canvas));
        for (int flag = 0; flag <= 7; flag++)
        {
            GameObject hint = Make("TutorialHint" + flag, tutorial.transform);
            Make<Image>("HintImage", hint.transform);
            int next = flag == 7 ? 99 : flag + 1;
            if (flag == 0 || flag == 1 || flag == 6 || flag == 7)
            {
                Make<Button>("Next", hint.transform).onClick.AddListener(() => tutorial.SetTutorialValue(next));
            }
            hint.SetActive(false);
            tutorial.tutorialObjects.Add(new TutorialObjectData { visibleObjects = { hint } });
        }
        foreach (GameObject image in new[] { tutorial.menuTutorialImage1, tutorial.menuTutorialImage2, tutorial.shopTutorialImage1, tutorial.shopTutorialImage2 })
        {
            image.SetActive(false);
        }
        tutorial.shopTutorialImage1.transform.SetParent(ShopManager.Instance.menuObject.transform, false);
        tutorial.shopTutorialImage2.transform.SetParent(ShopManager.Instance.menuObject.transform, false);
        // Listed among a step's objects as hints of that step, so the tutorial's end hides them.
        tutorial.tutorialObjects[5].visibleObjects.Add(tutorial.menuTutorialImage2);
        tutorial.tutorialObjects[7].visibleObjects.Add(tutorial.shopTutorialImage2);

        ScreenMenu menu = Make<ScreenMenu>("ScreenMenu", canvas);
        // Each its own object (Wire would find one CustomSelectable for all four).
        foreach (string name in new[] { "PointUi", "EditSoilModeButton2", "EditSoilResetButton2", "ResetObjectButtonParent" })
        {
            Set(menu, name, Make<CustomSelectable>(name, menu.transform));
        }
        Wire(menu, 3);
        menu.EditSoilResetButton.transform.SetParent(menu.EditSoilResetButton2.transform, false);
        menu.ResetObjectButton.transform.SetParent(menu.ResetObjectButtonParent.transform, false);
        menu.parent = canvas.GetComponent<CanvasGroup>();
        Make<Button>("BackPinP", menu.PinPTipsObj.transform).onClick.AddListener(menu.BackPinP);
        Make<Button>("EndPinP", menu.PinPTipsObj.transform).onClick.AddListener(menu.EndPinP);
        foreach (Slider s in new[] { menu.R, menu.G, menu.B, menu.Intensity, menu.WallR, menu.WallG, menu.WallB })
        {
            s.SetValueWithoutNotify(1f);
        }
        foreach (GameObject window in new[] { menu.FishNameWindow, menu.FishNameEditWindow, menu.FileNameEditWindow, menu.DataSaveWindow, menu.WallColorUI, menu.LightColorUI, menu.PointDPSObject, menu.EditMenuParent, menu.EditSoilResetButton2.gameObject, menu.ResetObjectButtonParent.gameObject })
        {
            window.SetActive(false);
        }
        Wire(Make<TipsObjects>("Tips", canvas));
        SettingUiManager setting = Make<SettingUiManager>("Setting", canvas);
        setting.Resolutions = new List<Vector2> { new Vector2(1920, 1080), new Vector2(1280, 720) };
        Wire(setting, 2).SettingWindow.SetActive(false);
        SaveButtons(menu, setting, inventory);
        Make<CatchObjUI>("CatchObjUI", canvas);
        game.StartLogo = Make("StartLogo", canvas);
        game.LogoAnimation = Logo("Logo1");
        game.LogoAnimation2 = Logo("Logo2");
        game.LogoAnimation3 = Logo("Logo3");
        game.pointUI = Make<TextMeshProUGUI>("Points", canvas);
        Wire(game);
        Parts();
    }

    static void Managers()
    {
        // The persistent ones are root objects, as DontDestroyOnLoad keeps a whole root.
        Make<SaveDataManager>("SaveDataManager");
        Make<SimpleSteamManager>("SimpleSteamManager");
        Make<PlayerDataStore>("PlayerDataStore");
        Transform root = Make("Managers").transform;
        SoundManager sound = Make<SoundManager>("SoundManager", root);
        for (int i = 0; i < 4; i++)
        {
            sound.SeList.Add(new AudioClip { name = "se" + i });
        }
        sound.BgmList.Add(new AudioClip { name = "bgm0" });

        ObjectContainer objects = Make<ObjectContainer>("ObjectContainer", root);
        objects.soilObject = soil;
        objects.AquariumTF = tank;
        objects.AquariumArea = area;
        objects.wallObject = wall;
        objects.LightObject = lightObject;
        objects.AquariumLight = aquariumLight;
        objects.houseObjectLinks = houses;
        FishContainer fishes = Make<FishContainer>("FishContainer", root);
        fishes.AquariumTF = tank;
        fishes.AquariumArea = area;

        ClickerManager clicker = Make<ClickerManager>("ClickerManager", root);
        GameObject food = Make("Food");
        food.AddComponent<Rigidbody>();
        clicker.clickerObject = StubRuntime.MakePrefab(food.AddComponent<ClickerObject>());
        clicker.baseClickerBox = clickBox;
        Make<CatchObj>("CatchObj", root).cameraTarget = tank;

        RealTimeLightingManager lighting = Make<RealTimeLightingManager>("RealTimeLightingManager", root);
        lighting.MainLight = mainLight;
        lighting.LightCurve = new AnimationCurve(new Keyframe(0, 0.2f), new Keyframe(0.5f, 1f), new Keyframe(1, 0.2f));
        lighting.LightColorGradient = Sky();
        Set(lighting, "lightDatas", new List<RealTimeLightingManager.RealTimeLightData>
        {
            new RealTimeLightingManager.RealTimeLightData { targetLight = Make<Light>("RoomLight"), LightCurve = new AnimationCurve(new Keyframe(0, 1f), new Keyframe(1, 0f)), LightColorGradient = Sky() }
        });
        Wire(lighting);
        lighting.DebugHourSlider.maxValue = 23;
        lighting.DebugMinuteSlider.maxValue = lighting.DebugSecondSlider.maxValue = 59;
        Make<Toggle>("DebugToggle", lighting.transform).onValueChanged.AddListener(lighting.SetDebug);

        game = Make<AquariumGameManager>("AquariumGameManager", root);
        foreach (string name in new[] { "cameraCursor", "rotateCursor", "moveCursor", "foodCursor" })
        {
            Set(game, name, new Texture2D(16, 16) { name = name });
        }
        game.AquariumArea = clickBox;
        RenderSettings.skybox = Mat("Sky");
    }

    static AquariumGameManager game;

    static DOTweenAnimation Logo(string name)
    {
        DOTweenAnimation logo = Make<DOTweenAnimation>(name, canvas.Find("StartLogo"));
        logo.gameObject.AddComponent<CanvasGroup>();
        logo.autoKill = false;
        return logo;
    }
}
