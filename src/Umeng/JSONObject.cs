/*
 * A JSON object node that keeps its members in a string-keyed dictionary and exposes them by key,
 * by position and as a sequence. Null values are stored as JSONNull, and reading a missing key
 * returns a JSONLazyCreator rather than adding an entry. Positional access and removal walk the
 * dictionary's enumeration order with ElementAt. The node renders to compact or indented text and
 * writes a binary form of a tag byte, the member count, then each key with its value's own
 * serialization. JSON.Parse forwards to JSONNode.Parse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Umeng
{
    public class JSONObject : JSONNode, IEnumerable
    {
        public override JSONNodeType Tag => JSONNodeType.Object;
        public override bool IsObject => true;
        public override JSONNode this[string aKey]
        {
            get
            {
                // A missing key adds nothing here; the JSONLazyCreator gets this object and the
                // key, so any later attach is left to that type.
                if (m_Dict.TryGetValue(aKey, out var value))
                    return value;
                return new JSONLazyCreator(this, aKey);
            }
            set
            {
                // Null is swapped for JSONNull so every stored value can be rendered and
                // serialized without null checks.
                if (value == null)
                    value = new JSONNull();
                if (m_Dict.ContainsKey(aKey))
                    m_Dict[aKey] = value;
                else
                    m_Dict.Add(aKey, value);
            }
        }
        public override JSONNode this[int aIndex]
        {
            get
            {
                // Position follows the dictionary's enumeration order, and ElementAt walks to it,
                // so each positional access costs up to Count steps; out of range yields null.
                if (aIndex < 0 || aIndex >= m_Dict.Count)
                    return null;
                return m_Dict.ElementAt(aIndex).Value;
            }
            set
            {
                if (value == null)
                    value = new JSONNull();
                // An out-of-range index is ignored silently instead of appending, because there is
                // no key to store the value under.
                if (aIndex < 0 || aIndex >= m_Dict.Count)
                    return;
                string key = m_Dict.ElementAt(aIndex).Key;
                m_Dict[key] = value;
            }
        }
        public override int Count => m_Dict.Count;
        private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();
        public override void Add(string aKey, JSONNode aItem)
        {
            if (aItem == null)
                aItem = new JSONNull();
            // A null or empty key gets a fresh GUID string as its key, so such items are all kept
            // as separate entries instead of overwriting each other.
            if (!string.IsNullOrEmpty(aKey))
            {
                if (m_Dict.ContainsKey(aKey))
                    m_Dict[aKey] = aItem;
                else
                    m_Dict.Add(aKey, aItem);
            }
            else
                m_Dict.Add(Guid.NewGuid().ToString(), aItem);
        }
        public override JSONNode Remove(string aKey)
        {
            if (!m_Dict.ContainsKey(aKey))
                return null;
            JSONNode result = m_Dict[aKey];
            m_Dict.Remove(aKey);
            return result;
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_Dict.Count)
                return null;
            var item = m_Dict.ElementAt(aIndex);
            m_Dict.Remove(item.Key);
            return item.Value;
        }
        public override JSONNode Remove(JSONNode aNode)
        {
            try
            {
                // First throws when no value matches; the catch turns that into a null return, and
                // only the first matching entry is removed.
                var item = m_Dict.Where(k => k.Value == aNode).First();
                m_Dict.Remove(item.Key);
                return aNode;
            }
            catch
            {
                return null;
            }
        }

        public override IEnumerable<JSONNode> Children
        {
            get { foreach (KeyValuePair<string, JSONNode> N in m_Dict) yield return N.Value; }
        }
        /// <summary>
        /// Yields KeyValuePair entries, whereas Children yields only the values.
        /// </summary>
        public new IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
                yield return N;
        }
        public override string ToString()
        {
            string result = "{";
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                // The string is just "{" until the first member is added, so a length over 2 means
                // at least one member is already written; for example, after "{\"a\":1" the next
                // member is preceded by ", ".
                if (result.Length > 2)
                    result += ", ";
                result += "\"" + Escape(N.Key) + "\"" + ":" + N.Value.ToString();
            }
            result += "}";
            return result;
        }
        internal override string ToString(string aIndent, string aPrefix)
        {
            string result = "{ ";
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                // The indented form starts with "{ " (length 2), so the same test uses 3 to place
                // the comma only before the second and later members.
                if (result.Length > 3)
                    result += ", ";
                result += "\n" + aPrefix + aIndent + "\"" + Escape(N.Key) + "\" : ";
                result += N.Value.ToString(aIndent, aPrefix + aIndent);
            }
            result += "\n" + aPrefix + "}";
            return result;
        }
        public override void Serialize(BinaryWriter aWriter)
        {
            // The layout is a tag byte, the Int32 count, then for each member its length-prefixed
            // key string and the value's own serialized form.
            aWriter.Write((byte)JSONBinaryTag.Class);
            aWriter.Write(m_Dict.Count);
            foreach (string K in m_Dict.Keys)
            {
                aWriter.Write(K);
                m_Dict[K].Serialize(aWriter);
            }
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
