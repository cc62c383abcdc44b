/*
 * Paints owner-drawn grid cells with conditional formatting and answers name-based column and cell
 * queries. DrawOwnerDrawCell works in a fixed order: background, margin inset, conditional border,
 * border and padding insets, data-bar image, icon, then content. Each step narrows the rectangle
 * that the next one receives. CreateStringFormat merges the grid style with the conditional style
 * into a GDI+ StringFormat, which both icon placement and text drawing use, and TransformMatrix
 * prepares vertical text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using C1.Win.CoditionalFormatting;
using C1.Win.FlexGrid;
using C1.Win.FlexGrid.Util;
using C1.Win.FlexGrid.Util.Styles;
using Style = C1.Win.FlexGrid.Util.Styles.Style;
using ScrollableControl = C1.Win.FlexGrid.Util.BaseControls.ScrollableControl;

internal class GridCellRenderer
{
	private GridContext _context;

	public GridCellRenderer(GridContext context)
	{
		_context = context;
	}

	private bool IsRtl
	{
		get { return _context.Grid.IsRightToLeftLayout; }
	}

	public IEnumerable<string> GetColumnNames()
	{
		// With no context, this returns null rather than an empty list.
		if (_context == null)
			return null;
		// Math.Min(0, Fixed) is 0 for any non-negative fixed count, so fixed columns are listed
		// too; unnamed columns are left out.
		int start = Math.Min(0, _context.Cols.Fixed);
		List<string> names = new List<string>();
		for (int col = start; col < _context.Cols.Count; col++)
		{
			string name = _context.Cols[col].Name;
			if (!string.IsNullOrEmpty(name))
				names.Add(name);
		}
		return names;
	}

	public object GetCellValueByName(int row, string name)
	{
		// An unknown name yields null, and so does a cell the context reports as invalid.
		int col = _context.Cols.IndexOf(name);
		if (col < 0)
			return null;
		if (_context.IsInvalidCell(row, col))
			return null;
		return _context.GetData(row, col);
	}

	public bool IsCellEditable(int row, int col)
	{
		if (row < 0 || row >= _context.Rows.Count)
			return false;
		// The indexer result is discarded. Editability comes only from the row bounds check and
		// IsInvalidCell.
		_ = _context.Rows[row];
		return !_context.IsInvalidCell(row, col);
	}

	internal int GetIconWidth(ItemFormattingEventArgs e, Style style, Rectangle rect)
	{
		// Returns the width the conditional icon takes after scaling, or 0 when there is no icon
		// or the rectangle is empty. The vertical alignment only shifts Y, so it never changes the
		// width.
		Image icon = e.Style?.Icon;
		if (icon != null && rect.Width > 0 && rect.Height > 0)
		{
			StringAlignment vAlign = CreateStringFormat(style, e.Style, null, false).LineAlignment;
			Rectangle destRect, srcRect;
			CalculateIconRects(icon, rect, vAlign, out destRect, out srcRect);
			return destRect.Width;
		}
		return 0;
	}

	internal void DrawOwnerDrawCell(OwnerDrawCellEventArgs de, ItemFormattingEventArgs e)
	{
		if (e.Style == null)
			return;
		IItemStyle colStyle = e.Style;
		Style styleForImpl = de.StyleDisplay;
		// A cell counts as highlighted only when its display style is named "Highlight", and such
		// cells keep the grid's own background.
		bool isHighlight = styleForImpl.GetName() == "Highlight";
		Rectangle rect = de.Bounds;
		// look if style has backcolor, overpaint cell otherwise.
		FillBackground(de, rect, colStyle.BackColor, isHighlight);
		// compute inner rectangle, taking into account margin
		Margins m = (Margins)styleForImpl.GetAttribute("Margins");
		rect = StyleContext.InnerRect(rect, m, IsRtl);
		// check if any area in cell left, otherwise leave
		if (rect.Width <= 0 || rect.Height <= 0)
		{
			return;
		}
		// The border is drawn on the margin-inset rectangle, before the border width is removed
		// from it.
		DrawConditionalBorder(de, rect, colStyle.BorderColor);
		// apply border, taking into account border size
		BorderPainter border = (BorderPainter)styleForImpl.GetAttribute("Border");
		rect = border.GetInnerRect(rect, IsRtl);
		// ajust for padding
		m = (Margins)styleForImpl.GetAttribute("Padding");
		rect = StyleContext.InnerRect(rect, m, IsRtl);
		DrawLevels(de, colStyle, rect);
		// rect is passed by ref so the icon's width is cut from it, on the left in LTR and the
		// right in RTL, and the content is laid out beside the icon.
		DrawConditionalIcon(de, colStyle, ref rect);
		DrawCellContent(de, styleForImpl, colStyle, rect, isHighlight);
		de.Handled = true;
	}

	private void FillBackground(OwnerDrawCellEventArgs de, Rectangle rect, Color backColor, bool highlight )
	{
		// The grid paints the background itself when the conditional style has no color, the cell
		// is highlighted, or search character ranges must show.
		if ((backColor.IsEmpty || highlight ||
			(de.CharRanges != null && de.CharRanges.Count > 0)))
			de.DrawCell(DrawCellFlags.Background);
		else using (Brush br = new SolidBrush(backColor))
				de.Graphics.FillRectangle(br, rect);
	}

	private void DrawConditionalBorder(OwnerDrawCellEventArgs de, Rectangle rect, Color color)
	{
		// With no conditional color the grid's own border is drawn. Otherwise the rectangle moves
		// one pixel up and left unless it is already at 0, so (10,5) becomes (9,4) and (0,5)
		// becomes (0,4).
		if (!color.IsEmpty)
		{
			Rectangle newRect = rect;
			if (newRect.X > 0)
				newRect.X -= 1;
			if (newRect.Y > 0)
				newRect.Y -= 1;

			using (Pen pen = new Pen(color))
				de.Graphics.DrawRectangle(pen, newRect);
		}
		else de.DrawCell(DrawCellFlags.Border);
	}

	// draw data bar, icon and shading
	private void DrawLevels(OwnerDrawCellEventArgs de, IItemStyle colStyle, Rectangle rect)
	{
		// The histogram image is created for this rectangle on each call and disposed right after
		// drawing.
		Image image = colStyle.GetHistogramImage(rect);
		if (image != null)
		{
			de.Graphics.DrawImage(image, rect);
			image.Dispose();
		}
	}

	private void DrawConditionalIcon(OwnerDrawCellEventArgs de, IItemStyle colStyle, ref Rectangle rect)
	{
		Image icon = colStyle.Icon;
		if (icon != null)
		{
			Rectangle destRect, srcRect;
			StringAlignment vAlign = CreateStringFormat(de.StyleDisplay, colStyle, de.Text, false).LineAlignment;
			CalculateIconRects(icon, rect, vAlign, out destRect, out srcRect);
			de.Graphics.DrawImage(icon, destRect, srcRect, GraphicsUnit.Pixel);
			rect.Width -= destRect.Width;
			if (!IsRtl)
				rect.X += destRect.Width;
		}
	}

	internal void CalculateIconRects(Image image, Rectangle rect, StringAlignment vAlign, out Rectangle destRect, out Rectangle srcRect)
	{
		// Icons are scaled down to the default row height, never up. With a 20-pixel row, a 32x32
		// icon and a rect 100 wide and 10 high, the scale is 0.625 and the drawn icon is 20x10.
		// The source is 32 wide and round(10/0.625)=16 high; when centered, srcRect.Y is
		// (32-16)/2=8.
		int iconRowHeight = Math.Min(_context.Grid.Rows.DefaultSizeDisplay, image.Height);
		float scaleFactor = (iconRowHeight == image.Height) ? 1 : ((float)iconRowHeight / image.Height);

		int iconWidth = Math.Min((int)Math.Round(image.Width * scaleFactor), rect.Width);
		int iconHeight = Math.Min(iconRowHeight, rect.Height);

		int width = Math.Min(image.Width, (int)Math.Round(rect.Width / scaleFactor));
		int height = Math.Min(image.Height, (int)Math.Round(rect.Height / scaleFactor));

		destRect = new Rectangle(rect.X, rect.Y, iconWidth, iconHeight); // rect.X already adjusted for RTL
		srcRect = new Rectangle(0, 0, width, height);
		// Near keeps both rectangles at the top. Center and Far move the drawn icon down and crop
		// the source from its middle or its bottom.
		switch (vAlign)
		{
			case StringAlignment.Center:
				destRect.Y += (int)((rect.Height - iconHeight) * 0.5f);
				srcRect.Y = (int)((image.Height - height) * 0.5f);
				break;
			case StringAlignment.Far:
				destRect.Y += rect.Height - iconHeight;
				srcRect.Y = image.Height - height;
				break;
		}
	}

	private void DrawCellContent(OwnerDrawCellEventArgs de, Style style, IItemStyle colStyle, Rectangle rect, bool highlight)
	{
		if (de.SparklineValue == null)
		{
			// A regular-font cell with no conditional color, alignment or icon is drawn wholly by
			// the grid.
			if (colStyle.FontStyle == FontStyle.Regular)
			{
				Color clr = colStyle.ForeColor;
				if (clr.IsEmpty && colStyle.TextAlignment == default(ContentAlignment) &&
					colStyle.Icon == null)
				{
					de.DrawCell(DrawCellFlags.Content);
					return;
				}
			}
			Image image = de.Image;
			string text = de.Text;
			Image i = de.DrawImage;
			DisplayEnum display = (DisplayEnum)style.GetAttribute("Display");
			// ImageOnly drops the text, TextOnly drops the cell image, and None draws nothing; any
			// other mode keeps both.
			switch (display)
			{
				case DisplayEnum.ImageOnly:
					text = null;
					break;
				case DisplayEnum.TextOnly:
					image = null;
					break;
				case DisplayEnum.None:
					return;
			}
			// de.DrawImage is painted first. de.Image is then painted alone, or combined with it
			// through DrawImageInCell.
			if (i != null)
				ImagePainter.PaintImage(style, de.Graphics, rect, i, (ImageAlignment)style.GetAttribute("AlignImage"), IsRtl);
			bool img = image != null;
			bool txt = text != null && text.Length > 0;
			if (!(img || txt))
				return;
			if (img && (i == null))
				ImagePainter.PaintImage(style, de.Graphics, rect, de.Image, (ImageAlignment)style.GetAttribute("AlignImage"), IsRtl);
			else if (img && i != null)
				ImagePainter.DrawImageInCell(style, de.Graphics, rect, de.Image, (ImageAlignment)style.GetAttribute("AlignImage"), IsRtl, i);
			// Only Stack display moves the text out of the area the images cover. In other modes
			// the text is drawn in the same rectangle.
			if ((img || i != null) && txt && display == DisplayEnum.Stack)
				rect = ImagePainter.GetRemainingBounds(style, rect, image, IsRtl, i);
			if (txt)
				DrawText(de, style, colStyle, rect, highlight);
			return;
		}
		// Cells that carry a sparkline value are painted by the grid.
		de.DrawCell(DrawCellFlags.Content);
	}

	// draw the text of the cell in a given rect
	private void DrawText(OwnerDrawCellEventArgs de, Style style, IItemStyle colStyle, Rectangle rect, bool highlight)
	{
		string text = de.Text;
		if (text == null || text.Length == 0 || rect.Width <= 0 || rect.Height <= 0)
			return;
		// Text longer than 32000 characters is cut to its first 32000 before it is drawn.
		if (text.Length > 32000)
			text = text.Substring(0, 32000);
		Font font = (Font)style.GetAttribute("Font");
		// A derived font is made for a non-regular conditional style and disposed at the end; the
		// style's own font is never disposed here.
		if (colStyle.FontStyle != FontStyle.Regular)
			font = new Font(font, colStyle.FontStyle);
		// A non-empty conditional fore color wins. Otherwise the color comes from the style's
		// ForeColor, read as a SolidBrush.
		var color = colStyle.ForeColor.IsEmpty ? ((SolidBrush)style.GetAttribute("ForeColor")).Color : colStyle.ForeColor;
		Brush hilBrush = (Brush)style.GetAttribute("SearchBackColor");
		TextEffectEnum textEffect = (TextEffectEnum)style.GetAttribute("TextEffect");
		LineBreakMode dir = (LineBreakMode)style.GetAttribute("Direction");
		// When HasZeroWidthChars is true, GDI TextRenderer with TextFormatFlags draws the text.
		// Otherwise GDI+ DrawString with a StringFormat and an optional rotation is used.
		if (ImagePainter.HasZeroWidthChars(text, dir, !_context.Grid.UseCompatibleTextRendering))
		{
			var hilColor = ((SolidBrush)hilBrush).Color;
			TextFormatFlags format = ImagePainter.GetTextFormatFlags(style, colStyle, text, IsRtl);
			if (textEffect != TextEffectEnum.Flat)
			{
				// Raised text first draws a shadow copy one pixel down and right; any other
				// non-flat effect draws it one pixel up and left. The rect is then moved back for
				// the main text.
				int offs = (textEffect == TextEffectEnum.Raised) ? 1 : -1;
				SolidBrush br = (textEffect == TextEffectEnum.Raised) ? StyleContext.ShadowBrush : StyleContext.EmbossBrush;
				rect.Offset(offs, offs);
				TextRenderer.DrawText(de.Graphics, text, font, rect, br.Color, format);
				rect.Offset(-offs, -offs);
			}
			C1.Win.Drawing.StringRendererGDI.HighlightSubstring(de.Graphics, font, format, color, rect, text, hilColor, de.CharRanges);
		}
		else
		{
			// A rect no taller than one line of "A" counts as single-line, and CreateStringFormat
			// then top-aligns the text and lets it overflow.
			bool noWrap = rect.Height <= de.Graphics.MeasureString("A", font).Height;
			using (StringFormat format = CreateStringFormat(style, colStyle, text, noWrap))
			{
				Matrix matrix = null;
				GraphicsState saveState = null;
				TransformMatrix(de.Graphics, rect, dir, text, format, out matrix, out saveState);
				if (textEffect != TextEffectEnum.Flat)
				{
					int offs = (textEffect == TextEffectEnum.Raised) ? 1 : -1;
					SolidBrush br = (textEffect == TextEffectEnum.Raised) ? StyleContext.ShadowBrush : StyleContext.EmbossBrush;
					rect.Offset(offs, offs);
					de.Graphics.DrawString(text, font, br, rect, format);
					rect.Offset(-offs, -offs);
				}
				using (SolidBrush br = new SolidBrush(color ))
					C1.Win.Drawing.StringRendererGDIPlus.HighlightSubstring(de.Graphics, font, format, br, rect, text, hilBrush, de.CharRanges);
				// A state exists only when TransformMatrix rotated the graphics. Restoring it
				// undoes the rotation before the matrix is disposed.
				if (saveState != null)
				{
					de.Graphics.Restore(saveState);
					matrix.Dispose();
				}
			}
		}
		if (colStyle.FontStyle != FontStyle.Regular)
			font.Dispose();
	}

	internal StringFormat CreateStringFormat(Style style, IItemStyle cstyle, string text, bool noWrap)
	{
		// Once the grid is disposed, this returns null instead of a format.
		if (_context.Grid.IsDisposed)
			return null;
		if (text == null)
			text = string.Empty;
		// RTL layout drives alignment, trailing spaces and direction below.
		bool rtl = IsRtl;
		// This starts from a copy of the style's own format and then overrides alignment and
		// flags.
		StringFormat format = new StringFormat(style.GetStringFormat());
		format.Trimming = (StringTrimming)style.GetAttribute("Trimming");
		bool wrapText = (bool)style.GetAttribute("Wrap");
		SetStringFormatFlags(format, StringFormatFlags.NoWrap, !wrapText);
		// A conditional TextAlignment overrides both grid alignments. The row of each
		// ContentAlignment value maps to LineAlignment and the column maps to Alignment.
		if (cstyle.TextAlignment != default(ContentAlignment)) {
			switch (cstyle.TextAlignment) {
				case ContentAlignment.TopLeft:
					format.LineAlignment = StringAlignment.Near;
					format.Alignment = StringAlignment.Near;
					break;
				case ContentAlignment.TopCenter:
					format.LineAlignment = StringAlignment.Near;
					format.Alignment = StringAlignment.Center;
					break;
				case ContentAlignment.TopRight:
					format.LineAlignment = StringAlignment.Near;
					format.Alignment = StringAlignment.Far;
					break;
				case ContentAlignment.MiddleLeft:
					format.LineAlignment = StringAlignment.Center;
					format.Alignment = StringAlignment.Near;
					break;
				case ContentAlignment.MiddleCenter:
					format.LineAlignment = StringAlignment.Center;
					format.Alignment = StringAlignment.Center;
					break;
				case ContentAlignment.MiddleRight:
					format.LineAlignment = StringAlignment.Center;
					format.Alignment = StringAlignment.Far;
					break;
				case ContentAlignment.BottomLeft:
					format.LineAlignment = StringAlignment.Far;
					format.Alignment = StringAlignment.Near;
					break;
				case ContentAlignment.BottomCenter:
					format.LineAlignment = StringAlignment.Far;
					format.Alignment = StringAlignment.Center;
					break;
				case ContentAlignment.BottomRight:
					format.LineAlignment = StringAlignment.Far;
					format.Alignment = StringAlignment.Far;
					break;
			}
		} else {
			switch ((CellHorzAlignment)style.GetAttribute("AlignHorz"))
			{
				case CellHorzAlignment.Near:
				case CellHorzAlignment.Start:
					format.Alignment = StringAlignment.Near;
					break;
				case CellHorzAlignment.Far:
					format.Alignment = StringAlignment.Far;
					break;
				case CellHorzAlignment.Auto:
					// Auto right-aligns numeric text in LTR, so "42" is Far and "abc" is Near. In
					// RTL it picks Near, which the numeric swap below turns into Far for numbers.
					format.Alignment = rtl ? StringAlignment.Near : (Types.IsNumeric(text) ? StringAlignment.Far : StringAlignment.Near);
					break;
				case CellHorzAlignment.Center:
					format.Alignment = StringAlignment.Center;
					break;
			}
			switch ((CellVertAlignment)style.GetAttribute("AlignVert")) {
				case CellVertAlignment.Top:
					format.LineAlignment = StringAlignment.Near;
					break;
				case CellVertAlignment.Middle:
					format.LineAlignment = StringAlignment.Center;
					break;
				case CellVertAlignment.Bottom:
					format.LineAlignment = StringAlignment.Far;
					break;
			}
		}
		// Single-line rects drop LineLimit and NoClip and pin the text to the top. Multi-line
		// rects show only whole lines and are clipped only when Trimming is None.
		if (noWrap)
		{
			SetStringFormatFlags(format, StringFormatFlags.LineLimit, false);
			SetStringFormatFlags(format, StringFormatFlags.NoClip, false);
			format.LineAlignment = StringAlignment.Near;
		}
		else
		{
			SetStringFormatFlags(format, StringFormatFlags.LineLimit, true);
			SetStringFormatFlags(format, StringFormatFlags.NoClip, format.Trimming != StringTrimming.None);
		}
		// Trailing spaces are measured only when they sit on the aligned edge, far in LTR or near
		// in RTL. This way "abc " aligned right is pushed inward by its space.
		if (text.EndsWith(" ") &&
			(((format.Alignment == StringAlignment.Far) && !rtl) ||
			((format.Alignment == StringAlignment.Near) && rtl)))
		{
			SetStringFormatFlags(format, StringFormatFlags.MeasureTrailingSpaces, true);
		}
		else if ((format.FormatFlags & StringFormatFlags.MeasureTrailingSpaces) != 0)
			 SetStringFormatFlags(format, StringFormatFlags.MeasureTrailingSpaces, false);
		// numbers keep left-to-right order in RTL layout
		if ((rtl) && (Types.IsNumeric(text)))
		{
			// Numbers are drawn left to right even in RTL layout. Their alignment is mirrored so
			// they stay on the same visual side as other RTL text.
			SetStringFormatFlags(format, StringFormatFlags.DirectionRightToLeft, false);
			switch (format.Alignment)
			{
				case StringAlignment.Near: format.Alignment = StringAlignment.Far; break;
				case StringAlignment.Far: format.Alignment = StringAlignment.Near; break;
			}
		}
		else
			SetStringFormatFlags(format, StringFormatFlags.DirectionRightToLeft, rtl);
		// The vertical flag is cleared here and only TransformMatrix sets it again.
		SetStringFormatFlags(format, StringFormatFlags.DirectionVertical, false);
		return format;
	}

	/// <summary>
	/// Does nothing once the grid is disposed, which leaves the flags as they were.
	/// </summary>
	private void SetStringFormatFlags(StringFormat format, StringFormatFlags flags, bool set)
	{
		if (_context.Grid.IsDisposed)
			return;
		format.FormatFlags = set ? (format.FormatFlags | flags) : (format.FormatFlags & ~flags);
	}

	/// <summary>
	/// Gets a matrix to change a string layout to a text direction. 
	/// </summary>
	void TransformMatrix(Graphics graphics, Rectangle destRect, 
		LineBreakMode direction, string text, StringFormat format, out Matrix matrix, out GraphicsState saveState)
	{
		matrix = null;
		saveState = null;
		// With no direction, the graphics and the format are left untouched and both outputs stay
		// null.
		if (direction != LineBreakMode.None)
		{
			// CJK text is not rotated
			bool isCJK = false;
			foreach (char c in text)
			{
				if (c >= 0x3000 && c <= 0x303f || // cjk symbol and punctuation (0x3000 - 0x303F)
					c >= 0x3040 && c <= 0x309F || // hiragana (0x3040 - 0x309F)
					c >= 0x30A0 && c <= 0x30FF || // katakana (0x30A0 - 0x30FF)
					c >= 0xFF00 && c <= 0xFFEF || // halfwidth and fullwidth forms (0xFF00 - 0xFFEF)
					c >= 0x4E00 && c <= 0x9FAF)   // CJK ideograms (0x4E00 - 0x9FAF) Common and uncommon CJK characters
				{
					isCJK = true;
					break;
				}
			}
			// Any CJK character turns upward vertical into plain vertical, so CJK text is never
			// rotated.
			if(isCJK && direction == LineBreakMode.LeftToRightVertical)
				direction = LineBreakMode.RightToLeftVertical;
			switch (direction)
			{
				case LineBreakMode.LeftToRightVertical: // rotate to up
				{
					SetStringFormatFlags(format, StringFormatFlags.DirectionVertical, true);
					SetStringFormatFlags(format, StringFormatFlags.DirectionRightToLeft, true);
					saveState = graphics.Save();
					matrix = new Matrix();
					// This rotates 180 degrees about the rect's center so the vertical text reads
					// bottom to top. Assigning Transform replaces any existing transform instead
					// of combining with it, and the caller restores saveState.
					matrix.RotateAt(180f, new PointF(destRect.X + destRect.Width / 2, destRect.Y + destRect.Height / 2));
					graphics.Transform = matrix;
				}
				break;
				case LineBreakMode.RightToLeftVertical:
				{
					SetStringFormatFlags(format, StringFormatFlags.DirectionVertical, true);
					SetStringFormatFlags(format, StringFormatFlags.DirectionRightToLeft, true);
				}
				break;
			}
		}
	}
}
