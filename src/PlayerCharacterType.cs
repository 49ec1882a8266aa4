/// <summary>
/// Six kinds of player character, starting with Simple.
/// </summary>
public enum PlayerCharacterType
{
	Simple,
	ArmorBrothers,
	AntiTurns,
	HeartAutoCollector,
	HeartGrower,
	Shamans
}
