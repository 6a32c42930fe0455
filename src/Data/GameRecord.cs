/*
 * Plain data with two indices, the current package and level.
 */
namespace Data
{
	public class GameRecord
	{
		public int currentPackageIndex;
		public int currentLevelIndex;
	}
}
