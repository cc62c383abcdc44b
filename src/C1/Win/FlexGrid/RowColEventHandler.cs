namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Represents the method that handles the grid events that carry a row and a column index,
	/// such as <see cref="C1FlexGridBase.RowValidating"/> and <see cref="C1FlexGridBase.RowValidated"/>.
	/// </summary>
	/// <param name="sender">The grid that raised the event.</param>
	/// <param name="e">A <see cref="RowColEventArgs"/> that contains the event data.</param>
	public delegate void RowColEventHandler(object sender, RowColEventArgs e);
}
