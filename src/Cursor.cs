/*
 * Declares a row and column pair for grid positions.
 */
namespace Pritalor
{
	internal struct Cursor {
		public int row;
		public int col;
	}
}
