using System.Globalization;
using UnityEngine;

public class StringUtils
{
    /// <summary>
    /// Parses a hex colour as the theme configs write it: "#RRGGBB" or "#RRGGBBAA" (the '#' may be
    /// left out). Without an alpha part the colour is opaque, e.g. "#FF8000" is orange.
    /// </summary>
    public static Color ParseStr2Color(string str)
    {
        string hex = str.Trim().TrimStart('#');
        float r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
        float g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
        float b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
        float a = hex.Length >= 8 ? int.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) / 255f : 1f;
        return new Color(r, g, b, a);
    }

    /// <summary>
    /// Gives back the text of a configured string value, which is handed on as it is.
    /// </summary>
    public static string RetrieveString(string str)
    {
        return str;
    }
}
