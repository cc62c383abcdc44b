using System;
using System.Collections;

namespace C1.Win.FlexGrid
{
	public partial class RowCollection
	{
		/// <summary>
		/// While false, collapsing or expanding a node does not refresh the rows at once (the
		/// caller refreshes them when done).
		/// </summary>
		internal bool AutoInvalidate = true;

		/// <summary>
		/// After rows were hidden, shown or reordered: the positions are recomputed and the grid
		/// repainted, unless <see cref="AutoInvalidate"/> is off.
		/// </summary>
		internal void InvalidateIfNeeded()
		{
			if (!AutoInvalidate)
				return;
			UpdateIndicies();
			NotifyGridChanged(GridChangedTypeEnum.GridChanged);
		}

		/// <summary>
		/// Returns whether the row holds a total: an outline (subtotal) node or a footer row.
		/// </summary>
		internal bool IsTotal(int row)
		{
			if (row < 0 || row >= Count) return false;
			Row r = this[row];
			return r.IsNode || r.IsGroupRow;
		}
	}
}
