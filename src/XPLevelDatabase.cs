using UnityEngine;

public class XPLevelDatabase : MonoBehaviour
{
	// set in the editor: the XP needed to level up from level 1, 2, 3...
	public int[] xpRequiredPerLevel;

	/// <summary>
	/// A level past the table takes its last entry.
	/// </summary>
	public int GetXpRequiredToLevelUpFromLevel(int level) {
		return xpRequiredPerLevel[Mathf.Clamp(level - 1, 0, xpRequiredPerLevel.Length - 1)];
	}
}
