// Stand-in for TextMeshPro's TMPro text classes (TMP_Text, TextMeshProUGUI, TMP_TextInfo, TMP_LinkInfo,
// TMP_TextUtilities; called members only). Layout is plain: one line, one unit per visible character.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A link found in the text: its id and the visible characters between its tags.</summary>
    public struct TMP_LinkInfo
    {
        /// <summary>Index of the link's first visible character, and how many it holds.</summary>
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        private string id;

        internal TMP_LinkInfo(string id, int firstCharacter)
        {
            this.id = id;
            linkTextfirstCharacterIndex = firstCharacter;
            linkTextLength = 0;
        }

        public string GetLinkID() => id;
    }

    /// <summary>What the text shows once its rich text tags are taken out.</summary>
    public class TMP_TextInfo
    {
        /// <summary>Number of visible characters (tags stripped, &lt;br&gt; as a line feed).</summary>
        public int characterCount;
        public TMP_LinkInfo[] linkInfo;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        // TMP's rich text tags; anything else in angle brackets is shown as written.
        private static readonly Regex tag = new Regex(
            "\\G<(/?)(b|i|u|s|br|color|size|link|mark|alpha|font|sup|sub|style|material|nobr|noparse|lowercase|uppercase|smallcaps|cspace|mspace|voffset|indent|align|width|line-height|pos|rotate|margin|sprite)(?:=(\"[^\"]*\"|[^>]*))?>",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        [SerializeField] protected string m_text = string.Empty;
        private TMP_TextInfo m_textInfo;

        public virtual string text
        {
            get => m_text;
            set
            {
                value ??= string.Empty;
                if (m_text != value)
                {
                    m_text = value;
                    m_textInfo = null;
                }
            }
        }

        /// <summary>The parsed text; rebuilt after the text changes.</summary>
        public TMP_TextInfo textInfo => m_textInfo ??= Parse();

        public void SetCharArray(char[] sourceText, int start, int length) => text = new string(sourceText, start, length);

        private TMP_TextInfo Parse()
        {
            var visible = new StringBuilder(m_text.Length);
            var links = new List<TMP_LinkInfo>();
            int open = -1;
            for (int i = 0; i < m_text.Length; i++)
            {
                Match m = m_text[i] == '<' ? tag.Match(m_text, i) : Match.Empty;
                if (!m.Success)
                {
                    visible.Append(m_text[i]);
                    continue;
                }
                string name = m.Groups[2].Value.ToLowerInvariant();
                bool closing = m.Groups[1].Length > 0;
                if (name == "br")
                {
                    visible.Append('\n');
                }
                else if (name == "link")
                {
                    CloseLink(links, ref open, visible.Length);
                    if (!closing)
                    {
                        Group value = m.Groups[3];
                        bool quoted = value.Length >= 2 && value.Value[0] == '"';
                        string id = quoted ? value.Value.Substring(1, value.Length - 2) : value.Value;
                        links.Add(new TMP_LinkInfo(id, visible.Length));
                        open = links.Count - 1;
                    }
                }
                i += m.Length - 1;
            }
            CloseLink(links, ref open, visible.Length);
            return new TMP_TextInfo { characterCount = visible.Length, linkInfo = links.ToArray() };
        }

        /// <summary>Ends the open link (if any) at <paramref name="end"/> visible characters.</summary>
        private static void CloseLink(List<TMP_LinkInfo> links, ref int open, int end)
        {
            if (open >= 0)
            {
                TMP_LinkInfo link = links[open];
                link.linkTextLength = end - link.linkTextfirstCharacterIndex;
                links[open] = link;
                open = -1;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public static class TMP_TextUtilities
    {
        /// <summary>
        /// Index into <c>text.textInfo.linkInfo</c> of the link holding the character under
        /// <paramref name="position"/>, or -1. The visible characters lie on one line starting at the
        /// text's transform.position.x, one world (= screen) unit each, so only x matters.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            TMP_TextInfo info = text.textInfo;
            float x = position.x - text.transform.position.x;
            if (x < 0f || x >= info.characterCount)
            {
                return -1;
            }
            int character = (int)x;
            for (int i = 0; i < info.linkInfo.Length; i++)
            {
                TMP_LinkInfo link = info.linkInfo[i];
                if (character >= link.linkTextfirstCharacterIndex &&
                    character < link.linkTextfirstCharacterIndex + link.linkTextLength)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
