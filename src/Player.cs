using Unity.Netcode;
using UnityEngine;

/// <summary>
/// A NetworkBehaviour with no logic of its own, stored by GameManager.
/// </summary>
public class Player : NetworkBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
