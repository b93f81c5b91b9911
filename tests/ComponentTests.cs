/*
 * Builds the game's loose components by hand inside a hosted run and checks what they do: zombie
 * AIs that chase, bite and die on timers, the navmesh rebake and the surface lookup, client-owned
 * network transforms and animators, player registration and the dropdown sample. Zombie<T> is the
 * shared setup. It turns off the wave's zombies so that only the new AI can change the player's
 * health, then passes each field value to Scenes.Inspect. Tests that host start from Game.Host,
 * which first resets the engine and points saved settings at a new file.
 */
using TMPro;
using Unity.AI.Navigation;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>The components that no scene holds, put on objects as a designer would, beside the host's player.</summary>
public class ComponentTests
{
    static readonly int IsDead = Animator.StringToHash("IsDead");

    /// <summary>A zombie AI on its own object near the player, the other zombies put away.</summary>
    static T Zombie<T>(float ahead, params (string field, object value)[] inspector) where T : Component
    {
        // Health changes after this come only from the AI under test. Game.Zombies finds only the
        // wave's ZombieV3MainV2 components, so the new AI is not among the objects turned off.
        foreach (var other in Game.Zombies) other.gameObject.SetActive(false);
        var zombie = new GameObject("Zombie " + typeof(T).Name, typeof(Rigidbody), typeof(NavMeshAgent), typeof(Animator));
        // The AI is placed `ahead` units along +z from the player. V3 is put 2 ahead, inside its
        // own attack radius of 2.5, so it can bite as soon as its spawn time is over. V2 is put 5
        // ahead, so it has to close in first.
        zombie.transform.position = Game.Player.transform.position + new Vector3(0, 0, ahead);
        var ai = zombie.AddComponent<T>();
        // The agent is handed over before the caller's pairs, so the AI already holds its
        // NavMeshAgent when the other fields arrive.
        Scenes.Inspect(ai, "agent", zombie.GetComponent<NavMeshAgent>());
        foreach (var (field, value) in inspector) Scenes.Inspect(ai, field, value);
        return ai;
    }

    [Fact]
    public void ZombieV1WalksToThePointUnderTheMouseWhenPIsPressed()
    {
        Game.Host("key L", "wait 1.5", "mouse 0 -3 10");
        var v1 = new GameObject("ZombieV1", typeof(NavMeshAgent)).AddComponent<ZombieV1main>();
        v1.agent = v1.GetComponent<NavMeshAgent>();
        // Input.mousePosition is always the screen centre. This raycast therefore finds the point
        // under the middle of the view that the earlier mouse command turned toward.
        Physics.Raycast(Camera.allCameras[0].ScreenPointToRay(Input.mousePosition), out var floor);
        Game.Run("key P");
        Assert.True(floor.point == v1.agent.destination);
        // A hit height of 0 to three places shows that the destination lies on the floor.
        Assert.Equal(0, floor.point.y, 3);
    }

    [Fact]
    public void ZombieV2ChasesBitesWithItsCriticalMultiplierAndDiesTwoSecondsAfterO()
    {
        Game.Host("key L", "wait 1.5");
        var v2 = Zombie<Zombiev2main>(5, ("life", 5f), ("rayondedetection", 25f), ("rayonattack", 2.5f), ("nombredegats", 10f),
            ("probacritique", 1), ("multicritique", 3), ("cooldownbetweenattack", 2f));
        Game.Run("wait 1");
        // 70 is 100 minus one bite: 10 damage times the multiplier of 3, inside the first second.
        Assert.Equal(70, Game.Player.health.Value);
        // The destination is the player's exact position, so the AI is chasing the player rather
        // than a point near them.
        Assert.Equal(Game.Player.transform.position, v2.GetComponent<NavMeshAgent>().destination);
        Game.Run("key O", "wait 1.9");
        // A Unity object converts to false once it is destroyed. Alive at 1.9 s and gone by 2.1 s
        // places the removal about two seconds after O.
        Assert.True(v2);
        Game.Run("wait 0.2");
        Assert.False(v2);
    }

