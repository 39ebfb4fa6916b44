using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Playing the table: each action on the cards, driven through the pointer as the start does.
/// </summary>
public class TableTests : IDisposable
{
    /// <summary>
    /// xUnit runs this after each test, so any engine exception raised during it fails that test.
    /// </summary>
    public void Dispose()
    {
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Every card is named, so the stock is empty: the tableau has no move and only aces lie buried.
    private const string DeadEnd = "-3C -5C -7C -9C -JC//|||/-AD -AC -AH -AS -2D -3D +2S|-4D -5D -6D -7D -8D -9D +4S|"
        + "-10D -JD -QD -KD -2H -3H +6S|-4H -5H -6H -7H -8H -9H +8S|-10H -JH -QH -KH -2C -4C +10S|-6C -8C -10C -QC -KC +QS|-3S -5S -7S -9S -JS +KS";

    /// <summary>
    /// Foundations hold A-J♦, A-Q♣, A-Q♥ and A-J♠. The six cards left lie face up on the tableau,
    /// and stock and waste are empty. Run('D', 11) is "+AD +2D ... +JD".
    /// </summary>
    private static readonly string Won = "//" + Run('D', 11) + "|" + Run('C', 12) + "|" + Run('H', 12) + "|" + Run('S', 11) + "/+KD|+KC|+KH|+KS +QD|+QS||";

    private static string Run(char suit, int count)
    {
        return string.Join(" ", "A 2 3 4 5 6 7 8 9 10 J Q K".Split(' ').Take(count).Select(n => "+" + n + suit));
    }

    /// <summary>
    /// Starts on a table saved as the game saves it after a move, so the start resumes it. Layout
    /// "stock/waste/f0|..|f3/t0|..|t6", cards "+AS" face up or "-10H" face down, bottom first;
    /// cards not named lie face down at the bottom of the stock.
    /// </summary>
    private static Game Resume(string layout, params (string key, int value)[] prefs)
    {
        TestWorld.Fresh();
        // The parts are stock, waste, foundations and tableau.
        string[] parts = layout.Split('/');
        List<int> named = new List<int>();
        // Stock and waste are joined as columns 0 and 1 of the deck container.
        List<CardModel>[][] cards = { Columns(parts[0] + "|" + parts[1], named), Columns(parts[2], named), Columns(parts[3], named) };
        // Every unnamed card goes face down at index 0, the stock's bottom, so no card appears
        // twice and all 52 are present.
        cards[0][0].InsertRange(0, Enumerable.Range(0, 52).Except(named).Select(id => new CardModel(id, id, false)));
        NumberedBasicGameData dealt = new NumberedBasicGameData(1, 1);
        dealt.DealCards();
        // The saver writes into this folder, so it must exist first.
        Directory.CreateDirectory(Application.persistentDataPath + "/Gamedata");
        CardHistorySaver.Instance.ChangeGamaData(dealt);
        CardHistorySaver.Instance.ChangeData(new Stack<Operation>(), cards);
        // The given prefs come after the base ones, so they are set later and win.
        return Start(new[] { ("cur_draw_mode", 1), ("game_count", 3), ("ingame_magiccount", 1), ("magic_video", 1) }.Concat(prefs).ToArray());
    }

    private static List<CardModel>[] Columns(string columns, List<int> named)
    {
        return columns.Split('|').Select(col => col.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(c =>
        {
            CardModel.FromString(c, out int value, out bool up);
            named.Add(value);
            return new CardModel(value, value, up);
        }).ToList()).ToArray();
    }

    /// <summary>
    /// Starts the game in a fresh data folder with these prefs: a new deal.
    /// </summary>
    private static Game Begin(params (string key, int value)[] prefs)
    {
        TestWorld.Fresh();
        return Start(prefs);
    }

    private static Game Start(params (string key, int value)[] prefs)
    {
        // Prefs are set before the scene loads so the start reads them.
        foreach ((string key, int value) in prefs)
        {
            Prefs.Instance.SetInt(key, value);
        }
        Scenes.RegisterAll();
        SceneManager.LoadScene("Splash");
        TestWorld.RunFrames(240);
        return Game.GetInstance();
    }

    /// <summary>
    /// Quits and starts the app again on the same data.
    /// </summary>
    private static void Restart()
    {
        // Read before Fresh, which sets a new data folder. Setting it back makes the start use the
        // old data.
        string files = Environment.GetEnvironmentVariable("SOLITAIRE_DATA_DIR");
        TestWorld.Fresh();
        Environment.SetEnvironmentVariable("SOLITAIRE_DATA_DIR", files);
        Start();
    }

    // A card by its print ("10♥"; card objects are named suit first), else an object by path.
    private static GameObject Find(string name)
    {
        // "10♥" becomes "♥10".
        return GameObject.Find("♦♣♥♠".Contains(name[^1]) ? name[^1] + name[..^1] : name);
    }

    private static void Tap(string name, int frames = 30)
    {
        PointerInput.Tap(Find(name));
        TestWorld.RunFrames(frames);
    }

    private static void Drag(string card, string target)
    {
        PointerInput.Drag(Find(card), Find(target).transform.position, 10);
        TestWorld.RunFrames(30);
    }

    private static string Col(ContainerType type, int col)
    {
        return string.Join(" ", Game.GetInstance().gameView[type][col]);
    }

    private static string Text(string status)
    {
        return GameObject.Find("StatusBar/" + status).GetComponent<Text>().text;
    }

    private static string Status()
    {
        return string.Join(" ", Text("Time"), Text("Score"), Text("Moves"));
    }

    private static string Dialog<T>()
    {
        // The last dialog of that type, or null when none is open.
        DialogController dialog = UnityEngine.Object.FindObjectOfType<DialogManager>().dialogs.LastOrDefault(d => d is T);
        return dialog != null ? string.Join("|", Show.VisibleTexts(dialog.gameObject)) : null;
    }

    [Fact]
    public void StockDrawsThreeAndRecyclesUntilTheVegasPassLimit()
    {
        GameView view = Begin(("vegas", 1), ("draw_mode", 3)).gameView;
        List<CardModel>[] deck = view[ContainerType.DECK];

        for (int pass = 1; pass <= 3; pass++)
        {
            for (int draw = 1; draw <= 8; draw++)
            {
                // The stock's top card is the last in its list.
                PointerInput.Tap(view.GetGameObjectWithCardId(deck[0][^1].id));
                TestWorld.RunFrames(30);
                // Each draw moves three cards, so 8 draws empty the 24-card stock.
                Assert.Equal(draw * 3, deck[1].Count);
            }
            // Vegas draw-three allows three passes. After the third, the deck is banned and
            // tapping its base recycles nothing.
            Assert.Equal(pass < 3 ? DeckController.State.Recycle : DeckController.State.Banned, view.deckController.state);
            Tap("Deck/cardbase0");
            Assert.Equal(pass < 3 ? 24 : 0, deck[0].Count);
        }
        Assert.All(deck[1], c => Assert.True(c.frontIsShown));
        // 24 draws plus 2 recycles make 26 moves.
        Assert.EndsWith("MOVE: 26", Status());
    }

    [Fact]
    public void DragMovesARunAndRevealsTapMovesOrShakesAndARefusedCardGoesBack()
    {
        Resume("/+AS/|||/-9C +QS +JH|+KD|-7C +JC|-6C +9H|-5C +10S||");

        // Moving Q♠ carries J♥ along and reveals 9♣.
        Drag("Q♠", "K♦");
        Drag("10♠", "J♥");
        Tap("9♥");
        Tap("A♠");
        // 5♣ onto 6♣ is refused and goes back to column 4's base, its column now being empty below
        // it.
        Drag("5♣", "6♣");
        // Only 10 frames, so J♣, which has no move, is still shaking.
        Tap("J♣", 10);

        Assert.Equal("+9♣", Col(ContainerType.TABLEAU, 0));
        Assert.Equal("+K♦ +Q♠ +J♥ +10♠ +9♥", Col(ContainerType.TABLEAU, 1));
        Assert.Equal("+6♣", Col(ContainerType.TABLEAU, 3));
        Assert.Equal("+A♠", Col(ContainerType.FOUNDATION, 0));
        // The Vector2 cast compares x and y only.
        Assert.Equal((Vector2)Find("Tableau/cardbase4").transform.position, (Vector2)Find("5♣").transform.position);
        Assert.True(Find("J♣").GetComponent<CardController>().isShaking);
        Assert.Equal("-7♣ +J♣", Col(ContainerType.TABLEAU, 2));
    }

    [Fact]
    public void MovesFollowTheRulesOfTableauAndFoundation()
    {
        Resume("/+3D +2S +AS/|||/+JC|-8C +KH|-5C +3S +2H|+10S|+9H||");

        // Refused: 10♠ on J♣ (same colour), 9♥ on J♣ (not one lower), 9♥ to an empty column (kings
        // only). Accepted: K♥ to the empty column, revealing 8♣.
        Drag("10♠", "J♣");
        Drag("9♥", "J♣");
        Drag("9♥", "Tableau/cardbase5");
        Drag("K♥", "Tableau/cardbase5");
        Drag("9♥", "Foundation/cardbase0");
        Drag("A♠", "Foundation/cardbase0");
        Drag("2♠", "A♠");
        // 3♦ is the wrong suit on 2♠, and 3♠ is not its column's top card, so both are refused.
        Drag("3♦", "2♠");
        Drag("3♠", "2♠");

        Assert.Equal("+J♣|+8♣|-5♣ +3♠ +2♥|+10♠|+9♥|+K♥|", string.Join("|", Enumerable.Range(0, 7).Select(c => Col(ContainerType.TABLEAU, c))));
        Assert.Equal("+A♠ +2♠", Col(ContainerType.FOUNDATION, 0));
        Assert.EndsWith("+3♦", Col(ContainerType.DECK, 1));
    }

    [Fact]
    public void TimerStartsWithTheFirstMoveAndCumulativeVegasCarriesTheScore()
    {
        // The carried 30 less the 52 buy-in of the new game gives -22.
        Begin(("vegas", 1), ("vegas_cumulative", 1), ("vegas_cumulative_score", 30));
        TestWorld.RunFrames(120);
        Assert.Equal("00:00 SCORE: $-22 MOVE: 0", Status());

        // 150 frames at 60 per second are 2.5 s, shown as 00:02. The timer starts with this move.
        Tap("A♥", 150);

        Assert.Equal("00:02 SCORE: $-17 MOVE: 1", Status());
        // The stored cumulative score does not yet include this move's +5.
        Assert.Equal(-22, Prefs.Instance.GetInt("vegas_cumulative_score"));

        // The resumed game is not charged the buy-in again.
        Restart();
        Assert.Equal("00:02 SCORE: $-17 MOVE: 1", Status());
        Assert.Equal(-22, Prefs.Instance.GetInt("vegas_cumulative_score"));
    }

    [Theory]
    [InlineData(0, "150 200 300 200 250 250")]
    [InlineData(1, "$-47 $-47 $-42 $-47 $-47 $-47")]
    public void EachScoringMethodScoresTheMoves(int vegas, string scores)
    {
        // The starting score is -52 under Vegas and 0 otherwise. Under Vegas a card reaching a
        // foundation gains 5, and taking one back loses 5.
        Resume("/+9D +AS/|||/+10S|-4C +AH|+2H|+8S|+9H||", ("vegas", vegas), ("ingame_score", -52 * vegas));
        List<string> seen = new List<string>();
        // Drops the "SCORE: " prefix.
        Action record = () => seen.Add(Text("Score").Substring(7));

        Tap("A♠");
        record();
        Tap("9♦");
        record();
        Tap("A♥");
        record();
        Drag("A♠", "2♥");
        record();
        Drag("8♠", "9♦");
        record();
        Drag("8♠", "9♥");
        record();

        Assert.Equal(scores, string.Join(" ", seen));
    }

    [Fact]
    public void UndoTakesBackTheLastMoveWithItsReveal()
    {
        TestWorld.Launch();
        Tap("A♥");
        Tap("ButtonUndo");

        // Undo counts as a move of its own, so the count reaches 2.
        Assert.Equal("-K♦ -4♥ -7♣ -5♣ +A♥", Col(ContainerType.TABLEAU, 4));
        Assert.Equal("", Col(ContainerType.FOUNDATION, 0));
        Assert.EndsWith("SCORE: 0 MOVE: 2", Status());
    }

    [Fact]
    public void UndoRestoresTheTableAfterEachOperation()
    {
        GameView view = Begin(("draw_mode", 3)).gameView;
        Action<Action> undone = op =>
        {
            // The score is included so undo must restore it as well.
            string before = view.ToString() + Text("Score");
            op();
            Tap("ButtonUndo");
            Assert.Equal(before, view.ToString() + Text("Score"));
        };
        Action draw = () => Tap("Deck/cardbase0");

        undone(() => Tap("A♥"));
        undone(draw);
        draw();
        undone(() => Tap("9♦"));
        for (int i = 0; i < 7; i++)
        {
            draw();
        }
        undone(draw);
    }

    [Fact]
    public void HintShowsAMoveAutoHintRepeatsItAndADeadEndOffersNewGameOrReplay()
    {
        Game game = TestWorld.Launch();
        Tap("ButtonHint");
        Assert.True(game.gameView.isRunningHintAnimate);
        Prefs.Instance.SetBool("auto_hint", true);
        // The first hint has ended by now, and auto hint starts another within the next 320
        // frames.
        TestWorld.RunFrames(300);
        Assert.False(game.gameView.isRunningHintAnimate);
        TestWorld.RunFrames(320);
        Assert.True(game.gameView.isRunningHintAnimate);

        // With no stick and no video, the dead end offers only new game or replay.
        Resume(DeadEnd, ("ingame_magiccount", 0), ("magic_video", 0));
        Tap("ButtonHint");
        Assert.Equal("NO USEFUL MOVE DETECTED.|NEW GAME|REPLAY", Dialog<DialogTwoButtonsController>());
        // Either choice leaves a full tableau of 28 cards and no moves.
        Tap("ButtonRightY", 120);

        Assert.Null(Dialog<DialogTwoButtonsController>());
        Assert.Equal(28, Game.GetInstance().gameView[ContainerType.TABLEAU].Sum(c => c.Count));
        Assert.EndsWith("MOVE: 0", Status());
    }

    [Fact]
    public void MagicStickSendsABuriedCardHomeAndAVideoGivesAnother()
    {
        Game game = Resume(DeadEnd);
        Tap("ButtonMagicStick");
        Assert.Equal("USE MAGIC STICK TO DISCLOSE A POTENTIAL SOLUTION. USE IT NOW?|1", Dialog<DialogUseMagicController>());

        // The stick sends the buried A♦ home for 10 points.
        Tap("ButtonUseStick", 150);
        Assert.Equal("+A♦", Col(ContainerType.FOUNDATION, 0));
        Assert.EndsWith("SCORE: 10 MOVE: 1", Status());
        Assert.Equal("NO USEFUL MOVE DETECTED. WATCH A SHORT VIDEO TO GET A FREE MAGIC STICK.|0", Dialog<DialogUseMagicController>());

        // The video's stick is used at once, so A♣ goes home and the count stays 0. With nothing
        // left, the two-button dead end follows.
        Tap("ButtonStickVideo", 150);
        Assert.Equal("+A♣", Col(ContainerType.FOUNDATION, 1));
        Assert.Equal(0, game.magicStickCount);
        Assert.NotNull(Dialog<DialogTwoButtonsController>());
    }

    [Fact]
    public void AutoCollectWinsKeepsTheRecordsAndShowsTheResult()
    {
        Resume(Won);
        // On resume the button is hidden, and it appears after a move.
        Assert.Null(Find("ButtonAutoCollect"));
        Tap("Q♦");
        Tap("ButtonAutoCollect", 180);
        Assert.True(Game.GetInstance().gameView.isFinished);
        Tap("ButtonSkipCelebrate");

        // Moves are 6: Q♦ plus the five cards left (K♦, K♣, K♥, Q♠, K♠).
        Assert.Equal("6|00:00|4250600|4250600", Dialog<DialogGameResultController>());
        string[] keys = { "one_card_count_win", "one_card_best_score", "one_card_fewest_moves", "one_card_shortest_time", "win_steal_count", "win_count" };
        // After a first win, the best score equals this score and the fewest moves are 6.
        Assert.Equal(new[] { 1, 4250600, 6, 0, 1, 1 }, keys.Select(Prefs.Instance.GetInt));
    }

    [Fact]
    public void NextStartResumesTheSavedGameOrDealsANewOneAfterAWin()
    {
        GameView view = TestWorld.Launch().gameView;
        Tap("A♥");
        Drag("10♣", "J♦");
        TestWorld.RunFrames(120);
        string table = view.ToString() + Status();
        // A move writes the game to this file.
        Assert.True(File.Exists(Application.persistentDataPath + "/Gamedata/gamaplus.gd"));

        Restart();
        Assert.Equal(table, Game.GetInstance().gameView.ToString() + Status());

        Resume(Won);
        Tap("Q♦");
        Tap("ButtonAutoCollect", 180);
        // After a win the next start deals a new game instead of resuming.
        Restart();
        view = Game.GetInstance().gameView;
        Assert.Equal(28, view[ContainerType.TABLEAU].Sum(c => c.Count));
        Tap("Deck/cardbase0");
        table = view.ToString();
        Restart();
        Assert.Equal(table, Game.GetInstance().gameView.ToString());
    }

    [Fact]
    public void LeftHandModeMovesTheDeckTheFoundationsAndTheStick()
    {
        GameView view = Begin(("left_hand_mode", 1)).gameView;
        Assert.Equal(-0.95f, view.deckController.transform.localPosition.x, 3);
        Assert.Equal(-0.8f, view.foundationController.transform.position.x, 3);
        Assert.True(view.magicStickLeft.activeSelf && !view.magicStickRight.activeSelf);

        // The change applies live through the prefs, with no restart.
        Prefs.Instance.SetBool("left_hand_mode", false);

        Assert.Equal(5.4f, view.deckController.transform.localPosition.x, 3);
        Assert.Equal(-5.3f, view.foundationController.transform.position.x, 3);
        Assert.True(view.magicStickRight.activeSelf && !view.magicStickLeft.activeSelf);
        // The stock's top card follows the deck's base.
        Assert.Equal(Find("Deck/cardbase0").transform.position.x, Find("Q♣").transform.position.x, 3);
    }

    [Fact]
    public void GiftBoxAfterSixRevealsGivesDoubleCoinsByVideoAndTheWingBoxAStick()
    {
        Game game = TestWorld.Launch();
        Tap("A♥");
        Drag("10♣", "J♦");
        Tap("5♣");
        Drag("6♦", "7♣");
        Drag("Q♥", "K♣");
        // Five reveals show no gift box, and the sixth does.
        Assert.Null(Find("GiftBox"));
        Drag("8♦", "9♠");
        TestWorld.RunFrames(120);

        Tap("GiftBox");
        Assert.True(Find("Gift/GiftCoin(Clone)/GiftCoin/CoinsNumber/500").activeSelf);
        Assert.Null(Find("Gift/GiftCoin(Clone)/GiftCoin/CoinsNumber/200"));
        Tap("ButtonDoubleReward");
        // The 500-coin gift doubled by video gives 1000.
        Assert.Equal(1000, Prefs.Instance.GetInt("coin"));
        Assert.Null(Dialog<DialogGiftBox>());

        // Plays on in one-second steps until past 121 s, when the wing box is there.
        while (game.elapsedTime < 121)
        {
            TestWorld.RunFrames(60);
        }
        Tap("WingBox/Button");
        Tap("ButtonStickVideo");
        Assert.Equal(2, game.magicStickCount);
        Assert.Null(Find("WingBox"));
    }
}
