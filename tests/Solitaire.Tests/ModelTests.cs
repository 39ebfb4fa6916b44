using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class ModelTests
{
    /// <summary>
    /// Collects every card in enum order of containers, then column order, so two layouts can be
    /// compared card by card.
    /// </summary>
    private static List<CardModel> AllCards(BasicGameData data)
    {
        var all = new List<CardModel>();
        foreach (ContainerType container in Enum.GetValues(typeof(ContainerType)))
        {
            foreach (var column in data[container])
            {
                all.AddRange(column);
            }
        }
        return all;
    }

    private static void AssertKlondikeLayout(BasicGameData data)
    {
        // 52 distinct ids means each card was dealt exactly once across all containers.
        Assert.Equal(52, AllCards(data).Select(c => c.id).Distinct().Count());
        var tableau = data[ContainerType.TABLEAU];
        // Column c holds c + 1 cards and only its last card is face up.
        for (int col = 0; col < 7; col++)
        {
            Assert.Equal(col + 1, tableau[col].Count);
            for (int row = 0; row <= col; row++)
            {
                Assert.Equal(row == col, tableau[col][row].frontIsShown);
            }
        }
        // The stock (column 0) keeps the other 52 - 28 = 24 cards face down, and the waste (column
        // 1) starts empty.
        var stock = data[ContainerType.DECK];
        Assert.Equal(24, stock[0].Count);
        Assert.Empty(stock[1]);
        Assert.All(stock[0], c => Assert.False(c.frontIsShown));
        Assert.All(data[ContainerType.FOUNDATION], Assert.Empty);
    }

    [Fact]
    public void NumberedDealIsAKlondikeLayoutRepeatedForTheSameNumber()
    {
        // The same game number must deal the same order, and a different number must deal a
        // different one.
        var first = new NumberedBasicGameData(1, 4711);
        first.DealCards();
        var again = new NumberedBasicGameData(1, 4711);
        again.DealCards();
        var other = new NumberedBasicGameData(1, 4712);
        other.DealCards();

        AssertKlondikeLayout(first);
        // Compared by print, so both the card and its face state must match.
        Assert.Equal(AllCards(first).Select(c => c.ToString()), AllCards(again).Select(c => c.ToString()));
        Assert.NotEqual(AllCards(first).Select(c => c.id), AllCards(other).Select(c => c.id));
    }

    [Theory]
    [InlineData(0, "+J♦", "+Q♥")]
    [InlineData(1, "+4♣", "+5♥")]
    [InlineData(2, "+9♠", "+A♦")]
    public void PresetDealsLayTheirTableauAndFillTheStock(int preset, string firstTop, string lastTop)
    {
        // The arguments are the draw count, checked below, and the preset index.
        var data = new PresetTableauCardsGameData(3, preset);
        data.DealCards();

        AssertKlondikeLayout(data);
        var tableau = data[ContainerType.TABLEAU];
        Assert.Equal(firstTop, tableau[0][0].ToString());
        Assert.Equal(lastTop, tableau[6][6].ToString());
        Assert.Equal(3, data.drawCount);
    }

    [Fact]
    public void DailyGameNumberFollowsTheDaysSinceTheStart()
    {
        TestWorld.Fresh();
        // Loads only when nothing is loaded yet, so a selector already filled in this process is
        // reused.
        if (CardDistributionSelector.GetCapacity() == 0)
        {
            CardDistributionSelector.Load();
        }
        int capacity = CardDistributionSelector.GetCapacity();
        // Over 10, so the offsets 5 and 3 below do not wrap.
        Assert.True(capacity > 10);

        // The daily number is the game number at (days since start) modulo capacity. For example,
        // capacity + 3 days gives index 3, and one day before start wraps to capacity - 1.
        var start = new DateTime(2017, 8, 1, 18, 30, 0);
        Assert.Equal(CardDistributionSelector.GetGameNumber(0), CardDistributionSelector.GetDistributionValue(start));
        Assert.Equal(CardDistributionSelector.GetGameNumber(5), CardDistributionSelector.GetDistributionValue(start.AddDays(5)));
        Assert.Equal(CardDistributionSelector.GetGameNumber(3), CardDistributionSelector.GetDistributionValue(start.AddDays(capacity + 3)));
        Assert.Equal(CardDistributionSelector.GetGameNumber(capacity - 1), CardDistributionSelector.GetDistributionValue(start.AddDays(-1)));
        Assert.Equal(CardDistributionSelector.GetGameNumber(0), CardDistributionSelector.GetDistributionValue(start.AddDays(-capacity)));
    }

    [Fact]
    public void SavedGameIsReadBack()
    {
        // Saver and reader share the fresh folder, so the reader sees only what was written here.
        string dir = TestWorld.Fresh();
        var data = new NumberedBasicGameData(3, 99);
        data.DealCards();
        var operations = new Stack<Operation>();
        operations.Push(new Operation(Operation.Type.DRAW, 3));

        var saver = new CardHistorySaver { PLATFORMPATH = dir };
        saver.GetData();
        saver.ChangeGamaData(data);
        saver.ChangeData(operations, null);

        var reader = new CardHistorySaver { PLATFORMPATH = dir };
        // A new saver reads from disk, not from the first saver's memory.
        var read = (NumberedBasicGameData)reader.GetGameData();
        Assert.Equal(99, read.gameNumber);
        Assert.Equal(3, read.drawCount);
        Assert.Equal(AllCards(data).Select(c => c.ToString()), AllCards(read).Select(c => c.ToString()));
        Assert.Equal(Operation.Type.DRAW, reader.GetOperations().Peek().type);

        // Clear removes the saved game, so a later saver finds no data.
        reader.Clear();
        Assert.Null(new CardHistorySaver { PLATFORMPATH = dir }.GetData());
    }
}
