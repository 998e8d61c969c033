/*
 * Shows up to five stars, with the count loaded from PlayerPrefs in Awake and saved again on every
 * SetStars. AddStar lights one more until all five are lit.
 */
using UnityEngine;
using UnityEngine.UI;

public class Stars : MonoBehaviour {

    public Image[] stars = new Image[numStars];
    int starsActive;

    const int numStars = 5;

    private void Awake() {
        starsActive = PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_STARS);
        SetStars (starsActive);
    }

    public void AddStar () {
        if(starsActive < numStars) {
            starsActive++;
            SetStars (starsActive);
        } else {
            Debug.Log ("Already unlocked all stars");
        }
    }

    /// <summary>
    /// Every star is first dimmed to 15% alpha, then the first s are set to opaque white.
    /// </summary>
    public void SetStars (int s) {
        PlayerPrefs.SetInt (GameSceneDirector.PLAYERPREFS_ID_STARS, starsActive);
        Color inactive = new Color(1f, 1f, 1f, .15f);

        for (int i = 0; i < numStars; i++) {
            stars[i].color = inactive;
        }

        for (int i = 0; i < s; i++) {
            stars[i].color = Color.white;
        }
    }
}
