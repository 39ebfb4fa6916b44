/*
 * Describes the player actions kept on the saved operation stack. An Operation pairs a Type with
 * an untyped payload; MoveData holds a source and target card position, and DrawData holds a draw
 * count.
 */
using System;
using UnityEngine;

[Serializable]
public class Operation
{
    public enum Type
    {
        CONCAT = 0,
        CONCAT_REVEAL,
        DRAW
    }

    private Type mType;
    /// <summary>
    /// Typed as object, so any payload can be stored; it must be serializable for the stack to be
    /// written by BinaryFormatter.
    /// </summary>
    private object mData;


    public Operation(Type type, object data)
	{
        this.mType = type;
        this.mData = data;
    }

    public Type type
    {
        get { return mType; }
    }

    public object data
    {
        get { return mData; }
    }

    public override string ToString()
	{
		return string.Format("[Operation: type={0}, data={1}]", this.type, this.data);
	}
}

[Serializable]
public class MoveData
{
    private CardPosition mFromPosition;
    private CardPosition mToPosition;

    /// <summary>
    /// Positions are structs, so the stored copies do not follow later changes to the caller's
    /// variables.
    /// </summary>
    public MoveData(CardPosition fromPosition, CardPosition toPosition)
	{
        this.mFromPosition = fromPosition;
        this.mToPosition = toPosition;
    }

    public CardPosition fromPosition
    {
        get { return mFromPosition; }
    }


    public CardPosition toPosition
    {
        get { return mToPosition; }
    }

    public override string ToString()
	{
		return string.Format("[Move Cards: from = {0},{1},{2} to = {3},{4},{5}]", 
		                     fromPosition.containerType, fromPosition.col, fromPosition.row,
		                     toPosition.containerType, toPosition.col, toPosition.row);
	}
}

[Serializable]
public class DrawData 
{
    private int mDrawCount;

    public DrawData(int drawCount)
	{
        this.mDrawCount = drawCount;
    }

    public int drawCount
    {
        get { return mDrawCount; }
    }

    public override string ToString()
	{
		return string.Format("[Draw Cards: drawCount = {0}]", drawCount);
	}
}
