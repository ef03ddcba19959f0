// Stand-in for Unity rendering assets and components (plain), Camera projection.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RenderSettings : Object
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public sealed class Gizmos
    {
        /// <summary>
        /// Draws nothing in this stub, as is also true of DrawWireSphere below, unlike Unity, which
        /// draws these gizmos in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    // ---------------- assets / rendering ----------------
    public class Shader : Object
    {
        static readonly Dictionary<string, float> globals = new Dictionary<string, float>();
        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
        public static float GetGlobalFloat(string name) => globals.TryGetValue(name, out float v) ? v : 0f;
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = new Vector2(1, 1);
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : new Color(0, 0, 0, 0);
    }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Mesh : Object
    {
        List<int[]> triangles = new List<int[]> { new int[0] };
        public Mesh() { }
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int subMeshCount
        {
            get => triangles.Count;
            set
            {
                while (triangles.Count < value) triangles.Add(new int[0]);
                if (value >= 0 && triangles.Count > value) triangles.RemoveRange(value, triangles.Count - value);
            }
        }
        /// <summary>
        /// Stores a copy as given, with no check that the length is a multiple of three or that the
        /// indices point at existing vertices, both of which Unity checks and rejects with an
        /// error.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh) { this.triangles[submesh] = (int[])triangles.Clone(); }
        public int[] GetTriangles(int submesh) => (int[])triangles[submesh].Clone();
        public void Optimize() { }
        /// <summary>
        /// Leaves the normals untouched in this stub, unlike Unity, which computes them from the
        /// vertices and triangles; RecalculateBounds and Optimize are likewise empty.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    // Plain: one list of materials; material and sharedMaterial are its first one.
    public class Renderer : Component
    {
        Material[] slots = new Material[0];
        public bool enabled { get; set; } = true;
        /// <summary>
        /// The getter returns the shared first material itself, unlike Unity, where reading
        /// material gives this renderer its own copy of the shared material.
        /// </summary>
        public Material material { get => slots.Length > 0 ? slots[0] : null; set => set_first(value); }
        public Material sharedMaterial { get => material; set => set_first(value); }
        public Material[] materials { get => (Material[])slots.Clone(); set => slots = value != null ? (Material[])value.Clone() : new Material[0]; }
        public Material[] sharedMaterials { get => materials; set => materials = value; }
        public bool receiveShadows { get; set; } = true;
        public bool castShadows { get; set; } = true;

        void set_first(Material m)
        {
            if (slots.Length == 0) slots = new Material[1];
            slots[0] = m;
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
    }
    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }
    public sealed class Light : Behaviour
    {
    }

    // A perspective camera filling the screen, looking along its transform's forward (z) axis, its
    // field of view vertical. A screen point's z is the distance along the view axis.
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;

        /// <summary>
        /// The aspect is always the screen's, unlike Unity, where a camera's aspect follows its
        /// pixel rect and can be set.
        /// </summary>
        float aspect => (float)Screen.width / Screen.height;
        float tan_half => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);

        void axes(out Vector3 right, out Vector3 up, out Vector3 fwd)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            right = m.MultiplyVector(new Vector3(1, 0, 0)).normalized;
            up = m.MultiplyVector(new Vector3(0, 1, 0)).normalized;
            fwd = m.MultiplyVector(new Vector3(0, 0, 1)).normalized;
        }

        Vector3 to_view(Vector3 world)
        {
            axes(out Vector3 r, out Vector3 u, out Vector3 f);
            Vector3 d = world - transform.position;
            return new Vector3(Vector3.Dot(d, r), Vector3.Dot(d, u), Vector3.Dot(d, f));
        }

        Vector3 from_view(Vector3 view)
        {
            axes(out Vector3 r, out Vector3 u, out Vector3 f);
            return transform.position + r * view.x + u * view.y + f * view.z;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = to_view(position);
            float h = v.z * tan_half;
            return new Vector3((v.x / (h * aspect) + 1f) * 0.5f, (v.y / h + 1f) * 0.5f, v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = WorldToViewportPoint(position);
            return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = ScreenToViewportPoint(position);
            float h = position.z * tan_half;
            return from_view(new Vector3((p.x * 2f - 1f) * h * aspect, (p.y * 2f - 1f) * h, position.z));
        }

        // From the point on the near plane, away from the camera; z of the screen point is not used.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, (near - transform.position).normalized);
        }
    }

    // ---------------- particles ----------------
    public sealed class ParticleSystem : Component
    {
        // How many times Play and Clear were called.
        [NonSerialized] public int played, cleared;
        /// <summary>
        /// Play and Clear only count their calls here, unlike Unity, which starts emitting and
        /// removes live particles.
        /// </summary>
        public void Play() { played++; }
        public void Clear() { cleared++; }
    }
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }
    public sealed class RectTransformUtility
    {
        // The rectangle is sizeDelta around the pivot, in the RectTransform's plane (scaled and turned
        // with it). Without a camera (an overlay canvas) world units are pixels and the screen point
        // looks straight along z; with one, the point is a ray from the camera.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 origin, dir;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, 0);
                dir = new Vector3(0, 0, 1);
            }
            else
            {
                origin = cam.transform.position;
                dir = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f)) - origin;
            }
            Matrix4x4 to_local = rect.worldToLocalMatrix;
            Vector3 o = to_local.MultiplyPoint3x4(origin), d = to_local.MultiplyVector(dir);
            if (Math.Abs(d.z) < 1e-9f)
                return false;
            float t = -o.z / d.z;
            if (cam != null && t < 0)
                return false;
            Vector3 p = o + d * t;
            Vector2 size = rect.sizeDelta, pivot = rect.pivot;
            float x0 = -pivot.x * size.x, y0 = -pivot.y * size.y;
            return p.x >= x0 && p.x <= x0 + size.x && p.y >= y0 && p.y <= y0 + size.y;
        }
    }
    // Every character has the same advance, half the size (the font's own size of 14 when 0).
    public sealed class Font : Object
    {
        /// <summary>
        /// Always reports the character as present, unlike Unity, which returns false for a
        /// character not yet in the font texture; RequestCharactersInTexture below does nothing for
        /// the same reason.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            info = new CharacterInfo { advance = (size > 0 ? size : 14) / 2 };
            return true;
        }
        public void RequestCharactersInTexture(string characters) { }
    }
    public struct CharacterInfo
    {
        public int advance { get; set; }
    }
    public enum FontStyle { Normal = 0, Bold, Italic, BoldAndItalic }

}
