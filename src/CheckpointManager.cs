/*
 * Keeps a respawn position for each scene in PlayerPrefs and moves the player and the main camera
 * there when the scene starts. Awake reads the saved x and y, Start applies them, and Checkpoint
 * calls SaveCheckpoint to overwrite both keys.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CheckpointManager : MonoBehaviour
{
    [SerializeField] private Transform startPosition;

    private PlayerController _player;
    
    private Vector3 _checkpointPosition;

    private string _levelName;
    private string _xPosKey;
    private string _yPosKey;
    
    private void Awake()
    {
        _player = FindObjectOfType<PlayerController>();
        _levelName = SceneManager.GetActiveScene().name;
        _xPosKey = _levelName + "_x";
        _yPosKey = _levelName + "_y";
        
        // With no saved key, each coordinate falls back to startPosition. Building the value as a
        // Vector2 sets z to 0.
        _checkpointPosition = new Vector2(PlayerPrefs.GetFloat(_xPosKey, startPosition.position.x),
            PlayerPrefs.GetFloat(_yPosKey, startPosition.position.y)); 
    }

    private void Start()
    {
        _player.transform.position = _checkpointPosition;
        // The camera keeps its own z and only takes the checkpoint's x and y.
        Camera.main.transform.position = new Vector3(_checkpointPosition.x, _checkpointPosition.y, Camera.main.transform.position.z);
    }

    public void SaveCheckpoint(Vector2 checkpointPosition)
    {
        _checkpointPosition = checkpointPosition;
        PlayerPrefs.SetFloat(_xPosKey, _checkpointPosition.x);
        PlayerPrefs.SetFloat(_yPosKey, _checkpointPosition.y);
    }
}
