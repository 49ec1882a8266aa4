using System;

public abstract class InputHandlerBase : ITickable, IInputHandler
{
    public event Action EventTouchedStarted;
    public event Action EventScreenTouchedEnded;

    public void Tick()
    {
        // Start and end are exclusive per tick; a frame with both reports only the start.
        if (IsTouchingStartedTick())
        {
            EventTouchedStarted.SafeInvoke();
        }
        else if (IsTouchingEndedTick())
        {
            EventScreenTouchedEnded.SafeInvoke();
        }
    }

    protected abstract bool IsTouchingStartedTick();
    protected abstract bool IsTouchingEndedTick();
}
