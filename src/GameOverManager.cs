using UnityEngine;

public class GameOverManager : MonoBehaviour
{
    [Header("Panel Game Over")]
    public GameObject gameOverPanel;

    void Start()
    {
        if (gameOverPanel != null)
        {
            gameOverPanel.SetActive(false);
        }
    }

    // PlayerStats calls this one second after the player dies.
    public void ShowGameOver()
    {
        if (gameOverPanel != null)
        {
            gameOverPanel.SetActive(true);
        }
    }
}
