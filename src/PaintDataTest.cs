/*
 * Holds a PaintData and frees its native arrays when destroyed.
 */
using UnityEngine;
using Newtonsoft.Json;
using Unity.Collections;

public class PaintDataTest : MonoBehaviour
{
    public Transform root;
    PaintData data;
    private void OnDestroy()
    {
        data.Dispose();
    }
}
