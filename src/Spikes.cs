/*
 * Spikes deal 1 damage to the player only when the first contact normal has a negative y. A debug
 * line shows that normal for five seconds.
 */
using UnityEngine;

public class Spikes : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.TryGetComponent(out PlayerHealth playerHealth))
        {
            if (collision.contacts[0].normal.y < 0)
                playerHealth.TakeDamage(1f);
            
            Debug.DrawLine(collision.contacts[0].point, collision.contacts[0].point + collision.contacts[0].normal, Color.red, 5f);
        }
    }
}
