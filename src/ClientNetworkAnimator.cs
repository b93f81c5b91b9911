using Unity.Netcode.Components;
using UnityEngine;


//Le script d'animation côté client pour éviter les animations rubber banding avec le réseau
public class ClientNetworkAnimator : NetworkAnimator
{
    /// <summary>
    /// Returning false lets the owning client, not the server, drive animation state.
    /// </summary>
    protected override bool OnIsServerAuthoritative()
    {
        return false;
    }
}