    [Fact]
    public void ZombieV3WaitsOutItsSpawnBitesAndDiesThreeSecondsAfterTheDebugFlagBitingNoMore()
    {
        Game.Host("key L", "wait 3");
        var v3 = Zombie<ZombieV3Main>(2, ("life", 5f), ("rayondedetection", 25f), ("rayonattack", 2.5f), ("nombredegats", 10f),
            ("probacritique", 10), ("multicritique", 2), ("animationspawnTime", 1f));
        Game.Run("wait 0.9");
        // The spawn time of 1 s has not run out at 0.9 s, so no bite can have landed yet.
        Assert.Equal(100, Game.Player.health.Value);
        Game.Run("wait 0.3");
        var bitten = Game.Player.health.Value;
        // With a multiplier of 2, one bite costs either 10 or 20 health.
        Assert.Contains(100 - bitten, new[] { 10, 20 });
        // Sets the AI's field named TakeDamage to true. The next checks time the death that
        // follows.
        Scenes.Inspect(v3, "TakeDamage", true);
        Game.Run("wait 2.9");
        Assert.True(v3.GetComponent<Animator>().GetBool(IsDead));
        // Health is unchanged after 2.9 s, so the flagged AI has stopped biting.
        Assert.Equal(bitten, Game.Player.health.Value);
        Assert.True(v3);
        Game.Run("wait 0.2");
        Assert.False(v3);
    }

    [Fact]
    public void TheNamedSurfaceIsRebakedAndOwnersNotTheServerWriteClientTransformsAndAnimators()
    {
        Game.Host();
        var floors = NavMesh.floors.Count;
        NavMesh.floors.Clear();
        // The floors are cleared first, so the matching count proves that the rebuild baked every
        // floor again.
        ZombieV3Main.RebuildNavMesh();
        Assert.Equal(floors, NavMesh.floors.Count);
        Assert.Same(GameObject.Find("surface zombie v3").GetComponent<NavMeshSurface>(), SurfaceBaker.surfaceZombieV3);

        var owned = new GameObject("a client's object", typeof(NetworkObject), typeof(ClientNetworkTransform), typeof(ClientNetworkAnimator));
        // Owner 1 is not the host. Because of that, the host may not write this object's transform
        // or animator.
        owned.GetComponent<NetworkObject>().SpawnWithOwnership(1);
        Assert.False(owned.GetComponent<ClientNetworkTransform>().CanCommitToTransform);
        Assert.False(owned.GetComponent<ClientNetworkAnimator>().CanCommitToAnimator);
        // The host owns its own player, so here committing is allowed.
        Assert.True(Game.Player.GetComponent<ClientNetworkTransform>().CanCommitToTransform);
        Assert.True(Game.Player.GetComponent<ClientNetworkAnimator>().CanCommitToAnimator);
    }

    [Fact]
    public void GameManagerRegistersAPlayerUnderItsPrefixedId()
    {
        var player = new GameObject("player").AddComponent<Player>();
        GameManager.RegisterPlayer("1", player);
        // RegisterPlayer prefixes the id with "Player" and renames the transform to match.
        // GetPlayer looks the player up by that full name.
        Assert.Equal("Player1", player.transform.name);
        Assert.Same(player, GameManager.GetPlayer("Player1"));
    }

    [Fact]
    public void DropdownSampleWritesTheSelectedValuesOrAsksForAChoice()
    {
        var sample = new GameObject("sample", typeof(TextMeshProUGUI), typeof(TMP_Dropdown)).AddComponent<DropdownSample>();
        var (text, without, with) = (sample.GetComponent<TextMeshProUGUI>(), sample.GetComponent<TMP_Dropdown>(), new GameObject().AddComponent<TMP_Dropdown>());
        Scenes.Inspect(sample, "text", text);
        Scenes.Inspect(sample, "dropdownWithoutPlaceholder", without);
        Scenes.Inspect(sample, "dropdownWithPlaceholder", with);
        (without.value, with.value) = (1, 2);
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n1 - 2", text.text);
        // A value of -1 on the placeholder dropdown counts as no choice, so the selected values
        // give way to the error text.
        with.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
    }
}
