namespace Data
{
	/// <summary>
	/// The loaded game data: every pack with its levels, read from the shipped Pack.txt, and the
	/// player's progress.
	/// </summary>
	public class Root
	{
		public Pack[] packs;
		public GameData gameData = new GameData();
	}
}
