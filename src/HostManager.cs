/*
 * Reads the address and port saved by the menu, configures the UnityTransport, and then either
 * starts a host or destroys itself and starts a client. On the host, one persistent instance
 * tracks registered players. Players who join before launch go into players, and those who join
 * during a game wait in waiting until the round ends. Launch resets kills, sends everyone to the
 * dungeon spawn and calls NextVague, which spawns zombies and sets zombiesLeft. ZombieKilled
 * counts that down and starts the next wave at zero. OnDeath ends the round once every player is
 * dead, clears the zombies and merges the waiting players.
 */
using System;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using JetBrains.Annotations;
using System.Collections.Generic;
using Unity.Collections;
using Random = System.Random;

public class HostManager : MonoBehaviour
{
    /// <summary>
    /// Set only on the host path of Start; clients destroy their copy first, so PauseScript and
    /// PlayerShoot treat a non-null Instance as meaning this process is the host.
    /// </summary>
    [CanBeNull] public static HostManager Instance;  

    /// <summary>
    /// True from Launch until every player is dead; RegisterPlayer uses it to choose between
    /// players and waiting.
    /// </summary>
    public bool launched;
    /// <summary>
    /// Room chosen by DungeonCreator at launch; NextVague spawns no zombies in the room with
    /// exactly these coordinates.
    /// </summary>
    public Vector3Int spawn;

    /// <summary>
    /// Current wave number; 0 means no wave is running, and ZombieKilled ignores kills while it is
    /// 0.
    /// </summary>
    public int vague;
    public int zombiesLeft;

    /// <summary>
    /// Both keyed by client id; a disconnect removes the id from both, and a repeated id overwrites
    /// the earlier controller.
    /// </summary>
    public Dictionary<ulong, PlayerController> players = new Dictionary<ulong, PlayerController>();
    public Dictionary<ulong, PlayerController> waiting = new Dictionary<ulong, PlayerController>();

    /// <summary>
    /// Drawn once per instance and sent to each registering player, so every client generates its
    /// dungeon from the same value.
    /// </summary>
    private int seed = new Random().Next();

    public GameObject zombiePrefab;

    private void Start()
    {
        Debug.Log(seed);
        var ip = PlayerPrefs.GetString("ip", "127.0.0.1");
        var portString = PlayerPrefs.GetString("port", "7777");
        // A port that isn't a valid ushort, such as "abc" or "70000", falls back to 7777, so the
        // Parse below cannot throw.
        if (!ushort.TryParse(portString, out _))
        {
            portString = "7777";
        }
        // The transport must hold its address and port before StartHost or StartClient runs.
        UnityTransport transport = NetworkManager.Singleton.GetComponent<UnityTransport>();
        transport.ConnectionData.Address =ip;
        transport.ConnectionData.Port = ushort.Parse(portString);
        
        if (PlayerPrefs.GetInt("host", 0) == 1)
        {
            // If an instance already exists, this one removes itself so a single object keeps the
            // callbacks and the game state.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;

            DontDestroyOnLoad(gameObject);
            NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected;
            NetworkManager.Singleton.OnClientDisconnectCallback += OnClientDisconnected;

            NetworkManager.Singleton.StartHost();
        }
        else
        {
            // Clients keep no HostManager, which leaves Instance null on them.
            Destroy(gameObject);
            NetworkManager.Singleton.StartClient();
        }
    }

    private void OnClientConnected(ulong clientId)
    {
        Debug.Log($"Client {clientId} connecté !");
    }
    
    private void OnClientDisconnected(ulong clientId)
    {
        players.Remove(clientId);
        waiting.Remove(clientId);
        Debug.Log($"Client {clientId} déconnecté !");
    }
    
    /// <summary>
    /// Builds a header followed by one PlayerToString block per entry in players.
    /// </summary>
    private string DictToString()
    {
        var content = "Joueurs\nClique pour afficher";
        foreach (var player in players)
        {
            var playerStr = PlayerToString(player.Value);
            content += "\n" + playerStr;
        }
        return content;
    }

    private string PlayerToString(PlayerController player)
    {
        return
            $"{player.pseudo.Value}" +
            $"\n  id: {player.clientId.Value}" +
            $"\n  health: {player.health.Value}" +
            "";
    }
    
    /// <summary>
    /// Float division matters here: for wave 1, spawn = 2.33, min = 1.16 → 1 and max = 3.5 → 3. For
    /// wave 6, spawn = 4, giving 2 to 6. The casts truncate.
    /// </summary>
    private (int, int) GetZombiesPerRoomRange(int _vague)
    {
        var spawn = 2 + _vague / 3f;
        var min = spawn * 0.5f;
        var max = spawn * 1.5f;
        return ((int)min, (int)max);
    }

