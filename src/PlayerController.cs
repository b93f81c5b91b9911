/*
 * Runs one networked player in a wave-based game on Unity Netcode: the owning client reads key
 * bindings from PlayerPrefs, moves a CharacterController, turns the camera, regains energy and
 * health, and draws health and energy bars. Health, name, client id and kills are NetworkVariables
 * only the server may write, so clients change them through ServerRpcs, and the server sends HUD,
 * wave, teleport, dungeon and end-of-game state back through ClientRpcs. Awake runs first and
 * finds the tagged HUD texts that OnNetworkSpawn and Start then use. HostManager is told about
 * registration, deaths and health changes so it can refresh the shared players list.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.AI;
using Unity.Collections;
using System.Collections;

public class PlayerController : NetworkBehaviour
{
    [SerializeField]
    public float speed = 5f;
    [SerializeField]
    public float jumpspeed = 16f;
    [SerializeField]
    public float gravity = 20f;
    private CharacterController _cac;
    public Camera _camera;
    /// <summary>
    /// Velocity carried between frames: move rebuilds x and z every frame but keeps y, so falling
    /// and jumping build up over several frames.
    /// </summary>
    private Vector3 _moveD = Vector3.zero;
    public float mouseSensitivity;

    /// <summary>
    /// Kept between 0 and 100 by the game logic: TakeDamage clamps it at 0, and regeneration stops
    /// at 100.
    /// </summary>
    public NetworkVariable<int> health = new NetworkVariable<int>( 100, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    public NetworkVariable<FixedString64Bytes> pseudo = new NetworkVariable<FixedString64Bytes>("", NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    public NetworkVariable<ulong> clientId = new NetworkVariable<ulong>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    public NetworkVariable<int> kills = new NetworkVariable<int>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    
    private TextMeshProUGUI playersText;
    private TextMeshProUGUI launchText;
    private TextMeshProUGUI chronoText;
    private TextMeshProUGUI vagueText;
    private TextMeshProUGUI zombiesText;
    private TextMeshProUGUI koText;
    private TextMeshProUGUI endText;
    /// <summary>
    /// While true, Update skips movement. Freeze sets it; Revive, EndGameClientRpc and the
    /// one-second teleport timer clear it.
    /// </summary>
    private bool freeze = false;
    /// <summary>
    /// Parsed only on the host, the only peer that polls it in Update.
    /// </summary>
    private KeyCode startKeyCode;
    public int vague = 0;
    public int zombiesLeft = 0;
    private float timeElapsed = 0f;
    private bool started = false;

    private KeyCode UpKeyCode;
    private KeyCode DownKeyCode;

    private KeyCode LeftKeyCode;

    private KeyCode RightKeyCode;

    private KeyCode SprintKey;

    private KeyCode JumpKey;

    public Animator animator;

    /// <summary>
    /// Value last sent to the Animator "Step" parameter: move sets 1 when walking, 2 when sprinting
    /// and 5 when still or airborne, a knock-out sets 4, and Revive sets 0.
    /// </summary>
    public int animationstep = 0;

    /// <summary>
    /// Blocks only ChangeAnimationStep; move and the death RPC still write the step directly.
    /// </summary>
    public bool stopchangestep=false;

    /// <summary>
    /// Time.time of the last hit, set on every copy. Health regeneration waits until 5 seconds have
    /// passed since then.
    /// </summary>
    public float lastHitTime;

    public int energyCounter = 0;

    public int healthCounter = 0;

    public bool dead;

    /// <summary>
    /// Local to each peer and not synchronised. Sprinting spends it and TryIncreaseEnergy refills
    /// it, within 0 to 100.
    /// </summary>
    public int energy = 100;

  
    /// <summary>
    /// Frees and shows the cursor; desactivesouris below hides and locks it again.
    /// </summary>
    public static void activesouris()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    public static void desactivesouris()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    /// <summary>
    /// Non-owner copies turn off their camera and AudioListener, so each machine renders and hears
    /// only through its own player. The owner then pushes its starting state to the server.
    /// </summary>
    public override void OnNetworkSpawn()
    {
        _cac = GetComponent<CharacterController>();
        _camera=GetComponentInChildren<Camera>();
        Debug.Log("[LOG] player n°"+OwnerClientId+" IsOwner: "+IsOwner);

        if (!IsOwner)
        {
            _camera.enabled = false;
            GetComponentInChildren<AudioListener>().enabled = false;
        }
        else
        {
            string pseudoString = PlayerPrefs.GetString("pseudo");
            FixedString64Bytes pseudoFixed = pseudoString;

            SetHealthServerRpc(100);
            SetPseudoServerRpc(pseudoFixed);
            // Sent before SavePlayerServerRpc because RegisterPlayer on the server reads
            // clientId.Value.
            SetClientIdServerRpc(OwnerClientId);

            SavePlayerServerRpc();
        }
        
        // Only the host sees the start prompt, because only the host polls the start key in
        // Update. Enum.Parse throws if the stored string is not a KeyCode name.
        if(!IsHost){
            launchText.text = "";
        } else {
            string startString = PlayerPrefs.GetString("Start","L");
            startKeyCode = (KeyCode)System.Enum.Parse(typeof(KeyCode),startString);
            launchText.text = "Appuyer sur "+startString+" pour lancer la partie";
        }
    }

    public void EditPosition(float x, float y, float z)
    {
        // Clears leftover velocity so a fall in progress does not carry on after the jump to the
        // new position.
        _moveD = Vector3.zero;
        _cac.transform.position = new Vector3(x, y, z);
    }

    private void Awake()
    {
        // FindGameObjectWithTag returns null when no object has the tag, and the GetComponent
        // calls below would then throw.
        GameObject playersGb = GameObject.FindGameObjectWithTag("PlayersText");
        GameObject launchGb = GameObject.FindGameObjectWithTag("LaunchText");
        GameObject chronoGb = GameObject.FindGameObjectWithTag("ChronoText");
        GameObject vagueGb = GameObject.FindGameObjectWithTag("VagueText");
        GameObject zombiesGb = GameObject.FindGameObjectWithTag("ZombiesText");
        GameObject koGb = GameObject.FindGameObjectWithTag("KoText");
        GameObject endGb = GameObject.FindGameObjectWithTag("EndText");
        playersText = playersGb.GetComponent<TextMeshProUGUI>();
        launchText = launchGb.GetComponent<TextMeshProUGUI>();
        chronoText = chronoGb.GetComponent<TextMeshProUGUI>();
        vagueText = vagueGb.GetComponent<TextMeshProUGUI>();
        zombiesText = zombiesGb.GetComponent<TextMeshProUGUI>();
        koText = koGb.GetComponent<TextMeshProUGUI>();
        endText = endGb.GetComponent<TextMeshProUGUI>();
        playersText.text = "";
        launchText.text = "";
        chronoText.text = "";
        vagueText.text = "";
        zombiesText.text = "";
        koText.text = "";
        endText.text = "";
    }
		
    private void SetupText(TextMeshProUGUI text, float outline)
    {
        // Works on a copy of the font material, so the outline set here does not change other
        // texts that share the original.
        Material m = new Material(text.fontMaterial);
		text.fontMaterial = m;
		m.SetFloat(ShaderUtilities.ID_OutlineWidth, outline);
        m.SetColor(ShaderUtilities.ID_OutlineColor, Color.black);
    }
    private void Start()
    {
        // Each binding falls back to its default name when no preference is stored. A stored name
        // that is not a KeyCode makes Enum.Parse throw.
        string upString = PlayerPrefs.GetString("Up","Z");
        string downString = PlayerPrefs.GetString("Down","S");
        string leftString = PlayerPrefs.GetString("Left","Q");
        string rightString = PlayerPrefs.GetString("Right","D");
        string sprintString = PlayerPrefs.GetString("Sprint","LeftShift");
        string jumpString = PlayerPrefs.GetString("Jump","Space");

        UpKeyCode = (KeyCode)System.Enum.Parse(typeof(KeyCode),upString);
        DownKeyCode = (KeyCode)System.Enum.Parse(typeof(KeyCode),downString);
        LeftKeyCode = (KeyCode)System.Enum.Parse(typeof(KeyCode),leftString);
        RightKeyCode = (KeyCode)System.Enum.Parse(typeof(KeyCode),rightString);
        SprintKey = (KeyCode)System.Enum.Parse(typeof(KeyCode),sprintString);
        JumpKey = (KeyCode)System.Enum.Parse(typeof(KeyCode),jumpString);

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        mouseSensitivity = PlayerPrefs.GetFloat("MouseSensitivity", 25f);

        animator=GetComponent<Animator>();
        
        // endText gets no outline setup.
        SetupText(playersText, 0.2f);
        SetupText(launchText, 0.3f);
        SetupText(chronoText, 0.4f);
        SetupText(vagueText, 0.4f);
        SetupText(zombiesText, 0.4f);
        SetupText(koText, 0.4f);
    }

    public void Revive(){
        // Only the host writes health here, because the variable is server-write. Every peer still
        // resets its own local state.
        if(IsHost) health.Value = 100;
        dead = false;
        animationstep=0;
        animator.SetInteger("Step",animationstep);
        freeze = false;
        koText.text="";
    }

    public void effectnewvague(){
           
    }
    

    public int GetHealth(){
            return health.Value;
    }



    /// <summary>
    /// Drawn only for the owner. Each bar is a 100 px background with a fill scaled to the value:
    /// with health 40 the green fill is 40/100*100 = 40 px. On a 1080 px screen the health bar's
    /// top is at 1080-10-40 = 1030 and the energy bar's top at 1030+20+5 = 1055.
    /// </summary>
    private void OnGUI()
    {
        if (IsOwner)
        {
            // Paramètres de la barre de vie
            float healthBarWidth = 100;
            float healthBarHeight = 20;
            float padding = 10;
            float x = padding; // Décalage par rapport au bord gauche
            float y = Screen.height - padding - 2 * healthBarHeight; // Décalage par rapport au bord inférieur

            // Calcul de la longueur de la barre de vie en fonction de la vie actuelle et du maximum
            GUI.color = Color.red;
            GUI.DrawTexture(new Rect(x, y, healthBarWidth, healthBarHeight), Texture2D.whiteTexture);


            float healthBarFillWidth = (float)health.Value / 100 * healthBarWidth;
            GUI.color = new Color32(34, 177, 76, 255);
            GUI.DrawTexture(new Rect(x, y, healthBarFillWidth, healthBarHeight), Texture2D.whiteTexture);



            // Paramètres de la barre d'énergie
            float energyBarWidth = 100;
            float energyBarHeight = 20;
            float energyBarY = y + healthBarHeight + padding/2; // Décalage par rapport à la barre de vie

            // Dessin de la barre d'énergie
            GUI.color = Color.grey;
            GUI.DrawTexture(new Rect(x, energyBarY, energyBarWidth, energyBarHeight), Texture2D.whiteTexture);

            // Calcul de la longueur de la barre d'énergie en fonction de l'énergie actuelle et du maximum
            float energyBarFillWidth = (float)energy / 100 * energyBarWidth;
            GUI.color = new Color32(0, 162, 232, 255);
            GUI.DrawTexture(new Rect(x, energyBarY, energyBarFillWidth, energyBarHeight), Texture2D.whiteTexture);
        }
        
    }

    /// <summary>
    /// Any client may call this one. The other ServerRpcs here keep the default, which lets only
    /// the owner call them.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void SetHealthServerRpc(int value)
    {
        health.Value = value;
    }
    [ServerRpc]

    public void SetPseudoServerRpc(FixedString64Bytes value)
    {
        pseudo.Value = value;
    }

    [ServerRpc]
    public void SetClientIdServerRpc(ulong value)
    {
        clientId.Value = value;
    }

    [ServerRpc]
    public void SavePlayerServerRpc()
    {
        if(HostManager.Instance)
        {
            HostManager.Instance.RegisterPlayer(clientId.Value, this);
        }
    }

    [ClientRpc]
    private void DisconnectClientRpc()
    {
        if(IsOwner)
        {
            NetworkManager.Singleton.Shutdown();
            SceneManager.LoadScene("Menu");
        }
    }

    // animation
    public void ChangeAnimationStep(int step)
    {
        // Leaves the step unchanged while stopchangestep is set.
        if(stopchangestep)return;
        animationstep=step;
        animator.SetInteger("Step",animationstep);
    }

    /// <summary>
    /// Writes health.Value directly, so it is meant for the server. The early return stops a player
    /// who is already at 0 from being handled as dead again. Example: at 10 health, 25 damage gives
    /// -15, which is clamped to 0, and the death is reported.
    /// </summary>
    public void TakeDamage(int damage) {
        if (health.Value<=0)return;
        health.Value -= damage;
        if (health.Value <= 0)
        {
            if(health.Value<0){
                health.Value=0;
            }
            DeathClientRpc(clientId.Value);
            // The host calls HostManager directly; other peers go through a ServerRpc.
            if(IsHost){
                HostManager.Instance.OnDeath(this);
            } else {
                DeathServerRpc();
            }
        }
        // Runs on every copy so that each one restarts its 5-second wait before regeneration.
        UpdateLastHitTimeClientRpc();
        if(IsHost)
        {   
            HostManager.Instance.UpdatePlayers();
        } else {
            UpdatePlayersServerRpc();
        }
    }

    [ClientRpc]
    public void UpdateLastHitTimeClientRpc()
    {
        lastHitTime = Time.time;
    }

    [ServerRpc]
    public void UpdatePlayersServerRpc() {
        HostManager.Instance.UpdatePlayers();
    }

    [ServerRpc]
    public void DeathServerRpc()
    {
        HostManager.Instance.OnDeath(this);
    }

    [ClientRpc]
    private void DeathClientRpc(ulong _clientId)
    {
        // Checks health again on each receiving copy before playing step 4 and showing the K.O.
        // text.
        if(health.Value<=0){
            animationstep=4;
            animator.SetInteger("Step",animationstep);
            koText.text="Vous etes K.O";
        }
    }
    /// <summary>
    /// Turns the whole body left and right, and tilts only the camera up and down. The mouse delta
    /// is scaled by sensitivity, then deltaTime, then 10.
    /// </summary>
    void mouse_rotate()
    {
 
        if (_camera != null)
        {
            // Récupération des mouvements de souris
            float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity * Time.deltaTime;
            float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity * Time.deltaTime;

            // Rotation horizontale du joueur et de la caméra
            transform.Rotate(Vector3.up * mouseX*10f);

            // Limiter la rotation verticale de la caméra
            float currentRotationX = _camera.transform.localEulerAngles.x;
            // Convertir les angles de la plage [0, 360] à [-180, 180]
            if (currentRotationX > 180f) currentRotationX -= 360f;
            float newRotationX = currentRotationX - mouseY * 10f;
            // Limiter l'angle de rotation verticale entre -80 et 80 degrés
            newRotationX = Mathf.Clamp(newRotationX, -80f, 80f);
            _camera.transform.localEulerAngles = new Vector3(newRotationX, _camera.transform.localEulerAngles.y, _camera.transform.localEulerAngles.z);
        }
    }

    /// <summary>
    /// Diagonal input is not normalised. Up and right give local (1,0,1), which becomes a length of
    /// about 7.07 at speed 5, and about 14.1 when sprinting.
    /// </summary>
    void move()
    {
        float vitesseVerticale = _moveD.y;
        _moveD = Vector3.zero;
        if (Input.GetKey(UpKeyCode))
        {
            _moveD.z++;
        }
        if (Input.GetKey(DownKeyCode))
        {
            _moveD.z--;
        }
        if (Input.GetKey(LeftKeyCode))
        {
            _moveD.x--;
        }
        if (Input.GetKey(RightKeyCode))
        {
            _moveD.x++;
        }
        _moveD = transform.TransformDirection(_moveD); // Convertir les directions locales en directions globales
        _moveD *= speed; // Mise à l'échelle par la vitesse
        // On the ground, vertical speed resets to 0. In the air, the speed saved from the last
        // frame carries on.
        _moveD.y = _cac.isGrounded ? 0f : vitesseVerticale;
    
        if (_cac.isGrounded)
        {
            

            if (Input.GetKey(SprintKey) && energy>0)
            {
                //step=2
                animationstep=2;
                animator.SetInteger("Step",animationstep);
                // Doubling the whole vector leaves y at 0, since this branch runs only when
                // grounded. Sprinting costs one energy point per frame.
                _moveD *= 2; // Doubler la vitesse en cas de sprint
                energy-=1;
            }else if(_moveD.magnitude>0.1f){
                //step=1
                animationstep=1;
                animator.SetInteger("Step",animationstep);
            }else{
                //step=5
                animationstep=5;
                animator.SetInteger("Step",animationstep);
            }
            // Vérifier si la touche de saut est enfoncée et le joueur est au sol
            if (Input.GetKey(JumpKey))
            {
                // Set after the sprint doubling, so a sprint jump still uses the plain jumpspeed.
                _moveD.y = jumpspeed;
            }
        }else{
            //step=5
            animationstep=5;
            animator.SetInteger("Step",animationstep);
        }
        // Gravity is scaled by speed: 20 × 5 = 100 units/s² downward. At 60 fps that is about 1.67
        // per frame, applied even on the ground.
        _moveD.y -= gravity * speed * Time.deltaTime; // Descendre, mais pas à la verticale pure
    }

    /// <summary>
    /// Adds one point every 5 frames, so the rate depends on frame rate: at 60 fps that is 12 per
    /// second, and a full refill from 0 takes about 8.3 s.
    /// </summary>
    void TryIncreaseEnergy()
    {
        // Energy stuff
        if (energy >= 100)
        {
            return;
        }

        energyCounter++;
        if (energyCounter == 5)
        {
            energy++;
            energyCounter = 0;
        }
    }

    /// <summary>
    /// Adds one health point every 32 frames, and only if the player is alive, below 100 and unhit
    /// for 5 s. At 60 fps that is about 1.9 points per second. Non-host owners ask the server to
    /// add the point.
    /// </summary>
    void TryIncreaseHealth()
    {
        if (health.Value <= 0)
        {
            return;
        }

        if (health.Value >= 100)
        {
            return;
        }
        if(Time.time < (lastHitTime + 5f))
        {
            return;
        }

        healthCounter++;
        if (healthCounter == 32)
        {
            if (IsHost)
            {
                health.Value += 1;
                HostManager.Instance.UpdatePlayers();
            }
            else
            {
                AddHealthServerRpc();
            }
            healthCounter = 0;
        }
    }

    [ServerRpc]
    public void AddHealthServerRpc()
    {
        health.Value += 1;
        HostManager.Instance.UpdatePlayers();
    }


    [ClientRpc]
    public void TeleportClientRpc(float x, float y, float z)
    {
        Freeze();
        StartCoroutine(ExecuteAfterDelay(0.5f, () => {
            _cac.transform.position = new Vector3(x,y,z);
        }));

        StartCoroutine(ExecuteAfterDelay(1f, () => {
            freeze = false;
        }));
    }

    [ClientRpc]
    public void LaunchClientRpc(float x, float y, float z){
        launchText.text="";
        endText.text="";
        TeleportClientRpc(x,y,z);
        UpdateVagueText();
        UpdateZombiesText();
        started=true;
    }

    [ClientRpc]
    public void EditPlayersTextClientRpc(FixedString4096Bytes text) {
        playersText.text = text.ToString();
    }
    public void Freeze() {
        _moveD = Vector3.zero;
        freeze = true;
    }

    /// <summary>
    /// Runs as a coroutine on this component, so the action never fires if the GameObject is
    /// disabled or destroyed before the delay ends.
    /// </summary>
    private IEnumerator ExecuteAfterDelay(float delay, System.Action action)
    {
        // Attendre le délai spécifié
        yield return new WaitForSeconds(delay);
        // Exécuter l'action
        action?.Invoke();
    }

    void UpdateChronoText()
    {
        // Example: 125.7 s gives 2 minutes and 5 seconds, shown as "02:05".
        int minutes = Mathf.FloorToInt(timeElapsed / 60f);
        int seconds = Mathf.FloorToInt(timeElapsed % 60f);
        chronoText.text=string.Format("{0:00}:{1:00}", minutes, seconds);
    }

    void UpdateVagueText()
    {
        vagueText.text = "Vague "+vague.ToString();
    }

    void UpdateZombiesText()
    {
        zombiesText.text = zombiesLeft.ToString()+" zombies restants";
    }

    [ClientRpc]
    public void UpdateVagueClientRpc(int _vague)
    {
        vague = _vague;
        UpdateVagueText();
        // A new wave brings back any player who is knocked out.
        if(health.Value<=0){
            Revive();
        }
    }

    [ClientRpc]
    public void UpdateZombiesLeftClientRpc(int _zombiesLeft)
    {
        zombiesLeft = _zombiesLeft;
        UpdateZombiesText();
    }

    void Update()
    {
        // Only the owner handles input, regeneration, the HUD clock and the start key.
        if (!IsOwner)
            return;

        TryIncreaseEnergy();
        TryIncreaseHealth();

        // on initial le update de l'animator pour le charge à chaque tour de jeu
        animator.Update(0);
        
        // ici on vérfier si le jeu est pause, puis si il l'est pas on peut faire la rotation de la souris
        if (PauseScript.instance && !PauseScript.instance.isPaused) {
            mouse_rotate();
        }
        
        // ici on bloque le client quand on veut
        if (!freeze) {
            // pas de mouvement quand le jeu est en pause
            if(!PauseScript.instance || PauseScript.instance.isPaused==false){
                //on vérifie si il vie
                if(health.Value > 0){
                    //si il vie on actualise ses mouvements
                    move(); // Déplacement
                    _cac.Move(_moveD * Time.deltaTime);
                }
            }
            
             
        }
        
        HostManager manager = HostManager.Instance;
        // While the key is held, Launch is called every frame until manager.launched becomes true.
        if (manager && !manager.launched && IsHost)
        {
            if (Input.GetKey(startKeyCode))
            {
                manager.Launch();
            }
        }

        if(started){
            timeElapsed += Time.deltaTime;
            UpdateChronoText();
        }
        

    }

    [ClientRpc]
    public void GenerateDungeonClientRpc(int seed)
    {
        DungeonCreator.instance.CreateDungeon(seed);
    }

    [ClientRpc]
    public void EndGameClientRpc(int vaguesSurvived)
    {
        freeze = false;

        SetHealthServerRpc(100);
        energy = 100;

        started = false;
        timeElapsed = 0f;
        chronoText.text = "";
        vagueText.text = "";
        zombiesText.text = "";
        koText.text = "";
        endText.text = "Vous avez survecu a "+vaguesSurvived.ToString()+" vagues";
        if(IsHost){
            string launchString = PlayerPrefs.GetString("Start","L");
            startKeyCode = (KeyCode)System.Enum.Parse(typeof(KeyCode),launchString);
            launchText.text = "Appuyer sur "+launchString+" pour lancer la partie";
        }
    }

}
