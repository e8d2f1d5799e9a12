/*
 * Moves back and forth between pos1 and pos2, heading first toward startPos, at a speed scaled by
 * the game's TimeScale. A player touching the platform is parented to it to ride along, and
 * unparented when contact ends.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    public Transform pos1;
    public Transform pos2;

    public float speed;

    public Transform startPos;

    private Vector3 nextPos;

    // Start is called before the first frame update
    void Start()
    {
        nextPos = startPos.position;
    }

    // Update is called once per frame
    void Update()
    {
        // MoveTowards stops exactly on its target and Vector3 == allows a tiny tolerance, so
        // reaching an endpoint flips the target on the next frame.
        if (transform.position == pos1.position)
        {
            nextPos = pos2.position;
        }
        

        if (transform.position == pos2.position)
        {
            nextPos = pos1.position;
        }

        // A TimeScale of 0.5 halves the platform's speed.
        transform.position = Vector3.MoveTowards(transform.position, nextPos, speed * Time.deltaTime * GameManager.instance.TimeScale);
        
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.TryGetComponent<PlayerController>(out var player))
        {
            // As a child, the player inherits the platform's movement.
            player.transform.parent = transform;
        }
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        if (other.gameObject.TryGetComponent<PlayerController>(out var player))
        {
            player.transform.parent = null;
        }
    }

    /// <summary>
    /// Draws the travel path in the editor.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.DrawLine(pos1.position, pos2.position);
    }
}
