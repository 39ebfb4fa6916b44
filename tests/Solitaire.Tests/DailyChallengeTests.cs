using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DragonBones;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The daily challenge calendar and its chests, and the reward cards of the chests, of a win and of
/// the daily login, clicked from the launch.
/// </summary>
public class DailyChallengeTests : IDisposable
{
    /// <summary>
    /// The tests overwrite this static weight table, so a copy is taken here and written back in
    /// Dispose; otherwise later tests in the run would draw with the changed weights.
    /// </summary>
    private readonly int[] mWeights = (int[])RewardCardController.probabilityRewardOfType.Clone();
    private string mSettings;

    public void Dispose()
    {
        // The values are copied back into the same array, so every holder of the static reference
        // sees the restored weights.
        mWeights.CopyTo(RewardCardController.probabilityRewardOfType, 0);
        // Only tests that went through LaunchToWin wrote a settings copy to remove.
        if (mSettings != null)
        {
            File.Delete(mSettings);
            // The variable is cleared and the cached values are dropped, so the next test reads
            // the default host settings again.
            Environment.SetEnvironmentVariable("SOLITAIRE_HOST_SETTINGS", null);
            ReadHostSettings();
        }
        // Any exception the engine loop caught during the test fails it here, even when every
        // assert passed.
        Assert.Empty(EngineLoop.Exceptions);
    }

    private static T Top<T>() where T : DialogController
    {
        return Assert.IsType<T>(DialogManager.Instance.dialogs.Last());
    }

    private static GameObject Find(Component dialog, string path)
    {
        // A slash path is resolved from the dialog. Otherwise the first descendant with that name
        // is taken, inactive ones included. First throws when no such name exists.
        Transform found = dialog.transform.Find(path) ?? dialog.GetComponentsInChildren<Transform>(true).First(t => t.name == path);
        return found.gameObject;
    }

    private static void Click(GameObject target, int frames = 30)
    {
        // A hidden target fails with its name here; a click on it would otherwise do nothing and
        // the test would fail later at some unrelated assert.
        Assert.True(target.activeInHierarchy, target.name);
        PointerInput.Click(target);
        TestWorld.RunFrames(frames);
    }

    private static DayItem Day(DialogDailyChallengeController calendar, int day)
    {
        // Single requires exactly one item per day number in the shown month.
        return calendar.GetComponentsInChildren<DayItem>().Single(item => item.day == day);
    }

    private static Animator Chest(DialogDailyChallengeController calendar, int tokens)
    {
        // The chests are named by the tokens they need: 3, 5 and 7.
        return Find(calendar, "Progress/Chest" + tokens + "/Chest").GetComponent<Animator>();
    }

    private static DialogDailyChallengeController OpenCalendar()
    {
        Click(GameObject.Find("ButtonGame"));
        Click(Find(Top<DialogGameController>(), "ButtonDailyChallenge"));
        return Top<DialogDailyChallengeController>();
    }

    private static DialogGameResultController Win(Game game)
    {
        game.OneKeyWin();
        // The end of the game plays for a varying number of frames. The wait is bounded at 6000
        // frames so a result that never comes fails in Top instead of hanging.
        for (int i = 0; i < 6000 && !(DialogManager.Instance.dialogs.LastOrDefault() is DialogGameResultController); i++)
        {
            EngineLoop.RunFrame();
        }
        // The result dialog's own opening plays before its buttons are clicked.
        TestWorld.RunFrames(30);
        return Top<DialogGameResultController>();
    }

    // Takes the reward of a daily win and returns to the calendar once its award has played.
    private static DialogDailyChallengeController WinTheDay(Game game)
    {
        DialogGameResultController result = Win(game);
        Click(Find(result, "PanelResult/ButtonGetReward"));
        // The longer waits let the chest open, the card turn and the return to the calendar play
        // out.
        Click(Find(result, "PanelReward/ButtonChest"), 150);
        Click(Find(result, "PanelDrawReward/DrawRewardCard/Card1/CardBack"), 200);
        Click(Find(result, "PanelDrawReward/DrawRewardCard/Button/ButtonComplete1"), 300);
        return Top<DialogDailyChallengeController>();
    }

    // The launch with the daily login reward left unopened.
    private static Game Launch()
    {
        Game game = TestWorld.Launch();
        // The daily login dialog opens on launch and would otherwise stay above every dialog these
        // tests open.
        Top<DialogDailyReward>().OnClickClose();
        TestWorld.RunFrames(30);
        return game;
    }

