// Stands in for the host's reporting classes: com.jalmedex.card.statistics.StatisticsUploader,
// com.jalmedex.card.uac.UACTracker and com.jalmedex.card.rating.FeedBackRequest. Each report is
// one printed line instead of a network upload.
namespace AndroidHost
{
    [JavaClass("com.jalmedex.card.statistics.StatisticsUploader")]
    public class StatisticsUploader
    {
        private static StatisticsUploader sInstance;

        public static StatisticsUploader getInstance(MainActivity context)
        {
            if (sInstance == null)
            {
                sInstance = new StatisticsUploader();
            }
            return sInstance;
        }

        /// <summary>
        /// Prints e.g. "host: statistics 101 solitaire_game_open object= entrance=5 tab=3 success=true".
        /// </summary>
        public void upload101Statistics(string operationCode, string statisticsObject, string entrance, string tabId, bool success)
        {
            Host.Print("statistics 101 " + operationCode + " object=" + statisticsObject + " entrance=" + entrance + " tab=" + tabId + " success=" + (success ? "true" : "false"));
        }

        public void upload103Statistics(string operationCode, string statisticsObject, int tabId)
        {
            Host.Print("statistics 103 " + operationCode + " object=" + statisticsObject + " tab=" + tabId);
        }

        public void upload103Statistics(string operationCode, string statisticsObject, int tabId, string entrance)
        {
            Host.Print("statistics 103 " + operationCode + " object=" + statisticsObject + " tab=" + tabId + " entrance=" + entrance);
        }
    }

    [JavaClass("com.jalmedex.card.uac.UACTracker")]
    public class UACTracker
    {
        public static void trackEvent(MainActivity context, string eventName)
        {
            Host.Print("uac " + eventName);
        }

        public static void trackEvent(MainActivity context, string eventName, int count)
        {
            Host.Print("uac " + eventName + " " + count);
        }
    }

    [JavaClass("com.jalmedex.card.rating.FeedBackRequest")]
    public class FeedBackRequest
    {
        public static void sendFeedBack(MainActivity context, string content)
        {
            Host.Print("feedback " + content);
        }
    }
}
