using UnityEngine;
using System.Collections;

/// <summary>
/// Scales the object over a curve and back, as Card.Wobble does.
/// </summary>
public class Wobbler : MonoBehaviour
{
	public AnimationCurve wobble;
	public float duration = 0.4f;

	public void Wobble() {
		Wobble(duration);
	}

	public void Wobble(float duration) {
		StartCoroutine(WobbleAnimation(duration));
	}

	IEnumerator WobbleAnimation(float duration) {
		float t = 0;
		Vector3 originalScale = transform.localScale;

		while(t < duration) {
			t += Time.deltaTime;
			transform.localScale = originalScale * wobble.Evaluate(t/duration);
			yield return null;
		}
		transform.localScale = originalScale;
	}
}
