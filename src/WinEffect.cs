/// <summary>
/// Stops the character by setting the Stay state and reports success at once.
/// </summary>
public class WinEffect : FieldObjectEffectBase
{
    protected override void Execute(FieldObject fieldObject, PlayerCharacterHandler characterHandler)
    {
        characterHandler.ChangeCharacterState(PlayerCharacterState.Stay);
        OnSuccessfullyComplitedAction();
    }
}
