// Stand-in for Unity's object cloning behind Object.Instantiate: a deep copy of a GameObject
// hierarchy with each component's serialized fields, references into the copied hierarchy
// remapped to the copy, then placed in the scene and woken (Awake/OnEnable) when active.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            if ((object)original == null || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject;
            if ((object)sourceGo == null && original is Component component)
            {
                sourceGo = component.m_GameObject;
            }
            if ((object)sourceGo == null)
            {
                Object copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> created = new List<GameObject>();
            GameObject clone = CloneTree(sourceGo, map, created);
            clone.name = sourceGo.name + "(Clone)";

            Func<Object, Object> remap = obj =>
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            };
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                Component source = pair.Key as Component;
                if ((object)source == null || source is Transform)
                {
                    continue;
                }
                Component target = (Component)pair.Value;
                if (source is Behaviour sourceBehaviour)
                {
                    ((Behaviour)target).m_Enabled = sourceBehaviour.m_Enabled;
                }
                SerializedData.CopyFields(source, target, source.GetType(), remap, 0);
            }

            bool asAsset = (object)parent != null && parent.m_GameObject.m_IsAsset;
            if (!asAsset)
            {
                foreach (GameObject go in created)
                {
                    go.m_IsAsset = false;
                    EngineLoop.Register(go);
                }
            }

            Transform t = clone.m_Transform;
            Transform sourceT = sourceGo.m_Transform;
            if (setPose)
            {
                t.LinkToParent(parent);
                t.position = position;
                t.rotation = rotation;
            }
            else if ((object)parent == null)
            {
                if ((object)sourceT.m_Parent != null)
                {
                    t.position = sourceT.position;
                    t.rotation = sourceT.rotation;
                }
            }
            else if (worldPositionStays)
            {
                Vector3 worldScale = sourceT.lossyScale;
                Vector3 parentScale = parent.lossyScale;
                t.LinkToParent(parent);
                t.m_LocalScale = new Vector3(
                    parentScale.x == 0f ? 0f : worldScale.x / parentScale.x,
                    parentScale.y == 0f ? 0f : worldScale.y / parentScale.y,
                    parentScale.z == 0f ? 0f : worldScale.z / parentScale.z);
                t.position = sourceT.position;
                t.rotation = sourceT.rotation;
            }
            else
            {
                t.LinkToParent(parent);
            }
            t.MarkChanged();

            if (clone.activeInHierarchy)
            {
                EngineLoop.Activate(clone);
            }
            return original is GameObject ? clone : map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<GameObject> created)
        {
            GameObject go = new GameObject(source.name, true, source.m_Transform is RectTransform);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.layer = source.layer;
            go.tag = source.tag;
            go.m_Transform.CopyPoseFrom(source.m_Transform);
            map[source] = go;
            map[source.m_Transform] = go.m_Transform;
            created.Add(go);
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                map[c] = EngineLoop.CreateComponent(go, c.GetType());
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                GameObject childCopy = CloneTree(child.m_GameObject, map, created);
                childCopy.m_Transform.LinkToParent(go.m_Transform);
            }
            return go;
        }
    }
}