    private void NextVague()
    {
        // The upcoming wave, vague + 1, sets the range, because vague is incremented only after
        // spawning.
        var (min, max) = GetZombiesPerRoomRange(vague + 1);
        var total = 0;
        var random = new Random();
        foreach (var roomPosition in DungeonCreator.instance.GetRoomsPositions())
        {
            if (roomPosition.x == spawn.x && roomPosition.y == spawn.y && roomPosition.z == spawn.z) continue;
            // The upper bound of Random.Next is exclusive, hence max + 1 so that max itself can be
            // drawn.
            var nb = random.Next(min, max + 1);
            total += nb;
            for (var i = 0; i < nb; i++)
            {
                // Zombies in a room are lined up along x, one unit apart, at height 1.
                var zombie = Instantiate(zombiePrefab,
                    new Vector3(roomPosition.x + i, 1, roomPosition.z),
                    Quaternion.identity);
                zombie.GetComponent<NetworkObject>().Spawn();
            }
        }

        zombiesLeft = total;
        vague++;

        foreach (var playerController in players)
        {
            var cont = playerController.Value;
            cont.UpdateVagueClientRpc(vague);
            cont.UpdateZombiesLeftClientRpc(zombiesLeft);
        }
    }

    /// <summary>
    /// Order matters: spawn must be chosen before NextVague skips that room, and kills are reset
    /// before UpdatePlayers builds the scoreboard.
    /// </summary>
    public void Launch()
    {
        launched = true;
        spawn = DungeonCreator.instance.GetSpawnPoint();

        foreach (var playerController in players)
        {
            var cont = playerController.Value;
            cont.kills.Value = 0;
            cont.LaunchClientRpc(spawn.x, 1, spawn.z);
        }
        
        UpdatePlayers();
        NextVague();
    }

    /// <summary>
    /// Both paths send the seed. A player registering mid-game is left out of the scoreboard and
    /// the wave messages until OnDeath moves them into players.
    /// </summary>
    public void RegisterPlayer(ulong clientId, PlayerController playerController)
    {
        if (launched)
        {
            waiting[clientId] = playerController;
            playerController.GenerateDungeonClientRpc(seed);
        }
        else
        {
            players[clientId] = playerController;
            UpdatePlayers();
            playerController.GenerateDungeonClientRpc(seed);
        }
    }
    
    /// <summary>
    /// Sends one shared scoreboard to every entry in players, for example "Joueurs :\n Bob: 80PV -
    /// 3 Kills". Health at or below 0 shows K.O instead.
    /// </summary>
    public void UpdatePlayers()
    {
        var content = $"Joueurs :";
        foreach (var player in players)
        {
            var status = $"{player.Value.health.Value}PV - {player.Value.kills.Value} Kills";
            if (player.Value.health.Value <= 0) status = $"K.O - {player.Value.kills.Value} Kills";
            content += $"\n {player.Value.pseudo.Value}: {status}";
        }
        foreach (var player in players)
        {
            player.Value.EditPlayersTextClientRpc(content);
        }
    }
    
    public void ZombieKilled(ulong playerId)
    {
        if (vague == 0) return;
        // A killer not in players, such as a waiting one, gets no kill, but the zombie still
        // counts down below.
        if (players.TryGetValue(playerId, out var killer)) killer.kills.Value++;
        UpdatePlayers();

        zombiesLeft--;
        if (zombiesLeft > 0)
        {
            foreach (var player in players)
            {
                player.Value.UpdateZombiesLeftClientRpc(zombiesLeft);
            }
        }
        else
        {
            // NextVague sends the new counts itself, so there is no broadcast on this branch.
            NextVague();
        }
    }

    /// <summary>
    /// Only players counts toward allDead, so waiting players neither block nor trigger the end of
    /// a round.
    /// </summary>
    public void OnDeath(PlayerController controller)
    {
        controller.dead = true;
        var allDead = true;
        foreach (var play in players)
        {
            if (!play.Value.dead) allDead = false;
        }

        if (allDead)
        {
            foreach (var play in players)
            {
                play.Value.dead = false;
                play.Value.TeleportClientRpc(0, 1f, 0);
                // vague - 1 is the number of fully cleared waves, since the current one was not
                // finished.
                play.Value.EndGameClientRpc(vague - 1);
            }

            vague = 0;
            zombiesLeft = 0;
            // Networked zombies are despawned so clients remove them too; any without a
            // NetworkObject are only destroyed locally.
            foreach (var obj in GameObject.FindGameObjectsWithTag("Zombie"))
            {
                var networkObject = obj.GetComponent<NetworkObject>();
                if (networkObject)
                    networkObject.Despawn();
                else 
                    Destroy(obj);
            }
            

            // launched is cleared before the merge, so later registrations go straight into
            // players; a waiting entry overwrites a matching id.
            launched = false;
            foreach (var player in waiting)
            {
                players[player.Key] = player.Value;
            }
            waiting.Clear();
            UpdatePlayers();
        }
    }
}
