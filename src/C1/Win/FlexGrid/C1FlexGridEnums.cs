using System;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Specifies whether the user may drag columns and rows with the mouse.
	/// </summary>
	public enum AllowDraggingEnum
	{
		/// <summary>Columns and rows cannot be dragged.</summary>
		None = 0,
		/// <summary>Columns can be dragged to new positions.</summary>
		Columns = 1,
		/// <summary>Rows can be dragged to new positions.</summary>
		Rows = 2,
		/// <summary>Columns and rows can be dragged.</summary>
		Both = 3,
	}

	/// <summary>
	/// Specifies whether the user may freeze columns and rows with the mouse.
	/// </summary>
	public enum AllowFreezingEnum
	{
		/// <summary>Columns and rows cannot be frozen with the mouse.</summary>
		None = 0,
		/// <summary>Columns can be frozen by dragging the edge of the frozen area.</summary>
		Columns = 1,
		/// <summary>Rows can be frozen by dragging the edge of the frozen area.</summary>
		Rows = 2,
		/// <summary>Columns and rows can be frozen.</summary>
		Both = 3,
	}

	/// <summary>
	/// Specifies whether the user may resize columns and rows with the mouse.
	/// </summary>
	public enum AllowResizingEnum
	{
		/// <summary>Columns and rows cannot be resized.</summary>
		None = 0,
		/// <summary>Columns can be resized one at a time.</summary>
		Columns = 1,
		/// <summary>Rows can be resized one at a time.</summary>
		Rows = 2,
		/// <summary>Columns and rows can be resized one at a time.</summary>
		Both = 3,
		/// <summary>Resizing a column gives every column the same width.</summary>
		ColumnsUniform = 4,
		/// <summary>Resizing a row gives every row the same height.</summary>
		RowsUniform = 5,
		/// <summary>Resizing a column or row gives every column or row the same size.</summary>
		BothUniform = 6,
	}

	/// <summary>
	/// Specifies whether the user may pin columns with the pin glyph in the column headers.
	/// </summary>
	public enum AllowPinning
	{
		/// <summary>Columns cannot be pinned.</summary>
		None = 0,
		/// <summary>A click on the pin glyph pins or unpins that single column.</summary>
		SingleColumn = 1,
		/// <summary>A click on the pin glyph pins or unpins all columns up to that column.</summary>
		ColumnRange = 2,
	}

	/// <summary>
	/// Specifies whether the user may sort columns by clicking their headers.
	/// </summary>
	public enum AllowSortingEnum
	{
		/// <summary>Clicking a column header does not sort.</summary>
		None = 0,
		/// <summary>Clicking a column header sorts by that column; a second click reverses the order.</summary>
		Auto = 1,
	}

	/// <summary>
	/// Specifies how the grid merges cells.
	/// </summary>
	public enum AllowMergingEnum
	{
		/// <summary>No cells are merged.</summary>
		None = 0,
		/// <summary>Only the ranges listed in the grid's merged ranges are merged.</summary>
		Custom = 1,
		/// <summary>Adjacent cells with equal contents are merged, down the columns and along the rows whose AllowMerging is set.</summary>
		Free = 2,
	}

	/// <summary>
	/// Specifies how the grid starts drag operations.
	/// </summary>
	public enum DragModeEnum
	{
		/// <summary>Drag operations are started by the program.</summary>
		Manual = 0,
		/// <summary>Dragging the selection copies or moves its data, depending on the keys held.</summary>
		Automatic = 1,
		/// <summary>Dragging the selection copies its data.</summary>
		AutomaticCopy = 2,
		/// <summary>Dragging the selection moves its data.</summary>
		AutomaticMove = 3,
	}

	/// <summary>
	/// Specifies how the grid accepts data dropped on it.
	/// </summary>
	public enum DropModeEnum
	{
		/// <summary>The grid does not accept drops.</summary>
		None = 0,
		/// <summary>The grid accepts drops and leaves their handling to the program's drag events.</summary>
		Manual = 1,
		/// <summary>Dropped data is pasted into the cells under the mouse.</summary>
		Automatic = 2,
	}

	/// <summary>
	/// Specifies how the grid scrolls. The values can be combined.
	/// </summary>
	[Flags]
	public enum ScrollFlags
	{
		/// <summary>Default scrolling.</summary>
		None = 0,
		/// <summary>The scroll bars are always shown, even when all cells fit.</summary>
		AlwaysVisible = 1,
		/// <summary>The grid scrolls by whole rows and columns.</summary>
		ScrollByRowColumn = 2,
		/// <summary>Dragging a scroll bar thumb scrolls only when the thumb is released.</summary>
		DelayedScroll = 4,
		/// <summary>A tip with the position is shown while a scroll bar thumb is dragged.</summary>
		ShowScrollTips = 8,
	}

	/// <summary>
	/// The scroll bar request codes a scroll bar message carries (the SB_* codes of the window system).
	/// </summary>
	internal enum ScrollBarCommand : uint
	{
		/// <summary>Scroll one line up or left.</summary>
		SB_LINEUP = 0,
		/// <summary>Scroll one line down or right.</summary>
		SB_LINEDOWN = 1,
		/// <summary>Scroll one page up or left.</summary>
		SB_PAGEUP = 2,
		/// <summary>Scroll one page down or right.</summary>
		SB_PAGEDOWN = 3,
		/// <summary>The thumb was released at a position.</summary>
		SB_THUMBPOSITION = 4,
		/// <summary>The thumb is being dragged.</summary>
		SB_THUMBTRACK = 5,
		/// <summary>Scroll to the start (left or top).</summary>
		SB_LEFT = 6,
		/// <summary>Scroll to the end (right or bottom).</summary>
		SB_RIGHT = 7,
		/// <summary>Scrolling has ended.</summary>
		SB_ENDSCROLL = 8,
	}

	/// <summary>
	/// Specifies what the grid does with the Enter and Tab keys.
	/// </summary>
	public enum KeyActionEnum
	{
		/// <summary>The key is not handled by the grid and goes to the form.</summary>
		None = 0,
		/// <summary>The cursor moves down (Shift moves it up).</summary>
		MoveDown = 1,
		/// <summary>The cursor moves to the next cell across, wrapping to the next row (Shift moves back).</summary>
		MoveAcross = 2,
		/// <summary>Like <see cref="MoveAcross"/>, but the key leaves the grid from its first or last cell.</summary>
		MoveAcrossOut = 3,
	}

	/// <summary>
	/// Specifies how the grid searches for the text the user types.
	/// </summary>
	public enum AutoSearchEnum
	{
		/// <summary>Typing does not search.</summary>
		None = 0,
		/// <summary>The search starts at the first scrollable row.</summary>
		FromTop = 1,
		/// <summary>The search starts at the cursor row.</summary>
		FromCursor = 2,
	}

	/// <summary>
	/// Specifies how the cursor moves.
	/// </summary>
	public enum MoveCursorEnum
	{
		/// <summary>The cursor does not move.</summary>
		None = 0,
		/// <summary>One cell up.</summary>
		CellUp = 1,
		/// <summary>One cell down.</summary>
		CellDown = 2,
		/// <summary>One cell to the left.</summary>
		CellLeft = 3,
		/// <summary>One cell to the right.</summary>
		CellRight = 4,
		/// <summary>To the next cell, wrapping to the next row.</summary>
		CellNext = 5,
		/// <summary>To the previous cell, wrapping to the previous row.</summary>
		CellPrev = 6,
		/// <summary>To the first row.</summary>
		CellTop = 7,
		/// <summary>To the last row.</summary>
		CellBottom = 8,
		/// <summary>To the first column.</summary>
		CellHome = 9,
		/// <summary>To the last column.</summary>
		CellEnd = 10,
		/// <summary>One page up.</summary>
		PageUp = 11,
		/// <summary>One page down.</summary>
		PageDown = 12,
	}

	/// <summary>
	/// Specifies what the user can select with the mouse and keys.
	/// </summary>
	public enum SelectionModeEnum
	{
		/// <summary>Cell ranges; clicking a header selects whole rows or columns.</summary>
		Default = 0,
		/// <summary>A single cell.</summary>
		Cell = 1,
		/// <summary>A block of cells.</summary>
		CellRange = 2,
		/// <summary>A single row.</summary>
		Row = 3,
		/// <summary>A block of rows.</summary>
		RowRange = 4,
		/// <summary>A single column.</summary>
		Column = 5,
		/// <summary>A block of columns.</summary>
		ColumnRange = 6,
		/// <summary>Any set of rows, as in a list box (Ctrl adds and removes rows).</summary>
		ListBox = 7,
		/// <summary>Several cell ranges (Ctrl adds a range).</summary>
		MultiRange = 8,
	}

	/// <summary>
	/// Specifies what part of the grid lies at a point.
	/// </summary>
	public enum HitTestTypeEnum
	{
		/// <summary>No part of the grid (empty area or outside).</summary>
		None = 0,
		/// <summary>A scrollable cell.</summary>
		Cell = 1,
		/// <summary>A column header (fixed row) cell.</summary>
		ColumnHeader = 2,
		/// <summary>A row header (fixed column) cell.</summary>
		RowHeader = 3,
		/// <summary>The edge of a column header where the column can be resized.</summary>
		ColumnResize = 4,
		/// <summary>The edge of a row header where the row can be resized.</summary>
		RowResize = 5,
		/// <summary>The edge of the frozen columns, where they can be frozen or unfrozen.</summary>
		ColumnFreeze = 6,
		/// <summary>The edge of the frozen rows, where they can be frozen or unfrozen.</summary>
		RowFreeze = 7,
		/// <summary>A cell's check box.</summary>
		Checkbox = 8,
		/// <summary>A cell's edit button.</summary>
		EditButton = 9,
		/// <summary>The outline bar above the tree.</summary>
		OutlineBar = 10,
		/// <summary>The outline tree's expand and collapse button.</summary>
		OutlineTree = 11,
		/// <summary>The filter glyph of a column header.</summary>
		FilterIcon = 12,
		/// <summary>The expression editor glyph of a column header.</summary>
		ExpressionIcon = 13,
		/// <summary>The pin glyph of a column header.</summary>
		PinIcon = 14,
		/// <summary>The column picker glyph of the top-left header cell.</summary>
		ColumnPickerIcon = 15,
	}

	/// <summary>
	/// Specifies how far a hit test looks.
	/// </summary>
	internal enum HitTestOptions
	{
		/// <summary>Only the cell under the point.</summary>
		Simple = 0,
		/// <summary>The cell and the resize and freeze edges.</summary>
		Standard = 1,
		/// <summary>Also check boxes, buttons, outline and header glyphs.</summary>
		Full = 2,
		/// <summary>Everything <see cref="Full"/> finds, for points anywhere in the grid's view.</summary>
		AllView = 3,
	}

	/// <summary>
	/// Specifies what the grid paints with the hover style under the mouse.
	/// </summary>
	public enum HoverMode
	{
		/// <summary>Nothing.</summary>
		None = 0,
		/// <summary>The cell under the mouse.</summary>
		Cell = 1,
		/// <summary>The row under the mouse.</summary>
		Row = 2,
		/// <summary>The column under the mouse.</summary>
		Column = 3,
	}

	/// <summary>
	/// Specifies when the selection is painted with the highlight style.
	/// </summary>
	public enum HighLightEnum
	{
		/// <summary>Never.</summary>
		Never = 0,
		/// <summary>Always.</summary>
		Always = 1,
		/// <summary>Only while the grid has the focus.</summary>
		WithFocus = 2,
	}

	/// <summary>
	/// Specifies the focus rectangle drawn around the cursor cell.
	/// </summary>
	public enum FocusRectEnum
	{
		/// <summary>No focus rectangle.</summary>
		None = 0,
		/// <summary>A thin dotted rectangle.</summary>
		Light = 1,
		/// <summary>A thick dotted rectangle.</summary>
		Heavy = 2,
		/// <summary>A solid rectangle.</summary>
		Solid = 3,
		/// <summary>A raised 3D rectangle.</summary>
		Raised = 4,
		/// <summary>An inset 3D rectangle.</summary>
		Inset = 5,
	}

	/// <summary>
	/// Specifies the kind of change reported by the GridChanged event.
	/// </summary>
	public enum GridChangedTypeEnum
	{
		/// <summary>The grid's layout changed and is recalculated.</summary>
		GridChanged = 0,
		/// <summary>The whole grid needs repainting.</summary>
		RepaintGrid = 1,
		/// <summary>A range of cells needs repainting.</summary>
		RepaintRange = 2,
		/// <summary>A style changed.</summary>
		StyleChanged = 3,
		/// <summary>A style was assigned to a row, column or cell.</summary>
		StyleApplied = 4,
		/// <summary>A cell's content changed.</summary>
		CellChanged = 5,
		/// <summary>Rows were added.</summary>
		RowAdded = 6,
		/// <summary>Rows were removed.</summary>
		RowRemoved = 7,
		/// <summary>A row was moved.</summary>
		RowMoved = 8,
		/// <summary>Columns were added.</summary>
		ColAdded = 9,
		/// <summary>Columns were removed.</summary>
		ColRemoved = 10,
		/// <summary>A column was moved.</summary>
		ColMoved = 11,
		/// <summary>Rows were selected or unselected.</summary>
		RowSelected = 12,
		/// <summary>Columns were selected or unselected.</summary>
		ColSelected = 13,
		/// <summary>The selection is about to change.</summary>
		BeforeSelChange = 14,
		/// <summary>The selection changed.</summary>
		AfterSelChange = 15,
		/// <summary>A node is about to be collapsed or expanded.</summary>
		BeforeCollapse = 16,
		/// <summary>A node was collapsed or expanded.</summary>
		AfterCollapse = 17,
		/// <summary>The grid should update its display now.</summary>
		Update = 18,
		/// <summary>A cell should be scrolled into view.</summary>
		EnsureVisible = 19,
		/// <summary>A cell should be selected.</summary>
		Select = 20,
		/// <summary>A column expression changed.</summary>
		ExpressionChanged = 21,
		/// <summary>Whether expressions are allowed changed.</summary>
		ExpressionsAllowed = 22,
		/// <summary>A column's group expression changed.</summary>
		GroupExpressionChanged = 23,
	}

	/// <summary>
	/// Specifies what the grid copies to the clipboard.
	/// </summary>
	public enum ClipboardCopyModeEnum
	{
		/// <summary>The cell data only, without headers.</summary>
		DataOnly = 0,
	}

	/// <summary>
	/// Specifies how the grid highlights text that matches a search.
	/// </summary>
	public enum SearchHighlightMode
	{
		/// <summary>Matches are not highlighted.</summary>
		None = 0,
		/// <summary>Every match in a cell is highlighted.</summary>
		Search = 1,
		/// <summary>Only the first match in a cell is highlighted.</summary>
		OnlyFirst = 2,
	}

	/// <summary>
	/// Specifies what to clear from cells, rows and columns. The values can be combined.
	/// </summary>
	[Flags]
	public enum ClearFlags
	{
		/// <summary>The cell data.</summary>
		Content = 1,
		/// <summary>The styles.</summary>
		Style = 2,
		/// <summary>The user data.</summary>
		UserData = 4,
		/// <summary>The column filters.</summary>
		Filter = 8,
		/// <summary>Everything: content, styles, user data and filters.</summary>
		All = Content | Style | UserData | Filter,
	}

	/// <summary>
	/// Specifies the check box shown in a cell.
	/// </summary>
	public enum CheckEnum
	{
		/// <summary>No check box.</summary>
		None = 0,
		/// <summary>A checked two-state check box.</summary>
		Checked = 1,
		/// <summary>An unchecked two-state check box.</summary>
		Unchecked = 2,
		/// <summary>A grayed check box; clicking it checks it.</summary>
		Grayed = 3,
		/// <summary>A checked three-state check box; clicking it unchecks it.</summary>
		TSChecked = 4,
		/// <summary>An unchecked three-state check box; clicking it grays it.</summary>
		TSUnchecked = 5,
		/// <summary>A grayed three-state check box; clicking it checks it.</summary>
		TSGrayed = 6,
	}

	/// <summary>
	/// Specifies how rows and columns are auto-sized. The values can be combined.
	/// </summary>
	[Flags]
	public enum AutoSizeFlags
	{
		/// <summary>Hidden rows and columns are skipped.</summary>
		IgnoreHidden = 1,
		/// <summary>Merged cells are skipped.</summary>
		IgnoreMerged = 2,
		/// <summary>All rows or columns get the largest size found.</summary>
		SameSize = 4,
	}

	/// <summary>
	/// Specifies where the sort glyphs are drawn in the column headers.
	/// </summary>
	public enum ShowSortPositionEnum
	{
		/// <summary>No sort glyphs.</summary>
		None = 0,
		/// <summary>At the top when the header also shows filter or pin glyphs, otherwise as <see cref="Normal"/>.</summary>
		Auto = 1,
		/// <summary>Beside the header text.</summary>
		Normal = 2,
		/// <summary>At the top of the header.</summary>
		Top = 3,
	}

	/// <summary>
	/// Specifies whether row and column headers are drawn with the system's visual styles.
	/// </summary>
	public enum ShowThemedHeadersEnum
	{
		/// <summary>Headers are themed when visual styles are in use.</summary>
		Auto = 0,
		/// <summary>Only the headers of the selection are drawn with the themed selected look.</summary>
		SelectedOnly = 1,
	}

	/// <summary>
	/// Specifies when the detail control of a row is displayed.
	/// </summary>
	public enum RowDetailsVisibilityMode
	{
		/// <summary>Details stay collapsed until the user expands them.</summary>
		Collapsed = 0,
	}

	/// <summary>
	/// Specifies what the grid writes to and reads from XML. The values can be combined.
	/// </summary>
	[Flags]
	public enum XmlOptions
	{
		/// <summary>Nothing.</summary>
		None = 0,
		/// <summary>The grid's own properties.</summary>
		Control = 1,
		/// <summary>The column layout and properties.</summary>
		ColumnInfo = 2,
		/// <summary>The row layout and properties.</summary>
		RowInfo = 4,
		/// <summary>The cell data, check boxes and user data.</summary>
		Data = 8,
		/// <summary>The styles.</summary>
		Styles = 16,
		/// <summary>The images.</summary>
		Images = 32,
		/// <summary>The data maps and image maps.</summary>
		Maps = 64,
		/// <summary>The glyphs.</summary>
		Glyphs = 128,
		/// <summary>The merged ranges.</summary>
		Ranges = 256,
		/// <summary>The outline tree.</summary>
		Tree = 512,
		/// <summary>Everything.</summary>
		All = Control | ColumnInfo | RowInfo | Data | Styles | Images | Maps | Glyphs | Ranges | Tree,
	}

	/// <summary>
	/// Specifies the search offered by the column picker.
	/// </summary>
	public enum ColumnPickerSearchMode
	{
		/// <summary>No search box.</summary>
		None = 0,
		/// <summary>A search box above the list; the columns whose caption contains the typed text are highlighted.</summary>
		Highlight = 1,
	}

	/// <summary>
	/// Specifies whether the grid paints its cells or lets the program paint them.
	/// </summary>
	public enum DrawModeEnum
	{
		/// <summary>The grid paints its cells.</summary>
		Normal = 0,
		/// <summary>The grid raises the OwnerDrawCell event for each cell it paints.</summary>
		OwnerDraw = 1,
	}
}
