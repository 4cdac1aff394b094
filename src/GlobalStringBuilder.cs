/*
 * Builds text for TextMeshPro labels through a stack of reused StringBuilders, so nested
 * formatting calls do not overwrite each other. Begin (or Clear, which calls it) moves to the next
 * builder, every Append writes to the builder on top, and ToString pops it again by default.
 * Numbers are formatted through one shared NumberCharArray buffer and then copied in as a slice.
 * Several helpers zero-pad numbers and wrap the padding in rich-text color tags. The TextMeshPro
 * overload hands a shared char array to SetCharArray instead of creating a string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TMPro;
using Unity.Mathematics;

public static class GlobalStringBuilder
{
    const string darkMobileColorText = "<color=#B4B4B4>";
    const string darkMoneyColorText = "<color=#32323260>";
    const string effectColorText = "<color=#FFAE59FF>";
    const string effectValueColorText = "<color=#85D9E1FF>";
    const string darkEffectColorText = "<color=#222222FF>";
    const string startColorText = "<color=#";
    const string endColorText = "</color>";
    const string startSizeText = "<size=";
    const string endSizeText = "</size>";

    /// <summary>
    /// Stack of builders indexed by currentIndex. Builders are created on first use and kept, so a
    /// reused builder still holds old text until Clear sets its length to zero.
    /// </summary>
    static StringBuilder[] builders = new StringBuilder[] { new StringBuilder() };
    static NumberCharArray charArray = new NumberCharArray(64);

    /// <summary>
    /// Shared copy target for the TextMeshPro overload. It starts at 2048 chars and grows to the
    /// builder length when a longer text is copied.
    /// </summary>
    static char[] toStringCharArray = new char[2048];

    /// <summary>
    /// Starts at -1 (empty stack), so every access to sb needs a prior Begin or Clear, and each one
    /// must be matched by one End or ending ToString to keep depth aligned.
    /// </summary>
    static int currentIndex = -1;
    public static void Begin()
    {
        ++currentIndex;
        while (currentIndex >= builders.Length)
        {
            Array.Resize(ref builders, builders.Length + 1);
            builders[builders.Length - 1] = new StringBuilder();
        }
    }

    public static void End()
    {
        --currentIndex;
    }
    static StringBuilder sb => builders[currentIndex];

    public static int Length => sb.Length;

    /// <summary>
    /// With the default argument this pushes a new level, so a Clear must be balanced like Begin.
    /// Pass false to empty the current builder without pushing.
    /// </summary>
    public static void Clear(bool _begin = true)
    {
        if (_begin) Begin();
        sb.Length = 0;
    }

    public static void RemoveChar(int _count)
    {
        if (sb.Length >= _count) sb.Length -= _count;
        else sb.Length = 0;
    }

    public static void Append(char _char) => sb.Append(_char);

    /// <summary>
    /// Example: ('x', 2) appends two spaces, 'x', then two spaces.
    /// </summary>
    public static void Append(char _char, int _spacing)
    {
        for (int i = 0; i < _spacing; i++) Append(' ');
        Append(_char);
        for (int i = 0; i < _spacing; i++) Append(' ');
    }

    public static void Append(int _value) => sb.Append(_value);

    public static void Append(int _value, bool _comma)
    {
        charArray.Set(_value, _comma);
        Append(charArray);
    }

    public static void Append(int _value, bool _comma, char _prefix)
    {
        charArray.Set(_value, _comma, _prefix);
        Append(charArray);
    }

    /// <summary>
    /// Converts bytes to mebibytes with a floor of 0.01, so 0 or negative sizes show as 0.01.
    /// Example: 5,242,880 bytes gives 5.0 before the " MB" suffix.
    /// </summary>
    public static void AppendSize(long _value)
    {
        Append((float)math.max(_value / (1024.0 * 1024.0), 0.01), false, 2, false, 1000000f, 1);
        Append(' ');
        Append('M');
        Append('B');
    }


    public static void Append(float _value) => sb.Append(_value);

    public static void Append(float _value, bool _comma, int _precision, bool _percentage, float _sizeTriggerEndFixes = 1000000f, int _extraPrecisionIfEndFixesTrigger = 1)
    {
        // A value switches to the end-fix table only if it reaches both the caller's trigger and
        // the table's second entry power, and it then gets the extra precision digits.
        if (_percentage) charArray.SetPercentage(_value, _comma, _precision);
        else if (_value >= _sizeTriggerEndFixes && _value >= NumberCharArray.globalEndFixes[1].power) charArray.SetFloat(_value, _comma, _precision + _extraPrecisionIfEndFixesTrigger, NumberCharArray.globalEndFixes);
        else charArray.SetFloat(_value, _comma, _precision);
        Append(charArray);
    }

    public static void Append(bool _value) => sb.Append(_value);

    public static void Append(short _value) => sb.Append(_value);

    public static void Append(byte _value) => sb.Append(_value);

    public static void Append(ushort _value) => sb.Append(_value);


    public static void Append(string _string) => sb.Append(_string);


    /// <summary>
    /// Inserts at index 0 of the whole builder, so it expects an empty builder. Example: point 5,
    /// max 10 gives "5/10"; padCount = 4 - 2 - 1 = 1, so one color-tagged '0' is inserted in front,
    /// and then "LV ". With no max, the point is padded to four digits and "/∞" is added.
    /// </summary>
    public static void AppendPeakPointAssign(int _point, int _maxAssignablePoint, bool isMobile = false)
    {
        sb.Append(_point);

        // Captured before any tags are added, so it counts only the digits of the point.
        int pointLength = sb.Length;
        if (_point == 0)
        {
            sb.Append(endColorText);
            sb.Insert(0, isMobile ? darkMobileColorText : darkMoneyColorText);
        }

        if (_maxAssignablePoint != 0)
        {
            sb.Append('/');
            int maxStartIndex = sb.Length;
            sb.Append(_maxAssignablePoint);
            int padCount = sb.Length - maxStartIndex - pointLength;
            if (padCount > 0)
            {
                sb.Insert(0, endColorText);
                for (int i = 0; i < padCount; i++) sb.Insert(0, 0);
                sb.Insert(0, isMobile ? darkMobileColorText : darkMoneyColorText);
            }

            sb.Insert(0, isMobile ? "LEVEL " : "LV ");
        }
        else
        {
            int padCount = 4 - pointLength;
            if (padCount > 0)
            {
                sb.Insert(0, endColorText);
                for (int i = 0; i < padCount; i++) sb.Insert(0, 0);
                sb.Insert(0, isMobile ? darkMobileColorText : darkMoneyColorText);
            }

            sb.Insert(0, isMobile ? "LEVEL " : "LV ");
            sb.Append("/∞");
        }
    }

    /// <summary>
    /// Always wraps the padding in a tag pair, even when no zeros are needed. Example: (42, 5)
    /// gives the opening tag, "000", "&lt;/color&gt;", then "42".
    /// </summary>
    public static void AppendCalcNumber(int _number, int _length)
    {
        int startIndex = sb.Length;
        sb.Append(_number);

        int length = sb.Length - startIndex;

        // All three inserts go to startIndex, so they end up in reverse order: open tag, zeros,
        // close tag, then the number.
        sb.Insert(startIndex, endColorText);
        int padCount = _length - length;
        for (int i = 0; i < padCount; ++i) sb.Insert(startIndex, '0');
        sb.Insert(startIndex, darkMoneyColorText);
    }

    public static void AppendNumber(int _number, int _length)
    {
        int startIndex = sb.Length;
        sb.Append(_number);

        int length = sb.Length - startIndex;

        int padCount = _length - length;
        for (int i = 0; i < padCount; ++i) sb.Insert(startIndex, '0');
    }

    /// <summary>
    /// Unlike AppendCalcNumber, no tags are added when the number already fills _length.
    /// </summary>
    public static void AppendMobileNumber(int _number, int _length)
    {
        int startIndex = sb.Length;
        sb.Append(_number);

        int length = sb.Length - startIndex;

        int padCount = _length - length;
        if (padCount > 0)
        {
            sb.Insert(startIndex, endColorText);
            for (int i = 0; i < padCount; ++i) sb.Insert(startIndex, '0');
            sb.Insert(startIndex, darkMobileColorText);
        }
    }

    public static void AppendMoney(char _symbol, int _value)
    {
        if (_value < 0)
        {
            sb.Append('-');
            _value = -_value;
        }

        // Clamped so that adding 1,000,000,000 below stays a ten-digit number and the grouped text
        // has a fixed width.
        if (_value >= 1000000000) _value = 999999999;

        int startIndex = sb.Length + 2;
        Append(1000000000 + _value, true);
        // The leading "1" and the comma after it are overwritten with the symbol and a space.
        // Example: '$', 1234 becomes "1,000,001,234" and then "$ 000,001,234".
        sb[startIndex - 2] = _symbol;
        sb[startIndex - 1] = ' ';
        int length = sb.Length;
        bool haveEnd = false;
        // Finds the first digit that is not a leading zero or comma and closes the color tag
        // there. For 1234 this gives "$ <tag>000,00</color>1,234".
        for (int i = startIndex; i < length; ++i)
        {
            switch (sb[i])
            {
                case ',':
                case '0':
                    continue;
            }
            sb.Insert(i, endColorText);
            haveEnd = true;
            break;
        }
        // For a value of 0 every char is a zero or comma, so the tag closes before the final '0'
        // and that digit stays uncolored.
        if (!haveEnd) sb.Insert(length - 1, endColorText);
        sb.Insert(startIndex, darkMoneyColorText);
    }


    static void Append(NumberCharArray _charArray) => sb.Append(_charArray.Array, _charArray.StartIndex, _charArray.Length);


    public static void AppendLine(string _string) => sb.AppendLine(_string);


    public static void NewLine() => sb.AppendLine();

    public static void RemoveEmptyLine() => RemoveChar(Environment.NewLine.Length);

    public static string ToString() => ToString(true);

    public static string ToString(bool _end = true)
    {
        string str = sb.ToString();
        if (_end) End();
        return str;
    }

    /// <summary>
    /// An empty builder clears a non-empty label with a zero-length SetCharArray, and a null text
    /// is replaced by an empty string.
    /// </summary>
    public static void ToString(TextMeshProUGUI _text, bool _end = true)
    {
        try
        {
            if (sb.Length == 0)
            {
                if (_text.text == null)
                {
                    _text.text = string.Empty;
                }
                else if (!_text.text.Equals(string.Empty))
                {
                    _text.SetCharArray(toStringCharArray, 0, 0);
                }
            }
            else
            {
                int length = sb.Length;
                if (length > toStringCharArray.Length) Array.Resize(ref toStringCharArray, length);
                sb.CopyTo(0, toStringCharArray, 0, length);

                bool same = false;
                // Only texts of up to 30 chars are compared with the label, to skip a redundant
                // SetCharArray. Longer texts are always set.
                if (_text.text != null && _text.text.Length == length && length <= 30)
                {
                    same = true;
                    for (int i = 0; i < length; ++i)
                    {
                        if (_text.text[i] != toStringCharArray[i])
                        {
                            same = false;
                            break;
                        }
                    }
                }
                if (!same) _text.SetCharArray(toStringCharArray, 0, sb.Length);
            }
        }
        finally
        {
            // Runs even if the label update throws, so the builder stack depth stays balanced.
            if (_end) End();
        }
    }

    public static void ToStringDirectly(TextMeshProUGUI _text, int _number, bool _comma)
    {
        // Clear pushes and ToString pops, so this call leaves the stack depth unchanged.
        Clear();
        Append(_number, _comma);
        ToString(_text);
    }

    /// <summary>
    /// Expects the hex digits without '#', because startColorText already ends with it.
    /// </summary>
    public static void BeginColor(string _colorHex)
    {
        sb.Append(startColorText);
        sb.Append(_colorHex);
        sb.Append('>');
    }

    public static void EndColor() => sb.Append(endColorText);

    public static void BeginSize(int _size)
    {
        sb.Append(startSizeText);
        Append(_size, false);
        sb.Append('>');
    }

    public static void EndSize() => sb.Append(endSizeText);

    /// <summary>
    /// The index is absolute within the current builder, not relative to the last append.
    /// </summary>
    public static void Change(int _index, char _char) => sb[_index] = _char;

}
