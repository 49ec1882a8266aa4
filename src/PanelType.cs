/// <summary>
/// Eight panel kinds; EffectType lists similar names in a different order.
/// </summary>
public enum PanelType
{
	Dead,
	Revert,
	Rotate,
	Usual,
	Immortality,
	Time,
	Heart,
	Octopus
}
