/*
 * Menu buttons free the cursor and unpause time; StartGame sends tutorial finishers to level 2 and
 * everyone else to level 1.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    private void Awake()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        Time.timeScale = 1f;
    }
    public void StartGame()
    {
        Time.timeScale = 1f;

        if(PlayerPrefs.GetInt("TutorialComplete",0) == 1)
        {
            // DeleteAll wipes saved progress, including the golem flag, and then only the tutorial
            // flag is restored.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("TutorialComplete", 1);
            GameManager.instance.SwitchToLevel(2);
        }
        else GameManager.instance.SwitchToLevel(1);
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
