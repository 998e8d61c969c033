/*
 * Counts discarded cards up to a limit of two, stored in PlayerPrefs, and shows the count as a
 * fill bar. The bar grows by half its original height per discard. At the limit the play icon
 * turns fully opaque, and a tap asks the ad manager for a discard video. Reset empties the bar and
 * blocks input. It then flies a joker copy of hand card 1 into the hand, saves, and enables input
 * again.
 */
using UnityEngine;
using System.Collections;

public class Discard : MonoBehaviour
{
	int maxDiscards = 2;
	float normalDuration = 1;
	float longDuration = 1;
	int[] shapeTarget = new int[] {100, 75, 50, 25, 0 };
	int discardCount = 0;

	SpriteRenderer outlineRenderer;
	public SpriteRenderer fillSprite;
	public SpriteRenderer playSprite;
	public AnimationCurve bonusCardAnimationCurve;
	Vector2 originalSize;

	void Awake() {
		outlineRenderer = GetComponent<SpriteRenderer>();
		originalSize = fillSprite.size;
	}
	void Start () {
		LoadDiscardCount();
		// A 0.01 s animation from 0 to the loaded count sets the bar's starting height almost at
		// once.
		StartCoroutine(UpdateButtonVisuals(0, discardCount, 0.01f, false));
		UpdatePlaySprite();
	}

	void LoadDiscardCount() {
		if(PlayerPrefs.HasKey(GameSceneDirector.PLAYERPREFS_ID_DISCARDEDCARDS)) {
			discardCount = PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_DISCARDEDCARDS);
		} else {
			discardCount = 0;
			PlayerPrefs.SetInt(GameSceneDirector.PLAYERPREFS_ID_DISCARDEDCARDS, 0);
		}
	}

	public int GetDiscardCount() {
		return discardCount;
	}
	
	/// <summary>
	/// True for counts below maxDiscards, which with a limit of 2 means 0 and 1.
	/// </summary>
	public bool MayDiscard() {
		if(discardCount < maxDiscards) {
			return true;
		}
		return false;
	}

	void OnMouseDown() {
		Debug.Log("Mouse down on discard");
		DiscardTapped();

	}

	public void DiscardTapped() {
		// Below the limit a tap does nothing here.
		if(discardCount == maxDiscards) {
			AdManager.instance.TryShowAd(AdPlacementID.discardVideo);
		}
	}

	public void ActuallyDiscardCard() {
		// The coroutine gets the old and new counts as arguments before discardCount is
		// incremented.
		StartCoroutine(UpdateButtonVisuals(discardCount, discardCount + 1, normalDuration, false));
		discardCount++;
	}

	void UpdatePlaySprite() {
		Color playColor = Color.white;
		playColor.a = 0.3f;

		if(discardCount == maxDiscards) {
			playSprite.color = Color.white;
		} else {
			playSprite.color = playColor;
		}
	}

	public void Reset() {
		// The stored count is cleared at once. Input stays off until the bonus-card flight started
		// at the end of the bar animation finishes.
		PlayerPrefs.SetInt(GameSceneDirector.PLAYERPREFS_ID_DISCARDEDCARDS, 0);
		GameSceneDirector.instance.AllowInput(false);
		StartCoroutine(UpdateButtonVisuals(discardCount, 0, longDuration, true));
		discardCount = 0;
	}

	public IEnumerator AnimateBonusCardToPlayerHand() {
		Card cardToAnimate = Instantiate(GameSceneDirector.instance.cardPrefab, transform.position, Quaternion.identity);
		cardToAnimate.SetCardType(CardType.Joker);
		cardToAnimate.SetCardValue(GameSceneDirector.instance.hand[1].GetCardValue());
		// Raised sorting orders keep the sprite, outline, text, joker and bomb layers stacked in
		// that order.
		cardToAnimate.sprite.sortingOrder = 100;
		cardToAnimate.outline.sortingOrder = 101;
		cardToAnimate.textRenderer.sortingOrder = 102;
		cardToAnimate.joker.sortingOrder = 103;
		cardToAnimate.bomb.sortingOrder = 104;
		cardToAnimate.SetVisible(true);

		float t = 0;
		float duration = 0.77f;
		float magnitude = 1.34f;
		while(t < duration) {
			t += Time.deltaTime;

			// Moves in a straight line from the button to hand slot 1 and adds the curve value
			// times 1.34 to y to form an arc. At the end only the card type is copied onto the
			// hand card.
			float x =  Mathf.Lerp(transform.position.x, GameSceneDirector.instance.hand[1].transform.position.x, t/duration);
			float y =  Mathf.Lerp(transform.position.y, GameSceneDirector.instance.hand[1].transform.position.y, t/duration);
			y += bonusCardAnimationCurve.Evaluate(t/duration) * magnitude;

			Vector3 position = new Vector3(x,y,0);

			cardToAnimate.transform.position = position;
			yield return null;
		}
		GameSceneDirector.instance.hand[1].SetCardType(cardToAnimate.GetCardType());
		Destroy(cardToAnimate.gameObject);
		GameSceneDirector.instance.SaveGameState();
		GameSceneDirector.instance.AllowInput(true);
	}

	public IEnumerator UpdateButtonVisuals(int i, int j, float duration, bool giveBonusCard) {
		float t = 0;
		// Height scales linearly with the count: with a limit of 2 and an original height of 1,
		// count 1 gives 0.5 and count 2 gives the full 1.
		float start = originalSize.y*i/maxDiscards;
		float end = originalSize.y*j/maxDiscards;
		while(t < duration) {
			t += Time.deltaTime;
			float y = Mathf.Lerp(start, end, t/duration);
			Vector2 newSize = new Vector2(originalSize.x, y);
			fillSprite.size = newSize;
			yield return null;
		}

		UpdatePlaySprite();

		if(giveBonusCard) {
			StartCoroutine(AnimateBonusCardToPlayerHand());
		}
	}
}
