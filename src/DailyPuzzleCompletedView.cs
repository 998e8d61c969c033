/*
 * Blocks game input for as long as this view stays active.
 */
using UnityEngine;

public class DailyPuzzleCompletedView : MonoBehaviour
{
	void OnEnable() {
		GameSceneDirector.instance.AllowInput(false);
	}

	void OnDisable() {
		GameSceneDirector.instance.AllowInput(true);
	}
}
