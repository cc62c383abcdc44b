namespace C1.Win.FlexGrid
{

	/// <summary>
	/// Event arguments for the <see cref="C1FlexGridBase.AfterDragColumn"/>,
	/// <see cref="C1FlexGridBase.AfterDragRow"/>, <see cref="C1FlexGridBase.BeforeDragColumn"/> and
	/// <see cref="C1FlexGridBase.BeforeDragRow"/> events.
	/// </summary>
	public class DragRowColEventArgs : System.EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DragRowColEventArgs"/> class.
		/// </summary>
		/// <param name="row">The row.</param>
		/// <param name="col">The column.</param>
		/// <param name="position">The position.</param>
		public DragRowColEventArgs(int row, int col, int position)
		{
			// Position is the destination index, which may differ from Row or Col, the item being
			// dragged.
			Row = row;
			Col = col;
			Position = position;
			Cancel = false;
		}
		/// <summary>
		/// Gets the row which is being dragged.
		/// </summary>
		public int Row { get; }

		/// <summary>
		/// Gets the column which is being dragged.
		/// </summary>
		public int Col { get; }

		/// <summary>
		/// Gets the position at the destination row or column where the source row or column
		/// will be moved.
		/// </summary>
		public int Position { get; }

		/// <summary>
		/// Gets or sets a value indicating whether the drag action should be ignored.
		/// </summary>
		public bool Cancel { get; set; }
	}
}
