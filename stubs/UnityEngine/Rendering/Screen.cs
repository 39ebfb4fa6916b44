// Stands in for Unity's Screen: a fixed 1080 x 1920 portrait phone screen.
namespace UnityEngine
{
    public sealed class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }

        public static float dpi
        {
            get { return 480f; }
        }
    }
}
