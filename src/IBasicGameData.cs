using System.Collections.Generic;

/// <summary>
/// A dealt game as GameView loads it: the draw count and the cards of each container, as
/// [column][row].
/// </summary>
public interface IBasicGameData
{
    int drawCount { get; }

    List<CardModel>[] this[ContainerType container] { get; }
}
