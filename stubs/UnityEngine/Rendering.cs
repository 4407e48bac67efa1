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
            // Shader.Find never fails here: an unknown name creates a new shader, cached by name.
            // Unity returns null for a shader it cannot find.
            if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    // Keeps every property set on it and reads it back; "_Color" is color.
    public class Material : Object
    {
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; name = ""; }
        internal static Material CreateDefault() => new Material(Shader.Find("Standard")) { name = "Default-Material" };
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetColor(string name, Color value) => m_Colors[name] = value;
        // Unset, "_Color" answers white (the usual shader default), other colours clear.
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color v) ? v : name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) { m_Scales[name] = value; }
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

    public class Camera : Behaviour
    {
        /// <summary>
        /// The aspect is a stored value that starts at 16:9 and never follows a screen or target
        /// size. Unity computes it from the screen by default.
        /// </summary>
        public float aspect { get; set; } = 16f / 9f;

        // Draws nothing here.
        public void Render() { }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float shadowStrength { get; set; } = 1f;
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static Material skybox { get; set; }

        // Unity's defaults for a new scene.
        internal static void Reset()
        {
            ambientSkyColor = new Color(0.212f, 0.227f, 0.259f, 1f);
            ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f, 1f);
            ambientGroundColor = new Color(0.047f, 0.043f, 0.035f, 1f);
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

    // Play / Stop state only; no particles are simulated.
    public class ParticleSystem : Component
    {
        bool m_Playing;
        bool m_Paused;

        public bool isPlaying => m_Playing;
        public bool isStopped => !m_Playing && !m_Paused;

        public void Play() => Play(true);
        public void Play(bool withChildren) { m_Playing = true; m_Paused = false; if (withChildren) ForChildren(p => p.Play(false)); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            m_Playing = false; m_Paused = false;
            if (withChildren) ForChildren(p => p.Stop(false));
        }

        void ForChildren(Action<ParticleSystem> action)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) action(p);
        }
    }
}
