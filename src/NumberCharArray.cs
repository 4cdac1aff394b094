/*
 * Formats numbers into a reusable char buffer without building strings. Text is written backward
 * from the end of the array, and Array, StartIndex and Length mark the valid slice. InternalSet
 * writes an integer's digits, optional commas and sign. SetFloat and SetPercentage first write
 * suffixes and fraction digits at the tail, then pass the count already written so the integer
 * part lands in front. InternalMakesureCapacity grows the array and keeps the text right-aligned.
 */
using UnityEngine;

public class NumberCharArray
{
    private char[] array;
    private int startIndex;

    public char[] Array => array;
    public int StartIndex => startIndex;
    public int Length => array.Length - startIndex;

    public NumberCharArray(int _numberCount)
    {
        array = new char[_numberCount];
        startIndex = _numberCount - 1;
    }

    public void Set(int _number, bool _comma)
    {
        // Writes from the last slot, so any earlier content is replaced.
        InternalSet(_number, _comma, 0);
    }

    public void Set(int _number, bool _comma, char _symbol)
    {
        // Room for the number's 14 chars and the two in front.
        InternalMakesureCapacity(16);
        Set(_number, _comma);
        // The symbol and a space go in front of the digits, so Set(5, false, '$') gives "$ 5".
        startIndex--;
        array[startIndex] = ' ';
        startIndex--;
        array[startIndex] = _symbol;
    }

    /// <summary>
    /// Each entry is half a unit in the p-th decimal place, so adding it before truncating rounds
    /// half up: 2.346 at precision 2 becomes 2.351 and prints "2.35".
    /// </summary>
    private static readonly float[] k_Power =
    {
        0.5f,
        0.05f,
        0.005f,
        0.0005f,
        0.00005f,
        0.000005f,
        0.0000005f,
        0.00000005f,
        0.000000005f,
        0.0000000005f,
    };

    public readonly struct EndFix
    {
        public readonly float power;
        public readonly string fix;
        public readonly int add;

        public EndFix(float _power, string _fix, int _add)
        {
            power = _power;
            fix = _fix;
            add = _add;
        }
    }

    /// <summary>
    /// Thresholds rise in order, and the last one, infinity, ends the search in SetFloat.
    /// </summary>
    public static readonly EndFix[] globalEndFixes = {
        new EndFix( 1f,                 string.Empty,   0),
        new EndFix( 1000f,              "K",            3),
        new EndFix( 1000000f,           "M",            6),
        new EndFix( 1000000000f,        "B",            9),
        new EndFix( 1000000000000f,     "T",            12),
        new EndFix( 1000000000000000f,  "P",            15),
        new EndFix( 1000000000000000000f,"E",           18),
        new EndFix( 1e+21f,             "Z",            21),
        new EndFix( 1e+24f,             "Y",            24),
        new EndFix( 1e+27f,             "O",            27),
        new EndFix( 1e+30f,             "N",            30),
        new EndFix( 1e+33f,             "D",            33),
        new EndFix( 1e+36f,             "U",            36),
        new EndFix( float.PositiveInfinity,"∞",         0),
    };

    private void InternalSet(int _number, bool _comma, int _alreadyWroteCount)
    {
        // Fourteen chars fit ten int digits, three commas and a sign; the tail chars are kept.
        InternalMakesureCapacity(14 + _alreadyWroteCount);

        if (_number == 0)
        {
            // Zero needs its own case because the digit loops write nothing when the value is 0.
            startIndex = array.Length - 1 - _alreadyWroteCount;
            array[startIndex] = '0';
            return;
        }

        int writeIndex = array.Length - 1 - _alreadyWroteCount;

        const int c_numberCharOffsetToCharset = '0';

        bool isNegative;
        if (_number < 0)
        {
            isNegative = true;
            _number = -_number;
        }
        else isNegative = false;

        if (_comma)
        {
            int index = 0;
            while (_number > 0)
            {
                // A comma goes before every fourth digit from the right: 1234567 becomes
                // "1,234,567".
                if (index == 3)
                {
                    array[writeIndex--] = ',';
                    index = 0;
                }

                array[writeIndex] = (char)(c_numberCharOffsetToCharset + _number % 10);
                _number /= 10;
                writeIndex--;
                index++;
            }
        }
        else
        {
            while (_number > 0)
            {
                array[writeIndex] = (char)(c_numberCharOffsetToCharset + _number % 10);
                _number /= 10;
                writeIndex--;
            }
        }

        if (isNegative)
        {
            array[writeIndex] = '-';
            writeIndex--;
        }

        // The loops leave writeIndex one slot before the first char written.
        startIndex = writeIndex + 1;
    }

