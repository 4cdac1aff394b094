/*
 * Shows a splash image across two scenes, linked by static fields. In the bootstrap scene it
 * starts loading the next scene with activation held, fades the image in, stores the real time,
 * then lets the scene activate. In the loaded scene, isFromLogoScene tells it to keep the image
 * up, fade out the image and then the background, and hide itself. With no bootstrap run first, it
 * hides at once.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LogoSceneController : MonoBehaviour
{
    public static double healthyFullyShowedTime;
    private static bool isFromLogoScene;
    public bool isBootstrap;
    public Image background;
    public float healthFadeDuration = .5f;
    public Image health;
    public int nextSceneIndex;

    private IEnumerator Start()
    {
        if (isBootstrap)
        {
            var loadOperation = SceneManager.LoadSceneAsync(nextSceneIndex);
            // Holding activation keeps the fade-in from being cut off by the scene switch.
            loadOperation.allowSceneActivation = false;
            isFromLogoScene = true;
            yield return health.DOFade(1, healthFadeDuration).WaitForCompletion();
            healthyFullyShowedTime = Time.realtimeSinceStartupAsDouble;
            Debug.Log($"开始加载正式游戏场景，目前时间 = {healthyFullyShowedTime}");
            loadOperation.allowSceneActivation = true;
        }
        else if (isFromLogoScene)
        {
            var elapsedSeconds = (float)(Time.realtimeSinceStartupAsDouble - healthyFullyShowedTime);
            // The wait fills out about five seconds since full display, but never less than one:
            // 3.2 s elapsed gives 1.8 s, and 4.5 s elapsed clamps to 1 s.
            float needWaitSeconds = Mathf.Clamp(5 - elapsedSeconds, 1, 5);
            Debug.Log($"加载完毕，还需等待{needWaitSeconds}秒展示开屏");
            yield return new WaitForSeconds(needWaitSeconds);
            yield return health.DOFade(0, healthFadeDuration).WaitForCompletion();
            yield return background.DOFade(0, .5f).WaitForCompletion();
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
