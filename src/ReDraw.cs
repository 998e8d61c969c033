/*
 * Reloads the saved game state on click and refreshes the drop-target rectangles to match.
 */
using UnityEngine;

public class ReDraw : MonoBehaviour {

    private void OnMouseDown() {
        GameSceneDirector.instance.LoadGameState ();
        GameSceneDirector.instance.inputController.UpdateHighlightRects ();
        Debug.Log ("Updating rects from ReDraw()");
        
    }
}
