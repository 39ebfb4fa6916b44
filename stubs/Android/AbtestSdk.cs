// Stands in for com.jalmedex.card.outside.AbtestSdk, the host's A/B-test switches (values from the
// host settings, "abtest" section).
namespace AndroidHost
{
    [JavaClass("com.jalmedex.card.outside.AbtestSdk")]
    public class AbtestSdk
    {
        /// <summary>
        /// Comma-separated backdrop ids by win order ("3,5,9"), or null when the test gives none.
        /// </summary>
        public static string getWinnableBackdrops(MainActivity context)
        {
            return HostSettings.GetString("abtest.winnableBackdrops", null);
        }

        public static bool getAutoCollectInterstitialSwitch(MainActivity context)
        {
            return HostSettings.GetBool("abtest.autoCollectInterstitialSwitch", false);
        }

        public static bool getGiftboxSwitch(MainActivity context)
        {
            return HostSettings.GetBool("abtest.giftboxSwitch", false);
        }
    }
}
