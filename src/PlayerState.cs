/*
 * What PlayerController knows about the player from frame to frame.
 */
public struct PlayerState
{
    public bool isGrounded;
    public bool wasGrounded;
    public bool isCrouching;
    public bool isCrouchStuck;
    public bool isClimbing;
    public bool isClimbingUp;
    public bool isClimbingDown;
    public bool wasClimbing;
    public bool isJumping;
    public bool justJumped;
    public bool isFalling;
    public bool isDashing;
    public bool isHurting;
    public bool isDead;
}
