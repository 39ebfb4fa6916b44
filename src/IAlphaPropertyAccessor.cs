using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads and writes the alpha of something drawn, for ActionRunAlphaChangeTo.
/// </summary>
public interface IAlphaPropertyAccessor
{
    float alpha { get; set; }
}

/// <summary>
/// The alpha of a UI Graphic's color (Text, Image, RawImage).
/// </summary>
public class UIGraphicAlphaAccessor : IAlphaPropertyAccessor
{
    private Graphic mGraphic;

    public UIGraphicAlphaAccessor(Graphic graphic)
    {
        mGraphic = graphic;
    }

    public float alpha
    {
        get { return mGraphic.color.a; }
        set
        {
            Color color = mGraphic.color;
            color.a = value;
            mGraphic.color = color;
        }
    }
}

public class UITextAlphaAccessor : UIGraphicAlphaAccessor
{
    public UITextAlphaAccessor(Text text) : base(text)
    {
    }
}

public class UIImageAlphaAccessor : UIGraphicAlphaAccessor
{
    public UIImageAlphaAccessor(Image image) : base(image)
    {
    }
}

public class UIRawImageAlphaAccessor : UIGraphicAlphaAccessor
{
    public UIRawImageAlphaAccessor(RawImage rawImage) : base(rawImage)
    {
    }
}
