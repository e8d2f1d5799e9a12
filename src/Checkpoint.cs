/*
 * Trigger that, on its first touch by an object carrying PlayerScore, saves its own position as
 * the level's respawn point and stores its activated flag in PlayerPrefs under the object's name.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    private bool activated;

    private void Start()
    {
        // Reading the flag at Start keeps a checkpoint that was used earlier from saving again
        // after a reload.
        activated = PlayerPrefs.GetInt(gameObject.name, 0) == 1;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(!other.TryGetComponent<PlayerScore>(out var player)) return;
        if(activated) return;
        FindObjectOfType<CheckpointManager>().SaveCheckpoint(transform.position);
        PlayerPrefs.SetInt(gameObject.name, 1);
        activated = true;
    }
}
