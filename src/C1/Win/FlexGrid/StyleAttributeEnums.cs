using System;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Horizontal alignment of cell content (the "AlignHorz" style attribute).
	/// </summary>
	internal enum CellHorzAlignment
	{
		/// <summary>At the start of the reading order.</summary>
		Near = 0,
		/// <summary>Centered.</summary>
		Center = 1,
		/// <summary>At the end of the reading order.</summary>
		Far = 2,
		/// <summary>Numbers at the far side and other text at the near side.</summary>
		Auto = 3,
		/// <summary>At the leading edge; drawn like <see cref="Near"/>.</summary>
		Start = 4,
	}

	/// <summary>
	/// Vertical alignment of cell content (the "AlignVert" style attribute).
	/// </summary>
	internal enum CellVertAlignment
	{
		/// <summary>At the top.</summary>
		Top = 0,
		/// <summary>In the middle.</summary>
		Middle = 1,
		/// <summary>At the bottom.</summary>
		Bottom = 2,
	}

	/// <summary>
	/// Placement of a cell image (the "AlignImage" and "BackImageLayout" style attributes).
	/// </summary>
	internal enum ImageAlignment
	{
		/// <summary>Top left, at natural size.</summary>
		TopLeft = 0,
		/// <summary>Top center, at natural size.</summary>
		TopCenter = 1,
		/// <summary>Top right, at natural size.</summary>
		TopRight = 2,
		/// <summary>Middle left, at natural size.</summary>
		MiddleLeft = 3,
		/// <summary>Middle center, at natural size.</summary>
		MiddleCenter = 4,
		/// <summary>Middle right, at natural size.</summary>
		MiddleRight = 5,
		/// <summary>Bottom left, at natural size.</summary>
		BottomLeft = 6,
		/// <summary>Bottom center, at natural size.</summary>
		BottomCenter = 7,
		/// <summary>Bottom right, at natural size.</summary>
		BottomRight = 8,
		/// <summary>Scaled to fit the cell, keeping its aspect ratio, and centered.</summary>
		Stretch = 9,
		/// <summary>Repeated over the cell.</summary>
		Tile = 10,
		/// <summary>Drawn into the whole cell rectangle.</summary>
		Actual = 11,
		/// <summary>Stretched over the cell in nine slices, keeping the corners.</summary>
		NineSlice = 12,
		/// <summary>Not drawn.</summary>
		None = 13,
	}

	/// <summary>
	/// Direction of cell text (the "Direction" style attribute). The values equal those of
	/// <see cref="TextDirectionEnum"/>; the cell renderer knows the rotations by their other names.
	/// </summary>
	internal enum LineBreakMode
	{
		/// <summary>Horizontal text.</summary>
		Default = 0,
		/// <summary>Text rotated to read upwards.</summary>
		Up = 1,
		/// <summary>Text rotated to read downwards.</summary>
		Down = 2,
		/// <summary>Horizontal text; the same as <see cref="Default"/>.</summary>
		None = Default,
		/// <summary>Text rotated to read upwards; the same as <see cref="Up"/>.</summary>
		LeftToRightVertical = Up,
		/// <summary>Text rotated to read downwards; the same as <see cref="Down"/>.</summary>
		RightToLeftVertical = Down,
	}

	/// <summary>
	/// What a cell shows (the "Display" style attribute). The values equal the first four of
	/// <see cref="DisplayEnum"/>, since both are read from the same attribute.
	/// </summary>
	internal enum DisplayMode
	{
		/// <summary>The text only.</summary>
		TextOnly = 0,
		/// <summary>The image only.</summary>
		ImageOnly = 1,
		/// <summary>The image and the text.</summary>
		Both = 2,
		/// <summary>Nothing.</summary>
		None = 3,
	}

	/// <summary>
	/// 3D effect of cell text (the "TextEffect" style attribute). The values equal those of
	/// <see cref="TextEffectEnum"/>, since both are read from the same attribute.
	/// </summary>
	internal enum TextEffect
	{
		/// <summary>Plain text.</summary>
		None = 0,
		/// <summary>A shadow one pixel below and right.</summary>
		Shadow = 1,
		/// <summary>An emboss one pixel above and left.</summary>
		Emboss = 2,
	}

	/// <summary>
	/// The parts of a cell a style draws. The values equal those of <see cref="DrawCellFlags"/>,
	/// which callers cast to this type.
	/// </summary>
	[Flags]
	internal enum BorderDefaults
	{
		/// <summary>The background and background image.</summary>
		Background = 1,
		/// <summary>The border.</summary>
		Border = 2,
		/// <summary>The content inside the padding.</summary>
		Content = 4,
		/// <summary>Background, border and content.</summary>
		Default = Background | Border | Content,
	}

	/// <summary>
	/// The edges and corners of a cell that lie on the edge of the selection marquee.
	/// </summary>
	[Flags]
	internal enum BorderState
	{
		/// <summary>No edge.</summary>
		None = 0,
		/// <summary>The left edge.</summary>
		Left = 1,
		/// <summary>The top edge.</summary>
		Top = 2,
		/// <summary>The right edge.</summary>
		Right = 4,
		/// <summary>The bottom edge.</summary>
		Bottom = 8,
		/// <summary>The top left corner.</summary>
		TopLeft = 16,
		/// <summary>The top right corner.</summary>
		TopRight = 32,
		/// <summary>The bottom left corner.</summary>
		BottomLeft = 64,
		/// <summary>The bottom right corner.</summary>
		BottomRight = 128,
	}
}