    public void SetFloat(float _number, bool _comma, int _precision, EndFix[] endFixes = null)
    {
        if (float.IsPositiveInfinity(_number))
        {
            InternalMakesureCapacity(1);
            startIndex = array.Length - 1;
            array[startIndex] = '∞';
            return;
        }
        else if (float.IsNegativeInfinity(_number))
        {
            InternalMakesureCapacity(2);
            startIndex = array.Length - 2;
            array[startIndex] = '-';
            array[startIndex + 1] = '∞';
            return;
        }

        // The clamp keeps the k_Power index in range.
        if (_precision > 8) _precision = 8;

        InternalMakesureCapacity(120 + _precision);

        bool isNegative;
        if (_number < 0f)
        {
            isNegative = true;
            _number = -_number;
        }
        else isNegative = false;

        // Starting at array.Length gives an empty slice; the suffix and fraction are written in
        // front of it.
        startIndex = array.Length;

        int wholeNumber;

        // Only whether endFixes is null matters; the table scanned is always globalEndFixes.
        if (endFixes != null)
        {
            int add = 0;
            EndFix targetEndFix = default;
            // Starting at 1 keeps i - 1 valid. For 12500, the first larger power is 1e6, so the
            // entry is "K" and the value becomes 12.5. Values under 1000 get entry 0 and no
            // suffix.
            for (int i = 1, endFixCount = globalEndFixes.Length; i < endFixCount; i++)
            {
                if (_number < globalEndFixes[i].power)
                {
                    targetEndFix = globalEndFixes[i - 1];
                    _number /= targetEndFix.power;
                    add = targetEndFix.add;
                    break;
                }
            }

            if (add > 0)
            {
                string fix = targetEndFix.fix;
                startIndex -= fix.Length;
                for (int i = 0; i < fix.Length; i++)
                {
                    array[startIndex + i] = fix[i];
                }
            }
        }
        else
        {
            // qigeshu counts the divisions by ten until the value is at most 1e7.
            int qigeshu = 0;
            while (_number > 10000000f)
            {
                _number /= 10f;
                qigeshu++;
            }

            // Multiplying back keeps the dropped digits in groups of three. For 3.5e10 there are
            // four divisions, so the value is 3.5e6; that becomes 3.5e7 with qigeshu 3.
            int _qigeshuMod3 = qigeshu % 3;
            if (_qigeshuMod3 > 0)
            {
                qigeshu -= _qigeshuMod3;
                for (int i = 0; i < _qigeshuMod3; i++)
                {
                    _number *= 10f;
                }
            }

            if (qigeshu > 0)
            {
                if (_precision > 0)
                {
                    for (int i = 0; i < _precision; i++)
                    {
                        startIndex--;
                        array[startIndex] = '0';
                    }

                    startIndex--;
                    array[startIndex] = '.';
                    // Once digits are dropped, the fraction is printed as zeros and the later
                    // fraction step is skipped.
                    _precision = 0; //多位数字时只需要保留整数，小数点后面不要了。
                }

                while (qigeshu >= 3)
                {
                    qigeshu -= 3;
                    // This writes "1,000" or "1000", and the increment drops the '1', leaving one
                    // ",000" group. So 3.5e10 at precision 2 with commas gives
                    // "35,000,000,000.00".
                    InternalSet(1000, _comma, this.Length);
                    startIndex++;
                }
            }
        }

        _number += k_Power[_precision];
        wholeNumber = (int)_number;

        if (_precision > 0)
        {
            // The fraction digits are then pulled out one by one, multiplying by ten each time.
            _number -= wholeNumber;

            startIndex -= _precision;

            for (int i = 0; i < _precision; i++)
            {
                _number *= 10f;
                int digit = (int)_number;
                array[startIndex + i] = (char)(digit + '0');
                _number -= digit;
            }

            startIndex--;
            array[startIndex] = '.';
        }

        // Passing Length places the integer part just before everything written so far.
        InternalSet(wholeNumber, _comma, this.Length);

        // The sign goes on last so it leads the whole text.
        if (isNegative)
        {
            startIndex--;
            array[startIndex] = '-';
        }
    }

    public void SetPercentage(float _number, bool _comma, int _precision)
    {
        // Converts a ratio to percent: 0.1234 at precision 1 becomes 12.34, then 12.39 after
        // rounding, and prints "12.3 %".
        _number *= 100f;

        if (_precision > 8) _precision = 8;

        InternalMakesureCapacity(17 + _precision);
        // Always restarts from the array end, discarding earlier content, and puts " %" last.
        startIndex = array.Length - 1;

        array[startIndex] = '%';
        startIndex--;
        array[startIndex] = ' ';

        bool isNegative;
        if (_number < 0f)
        {
            isNegative = true;
            _number = -_number;
        }
        else isNegative = false;

        _number += k_Power[_precision];
        int wholeNumber = (int)_number;

        if (_precision > 0)
        {
            _number -= wholeNumber;

            // The 2 leaves room for the trailing " %".
            startIndex = array.Length - 2 - _precision;
            for (int i = 0; i < _precision; i++)
            {
                _number *= 10f;
                int digit = (int)_number;
                array[startIndex + i] = (char)(digit + '0');
                _number -= digit;
            }

            startIndex--;
            array[startIndex] = '.';
        }

        InternalSet(wholeNumber, _comma, this.Length);

        if (isNegative)
        {
            startIndex--;
            array[startIndex] = '-';
        }
    }

    private void InternalMakesureCapacity(int _capacity)
    {
        if (_capacity > array.Length)
        {
            // Growth at least doubles the array, so repeated growth is rare.
            int capacity = Mathf.Max(_capacity, array.Length * 2);
            int offset = capacity - array.Length;
            char[] arrayCopy = new char[capacity];
            // Copying at an offset keeps the text right-aligned, so shifting startIndex keeps the
            // slice valid.
            array.CopyTo(arrayCopy, offset);

            array = arrayCopy;

            startIndex += offset;
        }
    }
}
