/*
 * Checks the start sequence. The logo ignores keys for its first two seconds, and a later key
 * leads into Food mode about four seconds after. Points earned while away are added when the save
 * loads and are shown in a message that must be confirmed before Food mode begins.
 */
using System;
using System.Numerics;
using MoreMountains.Tools;
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void LogoWaitsTwoSecondsForAKeyThenFoodModeFollows()
    {
        Start();
        Run(1f);
        Press(KeyCode.Space);
        // The key at 1 s is ignored, so five more seconds still leave the logo.
        Run(5f);
        AquariumGameManager game = AquariumGameManager.Instance;
        Assert.Equal(AquariumGameManager.Mode.Logo, game.GetMode());
        Assert.True(game.StartLogo.activeSelf);

        Press(KeyCode.Space);
        Run(3.9f);
        Assert.Equal(AquariumGameManager.Mode.Logo, game.GetMode());
        // After the accepted key, Logo holds at 3.9 s and Food has begun by 4.2 s.
        Run(0.3f);
        Assert.Equal(AquariumGameManager.Mode.Food, game.GetMode());
        Assert.False(game.StartLogo.activeSelf);
        NoErrors();
    }

    [Fact]
    public void PointsEarnedWhileAwayAreAddedAndShown()
    {
        StartToFood();
        FishContainer.Instance.GenerateObjectDebugButton(1, "", "");
        AquariumGameManager.Instance.Save();
        SaveDataManager.Instance.Save();
        BigInteger before = AquariumGameManager.Instance.PlayerPoints;
        StubRuntime.Reset();
        // The same save, written an hour ago.
        SaveDataManager save = SaveDataManager.Instance;
        // The loaded save is rewritten with a date one hour back, and the reset afterwards makes
        // the next start read it from the file.
        save.GetData().dateStr = DateTime.Now.AddHours(-1).ToString();
        MMSaveLoadManager.Save(JsonUtility.ToJson(save.GetData()), save.FileName + save.SaveFileExtension, save.FolderName);
        StubRuntime.Reset();

        Start();
        Run(2.1f);
        // 3600 × 0.2 × 1 gives 720 points, and up to 10 more are allowed.
        BigInteger away = (int)(3600 * 0.2f) * 1;
        Assert.InRange(AquariumGameManager.Instance.PlayerPoints, before + away, before + away + 10);
        Press(KeyCode.Space);
        Run(4.2f);
        MessageWindow window = Array.Find(UnityEngine.Object.FindObjectsOfType<MessageWindow>(), w => w.gameObject.activeSelf);
        Assert.Contains(away.ToSiPrefixString(), window.messageText.text);
        // The game stays in Logo until the message's yes button is pressed.
        Assert.Equal(AquariumGameManager.Mode.Logo, AquariumGameManager.Instance.GetMode());
        window.yesButton.onClick.Invoke();
        Assert.Equal(AquariumGameManager.Mode.Food, AquariumGameManager.Instance.GetMode());
        NoErrors();
    }
}
