/*
 * Reports whether this object's 2D collider lies under a new single touch or a released left mouse
 * button, with the level editor UI taken from the main camera.
 */
using UnityEngine;

public class BackgroundTouch : MonoBehaviour
{
    public LevelEditorUI ui;

    private void Start()
    {
        ui = Camera.main.gameObject.GetComponent<LevelEditorUI>();
    }

    private void Update()
    {
    }

    public bool isTouched()
    {
        bool touched = false;
        if (Input.touchCount == 1)
        {
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                Vector3 wp = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                Vector2 touchPos = new Vector2(wp.x, wp.y);
                // OverlapPoint returns a single collider, so another collider at the same point
                // can make this false.
                if (this.GetComponent<Collider2D>() == Physics2D.OverlapPoint(touchPos))
                {
                    touched = true;
                }
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 touchPos = new Vector2(wp.x, wp.y);

            if (this.GetComponent<Collider2D>() == Physics2D.OverlapPoint(touchPos))
            {
                touched = true;
            }

        }
        return touched;

    }
}
