// Stands in for Unity's Collider2D and BoxCollider2D: no physics, only the box the game tests
// for overlaps. Bounds are the transform's position plus offset, with size times the lossy
// scale; rotation is not applied.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField]
        private Vector2 m_Offset;

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(Center(), Vector3.zero); }
        }

        protected Vector3 Center()
        {
            Vector3 position = transform.position;
            Vector3 scale = transform.lossyScale;
            return new Vector3(position.x + m_Offset.x * scale.x, position.y + m_Offset.y * scale.y, position.z);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField]
        private Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds(Center(), new Vector3(Mathf.Abs(m_Size.x * scale.x), Mathf.Abs(m_Size.y * scale.y), 0f));
            }
        }
    }
}
