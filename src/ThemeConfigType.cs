/// <summary>
/// The part of the table a theme item dresses. The values are what ThemeParser reads from an item
/// id: the two digits after the bundle digit, modulo 4 (the default theme 1000000 has type 00,
/// a main theme). The names are also the keys of the applied ids in the "GT" prefs.
/// </summary>
public enum ThemeConfigType
{
    Undefined = -1,
    MainTheme = 0,
    Backdrop = 1,
    CardFace = 2,
    CardBack = 3,
}
