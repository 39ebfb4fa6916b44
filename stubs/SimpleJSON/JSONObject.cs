// Stands in for the SimpleJSON library: a JSON object node, keys kept in insertion order.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONObject : JSONNode
    {
        readonly OrderedDictionary<string, JSONNode> m_Dict = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (m_Dict.TryGetValue(aKey, out node))
                {
                    return node;
                }
                return new JSONLazyCreator(this, aKey);
            }
            set { m_Dict[aKey] = ToStored(value); }
        }

        public override int Count
        {
            get { return m_Dict.Count; }
        }

        public override JSONObject AsObject
        {
            get { return this; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            // A null key throws here, while SimpleJSON adds the item under a generated unique key
            // instead.
            m_Dict[aKey] = ToStored(aItem);
        }

        public override JSONNode Remove(string aKey)
        {
            JSONNode node;
            if (m_Dict.Remove(aKey, out node))
            {
                return node;
            }
            return null;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            for (int i = 0; i < m_Dict.Count; i++)
            {
                KeyValuePair<string, JSONNode> entry = m_Dict.GetAt(i);
                if (ReferenceEquals(entry.Value, aNode))
                {
                    m_Dict.RemoveAt(i);
                    return aNode;
                }
            }
            return null;
        }

        public override bool HasKey(string aKey)
        {
            return m_Dict.ContainsKey(aKey);
        }

        internal override void Write(Utf8JsonWriter aWriter)
        {
            aWriter.WriteStartObject();
            foreach (KeyValuePair<string, JSONNode> entry in m_Dict)
            {
                aWriter.WritePropertyName(entry.Key);
                entry.Value.Write(aWriter);
            }
            aWriter.WriteEndObject();
        }
    }
}
