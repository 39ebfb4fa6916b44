// Stands in for the SimpleJSON library: the string, number, bool and null value nodes.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONString : JSONNode
    {
        string m_Data;

        public JSONString(string aData)
        {
            m_Data = aData;
        }

        public override string Value
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

        internal override void Write(Utf8JsonWriter aWriter)
        {
            aWriter.WriteStringValue(m_Data);
        }
    }

    public class JSONNumber : JSONNode
    {
        double m_Data;

        public JSONNumber(double aData)
        {
            m_Data = aData;
        }

        public override string Value
        {
            get { return m_Data.ToString("R", CultureInfo.InvariantCulture); }
            set
            {
                double v;
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                {
                    m_Data = v;
                }
            }
        }

        public override double AsDouble
        {
            get { return m_Data; }
        }

        public override long AsLong
        {
            get { return (long)m_Data; }
        }

        public override bool AsBool
        {
            get { return m_Data != 0.0; }
        }

        internal override void Write(Utf8JsonWriter aWriter)
        {
            aWriter.WriteNumberValue(m_Data);
        }
    }

    public class JSONBool : JSONNode
    {
        bool m_Data;

        public JSONBool(bool aData)
        {
            m_Data = aData;
        }

        public override string Value
        {
            get { return m_Data ? "true" : "false"; }
            set
            {
                bool v;
                if (bool.TryParse(value, out v))
                {
                    m_Data = v;
                }
            }
        }

        public override double AsDouble
        {
            get { return m_Data ? 1.0 : 0.0; }
        }

        public override bool AsBool
        {
            get { return m_Data; }
        }

        internal override void Write(Utf8JsonWriter aWriter)
        {
            aWriter.WriteBooleanValue(m_Data);
        }
    }

    public class JSONNull : JSONNode
    {
        public override string Value
        {
            get { return "null"; }
        }

        public override bool IsNull
        {
            get { return true; }
        }

        internal override void Write(Utf8JsonWriter aWriter)
        {
            aWriter.WriteNullValue();
        }
    }
}
