/*
 * Represents one numbered tile on the board and drives chains of merges. MergeWithCard slides this
 * card onto another card, and that card doubles its value and wobbles. After the wobble it reports
 * a win at 2048, merges on with the card below it, or ends the sequence. matchStep passes from
 * card to card and rises by one per merge, which selects the sound played. Every value change
 * recolors the sprite through the shared director.
 */
using UnityEngine;
using System.Collections;

public class Card : MonoBehaviour
{
	public bool visible = false;

	CardType cardType = CardType.Normal;
	int cardValue = 0;

	public SpriteRenderer sprite;
	public SpriteRenderer outline;
	public SpriteRenderer joker;
	public SpriteRenderer bomb;
	public SpriteRenderer dropShadow;

	public TextMesh textMesh;
	public Renderer textRenderer;

	public AnimationCurve disappearX;
	public AnimationCurve disappearY;

	public AnimationCurve wobble;

	public Vector2 coordinate;

	Color defaultTextColor;

	public int matchStep;

	/// <summary>
	/// Reset gives the card a random value, and the value from the new-card generator then replaces
	/// it. The outline takes the camera's background color at full alpha.
	/// </summary>
	void Awake() {
		textRenderer = textMesh.GetComponent<Renderer>();
		defaultTextColor = textMesh.color;
		dropShadow.gameObject.SetActive(false);
		Reset();
		outline.color = new Color(Camera.main.backgroundColor.r, Camera.main.backgroundColor.g, Camera.main.backgroundColor.b, 1);
		SetCardValue(GameSceneDirector.instance.GetRandomCardValueForNewCard());
	}

	public void Reset() {
		SetVisible(false);
		SetCardType(CardType.Normal);
		SetCardValue(GameSceneDirector.instance.GetRandomCardValue());
		joker.gameObject.SetActive(false);
		bomb.gameObject.SetActive(false);
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	public void DoubleCardValue() {
		SetCardValue(2 * cardValue);
	}

	public void SetCardValue(int i) {
		cardValue = i;
		SetColor(GameSceneDirector.instance.GetColorForCardValue(i));
		textMesh.text = i.ToString();

		// Only the 2048 tile gets white text; other values return to the text color captured in
		// Awake.
		if(i == 2048) {
			textMesh.color = Color.white;
		} else {
			textMesh.color = defaultTextColor;
		}
	}

	public int GetCardValue() {
		return cardValue;
	}

	public void SetColor(Color color) {
		sprite.color = color;
	}

	public void SetVisible(bool b) {
		visible = b;
		gameObject.SetActive(b);
	}

	public CardType GetCardType() {
		return cardType;
	}

	public void SetCardType(CardType t) {
		cardType = t;

		switch(t) {
			case CardType.Bomb:
				bomb.gameObject.SetActive(true);
				joker.gameObject.SetActive(false);
				textMesh.gameObject.SetActive(false);
				break;
			case CardType.Joker:
				bomb.gameObject.SetActive(false);
				joker.gameObject.SetActive(true);
				textMesh.gameObject.SetActive(false);
				break;
			case CardType.Normal:
				bomb.gameObject.SetActive(false);
				joker.gameObject.SetActive(false);
				textMesh.gameObject.SetActive(true);
				break;
		}
	}

	public void MergeWithCard(Card c, int step) {
		matchStep = step;
		GameSceneDirector.instance.PlaySound(matchStep);
		StartCoroutine(MoveOnTopOfCard(c, 0.07f));
	}

	/// <summary>
	/// Moves only along y and keeps this card's x and z. On the last frame t/duration can pass 1,
	/// which Mathf.Lerp clamps. Afterwards the card hides itself and returns to its start position.
	/// </summary>
	IEnumerator MoveOnTopOfCard(Card c, float duration) {
		float t = 0; 
		Vector3 startPos = transform.localPosition;
		Vector3 endPos = c.transform.localPosition;

		while(t < duration) {
			t += Time.deltaTime;
			Vector3 newPos = startPos;
			newPos.y = Mathf.Lerp(startPos.y, endPos.y, t/duration);
			transform.localPosition = newPos;
			yield return null;
		}
		c.DoubleCardValue();
		c.Wobble(0.1f);

		// The target carries on the chain one step later: a chain started at step 0 plays sound 0,
		// and the next merge from the target plays sound 1.
		c.matchStep = matchStep + 1;
		SetVisible(false);
		transform.localPosition = startPos;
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

		if(cardValue == 2048) {
			GameSceneDirector.instance.Win(this);
		} else {
			TryContinueMerge();
		}
	}

	void TryContinueMerge() {
		if(coordinate.y > 0) {
			// Looks at the card one row lower in the same column; a card in row 0 has nothing
			// below it, so its chain ends.
			Card c = GameSceneDirector.instance.cards[(int)coordinate.x, (int)coordinate.y - 1];

			if(cardValue == c.GetCardValue()) {
				MergeWithCard(c, matchStep);
			} else {
				MergeSequenceEnded();
			}
		} else {
			MergeSequenceEnded();
		}
	}

	/// <summary>
	/// Clears the controller's match flag, enables this card's column again, refreshes the
	/// highlight rectangles and saves the game.
	/// </summary>
	void MergeSequenceEnded() {
		GameSceneDirector.instance.inputController.matchedFound = false;
		GameSceneDirector.instance.EnableColumn((int)coordinate.x);
		GameSceneDirector.instance.inputController.UpdateHighlightRects();
		GameSceneDirector.instance.SaveGameState();
	}

	/// <summary>
	/// Scales x and y separately along two curves, then returns the card to its hidden, normal,
	/// random-valued state.
	/// </summary>
	IEnumerator DisappearAnimation(float duration) {
		float t = 0;
		Vector3 newScale = transform.localScale;
		while(t < duration) {
			t += Time.deltaTime;

			newScale.x = disappearX.Evaluate(t/duration);
			newScale.y = disappearY.Evaluate(t/duration);
			transform.localScale = newScale;

			yield return null;
		}
		Reset();
	}
}
