// Stands in for Unity's UnityEngine.RectOffset (in the UnityEngine namespace, as in Unity): the
// left, right, top and bottom padding of a layout group.
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }
}
