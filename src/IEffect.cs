/// <summary>
/// An effect that acts on a player character handler when applied.
/// </summary>
public interface IEffect
{
	void Apply(PlayerCharacterHandler characterHandler);
}
