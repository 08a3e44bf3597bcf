// Stand-in for UnityEngine's rendering types (Renderer, Material, ParticleSystem, Camera, Animator, ...): they keep their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_sharedMaterial;
        [NonSerialized] Material m_material;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_material ?? m_sharedMaterial;
            set { m_sharedMaterial = value; m_material = null; }
        }

        /// <summary>Like Unity: the first read makes a copy of the shared material that only this renderer uses.</summary>
        public Material material
        {
            get => m_material ?? (m_material = m_sharedMaterial != null ? new Material(m_sharedMaterial) : new Material((Shader)null));
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unlike Unity, which returns null for a shader name it does not know, this stub always
        /// returns a new Shader with that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color> { ["_Color"] = Color.white };
        readonly HashSet<string> m_keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            m_colors = new Dictionary<string, Color>(source.m_colors);
            m_keywords = new HashSet<string>(source.m_keywords);
        }

        public Shader shader { get; set; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string name, Color value) => m_colors[name] = value;

        public Color GetColor(string name) => m_colors.TryGetValue(name, out Color value) ? value : default;

        public void EnableKeyword(string keyword) => m_keywords.Add(keyword);

        public void DisableKeyword(string keyword) => m_keywords.Remove(keyword);

        public bool IsKeywordEnabled(string keyword) => m_keywords.Contains(keyword);
    }

    public class ParticleSystem : Component
    {
        float m_duration = 5f;

        public bool isPlaying { get; private set; }

        public MainModule main => new MainModule(this);

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        public struct MainModule
        {
            readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public float duration { get => m_system.m_duration; set => m_system.m_duration = value; }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public static class Screen
    {
        /// <summary>
        /// Unity reports the real screen size and has no setters, but here the size starts fixed at
        /// 1920 by 1080 and can be assigned.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Unlike Unity, which returns the first enabled camera tagged MainCamera, this stub
        /// returns any Camera that FindObjectOfType finds, whatever its tag.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
    }

    /// <summary>Keeps the parameters it is given; a trigger reads true through GetBool until ResetTrigger.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();

        public void SetBool(string name, bool value) => m_bools[name] = value;

        public void SetFloat(string name, float value) => m_floats[name] = value;

        public void SetInteger(string name, int value) => m_ints[name] = value;

        public void SetTrigger(string name) => m_bools[name] = true;

        public void ResetTrigger(string name) => m_bools[name] = false;

        public bool GetBool(string name) => m_bools.TryGetValue(name, out bool value) && value;

        public float GetFloat(string name) => m_floats.TryGetValue(name, out float value) ? value : 0f;

        public int GetInteger(string name) => m_ints.TryGetValue(name, out int value) ? value : 0;
    }
}
