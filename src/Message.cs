using UnityEngine;

/// <summary>
/// A Message from Android. Must Match @{MainActivity.java#GpHelper}
/// </summary>
public class Message {
    public int what; //msg identify
    public int arg1; // .0 purchased index
    public int arg2; // .0 purchase?
    public string extra; // .0 purchase sku

    /// <summary>
    /// Fields are matched by JSON key name. Keys absent from msgString leave 0 or null.
    /// </summary>
    public static Message Obtain (string msgString) {
        return JsonUtility.FromJson<Message>(msgString);
    }
}
