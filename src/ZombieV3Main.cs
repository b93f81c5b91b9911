/*
 * Host-driven zombie that waits for its spawn animation, then on each physics step retargets the
 * nearest PlayerController and attacks it on a cooldown, with a random chance of critical damage.
 * It chases that player inside a detection radius and otherwise wanders to random NavMesh points.
 * Non-host instances only initialise their timing and return. Incoming damage goes through
 * Takedamage, which calls kill at zero life to stop the agent, disable the component, set the
 * death flag and destroy the object after three seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.AI.Navigation;
using Unity.Netcode;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;


public class ZombieV3Main : NetworkBehaviour
{
     /// <summary>
     /// Animator parameter hashes are computed once, so SetBool calls skip string lookups.
     /// </summary>
     private static readonly int IsDead = Animator.StringToHash("IsDead");
    private static readonly int Attaque = Animator.StringToHash("Attaque");
    private static readonly int GetHit = Animator.StringToHash("GetHit");
    
    private Animator _animator;

    [Header("References")] [SerializeField]
    private Transform player;

    [SerializeField] private NavMeshAgent agent;

    [Header("Stats")] [SerializeField] private float life;
    [SerializeField] private float rayondedetection;
    [SerializeField] private bool hasDestination;

    [SerializeField] private float rayonattack;
    [SerializeField] private float nombredegats;
    /// <summary>
    /// The critical roll compares Random.Range(1, probacritique + 1) with 1, so a value of 10 gives
    /// a one-in-ten chance.
    /// </summary>
    [SerializeField] private int probacritique;
    [SerializeField] private int multicritique;
    /// <summary>
    /// The minimum number of seconds between two attacks, measured from lastattack.
    /// </summary>
    [SerializeField] private float cooldownbetweenattack=2.61f;
    
    
    /// <summary>
    /// Recomputed on every host step. It is true once the cooldown has elapsed since the last
    /// attack.
    /// </summary>
    public bool cooldownbetweenattackisvalid = true;
    private float lastattack;


    [Header("vagabondage")] [SerializeField]
    private float waitbeforedestinationmin;

    [SerializeField] private float waitbeforedestinationmax;
    [SerializeField] private float deplacementmultiplimin;
    [SerializeField] private float deplacementmultiplimax;

    [Header("Debug")] [SerializeField] private bool TakeDamage;


    /// <summary>
    /// Rebuilt from the scene by actuplayerlist before each nearest-target search.
    /// </summary>
    private List<Transform> playerslist = new List<Transform>();

    private void actuplayerlist()
    {
        playerslist.Clear();
        foreach (var player in FindObjectsByType<PlayerController>(FindObjectsSortMode.None))
        {
            playerslist.Add(player.transform);
        }
    }

    public static NavMeshSurface surfaceZombieV3;
    /// <summary>
    /// Forwards to SurfaceBaker, which locates the surface and rebakes it.
    /// </summary>
    public static void RebuildNavMesh()
    {
        Debug.Log("Debut recherche");
        SurfaceBaker.RebuildNavMesh();

        Debug.Log("Rebake");
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
       funcStart();
    }

    /// <summary>
    /// Shared by Start and FixedUpdate, so a zombie whose Animator is still null re-initialises
    /// lazily. Resetting spawnTime and asSpawn restarts the spawn wait.
    /// </summary>
    private void funcStart()
    {
        _animator = GetComponent<Animator>();
        spawnTime = Time.time;
        asSpawn = false;
    }


    /// <summary>
    /// The time the spawn wait started. A value of zero is treated as unset and is replaced on the
    /// next physics step.
    /// </summary>
    public float spawnTime;

   
    void FixedUpdate()
    {
        if (_animator == null)
        {
            funcStart();
        }
        if (spawnTime == 0)
        {
            spawnTime = Time.time;
        }

        // Only the host runs targeting, damage and navigation.
        if (!IsHost)
        {
            return;
        }

        // Gates behaviour on the spawn animation. With spawnTime 10 and animationspawnTime 7.75,
        // acting starts after 17.75. asSpawn then latches true, so the time check no longer
        // matters.
        if (asSpawn || Time.time > animationspawnTime + spawnTime)
        {
            asSpawn = true;
            agent.isStopped = false;
            // A kinematic rigidbody leaves movement to the NavMeshAgent.
            GetComponent<Rigidbody>().isKinematic = true;
            if (FindObjectsByType(typeof(PlayerController), FindObjectsSortMode.None).Length != 0)
            {
                actuplayerlist();
                // Seeds the search with the first player found. The loop then replaces it with any
                // non-destroyed player strictly closer to the agent, so ties keep the earlier
                // choice.
                player = (FindFirstObjectByType<PlayerController>()).transform;
                if (player != null)
                {
                    foreach (var target in playerslist)
                    {
                        if (!target.IsDestroyed())
                        {
                            if (Vector3.Distance(agent.transform.position, target.position) <
                                Vector3.Distance(agent.transform.position, player.position))
                            {
                                player = target;
                            }
                        }
                    }
                }

                // Debug path: pressing O on the host, or ticking TakeDamage in the inspector,
                // deals 5 damage once, because the flag is cleared first. If that kills the
                // zombie, the step ends here.
                if (Input.GetKeyDown(KeyCode.O) || TakeDamage == true)
                {
                    TakeDamage = false;
                    Debug.Log("Touche O pressée !");
                    Takedamage(5);
                    if (life <= 0) return;
                }

                // For example, lastattack 10 and a cooldown of 2.61 allow the next attack from
                // 12.61.
                cooldownbetweenattackisvalid =
                    lastattack + cooldownbetweenattack <= Time.time;
                // Once the cooldown has passed, the agent resumes and the hit flag clears, undoing
                // the halt set by the previous attack.
                if (cooldownbetweenattackisvalid)
                {
                    agent.isStopped = false;
                    _animator.SetBool(GetHit, false);
                }

                // An attack needs both an expired cooldown and the target inside rayonattack.
                // Damage is applied immediately, with no wait for the animation.
                if (cooldownbetweenattackisvalid
                    && Vector3.Distance(player.position, transform.position) < rayonattack)


                {
                    _animator.SetBool(GetHit, true);
                    agent.isStopped = true;
                    float degats = 0;
                    _animator.SetBool(Attaque, true);
                    // The integer Random.Range excludes its upper bound, so this hits 1 once in
                    // probacritique rolls. A critical multiplies nombredegats by multicritique.
                    if (1 == Random.Range(1, probacritique + 1))
                    {
                        degats = nombredegats * multicritique;
                        Debug.Log("COUP CRITIQUE !");
                    }
                    else
                    {
                        Debug.Log("PAS COUP CRITIQUE !");
                        degats = nombredegats;
                    }

                    // Stamping the time restarts the cooldown.
                    lastattack = Time.time;
                    Debug.Log("Degats a faire au joueur :" + degats);
                    // Damage is truncated to an int before being handed to the player.
                    player.GetComponent<PlayerController>().TakeDamage((int)degats);
                    
                }
                else
                {
                   _animator.SetBool(Attaque, false);
                }

                // Inside the detection radius the zombie follows the target and skips wandering
                // for this step.
                if (Vector3.Distance(player.position, transform.position) < rayondedetection)
                {
                    agent.SetDestination(player.position);
                    

                    return;
                }


                // Wandering starts only when the current path is nearly finished and no
                // destination coroutine is already waiting.
                if (agent.remainingDistance < 0.75f && !hasDestination)
                    StartCoroutine(GetNewDestination());
            }
            else
            {
                // With no players in the scene, the agent stays stopped.
                agent.isStopped = true;
            }
        }
    }

    /// <summary>
    /// hasDestination stays true for the whole wait, so FixedUpdate starts no second coroutine.
    /// After a random delay, it picks a random horizontal direction at a random distance and snaps
    /// that point to the NavMesh within deplacementmultiplimax. If sampling finds nothing, the old
    /// destination stays.
    /// </summary>
    private IEnumerator GetNewDestination()
    {
        hasDestination = true;
        yield return new WaitForSeconds(Random.Range(waitbeforedestinationmin, waitbeforedestinationmax));

        if (NavMesh.SamplePosition(
                transform.position + Random.Range(deplacementmultiplimin, deplacementmultiplimax) *
                new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f)).normalized,
                out NavMeshHit hit, deplacementmultiplimax, NavMesh.AllAreas))
        {
            agent.SetDestination(hit.position);
        }

        hasDestination = false;
    }

    /// <summary>
    /// Schedules destruction after three seconds, stops the agent, and disables this component so
    /// FixedUpdate stops running. It then raises the death flag so the animator plays the death
    /// state.
    /// </summary>
    public void kill()
    {
        int timeToDeath = 3;

        Debug.Log("zombie vas mourire dans " + timeToDeath + "secondes ");

        Destroy(gameObject, timeToDeath);
        agent.isStopped = true;
        enabled = false;


       _animator.SetBool(IsDead, true);
        
       
    }
    /// <summary>
    /// Life is reduced without clamping. At zero or below, kill runs.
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
    /// In the editor, the yellow sphere shows the detection radius and the red sphere the attack
    /// radius.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, rayondedetection);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, rayonattack);
    }

    /// <summary>
    /// Seconds to wait after spawnTime before the zombie starts acting.
    /// </summary>
    public float animationspawnTime = 7.75f;
    /// <summary>
    /// Latches true once the spawn wait has passed.
    /// </summary>
    public bool asSpawn;
}
