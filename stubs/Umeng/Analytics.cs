// Stand-in for the Umeng analytics SDK's Umeng.Analytics (called members only): records the start in the log, sends nothing.
namespace Umeng
{
    /// <summary>Analytics entry point.</summary>
    public static class Analytics
    {
        /// <summary>Starts the analytics session for the given app key and channel.</summary>
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            UnityEngine.Debug.Log($"[Umeng] analytics started (channel {channelId})");
        }
    }
}
