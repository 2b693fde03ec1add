/*
 * Checks the shop inside the running scene: fish prices and levels, placing bought objects, tank
 * and upgrade products, refused purchases, and the Steam stats fed by buying and feeding. OpenShop
 * picks a category tab by a child named "Category" plus the number. Products are looked up by
 * their displayed name, so helpers see only the open tab's products. Buy presses BuyButton, which
 * buys or levels up, and Use presses the image, which spawns or places the product. Stat reads an
 * integer Steam stat keyed by the enum's name, and Saved reads the written save file.
 */
using System.Linq;
using MoreMountains.Tools;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : SceneTest
{
    static ShopManager Shop => ShopManager.Instance;
    static AquariumGameManager Game => AquariumGameManager.Instance;
    static SaveDataManager Save => SaveDataManager.Instance;

    // Opens the shop with the menu's shop button on the given category tab.
    static void OpenShop(int category)
    {
        ScreenMenu.Instance.ShopModeButton.onClick.Invoke();
        Shop.menuObject.transform.Find("Category" + category).GetComponent<Button>().onClick.Invoke();
        StubRuntime.Step(Step);
    }

    /// <summary>
    /// First throws InvalidOperationException when no product on the open tab shows that name.
    /// </summary>
    static ProductObject Product(string name) => Shop.productObjects.First(p => p.nameText.text == name);

    static void Buy(string name) => Product(name).BuyButton.onClick.Invoke();

    static void Use(string name) => Product(name).imageButton.GetComponent<Button>().onClick.Invoke();

    static SaveDataManager.AllSaveData Saved() => JsonUtility.FromJson<SaveDataManager.AllSaveData>((string)MMSaveLoadManager.Load(typeof(string), Save.FileName + Save.SaveFileExtension, Save.FolderName));

    // Drops food where the fish is and lets it eat.
    static void Feed()
    {
        // Reseeding with the constructor's seed 8 makes the random choices after it the same on
        // every call.
        UnityEngine.Random.InitState(8);
        Run(0.1f);
        Click(ScreenOf(FishContainer.Instance.Fishes[0].transform.position));
        Run(5f);
    }

    static int Stat(SimpleSteamManager.StatsName name) => SteamUserStats.GetStatInt(name.ToString());

    [Fact]
    public void ShopSellsFishesAndLevelsThemUpAtTheShownPrice()
    {
        StartToFood();
        // UpdatePoint adds to the balance, which is 0 here, as the refusal test shows: 300 points.
        Game.UpdatePoint(300);
        OpenShop(2);
        Assert.Equal(AquariumGameManager.Mode.Shop, Game.GetMode());
        Assert.True(Shop.menuObject.activeSelf);
        ProductObject gold = Product("Goldfish");
        ProductObject guppy = Product("Guppy");
        Assert.Equal(2, Shop.productObjects.Count);
        // Goldfish is unlocked at 20 with level 1, and Guppy is locked at 200 with no level or
        // full-tank image.
        Assert.Equal(("20", false, "1", "1"), (gold.priceText.text, gold.LockImage.activeSelf, gold.levelText.text, gold.ptPer.text));
        Assert.Equal(("200", true, false, false), (guppy.priceText.text, guppy.LockImage.activeSelf, guppy.levelObj.activeSelf, guppy.FullFishImage.activeSelf));
        Assert.Equal("0/5", Shop.fishNumText.text);

        Buy("Guppy");
        Use("Guppy");
        // Buying Guppy costs 200 of 300, leaving 100, and using it spawns the tank's only fish
        // with auto power 3, which also reaches the clicker.
        Assert.Equal(100, Game.PlayerPoints);
        Assert.Equal("1/5", Shop.fishNumText.text);
        Fish fish = FishContainer.Instance.Fishes.Single();
        Assert.Equal(3, fish.AutoPower);
        Assert.Equal(3, ClickerManager.Instance.autoPower);

        // Level 1 to 2 costs 200 + 200 x (0.5 x 2)^2 = 400: refused with 100 points.
        Assert.Equal(("400", false), (Product("Guppy").priceText.text, Product("Guppy").BuyButton.interactable));
        Buy("Guppy");
        // The refused press changes nothing: points, level and auto power stay as they were.
        Assert.Equal((100, "1", 3), ((int)Game.PlayerPoints, Product("Guppy").levelText.text, (int)fish.AutoPower));
        Game.UpdatePoint(350);
        Buy("Guppy");
        // 100 + 350 = 450, and after the 400 price, 50 remain.
        Assert.Equal((50, "2"), ((int)Game.PlayerPoints, Product("Guppy").levelText.text));
        // At level 2 auto power doubles from 3 to 6 on both the fish and the clicker.
        Assert.Equal((10, 6, 6), ((int)fish.Power, (int)fish.AutoPower, (int)ClickerManager.Instance.autoPower));
        NoErrors();
    }

    [Fact]
    public void PurchasesAreHeldForPlacingChangeTheTankAndUnlockUpgrades()
    {
        StartToFood();
        Game.UpdatePoint(10000);
        OpenShop(7);
        // Tab 7 lists exactly Rock and Water plant, in that order.
        Assert.Equal(new[] { "Rock", "Water plant" }, Shop.productObjects.Select(p => p.nameText.text));
        Buy("Water plant");
        Use("Water plant");
        // Using a decoration closes the shop, switches to Edit and puts the object in catchObj's
        // hand.
        Assert.False(Shop.menuObject.activeSelf);
        Assert.Equal(AquariumGameManager.Mode.Edit, Game.GetMode());
        AquariumObject held = Game.catchObj.catchingTarget.GetComponent<AquariumObject>();
        Assert.Equal(2, held.GetData().id);
        Click(ScreenOf(new UnityEngine.Vector3(0.2f, -0.25f, 0)));
        // The click at the world point (0.2, -0.25) drops the held object there, so its x reads
        // 0.2.
        Assert.Null(Game.catchObj.catchingTarget);
        Assert.Equal(0.2f, held.GetPos().x, 2);

        OpenShop(4);
        Buy("Colour wall");
        Use("Colour wall");
        Assert.Equal("Colour", ObjectContainer.Instance.wallObject.GetComponent<MeshRenderer>().material.name);
        Assert.True(ScreenMenu.Instance.WallColorUI.activeSelf);
        OpenShop(3);
        Buy("Gravel");
        Use("Gravel");
        OpenShop(6);
        Buy("Night room");
        Use("Night room");
        Assert.Equal("Gravel", ObjectContainer.Instance.soilObject.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.True(GameObject.Find("House2").activeSelf);
        // GameObject.Find returns only active objects, so null means House1 is inactive or gone.
        Assert.Null(GameObject.Find("House1"));
        AquariumSaveData saved = Saved().aquariumSaveData;
        // The used soil, wall and house ids are already in the file with no Save call.
        Assert.Equal((2, 2, 2), (saved.SoilId, saved.WallId, saved.HouseId));

        OpenShop(5);
        Assert.False(ScreenMenu.Instance.EditLightModeButton.interactable);
        foreach (string name in new[] { "Bigger tank", "Light colour", "Save slots", "Auto click" })
        {
            Buy(name);
            // Each upgrade hides its BuyButton once bought.
            Assert.False(Product(name).BuyButton.gameObject.activeSelf);
        }
        // Bigger tank raises the fish limit from 5 to 10, and the other three enable their menu
        // buttons.
        Assert.Equal("0/10", Shop.fishNumText.text);
        Assert.True(ScreenMenu.Instance.EditLightModeButton.interactable);
        Assert.True(ScreenMenu.Instance.DataSaveButton.interactable);
        Assert.True(ScreenMenu.Instance.EditAutoClickButton.interactable);
        NoErrors();
    }

    [Fact]
    public void FeedingFishesLevelsAndACompletedCategoryReachSteamStats()
    {
        StartToFood();
        Game.UpdatePoint(1000);
        OpenShop(2);
        // Using Goldfish, leveling it and buying Guppy give one each of fish_num, fish_up and
        // shop_fish_max.
        Use("Goldfish");
        Buy("Goldfish");
        Buy("Guppy");
        ScreenMenu.Instance.FoodModeButton.onClick.Invoke();
        Feed();
        var expected = new[] { ("fish_num", 1), ("fish_up", 1), ("shop_fish_max", 1) };
        Assert.All(expected, e => Assert.Equal(e.Item2, SteamUserStats.GetStatInt(e.Item1)));
        int fed = Stat(SimpleSteamManager.StatsName.fish_feed);
        // The feed count depends on how much food is eaten in 5 seconds, so only 1 to 3 is
        // required.
        Assert.InRange(fed, 1, 3);
        Assert.Equal(0, Stat(SimpleSteamManager.StatsName.shop_soil_max));
        Save.Save();
        // After Save the file holds the same counts, including the observed feed count.
        Assert.All(expected.Append(("fish_feed", fed)), e => Assert.Contains(Saved().achievementDataList.achievementDatas, a => a.name == e.Item1 && a.value == e.Item2));

        SimpleSteamManager.Instance.ResetStats();
        Assert.Equal(0, Stat(SimpleSteamManager.StatsName.fish_up));
        SteamClient.Shutdown();
        Assert.DoesNotContain(Object.FindObjectsOfType<MessageWindow>(), w => w.messageText.text == "NOT LOGIN STEAM");
        Feed();
        // With the Steam client shut down, feeding shows the NOT LOGIN STEAM message but still
        // raises the local feed count.
        Assert.Contains(Object.FindObjectsOfType<MessageWindow>(), w => w.messageText.text == "NOT LOGIN STEAM");
        Assert.True(Save.GetAchievementDatas().achievementDatas.Find(a => a.name == "fish_feed").value > fed);
        NoErrors();
    }

    [Fact]
    public void UnpaidProductsAreRefusedAndAFullTankLocksTheFishesUntilItGrows()
    {
        StartToFood();
        OpenShop(3);
        // With 0 points the button is disabled, and pressing it anyway leaves points at 0, the
        // lock shown and 3002 absent from the got-product list.
        Assert.False(Product("Gravel").BuyButton.interactable);
        Buy("Gravel");
        Assert.Equal((0, true), ((int)Game.PlayerPoints, Product("Gravel").LockImage.activeSelf));
        Assert.Null(Save.GetShopData().ShopProductGetDataList.GetData(3002));

        OpenShop(2);
        for (int i = 0; i < 5; i++)
        {
            Use("Goldfish");
        }
        // Five uses fill the tank at 5/5, which disables the Goldfish image and shows the full
        // image.
        Assert.Equal("5/5", Shop.fishNumText.text);
        Assert.False(Product("Goldfish").imageButton.GetComponent<Button>().interactable);
        Assert.True(Product("Goldfish").FullFishImage.activeSelf);
        Game.UpdatePoint(1000);
        OpenShop(5);
        Buy("Bigger tank");
        Assert.Equal("5/10", Shop.fishNumText.text);
        OpenShop(2);
        // With the limit at 10 the same product can be used again.
        Assert.True(Product("Goldfish").imageButton.GetComponent<Button>().interactable);
        NoErrors();
    }

    [Fact]
    public void CategoriesCompletedInTheSaveReachSteamAtTheNextStart()
    {
        StartToFood();
        Game.UpdatePoint(1000);
        OpenShop(3);
        Buy("Gravel");
        Assert.Equal(1, Stat(SimpleSteamManager.StatsName.shop_soil_max));
        Assert.Equal(0, Stat(SimpleSteamManager.StatsName.shop_room_max));
        Save.Save();
        // The stat is read as 1 again after a reset and a new start, while shop_wall_max, never
        // completed, stays 0.
        StubRuntime.Reset();
        Start();
        Run(0.1f);
        Assert.Equal(1, Stat(SimpleSteamManager.StatsName.shop_soil_max));
        Assert.Equal(0, Stat(SimpleSteamManager.StatsName.shop_wall_max));
        NoErrors();
    }
}
