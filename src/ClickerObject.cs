/*
 * An object that pays points each time a success method is called on it. It removes itself through
 * ObjectContainer after maxTime seconds or after maxCount successes, whichever comes first.
 * Initialize sets its payout and limits and gives it a new 32-character hex guid.
 */
using System.Numerics;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class ClickerObject : MonoBehaviour
{
    BigInteger power;
    float maxTime = 5;
    int maxCount = 5;
    string guid = "";
    float time = 0;
    int count = 0;

    public string GetGuid()
    {
        return guid;
    }

    public void Initialize(BigInteger _setpower, float _maxTime, int _maxCount)
    {
        power = _setpower;
        maxTime = _maxTime;
        maxCount = _maxCount;
        guid = System.Guid.NewGuid().ToString("N");

    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        if (time >= maxTime)
        {
            MMSingleton<ObjectContainer>.Instance.RemoveClickerObject(this);
            return;
        }
    }

    /// <summary>
    /// Pays the stored power.
    /// </summary>
    public void SuccessObject()
    {
        MMSingleton<AquariumGameManager>.Instance.UpdatePoint(power);
        count++;

        if (count >= maxCount)
        {
            MMSingleton<ObjectContainer>.Instance.RemoveClickerObject(this);
        }
    }

    /// <summary>
    /// Pays the given power instead of the stored one. With isFish, it counts one fish feeding
    /// toward the Steam stat. At tutorial flag 4, it also advances the tutorial to step 5 once the
    /// player can afford the shop item with ContentId 1 in Category 2.
    /// </summary>
    public void SuccessObject(BigInteger power,bool isFish = false)
    {
        MMSingleton<AquariumGameManager>.Instance.UpdatePoint(power);
        count++;

        if (count >= maxCount)
        {
            MMSingleton<ObjectContainer>.Instance.RemoveClickerObject(this);
        }
        if (isFish) {
            MMPersistentSingleton<SaveDataManager>.Instance.GetAchievementDatas().AddSteamAchievement(SimpleSteamManager.StatsName.fish_feed, 1);
            if (MMPersistentSingleton<SaveDataManager>.Instance.GetTutorialFlag() == 4) {
                ShopData data = MMPersistentSingleton<ShopDatas>.Instance.shopDatas.Find(a => a.ContentId == 1 && a.Category == 2);
                BigInteger price = BigInteger.Parse(data.Price);
                // The price grows by price × floor(pow(CalcValue × 2, CalcPow) × 100) / 100. For
                // example, Price 100, CalcValue 1 and CalcPow 1 give pow 200, aPrice 200 and a
                // final price of 300.
                int pow = (int)(Mathf.Pow(data.CalcValue * (2f), data.CalcPow) * 100);

                BigInteger aPrice = price * pow;
                aPrice /= 100;
                price += aPrice;

                if (MMSingleton<AquariumGameManager>.Instance.PlayerPoints >= price) {
                    MMSingleton<TutorialManager>.Instance.CheckTutorial(5);
                }
            }
        }
    }
}
