/*
 * Puts the theme sprite on a SpriteRenderer or on a UI Image, and reapplies it when the main theme
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GeneralSpriteChild : GameTheme.SpriteChild
{
    [SerializeField]
    private Image image;
    [SerializeField]
    private SpriteRenderer renderer;

    public override ThemeConfigType Type
    {
        get { return ThemeConfigType.MainTheme; }
    }

    public override void OnSpriteUpdate(Sprite sprite)
    {
        // If both are assigned, the renderer wins and the image is left alone.
        if (renderer != null)
        {
            renderer.sprite = sprite;
        }
        else if (image != null)
        {
            image.sprite = sprite;
        }
    }
}
