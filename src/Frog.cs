/*
 * A frog hops at random: each frame it checks for ground under itself and classifies its vertical
 * motion, and after idleTime seconds spent neither rising nor falling it takes one impulse jump to
 * the left or right.
 */
using UnityEngine;

public class Frog : MonoBehaviour
{
    [SerializeField] private float idleTime;
    [SerializeField] private float jumpForceY;
    [SerializeField] private float jumpForceX;
    private Rigidbody2D _rb;
    private bool _isGrounded;
    private bool _isJumping;
    private bool _isIdle;
    private bool _isFalling;
    private float _idleTimer;
    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _isIdle = true;
    }

    private void Update()
    {
        // The probe is a thin box one unit wide, from 0.5 to 0.6 units below the pivot, tested
        // only against the Ground layer.
        _isGrounded = Physics2D.OverlapArea(
            new Vector2(transform.position.x - 0.5f, transform.position.y - 0.5f),
            new Vector2(transform.position.x + 0.5f, transform.position.y - 0.6f), 1 << LayerMask.NameToLayer("Ground"));

        _isJumping = _rb.velocity.y > 0.05f && !_isGrounded;
        _isFalling = _rb.velocity.y < -0.05f && !_isGrounded;

        // Airborne frames pause the idle timer without resetting it; only a jump resets it.
        _isIdle = !_isJumping && !_isFalling;

        if (_isIdle)
        {
            _idleTimer += Time.deltaTime;

            if (_idleTimer >= idleTime)
            {
                _isIdle = false;
                _idleTimer = 0f;
                Jump();
            }
        }
    }

    private void Jump()
    {
        _rb.AddForce(new Vector2((Random.Range(0f, 1f) > 0.5f ? 1f : -1f) * jumpForceX, jumpForceY), ForceMode2D.Impulse);
    }
}
