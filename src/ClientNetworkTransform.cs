using Unity.Netcode.Components;
using UnityEngine;

//Le script du transform du joueur côté client pour éviter les transform lag avec le réseau
public class ClientNetworkTransform : NetworkTransform
{
    /// <summary>
    /// Returning false lets the owning client, not the server, drive this transform.
    /// </summary>
    protected override bool OnIsServerAuthoritative()
    {
        return false;
    }
}
