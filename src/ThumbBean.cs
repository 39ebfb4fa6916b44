/// <summary>
/// Thumbnail data with id, version and preview URL; the source type, net or local, is set by the
/// constructor and read through SourceType.
/// </summary>
public class ThumbBean
{
    public const int TYPE_SOURCE_NET = 1;

    public const int TYPE_SOURCE_LOCAL = 2;

    public string id;
    public int version;
    public string previewUrl;
    private int mSourceType = TYPE_SOURCE_LOCAL;

    public int SourceType { get { return mSourceType; } }

    public ThumbBean(int sourceType)
    {
        mSourceType = sourceType;
    }
}
