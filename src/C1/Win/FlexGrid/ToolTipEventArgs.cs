namespace C1.Win.FlexGrid
{

	/// <summary>
	/// Event arguments for events that provide the tooltip text of a cell.
	/// </summary>
	public class ToolTipEventArgs : RowColEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ToolTipEventArgs"/> class.
		/// </summary>
		/// <param name="row">The row index.</param>
		/// <param name="col">The column index.</param>
		/// <param name="toolTipText">The tooltip text.</param>
		public ToolTipEventArgs(int row, int col, string toolTipText) : base(row, col)
		{
			ToolTipText = toolTipText;
		}

		/// <summary>
		/// Gets or sets the tooltip text.
		/// </summary>
		public string ToolTipText { get; set; }
	}
}
