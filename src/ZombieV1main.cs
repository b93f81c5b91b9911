/*
 * While any PlayerController exists, pressing P casts a ray from the first camera through the
 * mouse position and sends the assigned NavMeshAgent to the point the ray hits.
 */
using UnityEngine;
using UnityEngine.AI;

public class ZombieV1main : MonoBehaviour
{
    public Camera cam;
    
    public NavMeshAgent agent;
    
    void Start()
    {
        
    }

    
    void Update()
    {
        if (FindObjectsByType(typeof(PlayerController), FindObjectsSortMode.None).Length != 0){
        cam = Camera.allCameras[0];
        if (Input.GetKeyDown(KeyCode.P))
        {
            if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
            {
                agent.SetDestination(hit.point);
     
            }
        }
        }
    }
}
