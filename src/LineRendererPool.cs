/*
 * Keeps LineRenderer instances for reuse. Get pops the last idle renderer from the serialized
 * list, or clones the template when none are idle, and records it as in use. Release moves a
 * tracked renderer back to the idle list, and Clear returns every in-use renderer at once without
 * destroying any.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Pool;

public class LineRendererPool : MonoBehaviour, IObjectPool<LineRenderer>
{
    [SerializeField] private LineRenderer template;
    [SerializeField] private List<LineRenderer> renderers;
    /// <summary>
    /// Release ignores any element not in this list, so releasing a renderer twice, or one that Get
    /// never returned, does nothing.
    /// </summary>
    private List<LineRenderer> currentUsing = new List<LineRenderer>();

    public LineRenderer Get()
    {
        renderers ??= new List<LineRenderer>();
        
        if (renderers.Count == 0)
        {
            // The clone is parented beside the template, and the template itself is never handed
            // out.
            var lineRenderer = Instantiate(template.gameObject, template.transform.parent).GetComponent<LineRenderer>();
            currentUsing.Add(lineRenderer);
            return lineRenderer;
        }
        else
        {
            // Taking from the end makes the idle list a stack, so removal needs no shifting.
            int lastIndex = renderers.Count - 1;
            var lineRenderer = renderers[lastIndex];
            renderers.RemoveAt(lastIndex);
            currentUsing.Add(lineRenderer);
            return lineRenderer;
        }
    }
    
    /// <summary>
    /// This overload always throws, so callers must pair Get() with Release themselves.
    /// </summary>
    public PooledObject<LineRenderer> Get(out LineRenderer v) => throw new Exception("请使用普通的Get方法");
    public void Release(LineRenderer element)
    {
        int index = currentUsing.IndexOf(element);
        if (index == -1)
        {
            return;
        }
        // RemoveAtSwapBack moves the last element into the gap, so the order of currentUsing is
        // not kept.
        currentUsing.RemoveAtSwapBack(index);
        renderers.Add(element);
    }
    public void Clear()
    {
        renderers.AddRange(currentUsing);
        currentUsing.Clear();
    }

    /// <summary>
    /// Counts idle renderers only; in-use ones are not included.
    /// </summary>
    public int CountInactive => renderers.Count;
}
