/*
 * Animates a pointing finger on the canvas from the hand card to a destination sprite, in a loop.
 * It waits one second, glides for two, holds for one, then stays invisible for one before starting
 * over. Points are converted from world to screen coordinates and divided by the canvas scale
 * factor to match anchoredPosition units. It switches itself off while Tutorial.isDragging is set,
 * and re-enabling restarts the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialFinger : MonoBehaviour {

    public Canvas canvas;
    Vector2 screenOrigin;
    public Transform destination;

    RectTransform rt;
    Image image;

    public Coroutine fingerAnimation;

    private void Awake() {
        rt = GetComponent<RectTransform> ();
        image = GetComponent<Image> ();
    }

    private void OnEnable() {

        if (fingerAnimation != null) {
            StopCoroutine (fingerAnimation);
        }
        fingerAnimation = StartCoroutine (AnimateFinger ());

    }

    void Start() {
        
        // The start point is read once, from the centre of the hand card sprite's bounds, so later
        // moves of that card do not change it.
        screenOrigin = Camera.main.WorldToScreenPoint (GameSceneDirector.instance.hand[1].GetComponent<Card> ().sprite.transform.GetComponent<SpriteRenderer> ().bounds.center) / canvas.scaleFactor;
        fingerAnimation = StartCoroutine (AnimateFinger ());
        
    }

    public void Hide (bool hide) {
        Color white = Color.white;
        if (hide) {
            white.a = 0f;
            image.color = white;
        } else {
            image.color = white;
        }
    }

    IEnumerator AnimateFinger () {
        Vector2 screenDestination = Camera.main.WorldToScreenPoint (destination.GetComponent<SpriteRenderer> ().bounds.center) / canvas.scaleFactor;
        // The end point sits 50 canvas units below the destination's centre.
        screenDestination -= new Vector2 (0, 50f);
        rt.anchoredPosition = screenOrigin;

        Hide (false);

        float t = 0f;
        float duration = 2;
        float pause = 1;
        yield return new WaitForSeconds(pause);
        while(t < duration) {
            t += Time.deltaTime;
            Vector2 position;
            position.x = Mathf.Lerp(screenOrigin.x, screenDestination.x, t / duration);
            position.y = Mathf.Lerp (screenOrigin.y, screenDestination.y, t / duration);

            rt.anchoredPosition = position;
            yield return null;
        }

        rt.anchoredPosition = screenDestination;
        yield return new WaitForSeconds(pause);
        Hide (true);
        yield return new WaitForSeconds(pause);
        // Each pass starts a fresh coroutine at its end, and deactivating the GameObject stops
        // them all.
        StartCoroutine (AnimateFinger ());
    }


    void Update() {
        if (Tutorial.instance.isDragging) {
            gameObject.SetActive (false);
        }
    }
}
