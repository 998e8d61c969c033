/*
 * Provides scene-switch entry points. One loads Game directly, one flags a restart on GameManager
 * first, and one clears justBooted and stops the banner ad before loading Menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class SceneLoader : MonoBehaviour {

    

    public void LoadGame() {
        SceneManager.LoadScene ("Game");
    }

    public void LoadGameWithRestart() {
        GameManager.instance.SetRestartGame (true);
        SceneManager.LoadScene ("Game");
    }

    public void LoadMenu() {
        Debug.Log ("Loading menu.");
        GameManager.instance.justBooted = false;
        AdManager.instance.StopShowingBannerAd ();
        SceneManager.LoadScene ("Menu");
    }
}
