using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The records page opened from the game menu: for draw 1 and draw 3 the games played and won,
/// best score, fewest moves, shortest time and time played, and the win streaks, as the game keeps
/// them in Prefs after each game. Each text holds its label with {0} where the value goes.
/// </summary>
public class InformationViewController : DialogController
{
    [Serializable]
    private class DrawModeTexts
    {
        public Text played;
        public Text won;
        public Text bestScore;
        public Text fewestMoves;
        public Text shortestTime;
        public Text timePlayed;
    }

    [SerializeField]
    private DrawModeTexts oneCard;

    [SerializeField]
    private DrawModeTexts threeCards;

    [SerializeField]
    private Text textWinStreak;

    [SerializeField]
    private Text textBestWinStreak;

    protected override void Start()
    {
        base.Start();
        ShowDrawMode(oneCard, Prefs.ONE_CARD_COUNT_ALL, Prefs.ONE_CARD_COUNT_WIN, Prefs.ONE_CARD_BEST_SCORE,
            Prefs.ONE_CARD_FEWEST_MOVES, Prefs.ONE_CARD_SHORTEST_TIME, Prefs.ONE_CARD_TIME_PLAYED);
        ShowDrawMode(threeCards, Prefs.THREE_CARDS_COUNT_ALL, Prefs.THREE_CARDS_COUNT_WIN, Prefs.THREE_CARDS_BEST_SCORE,
            Prefs.THREE_CARDS_FEWEST_MOVES, Prefs.THREE_CARDS_SHORTEST_TIME, Prefs.THREE_CARDS_TIME_PLAYED);
        Fill(textWinStreak, Prefs.Instance.GetInt(Prefs.WIN_STEAL_COUNT).ToString());
        Fill(textBestWinStreak, Prefs.Instance.GetInt(Prefs.WIN_STEAL_COUNT_BEST).ToString());
    }

    /// <summary>
    /// Fewest moves and shortest time stay at MAXNUM until the first win, and show "-" till then.
    /// Times are kept in seconds.
    /// </summary>
    private static void ShowDrawMode(DrawModeTexts texts, string playedKey, string wonKey, string scoreKey,
        string movesKey, string timeKey, string timePlayedKey)
    {
        Fill(texts.played, Prefs.Instance.GetInt(playedKey).ToString());
        Fill(texts.won, Prefs.Instance.GetInt(wonKey).ToString());
        Fill(texts.bestScore, Prefs.Instance.GetInt(scoreKey).ToString());
        int moves = Prefs.Instance.GetInt(movesKey);
        Fill(texts.fewestMoves, moves == Prefs.MAXNUM ? "-" : moves.ToString());
        int secs = Prefs.Instance.GetInt(timeKey);
        Fill(texts.shortestTime, secs == Prefs.MAXNUM ? "-" : FormatTime(secs));
        Fill(texts.timePlayed, FormatTime(Prefs.Instance.GetInt(timePlayedKey)));
    }

    private static void Fill(Text text, string value)
    {
        text.text = string.Format(text.text, value);
    }

    // As the status bar and the result dialog show times; minutes are not capped at 59.
    private static string FormatTime(int secs)
    {
        return string.Format("{0:D2}:{1:D2}", secs / 60, secs % 60);
    }
}
