/// <summary>
/// The three card containers of the table. The values index the container arrays of
/// BasicGameData and GameView, whose column counts are 2, 4 and 7 in this order, and GameView
/// finds the base objects "Deck", "Foundation" and "Tableau" by the same order.
/// </summary>
public enum ContainerType
{
    /// <summary>
    /// Column 0 is the stock, column 1 the drawn cards.
    /// </summary>
    DECK,
    FOUNDATION,
    TABLEAU,
}
