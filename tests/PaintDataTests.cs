/*
 * Round-trips two strokes through PaintData: it loads them from LineRenderers, serialises them to
 * JSON, parses them back into a new PaintData and applies them to fresh lines. It then checks what
 * survives and how precisely: the material, point count, positions, width and colour.
 */
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;
using Xunit;

public class PaintDataTests
{
    /// <summary>
    /// Sets only start width and start colour; the test later reads the end values from the rebuilt
    /// lines.
    /// </summary>
    private static LineRenderer Line(Material material, float width, Color color, params Vector3[] points)
    {
        var line = new GameObject("Line").AddComponent<LineRenderer>();
        line.sharedMaterial = material;
        line.startWidth = width;
        line.startColor = color;
        line.positionCount = points.Length;
        line.SetPositions(points);
        return line;
    }

    [Fact]
    public void StrokesComeBackThroughTheWireFormat()
    {
        EngineLoop.Reset();
        var pen = new Material(Shader.Find("Pen"));
        var marker = new Material(Shader.Find("Marker"));
        // The material-to-index map is used both ways: writing stores the index, and SetLine maps
        // it back, so the very same instances return.
        var materials = new Dictionary<Material, int> { [pen] = 0, [marker] = 1 };
        var source = new List<LineRenderer>
        {
            Line(pen, 0.05f, new Color(1f, 0.5f, 0f), new Vector3(-4.9f, 4.9f), new Vector3(0, 0), new Vector3(1.23f, -2.5f)),
            Line(marker, 0.333f, new Color(0, 0, 1), new Vector3(3f, 3f), new Vector3(-3f, -1f)),
        };

        var data = new PaintData();
        // 0 and source.Count select the range of lines to load.
        data.LoadFromLines(materials, source, 0, source.Count, Allocator.Persistent);
        string json = data.ToJson();
        data.Dispose();

        var back = new PaintData();
        back.FromJson(json, Allocator.Persistent);
        Assert.Equal(2, back.GetRequiredLineCount());
        // Targets start with no material, width 1 and white, so every checked value must come from
        // the decoded data.
        var targets = new List<LineRenderer> { Line(null, 1, Color.white), Line(null, 1, Color.white) };
        back.SetLine(materials, targets);
        back.Dispose();

        // Positions are quantised: the source minus the decoded value lies between 0 and 10/255 ≈
        // 0.039, so decoding never rounds up; z always comes back 0.
        const float step = 10f / 255;
        for (int i = 0; i < source.Count; i++)
        {
            Assert.Same(source[i].sharedMaterial, targets[i].sharedMaterial);
            Assert.Equal(source[i].positionCount, targets[i].positionCount);
            for (int p = 0; p < source[i].positionCount; p++)
            {
                Vector3 a = source[i].GetPosition(p), b = targets[i].GetPosition(p);
                Assert.InRange(a.x - b.x, 0, step);
                Assert.InRange(a.y - b.y, 0, step);
                Assert.Equal(0, b.z);
            }
        }

        // Widths are kept in hundredths, colours as opaque bytes.
        Assert.Equal(0.05f, targets[0].startWidth, 4);
        // 0.333 kept in hundredths returns as 0.33, and the end width equals the start width.
        Assert.Equal(0.33f, targets[1].endWidth, 4);
        // The 0.5 green channel comes back as byte 127: 0.5 × 255 = 127.5 is cut down, and alpha
        // is full.
        Assert.Equal((Color)new Color32(255, 127, 0, 255), targets[0].startColor);
        Assert.Equal(new Color(0, 0, 1), targets[1].endColor);
    }
}
