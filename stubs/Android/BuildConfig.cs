// Stands in for the app module's generated Java classes and its Application class:
// com.jalmedex.card.solitairefree.BuildConfig, R$mipmap and GameApplication (values from the
// host settings).
namespace AndroidHost
{
    [JavaClass("com.jalmedex.card.solitairefree.BuildConfig")]
    public class BuildConfig
    {
        public static int VERSION_CODE
        {
            get { return HostSettings.GetInt("versionCode", 1); }
        }

        public static string VERSION_NAME
        {
            get { return HostSettings.GetString("versionName", "1.0"); }
        }

        public static bool FORCE_ENABLE_GOLDEN_FINGER_FOR_EVEN_VERSION
        {
            get { return HostSettings.GetBool("forceEnableGoldenFinger", false); }
        }
    }

    [JavaClass("com.jalmedex.card.solitairefree.R$mipmap")]
    public class RMipmap
    {
        public static int ic_launcher = 0x7f0c0000;

        /// <summary>
        /// The launcher icon's PNG bytes (a small plain image), opened by Resources.openRawResource.
        /// </summary>
        internal const string IC_LAUNCHER_PNG = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAYAAACp8Z5+AAAAEklEQVR4nGOQq7D5j4wZSBcAAMlZHRHzl2HvAAAAAElFTkSuQmCC";
    }

    [JavaClass("com.jalmedex.card.solitairefree.GameApplication")]
    public class GameApplication
    {
        private static bool sRewardCoinsLoaded = false;
        private static int sRewardCoinsOnEnter;

        /// <summary>
        /// Coins the player earned outside the game (mini-window reward video), waiting to be
        /// granted on enter: from the settings (default 0); a test may set it.
        /// </summary>
        public static int rewardCoinsOnEnter
        {
            get
            {
                if (!sRewardCoinsLoaded)
                {
                    sRewardCoinsOnEnter = HostSettings.GetInt("rewardCoinsOnEnter", 0);
                    sRewardCoinsLoaded = true;
                }
                return sRewardCoinsOnEnter;
            }
            set
            {
                sRewardCoinsOnEnter = value;
                sRewardCoinsLoaded = true;
            }
        }

        public static int getRewardCoinsOnEnter()
        {
            return rewardCoinsOnEnter;
        }

        public static void addRewardCoinsOnEnter(int coins)
        {
            rewardCoinsOnEnter += coins;
        }
    }
}
