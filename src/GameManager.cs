/*
 * Singleton that persists across scenes and holds the game's own TimeScale, which is separate from
 * Unity's Time.timeScale. AudioManager, MovingPlatform and InGameUIManager read it to react to
 * slow time. It also switches scenes by firing a fade trigger and loading after a delay. Keys 1
 * and 0 load those build indices, and a player death reloads the current scene.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    [SerializeField] private AudioMixer audioMixer;
    [SerializeField] private Animator levelSwitchAnimator;
    
    public static GameManager instance { get; private set; }
    
    private void Awake()
    {
        // The first instance survives scene loads. Any copy that arrives with a later scene
        // destroys itself, so only one remains.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            return;
        }
        
        Destroy(gameObject);
    }

    private void Start()
    {
        TimeScale = 1f;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            SwitchToLevel(1);
        }

        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            SwitchToLevel(0);
        }
            
    }

    public float TimeScale { get; private set; }

    public void OnPlayerDeath()
    {
        // Waits half a second before reloading the active scene and resets slow time right away.
        this.Invoke(() => SwitchToLevel(SceneManager.GetActiveScene().buildIndex), 0.5f);
        TimeScale = 1f;
    }

    public void InvertTime()
    {
        // Toggles between 1 and 0.5; any value other than 1 goes to 1.
        TimeScale = TimeScale == 1 ? .5f : 1f;
    }

    public void ResetProgress()
    {
        PlayerPrefs.DeleteAll();
    }

    public void SwitchToLevel(int levelIndex)
    {
        // Unity's own time scale is reset so the fade and the delayed load run at normal speed.
        Time.timeScale = 1;
        levelSwitchAnimator.SetTrigger("FadeOut");
        // The delay is the length of animator layer 0's current state, read at the moment of the
        // call.
        this.Invoke(() => SceneManager.LoadScene(levelIndex), levelSwitchAnimator.GetCurrentAnimatorStateInfo(0).length);
    }
}
