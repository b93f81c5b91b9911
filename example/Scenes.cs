// The scenes "Menu" and "SampleScene" and their prefabs, built in code as the editor laid them out, with the
// inspector values the scripts expect. Missing art (clips, textures, materials, props, walls, effects) is a blank
// placeholder with a name.
using System;
using System.Reflection;
using TMPro;
using Unity.AI.Navigation;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Masks are built as 1 &lt;&lt; layer, so Zombies gives 256 and Players gives 512.
    /// </summary>
    public const int IgnoreRaycast = 2, Zombies = 8, Players = 9;

    /// <summary>The twelve actions that KeyRebinder.GetDefaultKey names, each with a rebinder in the options.</summary>
    public static readonly string[] Actions = { "Up", "Down", "Left", "Right", "Jump", "Attack", "Aim", "Automode", "Reload", "Start", "Sprint", "Quit" };

    /// <summary>
    /// Each entry is both the name and the tag of one HUD text object that Game creates.
    /// </summary>
    public static readonly string[] HudTags = { "PlayersText", "LaunchText", "ChronoText", "VagueText", "ZombiesText", "KoText", "EndText" };

    /// <summary>
    /// These prefabs are built once in Register and kept for the scene builders, which run later
    /// when a scene loads.
    /// </summary>
    static GameObject player, zombie, wallVertical, wallHorizontal, prop1, prop2, prop3;

    public static void Register()
    {
        // The bullet is built first because Player takes it as the prefab it shoots.
        var bullet = Engine.Asset(() => Make("Bullet", null, typeof(BoxCollider), typeof(Rigidbody), typeof(Bullet)));
        bullet.layer = IgnoreRaycast;
        bullet.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
        player = Engine.Asset(() => Player(bullet));
        zombie = Engine.Asset(Zombie);
        (wallVertical, wallHorizontal) = (Engine.Asset(() => Wall("WallVertical")), Engine.Asset(() => Wall("WallHorizontal")));
        (prop1, prop2, prop3) = (Engine.Asset(() => Make("Barrel")), Engine.Asset(() => Make("Crate")), Engine.Asset(() => Make("Table")));
        // Only the builder methods are stored here; a scene's objects are made when that scene is
        // loaded.
        SceneManager.scenes["Menu"] = Menu;
        SceneManager.scenes["SampleScene"] = Game;
    }

    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var g = new GameObject(name, components);
        // With worldPositionStays false, any local position set afterwards is relative to the
        // parent, and a null parent leaves the object at the root.
        g.transform.SetParent(parent, false);
        return g;
    }

    static T Make<T>(string name, Transform parent = null) where T : Component => Make(name, parent, typeof(T)).GetComponent<T>();

    /// <summary>What the inspector sets: a serialized field, private ones included.</summary>
    public static void Inspect(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// These clips and textures hold only a name, which is what show prints for music and sounds.
    /// </summary>
    static AudioClip Clip(string name) => new() { name = name };
    static Texture2D Picture(string name) => new() { name = name };

    static GameObject Player(GameObject bullet)
    {
        var p = Make("Player", null, typeof(CharacterController), typeof(PlayerController), typeof(PlayerShoot), typeof(NetworkObject),
            typeof(ClientNetworkTransform), typeof(ClientNetworkAnimator), typeof(Animator));
        p.layer = Players;
        var camera = Make("Camera", p.transform, typeof(Camera), typeof(AudioListener));
        // The camera sits 1.6 above the player's origin, and the spawn point and light hang under
        // it so they turn with the view.
        camera.transform.localPosition = new Vector3(0, 1.6f, 0);
        var spawnPoint = Make("BulletSpawnPoint", camera.transform);
        // The spawn point is slightly right of, below and in front of the camera in its local
        // space.
        spawnPoint.transform.localPosition = new Vector3(0.25f, -0.2f, 0.8f);
        var shoot = p.GetComponent<PlayerShoot>();
        // Inspect sets private fields by reflection, as the inspector would.
        Inspect(shoot, "cam", camera.GetComponent<Camera>());
        // A mask of 1 << 8 lets the shot's raycast hit only the Zombies layer.
        Inspect(shoot, "Mask", (LayerMask)(1 << Zombies));
        Inspect(shoot, "MaskPlayer", (LayerMask)(1 << Players));
        shoot.Weapon = new PlayerWeapon("AK", 5, 100f, 0.25f, 30, 30, 3f, true)
        {
            ModeTirManuel = PlayerWeapon.ShootMode.Manuel,
            ModeTirAuto = PlayerWeapon.ShootMode.Auto
        };
        shoot.bulletSpawnPoint = spawnPoint.transform;
        shoot.bulletPrefab = bullet;
        shoot.muzzelFlash = Make<ParticleSystem>("MuzzleFlash", spawnPoint.transform);
        shoot.lumiere = Make<Light>("SpotLight", camera.transform);
        (shoot.hitParticule, shoot.bulletImpact) = (Make("HitParticle"), Make("BulletImpact"));
        (shoot.BloodEffect, shoot.BloodEffectSpray) = (Make("BloodEffect"), Make("BloodEffectSpray"));
        (shoot.ShootSound, shoot.EmptySound, shoot.ReloadSound) = (Clip("Shoot"), Clip("Empty"), Clip("Reload"));
        (shoot.Viseur, shoot.myImage, shoot.AutoImage, shoot.ManuelImage) = (Picture("Viseur"), Picture("AK"), Picture("Auto"), Picture("Manuel"));
        return p;
    }

    static GameObject Zombie()
    {
        // The zombie carries its own NetworkObject so it can be spawned on the network like the
        // player.
        var z = Make("Zombie", null, typeof(BoxCollider), typeof(Rigidbody), typeof(NavMeshAgent), typeof(Animator), typeof(Animatorcontrol),
            typeof(ZombieV3MainV2), typeof(NetworkObject));
        (z.tag, z.layer) = ("Zombie", Zombies);
        var box = z.GetComponent<BoxCollider>();
        (box.center, box.size) = (new Vector3(0, 1, 0), new Vector3(1, 2, 1));
        // Because the body is kinematic, physics never moves the zombie; only its NavMeshAgent
        // changes its position.
        z.GetComponent<Rigidbody>().isKinematic = true;
        var ai = z.GetComponent<ZombieV3MainV2>();
        (ai.Dammage, ai.ATTACK, ai.Walk) = (Clip("ZombieGrowl"), Clip("ZombieBite"), Clip("ZombieStep"));
        ai.DespawnEffect = Make<ParticleSystem>("DespawnEffect", z.transform);
        ai.BloodEffect = Make("ZombieBlood");
        return z;
    }

    static GameObject Wall(string name)
    {
        var box = Make<BoxCollider>(name);
        (box.center, box.size) = (new Vector3(0, 1.5f, 0), new Vector3(1, 3, 1));
        return box.gameObject;
    }

    static void Audio(string music)
    {
        // Each scene gets its own AudioManager, with separate child sources for music and effects,
        // set through private fields.
        var audio = Make<AudioManager>("AudioManager");
        Inspect(audio, "musicSource", Make<AudioSource>("MusicSource", audio.transform));
        Inspect(audio, "soundsEffetSource", Make<AudioSource>("EffectsSource", audio.transform));
        audio.background = Clip(music);
    }

    static void Menu()
    {
        var canvas = Make("Canvas").transform;
        var menu = Make<Menu>("Menu");
        menu.PseudoInput = Make<TMP_InputField>("PseudoInput", canvas);
        menu.IpInput = Make<TMP_InputField>("IpInput", canvas);
        menu.PortInput = Make<TMP_InputField>("PortInput", canvas);
        menu.PlayHostButton = Make<Button>("PlayHostButton", canvas);
        menu.PlayClientButton = Make<Button>("PlayClientButton", canvas);
        menu.QuitButton = Make<Button>("QuitButton", canvas);
        menu.OptionButton = Make<Button>("OptionButton", canvas);
        // The options panel and everything under it are built first and only hidden at the end, so
        // show does not list them until OptionButton makes the panel active.
        var panel = menu.OptionsPanel = Make("OptionsPanel", canvas);
        var settings = panel.AddComponent<SliderSettingsManager>();
        settings.soundSlider = Make<Slider>("SoundSlider", panel.transform);
        settings.sensitivitySlider = Make<Slider>("SensitivitySlider", panel.transform);
        Make<Button>("ResetSettings", panel.transform).onClick.AddListener(settings.ResetToDefault);
        foreach (var action in Actions)
        {
            // For the action "Jump" this gives the objects KeyRebinderJump, RebindJump, KeyJump
            // and ResetJump, the names that click uses.
            var rebinder = Make<KeyRebinder>("KeyRebinder" + action, panel.transform);
            rebinder.actionName = action;
            rebinder.rebindButton = Make<Button>("Rebind" + action, rebinder.transform);
            rebinder.keyDisplayText = Make<Text>("Key" + action, rebinder.transform);
            Make<Button>("Reset" + action, rebinder.transform).onClick.AddListener(rebinder.ResetKey);
        }
        panel.SetActive(false);
        Audio("MenuMusic");
    }

    static void Game()
    {
        // The player prefab is set here, so StartHost can instantiate and spawn it.
        Make("NetworkManager", null, typeof(NetworkManager), typeof(UnityTransport)).GetComponent<NetworkManager>().NetworkConfig.PlayerPrefab = player;
        Make<HostManager>("HostManager").zombiePrefab = zombie;
        // NavMeshSurface sits on the same object as DungeonCreator because BuildNavMesh records
        // meshes on this object and its children as walkable floor.
        var dungeon = Make("surface zombie v3", null, typeof(NavMeshSurface), typeof(DungeonCreator)).GetComponent<DungeonCreator>();
        (dungeon.dugeonWidth, dungeon.dungeonLength, dungeon.roomWidthMin, dungeon.roomLengthhMin) = (100, 100, 20, 20);
        (dungeon.maxIterations, dungeon.corridorWidth, dungeon.roomOffset) = (10, 3, 1);
        (dungeon.roomBottomCornerModifier, dungeon.roomTopCornerModifier) = (0.1f, 0.9f);
        dungeon.material = new Material { name = "Floor" };
        (dungeon.wallVertical, dungeon.wallHorizontal) = (wallVertical, wallHorizontal);
        (dungeon.obj1, dungeon.obj2, dungeon.obj3) = (prop1, prop2, prop3);
        var hud = Make("HUD").transform;
        // Each HUD text takes its tag from HudTags, so "ChronoText" is both its name and its tag.
        foreach (var tag in HudTags) Make<TextMeshProUGUI>(tag, hud).gameObject.tag = tag;
        var pause = Make<PauseScript>("PauseCanvas");
        pause.PauseMenu = Make("PauseMenu", pause.transform);
        // The pause buttons are wired here in code, so "click Resume" calls ResumeGame directly.
        Make<Button>("Resume", pause.PauseMenu.transform).onClick.AddListener(pause.ResumeGame);
        Make<Button>("MainMenu", pause.PauseMenu.transform).onClick.AddListener(pause.RetourMenuPrincipal);
        Make<Button>("QuitGame", pause.PauseMenu.transform).onClick.AddListener(pause.QuitGame);
        Audio("GameMusic");
    }
}
