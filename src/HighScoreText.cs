/*
 * Shows a high score in the Text on the same GameObject, shortening large values with a B, M or K
 * suffix.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighScoreText : MonoBehaviour
{
    private Text highscore;

    void Awake ()
    {
        highscore = GetComponent<Text>(); 
        if (highscore == null) 
        {
            Debug.Log("No highscore UI text found!");
        }
    }

    public void SetHighScore(int i)
    {

            string suffix = "K";

        if (i > 1000000000)
        {
            highscore.text = (i / 1000000000.0f).ToString("F2") + "B";
        }
        else if (i > 1000000)
        {
            highscore.text = (i / 1000000.0f).ToString("F2") + "M";
        }

        else if (i > 100000)
        {
            // Integer division drops the remainder: 123456 shows as 123K, with no decimals, unlike
            // M and B.
            highscore.text = (i / 1000).ToString() + suffix;
        }
        else
        {
            highscore.text = i.ToString();
        }
    }
}
