// Stands in for com.unity_native_view.GameMenuAdNativeViewBridge, the host's native ad view that
// follows a Unity rectangle. No native views exist here, so its calls do nothing.
namespace AndroidHost
{
    [JavaClass("com.unity_native_view.GameMenuAdNativeViewBridge")]
    public class GameMenuAdNativeViewBridge
    {
        public GameMenuAdNativeViewBridge(MainActivity activity, int vmid, object adObject)
        {
        }

        public void updateRect(int left, int right, int top, int bottom)
        {
        }

        public void setVisibleByUnity()
        {
        }

        public void setGoneByUnity()
        {
        }

        public void destroyByUnity()
        {
        }
    }
}
