/*
 * A weak point forwards damage to its Enemy and, by default, disables its own collider, so it
 * takes only one hit until GolemEnemy re-enables it.
 */
using UnityEngine;

public class EnemyWeakPoint : MonoBehaviour
{
    public Enemy enemy;
    public bool deactiateOnDeath = true;
    public bool dashPlayerThrough;
    private Collider2D _collider;

    private void Start()
    {
        _collider = GetComponent<Collider2D>();
    }

    public void TakeDamage(float damage)
    {
        enemy.TakeDamage(damage);
        if (deactiateOnDeath)
        {
            _collider.enabled = false;
        }
    }
}
