/// <summary>
/// Nine effect kinds; the order differs from PanelType, so the integer values do not line up.
/// </summary>
public enum EffectType
{
	Dead,
	Revert,
	Rotate,
	Win,
	Immortality,
	Usual,
	AddTime,
	Heart,
	Octopus
}
