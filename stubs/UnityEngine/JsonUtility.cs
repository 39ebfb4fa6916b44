// Stand-in for UnityEngine.JsonUtility: JSON of an object's serialized fields (public or
// [SerializeField] fields; nested [Serializable] classes, arrays and Lists), as Unity writes
// and reads it. Properties and dictionaries are not serialized.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            using (MemoryStream stream = new MemoryStream())
            {
                JsonWriterOptions options = new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    WriteObject(writer, obj, obj.GetType(), 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            JsonObject node = ParseObject(json);
            object result = SerializedData.CreateInstance(type);
            ReadObject(node, result, type, 0);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            ReadObject(ParseObject(json), objectToOverwrite, objectToOverwrite.GetType(), 0);
        }

        private static JsonObject ParseObject(string json)
        {
            JsonNode node;
            try
            {
                node = JsonNode.Parse(json, null, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            JsonObject obj = node as JsonObject;
            if (obj == null)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            return obj;
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj, Type type, int depth)
        {
            writer.WriteStartObject();
            if (depth < SerializedData.MaxDepth)
            {
                foreach (FieldInfo field in SerializedData.GetFields(type))
                {
                    if (SerializedData.IsUnityEvent(field.FieldType))
                    {
                        continue;
                    }
                    writer.WritePropertyName(field.Name);
                    WriteValue(writer, field.GetValue(obj), field.FieldType, depth + 1);
                }
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? string.Empty);
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type == typeof(float))
            {
                writer.WriteRawValue(FormatReal(((float)value).ToString("R", CultureInfo.InvariantCulture)));
            }
            else if (type == typeof(double))
            {
                writer.WriteRawValue(FormatReal(((double)value).ToString("R", CultureInfo.InvariantCulture)));
            }
            else if (type.IsEnum || type.IsPrimitive)
            {
                object number = type.IsEnum ? System.Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture) : value;
                if (number is char c)
                {
                    number = (int)c;
                }
                writer.WriteRawValue(((IFormattable)number).ToString(null, CultureInfo.InvariantCulture));
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                Object obj = value as Object;
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", (object)obj == null ? 0 : obj.GetInstanceID());
                writer.WriteEndObject();
            }
            else if (SerializedData.CollectionElementType(type) != null)
            {
                Type element = SerializedData.CollectionElementType(type);
                writer.WriteStartArray();
                if (value is IList items)
                {
                    foreach (object item in items)
                    {
                        WriteValue(writer, item, element, depth);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                WriteObject(writer, value ?? SerializedData.CreateInstance(type), type, depth);
            }
        }

        private static string FormatReal(string text)
        {
            if (text.IndexOf('.') < 0 && text.IndexOf('E') < 0 && text.IndexOf('N') < 0 && text.IndexOf('I') < 0)
            {
                return text + ".0";
            }
            return text;
        }

        private static void ReadObject(JsonObject node, object target, Type type, int depth)
        {
            foreach (FieldInfo field in SerializedData.GetFields(type))
            {
                JsonNode value;
                if (!node.TryGetPropertyValue(field.Name, out value))
                {
                    continue;
                }
                Type fieldType = field.FieldType;
                if (typeof(Object).IsAssignableFrom(fieldType) || SerializedData.IsUnityEvent(fieldType))
                {
                    continue;
                }
                field.SetValue(target, ReadValue(value, fieldType, field.GetValue(target), depth + 1));
            }
        }

        private static object ReadValue(JsonNode node, Type type, object existing, int depth)
        {
            if (node == null)
            {
                return type == typeof(string) ? null : existing;
            }
            Type element = SerializedData.CollectionElementType(type);
            if (element != null)
            {
                JsonArray array = node as JsonArray;
                if (array == null)
                {
                    return existing;
                }
                IList items;
                if (type.IsArray)
                {
                    items = Array.CreateInstance(element, array.Count);
                    for (int i = 0; i < array.Count; i++)
                    {
                        items[i] = ReadValue(array[i], element, DefaultOf(element), depth + 1);
                    }
                }
                else
                {
                    items = (IList)Activator.CreateInstance(type);
                    for (int i = 0; i < array.Count; i++)
                    {
                        items.Add(ReadValue(array[i], element, DefaultOf(element), depth + 1));
                    }
                }
                return items;
            }
            if (type == typeof(string) || type.IsPrimitive || type.IsEnum)
            {
                try
                {
                    return JsonValues.ToSimple(node, type);
                }
                catch (Exception)
                {
                    return existing;
                }
            }
            JsonObject obj = node as JsonObject;
            if (obj == null || depth >= SerializedData.MaxDepth)
            {
                return existing;
            }
            object instance = existing ?? SerializedData.CreateInstance(type);
            ReadObject(obj, instance, type, depth);
            return instance;
        }

        private static object DefaultOf(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>
    /// JSON scalar values to strings, numbers, booleans and enums (enums by name or number).
    /// </summary>
    internal static class JsonValues
    {
        internal static object ToSimple(JsonNode node, Type type)
        {
            JsonValue value = (JsonValue)node;
            JsonValueKind kind = value.GetValueKind();
            if (type == typeof(string))
            {
                return kind == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
            }
            if (type == typeof(bool))
            {
                if (kind == JsonValueKind.True || kind == JsonValueKind.False)
                {
                    return value.GetValue<bool>();
                }
                return System.Convert.ToDouble(Number(value, kind), CultureInfo.InvariantCulture) != 0.0;
            }
            if (type.IsEnum)
            {
                if (kind == JsonValueKind.String)
                {
                    return Enum.Parse(type, value.GetValue<string>(), true);
                }
                return Enum.ToObject(type, System.Convert.ToInt64(Number(value, kind), CultureInfo.InvariantCulture));
            }
            if (type == typeof(char))
            {
                if (kind == JsonValueKind.String)
                {
                    return value.GetValue<string>()[0];
                }
                return (char)System.Convert.ToInt32(Number(value, kind), CultureInfo.InvariantCulture);
            }
            return System.Convert.ChangeType(Number(value, kind), type, CultureInfo.InvariantCulture);
        }

        private static object Number(JsonValue value, JsonValueKind kind)
        {
            string text = kind == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
            long integer;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
            {
                return integer;
            }
            ulong unsigned;
            if (ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out unsigned))
            {
                return unsigned;
            }
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
