using System;
using System.Collections;

/// <summary>Checks player text against the cloud word filter.</summary>
public static class WordFilter
{
    /// <summary>
    /// Gives the filtered words found in <paramref name="text"/> (comma-separated), an empty string
    /// when it is clean, or null when the check failed.
    /// </summary>
    public static IEnumerator Filter(string text, Action<string> onResult)
    {
        return TcbUtil.Call(TcbUtil.WordFilterFunction, new { text = text ?? string.Empty },
            answer => (string)answer["found"] ?? string.Empty, null, onResult);
    }
}
