// Stands in for the SimpleJSON library: the node tree the game reads and writes JSON with.
// Parsing is done by System.Text.Json; ToString writes compact JSON.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }

    /// <summary>
    /// Base of every node. Reading a key or index that is not there gives a missing node that
    /// compares equal to null and becomes a real object or array in its parent once it is written
    /// to or used as one.
    /// </summary>
    public abstract class JSONNode
    {
        static readonly JsonDocumentOptions sParseOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        static readonly JsonWriterOptions sWriteOptions = new JsonWriterOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(null, null); }
            set { }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(null, null); }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual string Value
        {
            get { return string.Empty; }
            set { }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public virtual JSONObject AsObject
        {
            get { return null; }
        }

        public virtual JSONArray AsArray
        {
            get { return null; }
        }

        public virtual double AsDouble
        {
            get
            {
                double v;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                {
                    return v;
                }
                return 0.0;
            }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        public int AsInt
        {
            get { return (int)AsDouble; }
        }

        public virtual long AsLong
        {
            get
            {
                long v;
                if (long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                {
                    return v;
                }
                return (long)AsDouble;
            }
        }

        public virtual bool AsBool
        {
            get
            {
                bool v;
                if (bool.TryParse(Value, out v))
                {
                    return v;
                }
                return AsDouble != 0.0;
            }
        }

        public virtual void Add(JSONNode aItem)
        {
        }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public virtual JSONNode Remove(string aKey)
        {
            return null;
        }

        public virtual JSONNode Remove(int aIndex)
        {
            return null;
        }

        public virtual JSONNode Remove(JSONNode aNode)
        {
            return null;
        }

        public virtual bool HasKey(string aKey)
        {
            return false;
        }

        /// <summary>
        /// The node this one stands for: itself, or for a missing node what it has become (null
        /// while it is still missing).
        /// </summary>
        internal virtual JSONNode Target
        {
            get { return this; }
        }

        internal abstract void Write(Utf8JsonWriter aWriter);

        public override string ToString()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, sWriteOptions))
                {
                    Write(writer);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// A value about to be stored in an object or array: C# null and missing nodes are stored
        /// as JSON null.
        /// </summary>
        internal static JSONNode ToStored(JSONNode aNode)
        {
            JSONNode target = aNode is null ? null : aNode.Target;
            return target is null ? new JSONNull() : target;
        }

        static bool IsNullLike(object aObject)
        {
            JSONNode node = aObject as JSONNode;
            if (node is null)
            {
                return aObject is null;
            }
            JSONNode target = node.Target;
            return target is null || target is JSONNull;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = IsNullLike(a);
            bool bNull = IsNullLike(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            JSONNode bNode = b as JSONNode;
            return ReferenceEquals(a.Target, bNode is null ? b : bNode.Target);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static implicit operator JSONNode(string s)
        {
            return s is null ? (JSONNode)new JSONNull() : new JSONString(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static implicit operator JSONNode(int n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator int(JSONNode d)
        {
            return d is null ? 0 : d.AsInt;
        }

        public static implicit operator JSONNode(long n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator long(JSONNode d)
        {
            return d is null ? 0L : d.AsLong;
        }

        public static implicit operator JSONNode(float n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator float(JSONNode d)
        {
            return d is null ? 0f : d.AsFloat;
        }

        public static implicit operator JSONNode(double n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator double(JSONNode d)
        {
            return d is null ? 0.0 : d.AsDouble;
        }

        public static implicit operator JSONNode(bool b)
        {
            return new JSONBool(b);
        }

        public static implicit operator bool(JSONNode d)
        {
            return d is null ? false : d.AsBool;
        }

        /// <summary>
        /// Parses JSON text; null or blank text gives null. Malformed text throws JsonException.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return null;
            }
            using (JsonDocument document = JsonDocument.Parse(aJSON, sParseOptions))
            {
                return FromElement(document.RootElement);
            }
        }

        static JSONNode FromElement(JsonElement aElement)
        {
            switch (aElement.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONObject obj = new JSONObject();
                    foreach (JsonProperty property in aElement.EnumerateObject())
                    {
                        obj.Add(property.Name, FromElement(property.Value));
                    }
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in aElement.EnumerateArray())
                    {
                        array.Add(FromElement(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JSONString(aElement.GetString());
                case JsonValueKind.Number:
                    return new JSONNumber(aElement.GetDouble());
                case JsonValueKind.True:
                    return new JSONBool(true);
                case JsonValueKind.False:
                    return new JSONBool(false);
                default:
                    return new JSONNull();
            }
        }
    }

    /// <summary>
    /// What reading a missing key or index gives. It equals null until it is written to or used
    /// as an object or array; then it creates that container, puts it into its parent under its
    /// key (or at the end of a parent array) and acts as that container from then on.
    /// </summary>
    internal class JSONLazyCreator : JSONNode
    {
        readonly JSONNode m_Parent;
        readonly string m_Key;
        JSONNode m_Node;

        public JSONLazyCreator(JSONNode aParent, string aKey)
        {
            m_Parent = aParent;
            m_Key = aKey;
        }

        internal override JSONNode Target
        {
            get { return m_Node; }
        }

        JSONNode Attach(JSONNode aNode)
        {
            if (m_Node is null)
            {
                m_Node = aNode;
                if (!(m_Parent is null))
                {
                    if (m_Key is null)
                    {
                        m_Parent.Add(aNode);
                    }
                    else
                    {
                        m_Parent.Add(m_Key, aNode);
                    }
                }
            }
            return m_Node;
        }

        public override JSONNode this[string aKey]
        {
            get { return m_Node is null ? new JSONLazyCreator(this, aKey) : m_Node[aKey]; }
            set { Attach(new JSONObject())[aKey] = value; }
        }

        public override JSONNode this[int aIndex]
        {
            get { return m_Node is null ? new JSONLazyCreator(this, null) : m_Node[aIndex]; }
            set { Attach(new JSONArray())[aIndex] = value; }
        }

        public override int Count
        {
            get { return m_Node is null ? 0 : m_Node.Count; }
        }

        public override string Value
        {
            get { return m_Node is null ? string.Empty : m_Node.Value; }
            set
            {
                if (m_Node is null)
                {
                    Attach(new JSONString(value));
                }
                else
                {
                    m_Node.Value = value;
                }
            }
        }

        public override bool IsNull
        {
            get { return m_Node is null || m_Node.IsNull; }
        }

        public override JSONObject AsObject
        {
            get { return Attach(new JSONObject()) as JSONObject; }
        }

        public override JSONArray AsArray
        {
            get { return Attach(new JSONArray()) as JSONArray; }
        }

        public override double AsDouble
        {
            get { return m_Node is null ? 0.0 : m_Node.AsDouble; }
        }

        public override long AsLong
        {
            get { return m_Node is null ? 0L : m_Node.AsLong; }
        }

        public override bool AsBool
        {
            get { return m_Node is null ? false : m_Node.AsBool; }
        }

        public override void Add(JSONNode aItem)
        {
            Attach(new JSONArray()).Add(aItem);
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            Attach(new JSONObject()).Add(aKey, aItem);
        }

        public override JSONNode Remove(string aKey)
        {
            return m_Node is null ? null : m_Node.Remove(aKey);
        }

        public override JSONNode Remove(int aIndex)
        {
            return m_Node is null ? null : m_Node.Remove(aIndex);
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            return m_Node is null ? null : m_Node.Remove(aNode);
        }

        public override bool HasKey(string aKey)
        {
            return m_Node is null ? false : m_Node.HasKey(aKey);
        }

        internal override void Write(Utf8JsonWriter aWriter)
        {
            if (m_Node is null)
            {
                aWriter.WriteNullValue();
            }
            else
            {
                m_Node.Write(aWriter);
            }
        }

        public override string ToString()
        {
            return m_Node is null ? string.Empty : m_Node.ToString();
        }
    }
}
