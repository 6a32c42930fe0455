/// <summary>
/// Session-wide counters: total stars and cleared levels (set from the saved records at load), and
/// the streaks and one-time chance flags that the play and result code keep.
/// </summary>
public static class Director
{
	public static int totalStarCount;
	public static int levelClearCount;

	public static int continueusFailCount;
	public static int continueusSuccessCount;
	public static bool didWelcomebackChance;
	public static bool didContinueusChance;
	public static bool didContinueusPlayChance;
	public static bool isContinueusPlay;
}
