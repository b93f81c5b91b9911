/*
 * Handles the owner's shooting: key bindings are read once, and each frame the attack key is taken
 * as held or just pressed according to the weapon mode. Firing spawns a local bullet for show and
 * raycasts from the screen centre. A zombie hit is damaged directly on the host or through a
 * server RPC on a client. Update also times reloads and applies the aim state to sensitivity, the
 * light, the field of view and the PlayerController animator. OnGUI draws the crosshair, mode and
 * ammo. The shared state lives in PlayerWeapon, and PauseScript toggles ViseurActive.
 */
using System;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;
public class PlayerShoot : NetworkBehaviour
{
    [SerializeField] private Camera cam;
    public PlayerWeapon Weapon;
    [SerializeField] private LayerMask Mask;
    [SerializeField] private LayerMask MaskPlayer;
    public Transform bulletSpawnPoint;
	public GameObject bulletPrefab;
	public float bulletSpeed = 10f;
    public ParticleSystem muzzelFlash;
    public GameObject hitParticule;
    public GameObject bulletImpact;
    public bool IsAiming;
    private PlayerController _playerController;

    //Audio
    public AudioClip ShootSound;
    public AudioClip EmptySound;
    public AudioClip ReloadSound;

    //Texture
    public Texture2D myImage; 
    public Texture2D AutoImage; 
    public Texture2D ManuelImage; 
    public Texture2D Viseur; 

    //Lumière
    public Light lumiere;

    //Sensi de base
    private float SensiDeBase;

    //Keycode
    private KeyCode AttackCode;
    private KeyCode ReloadCode;
    private KeyCode SprintCode;
    private KeyCode AimCode;
    private KeyCode AutoCode;

    public bool ShootInput;

    //EffectBlood
    public GameObject BloodEffect;
    public GameObject BloodEffectSpray; 
   
    /// <summary>
    /// Hashed once to read the zombie animator's IsDead bool.
    /// </summary>
    private static readonly int IsDead = Animator.StringToHash("IsDead");

    private bool IsReloading;
    public bool ViseurActive = true;
    private void Start()
    {
        // A disabled component gets no Update or OnGUI calls, so nothing fires without a camera.
        if(cam == null)
        {
            Debug.LogError("Pas de camera renseignée sur le systeme de tir...");
            this.enabled = false;
        }
        // The defaults match KeyRebinder's; each value must be a KeyCode name such as "Mouse0" or
        // Enum.Parse throws.
        string AttackInput = PlayerPrefs.GetString("Attack", "Mouse0");
        string ReloadInput = PlayerPrefs.GetString("Reload", "R");
        string SprintInput = PlayerPrefs.GetString("Sprint", "LeftShift");
        string AimInput = PlayerPrefs.GetString("Aim", "Mouse1");
        string AutoInput = PlayerPrefs.GetString("Automode", "B");

        AttackCode = (KeyCode)Enum.Parse(typeof(KeyCode), AttackInput);
        ReloadCode = (KeyCode)Enum.Parse(typeof(KeyCode), ReloadInput);
        SprintCode = (KeyCode)Enum.Parse(typeof(KeyCode), SprintInput);
        AimCode = (KeyCode)Enum.Parse(typeof(KeyCode), AimInput);
        AutoCode = (KeyCode)Enum.Parse(typeof(KeyCode), AutoInput);

        ShootInput = Input.GetKey(AttackCode);
        _playerController = GetComponent<PlayerController>();
        // Baseline sensitivity: aiming uses a third of it, and not aiming restores it.
        SensiDeBase = _playerController.mouseSensitivity;
    }
    // Update is called once per frame
    private void Update()
    {
        if (!IsOwner) return;
        if (GetComponent<PlayerController>().health.Value <= 0) return;
        if (PauseScript.instance && PauseScript.instance.isPaused) return;

        // ModeSelectedd 1 is automatic: holding the key fires repeatedly, limited only by
        // nextFire.
        if (Weapon.IsWeaponAuto && Weapon.ModeSelectedd == 1 && Weapon.ModeTirAuto == PlayerWeapon.ShootMode.Auto)
        {
            ShootInput = Input.GetKey(AttackCode);
        }

        // Manual mode fires only on the frame the key goes down.
        if (!Weapon.IsWeaponAuto || Weapon.ModeSelectedd == 2)
        {
            if (Weapon.ModeTirManuel == PlayerWeapon.ShootMode.Manuel)
            {
                ShootInput = Input.GetKeyDown(AttackCode);
            }
        }

        // With an empty magazine, only a fresh press counts, so the empty click plays once per
        // press instead of every frame.
        if(Weapon.NbBalleRestante <= 0)
        {
            ShootInput = Input.GetKeyDown(AttackCode);
        }

        // With fireRate 0.25 this allows at most four shots per second.
        if (ShootInput && Time.time > Weapon.nextFire && Weapon.NbBalleRestante > 0 && !IsReloading)
        {
            Shoot();
        }
        else if (ShootInput && Weapon.NbBalleRestante <= 0 && !IsReloading)
        {
            PlayEmptySound();
        }

        // Ammo is refilled when DoReload starts; this only lifts the block on firing and aiming
        // once TimeRecharge passes.
        if (Time.time > Weapon.TimeRecharge)
        {
            IsReloading = false;
        }
        
        if(Input.GetKeyDown(ReloadCode))
        {
            DoReload();
        }

        if(Input.GetKeyDown(AutoCode))
        {
            ModeSelected();
        }

        EntrainDeViser();

        // DownViseur and UpViseur move the field of view one degree per frame, so zooming from 60
        // to 30 takes 30 frames.
        if (IsAiming)
        {
            _playerController.mouseSensitivity = SensiDeBase / 3;
            lumiere.range = 25;
            lumiere.spotAngle = 20;
            lumiere.intensity = 2.5f;
            DownViseur(30);
            _playerController.stopchangestep = true;
            _playerController.animationstep = 0;
            _playerController.animator.SetInteger("Step", 5);
        }
        else
        {
            _playerController.mouseSensitivity = SensiDeBase;
            lumiere.range = 12.5f;
            lumiere.spotAngle = 75;
            lumiere.intensity = 2f;
            UpViseur(60);
            _playerController.stopchangestep = false;
        }
    }
    public void EntrainDeViser()
    {
        // Sprinting cancels aiming, and a reload in progress prevents it.
        if (Input.GetKey(SprintCode))
        {
            IsAiming = false;
        }
        else if (Input.GetKey(AimCode) && !IsReloading)
        {
            IsAiming = true;
        }
        else
        {
            IsAiming = false;
        }
    }

