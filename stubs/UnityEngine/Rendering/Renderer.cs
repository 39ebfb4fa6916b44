// Stands in for Unity's Renderer and SpriteRenderer: they keep what the game sets (sprite,
// color, flip, sorting layer and order) and report bounds; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private int m_SortingLayerID;
        [SerializeField]
        private int m_SortingOrder;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }

        public string sortingLayerName
        {
            get { return SortingLayer.IDToName(m_SortingLayerID); }
            set { m_SortingLayerID = SortingLayer.NameToID(value); }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        /// <summary>
        /// World bounds; a plain renderer has an empty box at its position.
        /// </summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private bool m_FlipX;
        [SerializeField]
        private Vector2 m_Size;

        /// <summary>
        /// Setting a sprite also sets size to the sprite's size in units, as the simple draw
        /// mode does.
        /// </summary>
        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                m_Sprite = value;
                if (value != null)
                {
                    Bounds spriteBounds = value.bounds;
                    m_Size = new Vector2(spriteBounds.size.x, spriteBounds.size.y);
                }
            }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public bool flipX
        {
            get { return m_FlipX; }
            set { m_FlipX = value; }
        }

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        /// <summary>
        /// The sprite's box (size) around the pivot, scaled by the transform's lossy scale;
        /// rotation is not applied.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 position = transform.position;
                Vector3 scale = transform.lossyScale;
                Vector3 offset = m_Sprite != null ? m_Sprite.bounds.center : Vector3.zero;
                Vector3 center = new Vector3(position.x + offset.x * scale.x, position.y + offset.y * scale.y, position.z);
                Vector3 size = new Vector3(Mathf.Abs(m_Size.x * scale.x), Mathf.Abs(m_Size.y * scale.y), 0f);
                return new Bounds(center, size);
            }
        }
    }
}
