// Stand-in for the JSON node types bundled with the Umeng analytics SDK (array, string, number, bool, null,
// and the lazy node a missing object key reads as).
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Umeng
{
    /// <summary>An ordered list of nodes.</summary>
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> m_List = new List<JSONNode>();

        public override int Count => m_List.Count;
        public override IEnumerable<JSONNode> Children => m_List;

        /// <summary>Reads null out of range.</summary>
        public override JSONNode this[int aIndex] => aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : null;

        /// <summary>An array ignores the key and appends.</summary>
        public override void Add(string aKey, JSONNode aItem) => m_List.Add(aItem == null ? new JSONNull() : aItem);

        public override string ToString() => "[" + string.Join(", ", m_List) + "]";

        public override void Serialize(BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Array);
            aWriter.Write(m_List.Count);
            foreach (JSONNode item in m_List)
                item.Serialize(aWriter);
        }
    }

    /// <summary>A text value.</summary>
    public class JSONString : JSONNode
    {
        private readonly string m_Data;

        public JSONString(string aData) => m_Data = aData;

        public override string Value => m_Data;
        public override string ToString() => "\"" + Escape(m_Data) + "\"";

        public override void Serialize(BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Value);
            aWriter.Write(m_Data);
        }
    }

    /// <summary>A number, kept as a double.</summary>
    public class JSONNumber : JSONNode
    {
        private readonly double m_Data;

        public JSONNumber(double aData) => m_Data = aData;

        public override double AsDouble => m_Data;
        public override string Value => m_Data.ToString("R", CultureInfo.InvariantCulture);

        /// <summary>JSON has no NaN or infinity: those are written as null.</summary>
        public override string ToString() => double.IsFinite(m_Data) ? Value : "null";

        public override void Serialize(BinaryWriter aWriter)
        {
            if (m_Data == (int)m_Data)
            {
                aWriter.Write((byte)JSONBinaryTag.IntValue);
                aWriter.Write((int)m_Data);
            }
            else
            {
                aWriter.Write((byte)JSONBinaryTag.DoubleValue);
                aWriter.Write(m_Data);
            }
        }
    }

    /// <summary>true or false.</summary>
    public class JSONBool : JSONNode
    {
        private readonly bool m_Data;

        public JSONBool(bool aData) => m_Data = aData;

        public override string Value => m_Data ? "true" : "false";
        public override string ToString() => Value;

        public override void Serialize(BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.BoolValue);
            aWriter.Write(m_Data);
        }
    }

    /// <summary>The null value (written as null by the base).</summary>
    public class JSONNull : JSONNode
    {
    }

    /// <summary>
    /// What a missing key reads as: it reads as empty (and <c>== null</c>); a write through it (a key or
    /// Add) first creates the object or array under the key in its parent, then the value in that.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode m_Parent;
        private readonly string m_Key;
        private JSONNode m_Node;

        public JSONLazyCreator(JSONNode aParent, string aKey)
        {
            m_Parent = aParent;
            m_Key = aKey;
        }

        /// <summary>True once a write has created the value in the parent.</summary>
        public bool IsCreated => m_Node is not null;

        private JSONNode Create(JSONNode aNew)
        {
            if (m_Node is null)
            {
                m_Node = aNew;
                m_Parent[m_Key] = aNew; // the parent is an object or a lazy node; keeps an empty key as it is
            }
            return m_Node;
        }

        public override JSONNode this[string aKey]
        {
            get => m_Node is null ? new JSONLazyCreator(this, aKey) : m_Node[aKey];
            set => Create(new JSONObject())[aKey] = value;
        }

        public override void Add(JSONNode aItem) => Create(new JSONArray()).Add(aItem);
    }
}
