/*
 * In-game pause: each frame it polls the rebindable Quit key to show the pause menu, free the
 * mouse and hide the crosshair. Resume undoes this, and the menu return shuts down networking
 * before switching scenes. Its static instance lets PlayerShoot ignore input while paused.
 */
using System;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseScript : MonoBehaviour
{
    public static PauseScript instance;

    public GameObject PauseMenu;

    public bool isPaused;

    private PlayerShoot playerShoot;

    // Start is called before the first frame update
    void Start()
    {
        // Takes the first PlayerShoot found in the scene.
        playerShoot = FindObjectOfType<PlayerShoot>();
        instance = this;
        PauseMenu.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Read every frame, so a key saved by KeyRebinder takes effect at once. Enum.Parse throws
        // if the stored string isn't a KeyCode name.
        string quitInput = PlayerPrefs.GetString("Quit", "Escape");
        // GetKey repeats PauseGame every frame the key is held; nothing here resumes the game.
        if (Input.GetKey((KeyCode)Enum.Parse(typeof(KeyCode), quitInput)))
        {
            PauseGame();
        }
    }

    public void PauseGame()
    {
        isPaused = true;
        PauseMenu.SetActive(true);
        PlayerController.activesouris();
        playerShoot.DesactiverViseur();
    }

    public void ResumeGame()
    {
        isPaused= false;
        PauseMenu.SetActive(false);
        PlayerController.desactivesouris();
        playerShoot.ActiverViseur();
    }


    public void RetourMenuPrincipal()
    {
        Debug.Log("Retour Menu principal");
        NetworkManager.Singleton.Shutdown();
        // A surviving HostManager, kept by DontDestroyOnLoad, would make the next host's Start
        // destroy its own new instance.
        if (HostManager.Instance != null) Destroy(HostManager.Instance.gameObject);
        SceneManager.LoadScene("Menu");

    }

    public void QuitGame()
    {
        Debug.Log("Quitter le jeu...");

        Application.Quit();

    }
}
