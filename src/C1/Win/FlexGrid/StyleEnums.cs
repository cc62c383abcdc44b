using System;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// The built-in styles of the grid. Each value is the position of its style in the grid's
	/// style collection, and each name is the style's name.
	/// </summary>
	public enum CellStyleEnum
	{
		/// <summary>The scrollable cells; every other built-in style inherits from it.</summary>
		Normal = 0,
		/// <summary>Every other scrollable row.</summary>
		Alternate = 1,
		/// <summary>The cell, row or column under the mouse.</summary>
		Hover = 2,
		/// <summary>The fixed (header) cells.</summary>
		Fixed = 3,
		/// <summary>The column headers of the selection.</summary>
		SelectedColumnHeader = 4,
		/// <summary>The row headers of the selection.</summary>
		SelectedRowHeader = 5,
		/// <summary>The selected cells.</summary>
		Highlight = 6,
		/// <summary>The cursor cell.</summary>
		Focus = 7,
		/// <summary>The cell being edited.</summary>
		Editor = 8,
		/// <summary>The cells matched by a search.</summary>
		Search = 9,
		/// <summary>The frozen cells.</summary>
		Frozen = 10,
		/// <summary>Every other frozen row.</summary>
		FrozenAlternate = 11,
		/// <summary>The new-row template at the bottom of the grid.</summary>
		NewRow = 12,
		/// <summary>The area below and right of the cells.</summary>
		EmptyArea = 13,
		/// <summary>The grand total row of subtotals.</summary>
		GrandTotal = 14,
		/// <summary>Subtotal rows of level 0.</summary>
		Subtotal0 = 15,
		/// <summary>Subtotal rows of level 1.</summary>
		Subtotal1 = 16,
		/// <summary>Subtotal rows of level 2.</summary>
		Subtotal2 = 17,
		/// <summary>Subtotal rows of level 3.</summary>
		Subtotal3 = 18,
		/// <summary>Subtotal rows of level 4.</summary>
		Subtotal4 = 19,
		/// <summary>Subtotal rows of level 5.</summary>
		Subtotal5 = 20,
		/// <summary>The filter editor.</summary>
		FilterEditor = 21,
		/// <summary>The footer rows.</summary>
		Footer = 22,
	}

	/// <summary>
	/// The elements a cell style defines itself (rather than inherits). The values can be combined.
	/// </summary>
	[Flags]
	public enum StyleElementFlags
	{
		/// <summary>No element.</summary>
		None = 0,
		/// <summary>The fore color.</summary>
		ForeColor = 1,
		/// <summary>The background image.</summary>
		BackgroundImage = 2,
		/// <summary>The data map.</summary>
		DataMap = 4,
		/// <summary>The image map.</summary>
		ImageMap = 8,
		/// <summary>The background color.</summary>
		BackColor = 16,
		/// <summary>The font.</summary>
		Font = 32,
		/// <summary>The margins between the border and the content.</summary>
		Margins = 64,
		/// <summary>The border.</summary>
		Border = 128,
		/// <summary>The text alignment.</summary>
		TextAlign = 256,
		/// <summary>The 3D effect of the text.</summary>
		TextEffect = 512,
		/// <summary>The image alignment.</summary>
		ImageAlign = 1024,
		/// <summary>The space between the image and the text.</summary>
		ImageSpacing = 2048,
		/// <summary>What the cell shows (text, image or both).</summary>
		Display = 4096,
		/// <summary>The direction of the text.</summary>
		TextDirection = 8192,
		/// <summary>Whether the text wraps.</summary>
		WordWrap = 16384,
		/// <summary>How text that does not fit is trimmed.</summary>
		Trimming = 32768,
		/// <summary>The display format.</summary>
		Format = 65536,
		/// <summary>The edit mask.</summary>
		EditMask = 131072,
		/// <summary>The list of the drop-down editor.</summary>
		ComboList = 262144,
		/// <summary>The data type.</summary>
		DataType = 524288,
		/// <summary>The layout of the background image.</summary>
		BackgroundImageLayout = 1048576,
		/// <summary>The custom editor.</summary>
		Editor = 2097152,
		/// <summary>The background color of text found by a search.</summary>
		SearchBackColor = 4194304,
	}

	/// <summary>
	/// Specifies a border style: of cells (<see cref="None"/> to <see cref="Dotted"/>) or of the
	/// grid control (<see cref="None"/> and <see cref="FixedSingle"/> to <see cref="XpThemes"/>).
	/// </summary>
	public enum BorderStyleEnum
	{
		/// <summary>No border.</summary>
		None = 0,
		/// <summary>A flat line.</summary>
		Flat = 1,
		/// <summary>A double line.</summary>
		Double = 2,
		/// <summary>A raised 3D border.</summary>
		Raised = 3,
		/// <summary>An inset 3D border.</summary>
		Inset = 4,
		/// <summary>A grooved 3D border.</summary>
		Groove = 5,
		/// <summary>A ridged 3D border.</summary>
		Fillet = 6,
		/// <summary>A dotted line.</summary>
		Dotted = 7,
		/// <summary>A single-line control border.</summary>
		FixedSingle = 8,
		/// <summary>A sunken 3D control border.</summary>
		Fixed3D = 9,
		/// <summary>A thin 3D control border.</summary>
		Light3D = 10,
		/// <summary>A control border drawn with the system's visual styles.</summary>
		XpThemes = 11,
	}

	/// <summary>
	/// Specifies which edges of cells get a border.
	/// </summary>
	public enum BorderDirEnum
	{
		/// <summary>Horizontal and vertical edges, with the same color and width.</summary>
		Both = 0,
		/// <summary>Horizontal edges only.</summary>
		Horizontal = 1,
		/// <summary>Vertical edges only.</summary>
		Vertical = 2,
		/// <summary>Horizontal and vertical edges, each with its own color and width.</summary>
		BothDifferent = 3,
	}

	/// <summary>
	/// Specifies where the border of the selection marquee is drawn.
	/// </summary>
	public enum BorderAlign
	{
		/// <summary>Inside the selected cells.</summary>
		Inside = 0,
		/// <summary>Centered on the edge of the selection.</summary>
		Center = 1,
		/// <summary>Outside the selected cells.</summary>
		Outside = 2,
	}

	/// <summary>
	/// Specifies whether a marquee border is drawn around the selection.
	/// </summary>
	public enum MarqueeBorderMode
	{
		/// <summary>No marquee border.</summary>
		None = 0,
		/// <summary>A border around the selected cell range.</summary>
		CellRange = 1,
	}

	/// <summary>
	/// Specifies how text is aligned in cells.
	/// </summary>
	public enum TextAlignEnum
	{
		/// <summary>Left, top.</summary>
		LeftTop = 0,
		/// <summary>Left, middle.</summary>
		LeftCenter = 1,
		/// <summary>Left, bottom.</summary>
		LeftBottom = 2,
		/// <summary>Centered, top.</summary>
		CenterTop = 3,
		/// <summary>Centered, middle.</summary>
		CenterCenter = 4,
		/// <summary>Centered, bottom.</summary>
		CenterBottom = 5,
		/// <summary>Right, top.</summary>
		RightTop = 6,
		/// <summary>Right, middle.</summary>
		RightCenter = 7,
		/// <summary>Right, bottom.</summary>
		RightBottom = 8,
		/// <summary>Numbers right and other text left, top.</summary>
		GeneralTop = 9,
		/// <summary>Numbers right and other text left, middle.</summary>
		GeneralCenter = 10,
		/// <summary>Numbers right and other text left, bottom.</summary>
		GeneralBottom = 11,
	}

	/// <summary>
	/// Specifies how images are aligned in cells.
	/// </summary>
	public enum ImageAlignEnum
	{
		/// <summary>Left, middle.</summary>
		LeftCenter = 0,
		/// <summary>Centered, middle.</summary>
		CenterCenter = 1,
		/// <summary>The image is not shown.</summary>
		Hide = 2,
	}

	/// <summary>
	/// Specifies what a cell shows.
	/// </summary>
	public enum DisplayEnum
	{
		/// <summary>The text only.</summary>
		TextOnly = 0,
		/// <summary>The image only.</summary>
		ImageOnly = 1,
		/// <summary>The image beside the text.</summary>
		ImageAndText = 2,
		/// <summary>Nothing.</summary>
		None = 3,
		/// <summary>The image above the text.</summary>
		Stack = 4,
		/// <summary>The text drawn over the image.</summary>
		Overlay = 5,
	}

	/// <summary>
	/// Specifies a 3D effect for cell text.
	/// </summary>
	public enum TextEffectEnum
	{
		/// <summary>Plain text.</summary>
		Flat = 0,
		/// <summary>Text with a shadow below and right.</summary>
		Raised = 1,
		/// <summary>Text with a shadow above and left.</summary>
		Inset = 2,
	}

	/// <summary>
	/// Specifies the direction of cell text.
	/// </summary>
	public enum TextDirectionEnum
	{
		/// <summary>Horizontal text.</summary>
		Horizontal = 0,
		/// <summary>Text rotated to read upwards.</summary>
		Up = 1,
		/// <summary>Text rotated to read downwards.</summary>
		Down = 2,
	}

	/// <summary>
	/// Specifies which parts of a cell are drawn. The values can be combined.
	/// </summary>
	[Flags]
	public enum DrawCellFlags
	{
		/// <summary>The background.</summary>
		Background = 1,
		/// <summary>The border.</summary>
		Border = 2,
		/// <summary>The content: text, image, check box and glyphs.</summary>
		Content = 4,
		/// <summary>All parts.</summary>
		All = Background | Border | Content,
	}

	/// <summary>
	/// Specifies whether the grid draws in color or in shades of gray.
	/// </summary>
	public enum DrawColorMode
	{
		/// <summary>In color.</summary>
		Color = 0,
		/// <summary>In shades of gray.</summary>
		Grayscale = 1,
	}

	/// <summary>
	/// The glyphs the grid draws. Each name is also the name of the glyph's icon template.
	/// </summary>
	public enum GlyphEnum
	{
		/// <summary>Ascending sort.</summary>
		Ascending = 0,
		/// <summary>Descending sort.</summary>
		Descending = 1,
		/// <summary>Checked check box.</summary>
		Checked = 2,
		/// <summary>Unchecked check box.</summary>
		Unchecked = 3,
		/// <summary>Grayed check box.</summary>
		Grayed = 4,
		/// <summary>Collapsed outline node.</summary>
		Collapsed = 5,
		/// <summary>Expanded outline node.</summary>
		Expanded = 6,
		/// <summary>The cursor row in the row header.</summary>
		DBCursor = 7,
		/// <summary>The new row in the row header.</summary>
		DBAdd = 8,
		/// <summary>Error information.</summary>
		ErrorInfo = 9,
		/// <summary>The filter editor button of a column header.</summary>
		FilterEditor = 10,
		/// <summary>The filter editor button of a filtered column.</summary>
		FilteredColumn = 11,
		/// <summary>The expression editor button of a column header.</summary>
		ExpressionEditor = 12,
		/// <summary>Expanded row details.</summary>
		DetailExpanded = 13,
		/// <summary>Collapsed row details.</summary>
		DetailCollapsed = 14,
		/// <summary>Pin a column.</summary>
		Pin = 15,
		/// <summary>Unpin a column.</summary>
		Unpin = 16,
	}

	/// <summary>
	/// Specifies the look of the grid's icons.
	/// </summary>
	public enum IconsStyle
	{
		/// <summary>The default icons.</summary>
		Default = 0,
		/// <summary>Office 365 icons.</summary>
		Office365 = 1,
	}
}
