/*
 * Host-authoritative zombie whose tuning is set in code by funcStart. It targets the nearest
 * living player registered in HostManager and runs a small state machine in FixedUpdate. While no
 * blocking animation plays (spawn, hit, death or attack), it chases players in range, starts an
 * attack when close, or wanders to random NavMesh points. During an attack it applies damage once
 * after a wind-up delay, then clears the attack flag when the animation time ends. Clients report
 * hits through TakedamageServerRpc. At zero life, kill credits the killer in HostManager and
 * despawns the network object three seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Unity.AI.Navigation;
using Unity.Collections;
using Unity.Netcode;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;


public class ZombieV3MainV2 : NetworkBehaviour
{
    
    private static readonly int IsDead = Animator.StringToHash("IsDead");
    private static readonly int GetHit = Animator.StringToHash("GetHit");
    private static readonly int Attaque = Animator.StringToHash("Attaque");
    
    /// <summary>
    /// Filled only by funcStart, and only on the host.
    /// </summary>
    private NavMeshAgent _agent;
    public Animator _animator;
    private HostManager _hostManager;

    [SerializeField] public AudioClip Dammage;
    public AudioClip ATTACK;
    public AudioClip Walk;
    /// <summary>
    /// The time of the last footstep sound. With WalkLenght it spaces footsteps at least that far
    /// apart.
    /// </summary>
    public float LastWalk;
    public float WalkLenght;
    
    [Header("Stats")]
    [SerializeField] private float life;
    /// <summary>
    /// These stats are private and not serialised; funcStart overwrites them with fixed values.
    /// </summary>
    private float rayondedetection;

    [Header("Attack Stats")]
    private float rayonattack;
    private float nombredegats;
    private int probacritique;
    private int multicritique;
    private float cooldownbetweenattack;
    /// <summary>
    /// Starts at -1, so no attack timing is in progress before the first Attack call.
    /// </summary>
    private float timelastattack;

    [Header("vagabondage")] 
    private  bool hasDestination;
    
    private float waitbeforedestinationmin;
    private float waitbeforedestinationmax;
    private float deplacementmultiplimin;
    private float deplacementmultiplimax;

    public bool cooldownbetweenattackisvalid;

    [Header("Animations")]
    public float spawnTime;
    /// <summary>
    /// Backing field for asSpawn, latched true once the spawn wait ends.
    /// </summary>
    private bool Spawned;

    /// <summary>
    /// The time of the last hit reaction. AsBeenHit stays false for animationHitTime seconds after
    /// it.
    /// </summary>
    public float HitTime;
    public float animationHitTime;
    public float animationAttaqueTouchTime;
    public float animationAttaqueTime;

    /// <summary>
    /// Set once the attack's damage moment has been handled, so each attack lands at most one hit.
    /// </summary>
    public bool Astouched;
    
    public float animationspawnTime ;
    
    [Header("animator")]
    [SerializeField] public  ParticleSystem DespawnEffect;
    public GameObject BloodEffect;
    [Header("Debug")] private bool ConsoleLog;


    /// <summary>
    /// Recomputed on every access: it folds the living players, skips destroyed ones and keeps the
    /// one nearest the agent. It returns null when none remain, and on ties the earlier one wins.
    /// </summary>
    [Header("References"), SerializeField, CanBeNull]
    private PlayerController _player=> players.Values.Aggregate<PlayerController, PlayerController>(null,
        delegate(PlayerController current, PlayerController next)
        {
            if (next.IsDestroyed())
                return current;
            if (current == null)
                return next;
            return Vector3.Distance(_agent.transform.position, next.transform.position) <
                   Vector3.Distance(_agent.transform.position, current.transform.position)
                ? next
                : current;
        });

    /// <summary>
    /// Also rebuilt on each access as a new dictionary of the HostManager entries whose health
    /// value is above zero, so dead players are never targeted.
    /// </summary>
    private Dictionary<ulong, PlayerController> players =>
        new (from player in _hostManager.GetComponent<HostManager>().players where player.Value.health.Value > 0 select player);

    /// <summary>
    /// Reading this has side effects. Until the zombie has spawned, each read compares the clock
    /// with spawnTime + animationspawnTime (for example, 10 + 4.4 = 14.4) and keeps the agent
    /// stopped with zero velocity. Once that time passes, it latches Spawned.
    /// </summary>
    public bool asSpawn
    {
        get
        {
            if (!Spawned)
            {
                var value = Time.time > animationspawnTime + spawnTime;
                Spawned = value;
                _agent.isStopped = !value;
                _agent.velocity = Vector3.zero;
            }
            return Spawned;
        }
        set => Spawned = value;
    }

    /// <summary>
    /// True once animationHitTime has passed since HitTime. A hit at 20 with 2 seconds becomes true
    /// after 22.
    /// </summary>
    public bool AsBeenHit => Time.time > HitTime + animationHitTime;

    /// <summary>
    /// Normal movement is blocked while a hit reaction runs, the spawn is not finished, or the
    /// death or attack flag is set.
    /// </summary>
    public bool InAnimation => !AsBeenHit || !asSpawn || _animator.GetBool(IsDead)||_animator.GetBool(Attaque);
    #region Start:FuncStart

    /// <summary>
    /// Host-only setup that fetches components, finds HostManager, resets every tuning value and
    /// timer, and stops the agent. Because FixedUpdate calls it again whenever no living player
    /// exists, it also restores life to 9.5 and restarts the spawn wait.
    /// </summary>
    private void funcStart()
    {

        if (!IsHost)
        {
            return;
        }
        spawnTime = Time.time;
        _agent =GetComponent<NavMeshAgent>();
        _animator = GetComponent<Animator>();
        _hostManager = FindFirstObjectByType<HostManager>();
        rayonattack = 2.5f;
        rayondedetection = 25;
        nombredegats = 10f;
        probacritique = 10;
        multicritique = 2;
        cooldownbetweenattack = 2;
        timelastattack = -1;
        life = 9.5f;
        
        hasDestination = false;

        waitbeforedestinationmin = 2f;
        waitbeforedestinationmax = 6f;
        deplacementmultiplimin = 1f;
        deplacementmultiplimax = 10f;
        // Spawn wait in seconds, compared against spawnTime in asSpawn.
        animationspawnTime =4.4f;
        _agent.isStopped = true;
        _agent.velocity = Vector3.zero;
        // A kinematic rigidbody leaves movement to the NavMeshAgent.
        GetComponent<Rigidbody>().isKinematic = true;
        animationHitTime = 2f;
        animationAttaqueTime = 2.617f;
        animationAttaqueTouchTime =0.7f;
        LastWalk = Time.time;
        ConsoleLog = false;
        WalkLenght = 0.5f;
    }
    #endregion

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    private void Start()
    {
        funcStart();
    }

  

   

    private void FixedUpdate()
    {
       
            // Client instances do nothing in the physics step.
            if (IsHost)
            {
               
                //Si le zombie n'as plus de vie il fait noraml donc il as une animation de mort 
                if (life <= 0)
                {
                    // A dead zombie only holds the death flag. kill has already scheduled the
                    // despawn.
                    _animator.SetBool(IsDead, true);
                   
                    return;

                }
                //Pas de player a cibler il fait rien
                if (players.Count == 0)
                {
                    if(ConsoleLog){
                        Debug.Log("Pas de player Nouveau Start");
                    }

                    // Runs on every step with no living players: spawnTime keeps moving forward,
                    // so the spawn wait starts over once players return.
                    funcStart();
                    return;
                }   
                if(ConsoleLog){
                    Debug.Log("!AsBeenHit:" + (!AsBeenHit) + ";!asSpawn:" + (!asSpawn) + ";IsDead:" + _animator.GetBool(IsDead) + ";Attaque:" + _animator.GetBool(Attaque));
                }
                //Pas besoin de faire d'animation en cours donc le zombie peut bouger et faire des actes normaux
                if (!InAnimation)
                {

                    // Free state: the hit flag clears, so the animator leaves the hit reaction.
                    _animator.SetBool(GetHit, false);
                    
                   // A footstep plays when the animator's Velocity parameter is positive and
                   // WalkLenght has passed. A last step at 5.0 with 0.5 allows the next at 5.5.
                   if(_animator.GetFloat("Velocity")>0.001 && Time.time>=LastWalk+WalkLenght)
                   { AudioManager.instance.PlaySoundEffect(Walk,0.2f);
                       LastWalk=Time.time;
                   }
                    if(ConsoleLog){
                        Debug.Log("Pas d'animation blockante");

                    }
                  
                    // Resumes the agent, which the blocking branch had stopped.
                    _agent.isStopped = false;
                    
                    // Debug: pressing O on the host deals 5 damage credited to player id 0.
                    if (Input.GetKeyDown(KeyCode.O))
                    {
                        Debug.Log("Touche O pressée !");
                        Takedamage(5,0);
                    }
                    //s'il as un joueur a cibler il fait les animation d'attaque sinon il vagabonde
                    if (Vector3.Distance(_player.transform.position, transform.position) < rayondedetection)
                    {

                        if(ConsoleLog){

                            Debug.Log("Joueur proche");
                        }

                        // The destination is refreshed every step while chasing. Inside
                        // rayonattack, Attack raises the attack flag, so the next step takes the
                        // blocking branch. The return skips wandering.
                        _agent.SetDestination(_player.transform.position);
                        if (Vector3.Distance(_player.transform.position, transform.position) < rayonattack)


                        {
                            Attack();
                        }
                        return;
                    }

                    // Wandering starts only when the path is nearly done and no coroutine is
                    // already waiting.
                    if (_agent.remainingDistance < 0.75f && !hasDestination)
                    {
                        if(ConsoleLog){

                            Debug.Log("Vagabondage");
                        }

                        StartCoroutine(GetNewDestination());
                        return;
                    }

                    // The return here only matters when logging is on; otherwise the method ends
                    // anyway.
                    if(ConsoleLog){

                        Debug.Log("Continue");
                        return;
                    }


                }
                //animation Blocante 
                else
                {   
                     if(ConsoleLog){

                        Debug.Log("Une Aniamtion est en cour ");
                     }
                    
                    
                    
                    // Blocking branch: the agent is frozen and its velocity zeroed, so it does not
                    // slide during the animation.
                    _agent.isStopped = true;
                    _agent.velocity = Vector3.zero;

                    // Only the attack animation needs timing work here. Hit, spawn and death just
                    // wait until InAnimation turns false.
                    if (_animator.GetBool(Attaque))

                    {  if(ConsoleLog){ 
                        Debug.Log("L'animation est l'attaque");
                    }
                        //On a fait le changement d'animation pour aller jusqu'a l'attaque
                        if (!Astouched&&Time.time > timelastattack+animationAttaqueTouchTime)
                        {
                            // Damage moment: once animationAttaqueTouchTime (0.7 s) has passed
                            // since Attack, the attack is marked as handled. Damage lands only if
                            // the target is still within rayonattack, so a player who stepped away
                            // escapes.
                            Astouched = true;
                            if (Vector3.Distance(_player.transform.position, transform.position) <= rayonattack)
                            {

                                MakeDamage();
                                AudioManager.instance.PlaySoundEffect(ATTACK,2f);
                                return;
                            }
                        }
                        //On a faire l'anim complete donc on l'enlève et on associe plus l'animator a des changement
                        else if (Astouched && Time.time > animationAttaqueTime + timelastattack)
                        {
                            // After animationAttaqueTime the flag clears and normal behaviour
                            // resumes. An attack at 30 touches after 30.7 and ends after 32.617.
                            _animator.SetBool(Attaque, false);
                        }
                    }

                   

                }

            }
    }
    //Fonction pour bien làncé la séqunecd'attaque c'est dans un if sinon on écrase le clock de l'animation donc ca empeche l'animation de faire son cours
    public void Attack()
    {
        // Resetting Astouched and stamping timelastattack arm the timed damage check in the
        // blocking branch.
        Astouched = false;
        _animator.SetBool(Attaque, true);
       timelastattack = Time.time;
      // Plays the Dammage clip at triple the scaled volume when the swing starts. The ATTACK clip
      // plays later, only on a landed hit.
      AudioManager.instance.PlaySoundEffect(Dammage,3f);

    }

    /// <summary>
    /// Marks a destination as pending for the random wait, then samples a random point 1 to 10
    /// units away in a horizontal direction onto the NavMesh. If sampling fails, the current
    /// destination is kept.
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
            _agent.SetDestination(hit.position);
        }
        hasDestination = false;
    }


    // Les dégats Sont toujours fait par le serveur pour evité les hack et l'incohérences entre les joueurs
    public void MakeDamage()
    {
        float degats = 0;
        
        // This is a one-in-probacritique roll. With the values from funcStart, 10 damage becomes
        // 20 on a critical, one time in ten.
        if (1 == Random.Range(1, probacritique + 1))
        {
            degats = nombredegats * multicritique;
            if(ConsoleLog){

                Debug.Log("COUP CRITIQUE !");
            }
        }
        else
        {
            if(ConsoleLog){

                Debug.Log("PAS COUP CRITIQUE !");
            }
            degats =nombredegats ;
        }
       
        
        // The target is re-resolved through _player when damage lands, and the damage is truncated
        // to an int.
        _player.GetComponent<PlayerController>().TakeDamage((int)degats);
    }
    // Fonction pour enlevé de la vie au zombie elle est là pour soulager le serverRpc
    public void Takedamage(int degats,ulong playerId)
    {
        // Hits are ignored once the zombie is dead or before it has spawned. Reading asSpawn also
        // runs its spawn check.
        if (life <= 0 || !asSpawn)
        {
            return;
        }

        // For example, 9.5 life minus a 5-damage hit leaves 4.5, and a second hit leaves -0.5,
        // which triggers death.
        life -= degats;


        if (life <= 0)
        {
            // Mort du zombie
            _animator.SetBool(GetHit, true);
            // A zero-delta Update applies GetHit at once. Play then restarts the current layer-0
            // state from its beginning, and the second Update applies that restart in the same
            // frame, so a repeated hit replays the reaction.
            _animator.Update(0);
            var currentAnimator = _animator.GetCurrentAnimatorStateInfo(0);
            _animator.Play(currentAnimator.fullPathHash, 0, 0f);
            _animator.Update(0);

            // Stamping HitTime makes AsBeenHit false for animationHitTime seconds, which blocks
            // movement.
            HitTime = Time.time;
            kill(playerId);
            
        }
        
        

        else if (asSpawn)  
        {
            // Coup non mortel
            _animator.SetBool(GetHit, true);
            // Same immediate restart of the hit reaction as for the killing blow, without calling
            // kill.
            _animator.Update(0);
            var currentAnimator = _animator.GetCurrentAnimatorStateInfo(0);
            _animator.Play(currentAnimator.fullPathHash, 0, 0f);
            _animator.Update(0);
            HitTime = Time.time;
            
            
        }

      
        
    }

    /// <summary>
    /// Clients may call this without owning the zombie. The body runs on the server, which applies
    /// the damage.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void TakedamageServerRpc(int degats,ulong playerId)
    {
        Takedamage(degats, playerId);
    }                                                                                                            

    public void kill(ulong playerId)
    {
        
        // Disabling the collider stops further hits from registering. The killer is credited
        // through HostManager, and the network object is despawned after three seconds; meanwhile
        // FixedUpdate only holds the death flag.
        GetComponent<Collider>().enabled = false;
        HostManager.Instance.ZombieKilled(playerId);
        _animator.SetBool(IsDead, true);
        StartCoroutine(ExecuteAfterDelay(3f, () =>
        {
            // Action à exécuter après 3 secondes
            GetComponent<NetworkObject>().Despawn();
        }));
        
    }
    
    /// <summary>
    /// Waits the given seconds, then invokes the action if one was passed.
    /// </summary>
    private IEnumerator ExecuteAfterDelay(float delay, System.Action action)
    {
        yield return new WaitForSeconds(delay);
        action?.Invoke(); // Appelle l'action passée en paramètre
    }

    /// <summary>
    /// Shows the radii when the object is selected. Both stay zero until funcStart has run during
    /// play.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, rayondedetection);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, rayonattack);
    }
}
