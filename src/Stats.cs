/// <summary>
/// Statistics values that are reported as tabs.
/// </summary>
public class Stats
{
    /// <summary>
    /// Where gained coins come from, reported as the tab of the coin change statistics.
    /// </summary>
    public enum CoinsGainedSpecificType
    {
        s_Subscription = StatCode.TAB_GAIN_COINS_VIP,
    }
}
