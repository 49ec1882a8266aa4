/// <summary>
/// Level difficulty: Easy, Normal or Hard, plus Tutorial as a fourth kind.
/// </summary>
public enum LevelDificultType
{
	Easy,
	Normal,
	Hard,
	Tutorial
}
