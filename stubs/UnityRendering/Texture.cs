// Stand-in for Unity's textures: Texture, Texture2D, RenderTexture, Sprite, ImageConversion and
// UnityEngine.Experimental.Rendering's GraphicsFormat (called members only). Pixels live in a Color32 buffer,
// row 0 at the bottom as in Unity.
using System;
using System.IO;
using StbImageWriteSharp;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine.Experimental.Rendering
{
    /// <summary>The texture format: every texture here holds 8-bit RGBA pixels.</summary>
    public enum GraphicsFormat { R8G8B8A8_UNorm = 4 }

    /// <summary>Callers pass 0 (no flags).</summary>
    public enum TextureCreationFlags { None = 0 }
}

namespace UnityEngine
{
    /// <summary>Base of every texture: a size and a buffer of pixels, row 0 at the bottom.</summary>
    public class Texture : Object
    {
        internal int m_Width, m_Height;
        internal Color32[] m_Pixels;

        public int width => m_Width;
        public int height => m_Height;
        public GraphicsFormat graphicsFormat => GraphicsFormat.R8G8B8A8_UNorm;
    }

    /// <summary>A CPU-side texture: the pixel buffer is the texture, so Apply has nothing to upload.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, GraphicsFormat.R8G8B8A8_UNorm, TextureCreationFlags.None) { }

        public Texture2D(int width, int height, GraphicsFormat format, TextureCreationFlags flags)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException($"Texture2D size must be positive, got {width}x{height}");
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
        }

        public Color GetPixel(int x, int y) =>
            m_Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)];

        /// <summary>Copies the <paramref name="source"/> rectangle of <see cref="RenderTexture.active"/> to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null || !rt.IsCreated())
            {
                Debug.LogError("ReadPixels: no active RenderTexture to read from");
                return;
            }
            int sx = Mathf.RoundToInt(source.x), sy = Mathf.RoundToInt(source.y);
            int w = Mathf.RoundToInt(source.width), h = Mathf.RoundToInt(source.height);
            for (int y = 0; y < h; y++)
            {
                int ry = sy + y, dy = destY + y;
                if (ry < 0 || ry >= rt.m_Height || dy < 0 || dy >= m_Height) continue;
                for (int x = 0; x < w; x++)
                {
                    int rx = sx + x, dx = destX + x;
                    if (rx < 0 || rx >= rt.m_Width || dx < 0 || dx >= m_Width) continue;
                    m_Pixels[dy * m_Width + dx] = rt.m_Pixels[ry * rt.m_Width + rx];
                }
            }
        }

        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>Where <see cref="Texture2D.ReadPixels"/> reads from.</summary>
        public static RenderTexture active { get; set; }

        /// <summary>Not in Unity: the pixels the last <see cref="Camera.Render"/> left (null until created).</summary>
        public Color32[] pixels => m_Pixels;

        /// <summary>Not in Unity: what the last <see cref="Camera.Render"/> drew, lines in drawing order.</summary>
        public readonly System.Collections.Generic.List<RenderedLine> renderedLines = new System.Collections.Generic.List<RenderedLine>();

        /// <summary>Not in Unity: the sprite the last <see cref="Camera.Render"/> drew (null if none).</summary>
        public Sprite renderedSprite;

        public bool Create()
        {
            if (m_Width <= 0 || m_Height <= 0) return false;
            m_Pixels ??= new Color32[m_Width * m_Height];
            return true;
        }

        public bool IsCreated() => m_Pixels != null;
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>The area of the texture used, in pixels.</summary>
        public Rect rect { get; private set; }
        /// <summary>The pivot in pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get; private set; }
        /// <summary>Unity's default for Sprite.Create (no caller passes another).</summary>
        public float pixelsPerUnit => 100f;

        /// <param name="pivot">Normalised pivot, (0.5, 0.5) is the centre.</param>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
        }
    }

    public static class ImageConversion
    {
        /// <summary>The texture's pixels as a baseline JPEG (top row first, alpha dropped).</summary>
        public static byte[] EncodeToJPG(this Texture2D tex, int quality)
        {
            int w = tex.width, h = tex.height;
            var rgb = new byte[w * h * 3];
            for (int y = 0; y < h; y++)
            {
                int src = (h - 1 - y) * w, dst = y * w * 3;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = tex.m_Pixels[src + x];
                    rgb[dst++] = c.r;
                    rgb[dst++] = c.g;
                    rgb[dst++] = c.b;
                }
            }
            using var stream = new MemoryStream();
            new ImageWriter().WriteJpg(rgb, w, h, ColorComponents.RedGreenBlue, stream, Mathf.Clamp(quality, 1, 100));
            return stream.ToArray();
        }
    }
}
