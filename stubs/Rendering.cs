// Stand-in for the engine's rendering types as the scripts use them: cameras (Camera.main, field of
// view, culling mask, background colour, world-to-screen projection), render settings (ambient and
// fog colour), materials and their named properties, renderers (mesh, skinned mesh, line), particle
// systems, 3D text, sprites and textures. Nothing is drawn; each keeps the state set on it so it can
// be read back. Written from how src/ calls it, not from the engine's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float m_fieldOfView = 60f;
        [SerializeField] private Color m_backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] private int m_cullingMask = -1;

        // The first enabled camera on an active object tagged "MainCamera", or null.
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Vertical field of view in degrees.
        public float fieldOfView { get => m_fieldOfView; set => m_fieldOfView = value; }
        public Color backgroundColor { get => m_backgroundColor; set => m_backgroundColor = value; }
        public int cullingMask { get => m_cullingMask; set => m_cullingMask = value; }

        // Perspective projection onto a Screen.width x Screen.height screen, origin bottom-left;
        // z is the depth in world units along the camera's forward axis.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfW = Screen.width * 0.5f, halfH = Screen.height * 0.5f;
            float focal = halfH / Mathf.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(halfW + local.x * focal / local.z, halfH + local.y * focal / local.z, local.z);
        }
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    }

    // Named properties are kept per kind; "_Color" backs color and "_MainTex" backs mainTexture and
    // mainTextureScale. A new material's colour is white.
    public class Material : Object
    {
        private Dictionary<string, Color> m_colors;
        private Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

        public Material() { m_colors = new Dictionary<string, Color> { ["_Color"] = Color.white }; }
        public Material(Material source)
        {
            name = source.name;
            m_colors = source.m_colors;
            m_textures = source.m_textures;
            m_offsets = source.m_offsets;
            m_scales = source.m_scales;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        public void SetColor(string name, Color value) => m_colors = With(m_colors, name, value);
        public Color GetColor(string name) => m_colors.TryGetValue(name, out var c) ? c : default;
        public void SetTexture(string name, Texture value) => m_textures = With(m_textures, name, value);
        public Texture GetTexture(string name) => m_textures.TryGetValue(name, out var t) ? t : null;
        public void SetTextureOffset(string name, Vector2 value) => m_offsets = With(m_offsets, name, value);
        public Vector2 GetTextureOffset(string name) => m_offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) => m_scales = With(m_scales, name, value);
        public Vector2 GetTextureScale(string name) => m_scales.TryGetValue(name, out var v) ? v : Vector2.one;

        // Copy on write, so copies (new Material(m), Instantiate) never share later changes.
        static Dictionary<string, T> With<T>(Dictionary<string, T> d, string name, T value) => new Dictionary<string, T>(d) { [name] = value };
    }

    // sharedMaterials is handed out and taken in as a copy. Reading material (or materials) the
    // first time gives this renderer its own copy of the shared material, named "<name> (Instance)",
    // which then becomes its shared material; assigning material puts that material in slot 0 as is.
    public class Renderer : Component
    {
        [SerializeField] private bool m_enabled = true;
        [SerializeField] private Material[] m_materials = new Material[0];
        private readonly List<Material> m_instances = new List<Material>();

        public bool enabled { get => m_enabled; set => m_enabled = value; }

        public Material sharedMaterial
        {
            get => m_materials.Length > 0 ? m_materials[0] : null;
            set => SetSlot(0, value);
        }
        public Material[] sharedMaterials
        {
            get => (Material[])m_materials.Clone();
            set => m_materials = value == null ? new Material[0] : (Material[])value.Clone();
        }
        public Material material
        {
            get => m_materials.Length > 0 ? OwnCopy(0) : null;
            set => SetSlot(0, value);
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_materials.Length; i++) OwnCopy(i);
                return (Material[])m_materials.Clone();
            }
            set => sharedMaterials = value;
        }

        Material OwnCopy(int i)
        {
            var m = m_materials[i];
            if (m == null || m_instances.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            m_instances.Add(copy);
            SetSlot(i, copy);
            return copy;
        }
        void SetSlot(int i, Material m)
        {
            var arr = m_materials.Length > i ? (Material[])m_materials.Clone() : new Material[i + 1];
            if (m_materials.Length <= i) System.Array.Copy(m_materials, arr, m_materials.Length);
            arr[i] = m;
            m_materials = arr;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public enum LineTextureMode { Stretch = 0, Tile = 1 }

    // Starts with two points, (0,0,0) and (0,0,1). SetPosition outside 0..positionCount-1 logs an
    // error and changes nothing.
    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        [SerializeField] private float m_widthMultiplier = 1f;
        [SerializeField] private AnimationCurve m_widthCurve = new AnimationCurve();
        [SerializeField] private LineTextureMode m_textureMode = LineTextureMode.Stretch;

        public int positionCount
        {
            get => m_positions.Length;
            set
            {
                var arr = new Vector3[value < 0 ? 0 : value];
                System.Array.Copy(m_positions, arr, System.Math.Min(arr.Length, m_positions.Length));
                m_positions = arr;
            }
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            var arr = (Vector3[])m_positions.Clone();
            arr[index] = position;
            m_positions = arr;
        }
        public Vector3 GetPosition(int index) => m_positions[index];
        public float widthMultiplier { get => m_widthMultiplier; set => m_widthMultiplier = value; }
        public AnimationCurve widthCurve { get => m_widthCurve; set => m_widthCurve = value; }
        public LineTextureMode textureMode { get => m_textureMode; set => m_textureMode = value; }
    }

    // Not simulated: Play and Stop set isPlaying (on this system and, by default, the systems under
    // it); Emit adds to particleCount, which here only grows.
    public class ParticleSystem : Component
    {
        [System.NonSerialized] private bool m_playing;
        [System.NonSerialized] private int m_particleCount;

        public bool isPlaying => m_playing;
        public int particleCount => m_particleCount;

        public void Play() => Play(true);
        public void Play(bool withChildren) => SetPlaying(true, withChildren);
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => SetPlaying(false, withChildren);
        public void Emit(int count) { if (count > 0) m_particleCount += count; }

        void SetPlaying(bool value, bool withChildren)
        {
            m_playing = value;
            if (!withChildren || gameObject == null) return;
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_playing = value;
        }
    }

    public class TextMesh : Component
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private Color m_color = Color.white;
        public string text { get => m_text; set => m_text = value; }
        public Color color { get => m_color; set => m_color = value; }
    }

    public class Sprite : Object { }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
}
