// Stand-in for the Umeng analytics SDK's Umeng.Analytics (called members only): records the start, sends nothing.
namespace Umeng
{
    /// <summary>Analytics entry point. The stand-in only remembers how it was started.</summary>
    public static class Analytics
    {
        /// <summary>App key given at the start, null before.</summary>
        public static string AppKey { get; private set; }
        /// <summary>Channel id given at the start, null before.</summary>
        public static string ChannelId { get; private set; }
        /// <summary>True once <see cref="StartWithAppKeyAndChannelId"/> has been called.</summary>
        public static bool Started { get; private set; }

        /// <summary>Starts the analytics session for the given app key and channel.</summary>
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            AppKey = appKey;
            ChannelId = channelId;
            Started = true;
            UnityEngine.Debug.Log($"[Umeng] analytics started (channel {channelId})");
        }

        /// <summary>Forgets the recorded start (for the host/tests).</summary>
        public static void Reset()
        {
            AppKey = null;
            ChannelId = null;
            Started = false;
        }
    }
}
