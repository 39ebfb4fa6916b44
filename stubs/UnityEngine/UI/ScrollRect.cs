// Stands in for Unity's UnityEngine.UI.ScrollRect: drags move the content inside the viewport
// (kept within its edges), the normalized positions read and set where the content stands, and
// after a drag the content coasts on with a decaying velocity. The pointer moves the content one
// canvas unit per screen pixel.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, this one has no IScrollHandler, so the mouse wheel does not
    /// scroll it. It also has no onValueChanged event, no scrollbars and no movement type setting.
    /// </summary>
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        [SerializeField] private RectTransform m_Content;

        [SerializeField] private bool m_Horizontal = true;

        [SerializeField] private bool m_Vertical = true;

        [SerializeField] private bool m_Inertia = true;

        [SerializeField] private float m_DecelerationRate = 0.135f;

        [SerializeField] private RectTransform m_Viewport;

        private Vector2 m_PointerStartCursor;

        private Vector2 m_ContentStartPosition;

        private Vector2 m_Velocity;

        private bool m_Dragging;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get
            {
                Vector2 viewMin, viewMax, contentMin, contentMax;
                GetBounds(out viewMin, out viewMax, out contentMin, out contentMax);
                return NormalizedPosition(viewMin.x, viewMax.x, contentMin.x, contentMax.x);
            }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get
            {
                Vector2 viewMin, viewMax, contentMin, contentMax;
                GetBounds(out viewMin, out viewMax, out contentMin, out contentMax);
                return NormalizedPosition(viewMin.y, viewMax.y, contentMin.y, contentMax.y);
            }
            set { SetNormalizedPosition(value, 1); }
        }

        public void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            m_PointerStartCursor = eventData.position;
            m_ContentStartPosition = ContentPosition();
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            m_Dragging = false;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            Vector2 before = ContentPosition();
            Vector2 position = m_ContentStartPosition + (eventData.position - m_PointerStartCursor);
            // The content is always held inside the view, as with Unity's Clamped movement type.
            // Unity's default, Elastic, lets a drag pull the content past the edge and springs it
            // back afterwards.
            position += CalculateOffset(position - before);
            SetContentPosition(position);

            // One drag event stands for one frame of movement.
            float deltaTime = Time.deltaTime;
            Vector2 newVelocity = (ContentPosition() - before) / deltaTime;
            m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, deltaTime * 10);
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null || m_Dragging || (m_Velocity.x == 0 && m_Velocity.y == 0))
            {
                return;
            }
            float deltaTime = Time.deltaTime;
            Vector2 start = ContentPosition();
            Vector2 position = start;
            Vector2 v = m_Velocity;
            if (m_Inertia)
            {
                v.x *= Mathf.Pow(m_DecelerationRate, deltaTime);
                v.y *= Mathf.Pow(m_DecelerationRate, deltaTime);
                if (Mathf.Abs(v.x) < 1)
                {
                    v.x = 0;
                }
                if (Mathf.Abs(v.y) < 1)
                {
                    v.y = 0;
                }
                position += v * deltaTime;
            }
            else
            {
                v = Vector2.zero;
            }
            m_Velocity = v;
            // Coasting stops dead at an edge here. Unity, with Elastic movement, lets the content
            // overshoot and pulls it back.
            position += CalculateOffset(position - start);
            SetContentPosition(position);
        }

        private RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : GetComponent<RectTransform>(); }
        }

        // The content's place in its parent; only its changes matter.
        private Vector2 ContentPosition()
        {
            return m_Content.offsetMin;
        }

        private void SetContentPosition(Vector2 position)
        {
            Vector2 current = ContentPosition();
            if (!m_Horizontal)
            {
                position.x = current.x;
            }
            if (!m_Vertical)
            {
                position.y = current.y;
            }
            Vector2 delta = position - current;
            if (delta.x != 0 || delta.y != 0)
            {
                m_Content.offsetMin += delta;
                m_Content.offsetMax += delta;
            }
        }

        // The view and content rectangles in the view's space. Content smaller than the view counts
        // as the view's size, growing away from its pivot.
        private void GetBounds(out Vector2 viewMin, out Vector2 viewMax, out Vector2 contentMin, out Vector2 contentMax)
        {
            RectTransform view = viewRect;
            Rect viewBounds = view.rect;
            viewMin = viewBounds.min;
            viewMax = viewBounds.max;
            if (m_Content == null)
            {
                contentMin = contentMax = Vector2.zero;
                return;
            }

            Vector3[] corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector3 a = view.InverseTransformPoint(corners[0]);
            Vector3 b = view.InverseTransformPoint(corners[2]);
            contentMin = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
            contentMax = new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));

            Vector2 pivot = m_Content.pivot;
            float excessX = (viewMax.x - viewMin.x) - (contentMax.x - contentMin.x);
            if (excessX > 0)
            {
                contentMin.x -= excessX * pivot.x;
                contentMax.x += excessX * (1 - pivot.x);
            }
            float excessY = (viewMax.y - viewMin.y) - (contentMax.y - contentMin.y);
            if (excessY > 0)
            {
                contentMin.y -= excessY * pivot.y;
                contentMax.y += excessY * (1 - pivot.y);
            }
        }

        private static float NormalizedPosition(float viewMin, float viewMax, float contentMin, float contentMax)
        {
            float viewSize = viewMax - viewMin;
            float contentSize = contentMax - contentMin;
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
            {
                return viewMin > contentMin ? 1 : 0;
            }
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            Vector2 viewMin, viewMax, contentMin, contentMax;
            GetBounds(out viewMin, out viewMax, out contentMin, out contentMax);
            float view0 = axis == 0 ? viewMin.x : viewMin.y;
            float viewSize = axis == 0 ? viewMax.x - viewMin.x : viewMax.y - viewMin.y;
            float content0 = axis == 0 ? contentMin.x : contentMin.y;
            float contentSize = axis == 0 ? contentMax.x - contentMin.x : contentMax.y - contentMin.y;
            float delta = view0 - value * (contentSize - viewSize) - content0;
            if (Mathf.Abs(delta) <= 0.01f)
            {
                return;
            }
            Vector2 move = axis == 0 ? new Vector2(delta, 0) : new Vector2(0, delta);
            m_Content.offsetMin += move;
            m_Content.offsetMax += move;
            if (axis == 0)
            {
                m_Velocity.x = 0;
            }
            else
            {
                m_Velocity.y = 0;
            }
        }

        // How far the content must move back so that, moved by delta, it still covers the view.
        private Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 viewMin, viewMax, contentMin, contentMax;
            GetBounds(out viewMin, out viewMax, out contentMin, out contentMax);
            Vector2 offset = Vector2.zero;
            if (m_Horizontal)
            {
                float minOffset = viewMin.x - (contentMin.x + delta.x);
                float maxOffset = viewMax.x - (contentMax.x + delta.x);
                if (minOffset < -0.001f)
                {
                    offset.x = minOffset;
                }
                else if (maxOffset > 0.001f)
                {
                    offset.x = maxOffset;
                }
            }
            if (m_Vertical)
            {
                float minOffset = viewMin.y - (contentMin.y + delta.y);
                float maxOffset = viewMax.y - (contentMax.y + delta.y);
                if (minOffset < -0.001f)
                {
                    offset.y = minOffset;
                }
                else if (maxOffset > 0.001f)
                {
                    offset.y = maxOffset;
                }
            }
            return offset;
        }
    }
}
