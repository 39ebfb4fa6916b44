/// <summary>
/// The single assets inside a theme bundle that scene objects show; ThemePathUtils maps each to its
/// path in the bundle.
/// </summary>
public enum ThemeChildType
{
    Backdrop,
    CardBack,
    CardFace,
    StatusBarBg,
    NavigationBarGame,
    NavigationBarMode,
    NavigationBarHints,
    NavigationBarTheme,
    NavigationBarUndo,
    NavigationBarBg,
    AutoCollectButton,
    DeckBaseBanned,
    DeckBaseRecycle,
    Foundation,
    TableauBase,
    Font,
    FontConfig,
}
