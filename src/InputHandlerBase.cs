using System;

public abstract class InputHandlerBase : ITickable, IInputHandler
{
    public event Action EventTouchedStarted;
    public event Action EventScreenTouchedEnded;

    public void Tick()
    {
        // A frame with both a start and an end reports the start first, then the end.
        if (IsTouchingStartedTick())
        {
            EventTouchedStarted.SafeInvoke();
        }
        if (IsTouchingEndedTick())
        {
            EventScreenTouchedEnded.SafeInvoke();
        }
    }

    protected abstract bool IsTouchingStartedTick();
    protected abstract bool IsTouchingEndedTick();
}
