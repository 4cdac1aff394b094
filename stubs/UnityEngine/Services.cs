// Stand-in for Unity's services: Random, PlayerPrefs, JsonUtility, Debug, Application, SystemInfo, GUIUtility, Resources, TextAsset, SceneManagement, TouchScreenKeyboard, UnityEngine.Android.AndroidDevice.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>Seeded xorshift128 generator whose state can be saved and restored.</summary>
    public static class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] private uint s0, s1, s2, s3;

            internal static State FromSeed(int seed)
            {
                var st = new State { s0 = (uint)seed };
                st.s1 = st.s0 * 1812433253u + 1u;
                st.s2 = st.s1 * 1812433253u + 1u;
                st.s3 = st.s2 * 1812433253u + 1u;
                return st;
            }

            internal uint Next()
            {
                uint t = s0 ^ (s0 << 11);
                s0 = s1;
                s1 = s2;
                s2 = s3;
                s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
                return s3;
            }
        }

        internal const int DefaultSeed = 0x2F6B1D;
        private static readonly object s_lock = new object();
        /// <summary>
        /// The generator starts from a fixed seed, so each run gives the same sequence until
        /// InitState is called or state is set; Unity instead seeds its generator randomly at
        /// startup.
        /// </summary>
        private static State s_state = State.FromSeed(DefaultSeed);

        public static State state
        {
            get { lock (s_lock) return s_state; }
            set { lock (s_lock) s_state = value; }
        }

        public static void InitState(int seed)
        {
            lock (s_lock) s_state = State.FromSeed(seed);
        }

        private static uint Next()
        {
            lock (s_lock) return s_state.Next();
        }

        /// <summary>0..1, both ends included.</summary>
        public static float value => (Next() & 0x7FFFFFu) / 8388607f;

        /// <summary>min inclusive, max inclusive.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>min inclusive, max exclusive (when min &gt; max: max exclusive, min inclusive).</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return (int)(minInclusive + (long)(Next() % (ulong)((long)maxExclusive - minInclusive)));
            if (minInclusive > maxExclusive) return (int)(minInclusive - (long)(Next() % (ulong)((long)minInclusive - maxExclusive)));
            return minInclusive;
        }
    }

    /// <summary>
    /// Values kept in memory; Save writes them as JSON to %TEMP%/DrawGame/playerprefs.json, which
    /// the first access reads.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_values;
        private static readonly object s_lock = new object();

        internal static string FilePath => Path.Combine(Path.GetTempPath(), "DrawGame", "playerprefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                    {
                        foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        {
                            s_values[p.Name] = p.Value.Type == JTokenType.Integer ? p.Value.Value<int>() : p.Value.Value<string>();
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
                }
                return s_values;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (s_lock) return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        private static void Set(string key, object value)
        {
            lock (s_lock) Values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static void DeleteAll()
        {
            lock (s_lock) Values.Clear();
        }

        public static void Save()
        {
            lock (s_lock)
            {
                var o = new JObject();
                foreach (var kv in Values) o[kv.Key] = JToken.FromObject(kv.Value);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
            }
        }
    }

    /// <summary>Unity's JSON: public and [SerializeField] fields (no properties), through Newtonsoft.</summary>
    public static class JsonUtility
    {
        private sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                var seen = new HashSet<string>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField)))) continue;
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType) || !seen.Add(f.Name)) continue;
                        list.Add(f);
                    }
                }
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                p.Ignored = false;
                return p;
            }
        }

        /// <summary>
        /// Through Newtonsoft, a Dictionary field is written and read with its entries, while
        /// Unity's JsonUtility leaves dictionaries out.
        /// </summary>
        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, Formatting.None, s_settings);

        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json, s_settings);
    }

    /// <summary>Logs to the console: Log to stdout, warnings, errors and exceptions to stderr.</summary>
    public static class Debug
    {
        private static string Text(object message, Object context)
            => (message?.ToString() ?? "Null") + (context is null ? "" : " [" + context.name + "]");

        public static void Log(object message) => Console.Out.WriteLine(Text(message, null));
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + Text(message, null));
        public static void LogWarning(object message, Object context) => Console.Error.WriteLine("Warning: " + Text(message, context));
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + Text(message, null));
        public static void LogError(object message, Object context) => Console.Error.WriteLine("Error: " + Text(message, context));
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context) => Console.Error.WriteLine("Exception: " + Text(exception, context));
    }

    /// <summary>The running player build (not the editor).</summary>
    public static class Application
    {
        public static bool isEditor => false;
        /// <summary>
        /// This is a fixed string here; Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0.0";

        /// <summary>Records the request in EngineLoop.QuitRequested; the host decides.</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit(0)");
            EngineLoop.QuitRequested = true;
        }

        /// <summary>Opens nothing: the URL is recorded in EngineLoop.OpenedUrls.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
            EngineLoop.OpenedUrls.Add(url);
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Unity's identifier stays the same for a device across runs, unlike this value.
        /// </summary>
        private static readonly string s_id = Guid.NewGuid().ToString("N");

        /// <summary>Random per process, stable within it.</summary>
        public static string deviceUniqueIdentifier => s_id;
    }

    public static class GUIUtility
    {
        /// <summary>
        /// The text is held in memory only; Unity's property reads and writes the system clipboard,
        /// so nothing set here reaches other applications.
        /// </summary>
        private static string s_clipboard = "";

        /// <summary>The clipboard (null is stored as empty).</summary>
        public static string systemCopyBuffer
        {
            get => s_clipboard;
            set => s_clipboard = value ?? "";
        }
    }

    /// <summary>A text file shipped with the game.</summary>
    public class TextAsset : Object
    {
        internal TextAsset(string text) => this.text = text;

        public string text { get; }
    }

    /// <summary>Reads text assets from &lt;app dir&gt;/Resources/&lt;path&gt;.json|.txt|.bytes.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // Any type other than TextAsset or one of its base types gives null here, whereas
            // Unity's Resources.Load returns assets of any type.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in new[] { ".json", ".txt", ".bytes" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(Encoding.UTF8.GetString(File.ReadAllBytes(file))) { name = Path.GetFileName(path) } as T;
            }
            return null;
        }
    }

    /// <summary>A scene load, which completes at once.</summary>
    public class AsyncOperation
    {
        public bool allowSceneActivation { get; set; } = true;
    }

    /// <summary>This device has no on-screen keyboard the game must avoid.</summary>
    public class TouchScreenKeyboard
    {
        public static bool isSupported => false;
        public static bool visible => false;
        public static Rect area => new Rect(0, 0, 0, 0);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>There is one scene: loading another just completes.</summary>
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            Debug.Log("SceneManager.LoadSceneAsync(" + sceneBuildIndex + ")");
            return new AsyncOperation();
        }
    }
}

namespace UnityEngine.Android
{
    public static class AndroidDevice
    {
        /// <summary>There is no device performance mode here: nothing to do.</summary>
        public static void SetSustainedPerformanceMode(bool enabled) { }
    }
}

namespace UnityEngine.Assertions
{
    internal static class AssertionsNamespace { }
}

namespace UnityEngine.Networking
{
    internal static class NetworkingNamespace { }
}
