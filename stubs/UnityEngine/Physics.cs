// Stand-in for Unity's physics (not Unity's code): colliders as axis-aligned boxes (rotation and scale left out),
// raycasts against them, rigidbodies that move by their velocity and report entering another collider, and a
// character controller that stands on the floor at y = 0.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new() { value = value };
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) => (this.origin, this.direction) = (origin, direction.normalized);
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.GetComponentInParent<Rigidbody>();
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds => new(transform.position + center, size);
    }

    /// <summary>Takes its bounds from the mesh of the object's MeshFilter.</summary>
    public class MeshCollider : Collider
    {
        public override Bounds bounds => GetComponent<MeshFilter>().worldBounds;
    }

    public class CharacterController : Collider
    {
        public Vector3 center = new(0, 1, 0);
        public float height = 2, radius = 0.5f;
        public bool isGrounded { get; private set; }
        public override Bounds bounds => new(transform.position + center, new Vector3(radius * 2, height, radius * 2));

        /// <summary>
        /// Only snaps to the floor at y = 0 and sets isGrounded from it; other colliders never stop
        /// the motion, unlike Unity's CharacterController, which collides and slides along them.
        /// </summary>
        public void Move(Vector3 motion)
        {
            var p = transform.position + motion;
            isGrounded = p.y <= 0;
            if (isGrounded) p.y = 0;
            transform.position = p;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 linearVelocity;
        [NonSerialized] readonly HashSet<Collider> contacts = new();

        /// <summary>One fixed step: bodies move, and each new contact calls OnCollisionEnter on both objects.</summary>
        internal static void Simulate()
        {
            foreach (var body in Engine.Find<Rigidbody>().ToList())
            {
                var mine = body.GetComponent<Collider>();
                if (!body || body.isKinematic || !mine || !mine.enabled) continue;
                // No gravity is added and overlapping bodies are never pushed apart, unlike Unity,
                // where a non-kinematic rigidbody falls and is kept out of other colliders.
                body.transform.position += body.linearVelocity * Time.deltaTime;
                foreach (var other in Engine.Find<Collider>().ToList())
                {
                    if (other.gameObject == body.gameObject || !other.enabled) continue;
                    if (!mine.bounds.Intersects(other.bounds)) body.contacts.Remove(other);
                    else if (body.contacts.Add(other))
                    {
                        foreach (var b in body.gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Call(b, "OnCollisionEnter", new Collision { collider = other });
                        foreach (var b in other.gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Call(b, "OnCollisionEnter", new Collision { collider = mine });
                    }
                }
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        /// <summary>The nearest enabled collider in the mask that the ray enters; one it starts inside is not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            foreach (var c in Engine.Find<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && Enter(c.bounds, ray, out var t, out var normal) && t <= maxDistance
                    && (hitInfo.collider == null || t < hitInfo.distance))
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * t, normal = normal, distance = t, collider = c };
            return hitInfo.collider != null;
        }

        static bool Enter(Bounds b, Ray r, out float near, out Vector3 normal)
        {
            near = float.NegativeInfinity;
            normal = default;
            var far = float.PositiveInfinity;
            for (var i = 0; i < 3; i++)
            {
                float o = r.origin[i], d = r.direction[i];
                if (MathF.Abs(d) < 1e-7f)
                {
                    if (o < b.min[i] || o > b.max[i]) return false;
                    continue;
                }
                float t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
                if (d < 0) (t1, t2) = (t2, t1);
                if (t1 > near)
                {
                    near = t1;
                    normal = default;
                    normal[i] = -MathF.Sign(d);
                }
                far = MathF.Min(far, t2);
            }
            return near >= 0 && near <= far;
        }
    }
}
