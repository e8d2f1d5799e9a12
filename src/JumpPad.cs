/*
 * Bounces the player upward when they land on the pad from above, then turns the pad off for
 * resetTime seconds. While resetTimer is positive, Update shows the inactive visual and disables
 * the collider. Once the timer runs out, the active visual and the collider come back. Update
 * writes these states on every frame, not just when they change.
 */
using UnityEngine;

public class JumpPad : MonoBehaviour
{
    [SerializeField] private float jumpForce = 10f;
    [Space]
    [SerializeField] private float resetTime = 5f;

    private float THRESHOLD = 0.5f;
    
    [Space]
    [SerializeField] private GameObject activeObject;
    [SerializeField] private GameObject inactiveObject;

    private AudioSource audioSource;
    public  AudioClip jumpSound; 

    private BoxCollider2D _collider;
    
    private float resetTimer;

    private void Start()
    {
        _collider = GetComponent<BoxCollider2D>();

        audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        if (resetTimer > 0)
        {
            resetTimer -= Time.deltaTime;
            activeObject.SetActive(false);
            inactiveObject.SetActive(true);
            _collider.enabled = false;
            return;
        }
        
        activeObject.SetActive(true);
        inactiveObject.SetActive(false);
        _collider.enabled = true;
        
    }

    private void OnCollisionEnter2D(Collision2D other)
    { 
        if (other.gameObject.TryGetComponent<PlayerController>(out var player))
        {   
            // Contacts slower than THRESHOLD in relative speed, such as resting on or brushing the
            // pad, do nothing.
            if (other.relativeVelocity.magnitude < THRESHOLD) return;
            
            // Only bounces when the player's pivot is above the pad's, meaning a hit from the top.
            if (other.transform.position.y < transform.position.y) return;
            
            audioSource.PlayOneShot(jumpSound);

            // The force is scaled by 10, so jumpForce 10 pushes with 100 units upward.
            other.gameObject.GetComponent<Rigidbody2D>().AddForce(Vector2.up * jumpForce * 10);

            // Starting the timer makes the next Update disable the collider, which prevents repeat
            // bounces.
            resetTimer = resetTime;
        }
    }
}
