using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The remote activity, whose config and bundle the server stand-in serves: the config at the top
/// of its data is inside its time window, the one under expired/ outside it. The activity keeps its
/// state in statics, cleared before and after each test.
/// </summary>
public class ActivityTests : IDisposable
{
    private const string ActivitySku = "spring_pack";
    private const int ActivityTheme = 2001001;
    /// <summary>
    /// Started once for the whole class; its answer is the base that SOLITAIRE_CONFIG_URL is built
    /// from.
    /// </summary>
    private static readonly string sServer = GameServer.StoreServer.Start(0);

    /// <summary>
    /// Console output is captured so host log lines, such as the unpaid purchase, can be asserted;
    /// Dispose restores the console.
    /// </summary>
    private readonly StringWriter mHost = new StringWriter();
    private readonly TextWriter mConsole = Console.Out;
    /// <summary>
    /// WinToTheChest overwrites this static array, so a copy is taken here and written back in
    /// Dispose for the other tests.
    /// </summary>
    private readonly int[] mWeights = (int[])RewardCardController.probabilityRewardOfType.Clone();
    /// <summary>
    /// Set only once WinToTheChest has run; Dispose then deletes the temp file and clears the
    /// cached settings.
    /// </summary>
    private string mSettings;

    public ActivityTests()
    {
        Console.SetOut(mHost);
        ClearActivity();
    }

    public void Dispose()
    {
        Console.SetOut(mConsole);
        ClearActivity();
        Environment.SetEnvironmentVariable("SOLITAIRE_CONFIG_URL", null);
        AndroidHost.MainActivity.billingAnswersPaid = false;
        mWeights.CopyTo(RewardCardController.probabilityRewardOfType, 0);
        if (mSettings != null)
        {
            File.Delete(mSettings);
            Environment.SetEnvironmentVariable("SOLITAIRE_HOST_SETTINGS", null);
            TestWorld.ClearSingleton(typeof(AndroidHost.HostSettings), "sLoaded");
            TestWorld.ClearSingleton(typeof(DialogGoldFingerController), "hasGetAllowGoldFingerValue");
        }
        // Exceptions recorded by the engine loop during the test fail it even when every assertion
        // passed.
        Assert.Empty(EngineLoop.Exceptions);
    }

    private static void ClearActivity()
    {
        // These statics outlive a test, so a ready flag or config from an earlier test would
        // otherwise carry over.
        foreach (string field in new[] { "_isReady", "configJson", "onReadyEvent" })
        {
            TestWorld.ClearSingleton(typeof(Activity), field);
        }
        // Cleared so the cached data path is read again for the next test's folder.
        TestWorld.ClearSingleton(typeof(RemoteConfigHelper), "persistentDataPath");
    }

    private static string BundleOnServer
    {
        get { return Path.Combine(GameServer.StoreServer.dataPath, "bundles", "activity.zip"); }
    }

    private static string LocalBundle
    {
        get { return Path.Combine(Application.persistentDataPath, RemoteConfigHelper.DIR_NAME, Activity.CONFIG_NAME, "activity.zip"); }
    }

    // Starts from the Splash scene as TestWorld.Launch does, with the remote configs under the
    // server's folder, and runs until the first deal has ended and the activity is ready.
    private static Game Start(string folder)
    {
        Environment.SetEnvironmentVariable("SOLITAIRE_CONFIG_URL", sServer + "/" + folder);
        Scenes.RegisterAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
        TestWorld.RunFrames(240);
        // The ready flag comes after the downloads, so a fixed frame count alone is not enough.
        TestWorld.RunUntil(() => Activity.isReady);
        TestWorld.RunFrames(2);
        return Game.GetInstance();
    }

    private static DialogController[] Summaries()
    {
        return DialogManager.Instance.dialogs.Where(d => d.name == "ActivitySummary(Clone)").ToArray();
    }

    private static Transform Find(Component root, string path)
    {
        return root.transform.Find(path);
    }

    private static void Click(Component root, string path, int frames = 30)
    {
        PointerInput.Click(Find(root, path).gameObject);
        TestWorld.RunFrames(frames);
    }

    private static DialogGameController Menu()
    {
        PointerInput.Click(GameObject.Find("ButtonGame"));
        TestWorld.RunFrames(30);
        return Assert.IsType<DialogGameController>(DialogManager.Instance.dialogs.Last());
    }

