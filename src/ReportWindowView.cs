/*
 * A modal report dialog. Whoever opens it must set reportingUser, reportingPaintData and
 * reportingUUID before enabling it, because OnEnable reads reportingUser to build the title. The
 * report button raises onReportSucceed and fades the dialog out. At most once every 20 seconds it
 * also builds a reason string, JPEG-encodes the reported painting, and hands the upload to a
 * coroutine on GameStateController. Closing only fades out.
 */
using System;
using System.Collections;
using com.m3839.sdk;
using com.unity.mgobe;
using TMPro;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Networking;
using UnityEngine.UI;


public class ReportWindowView : FadeableView
{
    public static event Action<int> onReportSucceed;
    public TextMeshProUGUI reportUserName;

    public DialogMasks mask;

    public Toggle defaultToggle;
    public Toggle[] allToggles;
    public TMP_InputField inputField;

    public string reportingUser;
    public RenderTexture reportingPaintData;
    public int reportingUUID;

    public RenderTexture rtTemplate;

    /// <summary>
    /// CPU-side buffer sized from rtTemplate. RTToJPEG reuses it for every read, so it is created
    /// once in Awake and destroyed in OnDestroy.
    /// </summary>
    private Texture2D runtimeTexture;
    /// <summary>
    /// Time of the last submitted report, in timeSinceLevelLoad seconds. It starts at 0, so the
    /// 20-second window first counts from level load.
    /// </summary>
    private double lastReportTime;

    private void Awake()
    {
        runtimeTexture = new Texture2D(rtTemplate.width, rtTemplate.height, rtTemplate.graphicsFormat, 0);
    }

    private void OnDestroy()
    {
        Destroy(runtimeTexture);
        runtimeTexture = null;
    }

    private void OnEnable()
    {
        // Pairs with ReleaseMask in OnDisable.
        mask.RequireMask(transform);
        
        // Clears every toggle first so only defaultToggle is left on each time the dialog opens.
        foreach (var toggle in allToggles)
        {
            toggle.isOn = false;
        }
        defaultToggle.isOn = true;
        inputField.text = string.Empty;
        reportUserName.text = $"<color=#FF3C5D><size=64>举报玩家</size></color><br>{UserInfo.GetPlayerName(reportingUser)}";
    }

    private void OnDisable()
    {
        if (mask != null)
        {
            mask.ReleaseMask(transform);
        }
    }

    public void OnCloseButtonClicked()
    {
        if (isFadingIn || isFadingOut) return;
        if (!isActiveAndEnabled) return;
        
        StartCoroutine(FadeOut(duration: 0.25f));
    }

    public void OnReportButtonClicked()
    {
        SimpleAlertView.Show(2f, "已向后台举报！");
        onReportSucceed?.Invoke(reportingUUID);
        
        if (isFadingIn || isFadingOut) return;
        if (!isActiveAndEnabled) return;

        // Within the cooldown nothing is sent, but the dialog still fades out below.
        if (Time.timeSinceLevelLoadAsDouble - lastReportTime >= 20)
        {
            lastReportTime = Time.timeSinceLevelLoadAsDouble;
            
            var reason = inputField.text;
            foreach (var toggle in allToggles)
            {
                if (toggle.isOn)
                {
                    // The reason is the typed text followed by each checked toggle's label, e.g.
                    // "abc" with toggles A and B checked gives "abc | A | B".
                    reason += " | ";
                    reason += toggle.GetComponentInChildren<TextMeshProUGUI>().text;
                }
            }
            string jpegBase64 = reportingPaintData == null ? string.Empty : RTToJPEG(reportingPaintData);
            
            // Runs on GameStateController rather than here, so the upload keeps going after this
            // view fades out and is disabled.
            GameStateController.instance.StartCoroutine(Report(UserInfo.GetHYKBID(reportingUser), jpegBase64, reason));
        }
        
        StartCoroutine(FadeOut(duration: 0.25f));
    }
    
    private string RTToJPEG(RenderTexture rt)
    {
        // ReadPixels copies from RenderTexture.active, so the target is made active for the read
        // and cleared afterwards.
        RenderTexture.active = rt;
        runtimeTexture.ReadPixels(new Rect(0, 0, runtimeTexture.width, runtimeTexture.height), 0, 0);
        runtimeTexture.Apply();
        RenderTexture.active = null;
        return Convert.ToBase64String(runtimeTexture.EncodeToJPG(quality: 50));
    }
    
    private static IEnumerator Report(string reportUser, string reportData, string reason)
    {
        // Sends nothing when running in the editor.
        if (Application.isEditor) yield break;
        
        var myID = HykbPlatform.getUser()?.getUserId() ?? "unknown";
        NetworkManager.TryGetCurrentRoom(out var room);
        // Falls back to "unknown" when there is no current room or user.
        var roomID = room?.RoomInfo?.Id ?? "unknown";

        yield return TcbUtil.Report(myID, reportUser, reportData, roomID, reason);
    }
}
