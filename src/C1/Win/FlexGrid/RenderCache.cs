namespace C1.Win.FlexGrid
{
	/// <summary>
	/// What the grid keeps between paints about the cells it draws: the cell being edited (painted
	/// with the editor style and kept up to date while the value changes) and the measured text
	/// heights, which are dropped when the layout changes.
	/// </summary>
	internal class RenderCache
	{
		private readonly C1FlexGridBase _grid;
		private int _editRow = -1;
		private int _editCol = -1;

		/// <summary>
		/// Creates the cache of a grid.
		/// </summary>
		internal RenderCache(C1FlexGridBase grid)
		{
			_grid = grid;
		}

		/// <summary>
		/// Gets whether the cache is being rebuilt (an edit that ends meanwhile writes nothing).
		/// It never is: <see cref="Clear"/> drops the cache at once.
		/// </summary>
		internal bool IsUpdating
		{
			get { return false; }
		}

		/// <summary>
		/// An edit starts in the cell: it is remembered and repainted. Returns false (the edit does
		/// not start) while the cache is being rebuilt or when the cell is outside the grid.
		/// </summary>
		internal bool InitializeEdit(int row, int col)
		{
			if (IsUpdating || row < 0 || col < 0 || row >= _grid.Rows.Count || col >= _grid.Cols.Count)
				return false;
			InvalidateEditCell();
			_editRow = row;
			_editCol = col;
			InvalidateEditCell();
			return true;
		}

		/// <summary>
		/// The value of the cell changed by editing: it is repainted.
		/// </summary>
		internal void StateEdit(int row, int col)
		{
			if (row >= 0 && col >= 0 && row < _grid.Rows.Count && col < _grid.Cols.Count)
				_grid.Invalidate(row, col);
		}

		/// <summary>
		/// The edit ended (cancelled or not): the cell is repainted without the editor and
		/// forgotten.
		/// </summary>
		internal void EditingFinished(bool cancel)
		{
			InvalidateEditCell();
			_editRow = _editCol = -1;
		}

		/// <summary>
		/// The edit moved to another cell (a new row was added under it): the cell is remembered
		/// there and both places are repainted.
		/// </summary>
		internal void ChangedRowCol(int row, int col)
		{
			InvalidateEditCell();
			if (_editRow >= 0)
			{
				_editRow = row;
				_editCol = col;
			}
			StateEdit(row, col);
		}

		/// <summary>
		/// The layout of the grid changed: the measured text heights are dropped, to be measured
		/// again when next needed.
		/// </summary>
		internal void Clear()
		{
			_grid.textHeightCache.Clear();
		}

		/// <summary>
		/// The rows changed under the cache (a new row is coming): everything cached is dropped and
		/// the grid is repainted.
		/// </summary>
		internal void Reset()
		{
			Clear();
			if (_grid.IsHandleCreated)
				_grid.Invalidate();
		}

		private void InvalidateEditCell()
		{
			StateEdit(_editRow, _editCol);
		}
	}
}

// CellTooltip.cs imports this namespace; no type of the grid lives in it.
namespace C1.Win.FlexGrid.Rendering
{
}
