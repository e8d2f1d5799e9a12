/*
 * A soul drifts toward the player at 3 units per second once the player is within _radius. Update
 * decides whether the player is in range and FixedUpdate does the moving.
 */
using UnityEngine;

public class EnemySoul : MonoBehaviour
{
    [SerializeField] private float _radius;
    private PlayerController _playerController;

    private bool _isInRange;

    private void Awake()
    {
        // The player is looked up only once, so a player object created later is never found.
        _playerController = FindObjectOfType<PlayerController>();
    }

    private void Update()
    {
        if (Vector2.Distance(_playerController.transform.position, transform.position) <= _radius)
        {
            _isInRange = true;
        }
        else
        {
            _isInRange = false;
        }
    }

    private void FixedUpdate()
    {
        if (!_playerController || !_isInRange) return;

        FollowPlayer(_playerController);
    }

    private void FollowPlayer(PlayerController playerController)
    {
        transform.position = Vector2.MoveTowards(transform.position, playerController.transform.position, Time.deltaTime * 3f);
    }

    /// <summary>
    /// The editor gizmo draws the pursuit radius as a red sphere.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position, _radius);
    }
}
