// Stand-in for UnityEngine.Transform: the hierarchy (parent, ordered children, Find by path) and
// the pose. World position = parent position + local position scaled by the parent's world scale;
// rotations are kept (and combined for rotation/forward) but do not move positions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        private bool m_HasChanged = true;

        internal Transform()
        {
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return m_LocalPosition;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            m_LocalPosition = value;
        }

        /// <summary>
        /// Copies the local pose (and rect fields) of another transform of the same kind.
        /// </summary>
        internal virtual void CopyPoseFrom(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            m_LocalRotation = source.m_LocalRotation;
            m_LocalScale = source.m_LocalScale;
        }

        internal void MarkChanged()
        {
            m_HasChanged = true;
            foreach (Transform child in m_Children)
            {
                child.MarkChanged();
            }
        }

        public bool hasChanged
        {
            get { return m_HasChanged; }
            set { m_HasChanged = value; }
        }

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set
            {
                SetLocalPosition(value);
                MarkChanged();
            }
        }

        public Vector3 position
        {
            get
            {
                if ((object)m_Parent == null)
                {
                    return GetLocalPosition();
                }
                return m_Parent.TransformPoint(GetLocalPosition());
            }
            set
            {
                localPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
            }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set
            {
                m_LocalScale = value;
                MarkChanged();
            }
        }

        public Vector3 lossyScale
        {
            get
            {
                if ((object)m_Parent == null)
                {
                    return m_LocalScale;
                }
                return Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
            }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set
            {
                m_LocalRotation = value.NormalizedOrIdentity();
                MarkChanged();
            }
        }

        public Quaternion rotation
        {
            get
            {
                if ((object)m_Parent == null)
                {
                    return m_LocalRotation;
                }
                return m_Parent.rotation * m_LocalRotation;
            }
            set
            {
                Quaternion world = value.NormalizedOrIdentity();
                localRotation = (object)m_Parent == null ? world : Quaternion.Inverse(m_Parent.rotation) * world;
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        /// <summary>
        /// Local point to world point (translation and scale; rotation is not applied).
        /// </summary>
        public Vector3 TransformPoint(Vector3 localPoint)
        {
            return position + Vector3.Scale(lossyScale, localPoint);
        }

        /// <summary>
        /// World point to local point (translation and scale; rotation is not applied).
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 worldPoint)
        {
            Vector3 scale = lossyScale;
            Vector3 d = worldPoint - position;
            return new Vector3(Divide(d.x, scale.x), Divide(d.y, scale.y), Divide(d.z, scale.z));
        }

        private static float Divide(float value, float scale)
        {
            return scale == 0f ? 0f : value / scale;
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.m_Parent != null)
                {
                    t = t.m_Parent;
                }
                return t;
            }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// Moves this transform under another (last child); with worldPositionStays the world
        /// position, rotation and scale are kept, otherwise the local ones.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent))
            {
                return;
            }
            if ((object)parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("Can't set a transform's parent to one of its own children.");
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = m_GameObject.activeInHierarchy;

            if ((object)m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = parent;
            if ((object)parent != null)
            {
                parent.m_Children.Add(this);
            }

            if (worldPositionStays)
            {
                Vector3 parentScale = (object)parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                rotation = worldRotation;
                position = worldPosition;
            }
            // No OnTransformParentChanged or OnTransformChildrenChanged message is sent here,
            // unlike Unity, which sends them when the parent changes.
            MarkChanged();

            bool nowActive = m_GameObject.activeInHierarchy;
            if (!wasActive && nowActive)
            {
                EngineLoop.Activate(m_GameObject);
            }
            else if (wasActive && !nowActive)
            {
                EngineLoop.Deactivate(m_GameObject);
            }
        }

        /// <summary>
        /// Links this transform as the last child of the parent without any pose change or message.
        /// </summary>
        internal void LinkToParent(Transform parent)
        {
            if ((object)m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = parent;
            if ((object)parent != null)
            {
                parent.m_Children.Add(this);
            }
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; (object)t != null; t = t.m_Parent)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }
            return false;
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        /// <summary>
        /// The child with that name (inactive ones too); "a/b" goes down one name per level.
        /// </summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.m_GameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if ((object)next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public int GetSiblingIndex()
        {
            if ((object)m_Parent != null)
            {
                return m_Parent.m_Children.IndexOf(this);
            }
            int index = 0;
            foreach (GameObject go in EngineLoop.s_Objects)
            {
                if (ReferenceEquals(go, m_GameObject))
                {
                    return index;
                }
                if ((object)go.m_Transform.m_Parent == null)
                {
                    index++;
                }
            }
            return 0;
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, unlike Unity, which moves it among the
            // scene's root objects.
            if ((object)m_Parent == null)
            {
                return;
            }
            List<Transform> siblings = m_Parent.m_Children;
            siblings.Remove(this);
            if (index < 0)
            {
                index = 0;
            }
            if (index > siblings.Count)
            {
                index = siblings.Count;
            }
            siblings.Insert(index, this);
            MarkChanged();
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++)
            {
                yield return m_Children[i];
            }
        }
    }
}
