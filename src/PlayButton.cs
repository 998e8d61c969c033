/*
 * Restarts play on click: the board is cleared, saved and reloaded, and the director's lose
 * animation is stopped. moveme drops to y −15, and the drop-target rectangles are refreshed last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayButton : MonoBehaviour {

    public Transform moveme;
    public Vector3 endPos = new Vector3(0, 1, -.5f);
    
    private void OnMouseDown() {
        GameSceneDirector.instance.ClearBoard ();
        GameSceneDirector.instance.SaveGameState ();
        GameSceneDirector.instance.LoadGameState();
        GameSceneDirector.instance.StopCoroutine (GameSceneDirector.instance.myLoseAnim);
        moveme.position = new Vector3(0, -15, -.5f);
        GameSceneDirector.instance.inputController.UpdateHighlightRects();
    }

    public IEnumerator LoseAnim(Vector3 startPos, Vector3 endPos) {
        moveme.position = startPos;
        // Each frame covers 5 × Time.deltaTime of the remaining gap, so the motion slows near
        // endPos and stops within 0.05 units.
        while (Vector3.Distance(moveme.position, endPos) > .05f) {
            moveme.position = Vector3.Lerp(moveme.position, endPos, 5f * Time.deltaTime);
            yield return null;
        }
    }
}
