/*
 * Identifies a whole column in a container and ignores row, so cards at different rows of one
 * column map to equal values.
 */
using UnityEngine;

public struct ColumnPosition
{
	public ContainerType containerType;
	public int col;
	
	public ColumnPosition(ContainerType containerType, int col)
	{
		this.containerType = containerType;
		this.col = col;
	}
	
	/// <summary>
	/// Drops the row, so two positions in column 2 at rows 0 and 5 give equal ColumnPositions.
	/// </summary>
	public ColumnPosition(CardPosition cardPosition)
	{
		this.containerType = cardPosition.containerType;
		this.col = cardPosition.col;
	}

	public static bool operator == (ColumnPosition p1, ColumnPosition p2)
	{
		return p1.containerType == p2.containerType && p1.col == p2.col;
	}
	
	public static bool operator != (ColumnPosition p1, ColumnPosition p2)
	{
		return p1.containerType != p2.containerType || p1.col != p2.col;
	}
	
	public override string ToString()
	{
		return string.Format("[ColumnPosition] == {0},{1}", containerType, col);
	}

    public override bool Equals(object obj)
    {
        return base.Equals (obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode ();
    }
}
