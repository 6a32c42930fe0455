/*
 * Plain data for one pack: two cleared flags and nothing else.
 */
namespace Data
{
	public class PackRecord
	{
		public bool isClearPack;
		public bool isClearAnimation;
	}
}
