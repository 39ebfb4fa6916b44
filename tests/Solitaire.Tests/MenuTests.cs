using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Menus, settings, consent, back key, gold finger and rating, clicked from the launch.
/// </summary>
public class MenuTests : IDisposable
{
    /// <summary>
    /// The host's actions are printed to the console, so the asserts search the captured text for
    /// this line.
    /// </summary>
    private const string StoreUrl = "host: open url market://details?id=com.example.solitaire";
    private readonly StringWriter mHost = new StringWriter();
    private readonly TextWriter mConsole = Console.Out;
    private string mSettings;

    public MenuTests()
    {
        // Console output is captured for each test and restored in Dispose.
        Console.SetOut(mHost);
    }

    public void Dispose()
    {
        // The console is restored first, so a failing assert below still leaves it as it was.
        Console.SetOut(mConsole);
        if (mSettings != null)
        {
            File.Delete(mSettings);
            Environment.SetEnvironmentVariable("SOLITAIRE_HOST_SETTINGS", null);
            ReloadHostSettings();
        }
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The host set up another way: its settings file with values replaced, e.g. "underGdpr", "true".
    private void HostSettings(params string[] pairs)
    {
        // The variable is cleared before path is read, so each call starts from the default file
        // rather than an earlier copy.
        Environment.SetEnvironmentVariable("SOLITAIRE_HOST_SETTINGS", null);
        string text = File.ReadAllText(AndroidHost.HostSettings.path);
        for (int i = 0; i < pairs.Length; i += 2)
        {
            // Each value runs up to the next comma or line end and is inserted as written, so
            // string values need their own quotes. The pairs must come in key and value order, or
            // the index runs past the end. ${1} keeps a value that starts with a digit, such as
            // 101, from being read into the group number.
            text = Regex.Replace(text, "(\"" + pairs[i] + "\":\\s*)[^,\\n]+", "${1}" + pairs[i + 1]);
        }
        mSettings = Path.GetTempFileName();
        File.WriteAllText(mSettings, text);
        Environment.SetEnvironmentVariable("SOLITAIRE_HOST_SETTINGS", mSettings);
        ReloadHostSettings();
    }

    // The host's values and the game's copy of its gold-finger flag are read once per process.
    private static void ReloadHostSettings()
    {
        TestWorld.ClearSingleton(typeof(AndroidHost.HostSettings), "sLoaded");
        TestWorld.ClearSingleton(typeof(DialogGoldFingerController), "hasGetAllowGoldFingerValue");
    }

    private static List<DialogController> Dialogs()
    {
        return DialogManager.Instance.dialogs;
    }

    private static T Top<T>() where T : DialogController
    {
        return Assert.IsType<T>(Dialogs().Last());
    }

    private static void Click(string path)
    {
        PointerInput.Click(GameObject.Find(path));
        TestWorld.RunFrames(30);
    }

    private static GameObject Find(DialogController dialog, string name)
    {
        // Inactive objects are searched too, and the first with the name wins.
        return dialog.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    }

    private static void Click(DialogController dialog, string name)
    {
        // A hidden button fails here with its name instead of the click being lost.
        Assert.True(Find(dialog, name).activeInHierarchy, name);
        PointerInput.Click(Find(dialog, name));
        TestWorld.RunFrames(30);
    }

    private static string TextOf(DialogController dialog, string name)
    {
        return Find(dialog, name).GetComponent<Text>().text;
    }

    private static void Escape()
    {
        // Escape stands for the back key.
        Input.PressKey(KeyCode.Escape);
        TestWorld.RunFrames(30);
    }

    private static DialogGameController Menu()
    {
        Click("ButtonGame");
        return Top<DialogGameController>();
    }

    private static void Answer(string startOfMessage, string button)
    {
        DialogTwoButtonsController prompt = Top<DialogTwoButtonsController>();
        Assert.StartsWith(startOfMessage, TextOf(prompt, "Message"));
        Click(prompt, button);
    }

    private static string Ids(List<CardModel>[] columns)
    {
        // The card ids are joined column by column, so two strings are equal only for the same
        // deal.
        return string.Join(",", columns.SelectMany(col => col.Select(card => card.id)));
    }

    [Fact]
    public void GameMenuDealsNewWinningAndReplayedGames()
    {
        GameView view = TestWorld.Launch().gameView;
        Prefs.Instance.SetInt("game_count", 3);
        string first = Ids(view[ContainerType.TABLEAU]);
        Click(Menu(), "ButtonNew");
        string dealt = Ids(view[ContainerType.TABLEAU]);
        Assert.NotEqual(first, dealt);
        Assert.DoesNotContain(Dialogs(), d => d is DialogGameController);
        Click(Menu(), "ButtonReplay");
        Assert.Equal(dealt, Ids(view[ContainerType.TABLEAU]));

        Click(Menu(), "ButtonWinningDeal");
        // A winning deal must be one of the selector's listed deals; every index up to its
        // capacity is tried.
        Assert.Contains(Enumerable.Range(0, CardDistributionSelector.GetCapacity()), i =>
        {
            NumberedBasicGameData data = new NumberedBasicGameData(1, CardDistributionSelector.GetGameNumber(i));
            data.DealCards();
            return Ids(data[ContainerType.TABLEAU]) == Ids(view[ContainerType.TABLEAU]);
        });
    }

    [Fact]
    public void VegasAndClassicAskToResumeOrStartANewGame()
    {
        Game game = TestWorld.Launch();
        DialogGameController menu = Menu();
        Click(menu, "ButtonVegas");
        // The left answer keeps the current game under standard scoring and leaves the menu open.
        // The right one starts a vegas game and closes every dialog.
        Answer("BY TURNING ON VEGAS MODE", "ButtonLeftG");
        Assert.True(Prefs.Instance.GetBool("vegas"));
        Assert.Equal(ScoringMethod.STANDARD, game.scoringMethod);
        Assert.Same(menu, Dialogs().Last());
        Click(menu, "ButtonVegas");
        Answer("BY TURNING ON VEGAS MODE", "ButtonRightG");
        Assert.Equal(ScoringMethod.VEGAS, game.scoringMethod);
        Assert.Empty(Dialogs());

        menu = Menu();
        // While vegas is on, the menu hides both the vegas and the winning-deal buttons.
        Assert.False(menu.mButtonVegas.activeSelf || menu.mWinningDeal.activeSelf);
        Click(menu, "ButtonClassic");
        Answer("BY TURNING OFF VEGAS MODE", "ButtonRightG");
        Assert.Equal(ScoringMethod.STANDARD, game.scoringMethod);
    }

    [Fact]
    public void GameMenuOpensRecordsSettingsDailyChallengeAndPurchases()
    {
        Game game = TestWorld.Launch();
        DialogGameController menu = Menu();
        Click(menu, "ButtonRemoveAds");
        Assert.Contains("host: purchase 0 unpaid", mHost.ToString());
        Click(menu, "ButtonRecord");
        Assert.Equal("InformationView(Clone)", Dialogs().Last().name);
        Escape();
        Click(menu, "ButtonSettings");
        Assert.Same(game, Top<DialogSettingsController>().game);
        // Settings replaces the menu rather than stacking on it.
        Assert.DoesNotContain(menu, Dialogs());
        Escape();

        Click(Menu(), "ButtonDailyChallenge");
        Assert.Same(game, Top<DialogDailyChallengeController>().game);
    }

    [Fact]
    public void RecordsShowTheFiguresOfAWin()
    {
        HostSettings("forceEnableGoldenFinger", "true");
        TestWorld.Launch();
        DialogGameResultController result = WinByGoldFinger();
        Click(Menu(), "ButtonRecord");
        InformationViewController records = Top<InformationViewController>();
        Assert.Equal("Draw 1 games played: 1", TextOf(records, "TextOneCardPlayed"));
        Assert.Equal("Draw 1 games won: 1", TextOf(records, "TextOneCardWon"));
        Assert.Equal("Draw 1 best score: " + TextOf(result, "TextScore"), TextOf(records, "TextOneCardBestScore"));
        Assert.Equal("Draw 1 fewest moves: " + TextOf(result, "TextMove"), TextOf(records, "TextOneCardFewestMoves"));
        Assert.Equal("Draw 1 shortest time: " + TextOf(result, "TextTime"), TextOf(records, "TextOneCardShortestTime"));
        Assert.Equal("Draw 1 time played: " + TextOf(result, "TextTime"), TextOf(records, "TextOneCardTimePlayed"));
        // A count with no games shows 0, and a best with no games shows "-".
        Assert.Equal("Draw 3 games played: 0", TextOf(records, "TextThreeCardsPlayed"));
        Assert.Equal("Draw 3 fewest moves: -", TextOf(records, "TextThreeCardsFewestMoves"));
        Assert.Equal("Draw 3 shortest time: -", TextOf(records, "TextThreeCardsShortestTime"));
        Assert.Equal("Best win streak: 1", TextOf(records, "TextBestWinStreak"));
    }

    [Fact]
    public void ModeViewAndQuitPromptFollowTheDailyChallenge()
    {
        Game game = TestWorld.Launch();
        Click("ButtonMode");
        Assert.True(Find(Top<ModeViewController>(), "NormalView").activeSelf);
        Escape();
        Click(Menu(), "ButtonDailyChallenge");
        Click(Top<DialogDailyChallengeController>(), "ButtonStart");
        Assert.Equal(Game.Mode.DailyChallenge, game.mode);
        Click("ButtonMode");
        Assert.True(Find(Top<ModeViewController>(), "DailyChallengeView").activeSelf);
        Escape();

        DialogGameController menu = Menu();
        // A daily game offers no new game, only quitting the challenge.
        Assert.False(Find(menu, "ButtonNew").activeSelf);
        Click(menu, "ButtonQuitChallenge");
        Assert.DoesNotContain(menu, Dialogs());
        Answer("DAILY CHALLENGE HAS NOT COMPLETED", "ButtonLeftG");
        // Quitting goes back to the calendar, marked to start a new game. Leaving it with back
        // returns to normal mode.
        Assert.True(Top<DialogDailyChallengeController>().backToStartNewGame);
        Escape();
        Assert.Equal(Game.Mode.Normal, game.mode);
    }

    [Fact]
    public void ModeViewChoosesDrawThreeForANewGame()
    {
        Game game = TestWorld.Launch();
        string dealt = Ids(game.gameView[ContainerType.TABLEAU]);
        Click("ButtonMode");
        ModeViewController view = Top<ModeViewController>();
        // The vegas cumulative toggle is off while vegas is off.
        Assert.False(Find(view, "ToggleVegasCumulative").GetComponent<Toggle>().interactable);
        Click(view, "ToggleDrawMode");
        // The draw mode pref is written on the toggle itself, before the prompt is answered.
        Assert.Equal(3, Prefs.Instance.GetInt("draw_mode"));
        Answer("BY TURNING ON 3 CARDS MODE", "ButtonRightG");
        TestWorld.RunFrames(120);
        Assert.Empty(Dialogs());
        Assert.NotEqual(dealt, Ids(game.gameView[ContainerType.TABLEAU]));
        List<CardModel>[] deck = game.gameView[ContainerType.DECK];
        // A tap on the top stock card in draw 3 moves three cards to the waste.
        PointerInput.Tap(game.gameView.GetGameObjectWithCardId(deck[0][^1].id));
        TestWorld.RunFrames(30);
        Assert.Equal(3, deck[1].Count);

        Click("ButtonMode");
        Assert.True(Find(Top<ModeViewController>(), "ToggleDrawMode").GetComponent<Toggle>().isOn);
    }

    [Fact]
    public void SettingsWriteTheirPrefsAndAskTheHost()
    {
        Game game = TestWorld.Launch();
        Click(Menu(), "ButtonSettings");
        DialogSettingsController settings = Top<DialogSettingsController>();
        Click(settings, "ToggleAutoHint");
        Click(settings, "ToggleSoundEffect");
        Click(settings, "ToggleLeftHand");
        Assert.True(Prefs.Instance.GetBool("auto_hint"));
        Assert.False(Prefs.Instance.GetBool("sound_effect"));
        // The left-hand setting moves the magic stick to the left side.
        Assert.True(game.gameView.magicStickLeft.activeSelf);
        Click(settings, "ButtonCheckUpdate");
        Assert.Equal("THIS IS THE LATEST VERSION.\nv1.0.0(100)", TextOf(Top<DialogOneButtonController>(), "TextContent"));
        Escape();

        // The dialog hides the draw 3 toggle; its change still reaches the dialog.
        Toggle drawThree = Find(settings, "ToggleDrawMode").GetComponent<Toggle>();
        Assert.False(drawThree.gameObject.activeSelf);
        // The toggle is hidden and cannot be clicked, so isOn is set directly; its change event
        // still reaches the dialog.
        drawThree.isOn = true;
        TestWorld.RunFrames(30);
        Assert.Equal(3, Prefs.Instance.GetInt("draw_mode"));
        Answer("BY TURNING ON 3 CARDS MODE", "ButtonRightG");
        Assert.Equal(3, game.gameView.maxDrawCount);
        Assert.Empty(Dialogs());

        Click(Menu(), "ButtonSettings");
        Click(Top<DialogSettingsController>(), "ButtonAboutUs");
        DialogAboutUs about = Top<DialogAboutUs>();
        Assert.Equal("V1.0.0 (100)", TextOf(about, "TextVersion"));
        Assert.NotNull(Find(about, "AppIcon").GetComponent<RawImage>().texture);
        Click(about, "ButtonFacebook");
        Click(about, "ButtonGooglePlay");
        Assert.Contains("host: open url " + DialogAboutUs.URL_FACEBOOK, mHost.ToString());
        Assert.Contains(StoreUrl, mHost.ToString());
    }

    [Fact]
    public void ANewerVersionOffersTheUpdateUrl()
    {
        HostSettings("version_number", "101");
        TestWorld.Launch();
        // At launch the host tells of the newer version unasked.
        Click(Dialogs().OfType<DialogScrollTextController>().Single(), "ButtonLeft");

        Click(Menu(), "ButtonSettings");
        Click(Top<DialogSettingsController>(), "ButtonCheckUpdate");
        DialogScrollTextController update = Top<DialogScrollTextController>();
        // The update dialog ignores the back key.
        Assert.False(update.backCancelable);
        Assert.Equal("Bug fixes and improvements.", TextOf(update, "Text"));
        Click(update, "ButtonRight");
        Assert.Contains(StoreUrl, mHost.ToString());
        Assert.DoesNotContain(update, Dialogs());
    }

    [Fact]
    public void ConsentAgreedThenWithdrawnDeletesDataAndQuits()
    {
        HostSettings("underGdpr", "true");
        TestWorld.Launch();
        DialogGDPRAgreement agreement = Top<DialogGDPRAgreement>();
        // The back key leaves the consent dialog open; the click below asserts it is still shown.
        Escape();
        Click(agreement, "ButtonPositive");
        Assert.Contains("host: message 4404 0 0", mHost.ToString());
        DialogGDPRAgree agreed = Top<DialogGDPRAgree>();
        Escape();
        Click(agreed, "ButtonPositive");
        Assert.DoesNotContain(agreed, Dialogs());

        Click(Menu(), "ButtonSettings");
        Click(Top<DialogSettingsController>(), "ButtonUseData");
        Click(Top<DialogCancelGDPR>(), "ButtonPositive");
        // No deletion progress dialog is left once the deletion is over.
        Assert.DoesNotContain(Dialogs(), d => d is DialogDeletingData);
        Click(Top<DialogDelete>(), "ButtonNegative");
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void DisagreeingDeletesAndAFailedDeletionOffersRetry()
    {
        // The host is told to fail the deletion of data.
        HostSettings("underGdpr", "true", "gdprDeleteSucceeds", "false");
        TestWorld.Launch();
        Click(Top<DialogGDPRAgreement>(), "ButtonNegative");
        DialogDisagree disagree = Top<DialogDisagree>();
        Click(disagree, "ButtonNegative");
        DialogNetError error = Top<DialogNetError>();
        Assert.True(error.isGuide);
        Assert.DoesNotContain(Dialogs(), d => d is DialogDeletingData);
        Click(error, "ButtonPositive");
        // Retry opens a fresh error dialog, the disagree dialog stays under it, and the game does
        // not quit.
        Assert.NotSame(error, Top<DialogNetError>());
        Assert.Contains(disagree, Dialogs());
        Assert.False(EngineLoop.QuitRequested);
    }

    [Fact]
    public void BackKeyClosesTheTopDialogOrAsksBeforeQuitting()
    {
        TestWorld.Launch();
        DialogController reward = Assert.IsType<DialogDailyReward>(Dialogs().Single());
        Menu();
        Escape();
        // The first back closes the menu. The second leaves the daily reward open, as it ignores
        // back.
        Escape();
        Assert.Same(reward, Dialogs().Single());

        reward.OnClickClose();
        Escape();
        // The right answer stays in the game; the left one quits.
        Answer("DO YOU REALLY WANT TO QUIT?", "ButtonRightY");
        Assert.Empty(Dialogs());
        Escape();
        Answer("DO YOU REALLY WANT TO QUIT?", "ButtonLeftG");
        Assert.True(EngineLoop.QuitRequested);
    }

    private static void TapGoldFinger(int framesBetween)
    {
        // Four taps 30 frames apart open the gold finger; 50 frames apart is too slow.
        for (int i = 0; i < 4; i++)
        {
            PointerInput.Click(GameObject.Find("StatusBar/ButtonGoldFinger"));
            TestWorld.RunFrames(framesBetween);
        }
    }

    private static void GoldFinger(string command)
    {
        TapGoldFinger(30);
        DialogGoldFingerController dialog = Top<DialogGoldFingerController>();
        dialog.GetComponentInChildren<InputField>().text = command;
        Click(dialog, "ButtonOk");
    }

    [Fact]
    public void GoldFingerOpensOnFourQuickTapsOnlyWhileTheHostAllowsIt()
    {
        TestWorld.Launch();
        TapGoldFinger(30);
        Assert.DoesNotContain(Dialogs(), d => d is DialogGoldFingerController);
        HostSettings("forceEnableGoldenFinger", "true");
        TapGoldFinger(50);
        Assert.DoesNotContain(Dialogs(), d => d is DialogGoldFingerController);

        int coins = Prefs.Instance.GetInt(Prefs.COIN);
        GoldFinger("addcoin 500");
        Assert.Equal(coins + 500, Prefs.Instance.GetInt(Prefs.COIN));
        GoldFinger("clear");
        // The clear command deletes the coin pref outright.
        Assert.False(PlayerPrefs.HasKey(Prefs.COIN));
    }

    // Wins by the gold finger; the result dialog shows once the game's end has played.
    private static DialogGameResultController WinByGoldFinger()
    {
        GoldFinger("win");
        // Bounded at 6000 frames, so a result that never shows fails in Top instead of hanging.
        for (int i = 0; i < 6000 && !Dialogs().Any(d => d is DialogGameResultController); i++)
        {
            EngineLoop.RunFrame();
        }
        return Top<DialogGameResultController>();
    }

    // Wins by the gold finger and takes the result dialog's reward to its new-game button.
    private static void WinAndAskForANewGame(int installedHoursAgo)
    {
        string hostPrefs = new AndroidHost.SharedPreferences("host").filePath;
        Directory.CreateDirectory(Path.GetDirectoryName(hostPrefs));
        // The install time is in milliseconds, set this many hours back: 9 hours is 32,400,000 ms.
        File.WriteAllText(hostPrefs, "{\"install_time\":" + (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - installedHoursAgo * 3600000L) + "}");
        DialogGameResultController result = WinByGoldFinger();
        Click(result, "ButtonGetReward");
        Click(result, "ButtonChest");
        TestWorld.RunFrames(120);
        Click(result, "CardBack");
        TestWorld.RunFrames(150);
        Click(result, "ButtonNewGame1");
    }

    [Fact]
    public void RatingAfterAWinSendsFeedbackThenLaterOpensTheStore()
    {
        HostSettings("forceEnableGoldenFinger", "true");
        TestWorld.Launch();
        WinAndAskForANewGame(9);
        Answer("YOU HAVE PLAYED SOLITAIRE CLASSIC FOR 1 DAYS.", "ButtonLeftG");
        DialogFeedBackController feedback = Top<DialogFeedBackController>();
        feedback.GetComponentInChildren<InputField>().text = "More themes please";
        Click(feedback, "ButtonOk");
        Assert.Contains("host: feedback More themes please", mHost.ToString());
        Assert.DoesNotContain(Dialogs(), d => d is DialogGameResultController);

        // The second prompt waits 48 hours after the first.
        WinAndAskForANewGame(56);
        // Hours are counted from install. The first prompt came at hour 9, so hour 56 is 47 hours
        // later and no prompt shows; hour 57 is 48.
        Assert.DoesNotContain(Dialogs(), d => d is DialogTwoButtonsController);
        WinAndAskForANewGame(57);
        Answer("YOU HAVE PLAYED", "ButtonRightY");
        Click(Top<DialogStoreGuideController>(), "ButtonSure");
        Assert.Contains(StoreUrl, mHost.ToString());
        // Both prompts were counted.
        Assert.Equal(2, Prefs.Instance.GetInt("rating_guide_show_count"));
    }
}
