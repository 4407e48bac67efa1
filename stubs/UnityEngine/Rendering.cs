// Stand-in for UnityEngine's rendering types (Renderer, Material, Camera, Light, RenderSettings, ParticleSystem ...): values kept, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    // Keeps every property set on it and reads it back; "_Color" is color, "_MainTex" mainTexture.
    public class Material : Object
    {
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; name = ""; }
        internal static Material CreateDefault() => new Material(Shader.Find("Standard")) { name = "Default-Material" };
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        public bool HasProperty(string name) =>
            m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || m_Textures.ContainsKey(name);
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetInt(string name, int value) => m_Floats[name] = value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetColor(string name, Color value) => m_Colors[name] = value;
        // Unset, "_Color" answers white (the usual shader default), other colours clear.
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color v) ? v : name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out Texture v) ? v : null;
        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; if (!m_Textures.ContainsKey(name)) m_Textures[name] = null; }
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) { m_Scales[name] = value; if (!m_Textures.ContainsKey(name)) m_Textures[name] = null; }
        public Vector2 GetTextureScale(string name) => m_Scales.TryGetValue(name, out Vector2 v) ? v : Vector2.one;
    }

    // material is the renderer's own copy, made from sharedMaterial on first use; sharedMaterial is the shared one.
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_SharedMaterials = new Material[0];
        Material[] m_Instances;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        // What the camera would report; the host sets it.
        public bool isVisible { get; set; }
        // Set by StaticBatchingUtility.Combine.
        public bool isPartOfStaticBatch { get; internal set; }
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal override bool IsEnabledForMessages => m_Enabled;

        public Material sharedMaterial
        {
            get => m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null;
            set { sharedMaterials = new[] { value }; }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])m_SharedMaterials.Clone();
            set { m_SharedMaterials = (Material[])value.Clone(); m_Instances = null; }
        }
        // A renderer without a material gets an instance of the default material, as in Unity.
        public Material material
        {
            get
            {
                if (m_SharedMaterials.Length == 0 || m_SharedMaterials[0] == null)
                {
                    Material[] shared = m_SharedMaterials.Length == 0 ? new Material[1] : m_SharedMaterials;
                    shared[0] = Material.CreateDefault();
                    sharedMaterials = shared;
                }
                return materials[0];
            }
            set { sharedMaterial = value; m_Instances = (Material[])m_SharedMaterials.Clone(); }
        }
        public Material[] materials
        {
            get
            {
                if (m_Instances == null)
                {
                    m_Instances = new Material[m_SharedMaterials.Length];
                    for (int i = 0; i < m_SharedMaterials.Length; i++)
                        m_Instances[i] = m_SharedMaterials[i] == null ? null : new Material(m_SharedMaterials[i]) { name = m_SharedMaterials[i].name + " (Instance)" };
                    m_SharedMaterials = (Material[])m_Instances.Clone();
                }
                return (Material[])m_Instances.Clone();
            }
            set { sharedMaterials = value; m_Instances = (Material[])m_SharedMaterials.Clone(); }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float aspect { get; set; } = 16f / 9f;
        public float depth { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        // Draws nothing here.
        public void Render() { }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.AllGameObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (Object o in EngineHost.FindAll(typeof(Camera), false)) if (((Camera)o).enabled) list.Add((Camera)o);
                return list.ToArray();
            }
        }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float shadowStrength { get; set; } = 1f;
    }

    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }

    public static class RenderSettings
    {
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static Color ambientLight { get => ambientSkyColor; set => ambientSkyColor = value; }
        public static float ambientIntensity { get; set; }
        public static AmbientMode ambientMode { get; set; }
        public static Material skybox { get; set; }

        // Unity's defaults for a new scene.
        internal static void Reset()
        {
            ambientSkyColor = new Color(0.212f, 0.227f, 0.259f, 1f);
            ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f, 1f);
            ambientGroundColor = new Color(0.047f, 0.043f, 0.035f, 1f);
            ambientIntensity = 1f;
            ambientMode = AmbientMode.Skybox;
            skybox = null;
        }
        static RenderSettings() { Reset(); }
    }

    public static class StaticBatchingUtility
    {
        // No meshes are merged: the renderers under the root only become part of a static batch.
        public static void Combine(GameObject staticBatchRoot)
        {
            foreach (Renderer renderer in staticBatchRoot.GetComponentsInChildren<Renderer>(true)) renderer.isPartOfStaticBatch = true;
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    // Play / Stop state only; no particles are simulated.
    public class ParticleSystem : Component
    {
        bool m_Playing;
        bool m_Paused;
        int m_Emitted;

        public bool isPlaying => m_Playing;
        public bool isStopped => !m_Playing && !m_Paused;
        public int particleCount => m_Emitted;

        public void Play() => Play(true);
        public void Play(bool withChildren) { m_Playing = true; m_Paused = false; if (withChildren) ForChildren(p => p.Play(false)); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            m_Playing = false; m_Paused = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) m_Emitted = 0;
            if (withChildren) ForChildren(p => p.Stop(false, stopBehavior));
        }
        public void Clear(bool withChildren = true) { m_Emitted = 0; if (withChildren) ForChildren(p => p.Clear(false)); }

        void ForChildren(Action<ParticleSystem> action)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) action(p);
        }
    }
}
