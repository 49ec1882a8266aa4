/// <summary>
/// Обычный эффект. Не делает ничего.
/// </summary>
public class UsualEffect : FieldObjectEffectBase 
{
    #region Methods

    /// <summary>
    /// Выполняет действие.
    /// </summary>
    protected override void Execute(FieldObject fieldObject, PlayerCharacterHandler characterHandler)
    {
        // Always succeeds, so every touch raises UsedCount.
        OnSuccessfullyComplitedAction();
    }

    #endregion Methods
}
