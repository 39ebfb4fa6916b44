using UnityEngine;

public class DebugUtils
{
    /// <summary>
    /// Shows a developer message for the given number of seconds. The game has no on-screen
    /// console, so the message goes to the log with its duration.
    /// </summary>
    public static void ShowMsgForAWhile(string msg, float seconds)
    {
        Debug.Log(string.Format("{0} ({1}s)", msg, seconds));
    }
}
