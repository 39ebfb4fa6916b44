using UnityEngine;

namespace CommonUtils
{
    /// <summary>
    /// The alpha of a CanvasGroup, which fades everything under it.
    /// </summary>
    public class CanvasGroupAlphaAccessor : IAlphaPropertyAccessor
    {
        private CanvasGroup mCanvasGroup;

        public CanvasGroupAlphaAccessor(CanvasGroup canvasGroup)
        {
            mCanvasGroup = canvasGroup;
        }

        public float alpha
        {
            get { return mCanvasGroup.alpha; }
            set { mCanvasGroup.alpha = value; }
        }
    }
}