    private static int Coins()
    {
        return Prefs.Instance.GetInt(Prefs.COIN);
    }

    private static void AssertTimeLeft(Component view)
    {
        TimeSpan left = new DateTime(2099, 12, 31) - DateTime.Now;
        Assert.Equal(string.Format("Remaining: {0} days {1} hours", left.Days, left.Hours), Find(view, "TextCountDown").GetComponent<Text>().text);
    }

    // The host lets the gold finger in, whose one-key win plays the game out; the reward panel
    // of the result dialog is then shown.
    private DialogGameResultController WinToTheChest(Game game)
    {
        mSettings = Path.GetTempFileName();
        // The Replace matches only this exact spacing; any other form leaves the copy unchanged
        // and the gold finger stays off.
        File.WriteAllText(mSettings, File.ReadAllText(AndroidHost.HostSettings.path).Replace("\"forceEnableGoldenFinger\": false", "\"forceEnableGoldenFinger\": true"));
        Environment.SetEnvironmentVariable("SOLITAIRE_HOST_SETTINGS", mSettings);
        // Both caches are cleared so the new settings file is read.
        TestWorld.ClearSingleton(typeof(AndroidHost.HostSettings), "sLoaded");
        TestWorld.ClearSingleton(typeof(DialogGoldFingerController), "hasGetAllowGoldFingerValue");
        // Every chest card is the 500 coins card.
        new[] { 1, 0, 0, 0, 0, 0 }.CopyTo(RewardCardController.probabilityRewardOfType, 0);
        game.OneKeyWin();
        // The result dialog shows only after the one-key win has played out, which takes a varying
        // number of frames.
        TestWorld.RunUntil(() => DialogManager.Instance.dialogs.Last() is DialogGameResultController);
        TestWorld.RunFrames(30);
        DialogGameResultController result = (DialogGameResultController)DialogManager.Instance.dialogs.Last();
        Click(result, "PanelResult/ButtonGetReward");
        return result;
    }

    // Opens the chest, picks the first card and answers the coins it gave.
    private static int OpenChest(DialogGameResultController result)
    {
        // The frame counts let the chest and the card animations finish before the coins are read.
        Click(result, "PanelReward/ButtonChest", 150);
        int coins = Coins();
        Click(result, "PanelDrawReward/DrawRewardCard/Card1/CardBack", 200);
        // Only the coins that card gave are counted: 500 for the card the weights force, 1000 when
        // the activity doubles it.
        return Coins() - coins;
    }

    [Fact]
    public void TheBundleIsDownloadedAtLaunchAndTheSummaryShowsOnceASession()
    {
        TestWorld.Fresh();
        Start("");
        Assert.Equal(File.ReadAllBytes(BundleOnServer), File.ReadAllBytes(LocalBundle));
        DialogController summary = Assert.Single(Summaries());
        AssertTimeLeft(summary);

        Click(summary, "ButtonClose");
        Click(Menu(), "Frame/MainFrame/ButtonNew", 240);
        Assert.Empty(Summaries());
    }

    [Fact]
    public void ABundleWithAWrongMd5IsFetchedAgain()
    {
        TestWorld.Fresh();
        Directory.CreateDirectory(Path.GetDirectoryName(LocalBundle));
        // Content differing from the served bundle fails the MD5 check, so the launch must replace
        // it.
        File.WriteAllText(LocalBundle, "an older bundle");
        Start("");
        Assert.Equal(File.ReadAllBytes(BundleOnServer), File.ReadAllBytes(LocalBundle));
        Assert.Single(Summaries());
    }

    [Fact]
    public void AFileFailingWhileAnEarlierOneIsStillWrittenIsReportedAsFailed()
    {
        string dir = TestWorld.Fresh();
        Start("");
        string large = Path.Combine(dir, "large.bin");
        // 64 << 20 is 67,108,864 bytes, large enough that its copy is still being written when the
        // absent file fails.
        File.WriteAllBytes(large, new byte[64 << 20]);
        int[] failed = null;
        RemoteConfigHelper.Instance.DownloadFilesAsync(Activity.CONFIG_NAME, new[] { "large.bin", "absent.bin" },
            new[] { "file://" + large, "file://" + Path.Combine(dir, "absent.bin") }, files => failed = files);
        TestWorld.RunUntil(() => failed != null);
        // Only index 1, the absent file, is reported; the large file still completes.
        Assert.Equal(new[] { 1 }, failed);
    }

