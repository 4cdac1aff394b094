using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using com.unity.mgobe;
using TMPro;
using UnityEngine;

/// <summary>
/// Starts the game as the phone's player would: the services it talks to, the scene, then the frame
/// loop in real time until the game quits or the given seconds (default 10) pass; then prints what the
/// screen shows.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 10f;
        StartServices();
        DrawGameScene.Build();

        var clock = Stopwatch.StartNew();
        double last = 0;
        while (!EngineLoop.QuitRequested && clock.Elapsed.TotalSeconds < seconds)
        {
            Thread.Sleep(15);
            double now = clock.Elapsed.TotalSeconds;
            EngineLoop.Step((float)(now - last));
            last = now;
        }

        Console.WriteLine(Screen());
        CloudFunctionsServer.Stop();
        return 0;
    }

    /// <summary>
    /// The services on this machine: the cloud functions, the room server with the game's id and key,
    /// and no route off the machine (requests to other hosts go to a closed local port and fail).
    /// </summary>
    public static void StartServices()
    {
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9") { BypassProxyOnLocal = true };
        CloudFunctionsServer.Start();
        var setting = DrawGameSettings.Setting;
        MgobeServer.Configure(setting.mgobeAPPID, setting.mgobeKey);
    }

    /// <summary>The texts of the active text components, view by view.</summary>
    public static string Screen() => string.Join(Environment.NewLine,
        UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>()
            .Where(t => t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text))
            .GroupBy(t => View(t.transform))
            .Select(g => $"[{g.Key}] " + string.Join(" | ", g.Select(t => t.text))));

    private static string View(Transform t)
    {
        while (t.parent != null && t.parent.parent != null)
        {
            t = t.parent;
        }

        return t.name;
    }
}
