namespace C1.Win.FlexGrid.Util.Styles
{
	/// <summary>
	/// Handles the <see cref="StyleContext.StyleChanged"/> event, raised when a style of the context
	/// changes (with a null style for a change of the context as a whole).
	/// </summary>
	internal delegate void StyleChangedHandler(object sender, StyleChangedEventArgs e);
}
