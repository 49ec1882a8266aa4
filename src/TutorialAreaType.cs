/// <summary>
/// Kinds of tutorial area, where None means no tutorial area.
/// </summary>
public enum TutorialAreaType
{
	None,
	OnceStep,
	DoubleStep,
	StepOnHeart,
	GatherHeart,
	GatherHeartHolder
}
