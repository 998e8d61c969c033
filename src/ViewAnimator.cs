/*
 * Slides a panel up from one canvas height below into view on enable, and back down on CloseView.
 * A black overlay fades between 0 and 35% alpha over the same 0.8614 seconds each way. Scene input
 * is blocked from the moment the panel is enabled until the exit animation ends and the object is
 * deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ViewAnimator : MonoBehaviour {
    public AnimationCurve animationCurve;
    public RectTransform view;
    public Image blackOverlay;
    float blackOverlayOpacity = .35f;
    float shift;
    float duration = .8614f;
    Vector2 desiredPositionOnScreen = Vector2.zero;

    void Start () {
        shift = GameSceneDirector.instance.canvasRectTransform.rect.height;
    }

    /// <summary>
    /// shift is also read here because OnEnable runs before Start on the first activation.
    /// </summary>
    void OnEnable () {
        shift = GameSceneDirector.instance.canvasRectTransform.rect.height;
        GameSceneDirector.instance.AllowInput (false);
        desiredPositionOnScreen = Vector2.zero;
        StartCoroutine (AnimateIn ());
    }

    public void CloseView () {
        StartCoroutine (AnimateOut ());
    }

    IEnumerator AnimateIn () {
        float t = 0f;
        view.anchoredPosition = desiredPositionOnScreen - new Vector2 (0, shift);
        while (t < duration) {
            t += Time.deltaTime;

            Vector2 targetPos;
            // With shift 1920 and the curve at 0.5, the panel sits 960 units below its target; at
            // curve 1 it is on target.
            targetPos = desiredPositionOnScreen - new Vector2 (0, shift - shift * animationCurve.Evaluate(t / duration));

            view.anchoredPosition = targetPos;

            Color c = Color.black;
            c.a = Mathf.Lerp(0, blackOverlayOpacity, t / duration);
            blackOverlay.color = c;

            yield return null;
        }
        view.anchoredPosition = desiredPositionOnScreen;
    }

    IEnumerator AnimateOut() {
        float t = 0f;
        
        while (t < duration) {
            t += Time.deltaTime;

            Vector2 targetPos;
            // This mirrors AnimateIn: curve 0 leaves the panel on target, and curve 1 puts it a
            // full shift below.
            targetPos = desiredPositionOnScreen - new Vector2 (0, shift * animationCurve.Evaluate (t / duration));

            view.anchoredPosition = targetPos;

            Color c = Color.black;
            c.a = Mathf.Lerp(blackOverlayOpacity, 0, t / duration);
            blackOverlay.color = c;

            yield return null;
        }

        view.anchoredPosition = desiredPositionOnScreen - new Vector2 (0, shift);
        gameObject.SetActive (false);
        GameSceneDirector.instance.AllowInput (true);
    }

}
