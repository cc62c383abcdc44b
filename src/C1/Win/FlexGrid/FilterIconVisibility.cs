namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Specifies when the filter icon shows in the header of a column that can be filtered (see the
	/// grid's ShowFilterIcon). The icon of a column whose filter is active always shows.
	/// </summary>
	public enum FilterIconVisibility
	{
		/// <summary>The icon always shows in the glyph row of the header.</summary>
		Always = 0,
		/// <summary>The icon shows only while the mouse is over the header cell (or over the
		/// merged header range that holds the glyph row of the column).</summary>
		InMergedHeader = 1,
	}
}
