/*
 * Plays whole games through Game's typed commands and checks the outcome in HUD texts found by
 * tag, in lines printed by "show", and in player and zombie state. The tests cover joining,
 * launching waves, zombie spawning per room, movement and the mouse, the rifle, zombie timing and
 * bites, health regeneration, downed players, late joiners and the pause menu. Every test starts a
 * fresh run through Game.Host or Game.Start. The assembly turns off parallel tests because Input,
 * GUI, PlayerPrefs and the engine are shared static state.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameTests
{
    static readonly int IsDead = Animator.StringToHash("IsDead");

    [Fact]
    public void AJoiningPlayerRegistersBuildsTheDungeonAndIsListedOnTheHud()
    {
        // Hosting alone must already register Bob, build the dungeon and print "Rebake".
        var output = Game.Host();
        var shown = Game.Show();
        Assert.Contains("PlayersText: \"Joueurs :", shown);
        Assert.Contains("Bob: 100PV - 0 Kills", shown);
        Assert.Contains("LaunchText: \"Appuyer sur L pour lancer la partie\"", shown);
        Assert.Contains("Rebake", output);
        // The host's player is the only PlayerController in the run.
        Assert.Same(Game.Player, Object.FindFirstObjectByType<PlayerController>());
    }

    [Fact]
    public void LaunchSendsPlayersToTheSpawnRoomAndTheLastKillStartsTheNextWave()
    {
        Game.Host("key L", "wait 1.5");
        var spawn = DungeonCreator.instance.GetSpawnPoint();
        // Players are put on the spawn point's x and z at height 0.
        Assert.Equal(new Vector3(spawn.x, 0, spawn.z), Game.Player.transform.position);
        var zombies = Game.Zombies;
        var shown = Game.Show();
        Assert.Contains("VagueText: \"Vague 1\"", shown);
        Assert.Contains($"ZombiesText: \"{zombies.Length} zombies restants\"", shown);

        // The wait lets the wave's zombies finish spawning before they are hurt.
        Game.Run("wait 3.1");
        // The second argument names the client credited with the kill. Client 0 is Bob, so his
        // count reads 1.
        zombies[0].Takedamage(10, 0);
        Assert.Equal($"{zombies.Length - 1} zombies restants", Game.Hud("ZombiesText"));
        Assert.EndsWith("PV - 1 Kills", Game.Hud("PlayersText"));
        foreach (var zombie in zombies.Skip(1)) zombie.Takedamage(10, 0);
        // Killing the last zombie starts the next wave at once, with no wait command.
        Assert.Equal("Vague 2", Game.Hud("VagueText"));
        Assert.EndsWith($"PV - {zombies.Length} Kills", Game.Hud("PlayersText"));
    }

    [Theory]
    [InlineData(0, 1, 3)]
    [InlineData(8, 2, 7)]
    public void EachRoomButTheSpawnGetsZombiesInTheWavesRange(int wavesBefore, int min, int max)
    {
        Game.Host();
        HostManager.Instance.vague = wavesBefore;
        Game.Run("key L");
        foreach (var room in DungeonCreator.instance.GetRoomsPositions())
        {
            // Zombies spawn on the room's z line within 10 units past its x, so that strip
            // identifies the room.
            var count = Game.Zombies.Select(z => z.transform.position).Count(p => p.z == room.z && p.x >= room.x && p.x < room.x + 10);
            // The spawn room must stay empty.
            if (room.Equals(HostManager.Instance.spawn)) Assert.Equal(0, count);
            else Assert.InRange(count, min, max);
        }
    }

    [Fact]
    public void KeysMoveSprintAndJumpTheMouseTurnsAndTheHudCounts()
    {
        Game.Host("key L", "wait 1.5");
        var body = Game.Player.transform;
        var start = body.position;
        var clock = Game.Hud("ChronoText");
        Game.Run("key Z 25", "key Q 25");
        // Z then Q each move the player 2.5 units: forward along z, then to the left along -x.
        Assert.True(Vector3.Distance(start + new Vector3(-2.5f, 0, 2.5f), body.position) < 1e-3f);
        Game.Run("key LeftShift+S 25");
        // From start.z + 2.5 back to start.z - 2.5 is 5 units, twice what Z covered in the same
        // count, so sprinting doubles the speed.
        Assert.Equal(start.z - 2.5f, body.position.z, 3);
        Assert.InRange(Game.Player.energy, 70, 85);
        // The energy bar is drawn with a width equal to the energy value.
        Assert.Contains($"width:{Game.Player.energy}.00, height:20.00) RGBA(0.00, 0.64, 0.91", Game.Show());
        Game.Run("key Space");
        var lift = body.position.y;
        Assert.True(lift > 0);
        Game.Run("wait 0.1");
        Assert.True(body.position.y > lift + 0.5f);
        Game.Run("wait 1");
        // The jump rises for at least 0.1 s and is back on the floor within about a second.
        Assert.Equal(0, body.position.y);

        Game.Run("mouse 2 0", "mouse 0 -3 10");
        // Mouse x is turned into degrees at 5 per unit, the same scale AimAtNearestZombie divides
        // by: 2 × 5 gives 10°.
        Assert.Equal(10, body.eulerAngles.y, 3);
        Assert.Contains("pitch 80 deg", Game.Show());
        Game.Run("wait 2");
        // The clock text has to change over two seconds of play.
        Assert.NotEqual(clock, Game.Hud("ChronoText"));
    }

    [Fact]
    public void TheRifleFiresAtItsRateReloadsSwitchesModeAimsAndClicksWhenEmpty()
    {
        Game.Host("key L", "wait 1.5");
        // Holding fire that long spends two rounds in automatic mode: 30 → 28.
        var shown = Game.Run("key Mouse0 14", "show");
        Assert.Contains("gui label \"28/30\"", shown);
        Assert.Contains("sound Shoot x2", shown);
        Assert.Contains("gui texture Auto", shown);
        // In manual mode each separate command is a new key press, because Input.Release runs
        // between commands. Three presses fire one round each: 28 → 25.
        shown = Game.Run("key B", "wait 0.3", "key Mouse0 13", "key Mouse0 13", "key Mouse0 13", "show");
        Assert.Contains("gui label \"25/30\"", shown);
        Assert.Contains("gui texture Manuel", shown);
        Assert.Contains("gui texture Auto", Game.Run("key B", "show"));
        // The long hold empties the magazine. The extra press then plays the empty sound once and
        // shows the reload prompt.
        shown = Game.Run("key Mouse0 320", "key Mouse0", "show");
        Assert.Contains("gui label \"0/30\"", shown);
        Assert.Contains("sound Empty x1", shown);
        Assert.Contains("Appuyer sur R pour recharger", shown);
        Assert.Contains("gui label \"R/30\"", Game.Run("key R", "show"));
        // The reload finishes within 3.1 s and refills to 30.
        Assert.Contains("gui label \"30/30\"", Game.Run("wait 3.1", "show"));

        Game.Run("key Mouse1 30");
        Assert.Equal(30, Game.Player.GetComponentInChildren<Camera>().fieldOfView);
        // Aiming narrows the field of view to 30 and sets the light's range to 25.
        Assert.Equal(25, Game.Player.GetComponent<PlayerShoot>().lumiere.range);
    }

    [Fact]
    public void OnAClientTheRifleAimsAndDrawsForItsOwnPlayerOnly()
    {
        Game.Start();
        Game.Run("type PseudoInput Carol", "click PlayClientButton", "wait 0.1");
        var other = Game.Join(1);
        var own = Game.Join(NetworkManager.Singleton.LocalClientId);
        var shown = Game.Run("key Mouse1 30", "show");
        // Aiming divides the local player's sensitivity by 3 (25 → 8.33) and leaves the other
        // player's at 25.
        Assert.Equal(25 / 3f, own.mouseSensitivity, 3);
        Assert.Equal(25, other.mouseSensitivity);
        // Two pieces after the split mean exactly one ammo label was drawn: the local player's.
        Assert.Equal(2, shown.Split("gui label \"30/30\"").Length);
    }

    [Fact]
    public void TwoHitsKillAZombieAMissLeavesAnImpactAndBulletsVanish()
    {
        Game.Host("key L", "wait 4.6");
        var zombie = Game.AimAtNearestZombie();
        // BloodEffect x2 shows that both rounds hit, and two hits kill.
        var shown = Game.Run("key Mouse0 15", "show");
        Assert.True(zombie._animator.GetBool(IsDead));
        Assert.Equal(1, Game.Player.kills.Value);
        Assert.Contains("BloodEffect x2", shown);
        Game.Run("wait 2.9");
        Assert.True(zombie);
        Game.Run("wait 0.2");
        // The dead zombie stays for about 3 s before it is removed.
        Assert.False(zombie);

        // Aiming low hits the floor, which leaves an impact. The bullet object disappears within
        // 0.2 s.
        Game.Run("mouse 0 -5 10", "key Mouse0");
        Assert.NotNull(GameObject.Find("BulletImpact"));
        Assert.NotNull(GameObject.Find("Bullet"));
        Game.Run("wait 0.2");
        Assert.Null(GameObject.Find("Bullet"));
    }

    [Fact]
    public void AZombieWaitsOutItsSpawnWandersAloneThenChasesAndBitesForTenOrTwenty()
    {
        Game.Host("key L", "wait 1.5");
        var zombie = Game.Zombies[0];
        foreach (var other in Game.Zombies.Skip(1)) other.gameObject.SetActive(false);
        // Moving the player far away keeps this zombie from chasing, so any movement is its own.
        Game.Player.EditPosition(500, 0, 500);
        var spawned = zombie.transform.position;
        Game.Run("wait 2.5");
        // The zombie is still where it spawned after 2.5 s and has moved by 11.5 s.
        Assert.Equal(spawned, zombie.transform.position);
        Game.Run("wait 9");
        Assert.NotEqual(spawned, zombie.transform.position);

        var start = zombie.transform.position;
        Game.Player.EditPosition(start.x, 0, start.z + 8);
        var (health, velocity) = (new List<int>(), 0f);
        // 300 frames of 0.02 s is 6 s of chasing, with health and the peak animator Velocity
        // recorded every frame.
        for (var i = 0; i < 300; i++)
        {
            Commands.Frames(1);
            health.Add(Game.Player.health.Value);
            velocity = System.Math.Max(velocity, zombie._animator.GetFloat("Velocity"));
        }
        // The animator's velocity must rise above 0.05 and stay within the agent speed divided by
        // 8.5, with 0.01 of slack.
        Assert.InRange(velocity, 0.05f, zombie.GetComponent<UnityEngine.AI.NavMeshAgent>().speed / 8.5f + 0.01f);
        // Differences between frames that are not zero are bites, and each costs 10, or 20 when
        // critical.
        var bites = health.Zip(health.Skip(1), (a, b) => a - b).Where(d => d != 0).ToList();
        Assert.NotEmpty(bites);
        Assert.All(bites, d => Assert.Contains(d, new[] { 10, 20 }));
    }

    [Fact]
    public void AZombieBiteIsCriticalAboutOnceInTenForDoubleDamage()
    {
        Game.Host("key L", "wait 0.1");
        var zombie = Game.Zombies[0];
        var damages = new List<int>();
        for (var i = 0; i < 900; i++)
        {
            Game.Player.health.Value = 100;
            zombie.MakeDamage();
            damages.Add(100 - Game.Player.health.Value);
        }
        Assert.All(damages, d => Assert.Contains(d, new[] { 10, 20 }));
        // About one bite in ten being critical gives 90 of 900. The range 50–150 allows for
        // chance.
        Assert.InRange(damages.Count(d => d == 20), 50, 150);
    }

    [Fact]
    public void HealthComesBackFiveSecondsAfterTheLastHit()
    {
        Game.Host("key L", "wait 1.5");
        foreach (var zombie in Game.Zombies) zombie.gameObject.SetActive(false);
        Game.Player.TakeDamage(10);
        Game.Run("wait 4.9");
        // Health is still 90 after 4.9 s, so regeneration has not started.
        Assert.Equal(90, Game.Player.health.Value);
        Game.Run("wait 0.8");
        // By 5.7 s it has begun, adding 1 point.
        Assert.Contains("Bob: 91PV", Game.Show());
    }

    [Fact]
    public void ADownedPlayerIsRevivedNextWaveAndAllDownEndsTheGame()
    {
        Game.Host();
        var alice = Game.Join(1, "Alice");
        Game.Run("key L", "wait 1.5");
        var bob = Game.Player;
        bob.TakeDamage(100);
        Assert.Equal("Vous etes K.O", Game.Hud("KoText"));
        Assert.Contains("Bob: K.O - 0 Kills", Game.Hud("PlayersText"));
        // A downed player does not end the wave while another player is still up.
        Assert.Equal("Vague 1", Game.Hud("VagueText"));

        Game.Run("wait 3.1");
        // Kills credited to client 1 (Alice) end wave 1, which brings Bob back to 100 and clears
        // his K.O text.
        foreach (var zombie in Game.Zombies) zombie.Takedamage(10, 1);
        Assert.Equal(100, bob.health.Value);
        Assert.Equal("", Game.Hud("KoText"));

        alice.TakeDamage(100);
        Game.Run("wait 0.1");
        // One player down with the other standing is not the end of the game.
        Assert.Equal("", Game.Hud("EndText"));
        bob.TakeDamage(100);
        Game.Run("wait 0.1");
        // With every player down, the game ends. The message counts the waves survived, the launch
        // prompt returns and all zombies are removed.
        Assert.Equal("Vous avez survecu a 1 vagues", Game.Hud("EndText"));
        Assert.Equal("Appuyer sur L pour lancer la partie", Game.Hud("LaunchText"));
        Assert.Empty(Game.Zombies);
        Game.Run("key L", "wait 0.1");
        Assert.Equal("Vague 1", Game.Hud("VagueText"));
    }

    [Fact]
    public void APlayerJoiningMidGameCountsKillsPlaysTheNextGameAndIsForgottenOnceGone()
    {
        Game.Host("key L", "wait 4.6");
        var (carol, dave) = (Game.Join(2, "Carol"), Game.Join(3, "Dave"));
        var zombies = Game.Zombies;
        // A kill credited to a player who joined mid-game still lowers the count, but that player
        // is not listed until the next game.
        zombies[0].Takedamage(10, 2);
        Assert.Equal($"{zombies.Length - 1} zombies restants", Game.Hud("ZombiesText"));
        Assert.DoesNotContain("Carol", Game.Hud("PlayersText"));

        void Leave(PlayerController player)
        {
            // A departure is simulated as the disconnect callback followed by the player's
            // despawn.
            NetworkManager.Singleton.OnClientDisconnectCallback(player.clientId.Value);
            player.NetworkObject.Despawn();
        }
        Leave(dave);
        Game.Player.TakeDamage(100);
        Game.Run("wait 0.1");
        // Bob going down alone ends the game. Carol is then listed for the next game and Dave is
        // gone, with kills reset to 0.
        Assert.Equal("Joueurs :\n Bob: 100PV - 0 Kills\n Carol: 100PV - 0 Kills", Game.Hud("PlayersText"));
        Leave(carol);
        Game.Run("key L", "wait 1.5");
        Game.Player.TakeDamage(100);
        Game.Run("wait 0.1");
        // Once Carol has left, the next game lists only Bob.
        Assert.Equal("Joueurs :\n Bob: 100PV - 0 Kills", Game.Hud("PlayersText"));
    }

    [Fact]
    public void TheQuitKeyPausesResumeResumesAndThePauseMenuLeaves()
    {
        Game.Host("key L", "wait 1.5");
        var shown = Game.Run("key Escape", "show");
        Assert.Contains("Resume: button", shown);
        Assert.Contains("cursor visible, None", shown);
        // The crosshair texture is drawn at the screen centre (1920/2, 1080/2) with width 0 while
        // paused.
        Assert.Contains("texture Viseur (x:960.00, y:540.00, width:0.00", shown);
        var (position, facing) = (Game.Player.transform.position, Game.Player.transform.rotation);
        Game.Run("key Z 10", "mouse 3 0");
        Assert.Equal(position, Game.Player.transform.position);
        // While paused, keys and the mouse neither move nor turn the player.
        Assert.Equal(facing, Game.Player.transform.rotation);

        shown = Game.Run("click Resume", "show");
        Assert.DoesNotContain("Resume: button", shown);
        Assert.Contains("cursor hidden, Locked", shown);
        Game.Run("key Escape", "click MainMenu", "wait 0.1");
        // The main-menu button loads the "Menu" scene after the next frame.
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Game.Run("click PlayHostButton", "key L", "wait 1");
        Assert.Equal("Vague 1", Game.Hud("VagueText"));

        Game.Host("key Escape", "click QuitGame");
        // The quit button sets Application.hasQuit, which ends the run.
        Assert.True(Application.hasQuit);
    }
}
