/*
 * Models one playing card as an id plus a single signed integer: the sign says whether the face is
 * up, and the magnitude minus one packs suit and rank. Suit, rank, colour and text form are
 * derived from that integer on each read, so flipping a card only changes its sign. FromString
 * turns text such as "+10C" into the value and face flag that the constructor expects.
 */
using System;
using UnityEngine;

[Serializable]
public class CardModel : ICloneable
{
    public enum Suit
    {
        DIAMOND = 0,
        CLUB,
        HEART,
        SPADE
    }
    
    public enum SuitColor
    {
        BLACK = 0,
        RED
    }
    
    /// <summary>
    /// Indexed by Suit, so the order must match the enum; suitSigns is used for output and
    /// suitChars for parsing.
    /// </summary>
    private static readonly char[] suitSigns = new char[] { '♦', '♣', '♥', '♠' };
    private static readonly char[] suitChars = new char[] { 'D', 'C', 'H', 'S' };
    /// <summary>
    /// Indexed by cardNumber 0 to 12, ace first.
    /// </summary>
    private static readonly string[] numberStrs = new string[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

    private int mId;
    
    // 正面= >0  背面=<0  |value| - 1 = suit + cardNumber * 4
    // 12 means 3 of ♠（Spades）： (12-1)%4=3, (12-1)/4=2
    private int mCardValue;
    
    public CardModel(int id, int value, bool frontShown)
    {
        this.mId = id;
        // Adding one keeps value 0 away from zero so its sign stays readable: value 0 face-down is
        // stored as -1, which reads back as DIAMOND and "A".
        this.mCardValue = frontShown ? value + 1 : -value - 1;
    }
    
    public int id
    {
        get { return mId; }
    }
    
    public static SuitColor GetSuitColor(Suit suit)
    {
        // Even suits map to RED and odd suits to BLACK: DIAMOND 0 gives 1 (RED), CLUB 1 gives 0
        // (BLACK).
        return (SuitColor)((1 - (int)suit % 2));
    }

    public bool frontIsShown
    {
        get { return mCardValue > 0; }
        // Only the sign changes, so suit and rank survive a flip.
        set { mCardValue = value ? Mathf.Abs(mCardValue) : -Mathf.Abs(mCardValue); }
    }
    
    public Suit suit
    {
        get { return (Suit)((Mathf.Abs(mCardValue) - 1) % 4); }
    }
    
    public int cardNumber
    {
        get { return (Mathf.Abs(mCardValue) - 1) / 4; }
    }
    
    public SuitColor suitColor
    {
        get
        {
            return GetSuitColor(this.suit);
        }
    }
    
    public object Clone()
    {
        return base.MemberwiseClone();
    }
    
    public override bool Equals(object obj)
    {
        if (null == obj)
        {
            return false;
        }
        
        CardModel card = obj as CardModel;
        
        if (null != card)
        {
            // Compares the stored signed value, so the id is ignored and the same card face-up and
            // face-down are not equal.
            return card.mCardValue == this.mCardValue;
        }
        
        return false;
    }

    public override string ToString()
    {
        return (frontIsShown ? '+' : '-') + numberStrs[cardNumber] + suitSigns[(int)suit];
    }
    
    public static void FromString(string str, out int value, out bool frontShown)
    {
        char lastChar = str[str.Length - 1];
        frontShown = str[0] == '+';
        
        int cardNumber = Array.IndexOf(numberStrs, str.Substring(1, str.Length - 2));
        // Example: "+10C" gives rank index 9 and suit index 1, so value = 1 + 9 * 4 = 37.
        value = Array.IndexOf(suitChars, lastChar) + Mathf.Abs(cardNumber) * suitChars.Length;
    }
    
    public string GetName()
    {
        // The suit sign comes first and no face marker is added, e.g. "♠3".
        return suitSigns[(int)suit] + numberStrs[cardNumber];
    }
}
