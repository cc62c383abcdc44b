namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Event arguments for the <see cref="C1FlexGridBase.GetUnboundValue"/> and <see cref="C1FlexGridBase.SetUnboundValue"/> events.
	/// </summary>
	/// <remarks>
	/// Allow reading and writing cell values.
	/// </remarks>
	public class UnboundValueEventArgs : System.EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UnboundValueEventArgs"/> class.
		/// </summary>
		/// <param name="row">The row index of the cell.</param>
		/// <param name="col">The column index of the cell.</param>
		/// <param name="value">The cell value.</param>
		public UnboundValueEventArgs(int row, int col, object value)
		{
			Row = row;
			Col = col;
			Value = value;
		}
		/// <summary>
		/// Gets the row index of the cell.
		/// </summary>
		public int Row { get; }

		/// <summary>
		/// Gets the column index of the cell.
		/// </summary>
		public int Col { get; }

		/// <summary>
		/// Gets or sets the value of the cell.
		/// </summary>
		public object Value { get; set; }
	}
}
