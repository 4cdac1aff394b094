/*
 * Switches between the start menu, room list, room settings and the in-game views with DOTween
 * fades and vertical slides. Each transition turns off the EventSystem first and turns it back on
 * only after the last tween finishes, so no input reaches half-animated panels. The game-side
 * coroutines work in this order: TransitionToGame hides whichever menu is showing and then runs
 * SwitchGameState. SwitchGameState maps the stage to one target view and a chat flag, fades out
 * every other view one after another, then fades in and notifies the target. TransitionOutGame
 * reverses this through SwitchOutGameState.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIViewTransitionManager : MonoBehaviour
{
    public EventSystem eventSystem;
    public CanvasGroup startMenu;
    public CanvasGroup roomList;
    public CanvasGroup roomSettings;
    public FloatingBackground background;
    public SimpleAlertView alertView;
    public ChatView chatView;
    public FadeableView readyList;
    public FadeableView paintView;
    public FadeableView rewindView;
    public FadeableView rewindRateView;
    public FadeableView rewindChooseView;
    public FadeableView rewindRankView;
    public AgeTipsWindow ageTipsWindow;


    private void Update()
    {
        // Called every frame, so cached alerts can be shown as soon as the alert view can take
        // them.
        alertView.ShowCache();
    }
        /// <summary>
        /// The 0.5 s slide outlasts the 0.35 s fade, so its OnComplete starts the next step. The
        /// incoming panel is set to y = -2000 and alpha 0 before activation, so it rises from below
        /// instead of appearing early.
        /// </summary>
        public void TransitionFromRoomListToStartMenu()
    {
        eventSystem.enabled = false;
        SoundController.PlaySound(SoundController.SoundType.WindowHide);
        roomList.DOFade(0, 0.35f);
        roomList.transform.DOLocalMoveY(2000, 0.5f).SetEase(Ease.InFlash).OnComplete(() =>
        {
            roomList.gameObject.SetActive(false);
            SoundController.PlaySound(SoundController.SoundType.WindowShow);
            startMenu.transform.localPosition = new Vector3(0, -2000, 0);
            startMenu.alpha = 0;
            startMenu.gameObject.SetActive(true);
            startMenu.DOFade(1, 0.35f);
            // Input stays off for the whole 1 s of the out and in slides.
            startMenu.transform.DOLocalMoveY(0, 0.5f).SetEase(Ease.OutSine).OnComplete(() => { eventSystem.enabled = true; });
            background.RequireLightMode();
        });
    }

    /// <summary>
    /// The light mode is released at the start here, while the reverse transition requests it only
    /// after the room list has slid out.
    /// </summary>
    public void TransitionFromStartMenuToRoomList()
    {
        eventSystem.enabled = false;
        SoundController.PlaySound(SoundController.SoundType.WindowHide);
        background.ReleaseLightMode();
        startMenu.DOFade(0, 0.35f);
        startMenu.transform.DOLocalMoveY(2000, 0.5f).SetEase(Ease.InFlash).OnComplete(() =>
        {
            startMenu.gameObject.SetActive(false);
            SoundController.PlaySound(SoundController.SoundType.WindowShow);
            roomList.transform.localPosition = new Vector3(0, -2000, 0);
            roomList.alpha = 0;
            roomList.gameObject.SetActive(true);
            roomList.DOFade(1, 0.35f);
            roomList.transform.DOLocalMoveY(0, 0.5f).SetEase(Ease.OutSine).OnComplete(() => { eventSystem.enabled = true; });
        });
    }

    /// <summary>
    /// The panel drops from y = 1000 to 0; input returns when the 0.35 s slide ends.
    /// </summary>
    public void OpenRoomSettings()
    {
        eventSystem.enabled = false;
        SoundController.PlaySound(SoundController.SoundType.WindowShow);
        roomSettings.alpha = 0;
        roomSettings.transform.localPosition = new Vector3(0, 1000, 0);
        roomSettings.gameObject.SetActive(true);
        roomSettings.DOFade(1, 0.25f);
        roomSettings.transform.DOLocalMoveY(0, 0.35f).SetEase(Ease.OutSine).OnComplete(() => { eventSystem.enabled = true; });
    }

    public void CloseRoomSettings()
    {
        eventSystem.enabled = false;
        SoundController.PlaySound(SoundController.SoundType.WindowHide);
        roomSettings.DOFade(0, 0.3f).SetEase(Ease.InSine);
        // The panel is deactivated only after it has moved off-screen, and input is turned back on
        // in the same callback.
        roomSettings.transform.DOLocalMoveY(1000, 0.35f).SetEase(Ease.InFlash).OnComplete(() =>
            {
                eventSystem.enabled = true;
                roomSettings.gameObject.SetActive(false);
            });
    }

    /// <summary>
    /// This must run as a coroutine: all in-game views and the chat are faded out one by one before
    /// the room list slides in.
    /// </summary>
    public IEnumerator TransitionOutGame()
    {
        eventSystem.enabled = false;
        yield return SwitchOutGameState();
        
        SoundController.PlaySound(SoundController.SoundType.WindowShow);
        roomList.transform.localPosition = new Vector3(0, -2000, 0);
        roomList.alpha = 0;
        roomList.gameObject.SetActive(true);
        roomList.DOFade(1, 0.35f);
        yield return roomList.transform.DOLocalMoveY(0, 0.5f).SetEase(Ease.OutSine).WaitForCompletion();
        eventSystem.enabled = true;
    }


    public IEnumerator TransitionToGame(GameStateJson nowGameState)
    {
        eventSystem.enabled = false;
        // An active room list means the player came from room browsing; otherwise the start menu
        // is hidden, and the background light mode is released as well.
        if (roomList.isActiveAndEnabled)
        {
            SoundController.PlaySound(SoundController.SoundType.WindowHide);
            roomList.DOFade(0, 0.35f);
            yield return roomList.transform.DOLocalMoveY(2000, 0.5f).SetEase(Ease.InFlash).WaitForCompletion();
            roomList.gameObject.SetActive(false);
            yield return SwitchGameState(nowGameState);
        }
        else
        {
            background.ReleaseLightMode();

            SoundController.PlaySound(SoundController.SoundType.WindowHide);
            startMenu.DOFade(0, 0.35f);
            yield return startMenu.transform.DOLocalMoveY(2000, 0.5f).SetEase(Ease.InFlash).WaitForCompletion();
            startMenu.gameObject.SetActive(false);
            yield return SwitchGameState(nowGameState);
        }

        // Input comes back only after the target view has faded in and handled the new state.
        eventSystem.enabled = true;
    }

    public IEnumerator SwitchGameState(GameStateJson nowGameState)
    {
        // Chat is hidden during PrepareTick, Choosing, Painting and Answering, and allowed in all
        // other stages.
        bool canChat = nowGameState.Stage switch
        {
            GameStateJson.GameState.Prepare => true,
            GameStateJson.GameState.Rewinding => true,
            GameStateJson.GameState.Rating => true,
            GameStateJson.GameState.OwnerRating => true,
            GameStateJson.GameState.OwnerRatingConfirm => true,
            GameStateJson.GameState.Final => true,
            _ => false
        };
        // Choosing, Painting and Answering share paintView, so moving between them neither fades
        // the view out nor fades it in again.
        FadeableView target = nowGameState.Stage switch
        {
            GameStateJson.GameState.Prepare => readyList,
            GameStateJson.GameState.PrepareTick => readyList,
            GameStateJson.GameState.Painting => paintView,
            GameStateJson.GameState.Choosing => paintView,
            GameStateJson.GameState.Answering => paintView,
            GameStateJson.GameState.Rewinding => rewindView,
            GameStateJson.GameState.Rating => rewindRateView,
            GameStateJson.GameState.OwnerRating => rewindChooseView,
            GameStateJson.GameState.OwnerRatingConfirm => rewindChooseView,
            GameStateJson.GameState.Final => rewindRankView,
            _ => null,
        };

        ageTipsWindow.Hide();

        // The fade-outs run in sequence, so each active non-target view adds its full duration.
        // Example: going to Painting from Rating fades the chat in 0.1 s, then rewindRateView in
        // 0.25 s.
        if (!canChat) yield return FadeOutUnlessTarget(chatView, target, 0.1f);
        yield return FadeOutUnlessTarget(readyList, target, 0.25f);
        yield return FadeOutUnlessTarget(rewindView, target, 0.25f);
        yield return FadeOutUnlessTarget(rewindChooseView, target, 0.25f);
        yield return FadeOutUnlessTarget(rewindRateView, target, 0.25f);
        yield return FadeOutUnlessTarget(rewindRankView, target, 0.25f);
        yield return FadeOutUnlessTarget(paintView, target, 0.25f);
        // An already visible target skips OnAboutToFadeIn and FadeIn, but it still gets
        // OnMyStateChanged below.
        if (target != null && !target.isActiveAndEnabled)
        {
            yield return target.OnAboutToFadeIn(nowGameState);
            yield return target.FadeIn(0, 0.25f);
        }

        if (target != null)
        {
            yield return target.OnMyStateChanged(nowGameState);
        }

        // Chat fades in last, after the target view has been updated.
        if (canChat && !chatView.isActiveAndEnabled) yield return chatView.FadeIn(0, 0.1f);

        static IEnumerator FadeOutUnlessTarget(FadeableView view, FadeableView targetView, float duration)
        {
            // Skips the target, null fields and views that are already hidden, so repeated calls
            // are harmless.
            if (view != targetView && view != null && view.isActiveAndEnabled) yield return view.FadeOut(0, duration);
        }
    }

    public IEnumerator SwitchOutGameState()
    {
        yield return FadeOutIfShown(chatView, 0.1f);
        // Runs after the chat fade has finished, so old messages are not removed while they are
        // still visible.
        chatView.ClearChats();
        yield return FadeOutIfShown(readyList, 0.25f);
        yield return FadeOutIfShown(rewindView, 0.25f);
        yield return FadeOutIfShown(rewindChooseView, 0.25f);
        yield return FadeOutIfShown(rewindRateView, 0.25f);
        yield return FadeOutIfShown(rewindRankView, 0.25f);
        yield return FadeOutIfShown(paintView, 0.25f);

        static IEnumerator FadeOutIfShown(FadeableView view, float duration)
        {
            if (view != null && view.isActiveAndEnabled) yield return view.FadeOut(0, duration);
        }
    }
}
