namespace C1.Win.FlexGrid
{

	/// <summary>
	/// Event arguments for the <see cref="C1FlexGridBase.KeyDownEdit"/> and <see cref="C1FlexGridBase.KeyUpEdit"/> events.
	/// </summary>
	public class KeyEditEventArgs : System.EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="KeyEditEventArgs"/> class.
		/// </summary>
		/// <param name="row">The row index.</param>
		/// <param name="col">The column index.</param>
		/// <param name="e">An object that contains event data.</param>
		public KeyEditEventArgs(int row, int col, System.Windows.Forms.KeyEventArgs e)
		{
			// Copies the key state so edit handlers can read it after the original key event is
			// gone.
			Row = row;
			Col = col;
			Alt = e.Alt;
			Shift = e.Shift;
			Control = e.Control;
			KeyCode = e.KeyCode;
			KeyData = e.KeyData;
			KeyValue = e.KeyValue;
			Modifiers = e.Modifiers;
			// Handled starts false; a handler sets it to stop the grid from treating the key
			// itself.
			Handled = false;
		}

		/// <summary>
		/// Gets the row index of the edited cell.
		/// </summary>
		public int Row { get; }

		/// <summary>
		/// Gets the column index of the edited cell.
		/// </summary>
		public int Col { get; }

		/// <summary>
		/// Gets the keyboard value associated with the key.
		/// </summary>
		public int KeyValue { get; }

		/// <summary>
		/// Gets the key code for the key that was pressed.
		/// </summary>
		public System.Windows.Forms.Keys KeyCode { get; }

		/// <summary>
		/// Gets the key data for the key that was pressed.
		/// </summary>
		public System.Windows.Forms.Keys KeyData { get; }

		/// <summary>
		/// Gets the modifier flags for which modifier keys (Control, Shift, and Alt) were pressed.
		/// </summary>
		public System.Windows.Forms.Keys Modifiers { get; }

		/// <summary>
		/// Gets a value indicating whether the ALT key is pressed.
		/// </summary>
		public bool Alt { get; }

		/// <summary>
		/// Gets a value indicating whether the CTRL key is pressed.
		/// </summary>
		public bool Control { get; }

		/// <summary>
		/// Gets a value indicating whether the SHIFT key is pressed.
		/// </summary>
		public bool Shift { get; }

		/// <summary>
		/// Gets or sets a value indicating whether the event is handled.
		/// </summary>
		public bool Handled { get; set; }
	}

	/// <summary>
	/// Event arguments for the <see cref="C1FlexGridBase.KeyPressEdit"/> event.
	/// </summary>
	public class KeyPressEditEventArgs : System.EventArgs
	{
		private int _row;
		private int _col;
		private char _key;

		/// <summary>
		/// Initializes a new instance of the <see cref="KeyPressEditEventArgs"/> class.
		/// </summary>
		/// <param name="row">The row index.</param>
		/// <param name="col">The column index.</param>
		/// <param name="key">The key character.</param>
		public KeyPressEditEventArgs(int row, int col, char key)
		{
			_row = row;
			_col = col;
			_key = key;
			// Handled starts false so the character goes to the editor unless a handler claims it.
			Handled = false;
		}

		/// <summary>
		/// Gets the row index.
		/// </summary>
		public int Row { get { return _row; } }

		/// <summary>
		/// Gets the column index.
		/// </summary>
		public int Col { get { return _col; } }

		/// <summary>
		/// Gets the character corresponding to the key pressed.
		/// </summary>
		public char KeyChar { get { return _key; } }

		/// <summary>
		/// Gets or sets a value indicating whether the event is handled.
		/// </summary>
		public bool Handled { get; set; }
	}

	/// <summary>
	/// Event arguments for the <see cref="C1FlexGridBase.ValidateEdit"/> event.
	/// </summary>
	public class ValidateEditEventArgs : System.EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ValidateEditEventArgs"/> class.
		/// </summary>
		/// <param name="row">The row index.</param>
		/// <param name="col">The column index.</param>
		/// <param name="check">The CheckEnum value.</param>
		public ValidateEditEventArgs(int row, int col, CheckEnum check)
		{
			Row = row;
			Col = col;
			Checkbox = check;
			// Cancel starts false, so the value is accepted unless a handler rejects it.
			Cancel = false;
		}

		/// <summary>
		/// Gets the row index of the cell to be validated.
		/// </summary>
		public int Row { get; }

		/// <summary>
		/// Gets the column index of the cell to be validated.
		/// </summary>
		public int Col { get; }

		/// <summary>
		/// Gets the <see cref="CheckEnum"/> value of the specified row, column cell.
		/// </summary>
		public CheckEnum Checkbox { get; }

		/// <summary>
		/// Gets or sets a value indicating whether the editor has been cancelled.
		/// </summary>
		public bool Cancel { get; set; }

		/// <summary>
		/// Gets or sets the reason that knowing why the <see cref="C1FlexGridBase.ValidateEdit"/> event is triggered is
		/// convenient for validating the input values.
		/// </summary>
		public EditorValidationFailedReason FailedReason { get; set; }
	}
}
