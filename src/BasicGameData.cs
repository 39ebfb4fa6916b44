/*
 * Holds a card layout as three containers of columns, each column a CardModel list, reached
 * through indexers for one card, one column or a whole container. It also offers a search by card
 * id and an Equals that compares the layouts. The constructor sizes the outer array from
 * containerCount and fills it through InitEmptyContainers. Every column therefore exists and is
 * empty before a subclass's DealCards adds cards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class BasicGameData : IBasicGameData
{
	/// <summary>
	/// Indexed as [container][column][row], where the container index is the ContainerType value
	/// cast to int.
	/// </summary>
	protected List<CardModel>[][] cards;

	public BasicGameData(int drawCount)
	{
		this.drawCount = drawCount;
		this.cards = new List<CardModel>[this.containerCount][];

		InitEmptyContainers();
	}

	public int containerCount
	{
		get { return 3; }
	}

	public int drawCount
	{
		get;
		set;
	}

	/// <summary>
	/// Indices are not checked here, so a column or row outside the current lists throws from the
	/// array or list.
	/// </summary>
	public CardModel this[CardPosition position]
	{
		get { return cards[(int)position.containerType][position.col][position.row]; }
		set { cards[(int)position.containerType][position.col][position.row] = value; }
	}

	public List<CardModel> this[ColumnPosition position]
	{
		get { return cards[(int)position.containerType][position.col]; }
		set { cards[(int)position.containerType][position.col] = value; }
	}

	public List<CardModel>[] this[ContainerType container]
	{
		get { return cards[(int)container]; }
		set { cards[(int)container] = value; }
	}

	/// <summary>
	/// Scans containers, then columns, then rows, and returns the first card whose id matches. When
	/// no card matches it returns a default-constructed CardPosition.
	/// </summary>
	public CardPosition GetCardPositionById(int id)
	{
		for (int iContainer = 0; iContainer < cards.Length; iContainer++) {
			List<CardModel>[] columns = cards[iContainer];
			for (int iCol = 0; iCol < columns.Length; iCol++) {
				List<CardModel> col = columns[iCol];
				for (int iRow = 0; iRow < col.Count; iRow++) {
					if (id == col[iRow].id) {
						return new CardPosition((ContainerType)iContainer, iCol, iRow);
					}
				}
			}
		}
		return new CardPosition();
	}

	public abstract void DealCards();

	protected void InitEmptyContainers()
	{
		// Container index 0 gets 2 columns, 1 gets 4 and 2 gets 7, three entries to match
		// containerCount.
		int[] containerColumnCounts = new int[] { 2, 4, 7 };
		for (int i = 0; i < containerColumnCounts.Length; i++) {
			cards[i] = new List<CardModel>[containerColumnCounts[i]];
			for (int iCol = 0; iCol < containerColumnCounts[i]; iCol++) {
				cards[i][iCol] = new List<CardModel>();
			}
		}
	}

	public override bool Equals(object obj)
	{
		if (obj == null) {
			return false;
		}
		BasicGameData gameData = obj as BasicGameData;
		if (gameData == null) {
			return false;
		}
		// Only card lists are compared: column by column, first by count and then card by card
		// with CardModel.Equals. drawCount plays no part, and the other object needs at least as
		// many columns per container.
		for (int iCont = 0; iCont < containerCount; iCont++) {
			ContainerType cont = (ContainerType)iCont;
			for (int iCol = 0; iCol < this[cont].Length; iCol++) {
				List<CardModel> col1 = this[cont][iCol];
				List<CardModel> col2 = gameData[cont][iCol];
				if (col1.Count != col2.Count)
					return false;
				for (int iRow = 0; iRow < col1.Count; iRow++) {
					if (!col1[iRow].Equals(col2[iRow])) {
						return false;
					}
				}
			}
		}
		return true;
	}
}
