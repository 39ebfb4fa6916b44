// Stands in for what the Android host does outside the game: prints the actions a device would
// show (toasts, opened URLs, statistics) one line each, and sends replies to the game as Unity
// messages on the next frame, as UnityPlayer.UnitySendMessage does.
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace AndroidHost
{
    public static class Host
    {
        public const string PREFIX = "host: ";

        private static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>
        /// One line on standard output, e.g. "host: toast Thanks for your comments."; line breaks
        /// inside are written as \n so that it stays one line.
        /// </summary>
        public static void Print(string line)
        {
            Console.Out.WriteLine(PREFIX + line.Replace("\r", "\\r").Replace("\n", "\\n"));
        }

        /// <summary>
        /// Calls methodName(value) on every component of the active object objectName at the start
        /// of the next frame; nothing happens if no such object is active then.
        /// </summary>
        public static void SendToUnity(string objectName, string methodName, string value)
        {
            EngineLoop.Post(() =>
            {
                GameObject receiver = GameObject.Find(objectName);
                if (receiver == null)
                {
                    Debug.LogWarning("SendMessage: object " + objectName + " not found for " + methodName);
                    return;
                }
                receiver.SendMessage(methodName, value);
            });
        }

        /// <summary>
        /// The message the game's Message.Obtain reads: {"what":..,"arg1":..,"arg2":..,"extra":..}.
        /// </summary>
        public static string MessageJson(int what, int arg1, int arg2, string extra)
        {
            return JsonSerializer.Serialize(new { what = what, arg1 = arg1, arg2 = arg2, extra = extra ?? string.Empty }, sOptions);
        }
    }
}
