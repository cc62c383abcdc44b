namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Event arguments for the <see cref="C1FlexGridBase.GotFocus"/>, <see cref="C1FlexGridBase.CurrentCellChanged"/>,
	/// <see cref="C1FlexGridBase.SelChange"/>, <see cref="C1FlexGridBase.RowSizeChanged"/>, <see cref="C1FlexGridBase.ColSizeChanged"/>,
	/// <see cref="C1FlexGridBase.Deleted"/> and <see cref="C1FlexGridBase.LostFocus"/> events.
	/// </summary>
	/// <remarks>
	/// Allow accessing row and column index.
	/// </remarks>
	public class RowColEventArgs : System.EventArgs
	{
		/// <overload>
		/// Initializes a new instance of the <see cref="RowColEventArgs"/> class.
		/// </overload>
		/// <summary>
		/// Initializes a new instance of the <see cref="RowColEventArgs"/> class with
		/// specified indexes.
		/// </summary>
		/// <param name="row">The row index.</param>
		/// <param name="col">The column index.</param>
		public RowColEventArgs(int row, int col)
		{
			Row = row;
			Col = col;
			// Cancel starts false, so the action goes ahead unless a handler sets it.
			Cancel = false;
		}

		/// <summary>
		/// Gets the row index.
		/// </summary>
		public int Row { get; }

		/// <summary>
		/// Gets the column index.
		/// </summary>
		public int Col { get; }

		/// <summary>
		/// Gets or sets a value indicating whether the action should be cancelled.
		/// </summary>
		public bool Cancel { get; set; }
	}

	/// <summary>
	/// Event arguments for the <see cref="C1FlexGridBase.CurrentCellChanging"/> and <see cref="C1FlexGridBase.SelChanging"/> events.
	/// </summary>
	/// <remarks>
	/// Allow accessing the old and new range of selected cells.
	/// </remarks>
	public class RangeEventArgs : System.EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RangeEventArgs"/> class.
		/// </summary>
		/// <param name="rgOld">The old range of cells.</param>
		/// <param name="rgNew">The new range of cells.</param>
		public RangeEventArgs(CellRange rgOld, CellRange rgNew)
		{
			OldRange = rgOld;
			NewRange = rgNew;
			// Cancel starts false, so the change goes ahead unless a handler sets it.
			Cancel = false;
		}

		/// <summary>
		/// Gets the range of cells that was current or selected before the event.
		/// </summary>
		public CellRange OldRange { get; }

		/// <summary>
		/// Gets the range of cells that becomes current or selected after the event.
		/// </summary>
		public CellRange NewRange { get; }

		/// <summary>
		/// Gets or sets a value indicating whether the change should be cancelled.
		/// </summary>
		/// <remarks>
		/// Set this property to True if you need to cancel the change.
		/// </remarks>
		public bool Cancel { get; set; }
	}
}
