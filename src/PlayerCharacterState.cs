/// <summary>
/// Player character states, from DontExist through movement and revival to Dead.
/// </summary>
public enum PlayerCharacterState
{
	DontExist,
	Stay,
	Move,
	Respawn,
	Revive,
	Dead
}
