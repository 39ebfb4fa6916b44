// Stands in for com.unity3d.player.UnityPlayer, the Java class through which the game reaches the
// Android activity (UnityPlayer.currentActivity).
namespace AndroidHost
{
    [JavaClass("com.unity3d.player.UnityPlayer")]
    public class UnityPlayer
    {
        private static MainActivity sActivity;

        /// <summary>
        /// The game's activity, created at the first request as the app process starts it.
        /// </summary>
        public static MainActivity currentActivity
        {
            get
            {
                if (sActivity == null)
                {
                    sActivity = new MainActivity();
                }
                return sActivity;
            }
        }
    }
}
