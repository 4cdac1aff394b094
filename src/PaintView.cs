/*
 * Drives the painting screen for each game stage. OnMyStateChanged clears leftover shapes, then
 * routes Painting, Choosing and Answering states to handlers that rewrite the header texts and
 * show the canvas, the word picker or the answer view, hiding the other two first.
 * CurrentPaintToData splits the strokes under the first child of root into size-bounded PaintData
 * chunks. RestoreDataIntoRTAsync reverses this: it borrows LineRenderers from poolPenLine, fills
 * them from the chunks and renders them into a RenderTexture through screenShotCamera. lineDict is
 * the material-to-index table both directions share, and it is rebuilt before each conversion.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaVel.DrawingAndColoring.Logic;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Pool;

public class PaintView : FadeableView
{
    public FloatingBackground background;
    public SelectWordView selectWordView;
    public PaintAnswerView answerView;
    public PaintCanvas paintCanvas;
    public TMPro.TextMeshProUGUI fromText;
    public TMPro.TextMeshProUGUI paintQuestionText;
    public Transform root;

    public UnityEngine.Camera screenShotCamera;

    public GameObject trashDialog;

    //渲染存档内容到RT的地方
    public SpriteRenderer fallback2DRenderer;

    public LineRendererPool poolPenLine;
    public Material[] lineMaterials;

    /// <summary>
    /// Maps each material in lineMaterials to its array index, so a stroke's material can be stored
    /// as a number in PaintData and read back. It stays null until the first conversion builds it.
    /// </summary>
    private Dictionary<Material, int> lineDict = null;

    /// <summary>
    /// Rebuilds the map on every call, so changes to lineMaterials are picked up. Dictionary.Add
    /// throws if the same material appears twice in the array.
    /// </summary>
    private void MakeSureLineDictIsReady()
    {
        lineDict = new Dictionary<Material, int>();
        for (int i = 0; i < lineMaterials.Length; i++)
        {
            Material material = lineMaterials[i];
            lineDict.Add(material, i);
        }
    }

    /// <summary>
    /// Disables the floating background before running the base fade-in; FadeOut enables it again.
    /// </summary>
    public override IEnumerator FadeIn(float delay, float duration, bool restoreEventSystem)
    {
        background.RequireDisable();
        yield return base.FadeIn(delay, duration, restoreEventSystem);
    }

    /// <summary>
    /// Re-enables the background, then hides the word picker, the answer view and the canvas one
    /// after another, and only then fades this view itself.
    /// </summary>
    public override IEnumerator FadeOut(float delay, float duration, bool disableEventSystem)
    {
        background.RequireEnable();
        yield return selectWordView.Hide();
        yield return answerView.Hide();
        yield return paintCanvas.FadeOut(0f, 0.25f, disableEventSystem);
        yield return base.FadeOut(delay, duration, disableEventSystem);
    }

    /// <summary>
    /// Removes shapes left from the previous screen (only when a GameManager exists) and closes the
    /// trash dialog before switching on the stage. Stages other than the three handled leave the
    /// sub-views as they are.
    /// </summary>
    public override IEnumerator OnMyStateChanged(GameStateJson state)
    {
        if (GameManager.instance != null)
        {
            GameManager.instance.CleanCurrentShapeScreen();
        }

        trashDialog.SetActive(false);
        switch (state.Stage)
        {
            case GameStateJson.GameState.Painting:
                yield return OnStateChangedToPainting(state);
                break;
            case GameStateJson.GameState.Choosing:
                yield return OnStateChangedToChoose(state);
                break;
            case GameStateJson.GameState.Answering:
                yield return OnStateChangedToAnswer(state);
                break;
        }
    }

    /// <summary>
    /// Falls back to a placeholder room label when there is no current room or room info. The
    /// header shows the round as NowRound/TotalRound, for example 2/5, followed by the question.
    /// The canvas timer is set before the canvas fades in, so it starts with the new question and
    /// times.
    /// </summary>
    private IEnumerator OnStateChangedToPainting(GameStateJson state)
    {
        string roomID = "未知房间";
        if (NetworkManager.TryGetCurrentRoom(out var room) && room != null && room.RoomInfo != null)
        {
            roomID = room.RoomInfo.Id;
        }

        paintQuestionText.text =
            $"<size=36>房间编号 [ {roomID} ]<br>作画题目 [ {state.NowRound}/{state.TotalRound} ]</size><br>{state.Question}";
        fromText.text = "<size=36>来自</size><br>" + UserInfo.GetPlayerName(state.GetPrevPlayer());

        yield return selectWordView.Hide();
        yield return answerView.Hide();

        paintCanvas.SetTime(state.Question, state.StartUTC, state.TotalTickTime, state.NowRound);
        yield return paintCanvas.FadeIn(0f, 0.1f, true);
    }

    /// <summary>
    /// Choosing has no previous player, so the source line is fixed text. The canvas fades out with
    /// disableEventSystem false, which leaves the event system on for the word picker shown next.
    /// </summary>
    private IEnumerator OnStateChangedToChoose(GameStateJson state)
    {
        string roomID = "未知房间";
        if (NetworkManager.TryGetCurrentRoom(out var room) && room != null && room.RoomInfo != null)
        {
            roomID = room.RoomInfo.Id;
        }

        paintQuestionText.text =
            $"<size=36>房间编号 [ {roomID} ]<br>选择阶段 [ {state.NowRound}/{state.TotalRound} ]</size><br>请选择初始题目";
        fromText.text = "<size=36>来自</size><br>服务器老哥";

        yield return answerView.Hide();
        yield return paintCanvas.FadeOut(0f, 0.1f, false);
        yield return selectWordView.Show(state.Selection, state.StartUTC, state.TotalTickTime);
    }

    /// <summary>
    /// Uses the same header pattern as the other stages. The answer view receives the round, the
    /// previous player, their paint data, the timing and the confirmation state, and is shown only
    /// after the picker and canvas are hidden.
    /// </summary>
    private IEnumerator OnStateChangedToAnswer(GameStateJson state)
    {
        string roomID = "未知房间";
        if (NetworkManager.TryGetCurrentRoom(out var room) && room != null && room.RoomInfo != null)
        {
            roomID = room.RoomInfo.Id;
        }

        paintQuestionText.text =
            $"<size=36>房间编号 [ {roomID} ]<br>回答阶段 [ {state.NowRound}/{state.TotalRound} ]</size><br>请作出回答";
        fromText.text = "<size=36>来自</size><br>" + UserInfo.GetPlayerName(state.GetPrevPlayer());

        yield return selectWordView.Hide();
        yield return paintCanvas.FadeOut(0f, 0.1f, false);

        yield return answerView.Show(state.NowRound, state.PrevPlayerID, state.Paint, state.StartUTC, state.TotalTickTime, state.ConfirmState, state.ConfirmSeed);
    }

    /// <summary>
    /// Collects LineRenderers under the draw target (the first child of root) into a pooled list.
    /// GetComponentsInChildren without includeInactive skips inactive objects, so only active
    /// strokes count.
    /// </summary>
    public bool IsPaintGraphEmpty()
    {
        Transform drawTarget = root.GetChild(0);
        using (CollectionPool<List<LineRenderer>, LineRenderer>.Get(out var buffer))
        {
            drawTarget.GetComponentsInChildren(buffer);
            return buffer.Count == 0;
        }
    }

    /// <summary>
    /// Appends chunks to buffer instead of replacing its contents. Each chunk's data is loaded with
    /// the given allocator.
    /// </summary>
    public void CurrentPaintToData(List<PaintData> buffer, Allocator allocator)
    {
        Transform drawTarget = root.GetChild(0);

        using (CollectionPool<List<LineRenderer>, LineRenderer>.Get(out var drawnLines))
        {
            MakeSureLineDictIsReady();
            drawTarget.GetComponentsInChildren(drawnLines);
            for (int i = 0; i < drawnLines.Count; i++)
            {
                // Drops strokes with no points. Stepping i back keeps the element that shifted
                // into slot i from being skipped.
                if (drawnLines[i].positionCount < 1)
                {
                    drawnLines.RemoveAt(i);
                    i -= 1;
                }
            }

            //然后开始向PaintData重新添加数据
            int sizeCounter = 0;

            PaintData data = default;

            int startIndex = 0;
            int count = 0;

            // Groups consecutive strokes by estimated size against a budget of 500. A stroke that
            // would push the running total past 500 still joins the current chunk and closes it,
            // and the next chunk starts after it. Example with sizes 200, 200, 200: the total is
            // 400 after two strokes and the third gives 600, so strokes 0 to 2 form one chunk with
            // count 3 and the counter resets to 0.
            for (int i = 0; i < drawnLines.Count; i++)
            {
                LineRenderer line = drawnLines[i];
                int size = data.EstimateLineDataSize(line);
                if (sizeCounter + size <= 500)
                {
                    sizeCounter += size;
                    count += 1;
                }
                else
                {
                    sizeCounter = 0;
                    count += 1;
                    data.LoadFromLines(lineDict, drawnLines, startIndex, count, allocator);
                    count = 0;
                    startIndex = i + 1;
                    buffer.Add(data);
                    data = default;
                }
            }

            // Flushes the trailing partial chunk. When the last stroke closed a chunk, sizeCounter
            // is 0 and nothing more is added.
            if (sizeCounter > 0)
            {
                data.LoadFromLines(lineDict, drawnLines, startIndex, count, allocator);
                buffer.Add(data);
            }
        }
    }

    /// <summary>
    /// Each PaintData gets its own run of pooled lines, which SetLine fills once all of them exist.
    /// innerBuffer holds only the current chunk's lines, while buffer holds every line so all can
    /// be returned after rendering. With sync true the loops don't yield, but the frame after
    /// Render is still awaited.
    /// </summary>
    public IEnumerator RestoreDataIntoRTAsync(List<PaintData> dataSource, RenderTexture targetRT, bool sync = false)
    {
        using (CollectionPool<List<LineRenderer>, LineRenderer>.Get(out var buffer))
        using (CollectionPool<List<LineRenderer>, LineRenderer>.Get(out var innerBuffer))
        {
            MakeSureLineDictIsReady();

            foreach (PaintData data in dataSource)
            {
                int lineCount = data.GetRequiredLineCount();
                // Spreads activation over about 20 frames per chunk. With 100 lines stepCount is
                // 5, so it yields after every fifth line; with fewer than 40 lines it is 1 and it
                // yields after each line.
                int stepCount = Mathf.Max(1, lineCount / 20);
                int step = stepCount;
                for (int i = 0; i < lineCount; i++)
                {
                    LineRenderer line = poolPenLine.Get();
                    Transform t = line.transform;
                    t.SetAsLastSibling();
                    //这个1/lossyScale是为了让我画出来的线，在800x600分辨率之下缩放后，总是和fallback2那个渲染的线宽度相同。引擎很智能，他会乘自己算的
                    t.localScale *= 1f / t.lossyScale.x;
                    innerBuffer.Add(line);
                    buffer.Add(line);
                    line.gameObject.SetActive(true);
                    if (!sync && --step <= 0)
                    {
                        step = stepCount;
                        yield return null;
                    }
                }

                data.SetLine(lineDict, innerBuffer);
                innerBuffer.Clear();
            }


            if (!sync)
            {
                yield return null;
            }

            // Points screenShotCamera at targetRT for one manual Render, then restores the
            // previous target a frame later.
            RenderTexture prevRT = screenShotCamera.targetTexture;
            screenShotCamera.targetTexture = targetRT;
            screenShotCamera.Render();
            yield return null;
            screenShotCamera.targetTexture = prevRT;

            if (!sync)
            {
                yield return null;
            }

            // Deactivates every borrowed line and returns it to the pool after the capture, so the
            // strokes are removed from the scene once they are in targetRT.
            foreach (LineRenderer line in buffer)
            {
                line.gameObject.SetActive(false);
                poolPenLine.Release(line);
            }
        }
    }

    /// <summary>
    /// Renders a saved sprite instead of stroke data. The fallback renderer shows the sprite for
    /// one frame, the camera captures it into targetRT, and then the renderer is disabled again.
    /// </summary>
    public IEnumerator RestoreDataIntoRTAsync(Sprite sprite, RenderTexture targetRT)
    {
        fallback2DRenderer.enabled = true;
        fallback2DRenderer.sprite = sprite;
        yield return null;
        RenderTexture prevRT = screenShotCamera.targetTexture;
        screenShotCamera.targetTexture = targetRT;
        screenShotCamera.Render();
        yield return null;
        screenShotCamera.targetTexture = prevRT;
        fallback2DRenderer.enabled = false;
    }
}
