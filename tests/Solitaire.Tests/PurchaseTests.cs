using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Purchases through the host's billing, the subscription dialog and redeem codes. Billing answers
/// unpaid unless a test turns the host's switch on; every test turns it off again and clears the
/// purchase states IapManager keeps in statics.
/// </summary>
public class PurchaseTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test, so this runs before each test and Dispose runs after
    /// it.
    /// </summary>
    public PurchaseTests()
    {
        ClearPurchaseStates();
    }

    public void Dispose()
    {
        // Billing goes back to unpaid so the next test starts unpaid.
        AndroidHost.MainActivity.billingAnswersPaid = false;
        ClearPurchaseStates();
    }

    private static void ClearPurchaseStates()
    {
        const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
        // Reflection is used because these states are static and outlive a test within the same
        // process.
        Array.Clear((int[])typeof(IapManager).GetField("sPurchased", flags).GetValue(null));
        ((Dictionary<string, Action<string>>)typeof(IapManager).GetField("mPurchaseDelg", flags).GetValue(null)).Clear();
        // Nulling the event drops handlers bound to objects of an earlier test.
        typeof(IapManager).GetField("onPurchaseUpdateEvent", flags).SetValue(null, null);
        IapManager.subsRewardThemeId = 0;
    }

    private static List<DialogController> Dialogs()
    {
        return DialogManager.Instance.dialogs;
    }

    /// <summary>
    /// Two frames let the shown dialog start before it is used.
    /// </summary>
    private static T Open<T>(string name) where T : DialogController
    {
        DialogController dialog = DialogManager.Instance.ShowDialog(DialogManager.Instance.LoadDialog(name));
        TestWorld.RunFrames(2);
        return (T)dialog;
    }

    private static void Click(DialogController dialog, string path, int frames = 30)
    {
        PointerInput.Click(dialog.transform.Find(path).gameObject);
        TestWorld.RunFrames(frames);
    }

    private static int Coins()
    {
        return Prefs.Instance.GetInt(Prefs.COIN);
    }

    // Launches, closes the launch's dialogs and answers the coins held then.
    private static int LaunchWithNoDialogs()
    {
        // The launch opens its own dialogs. Closing them makes the dialog a test opens
        // Dialogs()[0].
        TestWorld.Launch();
        DialogManager.Instance.CloseAll();
        TestWorld.RunFrames(1);
        return Coins();
    }

    private static DialogController Redeem(string code, int frames)
    {
        DialogController redeem = Open<DialogInputRedeemCode>("DialogRedeemCode");
        redeem.GetComponentInChildren<InputField>().text = code;
        // The caller chooses the frames, so with 0 the requesting dialog can still be seen before
        // the answer.
        Click(redeem, "ButtonOk", frames);
        return redeem;
    }

    [Fact]
    public void StartQueriesEveryProductAndTheHostAnswersUnpaid()
    {
        TestWorld.Launch();

        // The loop treats SKU_ID_VIP_12MO as the highest product id.
        for (int id = 0; id <= IapManager.SKU_ID_VIP_12MO; id++)
        {
            Assert.True(IapManager.IsQueriedNotPurchased(id));
        }
    }

    [Fact]
    public void AnUnpaidAnswerGrantsNothing()
    {
        int coins = LaunchWithNoDialogs();

        DialogCoinsController.Show();
        TestWorld.RunFrames(2);
        // Without the big pack bought, the coin shop shown is DialogBigPack. After buying it,
        // DialogCoins is shown instead.
        DialogController shop = Dialogs()[0];
        Assert.Equal("DialogBigPack(Clone)", shop.name);
        foreach (string pack in new[] { "ButtonBigPack", "ButtonPackOne", "ButtonPackTwo", "ButtonPackThree", "ButtonPackFour" })
        {
            Click(shop, pack);
        }
        IapManager.Purchase(IapManager.SKU_ID_REMOVE_AD);
        shop.OnClickClose();
        DialogController subscription = Open<DialogSubscriptionController>("DialogSubscription");
        foreach (string selection in new[] { "Selection1", "Selection2", "Selection3" })
        {
            Click(subscription, selection);
            Click(subscription, "ButtonFreeTrial");
        }

        Assert.Equal(coins, Coins());
        Assert.Equal(0, Prefs.Instance.GetInt("vip"));
        Assert.False(AdManager.GetInstance().IsAdRemoved());
        // Only the subscription remains: unpaid answers open no reward dialog, and the shop was
        // closed.
        Assert.Equal(new[] { subscription }, Dialogs());
        for (int id = 0; id <= IapManager.SKU_ID_VIP_12MO; id++)
        {
            Assert.True(IapManager.IsQueriedNotPurchased(id));
        }
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void APaidCoinPackGrantsItsCoins()
    {
        int coins = LaunchWithNoDialogs();
        DialogCoinsController.Show();
        TestWorld.RunFrames(2);

        // Switched on after the shop is open, so only the pack click is paid.
        AndroidHost.MainActivity.billingAnswersPaid = true;
        Click(Dialogs()[0], "ButtonPackOne");

        Assert.Equal(coins + 2500, Coins());
        DialogGotCoinsController got = Assert.IsType<DialogGotCoinsController>(Dialogs()[1]);
        Assert.Contains("You got 2500 coins!", Show.VisibleTexts(got.gameObject));
        // After the grant the coin pack reads as not purchased again, unlike remove-ads and the
        // big pack, which stay purchased.
        Assert.True(IapManager.IsQueriedNotPurchased(IapManager.SKU_ID_COINS_2500));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PaidRemoveAdsAndBigPackRemoveAdsAndTheBigPackSwitchesTheShop()
    {
        int coins = LaunchWithNoDialogs();
        AndroidHost.MainActivity.billingAnswersPaid = true;

        IapManager.Purchase(IapManager.SKU_ID_REMOVE_AD);
        TestWorld.RunFrames(2);
        Assert.True(AdManager.GetInstance().IsAdRemoved());
        // Removing ads grants no coins.
        Assert.Equal(coins, Coins());

        DialogCoinsController.Show();
        TestWorld.RunFrames(2);
        Click(Dialogs()[0], "ButtonBigPack");
        Assert.Equal(coins + 7000, Coins());
        Assert.True(IapManager.IsPurchased(IapManager.SKU_ID_COINS_7000_AND_REMOVE_AD));
        DialogManager.Instance.CloseAll();
        TestWorld.RunFrames(2);
        DialogCoinsController.Show();
        TestWorld.RunFrames(2);
        Assert.Equal("DialogCoins(Clone)", Dialogs()[0].name);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void APaidSubscriptionSetsVipAndShowsItsReward()
    {
        int coins = LaunchWithNoDialogs();
        DialogController subscription = Open<DialogSubscriptionController>("DialogSubscription");

        AndroidHost.MainActivity.billingAnswersPaid = true;
        Click(subscription, "Selection1");
        Click(subscription, "ButtonFreeTrial");

        Assert.Equal(1, Prefs.Instance.GetInt("vip"));
        Assert.True(IapManager.IsPurchased(IapManager.SKU_ID_VIP_1MO));
        // A destroyed UnityEngine.Object compares false, so this checks that the dialog was
        // closed.
        Assert.False(subscription);
        DialogSubscriptionReward reward = Assert.IsType<DialogSubscriptionReward>(Assert.Single(Dialogs()));
        int gained = Coins() - coins;
        // The reward is either 5000 coins with a theme ("THEME + 5000 COINS") or 10000 coins
        // alone.
        Assert.True(gained == 5000 || gained == 10000);
        Assert.Equal((gained == 5000 ? "THEME + " : "") + gained + " COINS", Assert.Single(Show.VisibleTexts(reward.gameObject)));

        // A subscriber's magic sticks are unlimited: the next game gives them and a use keeps the count.
        DialogManager.Instance.CloseAll();
        Game game = Game.GetInstance();
        game.StartNewGame(true);
        TestWorld.RunFrames(120);
        PointerInput.Click(GameObject.Find("ButtonMagicStick"));
        Click(Assert.IsType<DialogUseMagicController>(Dialogs().Last()), "ButtonUseStick", 150);
        Assert.Equal(1, game.gameView[ContainerType.FOUNDATION].Sum(column => column.Count));
        Assert.Equal(16777215, game.magicStickCount);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void APurchaseByNameRunsItsHandlerOnlyWhenPaid()
    {
        TestWorld.Launch();
        List<string> granted = new List<string>();
        // The handler is keyed by product name and runs with that name.
        IapManager.AddHandle("offer_pack", sku => granted.Add(sku));

        IapManager.Purchase("offer_pack");
        TestWorld.RunFrames(2);
        Assert.Empty(granted);

        AndroidHost.MainActivity.billingAnswersPaid = true;
        IapManager.Purchase("offer_pack");
        TestWorld.RunFrames(2);
        Assert.Equal(new[] { "offer_pack" }, granted);
    }

    [Fact]
    public void TheSubscriptionLinksOpenTheirPagesAndCloseDismisses()
    {
        TestWorld.Launch();
        DialogController subscription = Open<DialogSubscriptionController>("DialogSubscription");
        // The host prints each opened URL, so the console is captured. It is restored in finally
        // so a failing click cannot leave it redirected.
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            Click(subscription, "Content/AgreementText/google_support", 1);
            Click(subscription, "Content/AgreementText/terms_of_service", 1);
            Click(subscription, "Content/AgreementText/privacy_policy", 1);
            Click(subscription, "ButtonClose");
        }
        finally
        {
            Console.SetOut(console);
        }

        // Removing "\r" makes the comparison independent of platform line endings.
        Assert.Contains("host: open url https://support.google.com/googleplay/answer/7018481\n"
            + "host: open url http://cdn.example/games/solitaire_service.html\n"
            + "host: open url http://cdn.example/games/solitaire_privacy.html\n", printed.ToString().Replace("\r", ""));
        Assert.False(subscription);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RedeemCodesGrantCoinsOrAnItemAndShowTheReward()
    {
        int coins = LaunchWithNoDialogs();

        // Zero frames keep the requesting dialog up while the code is still being checked.
        DialogController redeem = Redeem("WELCOME500", 0);
        Assert.Equal("DialogRequesting(Clone)", Dialogs()[1].name);
        TestWorld.RunFrames(30);
        Assert.Equal(coins + 500, Coins());
        // On success the redeem dialog closes and only the reward remains.
        Assert.False(redeem);
        DialogReward reward = Assert.IsType<DialogReward>(Assert.Single(Dialogs()));
        Assert.Equal(new[] { "500", "You got 500 coins" }, Show.VisibleTexts(reward.gameObject));
        reward.OnClickClose();

        Redeem("NEWTHEME", 30);
        Assert.Equal(1, OwnedItems.GetInstance().GetOwnedCount(2001001));
        reward = Assert.IsType<DialogReward>(Assert.Single(Dialogs()));
        // A theme reward shows only its text, with no number line, and uses the theme image.
        Assert.Equal(new[] { "You got a theme" }, Show.VisibleTexts(reward.gameObject));
        Assert.Equal("img_reward_theme", reward.GetComponentInChildren<Image>().sprite.name);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AWrongRedeemCodeShowsTheErrorText()
    {
        int coins = LaunchWithNoDialogs();

        DialogController redeem = Redeem("NOSUCHCODE", 30);

        // A wrong code leaves the redeem dialog as the only dialog, with no requesting or reward
        // dialog.
        Assert.Equal(new DialogController[] { redeem }, Dialogs());
        Assert.Contains("Invalid code, please check and try again.", Show.VisibleTexts(redeem.gameObject));
        Assert.Equal(coins, Coins());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
