/*
 * Starts a new game by asking the scene director to restart it.
 */
using UnityEngine;

public class GameOverView : MonoBehaviour
{
	public void NewGame() {
		GameSceneDirector.instance.RestartGame();
	}
}
