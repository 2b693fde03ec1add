/*
 * Plays the aquarium scene on a stub runtime and checks feeding: clicks that drop food, fish that
 * eat it for points, auto power income, auto-click and the shortened point display. Most tests
 * start the scene through the SceneTest helpers, advance simulated time in fixed Steps, then read
 * state through the static accessors over the game's singletons. StartSaved writes a prepared
 * state to the save and boots the scene again, so its caller sees loaded values rather than live
 * ones. RunUntil and Dropped step the runtime themselves so they can check state between steps.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using BigInteger = System.Numerics.BigInteger;

public class FeedingTests : SceneTest
{
    /// <summary>
    /// A screen point the tests treat as inside the tank; Corner, near the screen's edge, is
    /// treated as outside it, because a click there drops nothing.
    /// </summary>
    static readonly Vector3 Centre = new Vector3(960, 540);
    static readonly Vector3 Corner = new Vector3(5, 5);

    /// <summary>
    /// Expression-bodied, so each access reads whichever instance is current, including after
    /// StartSaved boots the scene again.
    /// </summary>
    static AquariumGameManager Game => AquariumGameManager.Instance;
    static List<ClickerObject> Foods => ObjectContainer.Instance.clickerObjects;
    static Button AutoButton => ScreenMenu.Instance.EditAutoClickButton;

    [Fact]
    public void AClickInTheTankDropsFoodThatTheFishSwimsToAndEats()
    {
        StartToFood();
        // Seeds UnityEngine.Random so anything drawn from it below repeats on every run.
        UnityEngine.Random.InitState(8);
        Fish fish = FishContainer.Instance.GenerateObject(1, "", "");
        Run(0.1f);
        // Clicking where the fish appears on screen puts the food on the fish's line of sight, so
        // it can reach it within the time limits below.
        Vector3 screen = ScreenOf(fish.transform.position);
        Click(screen);
        ClickerObject food = Assert.Single(Foods);
        // On the click's ray, 0.3 past where it enters the tank's click box (front face z -0.3).
        Ray ray = Camera.main.ScreenPointToRay(screen);
        Assert.Equal(ray.GetPoint(0.9f / ray.direction.z + 0.3f), food.transform.position);

        BigInteger start = Game.PlayerPoints;
        // Waits up to 5 seconds for the first points; the first bite must be worth exactly 2.
        RunUntil(() => Game.PlayerPoints > start, 5f);
        Assert.Equal(start + 2, Game.PlayerPoints);
        Assert.True(Vector3.Distance(fish.transform.position, food.transform.position) < 0.1f);
        PointGetUi popup = Assert.Single(UnityEngine.Object.FindObjectsOfType<PointGetUi>());
        Assert.Equal("2", popup.pointText.text);
        // The popup's local x must match the fish's screen x to whole units.
        Assert.Equal(ScreenOf(fish.transform.position).x, popup.transform.localPosition.x, 0);

        // No further points arrive in the next 0.9 seconds, so the next gain is not immediate.
        Run(0.9f);
        Assert.Equal(start + 2, Game.PlayerPoints);
        // The food is destroyed once the total gain reaches 6, that is 4 more after the first 2.
        RunUntil(() => food == null, 3f);
        Assert.Equal(start + 6, Game.PlayerPoints);
        Assert.Empty(Foods);
        // The display shows the full value, then the shortened form in brackets; below 1,000 both
        // read "6".
        Assert.Equal("6(6)", Game.pointUI.text);
        // The popup is gone within 1.1 seconds.
        Run(1.1f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PointGetUi>());
        NoErrors();
    }

    [Fact]
    public void APriorityMotionThatPassesItsRateStartsItsPose()
    {
        StartToFood();
        // The debug hour 22 is set so that a Night pattern motion can apply.
        RealTimeLightingManager.Instance.DebugFlag = true;
        RealTimeLightingManager.Instance.DebugHour = 22;
        Fish fish = FishContainer.Instance.GenerateObject(1, "", "");
        // A single motion with Rate 100 and Priority set, so the pose is not left to chance.
        fish.data.motionDatas = new List<FishData.MotionData> { new FishData.MotionData { Motion = (int)Fish.MotionState.pose, Time = 5, Rate = 100, Pattern = (int)Fish.MotionPattern.Night, Priority = true } };
        Run(4.5f);
        // motionState is private, so it is read by reflection.
        Assert.Equal(Fish.MotionState.pose, typeof(Fish).GetField("motionState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fish));
        NoErrors();
    }

    [Fact]
    public void FishEarnTheirAutoPowerEverySecond()
    {
        StartSaved(() =>
        {
            FishContainer.Instance.GenerateObjectDebugButton(1, "", "");
            FishContainer.Instance.GenerateObjectDebugButton(2, "", "");
            SaveDataManager.Instance.SetPoint(974);
        });
        // The two fish give 1 and 3, so autoPower is 4.
        Assert.Equal(4, ClickerManager.Instance.autoPower);
        // 974 + 6 seconds of 1 + 3 while the logo ran.
        Assert.Equal("998(998)", Game.pointUI.text);
        // One more second adds 4: 998 + 4 = 1002, which first shows with a separator and the
        // "1.00k" short form.
        Run(1f);
        Assert.Equal(1002, Game.PlayerPoints);
        Assert.Equal("1,002(1.00k)", Game.pointUI.text);
        NoErrors();
    }

    [Fact]
    public void PointsShortenWithTheirSiPrefixUpToQThenAPowerOfTen()
    {
        // Digits past the second decimal are dropped, not rounded: -123,456 is 123.456k and shows
        // as 123.45k.
        Assert.Equal("12.34k", new BigInteger(12345).ToSiPrefixString());
        Assert.Equal("-123.45k", new BigInteger(-123456).ToSiPrefixString());
        // 10^33 - 1 is the largest value with a prefix; 123 * 10^31 = 1.23 * 10^33 already uses
        // the power-of-ten form.
        Assert.Equal("999.99Q", (BigInteger.Pow(10, 33) - 1).ToSiPrefixString());
        Assert.Equal("1.23 * 10^33", (BigInteger.Pow(10, 31) * 123).ToSiPrefixString());
    }

    [Fact]
    public void UnlockedAutoClickKeepsDroppingFoodAtTheLastClickUntilToggledOff()
    {
        StartSaved(() =>
        {
            // Before auto-click is unlocked the button can't be used, and tapping it leaves
            // AutoClicker off.
            Assert.False(AutoButton.interactable);
            Assert.True(ScreenMenu.Instance.AutoOffButton.activeSelf);
            Tap(AutoButton);
            Assert.False(ClickerManager.Instance.AutoClicker);
            SaveDataManager.Instance.SetAutoClick(1);
        });
        // After the reload, the unlocked state read from the save enables the button.
        Assert.True(AutoButton.interactable);
        Assert.False(ScreenMenu.Instance.AutoOffButton.activeSelf);

        // The first tap turns auto-click on; the click then sets where the food falls.
        Tap(AutoButton);
        Click(Centre);
        Vector3 at = Assert.Single(Foods).transform.localPosition;
        // Two more pieces in one second, for three in all, each at the clicked local position.
        Assert.Equal(2, Dropped(1f));
        Assert.Equal(3, Foods.Count);
        Assert.All(Foods, f => Assert.Equal(at, f.transform.localPosition));

        // A second tap turns it off: nothing drops, and the button's normal colour is white.
        Tap(AutoButton);
        Assert.Equal(0, Dropped(1f));
        Assert.Equal(Color.white, AutoButton.colors.normalColor);
        NoErrors();
    }

    [Fact]
    public void FoodFallsOnlyInTheTankInFoodModeAndGoesAfterFiveSeconds()
    {
        // In the first 2.1 seconds a click drops nothing; by 6.3 seconds the game is in Food mode.
        Start();
        Run(2.1f);
        Click(Centre);
        Assert.Empty(Foods);
        Run(4.2f);
        Assert.Equal(AquariumGameManager.Mode.Food, Game.GetMode());

        Click(Corner);
        Assert.Empty(Foods);
        Click(Centre);
        ClickerObject food = Assert.Single(Foods);
        // Food is still there at 4.8 seconds and gone at 5.0.
        Run(4.8f);
        Assert.Single(Foods);
        Run(0.2f);
        Assert.True(food == null);
        Assert.Empty(Foods);
        // No fish are in the tank, so the expired food earned nothing.
        Assert.Equal(0, Game.PlayerPoints);

        // In Edit mode a click in the tank drops nothing.
        ScreenMenu.Instance.EditModeButton.onClick.Invoke();
        Click(Centre);
        Assert.Empty(Foods);
        NoErrors();
    }

    [Fact]
    public void AutoClickStopsOnAClickOutsideTheTankAndOnAModeChange()
    {
        StartSaved(() => SaveDataManager.Instance.SetAutoClick(1));
        Tap(AutoButton);
        Click(Centre);
        // The click at Corner stops the auto-click that the Centre click started.
        Click(Corner);
        Assert.Equal(0, Dropped(1f));

        // A new click inside the tank starts dropping again at two per second, and the newest
        // piece sits at AutoClickPos, the point of that latest click.
        Vector3 other = ScreenOf(new Vector3(0.2f, 0.1f, 0f));
        Click(other);
        Assert.Equal(2, Dropped(1f));
        Assert.Equal(ClickerManager.Instance.AutoClickPos, Foods[Foods.Count - 1].transform.localPosition);

        // Edit mode hides the auto button; back in Food mode it shows again but stays off and
        // drops nothing.
        ScreenMenu.Instance.EditModeButton.onClick.Invoke();
        Assert.False(AutoButton.gameObject.activeSelf);
        ScreenMenu.Instance.FoodModeButton.onClick.Invoke();
        Assert.True(AutoButton.gameObject.activeSelf);
        Assert.False(ClickerManager.Instance.AutoClicker);
        Assert.Equal(0, Dropped(1f));
        NoErrors();
    }

    // Plays to Food mode on a fresh save, lets `prepare` change it, saves and starts again from that save.
    static void StartSaved(Action prepare)
    {
        StartToFood();
        prepare();
        // The game manager saves first, then SaveDataManager writes; the test relies on both, so
        // that the prepared changes reach the reloaded scene.
        Game.Save();
        SaveDataManager.Instance.Save();
        // Resets the runtime, so the second StartToFood boots the scene again and reads the save
        // written just above.
        StubRuntime.Reset();
        StartToFood();
    }

    /// <summary>
    /// Goes through Button.OnPointerClick, which does nothing while the button is not interactable,
    /// unlike onClick.Invoke; the locked-button check above depends on this.
    /// </summary>
    static void Tap(Button button) => button.OnPointerClick(new PointerEventData(EventSystem.current));

    static void RunUntil(Func<bool> done, float seconds)
    {
        // done is checked before each step, so a condition that already holds takes no steps; the
        // final Assert makes a timeout fail the test.
        for (float t = 0; t < seconds && !done(); t += Step)
        {
            StubRuntime.Step(Step);
        }
        Assert.True(done());
    }

    // The number of new pieces of food that appear in the tank within the given time.
    static int Dropped(float seconds)
    {
        // GUIDs already present are recorded first, so food that already exists is not counted.
        HashSet<string> seen = new HashSet<string>(Foods.ConvertAll(f => f.GetGuid()));
        int before = seen.Count;
        // The 1e-4 margin keeps float drift in t from adding one extra step when the sum lands a
        // hair under seconds.
        for (float t = 0; t < seconds - 1e-4f; t += Step)
        {
            StubRuntime.Step(Step);
            // Collecting after every step also counts food that appears and disappears within the
            // window.
            Foods.ForEach(f => seen.Add(f.GetGuid()));
        }
        return seen.Count - before;
    }
}
