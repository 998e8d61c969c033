/*
 * Runs a five-step guided tutorial as a singleton, showing one step object at a time. A sixth
 * state re-enables input, shows the real canvas and records the tutorial as seen. Steps 1 and 5
 * advance on a touch or Space. Steps 2 to 4 advance through StepCompleted, which InputController
 * calls after a card is dropped on column 0, and step 4 needs four such drops. Steps lock or
 * unlock input on the scene director, and steps two to four set nextCardValue.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {

    public static Tutorial instance;

    public Canvas realCanvas;
    public EmptyCardSlots emptyCardSlots;

    public Transform cardToDisplay;
    public GameObject step01;
    public GameObject step02;
    public GameObject step03;
    public GameObject step04;
    public GameObject step05;

    int tutorialStep = 1;
    /// <summary>
    /// The value the tutorial wants next; steps two, three and four set it to 8, 4 and 2.
    /// </summary>
    public int nextCardValue = 8;
    int dropsRequiredOnStep4 = 4;
    int dropsOnStep4;

    public TutorialFinger finger;
    public bool isDragging;
    public float highlightCardZposition = -5f;

    /// <summary>
    /// The first instance claims the static reference, and any later copy destroys its own
    /// GameObject.
    /// </summary>
    void Awake () {
        if (instance == null) {
            instance = this;
        } else {
            Destroy (gameObject);
        }
    }

    // Use this for initialization
    void Start () {
        realCanvas.gameObject.SetActive(false);
        ShowTutorialStep (); 
    }
	
	// Update is called once per frame
	void Update () {

		// Detects clicks

        if ((Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Began) || Input.GetKeyDown (KeyCode.Space)) {
            // Other steps ignore taps and advance only through card drops.
            if (tutorialStep == 1 || tutorialStep == 5) {
                StepCompleted ();
            }
		}
	}

    public void StepCompleted () {
        // On step 4, drops one to three only add to the count, and the fourth moves on to step 5.
        if(tutorialStep == 4) {
            dropsOnStep4++;
            if (dropsOnStep4 < dropsRequiredOnStep4) {
                return;
            }
        }

        tutorialStep++;
        ShowTutorialStep ();
    }

	void ShowTutorialStep() {

        switch (tutorialStep) {
            case 1: 
                ShowStepOne ();
                break;
            case 2:
                ShowStepTwo ();
                break;
            case 3:
                ShowStepThree ();
                break;
            case 4:
                ShowStepFour ();
                break;
            case 5:
                ShowStepFive ();
                break;
            case 6:
                TutorialCompleted ();
                break;
            default:
                ShowStepOne ();
                break;
        }
    }

    void ShowStepOne () {
        GameSceneDirector.instance.AllowInput (false);
        step01.SetActive(true);
        step02.SetActive(false);
        step03.SetActive(false);
        step04.SetActive(false);
        step05.SetActive(false);
        HideFinger ();
    }

    void ShowStepTwo () {
        GameSceneDirector.instance.AllowInput (true);
        step01.SetActive(false);
        step02.SetActive(true);
        step03.SetActive(false);
        step04.SetActive(false);
        step05.SetActive(false);
        ShowFinger ();

        // Pulls the first empty slot to z −4.9, just behind the hand card's −5 with the default
        // value, and tints it as highlighted.
        Vector3 highlightPosition = emptyCardSlots.slot01.gameObject.transform.position;
        highlightPosition.z = highlightCardZposition + .1f;
        emptyCardSlots.slot01.gameObject.transform.position = highlightPosition;
        emptyCardSlots.slot01.color = emptyCardSlots.highlightcolor;

        Vector3 playerHandPosition = GameSceneDirector.instance.hand[1].transform.position;
        playerHandPosition.z = highlightCardZposition;
        GameSceneDirector.instance.hand[1].transform.position = playerHandPosition;

        nextCardValue = 8;
    }

    void ShowStepThree () {
        step01.SetActive(false);
        step02.SetActive(false);
        step03.SetActive(true);
        step04.SetActive(false);
        step05.SetActive(false);
        ShowFinger ();

        // Undoes the step-two highlight by giving slot01 slot02's z and colour.
        Vector3 highlightPosition = emptyCardSlots.slot01.gameObject.transform.position;
        highlightPosition.z = emptyCardSlots.slot02.gameObject.transform.position.z;
        emptyCardSlots.slot01.gameObject.transform.position = highlightPosition;
        emptyCardSlots.slot01.color = emptyCardSlots.slot02.color;

		// This adds to the card's current z instead of setting it, so with the default a card at z
		// 0 ends at −5.
		GameSceneDirector.instance.hand[1].transform.position += new Vector3(0f, 0f, highlightCardZposition);

        nextCardValue = 4;
    }

    void ShowStepFour() {
        step01.SetActive(false);
        step02.SetActive(false);
        step03.SetActive(false);
        step04.SetActive(true);
        step05.SetActive(false);

        nextCardValue = 2;
    }

    void ShowStepFive() {
        step01.SetActive(false);
        step02.SetActive(false);
        step03.SetActive(false);
        step04.SetActive(false);
        step05.SetActive(true);

        // Step five blocks drag input again, leaving only the tap in Update to finish the
        // tutorial.
        HideFinger ();
        GameSceneDirector.instance.AllowInput(false);
    }

    public void HideFinger () {
        finger.gameObject.SetActive (false);
    }

    public void ShowFinger () {
        finger.gameObject.SetActive (true);
    }

    void TutorialCompleted() {
        GameSceneDirector.instance.AllowInput(true);
        realCanvas.gameObject.SetActive(true);
        GameSceneDirector.instance.PlayerSawTutorial();
    }


}
