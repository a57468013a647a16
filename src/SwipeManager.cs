using UnityEngine;

public enum Swipe { None, Up, Down, Left, Right };

/// <summary>
/// Reads a swipe of mouse button 0 (a finger on the device) from press to release. The direction is
/// set for the release frame only.
/// </summary>
public class SwipeManager : MonoBehaviour
{
    // Shorter drags, in pixels, are taps.
    private float minSwipeLength = 5f;

    private Vector3 firstPressPos;
    private float firstPressTime;

    public static Swipe swipeDirection;
    // Pixels per second of the last swipe.
    public static float swipeSpeed;

    void Update()
    {
        swipeDirection = Swipe.None;

        if (Input.GetMouseButtonDown(0))
        {
            firstPressPos = Input.mousePosition;
            firstPressTime = Time.time;
        }

        if (Input.GetMouseButtonUp(0))
        {
            Vector3 currentSwipe = Input.mousePosition - firstPressPos;

            if (currentSwipe.magnitude < minSwipeLength)
            {
                return;
            }

            swipeSpeed = currentSwipe.magnitude / (Time.time - firstPressTime);

            // Screen y grows upward, so a finger moving down the screen gives a negative y.
            if (Mathf.Abs(currentSwipe.x) > Mathf.Abs(currentSwipe.y))
            {
                swipeDirection = currentSwipe.x > 0 ? Swipe.Right : Swipe.Left;
            }
            else
            {
                swipeDirection = currentSwipe.y > 0 ? Swipe.Up : Swipe.Down;
            }
        }
    }
}
