// Stand-in for the JSON base bundled with the Umeng analytics SDK (JSONNode, its enums, parsing and writing),
// the base that src/Umeng/JSONObject.cs derives from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Umeng
{
    /// <summary>Kind of a JSON node: an object reports Object, the other nodes None.</summary>
    public enum JSONNodeType
    {
        Object = 2, None = 7,
    }

    /// <summary>Leading byte of a node in the binary form written by <see cref="JSONNode.Serialize"/>.</summary>
    public enum JSONBinaryTag
    {
        Array = 1, Class = 2, Value = 3, IntValue = 4, DoubleValue = 5, BoolValue = 6, NullValue = 8,
    }

    /// <summary>
    /// Base of every JSON node. Leaf defaults: indexers read null and ignore writes, no children.
    /// <c>== null</c> is true for null, <see cref="JSONNull"/> and a <see cref="JSONLazyCreator"/> not yet created.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual JSONNodeType Tag => JSONNodeType.None;
        public virtual bool IsObject => false;

        public virtual JSONNode this[string aKey] { get => null; set { } }
        public virtual JSONNode this[int aIndex] { get => null; set { } }
        public virtual int Count => 0;
        public virtual void Add(string aKey, JSONNode aItem) { }
        public virtual void Add(JSONNode aItem) => Add("", aItem);
        public virtual JSONNode Remove(string aKey) => null;
        public virtual JSONNode Remove(int aIndex) => null;
        public virtual JSONNode Remove(JSONNode aNode) => null;
        public virtual IEnumerable<JSONNode> Children { get { yield break; } }

        /// <summary>Enumerates the children (an object enumerates its key/value pairs instead).</summary>
        public IEnumerator GetEnumerator() => Children.GetEnumerator();

        /// <summary>The node's value as text ("" for containers).</summary>
        public virtual string Value => "";
        public virtual double AsDouble =>
            double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
        public int AsInt => (int)AsDouble;

        /// <summary>Compact JSON text.</summary>
        public override string ToString() => "null";
        /// <summary>Indented JSON text (only an object indents; other nodes write their compact text).</summary>
        internal virtual string ToString(string aIndent, string aPrefix) => ToString();

        /// <summary>Writes the node in binary form (read back by <see cref="Deserialize"/>).</summary>
        public virtual void Serialize(BinaryWriter aWriter) => aWriter.Write((byte)JSONBinaryTag.NullValue);

        public static implicit operator JSONNode(string s) => s == null ? new JSONNull() : new JSONString(s);
        public static implicit operator JSONNode(double n) => new JSONNumber(n);
        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;

        private static bool IsNullLike(object o) => o is null || o is JSONNull || (o is JSONLazyCreator lazy && !lazy.IsCreated);
        public static bool operator ==(JSONNode a, object b) => ReferenceEquals(a, b) || (IsNullLike(a) && IsNullLike(b));
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => IsNullLike(this) ? 0 : base.GetHashCode();

        /// <summary>Escapes a string for use between JSON quotes.</summary>
        public static string Escape(string aText)
        {
            var sb = new StringBuilder(aText.Length + 2);
            foreach (char c in aText)
            {
                int i = "\"\\\n\r\t\b\f".IndexOf(c);
                if (i >= 0)
                    sb.Append('\\').Append("\"\\nrtbf"[i]);
                else if (c < ' ')
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>Parses JSON text; throws <see cref="FormatException"/> on malformed input.</summary>
        public static JSONNode Parse(string aJSON)
        {
            int pos = 0;
            JSONNode result = ParseValue(aJSON, ref pos);
            SkipSpace(aJSON, ref pos);
            if (pos != aJSON.Length)
                throw Error(aJSON, pos, "unexpected text after the value");
            return result;
        }

        private static FormatException Error(string s, int pos, string what) =>
            new FormatException($"JSON: {what} at {pos}" + (pos < s.Length ? $" ('{s[pos]}')" : " (end)"));

        private static readonly Regex NumberPattern = new Regex(@"\G-?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?");

        private static bool At(string s, int pos, char c) => pos < s.Length && s[pos] == c;

        private static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && " \t\n\r".IndexOf(s[pos]) >= 0)
                pos++;
        }

        private static void Expect(string s, ref int pos, char c)
        {
            SkipSpace(s, ref pos);
            if (!At(s, pos, c))
                throw Error(s, pos, $"'{c}' expected");
            pos++;
        }

        private static JSONNode ParseValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (At(s, pos, '"'))
                return new JSONString(ParseString(s, ref pos));
            if (At(s, pos, '{') || At(s, pos, '['))
            {
                bool isObject = s[pos++] == '{';
                char close = isObject ? '}' : ']';
                JSONNode node = isObject ? new JSONObject() : new JSONArray();
                SkipSpace(s, ref pos);
                if (At(s, pos, close))
                {
                    pos++;
                    return node;
                }
                while (true)
                {
                    if (isObject)
                    {
                        SkipSpace(s, ref pos);
                        if (!At(s, pos, '"'))
                            throw Error(s, pos, "key expected");
                        string key = ParseString(s, ref pos);
                        Expect(s, ref pos, ':');
                        node[key] = ParseValue(s, ref pos);
                    }
                    else
                        node.Add(ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (!At(s, pos, ','))
                        break;
                    pos++;
                }
                Expect(s, ref pos, close);
                return node;
            }
            foreach (string word in new[] { "true", "false", "null" })
            {
                if (string.CompareOrdinal(s, pos, word, 0, word.Length) == 0)
                {
                    pos += word.Length;
                    return word == "null" ? new JSONNull() : new JSONBool(word == "true");
                }
            }
            Match number = NumberPattern.Match(s, pos);
            if (!number.Success)
                throw Error(s, pos, "value expected");
            pos += number.Length;
            return new JSONNumber(double.Parse(number.Value, NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        private static string ParseString(string s, ref int pos)
        {
            var sb = new StringBuilder();
            pos++; // opening quote
            while (true)
            {
                if (pos >= s.Length)
                    throw Error(s, pos, "unterminated string");
                char c = s[pos++];
                if (c == '"')
                    return sb.ToString();
                if (c < ' ')
                    throw Error(s, pos - 1, "control character in string");
                if (c != '\\')
                    sb.Append(c);
                else if (At(s, pos, 'u'))
                {
                    if (pos + 5 > s.Length || !int.TryParse(s.AsSpan(pos + 1, 4), NumberStyles.AllowHexSpecifier,
                            CultureInfo.InvariantCulture, out int code))
                        throw Error(s, pos, "four hex digits expected");
                    sb.Append((char)code);
                    pos += 5;
                }
                else
                {
                    int i = pos < s.Length ? "\"\\/bfnrt".IndexOf(s[pos]) : -1;
                    if (i < 0)
                        throw Error(s, pos, "unknown escape");
                    sb.Append("\"\\/\b\f\n\r\t"[i]);
                    pos++;
                }
            }
        }

        /// <summary>Reads a node written by <see cref="Serialize"/>.</summary>
        public static JSONNode Deserialize(BinaryReader aReader)
        {
            var tag = (JSONBinaryTag)aReader.ReadByte();
            if (tag == JSONBinaryTag.Array || tag == JSONBinaryTag.Class)
            {
                JSONNode node = tag == JSONBinaryTag.Array ? new JSONArray() : new JSONObject();
                for (int i = aReader.ReadInt32(); i > 0; i--)
                {
                    if (tag == JSONBinaryTag.Array)
                        node.Add(Deserialize(aReader));
                    else
                        node[aReader.ReadString()] = Deserialize(aReader);
                }
                return node;
            }
            return tag switch
            {
                JSONBinaryTag.Value => new JSONString(aReader.ReadString()),
                JSONBinaryTag.IntValue => new JSONNumber(aReader.ReadInt32()),
                JSONBinaryTag.DoubleValue => new JSONNumber(aReader.ReadDouble()),
                JSONBinaryTag.BoolValue => new JSONBool(aReader.ReadBoolean()),
                JSONBinaryTag.NullValue => new JSONNull(),
                _ => throw new FormatException($"JSON: unknown binary tag {(int)tag}"),
            };
        }
    }
}
