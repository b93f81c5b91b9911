/*
 * Finds the scene object by name on every call, caches its NavMeshSurface in a static field, and
 * rebakes that surface's navigation mesh.
 */
using UnityEngine;
using Unity.AI.Navigation;
using Unity.Netcode;
using UnityEngine.UIElements;

public class SurfaceBaker : NetworkBehaviour
{
     public static NavMeshSurface surfaceZombieV3;

    public static void RebuildNavMesh()
    {
        Debug.Log("Debut recherche");
        surfaceZombieV3 =GameObject.Find("surface zombie v3").GetComponent<NavMeshSurface>();
        Debug.Log("Objet trouver ");
       surfaceZombieV3.BuildNavMesh();
       Debug.Log("Rebake");

    }
}
