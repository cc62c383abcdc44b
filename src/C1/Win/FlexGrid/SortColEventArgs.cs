namespace C1.Win.FlexGrid
{


	/// <summary>
	/// Event arguments for the <see cref="C1FlexGridBase.BeforeSort"/> and <see cref="C1FlexGridBase.AfterSort"/> events.
	/// </summary>
	public class SortColEventArgs : System.EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SortColEventArgs"/> class.
		/// </summary>
		/// <param name="col">The column index.</param>
		/// <param name="order">The sorting order.</param>
		public SortColEventArgs(int col, SortFlags order)
		{
			Col = col;
			Order = order;
			// Both flags start false, so the grid sorts by default unless a handler steps in.
			Cancel = Handled = false;
		}

		/// <summary>
		/// Gets the column index which is being sorted.
		/// </summary>
		public int Col { get; }

		/// <summary>
		/// Gets or sets the sorting order.
		/// </summary>
		public SortFlags Order { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the action should be canceled.
		/// </summary>
		public bool Cancel { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether the default grid sorting is handled.
		/// </summary>
		public bool Handled { get; set; }
	}
}
