/*
 * Supplies a card's face sprite. It overrides the asset path so that each card loads its own image
 * file inside the theme's card-face folder, then passes the sprite to the CardController.
 */
using UnityEngine;
using System;
using System.IO;

[RequireComponent(typeof(CardController))]
public class CardFace : GameTheme.SpriteChild
{
    /// <summary>
    /// Indexed by the integer value of CardModel.Suit, so the enum order must match this array.
    /// </summary>
    private static readonly char[] suitNames = new char[] { 'd', 'c', 'h', 's' };

    public CardController cardController;

    public override ThemeConfigType Type
    {
        get { return ThemeConfigType.CardFace; }
    }

    /// <summary>
    /// 获取当前卡面名称
    /// </summary>
    private string GetFrontSpriteName(int cardNumber, CardModel.Suit suit)
    {
        // cardNumber is zero-based; e.g. cardNumber 0 with suit index 2 gives "card_1h.png".
        return "card_" + (cardNumber + 1) + suitNames[(int)suit] + ".png";
    }

    protected override string GetAssetPath(ThemeChildType childType)
    {
        // The card's file name is appended to the base path for this child type.
        return Path.Combine(base.GetAssetPath(childType), GetFrontSpriteName(cardController.data.cardNumber, cardController.data.suit));
    }

    public override void OnSpriteUpdate(Sprite sprite)
    {
        cardController.frontSprite = sprite;
    }
}
