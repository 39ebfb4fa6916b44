using System;

public class DateTimeUtils
{
    private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Local time of a Unix timestamp in seconds.
    /// </summary>
    public static DateTime TimestampToDateTime(int timestamp)
    {
        return UNIX_EPOCH.AddSeconds(timestamp).ToLocalTime();
    }

    /// <summary>
    /// Unix timestamp in whole seconds of a time; a time without a kind is taken as local.
    /// </summary>
    public static int DateTimeToTimestamp(DateTime time)
    {
        return (int)(time.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
    }

    /// <summary>
    /// Local time of a Java timestamp, in milliseconds since the Unix epoch.
    /// </summary>
    public static DateTime JavaTimeStampToDateTime(long javaTimeStamp)
    {
        return UNIX_EPOCH.AddMilliseconds(javaTimeStamp).ToLocalTime();
    }

    /// <summary>
    /// True when both times fall on the same calendar day; the time of day is ignored.
    /// </summary>
    public static bool IsSameDate(DateTime a, DateTime b)
    {
        return a.Year == b.Year && a.Month == b.Month && a.Day == b.Day;
    }
}
