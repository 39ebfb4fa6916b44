/// <summary>
/// Source types of thumbnail entries other than the theme config types read from an item id.
/// </summary>
public class ConfigType
{
    /// <summary>
    /// A store module (a banner of the store page), not a theme item; item ids never give a
    /// negative config type.
    /// </summary>
    public const int Module = -1;
}
