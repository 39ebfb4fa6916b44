using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Vertical colour gradient over a UI text or image: topColor at its top edge fading to
/// bottomColor at its bottom edge. ThemeFont sets the colours from the theme's font config and
/// turns the effect off for themes without a gradient.
/// </summary>
public class Gradient : BaseMeshEffect
{
    public Color topColor = Color.white;
    public Color bottomColor = Color.black;
}
