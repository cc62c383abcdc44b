/*
 * Brace characters that IsValidStyleName rejects in style names.
 */
using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
	partial class CellStyleCollection
	{
		static readonly char[] StyleNameBraces = new char[] { '{', '}' };
	}
}
