using UnityEngine;

public class ScoreColor : MonoBehaviour {

    public Color bestColor;

    /// <summary>
    /// Marks this quad as the best-score level.
    /// </summary>
    public void Best()
    {
        GetComponent<SpriteRenderer>().color = bestColor;
    }
}
