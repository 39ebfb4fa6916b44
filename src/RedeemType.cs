/// <summary>
/// What a redeem code grants. The host names the type in its reply, and that name is parsed to
/// this enum, so the names must stay as the host writes them.
/// </summary>
public enum RedeemType
{
    coins,
    theme,
    backdrop,
    cardback,
    cardface,
}
