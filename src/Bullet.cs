/*
 * Destroys the bullet's GameObject on its first physics collision.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        Destroy(this.gameObject);
    }
}
