/*
 * Reports a touch start when any touch is in the Began phase this frame. A touch end is reported
 * only when exactly one touch is present and it has Ended.
 */
using UnityEngine;

public class FingerInput : InputHandlerBase
{
    protected override bool IsTouchingStartedTick()
    {
        for (int x = 0; x < Input.touchCount; x++)
        {
            TouchPhase phase = Input.GetTouch(x).phase;
            if (phase == TouchPhase.Began)
            {
                return true;
            }
        }
        return false;
    }

    protected override bool IsTouchingEndedTick()
    {
        for (int x = 0; x < Input.touchCount; x++)
        {
            TouchPhase phase = Input.GetTouch(x).phase;
            // With two fingers down, lifting one is not an end, because touchCount is still 2 in
            // that frame.
            if (Input.touchCount == 1 && phase == TouchPhase.Ended)
            {
                return true;
            }
        }
        return false;
    }
}
