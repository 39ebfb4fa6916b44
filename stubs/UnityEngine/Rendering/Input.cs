// Stands in for Unity's Input and KeyCode. There is no keyboard: the start program and tests
// call Input.PressKey (stand-in only), and the key reads as pressed and released during the
// next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
    }

    public sealed class Input
    {
        // Key -> the frame in which it is pressed and released.
        private static readonly Dictionary<KeyCode, int> sTapFrames = new Dictionary<KeyCode, int>();

        /// <summary>
        /// Presses and releases key in the next frame (stand-in only).
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            EngineLoop.Post(() =>
            {
                int frame = Time.frameCount;
                sTapFrames[key] = frame;
                // Forgotten at the start of the frame after.
                EngineLoop.Post(() =>
                {
                    int tapFrame;
                    if (sTapFrames.TryGetValue(key, out tapFrame) && tapFrame == frame)
                    {
                        sTapFrames.Remove(key);
                    }
                });
            });
        }

        public static bool GetKey(KeyCode key)
        {
            return IsTapped(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return IsTapped(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return IsTapped(key);
        }

        /// <summary>
        /// Forgets pending key taps (EngineLoop.Reset).
        /// </summary>
        internal static void ResetState()
        {
            sTapFrames.Clear();
        }

        private static bool IsTapped(KeyCode key)
        {
            int frame;
            return sTapFrames.TryGetValue(key, out frame) && frame == Time.frameCount;
        }
    }
}