    // The host lets the gold finger in, whose one-key win plays a game out.
    private Game LaunchToWin()
    {
        mSettings = Path.GetTempFileName();
        // The replace matches this exact text, spacing included. If the settings file is written
        // another way, nothing changes and the gold finger stays off.
        File.WriteAllText(mSettings, File.ReadAllText(AndroidHost.HostSettings.path).Replace("\"forceEnableGoldenFinger\": false", "\"forceEnableGoldenFinger\": true"));
        Environment.SetEnvironmentVariable("SOLITAIRE_HOST_SETTINGS", mSettings);
        // The host settings and the gold-finger flag are cached once read, so the new file is only
        // seen after they are cleared.
        ReadHostSettings();
        return Launch();
    }

    private static void ReadHostSettings()
    {
        TestWorld.ClearSingleton(typeof(AndroidHost.HostSettings), "sLoaded");
        TestWorld.ClearSingleton(typeof(DialogGoldFingerController), "hasGetAllowGoldFingerValue");
    }

    private static int Coins()
    {
        return Prefs.Instance.GetInt(Prefs.COIN);
    }

    [Fact]
    public void CalendarShowsTheMonthsAndStartsThePickedDayWhoseWinIsRecorded()
    {
        Game game = LaunchToWin();
        // Vegas is switched on so the asserts below show that the daily challenge still scores
        // standard and deals one card.
        Prefs.Instance.SetBool("vegas", true);
        DateTime today = DateTime.Today;
        DateTime last = today.AddMonths(-1);
        // One recorded win, on the 5th of last month, in the record's JSON form.
        Prefs.Instance.SetString(Prefs.DAILY_CHALLENGE_RECORD, "{\"array\":[{\"year\":" + last.Year + ",\"month\":" + last.Month + ",\"day\":5}]}");
        // The bubble of the first game shows 10 s after the deal.
        TestWorld.RunFrames(420);
        Click(GameObject.Find("DailyChallengePrompt"));
        DialogDailyChallengeController calendar = Top<DialogDailyChallengeController>();
        Assert.Same(game, calendar.game);
        // Only the current month is shown: one item for each of its days. Days after today cannot
        // be picked.
        Assert.Equal(DateTime.DaysInMonth(today.Year, today.Month), calendar.GetComponentsInChildren<DayItem>().Length);
        Assert.Equal(DayItem.State.AVAILABLE, Day(calendar, 1).state);
        Assert.Equal(DayItem.State.AVAILABLE, Day(calendar, today.Day).state);
        Assert.All(calendar.GetComponentsInChildren<DayItem>().Where(item => item.day > today.Day), item => Assert.Equal(DayItem.State.UNAVAILABLE, item.state));
        Assert.False(Find(calendar, "ButtonNextMonth").activeSelf);

        Click(Find(calendar, "ButtonPrevMonth"));
        // The month label is the English month name in upper case.
        Assert.Equal(last.ToString("MMMM", CultureInfo.InvariantCulture).ToUpperInvariant(), Find(calendar, "TextMonth").GetComponent<Text>().text);
        Assert.Equal(DayItem.State.ACHIEVED, Day(calendar, 5).state);
        Assert.Equal(DayItem.State.UNAVAILABLE, Day(calendar, 6).state);
        Assert.False(Find(calendar, "ButtonStart").activeSelf);
        Click(Find(calendar, "ButtonNextMonth"));

        // Yesterday is picked to show that a past day of this month can be played. On the 1st
        // there is no such day, so today is used.
        int day = today.Day > 1 ? today.Day - 1 : today.Day;
        Click(Day(calendar, day).gameObject);
        Click(Find(calendar, "ButtonStart"));
        Assert.DoesNotContain(calendar, DialogManager.Instance.dialogs);
        Assert.Equal(Game.Mode.DailyChallenge, game.mode);
        Assert.Equal(new[] { today.Year, today.Month, day }, new[] { game.year, game.month, game.day });
        Assert.Equal(1, game.gameView.maxDrawCount);
        Assert.Equal(ScoringMethod.STANDARD, game.scoringMethod);
        Click(GameObject.Find("ButtonGame"));
        // A replay of a daily game keeps its standard scoring.
        Click(Find(Top<DialogGameController>(), "ButtonReplay"));
        Assert.Equal(ScoringMethod.STANDARD, game.scoringMethod);
        // The deal is derived from the date alone. A fresh deal from the same date's distribution
        // value must give the same tableau, card for card.
        NumberedBasicGameData deal = new NumberedBasicGameData(1, CardDistributionSelector.GetDistributionValue(new DateTime(today.Year, today.Month, day)));
        deal.DealCards();
        Assert.Equal(deal[ContainerType.TABLEAU].SelectMany(c => c).Select(card => card.id), game.gameView[ContainerType.TABLEAU].SelectMany(c => c).Select(card => card.id));

        calendar = WinTheDay(game);
        Assert.True(DailyChallengeRecords.Instance.HasRecord(today.Year, today.Month, day));
        Assert.Equal(DayItem.State.ACHIEVED, Day(calendar, day).state);
        Assert.Equal(1, Prefs.Instance.GetInt("total_win_token"));
        Assert.Equal(1, Prefs.Instance.GetInt("valid_win_token"));
        // One token of the three to the first chest, which stands at 3/7 of the bar.
        Assert.Equal(1f / 7, Find(calendar, "Progress/Bar").GetComponent<Image>().fillAmount, 3);
    }

