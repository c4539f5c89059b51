// Stand-in for Unity's rendering objects: nothing is drawn. Renderers, materials, property blocks, textures, sprites
// and meshes hold the values the game sets and reads back (a material's properties by name or id, a renderer's own
// material copy, a texture's pixels and the size of a loaded PNG or JPEG).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>The properties the shader declares (the host fills them in).</summary>
        public List<string> properties = new List<string>();

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Ids.TryGetValue(name, out id))
            {
                id = s_Ids.Count + 1;
                s_Ids[name] = id;
            }
            return id;
        }

        /// <summary>
        /// An unknown name gives a new shader with no properties in this stub, cached under that
        /// name, where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s) || s == null)
                s_Shaders[name] = s = new Shader { name = name };
            return s;
        }

        public bool HasProperty(int id)
        {
            foreach (var p in properties)
                if (PropertyToID(p) == id)
                    return true;
            return false;
        }
    }

    /// <summary>Properties by id, shared by materials and property blocks.</summary>
    internal class PropertySet
    {
        public readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public T Get<T>(int id, T fallback)
        {
            object v;
            return values.TryGetValue(id, out v) && v is T ? (T)v : fallback;
        }

        public PropertySet Copy()
        {
            var c = new PropertySet();
            foreach (var kv in values)
                c.values[kv.Key] = kv.Value;
            return c;
        }
    }

    public class Material : Object
    {
        internal PropertySet props = new PropertySet();
        public Shader shader;

        Material() { }

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            props = source.props.Copy();
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }
        public bool HasProperty(int nameID) { return props.values.ContainsKey(nameID) || (shader != null && shader.HasProperty(nameID)); }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { props.values[nameID] = value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return props.Get(nameID, Color.white); }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { props.values[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return props.Get(nameID, 0f); }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { props.values[nameID] = value; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return props.Get<Texture>(nameID, null); }
        public void SetTextureOffset(string name, Vector2 value) { props.values[Shader.PropertyToID(name + "_ST.offset")] = value; }
        public Vector2 GetTextureOffset(string name) { return props.Get(Shader.PropertyToID(name + "_ST.offset"), Vector2.zero); }
    }

    public sealed class MaterialPropertyBlock
    {
        internal PropertySet props = new PropertySet();

        public bool isEmpty { get { return props.values.Count == 0; } }
        public void Clear() { props.values.Clear(); }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { props.values[nameID] = value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return props.Get(nameID, Color.clear); }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { props.values[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return props.Get(nameID, 0f); }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { props.values[nameID] = value; }
    }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        void Resize(int width, int height)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Pixels = new Color[m_Width * m_Height];
        }

        Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0)
                return Color.clear;
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
                m_Pixels[y * m_Width + x] = color;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            // A block reaching past the texture is filled here by clamping to the edge pixels in
            // this stub, where Unity reports an error for an out-of-bounds rectangle.
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }

        void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        /// <summary>
        /// Empty in this stub, where Unity uploads the pixels set with SetPixels to the GPU; here
        /// they are only kept in memory.
        /// </summary>
        public void Apply() { }

        /// <summary>Takes the size of a PNG or JPEG image; its pixels are not decoded. False for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageSize(data, out w, out h))
                return false;
            // Resize replaces the pixel array with a fresh one of the image's size, so earlier
            // pixels are lost and every pixel reads as Color.clear, where Unity fills the texture
            // with the decoded image.
            Resize(w, h);
            return true;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24)
                return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF)
                        return false;
                    byte marker = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    bool frame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (frame)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        /// <summary><paramref name="pivot"/> is relative to the rect (0..1).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                m_Texture = texture,
                m_Rect = rect,
                m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit,
                name = texture != null ? texture.name : ""
            };
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
        public Rect textureRect { get { return m_Rect; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector3[] normals = new Vector3[0];
        public Bounds bounds;
        public int blendShapeCount;

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Each vertex gets the normalized sum of the normals of the triangles it is in.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++)
                n[i] = n[i].normalized;
            normals = n;
        }
    }

    public class MeshFilter : Component
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Mesh, MeshFilter> s_Owner =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Mesh, MeshFilter>();

        public Mesh sharedMesh;

        /// <summary>This filter's own copy of its mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                MeshFilter owner;
                if (sharedMesh != null && !(s_Owner.TryGetValue(sharedMesh, out owner) && ReferenceEquals(owner, this)))
                {
                    var m = sharedMesh;
                    sharedMesh = new Mesh { name = m.name + " Instance", vertices = m.vertices, triangles = (int[])m.triangles.Clone(), normals = (Vector3[])m.normals.Clone(), bounds = m.bounds, blendShapeCount = m.blendShapeCount };
                    s_Owner.Add(sharedMesh, this);
                }
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                if (value != null)
                    s_Owner.AddOrUpdate(value, this);
            }
        }
    }

    public class Renderer : Component
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Material, Renderer> s_Owner =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Material, Renderer>();

        Material[] m_Shared = new Material[0];
        [NonSerialized] MaterialPropertyBlock m_Block;
        bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder;

        public Material sharedMaterial
        {
            get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
            set
            {
                if (m_Shared.Length == 0)
                    m_Shared = new Material[1];
                m_Shared[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Shared.Clone(); }
            set { m_Shared = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own copy of its first material, made on first use.</summary>
        public Material material
        {
            get { var all = materials; return all.Length > 0 ? all[0] : null; }
            set { materials = new[] { value }; }
        }

        /// <summary>This renderer's own copies of its materials, made on first use.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Shared.Length; i++)
                {
                    Renderer owner;
                    if (m_Shared[i] == null || (s_Owner.TryGetValue(m_Shared[i], out owner) && ReferenceEquals(owner, this)))
                        continue;
                    m_Shared[i] = new Material(m_Shared[i]) { name = m_Shared[i].name + " (Instance)" };
                    s_Owner.Add(m_Shared[i], this);
                }
                return (Material[])m_Shared.Clone();
            }
            set
            {
                sharedMaterials = value;
                foreach (var m in m_Shared)
                    if (m != null)
                        s_Owner.AddOrUpdate(m, this);
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_Block = null;
            if (properties != null)
                m_Block = new MaterialPropertyBlock { props = properties.props.Copy() };
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.props = m_Block != null ? m_Block.props.Copy() : new PropertySet();
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Dictionary<int, float> m_Weights = new Dictionary<int, float>();
        public Mesh sharedMesh;

        public float GetBlendShapeWeight(int index)
        {
            float w;
            return m_Weights.TryGetValue(index, out w) ? w : 0f;
        }

        public void SetBlendShapeWeight(int index, float value) { m_Weights[index] = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
