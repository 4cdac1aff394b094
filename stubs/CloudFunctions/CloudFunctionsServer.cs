// Stand-in for the game's cloud functions (ban lookup, dictionary names, reports, word filter) that
// TcbUtil and WordFilter call: a small HTTP server on the loopback address of
// DrawGameSettings.Setting.cloudFunctionsURL, answering from stubs/CloudFunctions/cloud-data.json.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Host side of the cloud functions stand-in. Each function is a POST of a JSON object to the base
/// address + the function's name, answered with a JSON object whose "code" is 0 on success:
/// <list type="bullet">
/// <item>getBan {userId} → {code, banEnd}: the ban's end in ms since 1970, 0 when not banned or over.</item>
/// <item>getKeyWords {name} → {code, dictionaries}: the dictionary names (the same for every player).</item>
/// <item>report {reporter, target, image (base64 JPEG, may be empty), roomId, reason} → {code}: kept in <see cref="Reports"/>.</item>
/// <item>wordFilter {text} → {code, found}: the filter words in the text (spaces ignored, any case), comma-separated; empty when clean.</item>
/// </list>
/// A bad request answers HTTP 400 with {code: 400, message}; an unknown function 404, a fault 500.
/// </summary>
public static class CloudFunctionsServer
{
    /// <summary>A report received by the report function.</summary>
    public sealed class Report
    {
        public string Reporter, Target, RoomId, Reason;
        /// <summary>The decoded JPEG bytes; empty when the report had no drawing.</summary>
        public byte[] Image;
    }

    private sealed class Data
    {
        public Dictionary<string, long> bans = new();
        public List<string> dictionaries = new();
        public List<string> filterWords = new();
    }

    private static readonly object gate = new();
    private static readonly List<Report> reports = new();
    private static HttpListener listener;
    private static Data data;

    /// <summary>Banned user ids and their ban's end in ms since 1970; loaded from the data file, editable by a test.</summary>
    public static readonly ConcurrentDictionary<string, long> Bans = new();

    /// <summary>A copy of the reports received so far, oldest first.</summary>
    public static List<Report> Reports
    {
        get { lock (gate) return new List<Report>(reports); }
    }

    /// <summary>Starts listening (does nothing when already running). Loads the data file on the first start.</summary>
    public static void Start()
    {
        lock (gate)
        {
            if (listener != null) return;
            if (data == null) LoadData();
            string prefix = DrawGameSettings.Setting.cloudFunctionsURL;
            if (!new Uri(prefix).IsLoopback)
                throw new InvalidOperationException("The cloud functions stand-in listens on the loopback address only: " + prefix);
            var l = new HttpListener();
            l.Prefixes.Add(prefix);
            l.Start();
            listener = l;
            new Thread(() => Serve(l)) { IsBackground = true, Name = "CloudFunctionsServer" }.Start();
        }
    }

    /// <summary>Stops listening; later calls fail as with an unreachable server until the next Start.</summary>
    public static void Stop()
    {
        lock (gate)
        {
            listener?.Close();
            listener = null;
        }
    }

    /// <summary>Reloads the data file (bans included) and forgets the reports.</summary>
    public static void Reset()
    {
        lock (gate)
        {
            LoadData();
            reports.Clear();
        }
    }

    private static void LoadData()
    {
        // The data file, as the build copies it beside the program.
        string file = Path.Combine(AppContext.BaseDirectory, "stubs", "CloudFunctions", "cloud-data.json");
        data = JsonConvert.DeserializeObject<Data>(File.ReadAllText(file));
        Bans.Clear();
        foreach (var pair in data.bans) Bans[pair.Key] = pair.Value;
    }

    private static void Serve(HttpListener l)
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = l.GetContext();
            }
            catch (Exception) // closed by Stop
            {
                return;
            }

            int status = 200;
            JObject answer;
            try
            {
                if (context.Request.HttpMethod != "POST") throw new ArgumentException("POST expected");
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var function = context.Request.Url.Segments.Last().Trim('/');
                answer = Answer(function, JObject.Parse(body));
                if (answer == null)
                {
                    status = 404;
                    answer = new JObject { ["code"] = 404, ["message"] = "no such function: " + function };
                }
            }
            catch (Exception e)
            {
                status = e is ArgumentException || e is FormatException || e is JsonException ? 400 : 500;
                answer = new JObject { ["code"] = status, ["message"] = e.Message };
            }

            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception) // the caller went away
            {
            }
        }
    }

    private static string Field(JObject request, string name, bool required = true)
    {
        var value = request[name];
        if (value == null || value.Type == JTokenType.Null)
        {
            if (required) throw new ArgumentException("missing " + name);
            return string.Empty;
        }

        if (value.Type != JTokenType.String) throw new ArgumentException(name + " must be a string");
        return (string)value;
    }

    private static JObject Answer(string function, JObject request)
    {
        switch (function)
        {
            case "getBan":
            {
                Bans.TryGetValue(Field(request, "userId"), out long end);
                long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                return new JObject { ["code"] = 0, ["banEnd"] = end > now ? end : 0 };
            }
            case "getKeyWords":
                lock (gate) return new JObject { ["code"] = 0, ["dictionaries"] = new JArray(data.dictionaries) };
            case "report":
            {
                var report = new Report
                {
                    Reporter = Field(request, "reporter"),
                    Target = Field(request, "target"),
                    RoomId = Field(request, "roomId"),
                    Reason = Field(request, "reason", false),
                    Image = Convert.FromBase64String(Field(request, "image", false)),
                };
                lock (gate) reports.Add(report);
                return new JObject { ["code"] = 0 };
            }
            case "wordFilter":
            {
                string text = new string(Field(request, "text").Where(c => !char.IsWhiteSpace(c)).ToArray());
                lock (gate)
                {
                    var found = data.filterWords.Where(w => w.Length > 0 && text.Contains(w, StringComparison.OrdinalIgnoreCase));
                    return new JObject { ["code"] = 0, ["found"] = string.Join(",", found) };
                }
            }
            default:
                return null;
        }
    }
}
