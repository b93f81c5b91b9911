// Stand-in for Unity's navigation (not Unity's code): the baked floor is a list of boxes, and agents walk straight
// to their destination at their speed, with no path search.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
        public float distance;
        public bool hit;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>Stand-in only: the walkable floor that NavMeshSurface.BuildNavMesh recorded last.</summary>
        public static readonly List<Bounds> floors = new();

        /// <summary>The nearest point of the baked floor within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            foreach (var f in floors)
            {
                var p = new Vector3(Math.Clamp(sourcePosition.x, f.min.x, f.max.x), f.center.y, Math.Clamp(sourcePosition.z, f.min.z, f.max.z));
                var d = Vector3.Distance(p, sourcePosition);
                if (d <= maxDistance && (!hit.hit || d < hit.distance)) hit = new NavMeshHit { position = p, distance = d, hit = true };
            }
            return hit.hit;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped;
        public Vector3 velocity;
        public Vector3 destination { get; private set; }
        bool hasPath;

        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, destination) : 0;

        public bool SetDestination(Vector3 target)
        {
            (destination, hasPath) = (target, true);
            return true;
        }

        internal static void Simulate()
        {
            foreach (var agent in Engine.Find<NavMeshAgent>().Where(a => a.enabled).ToList())
            {
                var way = agent.destination - agent.transform.position;
                if (agent.isStopped || !agent.hasPath || way.magnitude < 0.01f)
                {
                    agent.velocity = Vector3.zero;
                    continue;
                }
                agent.velocity = way.normalized * agent.speed;
                agent.transform.position += way.normalized * MathF.Min(agent.speed * Time.deltaTime, way.magnitude);
            }
        }
    }
}

namespace Unity.AI.Navigation
{
    using UnityEngine;
    using UnityEngine.AI;

    public class NavMeshSurface : MonoBehaviour
    {
        /// <summary>Records the floors (the meshes of this object and its children) as the walkable area.</summary>
        public void BuildNavMesh()
        {
            NavMesh.floors.Clear();
            foreach (var f in GetComponentsInChildren<MeshFilter>().Where(f => f.mesh != null))
                NavMesh.floors.Add(f.worldBounds);
        }
    }
}
