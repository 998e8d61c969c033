/*
 * Tracks the player's level and XP, restores both from PlayerPrefs in Awake and shows the XP as
 * the fill bar's horizontal scale. GiveXP saves XP at once, and Update checks every frame whether
 * XP has passed what the current level needs. The level itself is written only by SaveProgress.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelProgressBar : MonoBehaviour {

    public Text currentLevelText;
    public Text nextLevelText;

    public GameObject progressBar;
    public GameObject backgroundBar;
    XPLevelDatabase leveldatabase;

    RectTransform progressBarRect;

    public int currentLevel;
    int currentXP;

    void Awake() {
        leveldatabase = GetComponent<XPLevelDatabase>();
        progressBarRect = progressBar.GetComponent<RectTransform> ();

        // A stored 0, which is also what a missing key returns, means level 1.
        if (PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_LEVEL) != 0) {
            currentLevel = PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_LEVEL);
        } else {
            currentLevel = 1;
        }

        if(PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_XP) != 0) {
            currentXP = PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_XP);
        } else {
            currentXP = 0;
        }
    }

	// Use this for initialization
	void Start () {
        
        currentLevelText.text = currentLevel.ToString();
        nextLevelText.text = (currentLevel + 1).ToString();
        UpdateProgressBar ();
    }

    public void GiveXP(int amount) {
        currentXP += amount;
        PlayerPrefs.SetInt(GameSceneDirector.PLAYERPREFS_ID_XP, currentXP);
    }
	
	// Update is called once per frame
	void Update () {

        // The test is strictly greater, so at exactly the required amount the bar shows full and
        // no level-up happens. Only one level is gained per frame, so a large grant climbs one
        // level per frame.
        if(currentXP > leveldatabase.GetXpRequiredToLevelUpFromLevel (currentLevel)) {
            LevelUp ();
        } else {
            UpdateProgressBar ();
        }	
	}

    void UpdateProgressBar () {
        float scale = (float)currentXP / leveldatabase.GetXpRequiredToLevelUpFromLevel (currentLevel);
        progressBarRect.localScale = new Vector3(scale, 1, 0);
    }

    public void LevelUp() {
        // Excess XP carries over: with 100 required at level 3, 130 XP becomes level 4 with 30 XP.
        currentXP -= leveldatabase.GetXpRequiredToLevelUpFromLevel (currentLevel);
        currentLevel++;

        currentLevelText.text = currentLevel.ToString();
        nextLevelText.text = (currentLevel + 1).ToString();

        Debug.Log ("Level up!");
        GetComponent<Wobbler> ().Wobble ();
    }

    public void SaveProgress () {
        PlayerPrefs.SetInt (GameSceneDirector.PLAYERPREFS_ID_LEVEL, currentLevel);
        PlayerPrefs.SetInt (GameSceneDirector.PLAYERPREFS_ID_XP, currentXP);
    }

}
