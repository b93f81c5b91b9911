using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Captures one key for actionName and stores its KeyCode name in PlayerPrefs under that action
/// name. Other scripts read it back with Enum.Parse, so only KeyCode names may be stored.
/// </summary>
public class KeyRebinder : MonoBehaviour
{
    public Button rebindButton;   // Bouton pour assigner une touche
    public Text keyDisplayText;   // Affichage de la touche assignée
    private bool isRebinding = false;  // Si le joueur est en train d'assigner une touche

    public string actionName;  // Nom de l'action, ex: "Fire1", "Jump", etc.

    public void Start()
    {
        rebindButton.onClick.AddListener(StartRebinding);  // Quand le bouton est cliqué
        LoadKey();  // Charger la touche sauvegardée
    }

    // Commence le processus d'assignation de touche
    public void StartRebinding()
    {
        isRebinding = true;
        keyDisplayText.text = "Press a key...";
    }

    // Surveille les touches appuyées pour l'assignation
    public void Update()
    {
        if (isRebinding)
        {
            // While rebinding, every KeyCode is scanned each frame, mouse buttons included. The
            // first one pressed is taken.
            foreach (KeyCode key in System.Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKeyDown(key))
                {
                    keyDisplayText.text = key.ToString();
                    isRebinding = false;
                    SaveKey(key.ToString());  // Sauvegarder la touche pour cette action
                    break;
                }
            }
        }
    }

    // Sauvegarde la touche assignée dans PlayerPrefs
    public void SaveKey(string key)
    {
        PlayerPrefs.SetString(actionName, key);
        PlayerPrefs.Save();
    }

    // Charger la touche sauvegardée depuis PlayerPrefs
    public void LoadKey()
    {
        // With nothing saved, the default is shown but not written to PlayerPrefs.
        string savedKey = PlayerPrefs.GetString(actionName, GetDefaultKey(actionName));
        keyDisplayText.text = savedKey;
    }

    public void ResetKey()
    {
        string defaultKey = GetDefaultKey(actionName); // Récupère la touche par défaut pour l'action
        keyDisplayText.text = defaultKey; // Remet la touche par défaut dans l'affichage
        SaveKey(defaultKey); // Sauvegarde la touche par défaut
    }

    // Renvoie la touche par défaut pour chaque action (adapté à ton jeu)
    public string GetDefaultKey(string action)
    {
        // Every value here must be a KeyCode name, because readers convert it with Enum.Parse.
        switch (action)
        {
            case "Up":
                return "Z"; // Touche par défaut pour avancer
            case "Down":
                return "S"; // Touche par défaut pour reculer
            case "Left":
                return "Q"; // Touche par défaut pour aller à gauche
            case "Right":
                return "D"; // Touche par défaut pour aller à droite
            case "Jump":
                return "Space"; // Touche par défaut pour sauter
            case "Attack":
                return "Mouse0"; // Touche par défaut pour tirer
            case "Aim":
                return "Mouse1"; // Touche par défaut pour viser
            case "Automode":
                return "B"; // Touche par défaut pour mode automatique
            case "Reload":
                return "R"; // Touche par défaut pour recharger
            case "Start":
                return "L"; // Touche par défaut pour démarrer (nouvelle partie)
            case "Sprint":
                return "LeftShift"; // Touche par défaut pour sprinter
            case "Quit":
                return "Escape"; // Touche par défaut pour quitter (menu principal)
            default:
                // None is itself a KeyCode name, so an unknown action still parses.
                return "None"; // Retourne "None" si l'action n'est pas reconnue
        }
    }
}
