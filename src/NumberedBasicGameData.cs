/*
 * Deals a layout fully determined by the game number: seven tableau columns of one to seven cards,
 * with the rest going to the first deck column. The last card of each tableau column is turned
 * face up. PutCardsInFoundations instead fills four foundation columns with all 52 ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class NumberedBasicGameData : BasicGameData
{
	protected int mGameNumber;

	public NumberedBasicGameData(int maxDrawCount, int gameNumber)
		: base(maxDrawCount)
	{
		this.mGameNumber = gameNumber;
	}

	public int gameNumber
	{
		get { return mGameNumber; }
	}

	public override void DealCards()
	{
		int restCardCount = 52;
		int[] cardIds = new int[52];
		for (int i = 0; i < 52; i++) {
			cardIds[i] = i;
		}
		// Seeding Unity's global generator with gameNumber makes the same number give the same
		// deal.
		UnityEngine.Random.InitState(gameNumber);
		List<CardModel>[] tableauCards = cards[(int)ContainerType.TABLEAU];
		List<CardModel>[] stackCards = cards[(int)ContainerType.DECK];
		for (int iCol = 0; iCol < 7; iCol++) {
			for (int iRow = 0; iRow < (iCol + 1); iRow++) {
				// Draws without repeats: the picked slot takes the last unused id and the range
				// shrinks. For example, with 52 left and chosen 10, cardIds[10] takes cardIds[51]
				// and 51 remain.
				int chosen = UnityEngine.Random.Range(0, restCardCount);
				tableauCards[iCol].Add(new CardModel(cardIds[chosen], cardIds[chosen], false));
				cardIds[chosen] = cardIds[--restCardCount];
			}
		}
		// The tableau took 1 + 2 + ... + 7 = 28 cards, so 24 go to the deck.
		while (restCardCount > 0) {
			int chosen = UnityEngine.Random.Range(0, restCardCount);
			stackCards[0].Add(new CardModel(cardIds[chosen], cardIds[chosen], false));
			cardIds[chosen] = cardIds[--restCardCount];
		}
		for (int col = 0; col < 7; col++) {
			// Column col holds col + 1 cards, so row col is its last card.
			tableauCards[col][col].frontIsShown = true;
		}
	}

	public void PutCardsInFoundations()
	{
		var foundations = cards[(int)ContainerType.FOUNDATION];
		for (int iCol = 0; iCol < 4; iCol++) {
			// Column iCol gets ids iCol, iCol+4, ..., iCol+48, all face up; for example, column 1
			// gets 1, 5, ..., 49. Existing cards are not cleared.
			for (int face = 0; face < 13; ++face)
				foundations[iCol].Add(new CardModel(iCol + face * 4, iCol + face * 4, true));
		}
	}
}
