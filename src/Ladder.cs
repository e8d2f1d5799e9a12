/*
 * Trigger volume that reports an entering player to PlayerController.OnLadderEnter and, while
 * attached, slides that player sideways toward the ladder's x. The attachment and its
 * interpolation clock are cleared when the player leaves the trigger or when PlayerController
 * calls DeAttachPlayer.
 */
using UnityEngine;

public class Ladder : MonoBehaviour
{   
    public float interpolationDuration = 1f;
    
    private PlayerController _attachedPlayer;
    private float _elapsedTime;

    private void Update()
    {
        if (_attachedPlayer != null)
        {
            // Within 0.05 units of the ladder's centre the nudging stops, and the clock stops with
            // it.
            if (Mathf.Abs(transform.position.x - _attachedPlayer.transform.position.x) < 0.05f) return;
            
            float t = _elapsedTime / interpolationDuration;
            // Lerp starts from the current position on each frame while t keeps growing, so the
            // pull strengthens and reaches full snap at interpolationDuration. Halfway through a 1
            // s duration, one frame closes half of the remaining gap.
            _attachedPlayer.transform.position = Vector2.Lerp(_attachedPlayer.transform.position, new Vector2(transform.position.x, _attachedPlayer.transform.position.y), t);
            _elapsedTime += Time.deltaTime;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.TryGetComponent<PlayerController>(out var player))
        {
            // Attaches even when the controller does not start climbing, so the centring applies
            // either way.
            _attachedPlayer = player;
            player.OnLadderEnter(this);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.TryGetComponent<PlayerController>(out var player))
        {
            DeAttachPlayer();
        }
    }

    public void DeAttachPlayer()
    {
        _attachedPlayer = null;
        _elapsedTime = 0;
    }
}
