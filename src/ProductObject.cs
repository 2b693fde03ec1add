/*
 * Drives one shop entry in the UI. SetData fills its widgets from a ShopData asset, the player's
 * points and save data, choosing between locked, upgradable, maxed and owned looks. The button
 * handlers pass this entry to the ShopManager singleton. Category 2 entries are leveled fish whose
 * price and output are computed from float curves, while other categories are bought once.
 * Tutorial highlights are chosen last, from the state just set.
 */
using MoreMountains.Tools;
using System;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProductObject : MonoBehaviour
{
    public Image imageButton;
    public Image image;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI priceText;
    public TextMeshProUGUI levelText;
    public GameObject levelObj;
    /// <summary>
    /// Copied from ShopData.Id in SetData; for categories other than 2, ownership is looked up by
    /// this field.
    /// </summary>
    public int Id;
    public int category;
    public Button BuyButton;
    public GameObject LockImage;
    public GameObject FullFishImage;
    public GameObject TutorialImage1;
    public GameObject TutorialImage2;
    public GameObject LevelUpIcon;
    public GameObject ptPerObj;
    public TextMeshProUGUI ptPer;

    public void DisplayData()
    {
        ShopManager.Instance.DisplayProductData(this);
    }

    public void LevelUp()
    {
        ShopManager.Instance.LevelUpProductData(this);
    }

    public void SetObject()
    {
        var manager = ShopManager.Instance;
        // SetProduct runs first because BuyProduct takes no argument of its own.
        manager.SetProduct(this);
        manager.BuyProduct();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Recomputes the layout of the level text's parent every frame so it follows changing
        // text; if the parent has no HorizontalLayoutGroup, layout is null and this throws.
        HorizontalLayoutGroup layout = levelText.transform.parent.GetComponent<HorizontalLayoutGroup>();
        layout.SetLayoutHorizontal();
        layout.SetLayoutVertical();
    }

    public void SetData(ShopData data)
    {
        Id = data.Id;
        category = data.Category;

        nameText.text = data.Name;
        image.sprite = data.sprite;
        // Reset first because the same object can be refilled; later branches may hide the buy
        // button or show the full-tank image again.
        BuyButton.gameObject.SetActive(true);
        FullFishImage.SetActive(false);

        // Compared against each computed price to decide whether buying is allowed.
        BigInteger pt = AquariumGameManager.Instance.PlayerPoints;

        if (data.Category == 2)
        {
            var shopSaveData = MMPersistentSingleton<SaveDataManager>.Instance.GetShopData();
            FishLevelData fishLevelData = shopSaveData.FishLevelDataList.GetData(data.ContentId);

            // -1 marks a fish with no save entry, meaning not yet owned; saved levels are
            // zero-based and shown as level+1.
            int level = -1;
            if (fishLevelData != null)
            {
                level = fishLevelData.Level;
            }

            //未所持
            if (level == -1)
            {
                imageButton.GetComponent<Button>().interactable = false;
                LockImage.SetActive(true);
                levelObj.SetActive(false);
                ptPerObj.SetActive(false);
                LevelUpIcon.SetActive(false);
                BigInteger price = BigInteger.Parse(data.Price);
                priceText.text = price.ToSiPrefixString();
                Color color = Color.white;
                // An unaffordable price turns red and blocks buying; an affordable one is set back
                // to white so a reused entry does not stay red.
                if (pt < price)
                {
                    ColorUtility.TryParseHtmlString("#7d2021", out color);
                    BuyButton.interactable = false;
                    priceText.color = color;
                }
                else
                {
                    BuyButton.interactable = true;
                    priceText.color = color;
                }
            }
            //レベルがまだ9の時
            else if (level < 9)
            {
                //現在のレベルを取得してレベルアップ(最大まで)
                BigInteger price = BigInteger.Parse(data.Price);
                // Adds (CalcValue*(level+2))^CalcPow times the base price, truncated to
                // hundredths; e.g. price 100, CalcValue 0.5, CalcPow 1, level 0 gives
                // (int)(1*100)=100, 100*100/100=100 extra, so 200 is shown.
                int calcValue = (int)(MathF.Pow(data.CalcValue * (level + 2), data.CalcPow) * 100.0f);
                BigInteger addPrice = price * calcValue;
                addPrice /= 100;
                price += addPrice;
                priceText.text = price.ToSiPrefixString();
                imageButton.GetComponent<Button>().interactable = true;
                LockImage.SetActive(false);
                levelText.text = (level + 1).ToString();
                levelObj.SetActive(true);
                ptPerObj.SetActive(true);
                LevelUpIcon.SetActive(true);
                Color color = Color.white;
                if (pt < price)
                {
                    BuyButton.interactable = false;
                    ColorUtility.TryParseHtmlString("#7d2021", out color);
                    priceText.color = color;
                }
                else
                {
                    BuyButton.interactable = true;
                    priceText.color = color;
                }

                FishData fishData = MMPersistentSingleton<FishDatas>.Instance.Datas.Find(a => (a.Id == data.ContentId));
                // Output for the shown level adds basePower times ((level+1)*CalcValue)^CalcPow at
                // thousandths precision, except at shown level 1, where base alone is used; Find
                // returns null if no FishData has this ContentId.
                int calcValue2 = (int)(Mathf.Pow(((level + 1) * fishData.CalcValue), fishData.CalcPow) * 1000f);
                BigInteger basePower = BigInteger.Parse(fishData.AutoPower);
                BigInteger addPower = (basePower * calcValue2) / 1000;
                BigInteger perPower = (level + 1) == 1 ? basePower : (basePower + addPower);
                ptPer.text = perPower.ToSiPrefixString();
            }
            else
            {
                // Saved level 9 or more is the top: the buy button and level-up icon are hidden,
                // but the image stays tappable.
                BuyButton.gameObject.SetActive(false);
                imageButton.GetComponent<Button>().interactable = true;
                levelText.text = (level + 1).ToString();
                levelObj.SetActive(true);
                ptPerObj.SetActive(true);
                LevelUpIcon.SetActive(false);
                LockImage.SetActive(false);
                FishData fishData = MMPersistentSingleton<FishDatas>.Instance.Datas.Find(a => (a.Id == data.ContentId));
                // Same output formula as the upgradable case, but truncated to hundredths.
                int calcValue2 = (int)(Mathf.Pow(((level + 1) * fishData.CalcValue), fishData.CalcPow) * 100f);
                BigInteger basePower = BigInteger.Parse(fishData.AutoPower);
                BigInteger addPower = (basePower * calcValue2) / 100;
                BigInteger perPower = (level + 1) == 1 ? basePower : (basePower + addPower);
                ptPer.text = perPower.ToSiPrefixString();
            }

            //水槽がいっぱいなら操作不可に
            if (!FishContainer.Instance.PossibleAddFish())
            {
                imageButton.GetComponent<Button>().interactable = false;
                FullFishImage.SetActive(true);
            }
        }
        else
        {
            levelObj.SetActive(false);
            ptPerObj.SetActive(false);
            //所持しているなら購入ボタン非表示に
            var shopSaveData = MMPersistentSingleton<SaveDataManager>.Instance.GetShopData();
            // Any saved record for this Id counts as owned; owned items hide the buy button and
            // unlock the image.
            if (shopSaveData.ShopProductGetDataList.GetData(Id) != null)
            {
                BuyButton.gameObject.SetActive(false);
                imageButton.GetComponent<Button>().interactable = true;
                LockImage.SetActive(false);
            }
            else
            {
                BuyButton.gameObject.SetActive(true);
                imageButton.GetComponent<Button>().interactable = false;
                LockImage.SetActive(true);

                Color color = Color.white;
                if (pt < BigInteger.Parse(data.Price))
                {
                    ColorUtility.TryParseHtmlString("#7d2021", out color);
                    BuyButton.interactable = false;
                    priceText.color = color;
                }
                else
                {
                    BuyButton.interactable = true;
                    priceText.color = color;
                }
            }

            priceText.text = BigInteger.Parse(data.Price).ToSiPrefixString();
        }

        // While the flag is below 100, both highlights are cleared and then at most one is shown
        // for the current step.
        int flag = MMPersistentSingleton<SaveDataManager>.Instance.GetTutorialFlag();
        if (flag < 100)
        {
            TutorialImage1.SetActive(false);
            TutorialImage2.SetActive(false);

            if (data.Category == 2 && data.ContentId == 1)
            {
                if (flag == 2)
                {
                    TutorialImage1.SetActive(true);
                }
                if (flag == 5)
                {
                    TutorialImage2.SetActive(true);
                }
            }
            if(data.Category == 1 && data.Type == 1 && data.ContentId == 1)
            {
                if(flag == 7)
                {
                    // Reads LockImage as set above, so this must stay after the ownership logic:
                    // an unowned item gets the second highlight, an owned one the first.
                    if(LockImage.activeSelf)
                    {
                        TutorialImage2.SetActive(true);
                        TutorialImage1.SetActive(false);
                    }
                    else
                    {
                        TutorialImage1.SetActive(true);
                        TutorialImage2.SetActive(false);
                    }
                }
            }
        }
    }
}
