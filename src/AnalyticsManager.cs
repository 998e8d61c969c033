using UnityEngine;

/// <summary>
/// Persistent singleton like GameManager. No analytics service is named, so each event is reported by
/// name to the log.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
	public static AnalyticsManager instance;

	void Awake() {
		if(instance == null) {
			instance = this;
		} else {
			Destroy(gameObject);
		}
		DontDestroyOnLoad(this);
	}

	public void LogEventTutorialCompleted() {
		LogEvent("tutorial_completed");
	}

	public void LogEvent2048() {
		LogEvent("reached_2048");
	}

	public void LogEventDailyPuzzleSolved() {
		LogEvent("daily_puzzle_solved");
	}

	void LogEvent(string eventName) {
		Debug.Log("Analytics event: " + eventName);
	}
}
