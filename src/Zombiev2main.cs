/*
 * Host-only zombie that runs every frame in Update. It finds all PlayerControllers, picks the
 * nearest non-destroyed one, and attacks it on a cooldown with a chance of critical damage. It
 * chases that player inside the detection radius and otherwise wanders to random NavMesh points
 * through a coroutine guarded by hasDestination. Takedamage reduces life, and kill stops the
 * agent, disables the component and destroys the object after two seconds. All stats come from the
 * inspector.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Unity.Netcode;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

public class Zombiev2main : NetworkBehaviour
{
     
    [Header("References")]
    [SerializeField] Transform player;
    [SerializeField] NavMeshAgent agent;

    [Header("Stats")]
    [SerializeField] private float life;
    [SerializeField] private float rayondedetection;
    [SerializeField]private bool hasDestination;

    [SerializeField] private float rayonattack;
    [SerializeField] private float nombredegats;
    [SerializeField] private int probacritique;
    [SerializeField] private int multicritique;
    [SerializeField] private float cooldownbetweenattack;
    private float lastattack;


    [Header("vagabondage")]
    [SerializeField] private float waitbeforedestinationmin;
    [SerializeField] private float waitbeforedestinationmax;
    [SerializeField] private float deplacementmultiplimin;
    [SerializeField] private float deplacementmultiplimax;


    
    /// <summary>
    /// Refilled by actuplayerlist at the start of each targeting pass.
    /// </summary>
    private List<Transform> playerslist = new List<Transform>();
    
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
       

    }

    private void actuplayerlist()
    {
        playerslist.Clear();
        foreach (var player in FindObjectsByType<PlayerController>(FindObjectsSortMode.None))
        {
            playerslist.Add(player.transform);
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        // Clients return at once, so only the host moves and damages.
        if (!IsHost)
        {
            return ;
        }
        // Re-applied every frame so the NavMeshAgent, not physics, moves the body.
        GetComponent<Rigidbody>().isKinematic = true;
        if (FindObjectsByType(typeof(PlayerController), FindObjectsSortMode.None).Length != 0){
            actuplayerlist();
            // Seeds the search with the first player found. The loop keeps any non-destroyed
            // player strictly closer to the agent, so ties keep the earlier one.
            player =  (FindFirstObjectByType<PlayerController>()).transform;
            if (player!=null) { 
                foreach (var target in playerslist)
                {
                    if(!target.IsDestroyed())
                    {
                        if(Vector3.Distance(agent.transform.position, target.position) < Vector3.Distance(agent.transform.position, player.position))
                        {
                            player = target;
                        }
                    }

                }
            }
            // Debug: pressing O on the host deals 5 damage, and the frame ends if that kills the
            // zombie.
            if (Input.GetKeyDown(KeyCode.O))
            {
                Debug.Log("Touche O pressée !");
                Takedamage(5);
                if (life <= 0) return;
            }
            // An attack needs the cooldown elapsed since lastattack and the target inside
            // rayonattack. With lastattack 10 and a cooldown of 2, the next attack can land from
            // 12. The agent keeps moving while attacking.
            if (lastattack + cooldownbetweenattack <= Time.time && Vector3.Distance(player.position, transform.position) < rayonattack)

            { float degats = 0;
                // The integer Random.Range excludes its upper bound, so this is a
                // one-in-probacritique chance to multiply damage by multicritique.
                if (1==Random.Range(1,probacritique + 1))
                {
                    degats = nombredegats * multicritique;
                    Debug.Log("COUP CRITIQUE !");
                }
                else
                {
                    Debug.Log("PAS COUP CRITIQUE !");
                    degats =nombredegats ;
                }
                // Stamping the time restarts the cooldown.
                lastattack=Time.time;
                Debug.Log("Degats a faire au joueur :"+degats);
                // Damage is truncated to an int before reaching the player.
                player.GetComponent<PlayerController>().TakeDamage((int)degats);
                
            }
            // Inside the detection radius the zombie follows the target and skips wandering this
            // frame.
            if (Vector3.Distance(player.position, transform.position) < rayondedetection)
            {

                agent.SetDestination(player.position);
                return;
            }
            
            
            // Wandering starts only when the path is nearly done and no coroutine is waiting.
            if (agent.remainingDistance < 0.75f && !hasDestination)
                StartCoroutine(GetNewDestination());
            
        }
        

    }
    /// <summary>
    /// hasDestination is held true through the random wait, so Update does not stack coroutines.
    /// The point is a random horizontal direction at a random distance, snapped to the NavMesh
    /// within deplacementmultiplimax; if sampling fails, the agent keeps its old destination.
    /// </summary>
    private IEnumerator GetNewDestination()
    {
        hasDestination = true;
        yield return new WaitForSeconds(Random.Range(waitbeforedestinationmin, waitbeforedestinationmax));

        if (NavMesh.SamplePosition(transform.position + Random.Range(deplacementmultiplimin, deplacementmultiplimax) * new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f)).normalized,
                                     out NavMeshHit hit, deplacementmultiplimax, NavMesh.AllAreas))
        {
            agent.SetDestination(hit.position);
           
        }
        hasDestination = false;
    }

    /// <summary>
    /// Schedules destruction after two seconds, stops the agent, and disables the component so
    /// Update no longer runs.
    /// </summary>
    public void kill()
    {
        int timeToDeath = 2;
       
        Debug.Log("zombie vas mourire dans "+timeToDeath+"secondes ");
       Destroy(gameObject,timeToDeath);
       agent.isStopped = true;
       enabled = false;
        
    }
    /// <summary>
    /// Life is reduced without clamping, and kill runs once life reaches zero or below.
    /// </summary>
    public void Takedamage(int degats)
    {
        life -= degats;
        Debug.Log("Zombie prend " + degats + " dégâts. Vie restante : " + life);

        if (life <= 0)
        {

            kill();

        }

    }

    /// <summary>
    /// In the editor, yellow shows the detection radius and red the attack radius.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, rayondedetection);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, rayonattack);
    }
}
