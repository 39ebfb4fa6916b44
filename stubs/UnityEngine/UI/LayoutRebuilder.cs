// Stands in for Unity's UnityEngine.UI.LayoutRebuilder. Layout is not computed, so a rebuild
// changes nothing: sizes stay as the prefab or the scripts set them.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
