/*
 * Packs LineRenderer strokes into two native arrays, one LineData per stroke and one quantized
 * coordinate per point, and turns them back into renderers or into Base64 text. LoadFromLines
 * reads renderers, records each stroke's slice of the shared point array and quantizes the points
 * with a Burst job; SetLine runs the inverse job and writes points, width, color and material
 * back. ToJson lays out a count, the LineData bytes and the coordinate bytes in one static buffer,
 * and FromJson reads that layout back and checks every stroke's slice. The owner must call Dispose
 * to free the arrays.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Unity.Burst;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Stroke header: width is kept in hundredths and color as 8-bit RGB, while startIndex and count
/// locate the stroke's points in the shared coordinate array.
/// </summary>
[System.Serializable]
[NoAlias]
public struct LineData
{
    public byte lineType;
    public byte width;
    public byte colorR, colorG, colorB;
    public ushort startIndex;
    public ushort count;

    [JsonIgnore] public float WidthFloat { get {  return width * 0.01f; } }
    [JsonIgnore] public Color LineColor { get { return new Color32(colorR, colorG, colorB, 255);} }

    public LineData(int lineType, float width, Color color, int startIndex, int count)
    {
        this.lineType = (byte)lineType;
        // Width 0.15 becomes 15; anything rounding below 1 or above 200 is clamped, so WidthFloat
        // ranges from 0.01 to 2.
        this.width = (byte)Mathf.Clamp(Mathf.RoundToInt(width * 100), 1, 200);
        // Channels are truncated, not rounded, so 0.5 gives 127; alpha is not stored and reads
        // back as 255.
        colorR = (byte)(color.r * 255);
        colorG = (byte)(color.g * 255);
        colorB = (byte)(color.b * 255);
        this.startIndex = (ushort)startIndex;
        this.count = (ushort)count;
    }
}

/// <summary>
/// Quantizes each point's x and y from the range -5..5 onto 256 steps and drops z.
/// </summary>
[BurstCompile]
public struct Float3ToUShortJob : IJobParallelFor
{
    [ReadOnly] public NativeArray<float3> input; // 输入数组
    [WriteOnly] public NativeArray<CompressedCoordinate> output; // 输出数组

    private const float step = 10f / 255;

    public void Execute(int index)
    {
        // 将 float3 转换为 int2
        float3 f = input[index];
        // Shifts to 0..10 and divides by step (about 0.0392); the int cast truncates, so x = 0
        // gives 127 and x = 5 gives 255.
        int2 quantized = (int2)((f.xy + new float2(5, 5)) / step);

        // 限制范围 (0, 255)
        quantized = math.clamp(quantized, new int2(0, 0), new int2(255, 255));
        output[index] = new CompressedCoordinate { 
            x = (byte)quantized.x,
            y = (byte)quantized.y
        };
    }
}

/// <summary>
/// Inverse of the quantizing job: 127 maps back to about -0.0196 and z is always 0, so points
/// inside the range return within one step of where they were.
/// </summary>
[BurstCompile]
public struct UShortToFloat3Job : IJobParallelFor
{
    [ReadOnly] public NativeArray<CompressedCoordinate> input; // 输入数组
    [WriteOnly] public NativeArray<float3> output; // 输出数组

    private const float step = 10f / 255;

    public void Execute(int index)
    {
        // 将 int2 转换为 float3
        CompressedCoordinate coord = input[index];
        float3 f = new float3(coord.x, coord.y, 0) * step - new float3(5, 5, 0);
        output[index] = f;
    }
}


public struct PaintData : System.IDisposable
{
    [NonSerialized] public NativeArray<LineData> lineData;
    [NonSerialized] NativeArray<CompressedCoordinate> positions;

    /// <summary>
    /// Builds a one-stroke value; the given LineData must already index into pos.
    /// </summary>
    public PaintData(LineData data, List<CompressedCoordinate> pos, Allocator allocator)
    {
        lineData = new NativeArray<LineData>(1, allocator);
        lineData[0] = data;
        positions = pos.ToNativeArray(allocator);
    }

    /// <summary>
    /// Bytes one renderer adds to the serialized form, not counting the leading stroke count; a
    /// renderer with fewer than two points counts as zero.
    /// </summary>
    public int EstimateLineDataSize(LineRenderer renderer)
    {
        if (renderer == null)
        {
            return 0;
        }
        int posCnt = renderer.positionCount;

        if(posCnt < 2)
        {
            return 0;
        }

        return sizeOfLineData + sizeOfCoord * posCnt;
    }

    /// <summary>
    /// The first loop must set every stroke's startIndex before the second copies points into those
    /// slices.
    /// </summary>
    public void LoadFromLines(Dictionary<Material, int> materialIndices, List<LineRenderer> renderers, int renderersIndex, int renderersCount, Allocator allocator)
    {
        lineData = new NativeArray<LineData>(renderersCount, allocator);

        //calculate size
        int lastStartIdx = 0;
        int end = renderersIndex + renderersCount;
        for (int idx = renderersIndex; idx < end; ++idx)
        {
            LineRenderer renderer = renderers[idx];
            int posCnt = renderer.positionCount;
            // A material missing from materialIndices leaves lineType at 0.
            materialIndices.TryGetValue(renderer.sharedMaterial, out int lineType);
            lineData[idx - renderersIndex] = new LineData(
                lineType: lineType,
                width: renderer.startWidth,
                color: renderer.startColor,
                startIndex: lastStartIdx,
                count: posCnt
            );
            // Strokes of 3 and 5 points get startIndex 0 and 3, for 8 points in all.
            lastStartIdx += posCnt;
        }

        NativeArray<float3> floatPositions = new NativeArray<float3>(lastStartIdx, Allocator.TempJob);
        // float3 and Vector3 are both three floats, so GetPositions writes straight into the job's
        // input.
        NativeArray<Vector3> vectors = floatPositions.Reinterpret<Vector3>();
        for (int rendIdx = renderersIndex; rendIdx < end; ++rendIdx)
        {
            LineData data = lineData[rendIdx - renderersIndex];
            renderers[rendIdx].GetPositions(vectors.Slice(
                data.startIndex, data.count
            ));
        }

        positions = new NativeArray<CompressedCoordinate>(lastStartIdx, allocator);

        Float3ToUShortJob job = new Float3ToUShortJob
        {
            input = floatPositions,
            output = positions // 压缩后的坐标列表
        };
        JobHandle handle = job.Schedule(lastStartIdx, 100);
        // Completed at once because floatPositions is disposed on the next line.
        handle.Complete();
        floatPositions.Dispose();
    }

    /// <summary>
    /// 0 before any arrays exist; otherwise the renderer count SetLine expects.
    /// </summary>
    public int GetRequiredLineCount()
    {
        if (!lineData.IsCreated)
        {
            return 0;
        }
        return lineData.Length;
    }

    public void SetLine(Dictionary<Material, int> materialIndices, List<LineRenderer> lineRenderers)
    {
        // Renderers are matched to strokes by index, so the counts must be equal; otherwise
        // nothing changes.
        if (lineRenderers == null || lineRenderers.Count != lineData.Length)
        {
            Debug.LogError("LineRenderer数量和LineData数量不一致");
            return;
        }

        NativeArray<float3> floatPositions = new NativeArray<float3>(positions.Length, Allocator.TempJob);

        var materialDict = DictionaryPool<int, Material>.Get();
        try
        {
            // 创建 JobStruct 实例
            UShortToFloat3Job job = new UShortToFloat3Job
            {
                input = positions,
                output = floatPositions
            };

            // 调度 Job
            JobHandle handle = job.Schedule(positions.Length, 100);
            handle.Complete();

            foreach(var p in materialIndices)
            {
                // Inverts the material map; if two materials share a number, Add throws, the catch
                // logs it and no renderer is updated.
                materialDict.Add(p.Value, p.Key);
            }

            NativeArray<Vector3> vectors = floatPositions.Reinterpret<Vector3>();
            for (int idx = 0; idx < lineRenderers.Count; ++idx)
            {
                LineRenderer renderer = lineRenderers[idx];
                LineData data = lineData[idx];
                // An unknown lineType keeps the renderer's current material.
                if (materialDict.TryGetValue(data.lineType, out var material))
                {
                    renderer.sharedMaterial = material;
                }

                renderer.startWidth = renderer.endWidth = data.WidthFloat;
                renderer.startColor = renderer.endColor = data.LineColor;
                NativeSlice<Vector3> subSlice = vectors.Slice(data.startIndex, data.count);
                renderer.positionCount = data.count;
                renderer.SetPositions(subSlice);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        finally
        {
            // Runs after an exception too, returning the temporary array and the pooled
            // dictionary.
            floatPositions.Dispose();
            DictionaryPool<int, Material>.Release(materialDict);
        }
    }

    public void Dispose()
    {
        if(lineData.IsCreated)
        {
            lineData.Dispose();
        }
        if(positions.IsCreated)
        {
            positions.Dispose();
        }
    }

    /// <summary>
    /// Counts 24 bytes per stroke and 4 per point: 2 strokes and 10 points give 88.
    /// </summary>
    public ulong GetSize()
    {
        return (ulong)(24 * lineData.Length) + (ulong)(4 * positions.Length);
    }

    private static readonly int sizeOfInt = UnsafeUtility.SizeOf<int>();
    private static readonly int sizeOfLineData = UnsafeUtility.SizeOf<LineData>();
    private static readonly int sizeOfCoord = UnsafeUtility.SizeOf<CompressedCoordinate>();
    /// <summary>
    /// Shared by every PaintData; each ToJson overwrites it, and the Base64 text is taken before
    /// returning.
    /// </summary>
    private static readonly byte[] byteBuffer = new byte[65535];    //同步绘画数据上限

    /// <summary>
    /// Layout: an int stroke count at offset 0, then the LineData bytes, then the coordinate bytes;
    /// the point count is not stored and is inferred from what remains.
    /// </summary>
    public string ToJson()
    {
        // The count goes through a one-element native array so the same raw copy helper serves all
        // three sections.
        NativeArray<int> lineCountArray = new NativeArray<int>(1, Allocator.Temp);
        lineCountArray[0] = lineData.Length;
        CopyArrayIntoByteArray(lineCountArray, 0);
        CopyArrayIntoByteArray(lineData, sizeOfInt);
        CopyArrayIntoByteArray(positions, sizeOfInt + sizeOfLineData * lineData.Length);
        lineCountArray.Dispose();
        return Convert.ToBase64String(
            byteBuffer, 0, sizeOfInt + sizeOfLineData * lineData.Length + sizeOfCoord * positions.Length
        );
    }

    public void FromJson(string json, Allocator allocator)
    {
        // Null or empty text yields empty arrays rather than an error.
        if (string.IsNullOrEmpty(json))
        {
            lineData = new NativeArray<LineData>(0, allocator, NativeArrayOptions.ClearMemory);
            positions = new NativeArray<CompressedCoordinate>(0, allocator, NativeArrayOptions.ClearMemory);
            return;
        }
        try
        {
            byte[] bytes = Convert.FromBase64String(json);
            NativeArray<int> countArr = FetchArrayFromByteArray<int>(bytes, 0, sizeOfInt, Allocator.Temp);
            int count = countArr[0];
            countArr.Dispose();
            // checked turns a huge count into an OverflowException instead of wrapping; a negative
            // count gives a negative length that the fetch helper rejects.
            int lineBytes = checked(sizeOfLineData * count);
            lineData = FetchArrayFromByteArray<LineData>(bytes, sizeOfInt, lineBytes, allocator);
            int posOffset = checked(sizeOfInt + lineBytes);
            // All remaining bytes are coordinates; a trailing partial element is dropped by the
            // helper.
            positions = FetchArrayFromByteArray<CompressedCoordinate>(bytes,
                posOffset, bytes.Length - posOffset, allocator
            );
            for (int idx = 0; idx < lineData.Length; ++idx)
            {
                LineData data = lineData[idx];
                // Each stroke's slice must lie inside positions, since SetLine slices it without
                // further checks.
                if (data.startIndex + data.count > positions.Length)
                {
                    throw new ArgumentOutOfRangeException(nameof(json));
                }
            }
        }
        catch (Exception e)
        {
            // On any failure (bad Base64, count or slice), whatever arrays the fields hold are
            // disposed and both are left as empty arrays.
            if (lineData.IsCreated)
            {
                lineData.Dispose();
            }
            if (positions.IsCreated)
            {
                positions.Dispose();
            }
            lineData = new NativeArray<LineData>(0, allocator, NativeArrayOptions.ClearMemory);
            positions = new NativeArray<CompressedCoordinate>(0, allocator, NativeArrayOptions.ClearMemory);
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Copies the raw bytes of source into byteBuffer at offset, with no change of layout or byte
    /// order.
    /// </summary>
    unsafe static void CopyArrayIntoByteArray<T>(NativeArray<T> source, int offset) where T : struct
    {
        byte* sourcePtr = (byte*)source.GetUnsafePtr();
        int len = source.Length * UnsafeUtility.SizeOf<T>();
        fixed (byte* dst = byteBuffer)
        {
            UnsafeUtility.MemCpy(dst + offset, sourcePtr, len);
        }
    }

    unsafe private static NativeArray<T> FetchArrayFromByteArray<T>(byte[] byteArray, int offset, int length, Allocator allocator) where T : struct
    {
        if (byteArray == null)
        {
            throw new ArgumentNullException(nameof(byteArray));
        }
        // Written as offset > Length - length so the bound test cannot overflow the way offset +
        // length could.
        if (offset < 0 || length < 0 || offset > byteArray.Length - length)
        {
            throw new ArgumentOutOfRangeException(nameof(length));
        }

        // Rounds down to whole elements: 10 bytes of a 4-byte type give 2 elements and copy 8
        // bytes.
        int len = length / UnsafeUtility.SizeOf<T>();
        length = len * UnsafeUtility.SizeOf<T>();

        NativeArray<T> res = new NativeArray<T>(len, allocator, NativeArrayOptions.ClearMemory);
        var resPtr = (byte*)res.GetUnsafePtr();

        fixed (byte* src = byteArray)
        {
            UnsafeUtility.MemCpy(resPtr, src + offset, length);
        }
        return res;
    }

}
