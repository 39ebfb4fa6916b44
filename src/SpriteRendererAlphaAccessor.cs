using UnityEngine;

namespace My2DTools
{
    /// <summary>
    /// The alpha of a SpriteRenderer's color.
    /// </summary>
    public class SpriteRendererAlphaAccessor : IAlphaPropertyAccessor
    {
        private SpriteRenderer mSpriteRenderer;

        public SpriteRendererAlphaAccessor(SpriteRenderer spriteRenderer)
        {
            mSpriteRenderer = spriteRenderer;
        }

        public float alpha
        {
            get { return mSpriteRenderer.color.a; }
            set
            {
                Color color = mSpriteRenderer.color;
                color.a = value;
                mSpriteRenderer.color = color;
            }
        }
    }
}
