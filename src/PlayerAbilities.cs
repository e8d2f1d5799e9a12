/*
 * Reads Left Shift and starts a dash coroutine that runs on this component while its logic lives
 * in PlayerController. Before each dash it flips the dash particles to match the facing direction.
 * UnlockDash sets the flag and saves it under DashUnlocked.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerController))]
public class PlayerAbilities : MonoBehaviour
{   
    [Header("Dash")]
    [SerializeField] private float dashDuration = .2f;
    [SerializeField] private float dashingPower = 20f;
    [SerializeField] private ParticleSystem dashParticles;
    
    private PlayerController _playerController;
    private ParticleSystem.EmissionModule _dashParticlesEmission;

    private bool _dashUnlocked = true;

    private void Awake()
    {
        _playerController = GetComponent<PlayerController>();
        // EmissionModule is a struct that drives its particle system, so a copy stored once still
        // controls the live emitter.
        _dashParticlesEmission = dashParticles.emission;
    }

    private void Update()
    {
        if(!_dashUnlocked) return;
        
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            Dash();
        }
    }
    
    /// <summary>
    /// The default zero direction lets the controller work out the direction from input.
    /// </summary>
    public void Dash(Vector2 direction = default)
    {
        // Mirrors the particles to the facing side at twice unit scale.
        dashParticles.transform.localScale = new Vector3(_playerController.FacingDirection * 2, 2, 1);
        StartCoroutine(_playerController.Dash(dashDuration, dashingPower, _dashParticlesEmission, direction));
    }

    public void UnlockDash()
    {
        _dashUnlocked = true;
        PlayerPrefs.SetInt("DashUnlocked", 1);
    }
}
