/*
 * The player's movement settings, set in the scene. The timers are in seconds.
 */
[System.Serializable]
public class PlayerMovementParams
{
    public float moveSpeed;
    public float crouchMovementModifier;
    public float jumpForce;
    public float maxJumpVelocity;
    public float fallMultiplier;
    public float jumpBufferTime;
    public float cayoteTime;
    public float climbingSpeed;
    public float climbJumpForce;
}
