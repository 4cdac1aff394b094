// Stand-in for the Android device as seen through Unity's player class com.unity3d.player.UnityPlayer:
// its current activity and a package manager on which no package is installed, so every
// getPackageInfo fails as Java's NameNotFoundException (and the licence check refuses).
using UnityEngine;

namespace com.unity3d.player
{
    /// <summary>Unity's player class: <c>currentActivity</c> is the game's activity.</summary>
    public class UnityPlayer
    {
        public static readonly UnityPlayerActivity currentActivity = new UnityPlayerActivity();
    }

    /// <summary>The game's activity.</summary>
    public class UnityPlayerActivity
    {
        private readonly PackageManager packageManager = new PackageManager();

        public PackageManager getPackageManager()
        {
            return packageManager;
        }
    }

    /// <summary>The device's package manager. Nothing is installed on this device.</summary>
    public class PackageManager
    {
        public object getPackageInfo(string packageName, int flags)
        {
            throw new AndroidJavaException("android.content.pm.PackageManager$NameNotFoundException: " + packageName);
        }
    }
}
