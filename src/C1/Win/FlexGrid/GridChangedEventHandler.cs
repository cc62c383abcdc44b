namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Represents the method that handles the GridChanged event, raised when the grid's data,
	/// layout, styles or selection change.
	/// </summary>
	/// <param name="sender">The object that raised the event.</param>
	/// <param name="e">A <see cref="GridChangedEventArgs"/> that tells what changed.</param>
	public delegate void GridChangedEventHandler(object sender, GridChangedEventArgs e);
}
