/*
 * Runs the in-game shop. It builds a list of cloned product cards for one category at a time from
 * the persistent ShopDatas catalogue, charges points and records purchases. It then applies each
 * bought item's effect to the aquarium objects, fish, soil, wall, house or clicker settings, and
 * reports shop stats and achievements through the save data. Start first counts catalogue entries
 * per achievement stat, and CategoryAllGetCheck and AllCompleteCheck later compare owned purchases
 * against those counts. Open and ChangeCategory call GenerateProducts, which fills shopDatas and
 * productObjects; the display, buy, level-up and refresh methods then look products up by Id in
 * that filtered list, so they only see items of the listing currently shown.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using System;
using TMPro;
using System.Linq;
using Steamworks.Data;
using DG.Tweening;
using System.Numerics;

public class ShopManager : MMSingleton<ShopManager>
{
    /// <summary>
    /// Cards cloned from baseProductObj for the current listing; GenerateProducts destroys and
    /// replaces all of them on every rebuild.
    /// </summary>
    public List<ProductObject> productObjects = new List<ProductObject>();
    /// <summary>
    /// Catalogue entries of the current listing after category and type filtering; every Id lookup
    /// in this class except the achievement checks searches only this list, not the full catalogue.
    /// </summary>
    private List<ShopData> shopDatas = new List<ShopData>();

    public GameObject displayObject;
    public TextMeshProUGUI displayNameText;
    public TextMeshProUGUI displayDiscriptionText;
    public UnityEngine.UI.Image displayImage;
    public UnityEngine.UI.Button BuyButton;

    /// <summary>
    /// Template card that Start deactivates; each product card is an active clone placed under the
    /// same parent.
    /// </summary>
    public ProductObject baseProductObj;
    /// <summary>
    /// Card the player last selected or acted on; BuyProduct does nothing while it is null, and
    /// GenerateProducts clears it.
    /// </summary>
    private ProductObject currentProductObject;
    public TextMeshProUGUI fishNumText;

    public GameObject menuObject;

    /// <summary>
    /// Number of catalogue entries per achievement stat, built once in Start; a category's stat
    /// unlocks when the player owns that many purchase records of it.
    /// </summary>
    private Dictionary<SimpleSteamManager.StatsName, int> statsItemCounts = new Dictionary<SimpleSteamManager.StatsName, int>();

    /// <summary>
    /// Listing to show; values 1 to 6 match ShopData.Category, and 7 is a second listing over
    /// category 1 (see GenerateProducts).
    /// </summary>
    public int currentCategory = 2;
    /// <summary>
    /// Category markers indexed by category minus one, so category 3 lights cursols[2] and a
    /// category past the end of the list lights none.
    /// </summary>
    public List<GameObject> cursols = new List<GameObject>();

    public void SetProduct(ProductObject productObject)
    {
        currentProductObject = productObject;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Every catalogue entry adds one to its own stat and one to shop_all_max. Example: two
        // soil entries and three fish entries give shop_soil_max 2, shop_fish_max 3 and
        // shop_all_max 5.
        foreach (ShopData sd in MMPersistentSingleton<ShopDatas>.Instance.shopDatas)
        {
            SimpleSteamManager.StatsName statsName = SimpleSteamManager.StatsName.shop_all_max;
            switch (sd.Category)
            {
                case 1:
                    if (sd.Type == 1) 
                    {
                        statsName = SimpleSteamManager.StatsName.shop_natural_max;
                    }
                    if (sd.Type == 2)
                    {
                        statsName = SimpleSteamManager.StatsName.shop_object_max;
                    }
                    break;
                case 2:
                    statsName = SimpleSteamManager.StatsName.shop_fish_max;
                    break;
                case 3:
                    statsName = SimpleSteamManager.StatsName.shop_soil_max;
                    break;
                case 4:
                    statsName = SimpleSteamManager.StatsName.shop_wall_max;
                    break;
                // Category 5 entries of type 4 count toward shop_tank_max; other category 5 types
                // count only toward shop_all_max and skip the shared increments below through
                // continue.
                case 5:
                    if (sd.Type == 4) 
                    {
                        statsName = SimpleSteamManager.StatsName.shop_tank_max;
                    }
                    else
                    {
                        if (statsItemCounts.ContainsKey(SimpleSteamManager.StatsName.shop_all_max) == false)
                        {
                            statsItemCounts.Add(SimpleSteamManager.StatsName.shop_all_max, 1);
                        }
                        else
                        {
                            statsItemCounts[SimpleSteamManager.StatsName.shop_all_max]++;
                        }
                        continue;
                    }
                    break;
                case 6:
                    statsName = SimpleSteamManager.StatsName.shop_room_max;
                    break;
            }
            if (statsItemCounts.ContainsKey(statsName) == false)
            {
                statsItemCounts.Add(statsName, 1);
            }
            else
            {
                statsItemCounts[statsName]++;
            }
            if (statsItemCounts.ContainsKey(SimpleSteamManager.StatsName.shop_all_max) == false)
            {
                statsItemCounts.Add(SimpleSteamManager.StatsName.shop_all_max, 1);
            }
            else
            {
                statsItemCounts[SimpleSteamManager.StatsName.shop_all_max]++;
            }
        }
        // AllCompleteCheck reads the finished counts, so it must run after the loop.
        baseProductObj.gameObject.SetActive(false);
        AllCompleteCheck();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Shows the menu, rebuilds the listing of the last used category and re-sends the fish_up stat
    /// with the saved total of all fish levels.
    /// </summary>
    public void Open()
    {
        menuObject.SetActive(true);
        ChangeCategory(currentCategory);
        MMPersistentSingleton<SaveDataManager>.Instance.GetAchievementDatas().SetSteamAchievement(SimpleSteamManager.StatsName.fish_up, MMPersistentSingleton<SaveDataManager>.Instance.GetShopData().GetAllLevel());
    }

    private void OnEnable()
    {
    }

    /// <summary>
    /// Stores the category, rebuilds its listing and moves the marker; while the tutorial flag is
    /// below 100 it shows at most one shop tutorial hint.
    /// </summary>
    public void ChangeCategory(int i)
    {
        currentCategory = i;
        GenerateProducts(currentCategory);
        for (int index = 0; index < cursols.Count; index++) 
        { 
            cursols[index].SetActive((index == (i - 1)));
        }
        int tutorialFlag = MMPersistentSingleton<SaveDataManager>.Instance.GetTutorialFlag();
        if (tutorialFlag < 100)
        {
            MMSingleton<TutorialManager>.Instance.shopTutorialImage1.SetActive(false);
            MMSingleton<TutorialManager>.Instance.shopTutorialImage2.SetActive(false);
            // Both hints are hidden first; image1 appears on any listing but fish at flags 2 or 5,
            // and image2 appears on the fish listing (category 2) at flag 7.
            if (currentCategory != 2)
            {
                if (tutorialFlag == 2 || tutorialFlag == 5)
                {
                    MMSingleton<TutorialManager>.Instance.shopTutorialImage1.SetActive(true);
                }
            }
            else if (currentCategory != 1 && tutorialFlag == 7)
            {
                MMSingleton<TutorialManager>.Instance.shopTutorialImage2.SetActive(true);
            }
        }
    }

    public void GenerateProducts(int category)
    {
        currentProductObject = null;
        if (productObjects != null && productObjects.Count > 0)
        {
            foreach (ProductObject productObject in productObjects)
            {
                // The card's GameObject and the component are both destroyed before the list is
                // cleared, so no stale card stays in productObjects.
                GameObject.Destroy(productObject.gameObject);
                GameObject.Destroy(productObject);
            }
        }
        productObjects.Clear();
        // Category 1 shows its type 2 entries and category 7 shows category 1's type 1 entries;
        // objectType carries the type to the filter below after category 7 is rewritten to 1.
        int objectType = 2;
        if (category == 7)
        {
            objectType = 1;
            category = 1;
        }
        shopDatas = MMPersistentSingleton<ShopDatas>.Instance.shopDatas.FindAll(a => { return a.Category == category; });
        ShopSaveData shopSaveData = MMPersistentSingleton<SaveDataManager>.Instance.GetShopData();
        // For category 5, types 1 to 3 are leveled upgrades and only the entry whose ContentId is
        // one above the saved value is offered. Example: saved click power 2 shows only the type 1
        // entry with ContentId 3, and none if no entry has that ContentId. Types 4, 5, 6 and 7 are
        // kept whole; any other type is dropped.
        if (category == 5)
        {
            List<ShopData> tempShopDatas = new List<ShopData>();
            foreach (ShopData shopData in shopDatas)
            {
                if (shopData.Type == 1)
                {
                    if (shopData.ContentId == shopSaveData.GetClickPower + 1)
                    {
                        tempShopDatas.Add(shopData);
                    }
                }
                else if (shopData.Type == 2)
                {
                    if (shopData.ContentId == shopSaveData.GetAutoPower + 1)
                    {
                        tempShopDatas.Add(shopData);
                    }
                }
                else if (shopData.Type == 3)
                {
                    if (shopData.ContentId == shopSaveData.GetAutoSpeed + 1)
                    {
                        tempShopDatas.Add(shopData);
                    }
                }
                else if (shopData.Type == 4)
                {
                    tempShopDatas.Add(shopData);
                }
                else if (shopData.Type == 5)
                {
                    if (shopData.ContentId == MMPersistentSingleton<SaveDataManager>.Instance.GetData().aquariumSaveData.PossibleChangeLight + 1)
                    {
                        tempShopDatas.Add(shopData);
                    }
                    else
                    {
                        tempShopDatas.Add(shopData);
                    }
                }
                else if (shopData.Type == 6)
                {
                    tempShopDatas.Add(shopData);
                }
                else if (shopData.Type == 7)
                {
                    tempShopDatas.Add(shopData);
                }
            }
            shopDatas = tempShopDatas;
        }
        if (category == 1)
        {
            shopDatas = shopDatas.FindAll(a => { return a.Type == objectType; });
        }
        foreach (ShopData shopData in shopDatas)
        {
            // Clones share the template's parent and take their contents from SetData.
            ProductObject product = Instantiate(baseProductObj, baseProductObj.transform.parent);
            product.gameObject.SetActive(true);
            product.SetData(shopData);
            productObjects.Add(product);
        }
        // On the fish and category 5 listings the text shows the current fish count over the
        // maximum, e.g. "4/10"; elsewhere it is hidden.
        if (category == 2)
        {
            fishNumText.gameObject.SetActive(true);
            int fishCount = MMSingleton<FishContainer>.Instance.Fishes.Count;
            int fishMaxCount = MMSingleton<FishContainer>.Instance.GetMaxFishNum();
            fishNumText.text = fishCount.ToString() + "/" + fishMaxCount.ToString();
        }
        else if (category == 5)
        {
            fishNumText.gameObject.SetActive(true);
            int fishCount = MMSingleton<FishContainer>.Instance.Fishes.Count;
            int fishMaxCount = MMSingleton<FishContainer>.Instance.GetMaxFishNum();
            fishNumText.text = fishCount.ToString() + "/" + fishMaxCount.ToString();
        }
        else
        {
            fishNumText.gameObject.SetActive(false);
        }
        // Rebuilding clears the selection, so the detail panel is hidden too.
        displayObject.SetActive(false);
    }

    /// <summary>
    /// Selects the card and opens the detail panel.
    /// </summary>
    public void DisplayProductData(ProductObject productObject)
    {
        currentProductObject = productObject;
        ShopData shopData = shopDatas.Find(a => { return a.Id == currentProductObject.Id; });
        if (currentProductObject != null)
        {
            if (currentProductObject.category == 1)
            {
                AquariumObjData objectData = MMPersistentSingleton<AquariumObjectDatas>.Instance.GetData(shopData.Id);
            }
        }
        displayObject.SetActive(true);
    }

    /// <summary>
    /// Applies the effect of the selected card's catalogue entry; no points are deducted here. Most
    /// categories switch the screen menu to edit mode and save the choice, and afterwards the cards
    /// are refreshed.
    /// </summary>
    public void BuyProduct()
    {
        if (currentProductObject != null)
        {
            ShopData data = shopDatas.Find(a => { return a.Id == currentProductObject.Id; });
            if (currentProductObject.category == 1)
            {
                MMSingleton<ScreenMenu>.Instance.ModeChange(ScreenMenu.ScreenMenuMode.Edit);
                MMSingleton<ScreenMenu>.Instance.EditModeChange(ScreenMenu.ScreenEditMenuMode.Object);
                // The new object gets a fresh GUID in "N" form (32 hex digits, no hyphens) as its
                // id and is then passed to catchObj.CatchObject.
                AquariumObject aquariumObject = MMSingleton<ObjectContainer>.Instance.GenerateObject(data.ContentId, Guid.NewGuid().ToString("N"), data.Name);
                MMSingleton<AquariumGameManager>.Instance.catchObj.CatchObject(aquariumObject.gameObject);
            }
            else if (currentProductObject.category == 2)
            {
                // A fish purchase spawns the fish, recalculates click power from the fishes' total
                // auto power and reports the new fish count as the fish_num stat.
                MMSingleton<FishContainer>.Instance.GenerateObject(data.ContentId, Guid.NewGuid().ToString("N"), data.Name);
                MMSingleton<ClickerManager>.Instance.SetPower(MMSingleton<FishContainer>.Instance.GetTotalAutoPower());
                MMSingleton<SoundManager>.Instance.PlaySe(0);
                AchievementDataList achievementDataList = MMPersistentSingleton<SaveDataManager>.Instance.GetAchievementDatas();
                if (MMSingleton<TutorialManager>.Instance.CheckTutorial(3))
                {
                    MMSingleton<ScreenMenu>.Instance.ModeChange(ScreenMenu.ScreenMenuMode.Edit);
                }
                achievementDataList.SetSteamAchievement(SimpleSteamManager.StatsName.fish_num, MMSingleton<FishContainer>.Instance.Fishes.Count);
            }
            else if (currentProductObject.category == 3)
            {
                MMSingleton<ScreenMenu>.Instance.ModeChange(ScreenMenu.ScreenMenuMode.Edit);
                SoilData soilData = MMPersistentSingleton<SoilDatas>.Instance.GetData(data.ContentId);
                MMSingleton<ObjectContainer>.Instance.soilObject.GetComponent<MeshEdit>().UpdateMaterial(soilData.material);
                MMPersistentSingleton<SaveDataManager>.Instance.SetSoil(soilData.Id);
            }
            else if (currentProductObject.category == 4)
            {
                MMSingleton<ScreenMenu>.Instance.ModeChange(ScreenMenu.ScreenMenuMode.Edit);
                WallData wallData = MMPersistentSingleton<WallDatas>.Instance.GetData(data.ContentId);
                MMSingleton<ObjectContainer>.Instance.wallObject.GetComponent<MeshRenderer>().material = wallData.material;
                MMPersistentSingleton<SaveDataManager>.Instance.SetWall(wallData.Id);
                // Wall Id 2 also opens the wall colour panel.
                if (wallData.Id == 2)
                {
                    MMSingleton<ScreenMenu>.Instance.OpenWallColorUi();
                }
            }
            else if (currentProductObject.category == 5)
            {
                if (data.Type == 1)
                {
                }
                else if (data.Type == 2)
                {
                }
                else if (data.Type == 3)
                {

                }
                else if (data.Type == 4)
                {
                    // Tank capacity is the number of owned type 4 category 5 entries in the full
                    // catalogue. Example: owning two of three tank entries sets the maximum fish
                    // number to 2.
                    ShopSaveData shopSaveData = MMPersistentSingleton<SaveDataManager>.Instance.GetShopData();
                    int fishCount = 0;
                    foreach (ShopData sData in MMPersistentSingleton<ShopDatas>.Instance.shopDatas.FindAll(a => { return a.Type == 4 && a.Category == 5; }))
                    {
                        fishCount += shopSaveData.ShopProductGetDataList.GetData(sData.Id) == null ? 0 : 1;
                    }
                    MMPersistentSingleton<SaveDataManager>.Instance.SetMaxFishNum(fishCount);
                }
                else if (data.Type == 5)
                {
                    // The light value comes from the PossibleLightDatas entry whose Id equals the
                    // catalogue ContentId; the auto-click value below is found the same way.
                    MMPersistentSingleton<SaveDataManager>.Instance.SetPossibleLight(MMPersistentSingleton<ClickerDatas>.Instance.PossibleLightDatas.Find(a => { return a.Id == data.ContentId; }).Value);
                }
                else if (data.Type == 6)
                {
                    // Save file slots are counted the same way from owned type 6 entries.
                    ShopSaveData shopSaveData = MMPersistentSingleton<SaveDataManager>.Instance.GetShopData();
                    int saveCount = 0;
                    foreach (ShopData sData in MMPersistentSingleton<ShopDatas>.Instance.shopDatas.FindAll(a => { return a.Type == 6 && a.Category == 5; }))
                    {
                        saveCount += shopSaveData.ShopProductGetDataList.GetData(sData.Id) == null ? 0 : 1;
                    }
                    MMPersistentSingleton<SaveDataManager>.Instance.SetMaxSaveFile(saveCount);
                }
                else if (data.Type == 7)
                {
                    MMPersistentSingleton<SaveDataManager>.Instance.SetAutoClick(MMPersistentSingleton<ClickerDatas>.Instance.AutoClickerDatas.Find(a => { return a.Id == data.ContentId; }).Value);
                }

                // Category 5 rebuilds its listing from the current save data, then returns before
                // the shared steps below, so its menu stays open and no sound plays here.
                GenerateProducts(currentProductObject.category);
                return;
            }
            else if (currentProductObject.category == 6)
            {
                MMSingleton<ScreenMenu>.Instance.ModeChange(ScreenMenu.ScreenMenuMode.Edit);
                HouseData houseData = MMPersistentSingleton<HouseDatas>.Instance.GetData(data.ContentId);
                MMSingleton<ObjectContainer>.Instance.SetVisibleHouse(houseData.Id, houseData.sky, houseData.gradient, houseData.sky1, houseData.sky2, houseData.sky3, houseData.sky4);
                MMPersistentSingleton<SaveDataManager>.Instance.SetHouse(houseData.Id);
            }
            // Every category except fish closes the shop; for fish the card is refreshed with its
            // entry instead.
            if (currentProductObject.category != 5 && currentProductObject.category != 2)
            {
                menuObject.SetActive(false);
            }
            else
            {
                currentProductObject.SetData(data);
            }
            if (currentProductObject.category == 2)
            {
                fishNumText.gameObject.SetActive(true);
                int fishCount = MMSingleton<FishContainer>.Instance.Fishes.Count;
                int fishMaxCount = MMSingleton<FishContainer>.Instance.GetMaxFishNum();
                fishNumText.text = fishCount.ToString() + "/" + fishMaxCount.ToString();
            }
            else if (currentProductObject.category == 5)
            {
                fishNumText.gameObject.SetActive(true);
                int fishCount = MMSingleton<FishContainer>.Instance.Fishes.Count;
                int fishMaxCount = MMSingleton<FishContainer>.Instance.GetMaxFishNum();
                fishNumText.text = fishCount.ToString() + "/" + fishMaxCount.ToString();
            }
            else
            {
                fishNumText.gameObject.SetActive(false);
            }
            RefreshList();
            // Fish purchases already played sound 0, so sound 2 is only for the other categories.
            if (currentProductObject.category != 2)
            {
                MMSingleton<SoundManager>.Instance.PlaySe(2);
            }
        }
    }

    /// <summary>
    /// Pays for the card's entry and records it. Fish entries are levelled up with a level-scaled
    /// price; other entries cost their flat price, and category 5 entries are applied at once
    /// through BuyProduct.
    /// </summary>
    public void LevelUpProductData(ProductObject productObject)
    {
        currentProductObject = productObject;
        MMSingleton<SoundManager>.Instance.PlaySe(2);
        ShopData shopData = shopDatas.Find(a => { return a.Id == currentProductObject.Id; });
        if (currentProductObject != null && currentProductObject.category == 2)
        {
            FishData fishData = MMPersistentSingleton<FishDatas>.Instance.GetData(shopData.ContentId);
            ShopSaveData shopSaveData = MMPersistentSingleton<SaveDataManager>.Instance.GetShopData();
            FishLevelDataList fishLevelDataList = shopSaveData.FishLevelDataList;
            if (fishLevelDataList != null)
            {
                FishLevelData fishLevelData = fishLevelDataList.GetData(fishData.Id);
                // A fish with no level record yet is bought at level 0 for the base price;
                // otherwise the target level is the saved level plus one.
                int level = 0;
                if (fishLevelData != null)
                {
                    level = fishLevelData.Level + 1;
                }
                // The price is a decimal string parsed as a BigInteger, so costs can go beyond
                // long's range. The surcharge is a percentage: pow is (CalcValue × (level +
                // 1))^CalcPow × 100, truncated to an int. Example: price 1000, CalcValue 0.5,
                // CalcPow 2 and target level 2 give 1.5² = 2.25, pow 225, add 2250, price 3250.
                System.Numerics.BigInteger price = BigInteger.Parse(shopData.Price);
                if (level > 0)
                {
                    int pow = (int)(System.MathF.Pow(shopData.CalcValue * (level + 1), shopData.CalcPow) * 100);
                    BigInteger add = price * pow;
                    add /= 100;
                    price += add;
                }
                // UpdatePoint receives the negated price; when it returns false the method returns
                // at once, with no level, record, refresh or achievement change.
                if (MMSingleton<AquariumGameManager>.Instance.UpdatePoint(-price) == false)
                {
                    return;
                }
                MMSingleton<TutorialManager>.Instance.CheckTutorial(6);
                MMPersistentSingleton<SaveDataManager>.Instance.LevelUpFish(fishData.Id, level);
                productObject.SetData(shopData);
                MMSingleton<FishContainer>.Instance.RefreshData();
                MMSingleton<ClickerManager>.Instance.SetPower(MMSingleton<FishContainer>.Instance.GetTotalAutoPower());
                // The fish's catalogue Id is added to the purchase records on every level-up, and
                // fish_up is re-sent with the total of all levels.
                shopSaveData.ShopProductGetDataList.AddData(shopData.Id);
                MMPersistentSingleton<SaveDataManager>.Instance.GetAchievementDatas().SetSteamAchievement(SimpleSteamManager.StatsName.fish_up, MMPersistentSingleton<SaveDataManager>.Instance.GetShopData().GetAllLevel());
            }
        }
        else
        {
            // Non-fish entries cost the flat parsed price; after payment the purchase is recorded
            // and the card refreshed.
            ShopSaveData shopSaveData = MMPersistentSingleton<SaveDataManager>.Instance.GetShopData();
            System.Numerics.BigInteger price = BigInteger.Parse(shopData.Price);
            if (MMSingleton<AquariumGameManager>.Instance.UpdatePoint(-price) == false)
            {
                return;
            }
            shopSaveData.ShopProductGetDataList.AddData(shopData.Id);
            productObject.SetData(shopData);
            if (currentProductObject.category == 5)
            {
                BuyProduct();
            }
        }
        // This is also reached when the fish level list is null, in which case nothing was
        // charged; the achievement check uses the entry just handled.
        RefreshList();
        CategoryAllGetCheck(shopData);
    }

    /// <summary>
    /// Calls SetData again on each card with its entry from shopDatas so the cards reflect the
    /// current save data; a card whose Id is missing there gets null.
    /// </summary>
    public void RefreshList()
    {
        foreach (ProductObject obj in productObjects)
        {
            ShopData shopData = this.shopDatas.Find(a => { return a.Id == obj.Id; });
            obj.SetData(shopData);
        }
    }

    public void Close()
    {
        menuObject.SetActive(false);
    }

    /// <summary>
    /// Maps the entry to a stat the same way Start does, counts purchase records whose catalogue
    /// entry has the same category and type, and unlocks the stat when that count equals
    /// statsItemCounts. Example: with three tank entries in the catalogue, owning three tank
    /// records unlocks shop_tank_max.
    /// </summary>
    public void CategoryAllGetCheck(ShopData shopData)
    {
        int category = 0;
        int type = 0;
        category = shopData.Category;
        type = shopData.Type;
        SimpleSteamManager.StatsName statsName = SimpleSteamManager.StatsName.shop_all_max;
        switch (category)
        {
            case 1:
                if (type == 1)
                {
                    statsName = SimpleSteamManager.StatsName.shop_natural_max;
                }
                if (type == 2)
                {
                    statsName = SimpleSteamManager.StatsName.shop_object_max;
                }
                break;
            case 2:
                statsName = SimpleSteamManager.StatsName.shop_fish_max;
                break;
            case 3:
                statsName = SimpleSteamManager.StatsName.shop_soil_max;
                break;
            case 4:
                statsName = SimpleSteamManager.StatsName.shop_wall_max;
                break;
            // Category 5 types other than 4 keep shop_all_max, which skips the per-category unlock
            // below and leaves only the overall check.
            case 5:
                if (type == 4)
                {
                    statsName = SimpleSteamManager.StatsName.shop_tank_max;
                }
                break;
            case 6:
                statsName = SimpleSteamManager.StatsName.shop_room_max;
                break;
        }

        ShopSaveData shopsavedata = MMPersistentSingleton<SaveDataManager>.Instance.GetShopData();
        List<ShopData> shopdatas = MMPersistentSingleton<ShopDatas>.Instance.shopDatas;
        if (shopsavedata.ShopProductGetDataList != null)
        {
            // Each record's productId is looked up in the full catalogue; the statsItemCounts
            // indexer throws unless Start counted that stat.
            int num = shopsavedata.ShopProductGetDataList.shopProductGetDatas.Sum(product =>
            {
                ShopData result = shopdatas.Find(a => { return a.Id == product.productId; });
                if (result.Category == category && result.Type == type)
                {
                    return 1;
                }
                return 0;
            });
            if (statsName != SimpleSteamManager.StatsName.shop_all_max && num == statsItemCounts[statsName])
            {
                MMPersistentSingleton<SaveDataManager>.Instance.GetAchievementDatas().SetSteamAchievement(statsName, 1);
            }
            // The overall stat unlocks when the number of purchase records equals the catalogue
            // size counted in Start.
            if (shopsavedata.ShopProductGetDataList.shopProductGetDatas.Count == statsItemCounts[SimpleSteamManager.StatsName.shop_all_max])
            {
                MMPersistentSingleton<SaveDataManager>.Instance.GetAchievementDatas().SetSteamAchievement(SimpleSteamManager.StatsName.shop_all_max, 1);
            }
        }
    }

    /// <summary>
    /// Repeats the per-category unlock test for every shop stat, so completions already present in
    /// the loaded save are reported again.
    /// </summary>
    public void AllCompleteCheck()
    {
        int category = 0;
        int type = 0;
        ShopSaveData shopsavedata = MMPersistentSingleton<SaveDataManager>.Instance.GetShopData();
        List<ShopData> shopdatas = MMPersistentSingleton<ShopDatas>.Instance.shopDatas;
        // Casting 4 to 10 to StatsName covers shop_fish_max through shop_tank_max, the seven
        // per-category stats; shop_all_max (11) is checked once after the loop.
        for (int i = 4; i < 11; i++) 
        {
            category = 0;
            type = 0;
            SimpleSteamManager.StatsName statsName = (SimpleSteamManager.StatsName)i;
            switch ((SimpleSteamManager.StatsName)i)
            {
                case SimpleSteamManager.StatsName.shop_natural_max:
                    category = 1;
                    type = 1;
                    break;
                case SimpleSteamManager.StatsName.shop_object_max:
                    category = 1;
                    type = 2;
                    break;
                case SimpleSteamManager.StatsName.shop_fish_max:
                    category = 2;
                    break;
                case SimpleSteamManager.StatsName.shop_soil_max:
                    category = 3;
                    break;
                case SimpleSteamManager.StatsName.shop_wall_max:
                    category = 4;
                    break;
                case SimpleSteamManager.StatsName.shop_tank_max:
                    category = 5;
                    type = 4;
                    break;
                case SimpleSteamManager.StatsName.shop_room_max:
                    category = 6;
                    break;
            }
            if (shopsavedata.ShopProductGetDataList != null)
            {
                int num = shopsavedata.ShopProductGetDataList.shopProductGetDatas.Sum(product =>
                {
                    ShopData result = shopdatas.Find(a => { return a.Id == product.productId; });
                    if (result.Category == category && result.Type == type)
                    {
                        return 1;
                    }
                    return 0;
                });
                if (statsName != SimpleSteamManager.StatsName.shop_all_max && num == statsItemCounts[statsName])
                {
                    MMPersistentSingleton<SaveDataManager>.Instance.GetAchievementDatas().SetSteamAchievement(statsName, 1);
                }
            }
        }
        if (shopsavedata.ShopProductGetDataList.shopProductGetDatas.Count == statsItemCounts[SimpleSteamManager.StatsName.shop_all_max])
        {
            MMPersistentSingleton<SaveDataManager>.Instance.GetAchievementDatas().SetSteamAchievement(SimpleSteamManager.StatsName.shop_all_max, 1);
        }
    }
}
