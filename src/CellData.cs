/*
 * Holds per-cell style, check state, image and tag values.
 */
using System.Drawing;
using C1.Win.FlexGrid;
using C1.Win.FlexGrid.Util.Styles;

internal class CellData
{
	internal Style style;
	internal CheckEnum checkState;
	internal Image image;
	internal object tag;
}
