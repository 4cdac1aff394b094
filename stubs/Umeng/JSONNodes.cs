// Stand-in for the JSON node types bundled with the Umeng analytics SDK (array, string, number, bool, null,
// and the lazy node a missing object key reads as).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Umeng
{
    /// <summary>An ordered list of nodes.</summary>
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNodeType Tag => JSONNodeType.Array;
        public override bool IsArray => true;
        public override int Count => m_List.Count;
        public override IEnumerable<JSONNode> Children => m_List;

        /// <summary>Reads null out of range; a write out of range appends.</summary>
        public override JSONNode this[int aIndex]
        {
            get => aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : null;
            set
            {
                if (value == null)
                    value = new JSONNull();
                if (aIndex >= 0 && aIndex < m_List.Count)
                    m_List[aIndex] = value;
                else
                    m_List.Add(value);
            }
        }

        /// <summary>An array ignores the key and appends.</summary>
        public override void Add(string aKey, JSONNode aItem) => m_List.Add(aItem == null ? new JSONNull() : aItem);

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_List.Count)
                return null;
            JSONNode item = m_List[aIndex];
            m_List.RemoveAt(aIndex);
            return item;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            int index = m_List.FindIndex(n => ReferenceEquals(n, aNode));
            return index < 0 ? null : Remove(index);
        }

        public override string ToString() => "[" + string.Join(", ", m_List) + "]";

        internal override string ToString(string aIndent, string aPrefix) => m_List.Count == 0 ? "[]" : "[ "
            + string.Join(", ", m_List.Select(n => "\n" + aPrefix + aIndent + n.ToString(aIndent, aPrefix + aIndent)))
            + "\n" + aPrefix + "]";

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
        private string m_Data;

        public JSONString(string aData) => m_Data = aData ?? "";

        public override JSONNodeType Tag => JSONNodeType.String;
        public override bool IsString => true;
        public override string Value { get => m_Data; set => m_Data = value ?? ""; }
        internal override string ToString(string aIndent, string aPrefix) => "\"" + Escape(m_Data) + "\"";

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

        public override JSONNodeType Tag => JSONNodeType.Number;
        public override bool IsNumber => true;
        public override double AsDouble => m_Data;
        public override long AsLong => (long)m_Data;
        public override bool AsBool => m_Data != 0;

        public override string Value => m_Data.ToString("R", CultureInfo.InvariantCulture);

        /// <summary>JSON has no NaN or infinity: those are written as null.</summary>
        internal override string ToString(string aIndent, string aPrefix) =>
            double.IsFinite(m_Data) ? Value : "null";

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

        public override JSONNodeType Tag => JSONNodeType.Boolean;
        public override bool IsBoolean => true;
        public override bool AsBool => m_Data;
        public override double AsDouble => m_Data ? 1 : 0;
        public override string Value => m_Data ? "true" : "false";
        internal override string ToString(string aIndent, string aPrefix) => Value;

        public override void Serialize(BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.BoolValue);
            aWriter.Write(m_Data);
        }
    }

    /// <summary>The null value.</summary>
    public class JSONNull : JSONNode
    {
        public override JSONNodeType Tag => JSONNodeType.NullValue;
        public override bool IsNull => true;
        public override string Value => "null";
        public override double AsDouble => 0;
        public override bool AsBool => false;
    }

    /// <summary>
    /// What a missing key reads as: it reads as empty (and <c>== null</c>); a write through it (a key, an index
    /// or Add) first creates the object or array under the key in its parent, then the value in that.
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
                if (m_Parent is JSONObject || m_Parent is JSONLazyCreator)
                    m_Parent[m_Key] = aNew; // keeps an empty key as it is
                else
                    m_Parent?.Add(m_Key, aNew);
            }
            return m_Node;
        }

        public override JSONNodeType Tag => m_Node?.Tag ?? JSONNodeType.None;
        public override int Count => m_Node?.Count ?? 0;
        public override IEnumerable<JSONNode> Children => m_Node?.Children ?? base.Children;
        public override string Value => m_Node?.Value ?? "";
        public override double AsDouble => m_Node?.AsDouble ?? 0;
        public override long AsLong => m_Node?.AsLong ?? 0;
        public override bool AsBool => m_Node?.AsBool ?? false;

        public override JSONNode this[string aKey]
        {
            get => m_Node is null ? new JSONLazyCreator(this, aKey) : m_Node[aKey];
            set => Create(new JSONObject())[aKey] = value;
        }

        public override JSONNode this[int aIndex]
        {
            get => m_Node?[aIndex];
            set => Create(new JSONArray())[aIndex] = value;
        }

        public override void Add(string aKey, JSONNode aItem) => Create(new JSONObject()).Add(aKey, aItem);
        public override void Add(JSONNode aItem) => Create(new JSONArray()).Add(aItem);
        public override string ToString() => m_Node?.ToString() ?? "null";
        internal override string ToString(string aIndent, string aPrefix) => m_Node?.ToString(aIndent, aPrefix) ?? "null";

        public override void Serialize(BinaryWriter aWriter)
        {
            if (m_Node is null)
                base.Serialize(aWriter);
            else
                m_Node.Serialize(aWriter);
        }
    }
}
