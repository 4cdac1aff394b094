using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using com.m3839.sdk.unity;
using com.unity.mgobe;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the start joins it: the services, the start's scene, and the frame loop. Tests
/// begin behind the licence check: the scene's own start is stopped at the licence dialog, and the
/// steps that follow the check are started on the scene's GameStateController.
/// </summary>
public sealed class Game
{
    public const string LicenceText = "该游戏仅授权好游快爆APP独家发布，请前往好游快爆下载安装正版游戏。";

    public GameStateController Controller { get; private set; }
    public ErrorDialog Dialog => Controller.errorDialog;

    // The frame loop runs on a test's pool thread for the whole test, where Unity has a main thread
    // of its own; enough workers are kept that the game's web requests start at once.
    static Game() => ThreadPool.SetMinThreads(16, 16);

    /// <summary>
    /// A fresh scene with fresh services; the player's PlayerPrefs are kept unless cleared, and the
    /// room server's rooms and players when <paramref name="keepRooms"/> (a restart of the game).
    /// </summary>
    public static Game Build(bool clearPrefs = true, bool keepRooms = false)
    {
        EngineLoop.Reset();
        if (clearPrefs)
        {
            PlayerPrefs.DeleteAll();
        }

        if (!keepRooms)
        {
            MgobeServer.Reset();
        }

        UnityMiddleware.Reset();
        CloudFunctionsServer.Reset();
        Program.StartServices();
        return new Game { Controller = DrawGameScene.Build() };
    }

    /// <summary>Builds the scene and runs it until the licence check refuses with its dialog.</summary>
    public static Game AtLicenceDialog(bool clearPrefs = true, bool keepRooms = false)
    {
        var game = Build(clearPrefs, keepRooms);
        Assert.True(game.Until(() => game.Dialog.CurrentText == LicenceText), "the licence dialog did not show");
        return game;
    }

    /// <summary>
    /// Behind the licence check: the scene's start is stopped at the licence dialog, the dialog put
    /// away, and the steps after the check run as the start runs them (consent already given unless
    /// <paramref name="privacyConsented"/> is false).
    /// </summary>
    public static Game BehindLicence(bool privacyConsented = true, bool clearPrefs = true, bool keepRooms = false)
    {
        var game = AtLicenceDialog(clearPrefs, keepRooms);
        if (privacyConsented)
        {
            PlayerPrefs.SetInt("privacy_first", 1);
        }

        game.Controller.StopAllCoroutines();
        game.Dialog.OnYesClicked();
        game.Controller.StartCoroutine(game.StartBehindLicence());
        return game;
    }

    /// <summary>Behind the licence check and past the start: the start button shows.</summary>
    public static Game Started(bool clearPrefs = true)
    {
        var game = BehindLicence(true, clearPrefs);
        Assert.True(game.Until(() => game.Controller.GameReady), "the start did not finish");
        return game;
    }

    /// <summary>The tail of GameStateController.Start, after CheckHYKBInstallation.</summary>
    private IEnumerator StartBehindLicence()
    {
        yield return Call("InitHYKBSDK");
        Set("checkBanOK", false);
        Controller.StartCoroutine(Call("CheckBan"));
        yield return Call("PrivacyFirstConfirm");
        yield return Call("InitializeNetworkAndSDK");
        yield return Call("CheckIfStillInRoom");
        Controller.launchingTextRoot.SetActive(false);
        Controller.startMenuStartGameButton.gameObject.SetActive(true);
        Set("gameReady", true);
        Controller.StartCoroutine(Call("TickLogic"));
    }

    /// <summary>One of the controller's own steps, by name.</summary>
    public IEnumerator Call(string step, params object[] args) =>
        (IEnumerator)typeof(GameStateController).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .Invoke(Controller, args);

    public void Set(string field, object value) =>
        typeof(GameStateController).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Controller, value);

    /// <summary>
    /// Runs frames until the condition holds. The clock moves a frame at a time; the loop also gives
    /// real time to work on other threads (HTTP calls), within ten real seconds.
    /// </summary>
    public bool Until(Func<bool> condition, float maxSeconds = 60f)
    {
        var watch = Stopwatch.StartNew();
        float passed = 0;
        while (!condition())
        {
            if (passed > maxSeconds || watch.Elapsed.TotalSeconds > 10)
            {
                return false;
            }

            EngineLoop.Step();
            passed += 1f / 30f;
            Thread.Sleep(1);
        }

        return true;
    }

    /// <summary>Runs the given seconds of frames.</summary>
    public void Run(float seconds) => Until(() => false, seconds);

    /// <summary>Answers the dialog on screen once it asks the given text.</summary>
    public void Answer(string text, bool yes)
    {
        Assert.True(Until(() => Dialog.CurrentText == text), "no dialog: " + text);
        if (yes)
        {
            Dialog.OnYesClicked();
        }
        else
        {
            Dialog.OnNoClicked();
        }
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);
}
