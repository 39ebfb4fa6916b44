using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Themes, the store and coins, against the server stand-in on 127.0.0.1 (a server a test, so
/// that no download of an earlier test is taken for done).
/// </summary>
public class ThemeStoreTests : IDisposable
{
    public ThemeStoreTests()
    {
        // xUnit builds a new instance for each test, so this runs before every test and each test
        // gets a store server of its own.
        Environment.SetEnvironmentVariable("SOLITAIRE_STORE_DOMAIN", GameServer.StoreServer.Start(0));
    }

    public void Dispose()
    {
        // Clears the address so a later test cannot reach this test's server.
        Environment.SetEnvironmentVariable("SOLITAIRE_STORE_DOMAIN", null);
    }

    private static List<DialogController> Dialogs()
    {
        return UnityEngine.Object.FindObjectOfType<DialogManager>().dialogs;
    }

    private static void Click(string path)
    {
        PointerInput.Click(GameObject.Find(path));
        TestWorld.RunFrames(30);
    }

    private static T Cell<T>(Func<T, ThemeBean> bean, int id) where T : Component
    {
        // First throws if no cell carries the id, so a missing item fails the test here.
        return UnityEngine.Object.FindObjectsOfType<T>().First(cell => bean(cell).id == id);
    }

    private static void OpenPicker()
    {
        Click("ButtonTheme");
        // Three cells means the store's list has arrived; without the store the picker shows a
        // single cell.
        TestWorld.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ThemeItem>().Length == 3);
    }

    /// <summary>
    /// An asset of a theme's bundle, as the game loads it.
    /// </summary>
    private static T Asset<T>(int id, string name) where T : UnityEngine.Object
    {
        // The path helpers take the id as a string.
        return AssetBundleUtils.LoadFromLocalFile(ThemePathUtils.GetBundlePath(id + "")).LoadAsset<T>(ThemePathUtils.GetAssetParentPath(id + "") + name);
    }

    private static GameObject Card(int cardId)
    {
        return Game.GetInstance().gameView.GetGameObjectWithCardId(cardId);
    }

    private static void AssertCardsShow(int faceId, int backId)
    {
        // Checks all 52 cards, ids 0 to 51.
        for (int i = 0; i < 52; i++)
        {
            CardController card = Card(i).GetComponent<CardController>();
            // cardNumber is zero-based and the suit indexes "dchs", so cardNumber 0 with suit 1
            // gives "card_1c.png".
            Assert.Same(Asset<Sprite>(faceId, "CardFace/card_" + (card.data.cardNumber + 1) + "dchs"[(int)card.data.suit] + ".png"), card.frontSprite);
            Assert.Same(Asset<Sprite>(backId, "CardBack/cardback.png"), card.backSprite);
        }
    }

    private static void AssertThemeShown(int id)
    {
        Assert.Same(Asset<Sprite>(id, "Backdrop/desk.jpg"), GameObject.Find("Background").GetComponent<SpriteRenderer>().sprite);
        AssertCardsShow(id, id);
        Assert.Same(Asset<Sprite>(id, "StatusBar/Background/bg.png"), GameObject.Find("StatusBar").GetComponent<Image>().sprite);
        Assert.Same(Asset<Sprite>(id, "Navigation/Button/theme.png"), GameObject.Find("ButtonTheme").GetComponent<Image>().sprite);
        Assert.Same(Asset<Sprite>(id, "other/foundation.png"), GameObject.Find("Foundation/cardbase0").GetComponent<SpriteRenderer>().sprite);
        Assert.Same(Asset<Sprite>(id, "other/deck_banned.png"), GameObject.Find("Deck").GetComponent<DeckController>().spriteBanned);
        Assert.Same(Asset<Font>(id, "Font/default.ttf"), GameObject.Find("StatusBar/Score").GetComponent<Text>().font);
    }

    [Fact]
    public void ThemeBoughtInThePickerIsDownloadedFromTheStoreAndApplied()
    {
        TestWorld.Launch(1000);
        // Single also fails if the coins dialog was shown twice.
        Assert.Equal("You got 1000 coins!", Show.VisibleTexts(Dialogs().OfType<DialogGotCoinsController>().Single().gameObject)[0]);
        OpenPicker();

        PointerInput.Click(Cell<ThemeItem>(c => c.bean, 2001001).button.gameObject);
        // The progress dialog is checked without running a frame, so it must open within the click
        // itself.
        Assert.Contains(Dialogs(), d => d is DialogDownloadProgressController);
        TestWorld.RunUntil(() => !Dialogs().Any(d => d is DialogDownloadProgressController));

        // The theme costs 500: the 1000 from launch less 500.
        Assert.Equal(500, Prefs.Instance.GetInt(Prefs.COIN));
        Assert.Equal(1, OwnedItems.GetInstance().GetOwnedCount(2001001));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "0", "1001")));
        AssertThemeShown(2001001);

        // Choosing the owned built-in theme applies it again.
        PointerInput.Click(Cell<ThemeItem>(c => c.bean, 1000000).toggle.gameObject);
        TestWorld.RunFrames(30);
        AssertThemeShown(1000000);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ACancelledDownloadAppliesNothing()
    {
        TestWorld.Launch(1000);
        OpenPicker();

        PointerInput.Click(Cell<ThemeItem>(c => c.bean, 2001001).button.gameObject);
        // One frame lets the progress dialog appear before its cancel button is clicked.
        TestWorld.RunFrames(1);
        Click("DialogDownloadProgress(Clone)/ButtonCancel");
        // Sixty frames give a download that was not really stopped time to finish and apply.
        TestWorld.RunFrames(60);

        Assert.DoesNotContain(Dialogs(), d => d is DialogDownloadProgressController);
        Assert.Equal("1000000", GameTheme.instance.GetAppliedID(ThemeConfigType.MainTheme));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ADestroyedThemedObjectNoLongerHearsThemeChanges()
    {
        TestWorld.Launch();
        int observers = GameTheme.instance.GetObserversCount();
        UnityEngine.Object.Destroy(GameObject.Find("Background"));
        // Unity destroys objects at the end of the frame, so the observer count only drops after a
        // frame has run.
        TestWorld.RunFrames(1);
        Assert.Equal(observers - 1, GameTheme.instance.GetObserversCount());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void BuyingWithTooFewCoinsOpensTheCoinsDialog()
    {
        // 300 is below the theme's price of 500.
        TestWorld.Launch(300);
        OpenPicker();

        PointerInput.Click(Cell<ThemeItem>(c => c.bean, 2001001).button.gameObject);
        TestWorld.RunFrames(30);

        // The coins dialog must be on top, not just open somewhere in the stack.
        Assert.IsType<DialogCoinsController>(Dialogs().Last());
        Assert.Equal(300, Prefs.Instance.GetInt(Prefs.COIN));
        Assert.Equal(0, OwnedItems.GetInstance().GetOwnedCount(2001001));
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "0", "1001")));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StoreDialogsBuyDownloadAndApplyEachPart()
    {
        TestWorld.Launch(1000);
        OpenPicker();

        Click("ButtonBackdrop");
        PointerInput.Click(GameObject.Find("ItemsHot/StoreItemBackdrop(Clone)/Button"));
        TestWorld.RunUntil(() => GameTheme.instance.GetAppliedID(ThemeConfigType.Backdrop) == "2011001");
        // A bought part switches the game to the common theme.
        Assert.True(GameTheme.instance.IsUseCommonTheme());
        Click("DialogPickBackdrop(Clone)/ButtonClose");

        Click("ButtonCardFace");
        PointerInput.Click(GameObject.Find("ItemsHot/StoreItemCardFace(Clone)/Button"));
        TestWorld.RunUntil(() => GameTheme.instance.GetAppliedID(ThemeConfigType.CardFace) == "2021001");
        Click("DialogPickCardFace(Clone)/ButtonClose");

        Click("ButtonCardBack");
        PointerInput.Click(GameObject.Find("ItemsHot/StoreItemCardBack(Clone)/Button"));
        TestWorld.RunUntil(() => GameTheme.instance.GetAppliedID(ThemeConfigType.CardBack) == "2031001");
        // Face and back come from different items, so each must be applied on its own.
        AssertCardsShow(2021001, 2031001);
        Assert.Same(Asset<Sprite>(2011001, "Backdrop/desk.jpg"), GameObject.Find("Background").GetComponent<SpriteRenderer>().sprite);

        // The same item in the new and all lists shows as owned too.
        StoreItem[] cells = UnityEngine.Object.FindObjectsOfType<StoreItem>().Where(c => c.bean.id == 2031001).ToArray();
        // One cell each in the hot, new and all lists.
        Assert.Equal(3, cells.Length);
        Assert.All(cells, c => Assert.True(c.owned && c.toggle.isOn));
        // The three parts cost 900 in all: 1000 less 100.
        Assert.Equal(100, Prefs.Instance.GetInt(Prefs.COIN));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RefreshAsksTheStoreWhenTheListsCameWithoutIt()
    {
        // Keeps this test's server address so it can be restored for the refresh.
        string store = Environment.GetEnvironmentVariable("SOLITAIRE_STORE_DOMAIN");
        // Nothing answers on port 1, so the first list load fails.
        Environment.SetEnvironmentVariable("SOLITAIRE_STORE_DOMAIN", "http://127.0.0.1:1");
        TestWorld.Launch();
        Click("ButtonTheme");
        TestWorld.RunUntil(() => GameObject.Find("ButtonRefresh") != null);
        // Without the store only the built-in theme is listed.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ThemeItem>());
        // Another listener of the list leaving keeps the picker's.
        ThemeStore.OnRefreshComplete other = () => { };
        ThemeStore.Instance.RegisterRefreshCallback(ThemeConfigType.MainTheme, other);
        ThemeStore.Instance.UnregisterRefreshCallback(ThemeConfigType.MainTheme, other);

        Environment.SetEnvironmentVariable("SOLITAIRE_STORE_DOMAIN", store);
        // Repopulating here also shows the picker's callback survived the other listener's
        // removal.
        Click("ButtonRefresh");
        TestWorld.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ThemeItem>().Length == 3);

        Click("ButtonBackdrop");
        // The backdrop dialog has no list either, so it shows the no-connection panel.
        Assert.NotNull(GameObject.Find("PanelNoConnection"));
        Click("PanelNoConnection/ButtonRefresh");
        TestWorld.RunUntil(() => GameObject.Find("ItemsHot/StoreItemBackdrop(Clone)") != null);
        Assert.Null(GameObject.Find("PanelNoConnection"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CellsShowThumbnailsAndBadgesShowNewItemsOnce()
    {
        TestWorld.Launch();
        // The badge stays off until the store's list is known.
        Assert.False(GameObject.Find("ButtonTheme").transform.Find("RedDot").gameObject.activeSelf);
        OpenPicker();
        TestWorld.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ThemeItem>().All(c => c.transform.Find("Preview").gameObject.activeSelf));
        Assert.All(UnityEngine.Object.FindObjectsOfType<ThemeItem>(), c => Assert.NotNull(c.transform.Find("Preview").GetComponent<RawImage>().texture));

        // The store's first version is news for each part.
        Assert.True(GameObject.Find("ButtonTheme").transform.Find("RedDot").gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("ButtonBackdrop/RedDot"));
        Assert.NotNull(GameObject.Find("ButtonCardFace/RedDot"));

        Click("ButtonBackdrop");
        TestWorld.RunUntil(() => UnityEngine.Object.FindObjectsOfType<StoreItem>().All(c => c.transform.Find("Preview").gameObject.activeSelf));
        Click("DialogPickBackdrop(Clone)/ButtonClose");
        // Opening the backdrop dialog clears only its own badge; the card face badge stays, as
        // checked below.
        Assert.Null(GameObject.Find("ButtonBackdrop/RedDot"));

        // The same version again brings no news.
        Click("DialogPickTheme(Clone)/ButtonClose");
        OpenPicker();
        Assert.Null(GameObject.Find("ButtonBackdrop/RedDot"));
        Assert.NotNull(GameObject.Find("ButtonCardFace/RedDot"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AThumbnailCachedByAnEarlierLaunchIsFoundUnderTheSameName()
    {
        TestWorld.Fresh();
        ThemeBean bean = ThemeParser.GetBean(2001001);
        // The address cannot be reached, so a thumbnail can only come from the cache file.
        bean.thumbUrl = "http://127.0.0.1:1/thumbs/2001001.png";
        // The name an earlier launch gave its cache file: the MD5 of the address.
        File.Copy(Path.Combine(GameServer.StoreServer.dataPath, "thumbs", "2001001.png"), Path.Combine(Application.temporaryCachePath, "0c7f16c7bb0e5310ae2a4ff88affbda6"));

        Assert.True(ThemeThumbLoader.instance.CheckIfThumbHasLoad(bean));
        Texture2D shown = null;
        ThemeThumbLoader.instance.GetThumbTexture(bean, ThemeConfigType.MainTheme, (texture, cached) => shown = texture);
        TestWorld.RunUntil(() => shown != null);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheFreeTrialOnTheSecondThemeOpensTheSubscription()
    {
        TestWorld.Launch();
        OpenPicker();
        // Only the second theme offers the free trial.
        Assert.Equal(new[] { 2001002 }, UnityEngine.Object.FindObjectsOfType<ThemeItem>().Where(c => c.transform.Find("ButtonTrySubs").gameObject.activeSelf).Select(c => c.bean.id));

        Click("ButtonTrySubs");
        Assert.IsType<DialogSubscriptionController>(Dialogs().Last());
        Assert.Equal(2001002, IapManager.subsRewardThemeId);
        // Resets the static id so later tests do not inherit it.
        IapManager.subsRewardThemeId = 0;
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void BackdropWonByAWinIsAwardedAfterTheNextDealAndUsed()
    {
        string settings = Path.Combine(TestWorld.Fresh(), "host-settings.json");
        // A fresh copy of the host settings with the golden finger turned on.
        File.WriteAllText(settings, File.ReadAllText(AndroidHost.HostSettings.path).Replace("\"forceEnableGoldenFinger\": false", "\"forceEnableGoldenFinger\": true"));
        Environment.SetEnvironmentVariable("SOLITAIRE_HOST_SETTINGS", settings);
        // Drops the loaded settings so the copy above is read at launch.
        ResetHostSettings();
        try
        {
            TestWorld.Launch();
            // Four clicks open the golden finger dialog used below.
            for (int i = 0; i < 4; i++)
            {
                Click("ButtonGoldFinger");
            }
            GameObject.Find("DialogGoldFinger(Clone)/InputField").GetComponent<InputField>().text = "win";
            Click("DialogGoldFinger(Clone)/ButtonOk");
            TestWorld.RunUntil(() => GameObject.Find("ButtonSkipCelebrate") != null);
            // The backdrop is owned as soon as the game is won, before it is awarded after the
            // next deal.
            Assert.Equal(1, OwnedItems.GetInstance().GetOwnedCount(1010001));

            Click("ButtonSkipCelebrate");
            Click("ButtonGetReward");
            Click("ButtonChest");
            TestWorld.RunFrames(180);
            Click("DrawRewardCard/Card1/CardBack");
            TestWorld.RunFrames(360);
            Click("ButtonNewGame1");
            TestWorld.RunUntil(() => Dialogs().Any(d => d is DialogAwardItemController));

            var heard = new List<DialogController.EventType>();
            // Subscribing only now keeps earlier dialogs' events out of the list.
            DialogManager.Instance.onDialogEvent += (dialog, etype) => heard.Add(etype);
            Click("DialogAwardItem(Clone)/ButtonUse");
            Assert.Equal(DialogController.EventType.OnDestroy, heard.Last());
            Assert.Equal("1010001", GameTheme.instance.GetAppliedID(ThemeConfigType.Backdrop));
            Assert.Same(Asset<Sprite>(1010001, "Backdrop/desk.jpg"), GameObject.Find("Background").GetComponent<SpriteRenderer>().sprite);
            Assert.Empty(EngineLoop.Exceptions);
        }
        finally
        {
            // Runs even when an assertion fails, so later tests read the default settings.
            Environment.SetEnvironmentVariable("SOLITAIRE_HOST_SETTINGS", null);
            ResetHostSettings();
        }
    }

    private static void ResetHostSettings()
    {
        // Both cached flags must be cleared, or the next launch keeps the old golden finger
        // setting.
        TestWorld.ClearSingleton(typeof(AndroidHost.HostSettings), "sLoaded");
        TestWorld.ClearSingleton(typeof(DialogGoldFingerController), "hasGetAllowGoldFingerValue");
    }
}
