// Stand-in for the Unity engine (not Unity itself): textures, cubemaps, materials, meshes and render and physics settings.
using System;
using System.Collections.Generic;
using System.Linq;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGB24, ARGB32, RGBA32, RGBAFloat }
    public enum CubemapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }
    public enum MeshTopology { Triangles }
    public enum MaterialPropertyType { Float, Vector, Texture }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    // Pixels are kept with row 0 at the bottom, as in Unity.
    public class Texture2D : Texture
    {
        private Color[] m_Pixels;

        /// <summary>
        /// The mipChain argument is ignored and no mip levels exist in this stub, unlike Unity,
        /// which allocates them when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat = TextureFormat.RGBA32, bool mipChain = true)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            m_Pixels = new Color[width * height];
        }

        public TextureFormat format { get; }
        /// <summary>
        /// Coordinates outside the texture are not clamped or repeated by wrap mode as they are in
        /// Unity: an x past the end of a row reads the next row, and an index past the array
        /// throws.
        /// </summary>
        public Color GetPixel(int x, int y) => m_Pixels[y * width + x];
        public Color[] GetPixels() => (Color[])m_Pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) => Enumerable.Range(y, blockHeight)
            .SelectMany(row => m_Pixels.Skip(row * width + x).Take(blockWidth)).ToArray();

        public void SetPixels(Color[] colors) => m_Pixels = (Color[])colors.Clone();

        public void Apply()
        {
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float tx = x - x0, ty = y - y0;
            return Color.Lerp(Color.Lerp(Wrapped(x0, y0), Wrapped(x0 + 1, y0), tx),
                Color.Lerp(Wrapped(x0, y0 + 1), Wrapped(x0 + 1, y0 + 1), tx), ty);
        }

        private Color Wrapped(int x, int y) => m_Pixels[(y % height + height) % height * width + (x % width + width) % width];

        // Decodes a PNG or JPG and resizes the texture to it.
        public bool LoadImage(byte[] data)
        {
            try
            {
                var image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                SetTopDownPixels(image.Width, image.Height, 4, i => image.Data[i] / 255f);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Takes decoded pixels whose first row is the top one.
        internal void SetTopDownPixels(int width, int height, int components, Func<int, float> channel)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * components;
                    m_Pixels[y * width + x] = new Color(channel(i), channel(i + 1), channel(i + 2), components == 4 ? channel(i + 3) : 1);
                }
            }
        }
    }

    public class Cubemap : Texture
    {
        private readonly Color[][] m_Faces = new Color[6][];

        /// <summary>
        /// Unlike Unity, format and mipChain are ignored, and no face holds pixels until SetPixels
        /// fills it, so GetPixels on an unset face throws.
        /// </summary>
        public Cubemap(int width, TextureFormat textureFormat, bool mipChain)
        {
            this.width = height = width;
        }

        public void SetPixels(Color[] colors, CubemapFace face) => m_Faces[(int)face] = (Color[])colors.Clone();
        public Color[] GetPixels(CubemapFace face) => (Color[])m_Faces[(int)face].Clone();

        public void Apply()
        {
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Every name gives a new shader here, whereas Unity returns null when it finds no shader
        /// of that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }
        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public Color GetColor(string name) => m_Colors.GetValueOrDefault(name);
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.GetValueOrDefault(name);
        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
        public Texture GetTexture(string name) => m_Textures.GetValueOrDefault(name);

        public string[] GetPropertyNames(MaterialPropertyType type) => (type switch
        {
            MaterialPropertyType.Float => (IEnumerable<string>)m_Floats.Keys,
            MaterialPropertyType.Vector => m_Colors.Keys,
            _ => m_Textures.Keys
        }).ToArray();
    }

    public class Mesh : Object
    {
        private readonly List<int[]> m_Indices = new List<int[]>();

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];

        public int subMeshCount
        {
            get => m_Indices.Count;
            set
            {
                while (m_Indices.Count < value) m_Indices.Add(new int[0]);
                m_Indices.RemoveRange(value, m_Indices.Count - value);
            }
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds, int baseVertex) =>
            m_Indices[submesh] = indices.Select(i => i + baseVertex).ToArray();

        public int[] GetIndices(int submesh) => m_Indices[submesh];

        public void RecalculateBounds()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class MeshRenderer : Component
    {
        public Material[] materials { get; set; }
    }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
    }
}
