using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game as the start does: the example's scenes and typed commands, and what they print.</summary>
public static class Game
{
    /// <summary>A new run from empty saved settings, on the menu.</summary>
    public static void Start()
    {
        PlayerPrefs.file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
        Restart();
    }

    /// <summary>Quits and starts the program again: the saved settings are read back from their file.</summary>
    public static void Restart()
    {
        PlayerPrefs.file = PlayerPrefs.file;
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("Menu");
        Engine.Frame();
    }

    public static string Run(params string[] commands)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            foreach (var command in commands) Commands.Run(command);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static string Show() => Run("show");

    /// <summary>A new run that hosts a game as Bob, then runs the commands.</summary>
    public static string Host(params string[] commands)
    {
        Start();
        return Run(new[] { "type PseudoInput Bob", "click PlayHostButton", "wait 0.1" }.Concat(commands).ToArray());
    }

    public static PlayerController Player => HostManager.Instance.players[0];

    /// <summary>Another peer's player, spawned here as the server spawns it; an owner on the host sends its spawn RPCs.</summary>
    public static PlayerController Join(ulong clientId, string name = null)
    {
        var player = UnityEngine.Object.Instantiate(Unity.Netcode.NetworkManager.Singleton.NetworkConfig.PlayerPrefab).GetComponent<PlayerController>();
        player.NetworkObject.SpawnWithOwnership(clientId);
        if (name == null) return player;
        player.SetPseudoServerRpc(name);
        player.SetClientIdServerRpc(clientId);
        player.SavePlayerServerRpc();
        return player;
    }

    public static string Hud(string tag) => GameObject.FindGameObjectWithTag(tag).GetComponent<TextMeshProUGUI>().text;

    public static ZombieV3MainV2[] Zombies => UnityEngine.Object.FindObjectsByType<ZombieV3MainV2>(FindObjectsSortMode.None);

    /// <summary>Turns the player, with the mouse, toward the nearest zombie.</summary>
    public static ZombieV3MainV2 AimAtNearestZombie()
    {
        var eye = Player.GetComponentInChildren<Camera>().transform;
        var zombie = Zombies.OrderBy(z => Vector3.Distance(z.transform.position, eye.position)).First();
        Run(FormattableString.Invariant($"mouse {View.Bearing(eye, zombie.transform.position) / 5} 0"));
        return zombie;
    }
}