    [Fact]
    public void ChestsTurnReadyAtTheirTokensAndOpeningTheLastResetsThem()
    {
        Game game = LaunchToWin();
        // Two tokens are already held, so this win makes the third and readies the first chest.
        Prefs.Instance.SetInt("valid_win_token", 2);
        Click(Find(OpenCalendar(), "ButtonStart"));
        DialogDailyChallengeController calendar = WinTheDay(game);
        // A chest pref of 1 marks it ready, 2 opened and 0 closed, as asserted here and below.
        Assert.Equal(1, Prefs.Instance.GetInt("daily_chest_3"));
        Assert.True(Chest(calendar, 3).GetCurrentAnimatorStateInfo(0).IsName("DailyChestReady"));
        Assert.True(Chest(calendar, 5).GetCurrentAnimatorStateInfo(0).IsName("DailyChestClose"));
        // Chest 5 is not ready, so the click opens nothing and the calendar stays on top.
        PointerInput.Click(Chest(calendar, 5).gameObject);
        TestWorld.RunFrames(30);
        Assert.Same(calendar, Top<DialogDailyChallengeController>());

        Click(Chest(calendar, 3).gameObject);
        Top<DialogDrawRewardController>().OnClickClose();
        Assert.True(Chest(calendar, 3).GetCurrentAnimatorStateInfo(0).IsName("DailyChestOpen"));
        Assert.Equal(2, Prefs.Instance.GetInt("daily_chest_3"));
        // An opened chest cannot be clicked again until the reset.
        Assert.False(Chest(calendar, 3).GetComponent<Button>().interactable);

        // Two more chests later: the first two open and the last ready on a full bar.
        Prefs.Instance.SetInt("daily_chest_5", 2);
        Prefs.Instance.SetInt("daily_chest_7", 1);
        Prefs.Instance.SetInt("valid_win_token", 7);
        // The calendar reads the prefs when it opens, so it is closed and opened again after they
        // are set.
        calendar.OnClickClose();
        TestWorld.RunFrames(30);
        calendar = OpenCalendar();
        Image bar = Find(calendar, "Progress/Bar").GetComponent<Image>();
        // 7 of 7 tokens fill the bar.
        Assert.Equal(1f, bar.fillAmount);
        Click(Chest(calendar, 7).gameObject);
        Top<DialogDrawRewardController>().OnClickClose();
        // Opening the last chest resets the bar, every chest and the token count to zero.
        Assert.Equal(0f, bar.fillAmount);
        Assert.All(new[] { 3, 5, 7 }, tokens =>
        {
            Assert.True(Chest(calendar, tokens).GetCurrentAnimatorStateInfo(0).IsName("DailyChestClose"));
            Assert.Equal(0, Prefs.Instance.GetInt("daily_chest_" + tokens));
        });
        Assert.Equal(0, Prefs.Instance.GetInt("valid_win_token"));
    }

    [Fact]
    public void AChestCardRedeemsAnUnownedThemeItemThenFallsBackToCoins()
    {
        Launch();
        // The store lists one priced card back the player does not own, and every card draws the
        // card back type.
        const int cardBack = 2031001;
        ThemeStore.Instance.cardBackData = new ThemeBeanResult { allList = new List<ThemeBean> { new ThemeBean { id = cardBack, type = ThemeConfigType.CardBack, price = 800 } } };
        // Only the fourth weight is nonzero, so every drawn card is of that type. Dispose restores
        // the table.
        new[] { 0, 0, 0, 1, 0, 0 }.CopyTo(RewardCardController.probabilityRewardOfType, 0);
        // Both chests are marked ready, so they can be opened without winning games.
        Prefs.Instance.SetInt("daily_chest_3", 1);
        Prefs.Instance.SetInt("daily_chest_5", 1);
        DialogDailyChallengeController calendar = OpenCalendar();

        Click(Chest(calendar, 3).gameObject, 90);
        DialogDrawRewardController draw = Top<DialogDrawRewardController>();
        RewardCardController[] cards = draw.GetComponentsInChildren<RewardCardController>();
        // A chest always offers four cards; only the one picked stays shown.
        Assert.Equal(4, cards.Length);
        Assert.All(cards, card => Assert.Equal(cardBack, card.reward.rewardValue));
        Click(Find(cards[1], "CardBack"), 240);
        Assert.Equal(1, OwnedItems.GetInstance().GetOwnedCount(cardBack));
        // The redeemed card back also counts as unseen new.
        Assert.Equal(1, Prefs.Instance.GetInt("unseen_new_cardback_count"));
        Assert.Equal(new[] { false, true, false, false }, cards.Select(card => card.gameObject.activeSelf));
        Click(Find(draw, "DrawRewardCard/Button/ButtonOk"));
        Assert.DoesNotContain(draw, DialogManager.Instance.dialogs);

        // Owned now, the item is out of stock: the card back's cards give their 500 coins.
        int coins = Coins();
        Click(Chest(calendar, 5).gameObject, 90);
        cards = Top<DialogDrawRewardController>().GetComponentsInChildren<RewardCardController>();
        Assert.All(cards, card => Assert.Equal(RewardCardController.RewardType.Coins, card.reward.rewardType));
        Click(Find(cards[0], "CardBack"));
        // Each of these cards gives the 500 coins; the first is taken as the sample.
        Assert.Equal(coins + 500, Coins());
    }

