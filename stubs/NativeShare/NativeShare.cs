// Stand-in for the NativeShare plugin (called members only): this device has no share sheet, so
// nothing is shared and the callback is told so.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Builds a share request (chainable); <see cref="Share"/> reports <see cref="ShareResult.NotShared"/>.</summary>
public class NativeShare
{
    public enum ShareResult
    {
        Shared = 1,
        NotShared = 2,
    }

    public delegate void ShareResultCallback(ShareResult result, string shareTarget);

    private string title, text, url;
    private readonly List<string> targets = new List<string>();
    private ShareResultCallback callback;

    public NativeShare SetTitle(string title)
    {
        this.title = title;
        return this;
    }

    public NativeShare SetText(string text)
    {
        this.text = text;
        return this;
    }

    public NativeShare SetUrl(string url)
    {
        this.url = url;
        return this;
    }

    public NativeShare AddTarget(string androidPackageName)
    {
        targets.Add(androidPackageName);
        return this;
    }

    public NativeShare SetCallback(ShareResultCallback callback)
    {
        this.callback = callback;
        return this;
    }

    /// <summary>Offers the share; no app on this device takes it, so the callback gets NotShared.</summary>
    public void Share()
    {
        Debug.Log($"NativeShare: nothing to share with ({string.Join(", ", targets)}): \"{title}\" {text} {url}");
        callback?.Invoke(ShareResult.NotShared, null);
    }
}
