// Stand-in for UnityEngine's rendering, audio and asset types. They are plain records: Material
// keeps its floats and textures by name (colours are set and never read), Renderer.material hands out an instance copy,
// CanvasGroup clamps alpha, AudioSource reports what it plays. Camera is a real perspective
// camera on a fixed screen, so that WorldToScreenPoint and ScreenPointToRay agree.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture { }

    public enum RenderTextureFormat { Default }

    public class RenderTexture : Texture
    {
        int w, h;
        public RenderTexture(int width, int height) { w = width; h = height; }
        public override int width { get => w; set => w = value; }
        public override int height { get => h; set => h = value; }
    }

    public class CustomRenderTexture : RenderTexture
    {
        public CustomRenderTexture(int width, int height, RenderTextureFormat format) : base(width, height) { }
    }

    public sealed class Sprite : Object { }

    public sealed class AudioClip : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material() { }

        public Material(Material source)
        {
            if (source is null)
                return;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public bool HasFloat(string name) => floats.ContainsKey(name);
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetColor(string name, Color value) { }
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var v) ? v : null;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
    }

    public class Renderer : Component
    {
        Material[] shared = { new Material() };
        bool instanced;

        public bool enabled { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }

        public Material sharedMaterial { get => shared.FirstOrDefault(); set => shared = new[] { value }; }

        public Material material
        {
            get => materials.FirstOrDefault();
            set
            {
                shared = new[] { value };
                instanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    shared = shared.Select(m => new Material(m)).ToArray();
                    instanced = true;
                }
                return shared.ToArray();
            }
            set
            {
                shared = value.ToArray();
                instanced = true;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float _alpha = 1;
        public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
    }

    public sealed class ParticleSystem : Component
    {
        internal bool emitting = true;

        /// <summary>
        /// Play and Pause have empty bodies here, whereas Unity starts or pauses the simulation.
        /// Emission is only toggled through the emission module.
        /// </summary>
        public void Play() { }
        public void Pause() { }

        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop is called, even for a clip that does not loop. In
            // Unity it turns false once the clip ends.
            isPlaying = clip is not null;
            Engine.Say($"[{name}] {clip?.name}");
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip, float volumeScale) => Engine.Say($"[{name}] {clip?.name}");
    }

    /// <summary>A perspective camera looking along its forward axis onto the Screen.</summary>
    public sealed class Camera : Behaviour
    {
        float? _aspect;

        public float fieldOfView { get; set; } = 60;
        public float depth { get; set; }
        public float aspect { get => _aspect ?? (float)Screen.width / Screen.height; set => _aspect = value; }
        public RenderTexture targetTexture { get; set; }

        public static Camera[] allCameras => Engine.Cameras.Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();

        /// <summary>The MainCamera-tagged camera drawn last, the one with the highest depth.</summary>
        public static Camera main => allCameras.Where(c => c.gameObject.tag == "MainCamera").OrderByDescending(c => c.depth).FirstOrDefault();

        /// <summary>
        /// The call does nothing in this stub, whereas Unity sets the camera used for the current
        /// rendering.
        /// </summary>
        public static void SetupCurrent(Camera cur) { }

        float TanHalf => MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            // A point at or behind the camera plane collapses to (0, 0, z) here, whereas Unity
            // still projects it to mirrored screen coordinates.
            if (p.z <= 1e-5f)
                return new Vector3(0, 0, p.z);
            // Screen width and height are used even when targetTexture is set, whereas Unity
            // measures a camera with a target texture against that texture's pixel size. With the
            // default 60° field of view, TanHalf is about 0.577, so a point at depth 10 and height
            // 5.77 maps to ny = 1, the top edge.
            float nx = p.x / (p.z * TanHalf * aspect), ny = p.y / (p.z * TanHalf);
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, p.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = pos.x / Screen.width * 2 - 1, ny = pos.y / Screen.height * 2 - 1;
            var dir = new Vector3(nx * TanHalf * aspect, ny * TanHalf, 1);
            return new Ray(transform.position, transform.rotation * dir);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position) =>
            new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            // Any name is stored and true is returned, whereas Unity returns false for a parameter
            // the mixer does not expose. A name never set gives false from GetFloat here.
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }

    public struct ScriptableRenderContext { }

    public static class RenderPipelineManager
    {
        public static Action<ScriptableRenderContext, Camera> endCameraRendering;
    }

    public class Volume : MonoBehaviour { }
}

namespace UnityEngine.Rendering.Universal
{
    public enum AntialiasingMode { None, FastApproximateAntialiasing }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public AntialiasingMode antialiasing { get; set; }
    }
}