    private void Shoot()
    {
        Weapon.nextFire = Time.time + Weapon.fireRate;
        Weapon.NbBalleRestante -= 1;
        // The bullet is only visual and local; the hit comes from the ray, which starts at the
        // viewport centre.
        GameObject bullet = Instantiate(bulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
        Ray ray = new Ray(cam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0)), cam.transform.forward);

        bullet.GetComponent<Rigidbody>().linearVelocity = bulletSpawnPoint.forward * bulletSpeed;
        muzzelFlash.Play();
        PlayShootSound();

        if (Physics.Raycast(ray, out RaycastHit hit, Weapon.Range, Mask) )
        {
            // Only a collider with a rigidbody and a ZombieV3MainV2 counts as a zombie hit; any
            // other Mask hit shows no effect.
            if (hit.rigidbody != null && hit.collider.gameObject.GetComponent<ZombieV3MainV2>() != null)
            {
                // Blood appears only while the zombie isn't dead, but damage is sent in both
                // cases.
                if (hit.collider.gameObject.GetComponent<ZombieV3MainV2>()._animator.GetBool(IsDead) == false)
                {
                    GameObject go1 = Instantiate(BloodEffect, hit.transform);
                    go1.transform.rotation = cam.transform.rotation;
                    go1.transform.localScale = go1.transform.localScale * 2;
                    // Placed at the zombie's x and z and at the bullet's height, which is still
                    // the spawn point's height at this moment.
                    go1.transform.position = new Vector3(hit.transform.position.x, bullet.transform.position.y, hit.transform.position.z);
                    Destroy(go1, 2);

                    GameObject go2 = Instantiate(BloodEffectSpray, hit.transform);
                    go2.transform.rotation = cam.transform.rotation;
                    go2.transform.position = hit.transform.position;
                    go2.transform.localScale = go2.transform.localScale * 2;
                    go2.transform.position = new Vector3(hit.transform.position.x, bullet.transform.position.y, hit.transform.position.z);
                    Destroy(go2, 2);
                }
                
                // The shooter's clientId goes with the damage, whether it is applied directly on
                // the host or sent through the RPC.
                if (HostManager.Instance) hit.collider.gameObject.GetComponent<ZombieV3MainV2>().Takedamage(Weapon.Degat, GetComponent<PlayerController>().clientId.Value);
                else hit.collider.gameObject.GetComponent<ZombieV3MainV2>().TakedamageServerRpc(Weapon.Degat, GetComponent<PlayerController>().clientId.Value);
            }
        }
        else if (!Physics.Raycast(ray, out hit, Weapon.Range, MaskPlayer) && Physics.Raycast(ray, out hit, Weapon.Range))
        {
            GameObject go = Instantiate(hitParticule, hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));

