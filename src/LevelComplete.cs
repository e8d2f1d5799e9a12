/*
 * Returns to the main menu by loading the scene named MainMenuLevel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelComplete : MonoBehaviour
{
    public void LoadMainMenu()
    {
        SceneManager.LoadScene("MainMenuLevel");
    }
}
