/*
 * A boss golem runs a state machine each frame. Idle waits for the player to come within 10 units,
 * Attack fires every timeBetweenShots for firingTime seconds, Reloading_Weak shows one random weak
 * point and a draining bar, and Hurt plays a one-second hit reaction before returning to Idle.
 * Time spent in Attack fills a 12-second enrage meter that ends with lethal damage to the player.
 * Defeat is saved in PlayerPrefs and lowers the castle crank through MainLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class GolemEnemy : Enemy
{
    [Header("Reloading")]
    [SerializeField] private Slider _reloadBar;
    [SerializeField] private List<GameObject> _weakPoints;
    public float reloadTime = 3f;
    public float firingTime = 3f;
    public float timeBetweenShots = 0.5f;
    [SerializeField] private AudioClip _reloadingSound;
    public GameObject bullet;
    public Transform bulletPos;

    [Header("Firing")]
    [SerializeField] private AudioClip _firingSound;

    [Header("Health")]
    [SerializeField] private Slider _healthBar;
    [SerializeField] private Image _enrageSkull;
    [SerializeField] private AnimationCurve _enrageSkullCurve;
    [SerializeField] private AudioClip _hitSound;
    [SerializeField] private AudioClip _enragedSound;
    [SerializeField] private AudioClip _deathSound;
    [SerializeField] private Slider _hurtBar;

    private GameObject player;
    private enum State 
    {
        Idle,
        Attack,
        Reloading_Weak,
        Hurt
    }
    private State _state;
    
    private float timer;
    private float _fireRateTimer;
    private float _fireOverloadTimer;
    private float _reloadTimer;
    private float _enrageTimer;
    private bool _enraged;

    private AudioSource _audioSource;
    private Animator _animator;
    private Collider2D _collider;

    private void Start()
    {
        player = FindObjectOfType<PlayerHealth>().gameObject;
        _audioSource = GetComponent<AudioSource>();
        _animator = GetComponent<Animator>();
        _collider = GetComponent<Collider2D>();

        // A golem already marked defeated removes itself and reopens the castle path straight
        // away.
        if (PlayerPrefs.GetInt("GolemDefeated", 0) == 1)
        {
            Destroy(gameObject);
            MainLevel.instance.CrankDowned();
        }
    }

    private void Update()
    {
        // The bar assumes a maximum of 200 health, so 150 health shows 0.75.
        _healthBar.value = Health / 200f;
        
        // _hurtTimer climbs from 0 to 1 during the one-second hurt coroutine, so the hurt bar
        // fills over the same span.
        if(_isHurting) {
            _hurtTimer += Time.deltaTime;
        } else {
            _hurtTimer = 0;
        }
        _hurtBar.value = _hurtTimer / 1f;

        HandleState();

        // The curve input runs from 0 to 1 over 12 seconds of enrage, and the same value drives
        // both the skull tint and the screen shake.
        _enrageSkull.color = Color.Lerp(Color.white, Color.red, _enrageSkullCurve.Evaluate(_enrageTimer / 12f));
        ScreenShake.instance.Shake(_enrageSkullCurve.Evaluate(_enrageTimer / 12f), 1f);
        
        if (_enrageTimer >= 12f && !_enraged)
        {
            // Play Enrage Sound, ScreenShake and after two seconds kill player, once
            _enraged = true;
            _audioSource.PlayOneShot(_enragedSound);
            ScreenShake.instance.Shake(1.5f, 2f);
            this.Invoke(() => FindObjectOfType<PlayerHealth>()?.TakeDamage(100f), 2f);
        }
    }
    
    private void HandleState()
    {
        switch (_state)
        {
            case State.Idle:
                StateIdle();
                break;
            case State.Attack:
                StateShooting();
                break;
            case State.Reloading_Weak:
                StateReloading();
                break;
            case State.Hurt:
                StateHurt();
                break;
        }
    }

    private void StateIdle()
    {
        _reloadBar.gameObject.SetActive(false);
        _hurtBar.gameObject.SetActive(false);
        _weakPoints.ForEach(wp => wp.SetActive(false));

        if (player == null) return;
        
        // Only distance starts a fight; if the player leaves range during Attack, firing pauses
        // but the golem does not return to Idle.
        if(Vector2.Distance(transform.position, player.transform.position) < 10f)
        {
            _state = State.Attack;
        }
    }
    
    /// <summary>
    /// base.TakeDamage applies the 0.25-second cooldown and destroys the object at zero health. The
    /// defeat flag and the crank still run this frame because destruction happens later; the death
    /// sound plays at the golem's place, since its own source goes with it. Any accepted hit, even
    /// during Attack, switches the golem to Hurt.
    /// </summary>
    public override bool TakeDamage(float damage)
    {
        bool tookDamage = base.TakeDamage(damage);
        if (Health <= 0) {
            PlayerPrefs.SetInt("GolemDefeated", 1);
            MainLevel.instance.CrankDowned();
            AudioSource.PlayClipAtPoint(_deathSound, transform.position);
        }
        if (tookDamage) {
            _state = State.Hurt;
            _audioSource.PlayOneShot(_hitSound);
            return true;
        }
        return false;
    }

    private void StateShooting()
    {
        _reloadBar.gameObject.SetActive(false);
        _hurtBar.gameObject.SetActive(false);
        _weakPoints.ForEach(wp => wp.SetActive(false));

        if (player == null) return;

        // Enrage grows only in Attack, even while the player is out of range, and nothing here
        // resets it. It uses unscaled frame time, unlike the fire timers.
        if (_enrageTimer < 12.01f)
            _enrageTimer += Time.deltaTime;

        if (Vector2.Distance(transform.position, player.transform.position) < 10f)
        {
            _fireRateTimer += Time.deltaTime * GameManager.instance.TimeScale;
            _fireOverloadTimer += Time.deltaTime * GameManager.instance.TimeScale;

            if (_fireRateTimer > timeBetweenShots)
            {
                _fireRateTimer = 0;
                _audioSource.PlayOneShot(_firingSound);
                FireProjectileAtPlayer();
            }
            
            if (_fireOverloadTimer > firingTime)
            {
                _fireOverloadTimer = 0;
                _state = State.Reloading_Weak;
            }
        }
    }

    private void StateReloading()
    {
        _reloadTimer += Time.deltaTime * GameManager.instance.TimeScale;
        
        _hurtBar.gameObject.SetActive(false);
        
        if (_reloadTimer > reloadTime)
        {
            _reloadTimer = 0;
            _state = State.Idle;
        }

        // The bar shows the fraction of reload left, so 1.5 seconds into a 3-second reload shows
        // 0.5.
        _reloadBar.value = 1 - (_reloadTimer / reloadTime);

        // The bar's active flag marks the first frame of a reload, so the sound, the animation and
        // the weak-point reveal happen once per reload.
        if (_reloadBar.gameObject.activeSelf) return;

        _audioSource.PlayOneShot(_reloadingSound);
        _animator.SetTrigger("Recharge");
        
        // Colliders disabled by earlier weak-point hits are re-enabled before exactly one random
        // point is shown.
        _weakPoints.ForEach(wp => wp.GetComponent<Collider2D>().enabled = true);
        _weakPoints[Random.Range(0,_weakPoints.Count)].SetActive(true);
        
        _reloadBar.gameObject.SetActive(true);
    }

    private bool _isHurting;
    private float _hurtTimer;

    private void StateHurt()
    {
        _hurtBar.gameObject.SetActive(true);
        
        // Resetting every cycle timer means that after recovering, the golem begins a full attack
        // cycle from Idle.
        _reloadTimer = 0f;
        _fireRateTimer = 0f;
        _fireOverloadTimer = 0f;

        _reloadBar.gameObject.SetActive(false);
        _weakPoints.ForEach(wp => wp.SetActive(false));

        // This is called every frame while the golem is Hurt, but the _isHurting guard lets only
        // the first call run the coroutine.
        StartCoroutine(HurtGolem());
    }

    private IEnumerator HurtGolem()
    {
        if (_isHurting) yield break;
        _isHurting = true;
        
        // For that second the body collider becomes a trigger, so other bodies pass through it
        // instead of colliding.
        _collider.isTrigger = true;
        _animator.SetTrigger("Hit");

        yield return new WaitForSeconds(1f);
        
        _collider.isTrigger = false;
        _state = State.Idle;
        _isHurting = false;
    }

    private void FireProjectileAtPlayer()
    {
        Instantiate(bullet, bulletPos.position, Quaternion.identity);
    }
}
