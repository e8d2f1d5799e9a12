/*
 * A bullet is aimed once at the player's position when it spawns and then flies straight at force
 * speed, scaled by the game time scale. It hurts the player on contact and is destroyed on
 * touching the ground, on touching the player, or after ten seconds.
 */
using UnityEngine;

public class EnemyBulletScript : MonoBehaviour
{
    GameObject player;
    Rigidbody2D rb;
    public float force;
    float timer;
    public int damage;

    private Vector2 velocity;

    // Start is called before the first frame update
    void Start() {
        rb = gameObject.GetComponent<Rigidbody2D>();
        player = GameObject.FindGameObjectWithTag("Player");
        Vector3 diff = player.transform.position - transform.position;
        velocity = new Vector2(diff.x, diff.y).normalized * force;
        // Taking the angle of the reversed vector and adding 180 degrees points the sprite's x
        // axis along the flight direction.
        float rot = Mathf.Atan2(-diff.y, -diff.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, rot + 180);
    }

    void Update() {
        rb.velocity = velocity * GameManager.instance.TimeScale;
        timer += Time.deltaTime;

        if (timer > 10) {
            Destroy(gameObject);
        }
    }
    private void OnTriggerEnter2D(Collider2D other) {
        if(other.gameObject.layer == LayerMask.NameToLayer("Ground")) {
            Destroy(gameObject);
        }
        if (other.TryGetComponent<PlayerHealth>(out PlayerHealth playerHealth)) {
            playerHealth.TakeDamage(damage);
            Destroy(gameObject);

        }
    }
    

}
