/*
 * Shows the backdrop sprite. It scales the renderer so that the sprite's texture rect fills a 1080
 * by 1920 design area, whatever the sprite's pixel size.
 */
using UnityEngine;

public class Backdrop : GameTheme.SpriteChild
{
    public SpriteRenderer spriteRenderer;

    public override ThemeConfigType Type
    {
        get
        {
            return ThemeConfigType.Backdrop;
        }
    }

    public const float designed_width = 1080;
    public const float designed_height = 1920;

    public override void OnSpriteUpdate(Sprite sprite)
    {
        // Example: a 540×960 texture rect gives scale (2, 2); x and y are scaled separately, so
        // the aspect ratio is not kept.
        spriteRenderer.transform.localScale = new Vector2(designed_width / sprite.textureRect.width, designed_height / sprite.textureRect.height);
        spriteRenderer.sprite = sprite;
    }
}
