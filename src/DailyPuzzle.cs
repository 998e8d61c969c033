/*
 * Runs a five-letter daily puzzle. A word is drawn at random from a fixed list, and its letters
 * start locked. UnlockRandomLockedLetter reveals them one at a time, and the last reveal marks the
 * puzzle solved and shows the completed view. The word, the progress, the solved flag and the save
 * date are kept in PlayerPrefs. Start loads them and picks a new word when the saved day is before
 * today or no status exists, but only once the tutorial key is present. A new word plays a
 * two-pass animation that blocks taps until it ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DailyPuzzle : MonoBehaviour
{
	/// <summary>
	/// Rebuilt from letters by UpdateLockedLetters; it holds every letter that is not yet unlocked.
	/// </summary>
	List<DailyPuzzleLetter> lockedLetters = new List<DailyPuzzleLetter>();
	string dailyWord = "";

	/// <summary>
	/// Computed as 5 minus the locked count: two letters still locked gives 3.
	/// </summary>
	public int lettersUnlocked;
	DateTime lastDayPlayed;
	public bool puzzleSolved = false;

	bool isTappable = true;
	public float newWordAnimationDuration = 2.0f;

	public DailyPuzzleLetter[] letters;
	public NotificationText notification;
	public DailyPuzzleCompletedView dailyPuzzleCompletedView;

	string[] words = new string[] {
		"arnie",
		"quarv",
		"bling",
		"boats",
		"bogey",
		"bunny",
		"cards",
		"chime",
		"dance",
		"dizzy",
		"funny",
		"hello",
		"jibby",
		"jiffy",
		"jocko",
		"zelto",
		"malta",
		"merge",
		"patsy",
		"pizza",
		"quick",
		"rodeo",
		"salsa",
		"sansa",
		"smart",
		"spain",
		"stark",
		"sunny",
		"trini",
		"waldo",
		"whizz",
		"world"
	};

	void Awake() {
		dailyPuzzleCompletedView.gameObject.SetActive(false);
	}

	void Start() {
		notification.gameObject.SetActive(false);
		LoadDailyPuzzleStatus();
		if(CheckTimeForNewPuzzle() || !PlayerPrefs.HasKey(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLESTATUS)) {
			if(PlayerPrefs.HasKey(GameSceneDirector.PLAYERPREFS_ID_TUTORIAL)) {
				NewDailyWord();
			}
		}
	}

	bool CheckTimeForNewPuzzle() {
		// lastDayPlayed holds a DateTime.Today value, so any later calendar day returns true. When
		// no date was saved, loading sets it to today, and only a missing status key then triggers
		// a new word in Start.
		if(DateTime.Today > lastDayPlayed) {
			Debug.Log("A new day, a new puzzle!");
			return true;
		}
		return false;
	}

	public void NewDailyWord() {
		// Random.Range with int bounds excludes the maximum, so indexes 0 to words.Length - 1 can
		// be picked.
		string word = words[UnityEngine.Random.Range(0, words.Length)];
		NewDailyWord(word);
	}

	/// <summary>
	/// Clears the solved flag and saves before the animation starts, so reloading mid-animation
	/// still finds the new word and today's date.
	/// </summary>
	public void NewDailyWord(string newWord) {
		dailyWord = newWord;
		SetAllLetters();
		lastDayPlayed = DateTime.Today;

		foreach(DailyPuzzleLetter letter in letters) {
			letter.Lock();
		}

		SetAllLetters();
		puzzleSolved = false;
		SaveDailyPuzzleStatus();
		StartCoroutine(NewWordAnimationPartOne());
	}

	/// <summary>
	/// Part one reveals each letter in turn with UnlockDummy and a bump. Bumps come every
	/// bumpDuration, a fifth of the total, so 0.4 s at the default 2 s, and the fifth bump lands at
	/// about 1.6 s. After a 1.5 s pause, part two locks the letters again in the same order and
	/// re-enables taps.
	/// </summary>
	IEnumerator NewWordAnimationPartOne() {
		isTappable = false;
		float t = 0;
		float bumpDuration = newWordAnimationDuration/5;
		int letterToBump = 0;
		float timeUntilNextBump = 0;

		Debug.Log("Starting new word animation");

		while(t < newWordAnimationDuration) {
			t += Time.deltaTime;
			timeUntilNextBump -= Time.deltaTime;

			// timeUntilNextBump starts at 0, so the first letter bumps on the first frame.
			if(timeUntilNextBump <= 0 && letterToBump < letters.Length) {
				Debug.Log("bumpin': " + letterToBump);
				letters[letterToBump].UnlockDummy();
				letters[letterToBump].Bump(bumpDuration);
				letterToBump++;
				timeUntilNextBump = bumpDuration;
			}
		yield return null;
		}

		yield return new WaitForSeconds(1.5f);
		StartCoroutine(NewWordAnimationPartTwo());
	}

	 IEnumerator NewWordAnimationPartTwo() {
		float t = 0;
		float bumpDuration = newWordAnimationDuration/5;
		int letterToBump = 0;
		float timeUntilNextBump = 0;

		while(t < newWordAnimationDuration) {
			t += Time.deltaTime;
			timeUntilNextBump -= Time.deltaTime;

			if(timeUntilNextBump <= 0 && letterToBump < letters.Length) {
				letters[letterToBump].Lock();
				letters[letterToBump].Bump(bumpDuration);
				letterToBump++;
				timeUntilNextBump = bumpDuration;
			}
		yield return null;
		}
		isTappable = true;
		ShowNotificationPuzzleWasReset();
	}

	public void UnlockRandomLockedLetter() {
		Debug.Log("Unlocking random letter.");
		UpdateLockedLetters();
		// With one locked letter left, that unlock solves the puzzle; more than one picks a random
		// letter; none (already solved) unlocks nothing.
		if(lockedLetters.Count > 1) {
			int index = UnityEngine.Random.Range(0, lockedLetters.Count);
			lockedLetters[index].Unlock();
		} else if(lockedLetters.Count == 1) {
			lockedLetters[0].Unlock();
			CompletePuzzle();
		}
		UpdateLockedLetters();
		SaveDailyPuzzleStatus();
	}

	void UpdateLockedLetters() {
		lockedLetters.Clear();

		foreach(DailyPuzzleLetter letter in letters) {
			if(!letter.isUnlocked) {
				lockedLetters.Add(letter);
			}
		}

		lettersUnlocked = 5 - lockedLetters.Count;
	}

	void SetAllLetters() {
		for(int i = 0; i < dailyWord.Length; i++) {
			letters[i].SetLetter(dailyWord[i]);
		}
	}

	void CompletePuzzle() {
		AnalyticsManager.instance.LogEventDailyPuzzleSolved();
		puzzleSolved = true;
		dailyPuzzleCompletedView.gameObject.SetActive(true);
	}

	public void LoadDailyPuzzleStatus() {
		dailyWord = PlayerPrefs.GetString(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLE);
		SetAllLetters();

		if(PlayerPrefs.HasKey(GameSceneDirector.PLAYERPREFS_ID_LASTDAYPLAYED)) {
			// The date is stored as the string form of DateTime.ToBinary and restored with
			// FromBinary.
			Int64 intdate = System.Convert.ToInt64(PlayerPrefs.GetString(GameSceneDirector.PLAYERPREFS_ID_LASTDAYPLAYED));
			lastDayPlayed = DateTime.FromBinary(intdate);
		} else {
			lastDayPlayed = DateTime.Today;
		}

		// Each '_' marks a locked letter and any other character an unlocked one, the format
		// SaveDailyPuzzleStatus writes. An empty string leaves the letters unchanged.
		string loadedLetters = PlayerPrefs.GetString(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLEPROGRESS);
		for(int i = 0; i < loadedLetters.Length; i++) {
			if(loadedLetters[i].Equals('_')) {
				letters[i].Lock();
			} else {
				letters[i].Unlock();
			}
		}
		UpdateLockedLetters();

		if(PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLESTATUS) == 1) {
			puzzleSolved = true;
		} else {
			puzzleSolved = false;
		}
	}

	void SaveDailyPuzzleStatus() {
		string loadedLetters = "";

		foreach(DailyPuzzleLetter letter in letters) {
			if(letter.isUnlocked) {
				loadedLetters += letter.letter.ToString();
			} else {
				loadedLetters += "_";
			}
		}
		Debug.Log("saving: " + loadedLetters);
		
		PlayerPrefs.SetInt(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLESTATUS, puzzleSolved ? 1 : 0);
		PlayerPrefs.SetString(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLEPROGRESS, loadedLetters);
		PlayerPrefs.SetString(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLE, dailyWord);
		// Stores today's date rather than lastDayPlayed, so every save marks today as played.
		PlayerPrefs.SetString(GameSceneDirector.PLAYERPREFS_ID_LASTDAYPLAYED, DateTime.Today.ToBinary().ToString());
	}

	/// <summary>
	/// Does nothing while the new-word animation runs. Otherwise it bumps the puzzle and shows a
	/// message that depends on whether it is solved.
	/// </summary>
	public void TappedPuzzle() {
		if(isTappable) {
			StartCoroutine(Bump(0.4f));
			if(puzzleSolved) {
				ShowNotificationNewPuzzleIn();
			} else {
				ShowNotificationHowItWorks();
			}
		}
	}

	public AnimationCurve tapBump;
	IEnumerator Bump(float duration) {
		float t = 0;
		Vector3 originalScale = transform.localScale;

		while(t < duration) {
			t += Time.deltaTime;
			transform.localScale = originalScale * tapBump.Evaluate(t/duration);
			yield return null;
		}
		transform.localScale = originalScale;
	}

	public void ShowNotificationHowItWorks() {
		notification.gameObject.SetActive(true);
		notification.ShowNotification("Reach 2048 to solve the daily puzzle");
	}

	public void ShowNotificationNewPuzzleIn() {
		notification.gameObject.SetActive(true);
		notification.ShowNotification("You have solved today's puzzle!");
	}

	public void ShowNotificationPuzzleWasReset() {
		notification.gameObject.SetActive(true);
		notification.ShowNotification("Your Daily Puzzle is ready!");
	}
}
