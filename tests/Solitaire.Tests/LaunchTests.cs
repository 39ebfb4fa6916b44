using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LaunchTests
{
    private static List<DialogController> Dialogs()
    {
        // The manager is found in the scene rather than through its Instance.
        return Object.FindObjectOfType<DialogManager>().dialogs;
    }

    [Fact]
    public void FirstLaunchDealsTheTableAndOffersTheDailyReward()
    {
        GameView view = TestWorld.Launch().gameView;

        List<CardModel>[] tableau = view[ContainerType.TABLEAU];
        // The seven columns hold 1 to 7 cards, and only the last card of each is face up.
        for (int col = 0; col < 7; col++)
        {
            Assert.Equal(col + 1, tableau[col].Count);
            for (int row = 0; row <= col; row++)
            {
                Assert.Equal(row == col, tableau[col][row].frontIsShown);
            }
        }
        // 52 cards less the 28 in the tableau leaves 24 in the stock; the waste starts empty.
        Assert.Equal(24, view[ContainerType.DECK][0].Count);
        Assert.Empty(view[ContainerType.DECK][1]);
        Assert.Equal("00:00", GameObject.Find("StatusBar/Time").GetComponent<Text>().text);
        Assert.Equal("SCORE: 0", GameObject.Find("StatusBar/Score").GetComponent<Text>().text);
        Assert.Equal("MOVE: 0", GameObject.Find("StatusBar/Moves").GetComponent<Text>().text);
        Assert.Contains(Dialogs(), d => d is DialogDailyReward);
    }

    [Fact]
    public void CoinsWaitingAtTheHostAreShownOnLaunch()
    {
        // 500 coins wait at the host. They are shown in a dialog and the host's count drops to 0,
        // so they are not paid twice.
        TestWorld.Launch(500);

        Assert.Contains(Dialogs(), d => d is DialogGotCoinsController);
        Assert.Equal(0, AndroidHost.GameApplication.rewardCoinsOnEnter);
    }
}
