/*
 * Uses the Space key or the primary mouse button as the touch, going by key and button down and up
 * events.
 */
using UnityEngine;

public class KeyBoardInput : InputHandlerBase
{
    protected override bool IsTouchingStartedTick()
    {
        return Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0);
    }

    protected override bool IsTouchingEndedTick()
    {
        return Input.GetKeyUp(KeyCode.Space) || Input.GetMouseButtonUp(0);
    }
}
