/*
 * Drives the 2D player. Update reads input, probes for ground, roof and jump pads with overlap
 * circles, and refreshes particles, animator, facing and constraints. FixedUpdate applies
 * horizontal speed, the jump impulse and extra fall gravity, crouch collider sizing and ladder
 * climbing. The flags shared by these steps live in _playerState, so results from Update feed the
 * next FixedUpdate. Jumps use a buffer timer and a coyote timer, and the impulse waits for
 * FixedUpdate via justJumped. Death, dashing and ladders pause control through _freezeInput and
 * _freezeMovement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(CapsuleCollider2D))]
[RequireComponent(typeof(PlayerEvents))]
[RequireComponent(typeof(PlayerHealth))]
[RequireComponent(typeof(PlayerUI))]
public class PlayerController : MonoBehaviour
{
    [Header("Movement")] 
    [SerializeField] private PlayerMovementParams playerMovementParams;

    [Header("Ground Check")]
    [SerializeField] private float detectionRayLength = .1f;

    [SerializeField] private LayerMask groundLayer;
    [SerializeField] private LayerMask climbableLayer;
    [SerializeField] private LayerMask jumpPadLayer;
    [SerializeField] private LayerMask roofLayer; 
    [SerializeField] private PhysicsMaterial2D fullFriction;  
    [SerializeField] private PhysicsMaterial2D noFriction; 
    
    [Header("Animations")]
    [SerializeField] private Animator animator;
    
    [Header("Graphics")]
    [SerializeField] private SpriteRenderer playerSprite;
    
    [SerializeField] private ParticleSystem footstepParticles;
    [SerializeField] private ParticleSystem landingParticles;
    
    [Header("Input")]
    [SerializeField] private string horizontalInputName = "Horizontal";
    [SerializeField] private string verticalInputName = "Vertical";
    [SerializeField] private string jumpInputName = "Jump";
    [SerializeField] private string crouchInputName = "Crouch";

    [Header("Events")] 
    [SerializeField] private UnityEvent onJump;
    [SerializeField] private UnityEvent onLanding;
    [SerializeField] private UnityEvent onDash;
    

    /// <summary>
    /// Always 1 or -1, because Mathf.Sign never returns 0.
    /// </summary>
    public int FacingDirection { get; private set; } = 1;

    private Rigidbody2D _rb;
    private CapsuleCollider2D _collider;
    private PlayerEvents _playerEvents;
    private PlayerHealth _playerHealth;

    private ParticleSystem.EmissionModule _footstepEmission;

    private bool _canDash = true;
    private PlayerState _playerState;

    private float _movementX;
    private float _movementY;
    
    /// <summary>
    /// Refilled to cayoteTime on each grounded frame and counted down in the air; a jump is allowed
    /// while it is positive.
    /// </summary>
    private float _cayoteTimer;
    /// <summary>
    /// Refilled by a jump press and counted down otherwise, so a press made just before landing
    /// still jumps.
    /// </summary>
    private float _jumpBufferTimer;

    /// <summary>
    /// Standing collider shape, captured in Awake and restored when crouching ends.
    /// </summary>
    private Vector2 _colliderOffset;
    private Vector2 _colliderSize;

    private Collider2D _currentGround;
    
    private Ladder _currentLadder;
    private Ladder _lastLadder;

    /// <summary>
    /// _freezeInput skips all of FixedUpdate. _freezeMovement only blocks Move, the jump physics
    /// and starting a dash.
    /// </summary>
    private bool _freezeInput;
    private bool _freezeMovement;
    /// <summary>
    /// Set when a jump impulse is applied and cleared by touching a jump pad, so pad bounces get
    /// the heavier fall gravity at once.
    /// </summary>
    private bool _jumpedUsingInput;
    
    private void Awake()
    {
        _playerEvents = GetComponent<PlayerEvents>();
        _playerHealth = GetComponent<PlayerHealth>();

        _rb = GetComponent<Rigidbody2D>();
        _rb.freezeRotation = true;

        _collider = GetComponent<CapsuleCollider2D>();

        _colliderOffset = _collider.offset;
        _colliderSize = _collider.size;
        
        _footstepEmission = footstepParticles.emission;
    }

    private void OnEnable()
    {
        _playerEvents.OnPlayerDeath += Kill;
        // Footsteps start off; HandleParticles turns them on only on grass.
        _footstepEmission.rateOverTime = 0;
    }

    private void OnDisable()
    {
        _playerEvents.OnPlayerDeath -= Kill;
    }
    
    private void Update()
    {
        GetInput();
        
        CheckGround();
        
        HandleParticles();
        HandleAnimations();
        
        if (_movementX != 0 || _rb.velocity.x != 0)
        {
            if (Time.timeScale > 0)
            {
                // Facing follows input if there is any, otherwise the x velocity. It is left alone
                // while Unity's time scale is 0.
                float directionSign = Mathf.Sign(_movementX != 0 ? _movementX : _rb.velocity.x);
                FacingDirection = (int)directionSign;   
                playerSprite.transform.localScale = new Vector3(FacingDirection, 1, 1);
            }
        }

        if (_playerState.isGrounded && _movementX == 0)
        {
            // Freezing x while grounded with no input keeps the body from drifting sideways.
            _rb.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
        }
        else
        {
            _rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        }
        
        // Caps upward speed at maxJumpVelocity on every frame and leaves falling speed unbounded.
        _rb.velocity = new Vector2(_rb.velocity.x, Mathf.Clamp(_rb.velocity.y, float.NegativeInfinity, playerMovementParams.maxJumpVelocity));
    }

    private void FixedUpdate()
    {
        // A dead or input-frozen player gets no movement, jump, crouch or climb processing.
        if(_playerState.isDead) return;
        if(_freezeInput) return;
        
        Move();
        
        CheckJump();
        CheckCrouch();
        CheckClimb();
    }

    private void GetInput()
    {
        if(_playerState.isDead) return;
        
        _movementX = Input.GetAxisRaw(horizontalInputName);
        _movementY = Input.GetAxisRaw(verticalInputName);

        // Crouch is forced on while a roof is overhead, so the player cannot stand up into a
        // ceiling.
        _playerState.isCrouching = Input.GetButton(crouchInputName) || _playerState.isCrouchStuck;
        _playerState.isClimbingUp = _playerState.isClimbing && _movementY > 0;
        _playerState.isClimbingDown = _playerState.isClimbing && _movementY < 0;

        if (Input.GetKeyDown(KeyCode.X))
        {
            GameManager.instance.InvertTime();
        }
        
        // Frozen input still updates vertical input and the climb flags above, but it cancels
        // horizontal movement and the airborne flags before any jump logic runs.
        if (_freezeInput)
        {
            _movementX = 0;
            _playerState.isCrouching = false;
            _playerState.isFalling = false;
            _playerState.isJumping = false;

            return;
        }

        // The buffer only refills on the frame of the press, and presses made while crouching or
        // climbing do not count.
        if (Input.GetButtonDown(jumpInputName) && !_playerState.isCrouching && !_playerState.isClimbing)
        {
            _jumpBufferTimer = playerMovementParams.jumpBufferTime;
        }
        else
        {
            _jumpBufferTimer -= Time.deltaTime;
        }

        // Jumping while on a ladder leaves it with a sideways push.
        if (Input.GetButtonDown(jumpInputName) && _playerState.isClimbing)
        {
            OnLadderExit();
        }

        // Both windows must be open. For example, pressing 0.05 s before landing with a
        // jumpBufferTime of 0.1 leaves 0.05 in the buffer, landing refills the coyote timer, and
        // the jump fires.
        if (_jumpBufferTimer > 0 && _cayoteTimer > 0)
        {
            Jump();
            onJump?.Invoke();
        }

        if (Input.GetButtonUp(jumpInputName))
        {
            // Releasing jump closes the coyote window until the next grounded frame refills it, so
            // a late press in the air cannot use leftover coyote time.
            _cayoteTimer = 0;
        }
    }

    private void Move()
    {
        if(_freezeMovement) return;
        
        // Dividing by timeScale keeps the per-step speed the same in slow motion. With
        // fixedDeltaTime 0.02 and timeScale 1 this gives 0.4, so full input yields 0.4 ×
        // moveSpeed.
        float acceleration = 20 * Time.fixedDeltaTime / Time.timeScale;
        var targetSpeed = _movementX * playerMovementParams.moveSpeed * acceleration;
        
        // The return comes after the division but before the velocity write, so the Infinity that
        // a zero timeScale produces never reaches the body.
        if (Time.timeScale == 0) return;
        _rb.velocity = new Vector2(_playerState.isCrouching ? targetSpeed * playerMovementParams.crouchMovementModifier : targetSpeed, _rb.velocity.y);
    }

    private void CheckJump() 
    {
        if(_freezeMovement) return;
        
        // Extra fall gravity applies unless the player is rising from an input jump with jump
        // held, below the cap minus 1, and not dashing. Releasing jump early therefore cuts the
        // jump short.
        if (!_jumpedUsingInput || _rb.velocity.y < 0 || (_rb.velocity.y > 0 && !(_jumpedUsingInput && Input.GetButton("Jump"))) || _rb.velocity.y >= playerMovementParams.maxJumpVelocity - 1 || _playerState.isDashing)
        {
            // Adds gravity × (fallMultiplier − 1) on top of the body's own gravity. With gravity
            // −9.81, fallMultiplier 2 and a step of 0.02, that is about −0.2 per step.
            _rb.velocity += Vector2.up * Physics2D.gravity.y * (playerMovementParams.fallMultiplier - 1) * Time.fixedDeltaTime / Time.timeScale;
        }

        if (_playerState.justJumped)
        {
            _playerState.justJumped = false;
            _jumpedUsingInput = true;
            
            // Sets vertical speed to exactly jumpForce whatever it was before, so a coyote jump
            // made while falling reaches the same height.
            var velocityChange = new Vector2(0, playerMovementParams.jumpForce - _rb.velocity.y);
            _rb.velocity += velocityChange;
        }

        _playerState.isFalling = !_playerState.isGrounded && _rb.velocity.y < -.95f;
        // Rising on Platform-tagged ground while holding jump also counts as jumping.
        _playerState.isJumping = !_playerState.isGrounded && _rb.velocity.y > .05f || 
                                 Input.GetButton("Jump") && _playerState.isGrounded && _currentGround != null &&
                                 _currentGround.tag == "Platform" && _rb.velocity.y > .01f;
    }

    private void CheckCrouch()
    {
        if (_playerState.isCrouching)
        {
            // Half-height crouch shape, shifted down and 0.1 toward the facing side through the
            // sprite's x scale.
            _collider.size = new Vector2(0.95f, .5f);
            _collider.offset = new Vector2(0.1f * playerSprite.transform.localScale.x, -0.525f);
        }
        else
        {
            _collider.size = _colliderSize;
            _collider.offset = _colliderOffset;
        }
    }

    public IEnumerator Dash(float duration, float power, ParticleSystem.EmissionModule emission, Vector2 dir = default)
    {
        if(_freezeMovement) yield break;
        // A dash only starts in the air and only once per airtime, because CheckGround re-enables
        // _canDash on landing.
        if (_playerState.isGrounded) yield break;
        if (!_canDash) yield break;
        onDash?.Invoke();
        
        _playerState.isDashing = true;
        _freezeInput = true;
        _canDash = false;
        
        emission.rateOverTime = 15;
        
        float dashTime = 0;
        // Horizontal input wins. Failing that, holding up dashes straight up, and otherwise the
        // dash follows the facing. Only upward vertical input counts, so right plus up gives
        // (1,1), which normalises to about (0.71,0.71).
        float xDirection = _movementX != 0 ? _movementX : _movementY > 0 ? 0 :  playerSprite.transform.localScale.x;
        float yDirection = _movementY > 0 ? _movementY : 0;
        
        if (dir == default) dir = new Vector2(xDirection, yDirection);
        Vector2 dashDirection = dir.normalized;
        // Velocity is forced on every frame for duration seconds of scaled time. Death sets
        // _freezeMovement, which ends the loop early.
        while (dashTime < duration)
        {
            if (_freezeMovement) break;
            dashTime += Time.deltaTime;

            _rb.velocity = dashDirection * power;

            yield return null;
        }

        _playerState.isDashing = false;
        _freezeInput = false;
        
        emission.rateOverTime = 0;

        // The dash ends with a dead stop instead of carrying its momentum.
        _rb.velocity = Vector2.zero;
    }

    private void CheckGround()
    {
        // The probes are circles of radius detectionRayLength at the bottom centre (ground, pads)
        // and top centre (roof) of the collider's bounds.
        Collider2D[] groundchecks = Physics2D.OverlapCircleAll(_collider.bounds.center - new Vector3(0, _collider.bounds.extents.y), detectionRayLength, groundLayer);
        Collider2D[] roofchecks = Physics2D.OverlapCircleAll(_collider.bounds.center + new Vector3(0, _collider.bounds.extents.y), detectionRayLength, roofLayer);
        Collider2D[] jumppadchecks = Physics2D.OverlapCircleAll(_collider.bounds.center - new Vector3(0, _collider.bounds.extents.y), detectionRayLength, jumpPadLayer);
        
        _playerState.isGrounded = groundchecks.Length != 0;
        
        if (jumppadchecks.Length != 0)
        {
            // Touching a pad marks the next rise as not coming from input, which keeps fall
            // gravity on during the bounce.
            _jumpedUsingInput = false;
        }

        _playerState.isCrouchStuck = roofchecks.Length != 0;
        
        if (_playerState.isGrounded)
        {
            // The first overlap becomes the current ground; its tag drives footsteps and the
            // Platform handling.
            _currentGround = groundchecks[0];
            _canDash = true;
            _cayoteTimer = playerMovementParams.cayoteTime;
            _playerState.wasClimbing = false;
        }
        else
        {
            _currentGround = null;
            _cayoteTimer -= Time.deltaTime;
        }
    }

    private void CheckClimb()
    {
        if (_playerState.isClimbing)
        {
            // Uses the same ×20 × fixedDeltaTime scaling as Move but without dividing by
            // timeScale. At 0.02 this gives 0.4 × climbingSpeed.
            float mod = _movementY * playerMovementParams.climbingSpeed * 20 * Time.fixedDeltaTime;
            
            Collider2D ladderCollider = _currentLadder.GetComponent<Collider2D>();
            
            // Movement stops at the ladder's ends by comparing collider bounds; input pointing
            // away from an end still moves.
            if(mod < 0 && _playerState.isClimbingDown && _collider.bounds.min.y <= ladderCollider.bounds.min.y)
            {
                mod = 0;
            }
            else if(mod > 0 && _playerState.isClimbingUp && _collider.bounds.max.y >= ladderCollider.bounds.max.y)
            {
                mod = 0;
            }
                
            // x is zeroed, so while climbing the only sideways motion comes from Ladder's
            // centring.
            _rb.velocity = new Vector2(0, mod);
        }
    }

    private void HandleParticles()
    {
        //FOOTSTEPS
        if (_currentGround?.tag == "Grass")
        {
            if (_playerState.isGrounded && _movementX != 0 && _rb.velocity.x != 0 && !_playerState.isCrouching)
            {
                _footstepEmission.rateOverTime = 35;
            }
            else
            {
                _footstepEmission.rateOverTime = 0;
            }

            // The landing puff plays on the first grounded frame on grass; Stop then Play restarts
            // it if it is still running.
            if (_playerState.isGrounded && !_playerState.wasGrounded)
            {
                landingParticles.gameObject.SetActive(true);
                landingParticles.Stop();
                landingParticles.Play();
            }
        }
        else
        {
            _footstepEmission.rateOverTime = 0;
        }
        
        // This must run after the landing check so that the check compares against the previous
        // frame.
        _playerState.wasGrounded = _playerState.isGrounded;
    }

    private void HandleAnimations()
    {
        animator.SetFloat("Speed", _playerState.isDashing ? 1 : Mathf.Abs(_movementX));
        bool fallCheck = _playerState.isFalling && !_playerState.isClimbing;
        // The falling animation never shows while the current ground is Platform-tagged.
        if (_currentGround && _currentGround.CompareTag("Platform")) fallCheck = false;
        animator.SetBool("Falling", fallCheck);
        animator.SetBool("Jumping", _playerState.isJumping && !_playerState.isClimbing);
        animator.SetBool("Crouching", _playerState.isCrouching);
        animator.SetBool("Grounded", _playerState.isGrounded);
        animator.SetBool("Hurting", _playerState.isHurting);
        animator.SetBool("Climbing", _playerState.isClimbing);
        animator.SetFloat("ClimbSpeed", _movementY);
    }

    private void Kill()
    {
        // Death freezes input and movement, zeroes gravity and disables the collider so the body
        // stays where it died, and isHurting drives the animator.
        _playerState.isHurting = true;
        _playerState.isDead = true;
        _playerState.isFalling = false;
        _playerState.isJumping = false;
        _freezeInput = true;
        _freezeMovement = true;
        _rb.velocity = Vector2.zero;
        _rb.gravityScale = 0;
        _collider.enabled = false;
        _playerState.isJumping = false;
    }
    
    public void Jump()
    {
        // Only flags the jump, which CheckJump applies on the next FixedUpdate. Clearing the
        // buffer keeps the same press from firing twice.
        _playerState.justJumped = true;
        _jumpBufferTimer = 0;
    }

    public void OnLadderEnter(Ladder ladder)
    {
        // Climbing only starts if jump is held on entry or the player just left a ladder.
        // wasClimbing is cleared on landing, so ladders can be chained in mid-air.
        if (Input.GetButton(jumpInputName) || _playerState.wasClimbing)
        {
            _playerState.isClimbing = true;
            _freezeMovement = true;
            
            _currentLadder = ladder;
            _rb.gravityScale = 0;
        }
    }

    private void OnLadderExit()
    {
        // Gravity is set back to a fixed 3, not to whatever value it had before climbing.
        _rb.gravityScale = 3;
        
        onJump?.Invoke();

        _currentLadder.DeAttachPlayer();
        _lastLadder = _currentLadder;
        _currentLadder = null;
        
        _playerState.wasClimbing = true;
        
        _freezeMovement = false;
        _playerState.isClimbing = false;

        Jump();

        // The sideways push follows the input direction if there is any, otherwise the facing.
        float movementSign = _movementX != 0 ? _movementX : Mathf.Sign(playerSprite.transform.localScale.x);
        
        _rb.AddForce(new Vector2(movementSign * playerMovementParams.climbJumpForce, 0));
    }
}
