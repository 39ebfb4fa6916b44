/*
 * Identifies a card slot by container, column and row, with value equality over all three fields.
 */
using System;
using UnityEngine;

[Serializable]
public struct CardPosition 
{
	public ContainerType containerType;
	public int col;
	public int row;
	
	public CardPosition(ContainerType containerType, int col, int row)
	{
		this.containerType = containerType;
		this.col = col;
		this.row = row;
	}
	
	public static bool operator == (CardPosition p1, CardPosition p2)
	{
		if ((p1 == null && p2 != null) || (p1 != null && p2 == null))
		{
			return false;
		}

		if (p1 == null && p2 == null)
		{
			return true;
		}
		
		// Two positions are equal only when container, column and row all match.
		return p1.containerType == p2.containerType && p1.col == p2.col && p1.row == p2.row;
	}
	
	public static bool operator != (CardPosition p1, CardPosition p2)
	{
		return !(p1 == p2);
	}
    
	public override string ToString()
	{
		return string.Format("[CardPosition] == {0},{1},{2}", containerType, col, row);
	}
	
    public override bool Equals(object obj)
    {
        // ValueType's base Equals also compares field values, so it agrees with the == operator.
        return base.Equals (obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode ();
    }
}