    [Fact]
    public void OutsideItsWindowTheActivityShowsNothing()
    {
        TestWorld.Fresh();
        Game game = Start("expired/");
        Assert.Empty(Summaries());
        DialogGameController menu = Menu();
        Assert.Null(Find(menu, "Frame/ActivityGameMenu(Clone)"));
        Assert.True(Find(menu, "Frame/MainFrame/ButtonSubscription").gameObject.activeSelf);
        menu.OnClickClose();

        DialogGameResultController result = WinToTheChest(game);
        Assert.Null(Find(result, "PanelReward/ActivityChest(Clone)"));
        // Outside the window the card gives its plain 500 coins.
        Assert.Equal(500, OpenChest(result));
    }

    [Fact]
    public void InsideItsWindowTheWinChestShowsTheActivityTagAndDoublesItsCoins()
    {
        TestWorld.Fresh();
        Game game = Start("");
        DialogGameResultController result = WinToTheChest(game);
        Assert.True(Find(result, "PanelReward/ActivityChest(Clone)").gameObject.activeInHierarchy);
        Assert.Equal(1000, OpenChest(result));
    }

    [Fact]
    public void TheOfferBuysItsSkuAndOnlyAPaidPurchaseGrantsItAndEndsIt()
    {
        TestWorld.Fresh();
        Game game = Start("");
        int coins = Coins();
        DialogController summary = Assert.Single(Summaries());
        Click(summary, "ButtonBuy");
        // An unpaid answer is logged by the host but grants no coins and records no mutex.
        Assert.Contains("host: purchase " + ActivitySku + " unpaid", mHost.ToString());
        Assert.Equal(coins, Coins());
        Assert.Equal(string.Empty, Prefs.Instance.GetString("activity_mutexs"));
        Click(summary, "ButtonClose");

        DialogGameController menu = Menu();
        Transform offer = Find(menu, "Frame/ActivityGameMenu(Clone)");
        Assert.False(Find(menu, "Frame/Promotion").gameObject.activeSelf);
        Assert.False(Find(menu, "Frame/MainFrame/ButtonSubscription").gameObject.activeSelf);
        AssertTimeLeft(offer);

        // From here the host answers purchases as paid; Dispose resets it.
        AndroidHost.MainActivity.billingAnswersPaid = true;
        Click(offer, "ButtonBuy");
        // A paid purchase grants 1000 coins and one theme item and records the SKU as the mutex.
        Assert.Equal(coins + 1000, Coins());
        Assert.Equal(1, OwnedItems.GetInstance().GetOwnedCount(ActivityTheme));
        Assert.Equal(ActivitySku, Prefs.Instance.GetString("activity_mutexs"));
        menu.OnClickClose();
        TestWorld.RunFrames(30);
        // Bought, the offer leaves the game menu, and its theme takes the activity off the chest.
        Assert.Null(Find(Menu(), "Frame/ActivityGameMenu(Clone)"));
        Assert.Null(Find(WinToTheChest(game), "PanelReward/ActivityChest(Clone)"));
    }

    [Fact]
    public void PrechecksNegateWithNotAndRefuseUnknownFunctions()
    {
        TestWorld.Fresh();
        // With the SKU recorded, the mutex check fails; a "Not" prefix inverts a check's result,
        // and an unknown name gives false.
        Prefs.Instance.SetString("activity_mutexs", "spring_pack");
        var mutex = SimpleJSON.JSON.Parse("[\"spring_pack\"]");
        var owned = SimpleJSON.JSON.Parse("{\"items\":[{\"category\":\"theme\",\"id\":1000000}]}");

        Assert.False(Prechecker.RunCheck("ActivityMutexAvailable", mutex));
        Assert.True(Prechecker.RunCheck("NotActivityMutexAvailable", mutex));
        Assert.True(Prechecker.RunCheck("NotItemsNotBought", owned));
        Assert.False(Prechecker.RunCheck("NotAlwaysTrue", owned));
        Assert.False(Prechecker.RunCheck("Sometimes", owned));
    }
}
