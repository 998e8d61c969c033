/*
 * Shows a one-shot message that slides into place and fades out over 3.92 seconds, then
 * deactivates itself. Calling ShowNotification again mid-animation restarts the animation with the
 * new text. The GameObject must be active before the call, because Unity can't start a coroutine
 * on an inactive object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationText : MonoBehaviour {

    public AnimationCurve animationCurve;
    public Text message;
    public Image image;
    RectTransform rt;
    Color originalMessageColor;
    Color originalBackgroundColor;
    Coroutine currentAnimation;
    public float verticalShift = 40;
    Vector2 origin;
    float duration = 3.92f;

    void Awake () {
        rt = GetComponent<RectTransform> ();
        origin = rt.anchoredPosition;
        originalMessageColor = message.color;
        originalBackgroundColor = image.color;
    }

    public void ShowNotification(string toDisplay) {
        if(currentAnimation != null) {
            StopCoroutine (currentAnimation);
        }
        message.text = toDisplay;
        currentAnimation = StartCoroutine (Animate ());
    }

    public IEnumerator Animate() {
        float t = 0f;
        while(t < duration) {
            t += Time.deltaTime;

            Vector2 targetPos;
            // The offset is verticalShift − verticalShift × curve. With verticalShift 40, the text
            // starts 40 units below origin at curve 0 and reaches origin at curve 1.
            targetPos = origin - new Vector2 (0, verticalShift - verticalShift * animationCurve.Evaluate (t / duration));

            rt.anchoredPosition = targetPos;

            Color messageColor = originalMessageColor;
            messageColor.a = Mathf.Lerp (1f, 0, t / duration);
            message.color = messageColor;

            Color backgroundColor = originalBackgroundColor;
            // The background fades from its own starting alpha rather than from 1.
            backgroundColor.a = Mathf.Lerp (originalBackgroundColor.a, 0, t / duration);
            image.color = backgroundColor;

            yield return null;
        }

        rt.anchoredPosition = origin;
        gameObject.SetActive (false);
    }

}
