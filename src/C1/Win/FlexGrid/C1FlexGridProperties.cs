namespace C1.Win.FlexGrid
{

	/// <summary>
	/// Event arguments for the <see cref="C1FlexGridBase.Error"/> event.
	/// </summary>
	public class GridErrorEventArgs : System.EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GridErrorEventArgs"/> class.
		/// </summary>
		/// <param name="row">The row index of the cell where an exception occurs.</param>
		/// <param name="col">The column index of the cell where an exception occurs.</param>
		/// <param name="exception">The exception definition.</param>
		/// <param name="handled">Initial value of the Handled property.</param>
		public GridErrorEventArgs(int row, int col, System.Exception exception, bool handled)
		{
			Row = row;
			Col = col;
			Exception = exception;
			// The caller chooses the first value of Handled, so an error may already count as
			// handled before any handler runs.
			Handled = handled;
		}

		/// <summary>
		/// Gets the row index of the cell where an exception occurs.
		/// </summary>
		public int Row { get; }

		/// <summary>
		/// Gets the column index of the cell where an exception occurs.
		/// </summary>
		public int Col { get; }

		/// <summary>
		/// Gets the exception definition.
		/// </summary>
		public System.Exception Exception { get; }
		/// <summary>
		/// Gets or sets a value indicating whether to show the error message.
		/// </summary>
		public bool Handled { get; set; }
	}

	/// <summary>
	/// Event arguments for the <see cref="C1FlexGridBase.GetErrorInfo"/> event.
	/// </summary>
	public class GetErrorInfoEventArgs : System.EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetErrorInfoEventArgs"/> class.
		/// </summary>
		/// <param name="row">The row index of the cell where an exception occurs.</param>
		/// <param name="col">The column index of the cell where an exception occurs.</param>
		public GetErrorInfoEventArgs(int row, int col)
		{
			Row = row;
			Col = col;
			// ErrorText starts empty; a handler fills it for the cell.
			ErrorText = string.Empty;
		}

		/// <summary>
		/// Gets the row index of the cell where an exception occurs.
		/// </summary>
		public int Row { get; }

		/// <summary>
		/// Gets the column index of the cell where an exception occurs.
		/// </summary>
		public int Col { get; }

		/// <summary>
		/// Gets or sets the display message for the exception.
		/// </summary>
		public string ErrorText { get; set; }
	}
}
