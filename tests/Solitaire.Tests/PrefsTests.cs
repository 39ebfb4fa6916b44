using System.Collections.Generic;
using Xunit;

public class PrefsTests
{
    [Fact]
    public void DefaultsAreWrittenOnceAndKeepPlayerData()
    {
        // A fresh world starts Prefs from its defaults.
        TestWorld.Fresh();
        Assert.Equal(1, Prefs.Instance.GetInt(Prefs.DRAW_MODE));
        Assert.True(Prefs.Instance.GetBool(Prefs.SOUND_EFFECT));
        Assert.Equal(1000000, Prefs.Instance.GetInt(Prefs.SELECTED_THEME));
        // The fewest-moves record starts at MAXNUM, so the first real count is lower.
        Assert.Equal(Prefs.MAXNUM, Prefs.Instance.GetInt(Prefs.ONE_CARD_FEWEST_MOVES));
        Assert.Equal(ScoringMethod.STANDARD, Prefs.Instance.GetScoringMethod());

        Prefs.Instance.SetInt(Prefs.DRAW_MODE, 3);
        // Dropping the singleton makes the next Instance reload from storage. Reading 3 proves the
        // write persisted and the defaults were not written again over it.
        TestWorld.ClearSingleton(typeof(Prefs), "sInstance");
        Assert.Equal(3, Prefs.Instance.GetInt(Prefs.DRAW_MODE));
    }

    [Fact]
    public void TypedValuesAndScoringMethod()
    {
        TestWorld.Fresh();
        var prefs = Prefs.Instance;
        prefs.SetBool(Prefs.VEGAS, true);
        Assert.Equal(ScoringMethod.VEGAS, prefs.GetScoringMethod());
        // With both flags set, cumulative Vegas wins over plain Vegas.
        prefs.SetBool(Prefs.VEGAS_CUMULATIVE, true);
        Assert.Equal(ScoringMethod.VEGAS_CUMULATIVE, prefs.GetScoringMethod());
        Assert.Equal(Prefs.HIGH_SCORE_VEGAS_CUMULATIVE, Prefs.GetBestScoreKey(ScoringMethod.VEGAS_CUMULATIVE));

        prefs.SetString(Prefs.MY_NAME, "Ann");
        Assert.Equal("Ann", prefs.GetString(Prefs.MY_NAME));
        // Missing keys answer 0, false and an empty JSON object.
        Assert.Equal(0, prefs.GetInt("no_such_key"));
        Assert.False(prefs.GetBool("no_such_key"));
        Assert.Equal("{}", prefs.GetJson("no_such_key").ToString());
    }

    [Fact]
    public void ListenersHearEachChangeOfTheirKey()
    {
        TestWorld.Fresh();
        var heard = new List<string>();
        // Reads the value inside the callback, so the new value must already be stored when
        // listeners run.
        System.Action<string> listener = key => heard.Add(key + "=" + Prefs.Instance.GetInt(key));
        Prefs.Instance.AddOnValueChangeListener(Prefs.WIN_COUNT, listener);

        Prefs.Instance.SetInt(Prefs.WIN_COUNT, 4);
        // A change to another key is not heard, and after removal a change of the same key is not
        // heard either.
        Prefs.Instance.SetInt(Prefs.GAME_COUNT, 9);
        Prefs.Instance.RemoveOnValueChangeListener(Prefs.WIN_COUNT, listener);
        Prefs.Instance.SetInt(Prefs.WIN_COUNT, 5);

        Assert.Equal(new[] { "win_count=4" }, heard);
    }
}
