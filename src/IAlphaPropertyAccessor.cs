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
/// The alpha of a Text's color.
/// </summary>
public class UITextAlphaAccessor : IAlphaPropertyAccessor
{
    private Text mText;

    public UITextAlphaAccessor(Text text)
    {
        mText = text;
    }

    public float alpha
    {
        get { return mText.color.a; }
        set
        {
            Color color = mText.color;
            color.a = value;
            mText.color = color;
        }
    }
}

/// <summary>
/// The alpha of an Image's color.
/// </summary>
public class UIImageAlphaAccessor : IAlphaPropertyAccessor
{
    private Image mImage;

    public UIImageAlphaAccessor(Image image)
    {
        mImage = image;
    }

    public float alpha
    {
        get { return mImage.color.a; }
        set
        {
            Color color = mImage.color;
            color.a = value;
            mImage.color = color;
        }
    }
}

/// <summary>
/// The alpha of a RawImage's color.
/// </summary>
public class UIRawImageAlphaAccessor : IAlphaPropertyAccessor
{
    private RawImage mRawImage;

    public UIRawImageAlphaAccessor(RawImage rawImage)
    {
        mRawImage = rawImage;
    }

    public float alpha
    {
        get { return mRawImage.color.a; }
        set
        {
            Color color = mRawImage.color;
            color.a = value;
            mRawImage.color = color;
        }
    }
}
