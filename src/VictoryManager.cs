/*
 * Hides the victory panel at start, then shows it and pauses the game by setting timeScale to
 * zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class VictoryManager : MonoBehaviour
{
    [Header("Panel Victory")]
    public GameObject victoryPanel;

    [Header("Menu screen")]
    public string mainMenuSceneName = "MainMenu";

    void Start()
    {
        if (victoryPanel != null)
        {
            victoryPanel.SetActive(false);
        }
    }

    public void ShowVictory()
    {
        if (victoryPanel != null)
        {
            victoryPanel.SetActive(true);
        }

        Time.timeScale = 0f;
    }

    public void GoToMainMenu()
    {
        // timeScale persists across scene loads, so it is reset to 1 here or the loaded scene
        // would start frozen.
        Time.timeScale = 1f;
        SceneManager.LoadScene(mainMenuSceneName);
    }

    public void RestartLevel()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
