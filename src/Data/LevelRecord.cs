/*
 * Plain data for one level: two cleared flags and a star count.
 */
namespace Data
{
	public class LevelRecord
	{
		public bool isClear;
		public bool isClearAnimation;
		public int starCount;
	}
}
