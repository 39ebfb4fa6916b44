// Stands in for the SimpleJSON library: a JSON array node.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> m_List = new List<JSONNode>();

        /// <summary>
        /// An index outside the array reads as a missing node that is appended once used.
        /// Writing outside the array appends.
        /// </summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                {
                    return new JSONLazyCreator(this, null);
                }
                return m_List[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                {
                    m_List.Add(ToStored(value));
                }
                else
                {
                    m_List[aIndex] = ToStored(value);
                }
            }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        public override JSONArray AsArray
        {
            get { return this; }
        }

        public override void Add(JSONNode aItem)
        {
            m_List.Add(ToStored(aItem));
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(ToStored(aItem));
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_List.Count)
            {
                return null;
            }
            JSONNode node = m_List[aIndex];
            m_List.RemoveAt(aIndex);
            return node;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            for (int i = 0; i < m_List.Count; i++)
            {
                if (ReferenceEquals(m_List[i], aNode))
                {
                    m_List.RemoveAt(i);
                    return aNode;
                }
            }
            return null;
        }

        internal override void Write(Utf8JsonWriter aWriter)
        {
            aWriter.WriteStartArray();
            for (int i = 0; i < m_List.Count; i++)
            {
                m_List[i].Write(aWriter);
            }
            aWriter.WriteEndArray();
        }
    }
}
