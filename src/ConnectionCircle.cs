using UnityEngine;

/// <summary>
/// The "connecting" spinner. Every waiting request requires it and releases it when done; it
/// shows while at least one request waits.
/// </summary>
public class ConnectionCircle : MonoBehaviour
{
    /// <summary>The spinner object (e.g. with a RotatingCircle), shown while required.</summary>
    public GameObject circle;

    private int requireCount;

    public int RequireCount => requireCount;

    public void RequireCircle()
    {
        requireCount++;
        circle.SetActive(true);
    }

    public void ReleaseCircle()
    {
        if (requireCount == 0)
        {
            Debug.LogWarning("[ConnectionCircle] 释放次数多于请求次数");
            return;
        }

        // Called from OnDisable too, when the scene may be going away.
        if (--requireCount == 0 && circle != null)
        {
            circle.SetActive(false);
        }
    }
}
