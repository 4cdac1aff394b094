using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Calls to the game's cloud functions at <see cref="DrawGameSettings.cloudFunctionsURL"/>. A function
/// is called by POSTing a JSON object to the base address + its name; it answers a JSON object whose
/// "code" is 0 on success (other codes carry a "message"). Each call is a coroutine that waits for
/// the request frame by frame, as <c>CheckApkInstall.HttpGet</c> does.
/// </summary>
public static class TcbUtil
{
    public const string GetBanFunction = "getBan";
    public const string GetKeyWordsFunction = "getKeyWords";
    public const string ReportFunction = "report";
    public const string WordFilterFunction = "wordFilter";

    /// <summary>
    /// Looks up the player's ban: -1 when the lookup failed, 0 when not banned, else the ban's end
    /// in milliseconds since 1970 (UTC).
    /// </summary>
    public static IEnumerator GetBan(string userId, Action<long> onResult)
    {
        return Call(GetBanFunction, new { userId }, answer => Math.Max(0L, (long)answer["banEnd"]), -1L, onResult);
    }

    /// <summary>The dictionary names this player may pick from; null when the lookup failed.</summary>
    public static IEnumerator GetKeyWords(string name, Action<List<string>> onResult)
    {
        return Call(GetKeyWordsFunction, new { name }, answer => answer["dictionaries"].ToObject<List<string>>(), null,
            onResult);
    }

    /// <summary>Reports a player: who reports, whom, the drawing as base64 JPEG (empty for a guess), the room and the reason.</summary>
    public static IEnumerator Report(string me, string target, string jpegBase64, string roomId, string reason)
    {
        return Call(ReportFunction, new { reporter = me, target, image = jpegBase64 ?? string.Empty, roomId, reason },
            answer => true, false, ok =>
            {
                if (ok) Debug.Log("举报已提交");
            });
    }

    /// <summary>
    /// Posts <paramref name="body"/> to the function on a worker task, waits for it frame by frame,
    /// then gives <paramref name="read"/>'s value of the answer, or <paramref name="failed"/> when the
    /// request or the answer failed.
    /// </summary>
    internal static IEnumerator Call<T>(string function, object body, Func<JObject, T> read, T failed, Action<T> onResult)
    {
        T result = failed;
        string error = null;
        string baseUrl = DrawGameSettings.Setting.cloudFunctionsURL;
        Task task = Task.Run(() =>
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(baseUrl), function));
                req.Method = "POST";
                req.ContentType = "application/json; charset=utf-8";
                req.Timeout = 10000;
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                using (Stream stream = req.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }

                using HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                using StreamReader sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8);
                JObject answer = JObject.Parse(sr.ReadToEnd());
                int code = (int?)answer["code"] ?? -1;
                if (code == 0)
                    result = read(answer);
                else
                    error = $"code {code}: {answer["message"]}";
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        });
        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (error != null)
        {
            Debug.Log($"[TcbUtil] 云函数 {function} 调用失败: {error}");
        }

        onResult?.Invoke(result);
    }
}
