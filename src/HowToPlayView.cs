/*
 * Runs a three-page how-to-play panel. Each time the panel is enabled it restarts at page one.
 * Forward and Back move a page counter, and SetStep turns that counter into which page object is
 * visible and how the buttons look. Forward on page three slides the panel away through its
 * ViewAnimator and tells the scene director the tutorial was seen. If an ad is running when the
 * panel is enabled, it switches itself straight back off.
 */
using UnityEngine;
using UnityEngine.UI;

public class HowToPlayView : MonoBehaviour {
    public GameObject step01;
    public GameObject step02;
    public GameObject step03;
    public Button backButton;
    public Button nextButton;
    public Text nextButtonText;

    /// <summary>
    /// Current page, 1 to 3. SetStep reads its own parameter rather than this field, so only
    /// Forward, Back and OnEnable change it.
    /// </summary>
    int step = 1;

    void OnEnable () {
        if(AdManager.instance.isRunningAd) {
            gameObject.SetActive(false);
        } else {
            step = 1;
            SetStep (step);
        }
        

    }



    public void Forward() {
        if(step == 3) {
            GetComponent<ViewAnimator> ().CloseView ();
            GameSceneDirector.instance.PlayerSawTutorial ();
        } else {
            step++;
            Mathf.Clamp(step, 1, 3);
            SetStep (step);
        }
        
    }

    public void Back() {
        step--;
        Mathf.Clamp(step, 1, 3);
        SetStep (step);
    }

    /// <summary>
    /// The parameter shadows the field. Any value outside 1–3 falls to default and draws page one.
    /// Page one makes Back non-interactable, and page three tints Next green and relabels it.
    /// </summary>
    public void SetStep(int step) {
        switch (step) {
            case 1:
                backButton.interactable = false;  
                nextButton.interactable = true;
                nextButton.image.color = backButton.image.color;
                nextButtonText.text = "NEXT";
                step01.SetActive (true);
                step02.SetActive (false);
                step03.SetActive (false);
                break;
            case 2:
                backButton.interactable = true;  
                nextButton.interactable = true;
                nextButton.image.color = backButton.image.color;
                nextButtonText.text = "NEXT";
                step01.SetActive (false);
                step02.SetActive (true);
                step03.SetActive (false);
                break;
            case 3:
                backButton.interactable = true;  
                nextButton.interactable = true;
                nextButton.image.color = Color.green;
                nextButtonText.text = "GOT IT";
                step01.SetActive (false);
                step02.SetActive (false);
                step03.SetActive (true);
                break;
            default:
                SetStep (1);
                break;
        }

    }
}
