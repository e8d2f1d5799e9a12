/*
 * Anything the player can hurt; TakeDamage tells whether the hit was taken.
 */
public interface IDamagable
{
    bool TakeDamage(float damage);
}
