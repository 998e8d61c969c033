using UnityEngine;

public class NewGameButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Hidden on the first menu shown after launch; LoadMenu clears justBooted.
        if (GameManager.instance.justBooted) {
            gameObject.SetActive (false);
        }
	}

}
