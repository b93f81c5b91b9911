/*
 * Main menu: it fills the pseudo, IP and port fields from PlayerPrefs and, on either Play button,
 * saves them with a host flag and loads the game scene, where HostManager reads those same keys.
 */
using System;
using Unity.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class Menu : MonoBehaviour
{
    public TMP_InputField PseudoInput; 
    public TMP_InputField IpInput; 
    public TMP_InputField PortInput; 
    public Button PlayHostButton;
    public Button PlayClientButton;
    public Button QuitButton;
    public Button OptionButton;
    public GameObject OptionsPanel;

    private void Start()
    {
        PlayHostButton.onClick.AddListener(StartGameHost);
        PlayClientButton.onClick.AddListener(StartGameClient);
        QuitButton.onClick.AddListener(QuitGame);
        OptionButton.onClick.AddListener(Options);

        // The default pseudo is "Joueur" followed by 1 to 999, since the upper bound of Next is
        // exclusive.
        PseudoInput.text = PlayerPrefs.GetString("pseudo", "Joueur" + new System.Random().Next(1, 1000));
        IpInput.text = PlayerPrefs.GetString("ip", "127.0.0.1");
        PortInput.text = PlayerPrefs.GetString("port", "7777");
    }

    private void StartGame()
    {
        string newName = PseudoInput.text;
        // An empty field gets a fresh random name, so an empty pseudo is never saved.
        if (string.IsNullOrEmpty(newName))
        {
            newName = "Joueur" + new System.Random().Next(1, 1000);
        }
        PlayerPrefs.SetString("pseudo", newName);

        // The IP and port are stored as typed; only the port is checked later, by HostManager.
        PlayerPrefs.SetString("ip", IpInput.text);
        PlayerPrefs.SetString("port", PortInput.text);
        
        PlayerPrefs.Save();
    }

    public void StartGameHost()
    {
        StartGame();
        // Must be saved before LoadScene, because HostManager.Start reads "host" when the scene
        // opens.
        PlayerPrefs.SetInt("host", 1);
        PlayerPrefs.Save();
        SceneManager.LoadScene("SampleScene");
    }

    public void StartGameClient()
    {
        StartGame();
        PlayerPrefs.SetInt("host", 0);
        PlayerPrefs.Save();
        SceneManager.LoadScene("SampleScene");
    }

    public void QuitGame()
    {
        Application.Quit();
    }
    
    public void Options()
    {
        OptionsPanel.SetActive(!OptionsPanel.activeSelf);
    }
}
