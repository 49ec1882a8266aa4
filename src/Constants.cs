/// <summary>
/// Holds compile-time string constants shared across the game. Five of them are animation names for
/// the transform, step start, step end, flying and idle clips. The rest are identifiers for the
/// application bundle, two leaderboards, twelve Facebook entries, two best-popup entries, the store
/// application, the infinite-level leaderboard and the Google Play license key. Because these are
/// const, their values are baked into every assembly that references them when it is compiled. Any
/// change therefore only takes effect in those assemblies after they are rebuilt.
/// </summary>
public static class Constants
{
	public const string ImmortaltransfarmationAnimationName = "Transform";

	public const string StepStartAnimationName = "StepStart";

	public const string StepEndAnimationName = "StepEnd";

	public const string StepImmortalIdleAnimationName = "Fly";

	public const string StepIdleAnimationName = "StepIdle";

	public const string GameBundleId = "com.selrinex.SlyHikers";

	public const string LeaderboardZue1Id = "LeaderboardZue1Id";

	public const string LeaderboardZue2Id = "LeaderboardZue2Id";

	public const string Facebook01ZueId = "Facebook01ZueId";

	public const string Facebook02ZueId = "Facebook02ZueId";

	public const string Facebook03ZueId = "Facebook03ZueId";

	public const string Facebook04ZueId = "Facebook04ZueId";

	public const string Facebook05ZueId = "Facebook05ZueId";

	public const string Facebook06ZueId = "Facebook06ZueId";

	public const string Facebook07ZueId = "Facebook07ZueId";

	public const string Facebook08ZueId = "Facebook08ZueId";

	public const string Facebook09ZueId = "Facebook09ZueId";

	public const string Facebook10ZueId = "Facebook10ZueId";

	public const string Facebook11ZueId = "Facebook11ZueId";

	public const string Facebook12ZueId = "Facebook12ZueId";

	public const string BestPopUp01ZueId = "BestPopUp01ZueId";

	public const string BestPopUp02ZueId = "BestPopUp02ZueId";

	public const string StoreApplicationId = "";

	public const string InfinitLevelLeaderboard = "YOUR_INFINITY_LEVEL_LEADERBOARD_ID";

	public const string GooglePlayKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
}
