/// <summary>
/// String constants for five achievement ids and one leaderboard id. The leaderboard value
/// currently equals Constants.InfinitLevelLeaderboard, so editing only one leaves the two
/// different.
/// </summary>
public static class GPGSIds
{
	public const string achievement_rogan_and_brogan = "YOUR_ACHIEVEMENT_ID_1";

	public const string achievement_ani_and_mani = "YOUR_ACHIEVEMENT_ID_2";

	public const string leaderboard_infinity_level_leaderboard = "YOUR_INFINITY_LEVEL_LEADERBOARD_ID";

	public const string achievement_lunna_and_linna = "YOUR_ACHIEVEMENT_ID_3";

	public const string achievement_ita_and_gita = "YOUR_ACHIEVEMENT_ID_4";

	public const string achievement_paz_and_faz = "YOUR_ACHIEVEMENT_ID_5";
}
