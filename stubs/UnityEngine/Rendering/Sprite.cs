// Stands in for Unity's Sprite: a rectangle of a texture with a pivot and a pixels-per-unit
// scale, made by Sprite.Create. Nothing is drawn.
namespace UnityEngine
{
    public class Sprite : Object
    {
        [SerializeField]
        private Texture2D m_Texture;
        [SerializeField]
        private Rect m_Rect;
        // In pixels from the rect's bottom-left corner, as Unity reports it.
        [SerializeField]
        private Vector2 m_Pivot;
        [SerializeField]
        private float m_PixelsPerUnit = 100f;

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        public Rect textureRect
        {
            get { return m_Rect; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
        }

        public float pixelsPerUnit
        {
            get { return m_PixelsPerUnit; }
        }

        /// <summary>
        /// Local bounds in world units, around the pivot.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                Vector3 center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit,
                    (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        /// <summary>
        /// pivot is normalized (0..1) over the rect, as in Unity.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.m_PixelsPerUnit = pixelsPerUnit;
            return sprite;
        }
    }
}
