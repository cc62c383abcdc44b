namespace C1.Win.FlexGrid
{

    /// <summary>
    /// Event arguments for the <see cref="C1FlexGridBase.BeforeSubtotal"/> event.
    /// </summary>
	public class SubtotalEventArgs : System.EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SubtotalEventArgs"/> class.
		/// </summary>
		/// <param name="function">An <see cref="AggregateEnum"/> value.</param>
		/// <param name="level">The outline level of the subtotal row.</param>
		/// <param name="groupFrom">The start row index of the group being totaled.</param>
		/// <param name="groupTo">The end row index of the group being totaled.</param>
		/// <param name="totalOn">The column index of the column which the values will be totaled.</param>
		/// <param name="caption">The subtotal label.</param>
		/// <param name="newRowIndex">The row index of the subtotal row being added to the C1FlexGrid control.</param>
		/// <param name="isNewRow">Indicates whether <paramref name="newRowIndex"/> represents a new row being inserted into the C1FlexGrid control.</param>
		/// <param name="top">The start column index of totalization.</param>
		/// <param name="bottom">The end column index of totalization.</param>
		/// <param name="aggregateValue">The aggregate value.</param>
		/// <param name="style">The given <see cref="CellStyle"/>.</param>
		public SubtotalEventArgs(AggregateEnum function, int level, int groupFrom, int groupTo, int totalOn, string caption, int newRowIndex, bool isNewRow, int top, int bottom, object aggregateValue, CellStyle style)
		{
			Function = function;
			Level = level;
			GroupFrom = groupFrom;
			GroupTo = groupTo;
			TotalOn = totalOn;
			Caption = caption;
			NewRowIndex = newRowIndex;
			IsNewRow = isNewRow;
			Top = top;
			Bottom = bottom;
			AggregateValue = aggregateValue;
			// Caption, AggregateValue and Style can be changed by handlers before the row is
			// written.
			Style = style;
		}

		/// <summary>
		/// Gets an <see cref="AggregateEnum"/> value.
		/// </summary>
		/// <remarks>
		/// It is the same as the Subtotal method Function parameter.
		/// </remarks>
		public AggregateEnum Function { get; }

		/// <summary>
		/// Gets the outline level of the subtotal row.
		/// </summary>
		public int Level { get; }

		/// <summary>
		/// Gets the start row index of the group being totalled.
		/// </summary>
		/// <remarks>
		/// It is the same as the Subtotal method GroupFrom parameter.
		/// </remarks>
		public int GroupFrom { get; }

		/// <summary>
		/// Gets the end row index of the group being totalled.
		/// </summary>
		/// <remarks>
		/// It is the same as the Subtotal method GroupTo parameter.
		/// </remarks>
		public int GroupTo { get; }

		/// <summary>
		/// Gets the column index of the column which the values will be totalled.
		/// </summary>
		/// <remarks>
		/// It is the same as the Subtotal method TotalOn parameter.
		/// </remarks>
		public int TotalOn { get; }

		/// <summary>
		/// Gets or sets the subtotal caption.
		/// </summary>
		/// <remarks>
		/// We can add or change it.
		/// </remarks>
		public string Caption { get; set; }

		/// <summary>
		/// Gets the row index of the subtotal row being added to the C1FlexGrid control.
		/// </summary>
		public int NewRowIndex { get; }

		/// <summary>
		/// Gets a value indicating whether the NewRowIndex property represents a new row being inserted into the C1FlexGrid control.
		/// True if the NewRowIndex property represents a new row being inserted into the C1FlexGrid control;
		/// otherwise it is false, if the <see cref="C1FlexGridBase.BeforeSubtotal"/> event will be fired before an existing subtotal has been updated.
		/// </summary>
		public bool IsNewRow { get; }

		/// <summary>
		/// Gets the start column index of totalization.
		/// </summary>
		/// <remarks>
		/// It is the same as the Subtotal method Top parameter.
		/// </remarks>
		public int Top { get; }

		/// <summary>
		/// Gets the end column index of totalization.
		/// </summary>
		/// <remarks>
		/// It is the same as the Subtotal method Bottom parameter.
		/// </remarks>
		public int Bottom { get; }

		/// <summary>
		/// Gets or sets the aggregation value.
		/// </summary>
		/// <remarks>
		/// You can change the aggregation value if the subtotal needs.
		/// </remarks>
		public object AggregateValue { get; set; }

		/// <summary>
		/// Gets or sets the new <see cref="CellStyle"/> instance to specify the subtotal row's style.
		/// </summary>
		public CellStyle Style { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether adding the subtotal row should be cancelled.
		/// </summary>
		public bool Cancel { get; set; }
	}
}
