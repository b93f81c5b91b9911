/*
 * Drives the main menu through the Game harness: each test starts the game, feeds text commands to
 * Game.Run (type, click, slide, key, wait), then checks the text from Game.Show, PlayerPrefs, the
 * active scene or NetworkManager.Singleton. Game.Restart sits between steps to prove that names,
 * address, volume, sensitivity and key bindings survive a fresh start through PlayerPrefs. Every
 * test begins with Game.Start or Game.Host.
 */
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void MenuShowsTheSavedFieldsPlaysAsHostAndQuits()
    {
        Game.Start();
        // The trailing wait gives the scene switch and host startup time before the scene and
        // IsHost asserts.
        Game.Run("type PseudoInput Bob", "type IpInput localhost", "type PortInput 7000", "click PlayHostButton", "wait 0.1");
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Assert.True(NetworkManager.Singleton.IsHost);

        // After the restart the fields are filled only from what was saved, not from the earlier
        // session's typing.
        Game.Restart();
        var menu = Game.Show();
        Assert.Contains("PseudoInput: input \"Bob\"", menu);
        Assert.Contains("IpInput: input \"localhost\"", menu);
        Assert.Contains("PortInput: input \"7000\"", menu);
        Game.Run("click QuitButton");
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void AnEmptyNameBecomesJoueurN()
    {
        Game.Start();
        // The command types an empty name, which must be replaced by "Joueur" plus digits, both in
        // the "pseudo" pref and in the in-game "100PV" line.
        Game.Run("type PseudoInput ", "click PlayHostButton", "wait 0.1");
        Assert.Matches(@"^Joueur\d+$", PlayerPrefs.GetString("pseudo"));
        Assert.Matches(@"Joueur\d+: 100PV", Game.Show());
    }

    [Fact]
    public void OptionButtonShowsThenHidesTheOptions()
    {
        Game.Start();
        Assert.DoesNotContain("SoundSlider", Game.Show());
        Game.Run("click OptionButton");
        var options = Game.Show();
        Assert.Contains("SoundSlider: slider 0.50", options);
        Assert.Contains("KeyQuit: \"Escape\"", options);
        Game.Run("click OptionButton");
        Assert.DoesNotContain("SoundSlider", Game.Show());
    }

    [Fact]
    public void VolumeAndSensitivityAreSavedUsedInTheGameAndReset()
    {
        Game.Start();
        Game.Run("click OptionButton", "slide SoundSlider 0.8", "slide SensitivitySlider 0.5");
        Game.Restart();
        Game.Run("click PlayHostButton", "wait 0.1");
        Assert.Contains("music GameMusic, volume 0.80", Game.Show());
        // The sensitivity slider is scaled by 100: slider 0.5 gives 50f here, and reset gives
        // slider 0.25 and a saved 25f.
        Assert.Equal(50f, Game.Player.mouseSensitivity);

        // Escape and MainMenu leave the game, so ResetSettings is reached from the menu's options
        // panel.
        Game.Run("key Escape", "click MainMenu", "wait 0.1", "click OptionButton", "click ResetSettings");
        Assert.Contains("SensitivitySlider: slider 0.25", Game.Show());
        Game.Restart();
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("SoundVolume"));
        Assert.Equal(25f, PlayerPrefs.GetFloat("MouseSensitivity"));
    }

    [Fact]
    public void AReboundKeyIsSavedShownResetAndUsedInTheGame()
    {
        Game.Start();
        Game.Run("click OptionButton", "click RebindUp");
        Assert.Contains("KeyUp: \"Press a key...\"", Game.Show());
        // Jump is rebound to K and then reset, so it must read "Space" after the restart.
        Game.Run("key I", "click RebindJump", "key K", "click ResetJump");
        // An action name with no default binding is expected to report "None".
        Assert.Equal("None", GameObject.Find("KeyRebinderUp").GetComponent<KeyRebinder>().GetDefaultKey("Fire"));

        Game.Restart();
        Game.Run("click OptionButton");
        var options = Game.Show();
        Assert.Contains("KeyUp: \"I\"", options);
        Assert.Contains("KeyJump: \"Space\"", options);
        Game.Run("click PlayHostButton", "wait 0.1", "key L", "wait 1.5");
        var before = Game.Player.transform.position;
        Game.Run("key Z 25");
        Assert.Equal(before, Game.Player.transform.position);
        Game.Run("key I 25");
        Assert.True(Game.Player.transform.position.z > before.z + 2);
    }

    [Fact]
    public void HostSpawnsTheLocalPlayerAndAClientJoinsTheSavedAddress()
    {
        Game.Host();
        Assert.True(Game.Player.IsOwner);

        Game.Start();
        // The port "abc" is not a number, so the client is expected to fall back to 7777 both in
        // the log and on the transport.
        var output = Game.Run("type IpInput localhost", "type PortInput abc", "click PlayClientButton", "wait 0.1");
        Assert.Contains("connecting to localhost:7777", output);
        Assert.Equal(7777, NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Port);
        Assert.False(NetworkManager.Singleton.IsHost);
        Assert.Null(Object.FindFirstObjectByType<PlayerController>());
    }
}
