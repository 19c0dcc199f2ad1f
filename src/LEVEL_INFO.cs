/*
 * Bundles five public values, four ints and one float, all filled by the constructor.
 */
namespace Pritalor
{
	class LEVEL_INFO
	{
		public int level;
		public int next;
		public int special;
		public int multi;
		public float black;

		/// <summary>
		/// Copies each argument into the field in the same position, with no range checks.
		/// </summary>
		public LEVEL_INFO( int lv, int nxt, int sp, int mlt, float blk)
		{
			level = lv;
			next = nxt;
			special = sp;
			multi = mlt;
			black = blk;
		}
	}
}
