// Stands in for com.jalmedex.card.util.AppUtil, the host's app utilities: install age and the Play
// Store page.
namespace AndroidHost
{
    [JavaClass("com.jalmedex.card.util.AppUtil")]
    public class AppUtil
    {
        /// <summary>
        /// Whole hours since the app was installed (the activity records the install time at the
        /// first start).
        /// </summary>
        public static int getAppInstallTimeHour(MainActivity context)
        {
            return (int)((MainActivity.CurrentTimeMillis() - context.installTime) / 3600000L);
        }

        public static void goToGooglePlayStore(MainActivity context)
        {
            Host.Print("open url " + HostSettings.GetString("playStoreUrl", string.Empty));
        }
    }
}
