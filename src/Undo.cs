/*
 * Drives the undo button. StoreLastDroppedCard remembers the value and grid coordinate of the last
 * placed card, and UndoTapped asks AdManager to show the undo video. ActuallyUndo, which this
 * class does not call itself, rolls the hand back and hides that card on the board. The button
 * turns on only when the undo video placement is ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class Undo : MonoBehaviour {

    public int placedCardvalue;
    public Vector2 placedCoord;
    public bool undoReady;
    Button button;

    private void Awake() {
        if(GetComponent<Button> () != null) {
            button = GetComponent<Button> ();
        } else {
            Debug.LogError ("Missing button from Undo button. Attach a Button script.");
        }
    }

    // Use this for initialization
    void Start () {
        SetActive (false);
    }

    public void UndoTapped() {
        if (undoReady) {
            AdManager.instance.TryShowAd (AdPlacementID.undoVideo);
        }
    }

    public void StoreLastDroppedCard(Card card) {
        placedCardvalue = card.GetCardValue();
        placedCoord = card.coordinate;
    }

    public void ActuallyUndo() {
        // The current card shifts to hand[0] and the stored value goes back into hand[1]. The
        // stored coordinate's floats are truncated to grid indices.
        GameSceneDirector.instance.hand[0].SetCardValue(GameSceneDirector.instance.hand[1].GetCardValue());
        GameSceneDirector.instance.hand[1].SetCardValue(placedCardvalue);
        GameSceneDirector.instance.cards[(int)placedCoord.x, (int)placedCoord.y].SetVisible(false);
        GameSceneDirector.instance.inputController.UpdateHighlightRects();

        GameSceneDirector.instance.SaveGameState();
        SetActive (false);
    }

    /// <summary>
    /// Turning on takes effect only when the ad is ready; otherwise the button keeps its state.
    /// Turning off always applies.
    /// </summary>
    public void SetActive(bool active) {
        if (active) {
            if (AdManager.instance.IsAdPlacementReady (AdPlacementID.undoVideo)) {
                undoReady = active;
                button.interactable = active;
            } else {
                Debug.LogWarning ("Undo video not ready. Could not activate Undo button.");
            }

        } else {
            undoReady = active;
            button.interactable = active;
        }
    }
}
