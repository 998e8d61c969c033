/*
 * Keeps one instance across scene loads and owns the global mute state. That state is stored in
 * PlayerPrefs as 1 or 0 and applied by pausing the AudioListener. It also holds a restart flag and
 * a banner-ad flag for other code to read.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
	// singleton
	public static GameManager instance;

	// playerprefs keys
	public static string PLAYERPREFS_ID_AUDIO_ENABLED = "PLAYERPREFS_ID_AUDIO_ENABLED";

	public float audiovolume;
	public bool audioEnabled = true;
	public bool justBooted = true;
	public bool pleaseRestartGame = false;

	[HideInInspector]
	public bool isShowingBannerAd;

	void Awake()
	{
		// A later instance destroys its own GameObject, so the first one stays the shared
		// instance.
		if(instance == null) {
			instance = this;
		} else {
			Destroy(gameObject);
		}
		DontDestroyOnLoad(this);


		// Read once on startup and applied to the listener; a missing or unknown stored value
		// counts as enabled.
		audioEnabled = GetAudioEnabledStatus();
		AudioListener.pause = !audioEnabled;
	}

	/// <summary>
	/// Flips the flag, and the mute or unmute call stores the new state right away.
	/// </summary>
	public void ToggleAudio() {
		audioEnabled = !audioEnabled;
		Debug.Log("Sound is: "+audioEnabled);
		if(audioEnabled){
			UnMuteAudio();
		} else {
			MuteAudio();
		}
	}

	public void SetRestartGame(bool restart) {
		pleaseRestartGame = restart;
	}

	public bool GetRestartGame() {
		return pleaseRestartGame;
	}
	
	void MuteAudio() {
		AudioListener.pause = true;
		PlayerPrefs.SetInt(PLAYERPREFS_ID_AUDIO_ENABLED, 0);
	}

	void UnMuteAudio() {
		AudioListener.pause = false;
		PlayerPrefs.SetInt(PLAYERPREFS_ID_AUDIO_ENABLED, 1);
	}

	/// <summary>
	/// Any stored value other than 0 or 1 is treated as enabled.
	/// </summary>
	public bool GetAudioEnabledStatus() {
		if(PlayerPrefs.HasKey(PLAYERPREFS_ID_AUDIO_ENABLED)) {
			int status = PlayerPrefs.GetInt(PLAYERPREFS_ID_AUDIO_ENABLED);
			if(status == 0) {
				return false;
			} else if(status == 1) {
				return true;
			}
		}
		return true;
	}
}
