// Engine stand-in: plain replacement of UnityEngine's Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter, Mesh,
// CombineInstance, Shader, Material, Texture, Texture2D, TextMesh and Gizmos; they hold what is set, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];
        // Slots whose material this renderer instanced itself; a copy of the object instances its own again.
        [NonSerialized] bool[] m_Owned;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { sharedMaterials = new Material[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_Owned = null; }
        }

        // The first material, instanced for this renderer on first access, as the engine does.
        public Material material
        {
            get { return m_Materials.Length > 0 ? Instanced(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++)
                    result[i] = Instanced(i);
                return result;
            }
            set { sharedMaterials = value; }
        }

        Material Instanced(int i)
        {
            if (m_Owned == null || m_Owned.Length != m_Materials.Length)
                m_Owned = new bool[m_Materials.Length];
            if (!m_Owned[i] && m_Materials[i] != null)
            {
                Material copy = new Material(m_Materials[i]);
                copy.name = m_Materials[i].name + " (Instance)";
                m_Materials[i] = copy;
                m_Owned[i] = true;
            }
            return m_Materials[i];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Unlike Unity's SkinnedMeshRenderer, which adds its own sharedMesh, bones and BakeMesh, this
    /// one adds nothing to Renderer.
    /// </summary>
    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        [NonSerialized] bool m_Owned;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; m_Owned = false; }
        }

        // This filter's own mesh: the shared one is copied on first access, or a new one made when there is none.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                    m_Mesh = new Mesh();
                else if (!m_Owned)
                {
                    Mesh copy = new Mesh(m_Mesh);
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = copy;
                }
                m_Owned = true;
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        Color32[] m_Colors = new Color32[0];
        int[] m_Triangles = new int[0];

        public Mesh()
        {
        }

        internal Mesh(Mesh source)
        {
            vertices = source.m_Vertices;
            normals = source.m_Normals;
            uv = source.m_Uv;
            colors32 = source.m_Colors;
            m_Triangles = (int[])source.m_Triangles.Clone();
        }

        // The arrays go in and come out as copies, as the engine's do.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = (Vector3[])value.Clone(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_Uv.Clone(); }
            set { m_Uv = (Vector2[])value.Clone(); }
        }

        public Color32[] colors32
        {
            get { return (Color32[])m_Colors.Clone(); }
            set { m_Colors = (Color32[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                foreach (int index in value)
                {
                    if (index < 0 || index >= m_Vertices.Length)
                    {
                        Debug.LogError("Mesh.triangles is out of bounds: index " + index + " with " + m_Vertices.Length + " vertices.");
                        return;
                    }
                }
                m_Triangles = (int[])value.Clone();
            }
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Uv = new Vector2[0];
            m_Colors = new Color32[0];
            m_Triangles = new int[0];
        }

        // Appends every instance's geometry, placed by its matrix when useMatrices is set (sub-meshes are always merged).
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var verts = new List<Vector3>();
            var norms = new List<Vector3>();
            var uvs = new List<Vector2>();
            var cols = new List<Color32>();
            var tris = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null)
                    continue;
                Mesh m = ci.mesh;
                int offset = verts.Count;
                foreach (Vector3 v in m.m_Vertices)
                    verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
                for (int i = 0; i < m.m_Vertices.Length; i++)
                {
                    Vector3 n = i < m.m_Normals.Length ? m.m_Normals[i] : Vector3.zero;
                    norms.Add(useMatrices ? ci.transform.MultiplyVector(n).normalized : n);
                    uvs.Add(i < m.m_Uv.Length ? m.m_Uv[i] : Vector2.zero);
                    cols.Add(i < m.m_Colors.Length ? m.m_Colors[i] : new Color32(255, 255, 255, 255));
                }
                foreach (int t in m.m_Triangles)
                    tris.Add(t + offset);
            }
            m_Vertices = verts.ToArray();
            m_Normals = norms.ToArray();
            m_Uv = uvs.ToArray();
            m_Colors = cols.ToArray();
            m_Triangles = tris.ToArray();
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        // Every shader exists in the stand-in (nothing is compiled), so Find gives one per name.
        public static Shader Find(string name)
        {
            Shader s;
            // Unity's Shader.Find gives null for a name it cannot find, but this one makes and
            // keeps a new shader for any name not seen before.
            if (!s_Shaders.TryGetValue(name, out s) || s == null)
            {
                s = new Shader();
                s.name = name;
                s_Shaders[name] = s;
            }
            return s;
        }

        // Ids are handed out in order from 1; 0 names no property.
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
    }

    public class Material : Object
    {
        public Shader shader;
        // Property ids and their values: a Vector4 (colours too), a float or a Texture.
        List<int> m_Ids = new List<int>();
        List<object> m_Values = new List<object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Ids = new List<int>(source.m_Ids);
            m_Values = new List<object>(source.m_Values);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public bool HasProperty(string name)
        {
            // This is true only once a value has been set on this material. Unity instead answers
            // from the properties the material's shader declares, whether or not they were set.
            return m_Ids.Contains(Shader.PropertyToID(name));
        }

        public void SetColor(string name, Color value)
        {
            Set(Shader.PropertyToID(name), (Vector4)value);
        }

        public Color GetColor(string name)
        {
            return (Color)GetVector(name);
        }

        public void SetVector(string name, Vector4 value)
        {
            SetVector(Shader.PropertyToID(name), value);
        }

        public void SetVector(int nameID, Vector4 value)
        {
            Set(nameID, value);
        }

        public Vector4 GetVector(string name)
        {
            return GetVector(Shader.PropertyToID(name));
        }

        public Vector4 GetVector(int nameID)
        {
            int i = m_Ids.IndexOf(nameID);
            return i >= 0 && m_Values[i] is Vector4 ? (Vector4)m_Values[i] : Vector4.zero;
        }

        public void SetFloat(string name, float value)
        {
            Set(Shader.PropertyToID(name), value);
        }

        public float GetFloat(string name)
        {
            object v = Get(name);
            return v is float ? (float)v : 0f;
        }

        public void SetTexture(string name, Texture value)
        {
            Set(Shader.PropertyToID(name), value);
        }

        public Texture GetTexture(string name)
        {
            return Get(name) as Texture;
        }

        void Set(int id, object value)
        {
            int i = m_Ids.IndexOf(id);
            if (i < 0)
            {
                m_Ids.Add(id);
                m_Values.Add(value);
            }
            else
                m_Values[i] = value;
        }

        object Get(string name)
        {
            int i = m_Ids.IndexOf(Shader.PropertyToID(name));
            return i < 0 ? null : m_Values[i];
        }
    }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    // Gizmos are editor drawing; the calls are recorded so a host or test can read them back.
    public static class Gizmos
    {
        public struct Cube
        {
            public Vector3 center;
            public Vector3 size;
            public Color color;
        }

        public static Color color = Color.white;
        public static readonly List<Cube> drawnCubes = new List<Cube>();

        public static void DrawCube(Vector3 center, Vector3 size)
        {
            drawnCubes.Add(new Cube { center = center, size = size, color = color });
        }
    }
}
