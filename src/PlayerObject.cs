/*
 * Reports whether this object's BoxCollider2D was clicked or tapped this frame inside the level
 * editor's area. It uses the LevelEditorUI on the main camera to reject presses outside that area.
 */
using UnityEngine;

public class PlayerObject : MonoBehaviour {

    public LevelEditorUI ui;

	void Start () {
        // Cached once, so isTouched must not run before Start.
        ui = Camera.main.gameObject.GetComponent<LevelEditorUI>();
    }

    public bool isTouched()
    {
        bool touched = false;

        // Only a single touch in its Began phase counts; two-finger gestures are ignored.
        if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)
        {
            if(!ui.InEditorBoundaries(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y)) {
                return false;
            }

            Vector3 wp = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            Vector2 touchPos = new Vector2(wp.x, wp.y);
            // OverlapPoint returns one collider at the point, so a tap where another collider wins
            // that check reads as not touched.
            if (GetComponent<BoxCollider2D>() == Physics2D.OverlapPoint(touchPos))
                touched = true;
        }

        if (Input.GetMouseButtonDown(0))
        {
            // A mouse press outside the editor area returns false even if the touch check above
            // already matched.
            if(!ui.InEditorBoundaries(Input.mousePosition.x, Input.mousePosition.y)) {
                return false;
            }
            Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 touchPos = new Vector2(wp.x, wp.y);
            if (GetComponent<BoxCollider2D>() == Physics2D.OverlapPoint(touchPos))
                touched = true;
        }

        return touched;
    }
}
