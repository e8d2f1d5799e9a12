/*
 * The player starts at maxHealth and each hit lowers it. Reaching zero, once, raises OnPlayerDeath
 * and has the GameManager restart the level.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerEvents))]
public class PlayerHealth : MonoBehaviour
{
    [SerializeField] private float maxHealth = 3f;
    public float Health { get; private set; }

    private PlayerEvents _playerEvents;

    private void Awake()
    {
        Health = maxHealth;
        _playerEvents = GetComponent<PlayerEvents>();
    }

    public void TakeDamage(float damage)
    {
        if (Health <= 0) return;
        Health -= damage;
        if (Health > 0) return;

        _playerEvents.OnPlayerDeath?.Invoke();
        GameManager.instance.OnPlayerDeath();
    }
}
