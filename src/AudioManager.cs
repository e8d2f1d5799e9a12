/*
 * Eases the mixer's music and SFX pitch down while the game-wide TimeScale is below 1, and back up
 * to normal once it returns to 1. Each branch advances its own timer at twice real time and zeroes
 * the other, so every change of state restarts its ramp, which takes about half a second.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    [SerializeField] private AudioMixer audioMixer;

    private GameManager _gameManager;

    private float _soundSlowTimer;
    private float _soundRegularTimer;
    
    private void Start()
    {
        _gameManager = GameManager.instance;
    }

    private void Update()
    {
        if (_gameManager.TimeScale < 1)
        {
            _soundSlowTimer += 2 * Time.deltaTime;
            _soundRegularTimer = 0;
            // Lerp clamps t at 1, so the pitch holds at 0.5 for music and 0.85 for SFX; after 0.25
            // s the timer is 0.5, giving a music pitch of 0.75.
            audioMixer.SetFloat("MusicPitch", Mathf.Lerp(1, 0.5f, _soundSlowTimer));   
            audioMixer.SetFloat("SFXPitch", Mathf.Lerp(1, 0.85f, _soundSlowTimer));   
        }
        else
        {
            _soundSlowTimer = 0;
            _soundRegularTimer += 2 * Time.deltaTime;
            audioMixer.SetFloat("MusicPitch", Mathf.Lerp(0.5f, 1, _soundRegularTimer));   
            audioMixer.SetFloat("SFXPitch", Mathf.Lerp(0.85f, 1, _soundRegularTimer));
        }
    }
}
