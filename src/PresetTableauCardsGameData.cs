/*
 * Deals a fixed tableau from one of three preset strings, then puts every other card of the 52
 * face-down into the first stock column in a shuffled order. The shuffle is seeded with the preset
 * index, so one preset deals the same stock order each time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/**
 * “[symbol][abbreviated names of the card]|….” .
 * In the case below, symbols are + and - showing whether the card is face-up or face-down,
 * Abbreviated names are / =♦（D/iamonds）, ♣（C/lub）,♥（H/eart）, ♠（S/pade） + "A"(ace) or numbers.
 * e.g.  +AS ,  -KH
 */
[Serializable]
public class PresetTableauCardsGameData : BasicGameData
{
    /// <summary>
    /// Must be 0, 1 or 2 to index presetTableu.
    /// </summary>
    private int mPresetIndex = 0;
    
    // abbreviated card string joined with |
    private readonly string[] presetTableu = new string[]
    {
        "[+JD]|[-JS][+4C]|[-QS][-5H][+9S]|[-JC][-10S][-KC][+6D]|[-KD][-4H][-7C][-5C][+AH]|[-4D][-3C][-3H][-AC][-7D][+10C]|[-8H][-JH][-QD][-2H][-10H][-8D][+QH]",
        "[+4C]|[-3H][+KS]|[-JC][-AH][+3D]|[-6C][-3C][-JH][+6H]|[-6S][-4S][-AS][-AC][+5S]|[-10D][-7H][-2D][-8H][-2H][+KD]|[-7S][-JS][-JD][-9C][-9D][-10H][+5H]",
        "[+9S]|[-10H][+KH]|[-JC][-JD][+7C]|[-8S][-AS][-8H][+QC]|[-10S][-7D][-QH][-8D][+4D]|[-10D][-7S][-4H][-4S][-7H][+5D]|[-4C][-3C][-JH][-6C][-KS][-AH][+AD]",
    };
    
    public PresetTableauCardsGameData(int maxDrawCount, int presetIndex) : base(maxDrawCount)
    {
        this.mPresetIndex = presetIndex;
    }
    
    public int presetIndex
    {
        get { return mPresetIndex; }
    }
    
    public override void DealCards()
    {
        string data = presetTableu[mPresetIndex];
        bool[] usedMask = new bool[52];
        int unusedCount = 52;
        
        // cards[2] == Tableau
        List<CardModel>[] Tableau = cards[2];
        // cards[0] == Stock
        List<CardModel>[] Stock = cards[0];
        
        int startIndex = -1;
        int endIndex = -1;
        for (int i = 0; i < 7; i++)
        {
            // Each pass reads one bracketed card, searching past the previous ']' or past the '|'
            // that follows it.
            startIndex = data.IndexOf('[', endIndex + 1);
            endIndex = data.IndexOf(']', startIndex + 1);
            
            int cardValue;
            bool frontShown;
            CardModel.FromString(data.Substring(startIndex + 1, endIndex - startIndex - 1), out cardValue, out frontShown);
            usedMask[Mathf.Abs(cardValue)] = true;
            unusedCount--;
            // Id and value are the same number, e.g. "+JD" gives 10 * 4 + 0 = 40, which also marks
            // slot 40 in usedMask.
            Tableau[i].Add(new CardModel(Mathf.Abs(cardValue), cardValue, frontShown));
            
            // A '|' or the end of the string closes column i; otherwise i-- keeps the next card in
            // the same column. In "[+JD]|[-JS][+4C]", JD fills column 0, then JS and 4C both go to
            // column 1.
            if (endIndex >= data.Length - 1 || data[endIndex + 1] == '|')
            {
                endIndex++;
            }
            else
            {
                i--;
            }
        }
        
        // fill remained part
        int[] unusedIds = new int[unusedCount];
        
        unusedCount = 0;
        
        for (int i = 0; i < usedMask.Length; i++)
        {
            if (!usedMask[i])
            {
                unusedIds[unusedCount++] = i;
            }
        }
        
        // This reseeds UnityEngine.Random's shared state, which also affects later Random calls
        // elsewhere.
        Random.InitState(mPresetIndex);
        
        while (unusedCount > 0)
        {
            int k = Random.Range(0, unusedCount);
            
            Stock[0].Add(new CardModel(unusedIds[k], unusedIds[k], false));
            
            // Moving the last unused id into slot k removes the picked card in constant time, so
            // each remaining card is dealt once.
            unusedIds[k] = unusedIds[--unusedCount];
        }
    }
}
