// Stand-in for the Unity engine: what screen, sound, animation and navigation would do, kept as
// plain state that the host and the tests can read. Written from the game's calls; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController(string name) { this.name = name; }
    }

    /// <summary>Remembers parameters and triggers; plays nothing.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly List<string> triggers = new List<string>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => triggers.Add(name);
        public void Rebind()
        {
            bools.Clear();
            triggers.Clear();
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying turns true on Play and never goes back, as this stub has no Stop and no
        /// lifetime; in Unity a non-looping system stops playing once it has finished.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class AudioSource : Behaviour
    {
        public int playCount { get; private set; }
        public void Play() => playCount++;
    }

    public class AudioListener : Behaviour { }

    public class Camera : Behaviour
    {
        public float farClipPlane = 1000;
        public RenderTexture targetTexture;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class Texture : Object { }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { name = $"RenderTexture {width}x{height}"; }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessEffectSettings
    {
        public bool active = true;
    }

    public class LensDistortion : PostProcessEffectSettings { }
    public class ChromaticAberration : PostProcessEffectSettings { }

    public class PostProcessProfile : Object
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            var s = new T();
            settings.Add(s);
            return s;
        }

        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings s in settings)
                if (s is T t) return t;
            return null;
        }
    }

    public class PostProcessVolume : Behaviour
    {
        public PostProcessProfile profile;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps the exposed parameters that are set.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and reported as set here; Unity's mixer only accepts exposed
        /// parameters and returns false for any other name, in both SetFloat and GetFloat.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshPath
    {
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    /// <summary>Walks straight to its destination on the ground plane at its speed.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        Vector3 currentVelocity;
        /// <summary>Zero while the agent is disabled or its object inactive, as it then leaves the navigation.</summary>
        public Vector3 velocity { get { return isActiveAndEnabled ? currentVelocity : Vector3.zero; } set { currentVelocity = value; } }
        /// <summary>True from SetDestination until the agent's next step, as a path takes a frame to find.</summary>
        public bool pathPending { get; private set; }
        public bool hasPath { get; private set; }
        public Vector3 destination { get; private set; }

        public float remainingDistance
        {
            get
            {
                Vector3 d = destination - transform.position;
                d.y = 0;
                return hasPath ? d.magnitude : 0;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            pathPending = true;
            return true;
        }

        /// <summary>
        /// Every path is reported complete and true is returned whatever the target; Unity's agent
        /// reports a partial or invalid path, or false, when the target can't be reached on the
        /// NavMesh.
        /// </summary>
        public bool CalculatePath(Vector3 target, NavMeshPath path)
        {
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        internal static void StepAll(float dt)
        {
            foreach (NavMeshAgent a in FindObjectsOfType<NavMeshAgent>())
            {
                a.pathPending = false;
                if (!a.enabled || !a.hasPath) continue;
                Vector3 d = a.destination - a.transform.position;
                d.y = 0;
                float left = d.magnitude;
                if (left <= Mathf.Max(a.stoppingDistance, 0.01f))
                {
                    a.velocity = Vector3.zero;
                    a.hasPath = false;
                    continue;
                }
                a.velocity = d / left * a.speed;
                a.transform.position += d / left * Mathf.Min(a.speed * dt, left);
            }
        }
    }
}
