/*
 * Sets the main camera's orthographic size once at scene start and moves UI elements to suit one
 * of three layouts chosen by aspect ratio: very tall or very wide screens, tablet ratios near 0.75
 * or 1.33, and all others. It then copies the discard button's position and scale into slot 4 of
 * the input controller's highlight rectangles.
 */
using UnityEngine;

public class CameraBehaviour : MonoBehaviour
{
	public GameObject discardbutton;
	public GameObject topbar;
	// Use this for initialization
	void Start () {
		
		// Aspect is width divided by height, so 1080x2160 gives 0.5 and takes this branch.
		if(Camera.main.aspect <= 0.5f || Camera.main.aspect >= 2.0f) {
			Camera.main.orthographicSize = 5.6f;
			Debug.Log(Camera.main.aspect);
			discardbutton.transform.position = new Vector3(1.85f, -3.2f, 0);
			RectTransform tp = topbar.GetComponent<RectTransform>();
			Vector2 pos = tp.anchoredPosition;
			pos.y -= 100;
			tp.anchoredPosition = pos;
		} else if(
			(Camera.main.aspect >= 0.74f && Camera.main.aspect <= 0.76f) ||
			(Camera.main.aspect >= 1.32f && Camera.main.aspect <= 1.34f)
			) {
			Debug.Log("Tablet aspect ratio");
			RectTransform t = topbar.GetComponent<RectTransform>();
			Vector2 pos = t.anchoredPosition;
			pos.y += 15;
			t.anchoredPosition = pos;
			t.localScale = t.localScale * 0.9f;
			Camera.main.orthographicSize = 5;

		} else {
			Camera.main.orthographicSize = 5;
		}
		GameSceneDirector.instance.inputController.currentHighlightRects[4] = new Rect(discardbutton.transform.position.x, discardbutton.transform.position.y, discardbutton.transform.localScale.x, discardbutton.transform.localScale.y);
	}
}
