/*
 * Shows network errors in a window and can start a login from the context menu, passing itself as
 * the error handler.
 */
using com.unity.mgobe;

using System.Collections;

using TMPro;

using UnityEngine;

using static NetworkManager;

public class NetworkManagerDebugger : MonoBehaviour, IErrorHandler
{
    [Header("Basic")]
    public GameObject windowRoot;
    public TextMeshProUGUI messageText;

    [Header("Keys")]
    public string playerID;

    public bool IsValid()
    {
        // Unity's overloaded null check makes this false once the component is destroyed.
        return this != null && windowRoot != null;
    }

    public IEnumerator DisplayErrorToUser(int errCode, string message, ErrorConsequence consequence, OutResult outResult = null)
    {
        messageText.text = $"[{errCode}]<br>{message}";

        windowRoot.SetActive(true);
        // Polls each frame until the window is hidden, then asks for an automatic retry rather
        // than a quit.
        while (windowRoot.activeSelf)
        {
            yield return null;
        }

        if (outResult != null)
        {
            outResult.shouldAutomaticRetry = true;
            outResult.shouldQuitGame = false;
        }
    }

    [ContextMenu("TestLogin")]
    public void TestLogin()
    {
        StartCoroutine(Initialize(playerID, "YOUR_GAME_ID", "YOUR_SECRET_KEY", "YOUR_GAME_ID.wxlagame.com", this, null));
    }
}
