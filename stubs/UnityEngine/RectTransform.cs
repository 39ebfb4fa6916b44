// Stand-in for UnityEngine.RectTransform: a Transform for UI with anchors, pivot, anchored
// position and size delta. The rect and the local position follow Unity's formulas from the
// parent's rect; no layout is run.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchoredPosition = Vector2.zero;
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private float m_PositionZ;

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; MarkChanged(); }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; MarkChanged(); }
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; MarkChanged(); }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; MarkChanged(); }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; MarkChanged(); }
        }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
                MarkChanged();
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
                MarkChanged();
            }
        }

        private Rect ParentRect()
        {
            RectTransform parentRect = m_Parent as RectTransform;
            return (object)parentRect == null ? Rect.zero : parentRect.rect;
        }

        /// <summary>
        /// The rectangle in local space: its size is the size delta plus the anchors' share of the
        /// parent's size, placed around the pivot.
        /// </summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentRect().size;
                Vector2 size = m_SizeDelta + Vector2.Scale(m_AnchorMax - m_AnchorMin, parentSize);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 AnchorReference()
        {
            Rect parent = ParentRect();
            Vector2 anchor = new Vector2(
                m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x,
                m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
            return parent.min + Vector2.Scale(anchor, parent.size);
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 p = AnchorReference() + m_AnchoredPosition;
            return new Vector3(p.x, p.y, m_PositionZ);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            m_AnchoredPosition = new Vector2(value.x, value.y) - AnchorReference();
            m_PositionZ = value.z;
        }

        internal override void CopyPoseFrom(Transform source)
        {
            base.CopyPoseFrom(source);
            RectTransform other = source as RectTransform;
            if ((object)other == null)
            {
                return;
            }
            m_AnchorMin = other.m_AnchorMin;
            m_AnchorMax = other.m_AnchorMax;
            m_AnchoredPosition = other.m_AnchoredPosition;
            m_SizeDelta = other.m_SizeDelta;
            m_Pivot = other.m_Pivot;
            m_PositionZ = other.m_PositionZ;
        }

        /// <summary>
        /// The four corners of the rect in world space: bottom-left, top-left, top-right, bottom-right.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