    [Fact]
    public void AWinOpensTheChestForACardAndAVideoForAnExtraCard()
    {
        Game game = LaunchToWin();
        DialogGameResultController result = Win(game);
        Click(Find(result, "PanelResult/ButtonGetReward"));
        Assert.False(Find(result, "PanelResult").activeSelf);
        Assert.False(Find(result, "PanelReward/ChestReady/shipin").activeSelf);
        Click(Find(result, "PanelReward/ButtonChest"));
        // The chest button turns off on its first click, so the chest cannot open twice.
        Assert.False(Find(result, "PanelReward/ButtonChest").GetComponent<Button>().interactable);
        Assert.Equal("noc", Find(result, "PanelReward/ChestOpen").GetComponent<UnityArmatureComponent>().animation.lastAnimationName);
        // The reward panel leaves once the chest has played, which takes up to 120 frames.
        TestWorld.RunFrames(120);
        Assert.False(Find(result, "PanelReward").activeSelf);

        RewardCardController[] cards = result.GetComponentsInChildren<RewardCardController>();
        Assert.Equal(4, cards.Length);
        int coins = Coins();
        Click(Find(cards[0], "CardBack"), 200);
        Assert.Equal(coins + cards[0].reward.rewardValue, Coins());
        // After a pick only that card is shown until a video brings the rest back.
        Assert.Equal(new[] { true, false, false, false }, cards.Select(card => card.gameObject.activeSelf));
        // The video offer shows all four cards again for one more pick.
        Click(Find(result, "PanelDrawReward/DrawRewardCard/Button/ButtonExtra"), 200);
        Assert.All(cards, card => Assert.True(card.gameObject.activeSelf));

        coins = Coins();
        Click(Find(cards[2], "CardBack"), 200);
        Assert.Equal(coins + cards[2].reward.rewardValue, Coins());
        // The extra pick is offered once per win.
        Assert.False(Find(result, "PanelDrawReward/DrawRewardCard/Button/ButtonExtra").activeSelf);
        // The free reward count counts both picks.
        Assert.Equal(2, Prefs.Instance.GetInt("get_reward_count_free"));
        Click(Find(result, "PanelDrawReward/DrawRewardCard/Button/ButtonNewGame2"));
        Assert.DoesNotContain(result, DialogManager.Instance.dialogs);
    }

    [Fact]
    public void TheDailyLoginChestGivesACardAndAVideoAnotherOfOtherCoins()
    {
        TestWorld.Launch();
        DialogDailyReward reward = Top<DialogDailyReward>();
        Click(Find(reward, "PanelChest/ButtonOpen"), 90);
        Assert.False(Find(reward, "PanelChest").activeSelf);
        RewardCardController[] cards = reward.GetComponentsInChildren<RewardCardController>();
        int coins = Coins();
        Click(Find(cards[3], "CardBack"), 200);
        int first = cards[3].reward.rewardValue;
        // A login chest card pays one of these four coin amounts.
        Assert.Contains(first, new[] { 500, 750, 1000, 1500 });
        Assert.Equal(coins + first, Coins());
        Assert.True(Find(reward, "TxCongratulations").activeSelf);

        Click(Find(reward, "DrawRewardCard/Button/ButtonExtraReward"), 200);
        // The cards left for the extra pick never repeat the amount already won.
        Assert.All(cards.Take(3), card => Assert.NotEqual(first, card.reward.rewardValue));
        Click(Find(cards[0], "CardBack"), 200);
        Assert.Equal(coins + first + cards[0].reward.rewardValue, Coins());
        // After the extra pick, skip is no longer offered and Ok closes the last dialog.
        Assert.False(Find(reward, "DrawRewardCard/Button/ButtonSkip").activeSelf);
        Click(Find(reward, "DrawRewardCard/Button/ButtonOk"));
        Assert.Empty(DialogManager.Instance.dialogs);
    }
}
