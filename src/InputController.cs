/*
 * Drives the draggable hand card. While the card is dragged, it follows the pointer, its overlap
 * with each target rectangle is measured, and the shared highlight moves onto the best target. On
 * release, the last hovered slot, the overlap and tutorial mode decide whether the card drops on a
 * column, is discarded or animates back to the hand. The target rectangles come from
 * UpdateHighlightRects, which must run again whenever the columns' bottom cards move. After
 * idleTimeout seconds without interaction outside tutorial mode, Idle bobs the card.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InputController : MonoBehaviour {

    public float movespeed = 100f;
    public bool matchedFound;
    int currentSlotHoveredOver;
    Vector3 anchorScale;
    Transform highlight;
    Transform cardTransform;
    Vector2 horizontal;
    Vector2 vertical;
    AudioSource soundsource;
    float maxIntersectArea;
    float timeSinceLastUserInteraction;
    Rect cardRect;
    Vector3 moveTowards;
    float cardMovementBackToPileDuration = .1f;
    float idleTimeout = 2f;
    /// <summary>
    /// These are the drop targets. Entries below cardColumns are filled by UpdateHighlightRects
    /// from the columns' bottom cards, and OnMouseUp treats index 4 as the discard target.
    /// </summary>
    public Rect[] currentHighlightRects = new Rect[5] ;
    Vector3 homePosition;
    Coroutine idle;

    private void Awake() {
        highlight = GameSceneDirector.instance.highlight.transform;
        homePosition = transform.position;
    }

    void Start() {
        highlight.position = GameSceneDirector.instance.hand[1].transform.position;
        UpdateHighlightRects();
        highlight.position = new Vector3(100f, 100f, 100f);
        anchorScale = transform.localScale;
    }

    void Update() {

        // With idleTimeout at 2 s and a 1 s Idle, the timer is zeroed when Idle starts and again
        // when it ends, so an untouched card bobs once every 3 s.
        timeSinceLastUserInteraction += Time.deltaTime;
        if(timeSinceLastUserInteraction > idleTimeout) {
            timeSinceLastUserInteraction = 0f;
            if (!GameSceneDirector.instance.tutorialMode) {
                idle = StartCoroutine (Idle ());
            }

        }
    }

    private void OnMouseDown() {
        if (GameSceneDirector.instance.tutorialMode) {
            Tutorial.instance.HideFinger ();
        }
    }

    void OnMouseDrag() {

        if (idle != null) {
            StopCoroutine (idle);
        }

        transform.localScale = anchorScale;

        // The pointer is projected 5 units in front of the camera, then offset 0.35 left and 0.9
        // up so the card sits above the finger.
        moveTowards = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 5f));

        moveTowards = new Vector3 (moveTowards.x - 0.35f, moveTowards.y + 0.9f, moveTowards.z);

        transform.position = moveTowards;

        if (!GameSceneDirector.instance.hand [1].dropShadow.gameObject.activeInHierarchy) {
            GameSceneDirector.instance.hand [1].dropShadow.gameObject.SetActive (true);
        }
        // Intersect calculation
        float[] areas = new float[currentHighlightRects.Length];

        // The card rectangle uses hand[1]'s position as its corner and its local scale as its
        // size, the same form as the target rectangles.
        cardTransform = GameSceneDirector.instance.hand [1].transform;
        cardRect = new Rect(cardTransform.position.x, cardTransform.position.y, cardTransform.localScale.x, cardTransform.localScale.y);

        for (int i = 0; i < currentHighlightRects.Length; i++) {
            areas[i] = PreIntersect(cardRect, currentHighlightRects[i]);
        }

        maxIntersectArea = Mathf.Max (areas);

		// Below 0.01 of overlap the drag hovers nothing, and the highlight and
		// currentSlotHoveredOver keep their values from the last frame that found a target.
		if (maxIntersectArea < .01f) {

            timeSinceLastUserInteraction = 0f;
            return;

        }

        // On a tie the loop keeps going, so the highest tied index wins.
        for (int i = 0; i < areas.Length; i++) {
            if (areas[i] == maxIntersectArea) {

                if (i < GameSceneDirector.instance.cardColumns) {
                    currentSlotHoveredOver = i;

                    // Over a column that is not interactable, the highlight moves to the dragged
                    // card's position instead of onto the column.
                    if (GameSceneDirector.instance.IsColumnInteractable(i)) {
                        highlight.position = new Vector3(currentHighlightRects[i].x, currentHighlightRects[i].y, -1f);
                    } else {
                        highlight.position = GameSceneDirector.instance.hand[1].transform.position;
                    }
                } else {
                    currentSlotHoveredOver = i;
                    highlight.position = new Vector3(currentHighlightRects[i].x, currentHighlightRects[i].y, -1f);
                }
            }
        }

        timeSinceLastUserInteraction = 0f;
    }

    void OnMouseUp() {
        matchedFound = true;
        highlight.position = new Vector3(100f, 100f, 100f);

        GameSceneDirector.instance.hand[1].dropShadow.gameObject.SetActive(false);

        if (GameSceneDirector.instance.tutorialMode) {
            Tutorial.instance.ShowFinger ();
        }


        if (GameSceneDirector.instance.tutorialMode) {

            if(maxIntersectArea > 0 && currentSlotHoveredOver == 0) {
                DropCardOnColumn ();
                Tutorial.instance.StepCompleted ();
            } else {
                StartCoroutine (AnimateCardBackToPile ());
            }

        } else {
            // Columns are indices 0–3 and must be interactable. Index 4 is the discard target and
            // needs MayDiscard. Anything else, including zero overlap, sends the card back.
            if (maxIntersectArea > 0 && currentSlotHoveredOver < 4 && GameSceneDirector.instance.IsColumnInteractable(currentSlotHoveredOver)) {
                
                DropCardOnColumn ();

            } else if(maxIntersectArea > 0 && currentSlotHoveredOver == 4 && GameSceneDirector.instance.discard.MayDiscard()) {
                
                GameSceneDirector.instance.discard.ActuallyDiscardCard ();
                GameSceneDirector.instance.DrawNewCard ();
                PlayerPrefs.SetInt (GameSceneDirector.PLAYERPREFS_ID_DISCARDEDCARDS, GameSceneDirector.instance.discard.GetDiscardCount ());

            }  else {
                StartCoroutine (AnimateCardBackToPile ());
            }

        }


        timeSinceLastUserInteraction = 0f;
    }

    /// <summary>
    /// The card snaps back to the hand position before the director places it on the column. A new
    /// card is drawn if matchedFound is set, and the game-over check runs last, on the updated
    /// board.
    /// </summary>
    void DropCardOnColumn () {
        transform.position = GameSceneDirector.instance.playerHand;
        GameSceneDirector.instance.DropCardOnColumn (currentSlotHoveredOver);
        
        if (matchedFound) {
            GameSceneDirector.instance.DrawNewCard ();
        }
        GameSceneDirector.instance.CheckForGameOver ();
    }


    /// <summary>
    /// Turns the two rectangles into a pair of horizontal edges and a pair of vertical edges.
    /// IntersectArea counts them as overlapping when the second horizontal value is below the first
    /// and the second vertical value is above the first. Example: a card at x 0, width 1, y 0.2,
    /// height 1 and a drop at x 0.5, width 1, y 0, height 1 give horizontal (1, 0.5) and vertical
    /// (0.2, 1). That makes 0.5 × 0.8 = 0.4, returned as 0.4 / 1.235 ≈ 0.32.
    /// </summary>
    public float PreIntersect(Rect card, Rect drop)
	{

        if (card.x < drop.x)
            horizontal = new Vector2(card.xMax, drop.x);
        else
            horizontal = new Vector2(drop.xMax, card.x);
        if (card.y > drop.y)
            vertical = new Vector2(card.y, drop.yMax);
        else
            vertical = new Vector2(drop.y, card.yMax);

       
		return IntersectArea (horizontal, vertical);
    }
    public float IntersectArea(Vector2 horizontal, Vector2 vertical) {

        // Every target is divided by the same constant, so the target with the largest overlap
        // does not change. The constant only moves where the 0.01 hover threshold in OnMouseDrag
        // falls.
        if (horizontal.y < horizontal.x && vertical.y > vertical.x) {
			return ((Mathf.Abs(horizontal.x - horizontal.y) * Mathf.Abs(vertical.x - vertical.y)) / 1.2350f); // 1.2350 is just magic :)
        }
        else {
            return 0;
        }
        
    }



    /// <summary>
    /// Fills only indices 0 to cardColumns − 1. Each uses its column's bottom card position as the
    /// corner and its local scale as the size.
    /// </summary>
    public void UpdateHighlightRects () {

        for(int i = 0; i < GameSceneDirector.instance.cardColumns; i++) {
            Transform t = GameSceneDirector.instance.GetTransformForBottomCardInColumn (i);
            currentHighlightRects [i] = new Rect (t.position.x, t.position.y, t.localScale.x, t.localScale.y);
        }
            
    }

    IEnumerator AnimateCardBackToPile () {

        float t = 0f;
        Vector3 releasePosition = transform.position;
        Vector3 destination = GameSceneDirector.instance.playerHandPosition.position + new Vector3(GameSceneDirector.instance.xSpacingPlayerHand, 0, 0);

        if (GameSceneDirector.instance.tutorialMode) {
            destination.z = -5;
        }

        // x and y ease over 0.1 s while z jumps to the destination at once. Mathf.Lerp clamps
        // t/duration at 1, so the last frame lands exactly on the destination even when t
        // overshoots.
        while (t < cardMovementBackToPileDuration) {
            t += Time.deltaTime;
            float x = Mathf.Lerp (releasePosition.x, destination.x, t / cardMovementBackToPileDuration);
            float y = Mathf.Lerp (releasePosition.y, destination.y, t / cardMovementBackToPileDuration);

            Vector3 newPosition = new Vector3 (x, y, destination.z);

            transform.position = newPosition;

            yield return null;
        }
    }

    /// <summary>
    /// Lifts the card by up to 0.5 times the director's idleHint curve over one second, measured
    /// from the position captured in Awake. Afterwards it puts the card back there and restarts the
    /// idle timer.
    /// </summary>
    IEnumerator Idle () {
        float duration = 1f;
        float t = 0f;
        float magnitude = .5f;
        Vector3 originalPosition = homePosition;

        while (t < duration) {
            t += Time.deltaTime;
            Vector3 pos = originalPosition;
            pos.y += magnitude * GameSceneDirector.instance.idleHint.Evaluate (t / duration);

            transform.position = pos;

            yield return null;
        }
        transform.position = originalPosition;
        timeSinceLastUserInteraction = 0f;
    }
}
