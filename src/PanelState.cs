/// <summary>
/// Six states a panel can be in, including three touch phases.
/// </summary>
public enum PanelState
{
	Idle,
	Sadness,
	TouchedStart,
	Touched,
	TouchedEnd,
	Wish
}
