using System.Collections.Generic;
using Xunit;

public class RulesTests
{
    [Fact]
    public void TimerCountsWholeSecondsOnlyWhileStarted()
    {
        var seconds = new List<float>();
        var timer = new Timer();
        timer.onSecChanged = t => seconds.Add(t.elapsedTime);

        // Before StartTimer, deltas are ignored.
        timer.InjectTimeDelta(5f);
        Assert.Equal(0f, timer.elapsedTime);

        timer.StartTimer();
        // 150 frames of 1/60 s make 2.5 s: two whole-second callbacks. Float sums explain the
        // range check.
        for (int frame = 0; frame < 150; frame++)
        {
            timer.InjectTimeDelta(1f / 60f);
        }
        Assert.Equal(2, seconds.Count);
        Assert.InRange(timer.elapsedTime, 2.49f, 2.51f);

        timer.StopTimer();
        // After stop and reset, elapsed time is 0, and deltas stay ignored until the timer starts
        // again. No callbacks fire.
        timer.InjectTimeDelta(3f);
        timer.ResetTimer();
        timer.InjectTimeDelta(3f);
        Assert.Equal(0f, timer.elapsedTime);
        Assert.Equal(2, seconds.Count);
    }

    [Fact]
    public void OwnedItemsAreKeptInPrefsAndHeardByItsListeners()
    {
        TestWorld.Fresh();
        int heard = 0;
        Prefs.Instance.AddOnValueChangeListener(Prefs.OWNED_ITEMS, key => heard++);

        // Item 1000000 is owned from a fresh start.
        Assert.Equal(1, OwnedItems.GetInstance().GetOwnedCount(1000000));
        Assert.Equal(0, OwnedItems.GetInstance().GetOwnedCount(1010003));
        OwnedItems.GetInstance().SetOwnedCount(1010003, 2);
        OwnedItems.GetInstance().OutputToPrefs();

        // The set and the write together give the listener a single change.
        Assert.Equal(1, heard);
        // Reloading from prefs shows the written count kept along with the default item.
        TestWorld.ClearSingleton(typeof(OwnedItems), "sInstance");
        Assert.Equal(2, OwnedItems.GetInstance().GetOwnedCount(1010003));
        Assert.Equal(1, OwnedItems.GetInstance().GetOwnedCount(1000000));
    }
}
