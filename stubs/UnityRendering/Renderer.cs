// Stand-in for Unity's renderers and materials: Renderer, LineRenderer, SpriteRenderer, Material, Shader
// (called members only). Camera.Render draws what they hold.
using System;
using Unity.Collections;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { }
    }

    /// <summary>Base of the drawn components.</summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = Array.Empty<Vector3>();

        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        /// <summary>Growing keeps the existing points and adds points at the origin.</summary>
        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, value);
        }

        public Vector3 GetPosition(int index) => m_Positions[index];

        /// <summary>Copies up to positionCount points into <paramref name="positions"/>; returns how many.</summary>
        public int GetPositions(NativeSlice<Vector3> positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            for (int i = 0; i < n; i++) positions[i] = m_Positions[i];
            return n;
        }

        /// <summary>Sets the first points from <paramref name="positions"/>; positionCount stays as it is.</summary>
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }

        public void SetPositions(NativeSlice<Vector3> positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            for (int i = 0; i < n; i++) m_Positions[i] = positions[i];
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }
}
