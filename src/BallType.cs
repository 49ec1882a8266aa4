/// <summary>
/// Three kinds of ball: Usual, Immortal and Spirit.
/// </summary>
public enum BallType
{
	Usual,
	Immortal,
	Spirit
}
