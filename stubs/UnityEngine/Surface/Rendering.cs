// Plain stand-in for the game engine's rendering side (materials, textures, renderers, lights, particles,
// render settings, canvas groups): nothing is drawn, the objects only keep the state the game sets and reads.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Sprite : Object { }

    /// <summary>
    /// A material "has" the shader properties it was declared with (new Material("Sky", "_SkyColor1", "_Middle")).
    /// Values can be set on any name, as in the engine, but HasProperty answers only for declared ones.
    /// </summary>
    public class Material : Object
    {
        private readonly List<string> properties;
        private readonly Dictionary<string, Color> colors;
        private readonly Dictionary<string, float> floats;
        private readonly HashSet<string> keywords;

        public Texture mainTexture { get; set; }

        public Material(string name, params string[] properties)
        {
            this.name = name;
            this.properties = new List<string>(properties);
            colors = new Dictionary<string, Color>();
            floats = new Dictionary<string, float>();
            keywords = new HashSet<string>();
        }

        public Material(Material source)
        {
            name = source.name;
            properties = new List<string>(source.properties);
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            keywords = new HashSet<string>(source.keywords);
            mainTexture = source.mainTexture;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public bool HasProperty(string name) { return properties.Contains(name); }

        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : default(Color); }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float f) ? f : 0f; }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_SharedMaterial;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; }
        }
    }

    public class Light : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value; }
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
    }

    /// <summary>Nothing is simulated: Play, Stop and Emit do nothing; main keeps the state the game sets.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private float m_SimulationSpeed = 1f;
        [SerializeField] private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);

        public MainModule main { get { return new MainModule(this); } }

        public void Play() { }

        public void Stop() { }

        public void Emit(int count) { }

        /// <summary>A handle on the system: its setters write straight into it, even on a copy of the struct.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float simulationSpeed
            {
                get { return system.m_SimulationSpeed; }
                set { system.m_SimulationSpeed = value; }
            }

            public MinMaxGradient startColor
            {
                get { return system.m_StartColor; }
                set { system.m_StartColor = value; }
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }
    }
}
