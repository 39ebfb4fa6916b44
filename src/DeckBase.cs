/*
 * Sets the banned and recycle sprites of the deck's DeckController. In common-theme mode both come
 * from built-in Resources, otherwise from the applied theme bundle.
 */
using UnityEngine;

[RequireComponent(typeof(DeckController))]
public class DeckBase : GameTheme.BaseChild
{
    [SerializeField] DeckController deckController;

    public override ThemeConfigType Type
    {
        // Declared as MainTheme, so OnUpdate reapplies this child only when the main theme
        // changes.
        get { return ThemeConfigType.MainTheme; }
    }

    public override void ApplyConfig()
    {
        if (GameTheme.instance.IsUseCommonTheme())
        {
            string banned = ThemePathUtils.GetCommonThemeResPath(ThemeChildType.DeckBaseBanned);
            string recycle = ThemePathUtils.GetCommonThemeResPath(ThemeChildType.DeckBaseRecycle);

            deckController.spriteBanned = Resources.Load<Sprite>(banned);
            deckController.spriteRecycle = Resources.Load<Sprite>(recycle);
        }
        else
        {
            deckController.spriteBanned = GetAsset<Sprite>(ThemeChildType.DeckBaseBanned);
            deckController.spriteRecycle = GetAsset<Sprite>(ThemeChildType.DeckBaseRecycle);
        }
    }
}
