using System;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// State bits of a row or column, kept in its flags. The values can be combined.
	/// </summary>
	[Flags]
	internal enum RowFlags
	{
		/// <summary>No bit.</summary>
		None = 0,
		/// <summary>Set when the row or column is hidden (the Visible property reads the bit inverted).</summary>
		Visible = 0x0001,
		/// <summary>The node, or the row's details, is collapsed.</summary>
		Collapsed = 0x0002,
		/// <summary>The row is hidden because a parent node is collapsed.</summary>
		HiddenByParent = 0x0004,
		/// <summary>The row is hidden because a parent node is collapsed; the same as <see cref="HiddenByParent"/>.</summary>
		ParentCollapsed = HiddenByParent,
		/// <summary>The row or column is selected.</summary>
		Selected = 0x0008,
		/// <summary>The column is selected; the same as <see cref="Selected"/>.</summary>
		Sel = Selected,
		/// <summary>The row or column cannot be dragged.</summary>
		NoMove = 0x0010,
		/// <summary>The row or column cannot be resized.</summary>
		NoSize = 0x0020,
		/// <summary>Cells of the row or column may be merged.</summary>
		AllowMerging = 0x0040,
		/// <summary>The row or column cannot be edited.</summary>
		NoEdit = 0x0080,
		/// <summary>The row is the new-row template.</summary>
		NewRow = 0x0100,
		/// <summary>The row is the new-row template; the same as <see cref="NewRow"/>.</summary>
		IsNewRow = NewRow,
		/// <summary>The row is an outline node.</summary>
		Node = 0x0200,
		/// <summary>The row is an outline node; the same as <see cref="Node"/>.</summary>
		IsNode = Node,
		/// <summary>The row or column is merged (read by IsMerged).</summary>
		Frozen = 0x0400,
		/// <summary>The row or column keeps its size when auto-sizing.</summary>
		NoAutoSize = 0x0800,
		/// <summary>Set when the column cannot be sorted (the AllowSorting property reads the bit inverted).</summary>
		Sort = 0x1000,
		/// <summary>The column's content is not cleared with the other content.</summary>
		Special = 0x2000,
		/// <summary>
		/// Row details: set on a detail row while its detail is closed, and on a row with details
		/// while a collapsed parent node hides it. It is the <see cref="HiddenByParent"/> bit, so
		/// such a row takes no space.
		/// </summary>
		DetailVisible = HiddenByParent,
		/// <summary>The row has changes not yet written to the data source.</summary>
		Dirty = 0x8000,
		/// <summary>An insertion flag: the row goes exactly at the index given, not above group or new rows.</summary>
		IsNaturalRow = 0x10000,
	}

	/// <summary>
	/// Specifies where a node is moved.
	/// </summary>
	public enum NodeMoveEnum
	{
		/// <summary>One level in, as the last child of the previous sibling.</summary>
		In = 0,
		/// <summary>One level out, as a sibling of the parent.</summary>
		Out = 1,
		/// <summary>Above the previous sibling.</summary>
		Up = 2,
		/// <summary>Below the next sibling.</summary>
		Down = 3,
		/// <summary>To the first position among its siblings.</summary>
		First = 4,
		/// <summary>To the last position among its siblings.</summary>
		Last = 5,
		/// <summary>As a child of the target node.</summary>
		ChildOf = 6,
	}

	/// <summary>
	/// Specifies a node related to a given node. The four visible-sibling values are the last ones.
	/// </summary>
	public enum NodeTypeEnum
	{
		/// <summary>The root of the node's tree.</summary>
		Root = 0,
		/// <summary>The parent.</summary>
		Parent = 1,
		/// <summary>The first child.</summary>
		FirstChild = 2,
		/// <summary>The first visible child.</summary>
		FirstVisibleChild = 3,
		/// <summary>The last child.</summary>
		LastChild = 4,
		/// <summary>The first sibling.</summary>
		FirstSibling = 5,
		/// <summary>The last sibling.</summary>
		LastSibling = 6,
		/// <summary>The next sibling.</summary>
		NextSibling = 7,
		/// <summary>The previous sibling.</summary>
		PreviousSibling = 8,
		/// <summary>The first visible sibling.</summary>
		FirstVisibleSibling = 9,
		/// <summary>The last visible sibling.</summary>
		LastVisibleSibling = 10,
		/// <summary>The next visible sibling.</summary>
		NextVisibleSibling = 11,
		/// <summary>The previous visible sibling.</summary>
		PreviousVisibleSibling = 12,
	}

	/// <summary>
	/// Specifies how the outline tree is drawn. The values can be combined.
	/// </summary>
	[Flags]
	public enum TreeStyleFlags
	{
		/// <summary>No tree.</summary>
		None = 0,
		/// <summary>Lines connect the nodes.</summary>
		Lines = 1,
		/// <summary>Expand and collapse buttons are shown.</summary>
		Symbols = 2,
		/// <summary>Lines and buttons.</summary>
		Simple = Lines | Symbols,
		/// <summary>A bar with one button per level is shown above the tree.</summary>
		ButtonBar = 4,
		/// <summary>Lines also lead to leaf rows.</summary>
		Leaf = 8,
		/// <summary>The outline bar shows the levels as columns.</summary>
		Columns = 16,
	}

	/// <summary>
	/// Specifies how rows are sorted. The values can be combined.
	/// </summary>
	[Flags]
	public enum SortFlags
	{
		/// <summary>Not sorted.</summary>
		None = 0,
		/// <summary>Ascending order.</summary>
		Ascending = 1,
		/// <summary>Descending order.</summary>
		Descending = 2,
		/// <summary>The display texts are compared rather than the values.</summary>
		AsDisplayed = 4,
		/// <summary>Case is ignored.</summary>
		IgnoreCase = 8,
		/// <summary>Each column is sorted as its own Sort property says.</summary>
		UseColSort = 16,
	}

	/// <summary>
	/// Specifies an aggregate function.
	/// </summary>
	public enum AggregateEnum
	{
		/// <summary>No aggregate.</summary>
		None = 0,
		/// <summary>Removes existing subtotals.</summary>
		Clear = 1,
		/// <summary>The sum.</summary>
		Sum = 2,
		/// <summary>The number of non-empty values.</summary>
		Count = 3,
		/// <summary>The number of distinct non-empty values.</summary>
		CountDistinct = 4,
		/// <summary>The average.</summary>
		Average = 5,
		/// <summary>The largest value.</summary>
		Max = 6,
		/// <summary>The smallest value.</summary>
		Min = 7,
		/// <summary>The sample standard deviation.</summary>
		Std = 8,
		/// <summary>The sample variance.</summary>
		Var = 9,
		/// <summary>The population standard deviation.</summary>
		StdPop = 10,
		/// <summary>The population variance.</summary>
		VarPop = 11,
	}

	/// <summary>
	/// Specifies where subtotal rows go relative to their data.
	/// </summary>
	public enum SubtotalPositionEnum
	{
		/// <summary>Above the data they summarize.</summary>
		AboveData = 0,
		/// <summary>Below the data they summarize.</summary>
		BelowData = 1,
	}

	/// <summary>
	/// Specifies how a filter condition compares values. The order is the order of the operators in
	/// the condition filter editor's lists.
	/// </summary>
	public enum ConditionOperator
	{
		/// <summary>No condition.</summary>
		None = 0,
		/// <summary>Equal to the parameter.</summary>
		Equals = 1,
		/// <summary>Not equal to the parameter.</summary>
		NotEquals = 2,
		/// <summary>Greater than the parameter.</summary>
		GreaterThan = 3,
		/// <summary>Less than the parameter.</summary>
		LessThan = 4,
		/// <summary>Greater than or equal to the parameter.</summary>
		GreaterThanOrEqualTo = 5,
		/// <summary>Less than or equal to the parameter.</summary>
		LessThanOrEqualTo = 6,
		/// <summary>Contains the parameter.</summary>
		Contains = 7,
		/// <summary>Does not contain the parameter.</summary>
		DoesNotContain = 8,
		/// <summary>Begins with the parameter.</summary>
		BeginsWith = 9,
		/// <summary>Ends with the parameter.</summary>
		EndsWith = 10,
	}

	/// <summary>
	/// Specifies how a column can be filtered.
	/// </summary>
	public enum AllowFiltering
	{
		/// <summary>By value for Boolean and enum columns, otherwise by value and condition.</summary>
		Default = 0,
		/// <summary>By a list of values.</summary>
		ByValue = 1,
		/// <summary>By conditions.</summary>
		ByCondition = 2,
		/// <summary>The column cannot be filtered.</summary>
		None = 3,
	}

	/// <summary>
	/// The anchor of a merged cell range: which cell of the range is edited.
	/// </summary>
	internal enum MergedRangeAnchor
	{
		/// <summary>The first cell.</summary>
		None = 0,
		/// <summary>The last column of the range.</summary>
		Far = 1,
	}

	/// <summary>
	/// Specifies how the grid is printed. The values can be combined.
	/// </summary>
	[Flags]
	public enum PrintGridFlags
	{
		/// <summary>The grid is printed at its actual size.</summary>
		ActualSize = 0,
		/// <summary>The grid is scaled to fit each page.</summary>
		FitToPage = 1,
		/// <summary>The grid is scaled to fit the page width.</summary>
		FitToPageWidth = 2,
		/// <summary>The last column is extended to the page width.</summary>
		ExtendLastCol = 4,
		/// <summary>The selection is printed highlighted.</summary>
		ShowHighlight = 8,
		/// <summary>The print dialog is shown first.</summary>
		ShowPrintDialog = 16,
		/// <summary>The page setup dialog is shown first.</summary>
		ShowPageSetupDialog = 32,
		/// <summary>The print preview dialog is shown.</summary>
		ShowPreviewDialog = 64,
	}

	/// <summary>
	/// Specifies the order of pages when the grid is printed on several pages.
	/// </summary>
	public enum PageOrder
	{
		/// <summary>Down the rows first, then over to the next columns.</summary>
		DownThenOver = 0,
		/// <summary>Over the columns first, then down to the next rows.</summary>
		OverThenDown = 1,
	}
}
