/// <summary>
/// Reasons for spending coins, reported as the tab of the coin change statistics.
/// </summary>
public class RedeemReason
{
    public const int Unlock_Theme = StatCode.TAB_COINS_CHANGE_BUY_THEME;
}
