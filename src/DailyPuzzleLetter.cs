using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tile of the daily puzzle. A locked tile never shows its letter; UnlockDummy shows it for the
/// new-word animation without unlocking it. Bump runs the tile's Wobbler.
/// </summary>
public class DailyPuzzleLetter : MonoBehaviour
{
	public Text text;

	public char letter;
	public bool isUnlocked;

	public void SetLetter(char c) {
		letter = c;
		if(isUnlocked) {
			text.text = letter.ToString();
		}
	}

	public void Lock() {
		isUnlocked = false;
		text.text = "";
	}

	public void Unlock() {
		isUnlocked = true;
		text.text = letter.ToString();
	}

	public void UnlockDummy() {
		text.text = letter.ToString();
	}

	public void Bump(float duration) {
		GetComponent<Wobbler>().Wobble(duration);
	}
}
