/*
 * Patrols back and forth between patrolPoints[0] and patrolPoints[1] at moveSpeed, scaled by the
 * game's time scale. It switches target within 0.1 units of a point or on any collision, and can
 * mirror the sprite at each switch.
 */
using UnityEngine;

public class EnemyMovement : MonoBehaviour {
    public Transform[] patrolPoints;
    public float moveSpeed;
    public bool reverseScale;

    private int patrolDestination = 0;

    private void Update() {
        // GameManager's TimeScale multiplies every step, so a value of zero halts the patrol.
        float scaledDeltaTime = Time.deltaTime * GameManager.instance.TimeScale;
        if (patrolDestination == 0) {
            // Move to patrol points 0
            transform.position = Vector2.MoveTowards(transform.position, patrolPoints[patrolDestination].position, moveSpeed * scaledDeltaTime);
            
            if (Vector2.Distance(transform.position, patrolPoints[patrolDestination].position) < 0.1f) {
                if (reverseScale) {
                    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                }
                patrolDestination = 1;
            }
            
        }

        // This is not an else, so on the frame the first point is reached the walk toward the
        // second begins at once.
        if (patrolDestination == 1) {
            // Move to patrol points 1
            transform.position = Vector2.MoveTowards(transform.position, patrolPoints[patrolDestination].position, moveSpeed * scaledDeltaTime);
            
            if (Vector2.Distance(transform.position, patrolPoints[patrolDestination].position) < 0.1f) {
                patrolDestination = 0; 
                if (reverseScale) {
                    transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
                }
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D other) {
        // Any collision reverses direction mid-path, whatever was hit.
        patrolDestination = (patrolDestination == 0) ? 1 : 0;
        
        if (reverseScale) {
            transform.localScale *= new Vector2(-1, 1);
        }
    }
}