            GameObject go1 = Instantiate(bulletImpact, hit.point, Quaternion.LookRotation(hit.normal));
            go1.transform.rotation = cam.transform.rotation;
            // This overwrites the rotation set on the line above; the final value faces into the
            // surface, then turns by (0, 90, -90).
            go1.transform.rotation = Quaternion.LookRotation(-hit.normal);
            go1.transform.rotation *= Quaternion.Euler(0, 90, -90);
            Destroy(go, 5);
            Destroy(go1, 10);
        }
    }
    /// <summary>
    /// The loop body runs once, so the mode goes 1 → 2 and 2 → 3, which wraps back to 1.
    /// </summary>
    public void ModeSelected()
    {
        for(int i = 1; i < 2; i++)
        {
            Weapon.ModeSelectedd += 1;
        }

        if(Weapon.ModeSelectedd >= 3)
        {
            Weapon.ModeSelectedd = 1;
        }
    }

    public void UpViseur(float x)
    {
        if (cam.fieldOfView < x)
        {
            cam.fieldOfView += 1F;
        }
    }

    public void DownViseur(float x)
    {
        if (cam.fieldOfView > x)
        {
            cam.fieldOfView -= 1F;
        }
    }

    /// <summary>
    /// Pressing reload again restarts both the refill and the timer; with VitesseRechargement 3,
    /// firing stays blocked for 3 seconds.
    /// </summary>
    public void DoReload()
    {
        IsReloading = true;
        Weapon.NbBalleRestante = Weapon.TailleChargeur;
        AudioManager.instance.PlaySoundEffect(ReloadSound, 1f);
        Weapon.TimeRecharge = Time.time + Weapon.VitesseRechargement;
    }

    private void PlayShootSound()
    {
        AudioManager.instance.PlaySoundEffect(ShootSound, 0.5f);
    }

    private void PlayEmptySound()
    {
        if (!IsReloading)
            AudioManager.instance.PlaySoundEffect(EmptySound, 1f);
    }

    public void DesactiverViseur()
    {
        ViseurActive = false;
    }
    
    public void ActiverViseur()
    {
        ViseurActive = true;
    }

    /// <summary>
    /// A hidden crosshair is still drawn, with size 0.
    /// </summary>
    private void OnGUI()
    {
        if (!IsOwner) return;
        float viseurSize = 25;
        float myTextureSize = 25;
        GUIStyle font_style = new GUIStyle();

        font_style.fontSize = 16;
        font_style.fontStyle = FontStyle.Bold;
        font_style.normal.textColor = Color.white;
        font_style.alignment = TextAnchor.LowerRight;

        if (ViseurActive)
        {
            if (IsAiming)
            {
                viseurSize = 10;
                myTextureSize = 10;
            }
            else
            {
                viseurSize = 25;
                myTextureSize = 25;
            }
                
        }
        else
        {
            viseurSize = 0;
            myTextureSize = 0;
        }
        
        // (width - size) / 2 centres the rect; for example, 25 pixels on a 1920-wide screen starts
        // at x = 947.5.
        GUI.DrawTexture(new Rect((Screen.width - viseurSize) / 2, (Screen.height - myTextureSize) / 2, viseurSize, myTextureSize), Viseur);
        GUI.DrawTexture(new Rect(Screen.width - 110, Screen.height - 110, 100, 100), myImage);

        if (Weapon.ModeSelectedd == 1)
        {
            GUI.DrawTexture(new Rect(Screen.width -120,  Screen.height - 120, 50, 50), AutoImage);
        }

        if (Weapon.ModeSelectedd == 2)
        {
            GUI.DrawTexture(new Rect(Screen.width -120,  Screen.height - 120, 50, 50), ManuelImage);
        }
        // Shows the remaining rounds over the magazine size, or "R/" over the size while
        // reloading.
        Rect label = new Rect(Screen.width - 168, Screen.height - 155, 128, 128);
        if (!IsReloading)
        {
            GUI.Label(label, Weapon.NbBalleRestante.ToString() + "/" + Weapon.TailleChargeur.ToString(), font_style);
        }

        if(IsReloading)
        {
            GUI.Label(label, "R/" + Weapon.TailleChargeur.ToString(), font_style);
        }

        if(Weapon.NbBalleRestante <= 0 && !IsReloading)
        {
            GUI.Label(new Rect((Screen.width - 200) / 2f, Screen.height - 75, 200, 30), " Appuyer sur R pour recharger", font_style);
        }
    }
}
