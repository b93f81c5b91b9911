// Stand-in for Unity's built-in components and assets (not Unity's code): camera, light, sound, meshes, particles
// and the animator, as plain values. Nothing is drawn or heard; the start prints what they hold.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera[] allCameras => Engine.Find<Camera>().Where(c => c.enabled).ToArray();

        /// <summary>The view direction through a viewport point (0 to 1 on each axis), at depth 1.</summary>
        Vector3 View(float x, float y)
        {
            var t = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return transform.rotation * new Vector3((x * 2 - 1) * t * Screen.width / Screen.height, (y * 2 - 1) * t, 1);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position) => transform.position + View(position.x, position.y) * position.z;
        public Ray ScreenPointToRay(Vector3 pos) => new(transform.position, View(pos.x / Screen.width, pos.y / Screen.height));
    }

    public class Light : Behaviour
    {
        public float range = 10, spotAngle = 30, intensity = 1;
    }

    public class AudioListener : Behaviour { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying;
        /// <summary>Stand-in only: each clip played with PlayOneShot and its volume, until the start reads them.</summary>
        [NonSerialized] public readonly List<(AudioClip clip, float volume)> oneShots = new();
        public void Play() => isPlaying = true;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => oneShots.Add((clip, volumeScale));
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public static Texture2D whiteTexture { get; } = new() { name = "white" };
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> properties = new();
        public Material() { }
        public Material(Material source) => properties = new(source.properties);
        public void SetFloat(int nameID, float value) => properties[nameID] = value;
        public void SetColor(int nameID, Color value) => properties[nameID] = value;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv;
        public int[] triangles;
        public void RecalculateNormals() { }

        public Bounds bounds
        {
            get
            {
                Vector3 min = vertices.Aggregate(vertices[0], (a, v) => new(MathF.Min(a.x, v.x), MathF.Min(a.y, v.y), MathF.Min(a.z, v.z)));
                Vector3 max = vertices.Aggregate(vertices[0], (a, v) => new(MathF.Max(a.x, v.x), MathF.Max(a.y, v.y), MathF.Max(a.z, v.z)));
                return new((min + max) / 2, max - min);
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;

        internal Bounds worldBounds
        {
            get
            {
                var b = mesh.bounds;
                return new(b.center + transform.position, b.size);
            }
        }
    }

    public class MeshRenderer : Component
    {
        public Material material;
        public bool castShadows, receiveShadows, allowOcclusionWhenDynamic;
        public Rendering.LightProbeUsage lightProbeUsage;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage;
        public Transform probeAnchor;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
    }

    /// <summary>Parameters by name or hash and the current state, as plain values: no clip is played.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<int, object> parameters = new();
        [NonSerialized] int state;

        public static int StringToHash(string name) => name.GetHashCode();
        T Get<T>(int id) => parameters.TryGetValue(id, out var v) ? (T)v : default;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public void SetBool(int id, bool value) => parameters[id] = value;
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void Update(float deltaTime) { }
        public void Play(int stateNameHash, int layer, float normalizedTime) => state = stateNameHash;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new() { fullPathHash = state };
    }
}

namespace UnityEngine.Rendering
{
    public enum LightProbeUsage { Off, BlendProbes }
    public enum ReflectionProbeUsage { Off, BlendProbes }
}
