/*
 * Reads touches each frame, records where a touch began and, when it ends, turns the offset into a
 * normalized swipe direction.
 */
using UnityEngine;

public class TouchControl : MonoBehaviour
{

    private Vector2 firstPressPos;
    private Vector2 secondPressPos;
    private Vector2 currentSwipe;

    void Start()
    {

    }

    void Update()
    {
        if (Input.touches.Length > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                if (t.phase == TouchPhase.Began)
                {
                    // This is a single field shared by all touches, so each newly begun touch
                    // overwrites the start point.
                    firstPressPos = t.position;
                }
                if (t.phase == TouchPhase.Ended)
                {
                    secondPressPos = t.position;
                    // Example: a touch that began at (100,300) and ended at (100,100) gives
                    // (0,-200), which normalizes to (0,-1).
                    currentSwipe = new Vector2(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

                    // Make it into a unit vector
                    currentSwipe.Normalize();
                    if (currentSwipe.y < 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                    {
                    }
                }
            }
        }
    }

}
