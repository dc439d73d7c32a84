using UnityEngine;

public class MenuManager : MonoBehaviour {

    public static MenuManager Instance { get; private set; }

    public TextMesh scoreText;
    public GameObject gameOverPanel;
    private int score;

    public int highScore
    {
        get { return PlayerPrefs.GetInt("highScore"); }
    }

    void Awake()
    {
        Instance = this;
    }

    public void UpdateScore()
    {
        UpdateScore(score + 1);
    }

    public void UpdateScore(int score)
    {
        this.score = score;
        scoreText.text = score.ToString();
    }

    /// <summary>
    /// Shows the game-over panel and keeps the run's score when it beats the high score.
    /// </summary>
    public void gameOver()
    {
        if (score > highScore)
        {
            PlayerPrefs.SetInt("highScore", score);
        }
        gameOverPanel.SetActive(true);
    }
}
