// Stand-in for Unity's renderers and materials: Renderer, LineRenderer, SpriteRenderer, Material, Shader
// (called members only). Camera.Render draws what they hold.
using System;
using System.Collections.Generic;
using Unity.Collections;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>The shader of that name (one object per name).</summary>
        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                if (!s_Shaders.TryGetValue(name, out Shader shader) || shader == null)
                    s_Shaders[name] = shader = new Shader { name = name };
                return shader;
            }
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            name = string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Base of the drawn components.</summary>
    public class Renderer : Component
    {
        private Material m_Instance;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get; set; }

        /// <summary>This renderer's own copy of its material, made on first use as Unity does.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial != null && (m_Instance == null || sharedMaterial != m_Instance))
                {
                    m_Instance = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    sharedMaterial = m_Instance;
                }
                return sharedMaterial;
            }
            set => sharedMaterial = value;
        }
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = Array.Empty<Vector3>();

        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool loop { get; set; }

        /// <summary>Growing keeps the existing points and adds points at the origin.</summary>
        public int positionCount
        {
            get => m_Positions.Length;
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException(nameof(value));
                if (value != m_Positions.Length) Array.Resize(ref m_Positions, value);
            }
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[CheckIndex(index)] = position;

        public Vector3 GetPosition(int index) => m_Positions[CheckIndex(index)];

        private int CheckIndex(int index)
        {
            if ((uint)index >= (uint)m_Positions.Length)
                throw new ArgumentOutOfRangeException(nameof(index), $"Index {index} is out of bounds (positionCount {m_Positions.Length})");
            return index;
        }

        /// <summary>Copies up to positionCount points into <paramref name="positions"/>; returns how many.</summary>
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(m_Positions, positions, n);
            return n;
        }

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
        public Color color { get; set; } = Color.white;
    }
}
