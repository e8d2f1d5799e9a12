/*
 * A damageable enemy starts at maxHealth and ignores hits that come within 0.25 seconds of the
 * last accepted one. At zero health it spawns its death effect and destroys itself, and melee
 * enemies hurt the player on contact.
 */
using UnityEngine;

public class Enemy : MonoBehaviour, IDamagable
{
    [Range(0f, 400f)] [SerializeField] float maxHealth = 100f;
    public float Health { get; private set; }
    public bool isMelee = true;
    public int meleeDamage;
    [SerializeField] private GameObject deathEffect;

    private float _damageTimer;

    private void Awake()
    {
        Health = maxHealth;
    }

    private void LateUpdate()
    {
        _damageTimer -= Time.deltaTime;
    }

    public virtual bool TakeDamage(float damage)
    {
        if (_damageTimer > 0f) return false;
        Health -= damage;
        
        _damageTimer = 0.25f;
        if (Health <= 0f)
        {
            Instantiate(deathEffect, transform.position, Quaternion.identity);

            Destroy(gameObject);
        }

        return true;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.TryGetComponent(out PlayerHealth playerHealth) && isMelee)
        {
            // A player more than one unit above the enemy counts as landing on top and takes no
            // damage.
            if(collision.transform.position.y - transform.position.y > 1) return;
            playerHealth.TakeDamage(meleeDamage);
        }
    }
}
