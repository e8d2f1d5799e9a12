/*
 * Deals 9999 damage to any colliding object that has PlayerHealth.
 */
using UnityEngine;

public class DeathTrigger : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D other)
    {
        if(!other.gameObject.TryGetComponent<PlayerHealth>(out var player)) return;

        player.TakeDamage(9999);
    }
}
