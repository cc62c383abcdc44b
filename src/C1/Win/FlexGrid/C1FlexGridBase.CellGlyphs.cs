/*
 * Paints grid cells together with their decorations: outline-level buttons and tree indents,
 * header glyphs for sort, filter, pin and expression editing, row-header glyphs for errors, new
 * rows, the current row and detail rows, and the column-picker tool icon. DrawCellCore picks one
 * path per cell. Sparkline cells go straight to PaintCell, and tree cells get widened padding.
 * Otherwise GetCellGlyphs collects the glyph images, the cell is painted with padding that leaves
 * room for them, and each glyph is then drawn at a position computed from the cell rectangle and
 * border width. Most glyph getters share a rectangle passed by reference whose width shrinks as
 * each image is taken, so later glyphs are dropped once the cell runs out of room. The file also
 * resolves error text from events, validation rules and IDataErrorInfo, tracks hover ranges for
 * repainting, picks header theme states, and decides when editing and edit buttons are allowed.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Linq;
using Color = System.Drawing.Color;
using Control = System.Windows.Forms.Control;
using Font = System.Drawing.Font;
using Image = System.Drawing.Image;
using Clipboard = System.Windows.Forms.Clipboard;
using MouseButtons = System.Windows.Forms.MouseButtons;


namespace C1.Win.FlexGrid
{
	public abstract partial class C1FlexGridBase : Util.BaseControls.ScrollableControl, C1.Win.FlexGrid.MultiRow.IFlexGridMultiRow, IGridHost, C1.Win.CoditionalFormatting.IFormattableView, IFlexDataGrid, ISupportInitialize
	{
		#region NotPublic
		/// <summary>
		/// Every path ends in at least one PaintCell call, and glyphs are drawn on top of what it
		/// painted. The padding attribute of the style is changed before PaintCell and put back
		/// afterwards, so the text is laid out beside the glyphs rather than under them.
		/// </summary>
		internal void DrawCellCore(Graphics g, int r, int c, Util.Styles.Style cs, Rectangle cellRect, string text, IList<CharacterRange> matchRanges, Image img, DrawCellFlags flags, Sparkline sparkline, DrawColorMode drawColorMode = DrawColorMode.Color, Image defaultimg = null)
		{
			// A cell with a sparkline skips all outline, glyph and picker handling and is painted
			// directly at the end.
			if (sparkline == null)
			{
				// The cell under the editor keeps its background and border but not its content,
				// because the editor shows the value.
				if (IsEditingCell(r, c))
					flags &= ~DrawCellFlags.Content;

				// Rows excluded from the outline get level 0, so they take neither the button bar
				// nor the tree indent.
				var level = !Rows[r].IsOutlineExcluded ? Tree.GetTreeWidth(c) : 0;

				// The first fixed row of a tree column holds the outline button bar. The bar takes
				// a slice of the rectangle, and the rest is returned.
				if (r == 0 && Rows.Fixed > 0 && level > 0 &&
					(engine.Tree.HasStyle(TreeStyleFlags.ButtonBar) || engine.Tree.HasStyle(TreeStyleFlags.Columns)))
				{
					cellRect = DrawOutlineButtons(g, r, c, cs, flags, cellRect, text, img, drawColorMode, engine.Tree.HasStyle(TreeStyleFlags.Columns));
					// Clearing every flag means the later PaintCell draws nothing over what
					// DrawOutlineButtons already painted. Glyph placement still runs against the
					// narrowed rectangle.
					flags &= ~DrawCellFlags.All;
				}
				else
					if (level > 0 && cellRect.Width > 12 && (r >= Rows.Fixed || SubtotalPosition == SubtotalPositionEnum.AboveData) && Rows[r].Node != null)
					{
						var node = Rows[r].Node;
						if (node.Level >= 0)
						{
							// The indent grows with depth, for example level 1 with an indent of
							// 16 gives (1 + 1) * 16 = 32 pixels of extra left padding.
							var indentSize = (node.Level + 1) * engine.Tree.Indent;
							var margins = (Margins)cs.GetAttribute("Padding");
							margins.Left += indentSize;
							PaintCell(g, r, c, cs, cellRect, text, matchRanges, img, flags, null, drawColorMode, defaultimg);
							// The padding is restored before the tree lines and buttons are drawn
							// into the unindented rectangle, so later cells sharing the style are
							// not shifted.
							margins.Left -= indentSize;

							engine.Tree.DrawTree(this, g, cellRect, node, r, drawColorMode);
							return;
						}
					}



				// When true, the sort glyph is drawn in a top strip of the header, so it does not
				// reserve right padding. When false, it sits in line with the other right-side
				// glyphs.
				bool alwaysShowGlyphs = ShowSortPosition == ShowSortPositionEnum.Top || (
					ShowSortPosition == ShowSortPositionEnum.Auto && (AllowFiltering || pinMode != AllowPinning.None)
				);

				Image glyphLeft = null;
				Image glyphRight = null;
				Image glyphSort = null;
				Image glyphExpression = null;
				Image glyphPin = null;
				Image glyphDetail = null;
				if (GetCellGlyphs(
						r, c, cellRect,
						out glyphLeft, out glyphRight, out glyphSort,
						out glyphExpression, out glyphPin, out glyphDetail
				))
				{
					// The field column index, not the visual column, is what the sort order list
					// is keyed on below.
					int col = gridLayout.GetFieldColumnIndex(r, c);
					Margins margins = (Margins)cs.GetAttribute("Padding");
					// A clone is kept because several glyphs add to the same margins, and both
					// sides must return to their exact prior values.
					Margins savedMargins = (Margins)margins.Clone();
					if (glyphLeft != null)
					{
						// In right-to-left layout the left glyph is drawn on the right, so the
						// padding it reserves is mirrored too.
						if (IsRightToLeftLayout) margins.Right += glyphLeft.Width;
						else margins.Left += glyphLeft.Width;
					}

					if (glyphRight != null)
					{
						if (IsRightToLeftLayout) margins.Left += glyphRight.Width;
						else margins.Right += glyphRight.Width;
					}

					if (glyphSort != null && !alwaysShowGlyphs)
						margins.Right += glyphSort.Width;
					// In right-to-left layout the expression and detail glyphs are placed after
					// the left glyph rather than at the right edge, so they reserve no right
					// padding here.
					if (glyphExpression != null && !(IsRightToLeftLayout))
						margins.Right += glyphExpression.Width;
					if (glyphDetail != null && !(IsRightToLeftLayout))
						margins.Right += glyphDetail.Width;

					PaintCell(g, r, c, cs, cellRect, text, matchRanges, img, flags, null, drawColorMode, defaultimg);
					margins.Left = savedMargins.Left;
					margins.Right = savedMargins.Right;

					var defaultStyle = GridContext.DefaultStyle;
					CellBorder border = new CellBorder(cs);
					// With differing border directions only the vertical border width matters,
					// since glyphs are offset horizontally from the left and right edges.
					var sizeBorder = border.Direction == BorderDirEnum.BothDifferent
						? border.VerticalWidth
						: border.Width;

					if (glyphLeft != null)
					{
						Rectangle rGlyph = cellRect;
						rGlyph.Width = glyphLeft.Width;
						rGlyph.X += sizeBorder;
						defaultStyle.DrawImageOnly(g, rGlyph, glyphLeft, drawColorMode, null);
						rGlyph.X += glyphLeft.Width;
					}

					if (glyphRight != null)
					{
						Rectangle rGlyph = cellRect;
						// The right glyph is flush with the right edge inside the border. For
						// example, a cell at X 0 and width 100 with a 16-pixel glyph and a 1-pixel
						// border gives X = 100 - 16 - 1 = 83.
						rGlyph.X = rGlyph.Right - glyphRight.Width - sizeBorder;
						rGlyph.Width = glyphRight.Width;
						defaultStyle.DrawImageOnly(g, rGlyph, glyphRight, drawColorMode, null);
						rGlyph.Width = 0;
					}

					if (glyphExpression != null)
					{
						Rectangle rGlyph = cellRect;
						if (IsRightToLeftLayout)
							rGlyph.X = rGlyph.X + (glyphLeft != null ? glyphLeft.Width : 4) + sizeBorder;
						else
							rGlyph.X = rGlyph.Right - (glyphRight != null ? glyphRight.Width : 0) - glyphExpression.Width - sizeBorder;
						rGlyph.Width = glyphExpression.Width;
						defaultStyle.DrawImageOnly(g, rGlyph, glyphExpression, drawColorMode, null);
						rGlyph.Width = 0;
					}

					if (glyphDetail != null)
					{
						Rectangle rGlyph = cellRect;
						if (IsRightToLeftLayout)
							rGlyph.X = rGlyph.X + (glyphLeft != null ? glyphLeft.Width : 4) + (glyphExpression != null ? glyphExpression.Width : 0) + sizeBorder;
						else
							rGlyph.X = rGlyph.Right - (glyphRight != null ? glyphRight.Width : 0) - (glyphExpression != null ? glyphExpression.Width : 0) - glyphDetail.Width - sizeBorder;
						rGlyph.Width = glyphDetail.Width;
						defaultStyle.DrawImageOnly(g, rGlyph, glyphDetail, drawColorMode, null);
						rGlyph.Width = 0;
					}

					if (glyphPin != null)
					{
						Rectangle rGlyph = cellRect;
						if (IsRightToLeftLayout)
						{
							// In right-to-left layout the pin is centred in the cell and then
							// shifted by the border. For example, width 100 and a 16-pixel pin
							// give X + (100 - 16) / 2 = X + 42, minus the border.
							rGlyph.X = rGlyph.Right - glyphPin.Width - (rGlyph.Width - glyphPin.Width) / 2 - sizeBorder;
							rGlyph.Width = glyphPin.Width;
							defaultStyle.DrawImageOnly(g, rGlyph, glyphPin, drawColorMode, null);
							rGlyph.Width = 0;
						}
						else
						{
							// The pin goes left of the filter (right) glyph and the expression glyph,
							// where the hit test takes the click that pins.
							rGlyph.X = rGlyph.Right - (glyphRight != null ? glyphRight.Width : 0) - (glyphExpression != null ? glyphExpression.Width : 0) - glyphPin.Width - sizeBorder;
							rGlyph.Width = glyphPin.Width;
							defaultStyle.DrawImageOnly(g, rGlyph, glyphPin, drawColorMode, null);
							rGlyph.X += glyphPin.Width;
						}
					}

					if (glyphSort != null)
					{
						Rectangle rFilter = cellRect;
						string sortPositionText = null;
						Util.Styles.Style sortPositionStyle = null;
						System.Drawing.Rectangle rectText = Rectangle.Empty;
						int widthTextRect = -1;
						int heightTextRect = -1;

						// Sort order numbers appear only when more than one column is sorted. A
						// single sort shows the arrow alone.
						if (columnList != null && columnList.Count > 1)
						{
							var sortPosition = columnList.GetPosition(Cols[col]) + 1;
							// A result of 0 means the column was not found in the list, so no
							// number is drawn.
							if (sortPosition > 0)
							{
								sortPositionText = sortPosition.ToString();
								sortPositionStyle = cs.DeepClone(false);
								Font fontGlyph = cs.GetAttribute("Font") as Font;
								sortPositionStyle.SetAttribute("AlignHorz", CellHorzAlignment.Center, false);
								sortPositionStyle.SetAttribute("AlignVert", CellVertAlignment.Middle, false);
								if (fontGlyph != null)
								{
									// The number's font is sized from the glyph, glyph height plus
									// 3 pixels. The clone keeps the cell's other style attributes
									// untouched.
									fontGlyph = new Font(fontGlyph.FontFamily, glyphSort.Height + 3, fontGlyph.Style, GraphicsUnit.Pixel, fontGlyph.GdiCharSet, fontGlyph.GdiVerticalFont);
									sortPositionStyle.SetAttribute("Font", fontGlyph, false);
								}
							}
						}

						rectText = Rectangle.Empty;
						widthTextRect = -1;
						heightTextRect = -1;

						if (!string.IsNullOrEmpty(sortPositionText))
						{
							widthTextRect = sortPositionStyle.MeasureText(g, sortPositionText);
							heightTextRect = sortPositionStyle.MeasureRowText(g, widthTextRect, sortPositionText);
							rectText = rFilter;
						}

						if (alwaysShowGlyphs)
						{
							if (IsRightToLeftLayout)
							{
								if (!rectText.IsEmpty)
								{
									// With a number present, the arrow moves half its width toward
									// the cell's far side, and the number goes one glyph width
									// past it on the other side.
									rFilter.X += glyphSort.Width / 2;
									rectText.X = rFilter.X - glyphSort.Width;
								}
							}
							else  // not IsMirrored
							{
								if (!rectText.IsEmpty)
								{
									// For example, an 8-pixel arrow at X moves to X - 4, and the
									// number starts at X - 4 + 8 = X + 4.
									rFilter.X -= glyphSort.Width / 2;
									rectText.X = rFilter.X + glyphSort.Width;
								}
							}

							if (!rectText.IsEmpty)
							{
								// The number is raised by a quarter of its height so that it lines
								// up with the arrow in the top strip.
								rectText.Y = rFilter.Y - heightTextRect / 4;
								rectText.Height = heightTextRect;
							}
							// Limiting the height to the glyph keeps the arrow in the top strip
							// instead of centring it in the full header.
							rFilter.Height = glyphSort.Height;
						}
						else
						{
							if (IsRightToLeftLayout)
							{
								// Right-to-left places the sort arrow after the left glyph, or
								// after a 4-pixel gap.
								rFilter.X = rFilter.X + (glyphLeft != null ? glyphLeft.Width : 4) + sizeBorder;
								if (!rectText.IsEmpty)
								{
									rFilter.X += glyphSort.Width / 2;
									rectText.X = rFilter.X - glyphSort.Width / 3 * 2;
								}
							}
							else  // not IsMirrored
							{
								// Left-to-right places the arrow before the right glyph (or a
								// 4-pixel gap) and the expression glyph. For example, 100 - 8 - 16
								// - 0 - 1 = 75 with an 8-pixel arrow and a 16-pixel right glyph.
								rFilter.X = rFilter.Right - glyphSort.Width - (glyphRight != null ? glyphRight.Width : 4) - (glyphExpression != null ? glyphExpression.Width : 0) - sizeBorder;
								if (!rectText.IsEmpty)
								{
									rFilter.X -= glyphSort.Width / 2;
									// The integer division truncates. An 8-pixel arrow gives 8 / 3
									// * 2 = 4, so after the half-width shift to 71 the number
									// starts at 75.
									rectText.X = rFilter.X + glyphSort.Width / 3 * 2;
								}
							}

							if (!rectText.IsEmpty)
							{
								rectText.Y = rFilter.Y - heightTextRect / 3;
								rectText.Width = widthTextRect;
							}

							rFilter.Width = glyphSort.Width;
						}

						if (!string.IsNullOrEmpty(sortPositionText))
						{
							sortPositionStyle.DrawWithStyle(g, rectText, sortPositionText, null, BorderDefaults.Content, drawColorMode, null);
						}
						defaultStyle.DrawImageOnly(g, rFilter, glyphSort, drawColorMode, null);
					}
					// Once glyphs were drawn the cell is finished, so the final PaintCell must not
					// run again over them.
					return;
				}
				else if (r == 0 && c == 0 && ColumnPickerInfo.ShowToolButton && text.Length > 0)
				{
					if (HoverCell.X == r && HoverCell.Y == c)
					{
						Rectangle rbuttonTool = cellRect;
						rbuttonTool.Width = ColumnPickerIcon.Width;

						if (!IsRightToLeftLayout)
							rbuttonTool.X = cellRect.Width - ColumnPickerIcon.Width;

						Margins margins = (Margins)cs.GetAttribute("Padding");
						int savedRightMargin = margins.Right;
						margins.Right = margins.Right + rbuttonTool.Width;
						PaintCell(g, r, c, cs, cellRect, text, matchRanges, img, flags, null, drawColorMode, defaultimg);
						margins.Right = savedRightMargin;
						GridContext.DefaultStyle.DrawImageOnly(g, rbuttonTool, ColumnPickerIcon, drawColorMode, null);
						return;
					}
				}
				else if (r == 0 && c == 0 && ColumnPickerInfo.ShowToolButton && text.Length == 0)
				{
					PaintCell(g, r, c, cs, cellRect, text, matchRanges, img, flags, null, drawColorMode, defaultimg);
					GridContext.DefaultStyle.DrawImageOnly(g, cellRect, ColumnPickerIcon, drawColorMode, null);
					return;
				}
			}
			PaintCell(g, r, c, cs, cellRect, text, matchRanges, img, flags, sparkline, drawColorMode, defaultimg);
		}

		/// <summary>
		/// Splits a header cell into one button per outline level plus a final "*" button, then
		/// draws the original text in the rest of the cell and returns that rest. For example,
		/// CurrentMaxLevel 1 gives buttons "1", "2" and "*".
		/// </summary>
		internal Rectangle DrawOutlineButtons(Graphics g, int r, int c, Util.Styles.Style cs,
			DrawCellFlags flags, Rectangle cellRect, string text, Image img, DrawColorMode drawColorMode = DrawColorMode.Color, bool columns = false)
		{
			// The buttons are drawn with a clone, so centring their text does not change the
			// caller's style.
			Util.Styles.Style newcs = cs.DeepClone(false);

			CellStyle t = new CellStyle(newcs);
			Rectangle rTemp = Rectangle.Empty;
			string textTemp = string.Empty;
			Image imgTemp = null;

			int numberOfOutlineElements = engine.Rows.CurrentMaxLevel + 1;
			// The bar width is counted from the number of buttons drawn. The loop runs from 0 to
			// numberOfOutlineElements inclusive, which is one more than numberOfOutlineElements.
			int numberOfNotEmptyElementForBar = numberOfOutlineElements + 1;
			// draw background cell for button
			if (!drawColumnHeadersThemed)
			{
				// Without themes or a renderer, the background is painted once for the whole cell,
				// and the Background flag is then removed so that the segments do not repaint it.
				if (GetRenderer() == null
				&& (flags & DrawCellFlags.Background) != 0)
					PaintCell(g, r, c, cs, cellRect, null, null, null, DrawCellFlags.Background, null, drawColorMode);
				flags &= ~DrawCellFlags.Background;
			}

			for (int i = 0; i <= numberOfOutlineElements; i++)
			{
				newcs.SetAttribute("AlignHorz", CellHorzAlignment.Center, false);
				rTemp = Tree.GetLevelRect(cellRect, i, IsRightToLeftLayout);
				textTemp = i != numberOfOutlineElements ? (i + 1).ToString() : "*";

				imgTemp = null;
				if (drawMode == DrawModeEnum.OwnerDraw)
				{
					OwnerDrawOutlineButtonEventArgs args =
						new OwnerDrawOutlineButtonEventArgs(this, g, r, c, i, t, rTemp, textTemp, imgTemp);
					OnOwnerDrawOutlineButton(args);
					// An owner-draw handler that sets Handled has drawn the button itself.
					// Otherwise its style, text and image replace the defaults, and the replaced
					// style carries over to later buttons.
					if (args.Handled)
						continue;
					newcs = args.OutlineStyle;
					textTemp = args.Text;
					imgTemp = args.Image;
				}

				// In column mode the buttons are drawn without labels.
				if (columns)
				{
					textTemp = "";
					imgTemp = null;
				}

				DrawCellSegment(g, r, c, newcs, rTemp, textTemp, imgTemp, flags, drawColorMode);
			}

			// skip drawed rectangle
			int wPart = rTemp.Width * numberOfNotEmptyElementForBar;
			if (!IsRightToLeftLayout)
				cellRect.X += wPart;
			cellRect.Width -= wPart;

			// draw other cell content
			if (drawColumnHeadersThemed)
			{
				if ((flags & DrawCellFlags.Background) != 0)
				{
					int eState = GetHeaderThemeState(r, c);
					DrawHeaderItem(g, cellRect, eState, false);
				}
				if ((flags & DrawCellFlags.Content) != 0)
					cs.DrawWithStyle(g, cellRect, text, img, BorderDefaults.Content, drawColorMode, null);
			}
			else
			{
				cs.DrawWithStyle(g, cellRect, text, img, (BorderDefaults)flags, drawColorMode, null);
			}

			return cellRect;
		}

		/// <summary>
		/// Draws one piece of a cell. Themed headers get the system header background and then the
		/// styled content, and otherwise the style draws whatever the flags request.
		/// </summary>
		internal void DrawCellSegment(Graphics g, int r, int c, Util.Styles.Style cs,
			Rectangle cellRect, string text, Image img, DrawCellFlags flags, DrawColorMode drawColorMode = DrawColorMode.Color)
		{
			if (drawColumnHeadersThemed)
			{
				if ((flags & DrawCellFlags.Background) != 0)
					DrawHeaderItem(g, cellRect, GetHeaderThemeState(r, c), false);
				if ((flags & DrawCellFlags.Content) != 0)
					cs.DrawWithStyle(g, cellRect, text, img, BorderDefaults.Content, drawColorMode, null);
			}
			else
			{
				cs.DrawWithStyle(g, cellRect, text, img, (BorderDefaults)flags, drawColorMode, null);
			}
		}

		/// <summary>
		/// The final drawing step for every cell path in this file. Themed header cells take their
		/// background and border from the header theme when no renderer is set, and those flags are
		/// then cleared so that the style draws only content.
		/// </summary>
		internal void PaintCell(Graphics g, int r, int c, Util.Styles.Style cs,
					 Rectangle cellRect, string text, IList<CharacterRange> matchRanges, Image img, DrawCellFlags flags,
					 Sparkline sparkline, DrawColorMode drawColorMode = DrawColorMode.Color, Image defaultimg = null)
		{

			if (GetRenderer() == null)
				if (drawColumnHeadersThemed && r < Rows.Fixed || drawRowHeadersThemed && c < Cols.Fixed)
				{
					if ((flags & (DrawCellFlags.Background | DrawCellFlags.Border)) != 0)
					{
						DrawHeaderItem(g, cellRect, GetHeaderThemeState(r, c), false);
						flags &= ~(DrawCellFlags.Background | DrawCellFlags.Border);
					}
				}

			// Only the first footer row gets footer treatment. A row that is not a footer gives an
			// index of -1 and so counts as not a footer.
			bool isFooter = (Footers.FooterRows.IndexOf(Rows[r]) == 0);
			cs.DrawContent(g, cellRect,
				text, matchRanges, img, (BorderDefaults)flags,
				sparkline, isFooter, drawColorMode, defaultimg);
		}


		/// <summary>
		/// Repaints every range that was highlighted as hovered and then forgets them, so the old
		/// highlight is erased on the next paint.
		/// </summary>
		internal virtual void ClearHoverRanges()
		{
			foreach (CellRange ch in _prevMouseOverRanges)
				Invalidate(ch);
			_prevMouseOverRanges.Clear();
		}

		internal virtual void UpdateHover(int r, int c)
		{
			// Moving within the range already highlighted does nothing, which avoids repainting on
			// every mouse move inside a hovered row or column.
			if (HoverMode == HoverMode.None ||
				_prevMouseOverRanges.Count > 0 &&
				_prevMouseOverRanges[0].Contains(r, c))
				return;

			ClearHoverRanges();
			// Negative coordinates mean the mouse left the cells, so the old highlight is cleared
			// and nothing new is added.
			if (r < 0 || c < 0)
				return;
			activeHoverMode = Engine.HoverMode;
			switch (Engine.HoverMode)
			{
				case HoverMode.None:
					break;
				case HoverMode.Cell:
					_prevMouseOverRanges.Add(GetCellRange(r, c));
					break;
				case HoverMode.Row:
					// Row hover spans from column 0 to RightCol, and column hover spans from row 0
					// to BottomRow.
					_prevMouseOverRanges.Add(GetCellRange(r, 0, r, RightCol));
					break;
				case HoverMode.Column:
					_prevMouseOverRanges.Add(GetCellRange(0, c, BottomRow, c));
					break;
			}
			Invalidate(_prevMouseOverRanges[0]);
		}

		/// <summary>
		/// Returns the theme state for a header cell: 3 or 1 for the top-left fixed corner (hovered
		/// or not), and 2 or 1 for other headers, negated for row headers. For example, a row
		/// header that is not hovered gives -1.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual int GetHeaderThemeState(int row, int col)
		{
			var mouseOver = HoverCell.Y == row && HoverCell.X == col;

			if (row < Rows.Fixed && col < Cols.Fixed)
				return mouseOver ? 3 : 1;

			var iState = mouseOver
				? 2
				: 1;

			return col >= Cols.Fixed ? iState : -iState;
		}

		/// <overloads>
		/// Gets a collection of <see cref="Image"/> objects used to display
		/// special glyphs over a cell.
		/// </overloads>
		/// <summary>
		/// Gets a collection of <see cref="Image"/> objects used to display
		/// special glyphs over a cell.
		/// </summary>
		/// <param name="row">Indicates the index of the row to inspect.</param>
		/// <param name="col">Indicates the index of the column to inspect.</param>
		/// <param name="rc">Indicates the rectangle used to display the cell.</param>
		/// <param name="glyphLeft">Left glyph, usually reserved for a representation of the current cell.</param>
		/// <param name="glyphRight">Right glyph, usually reserved for a representation of the error state.</param>
		/// <param name="glyphSort">Glyph used to represent sort of the header cells.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal virtual bool GetCellGlyphs(int row, int col, Rectangle rc, out Image glyphLeft, out Image glyphRight, out Image glyphSort)
		{
			// Forwards to the full overload and discards the expression, pin and detail glyphs.
			Image glyphExpression, glyphPin, glyphDetail;
			return GetCellGlyphs(row, col, rc, out glyphLeft, out glyphRight, out glyphSort, out glyphExpression, out glyphPin, out glyphDetail);
		}

		/// <overloads>
		/// Gets a collection of <see cref="Image"/> objects used to display
		/// special glyphs over a cell.
		/// </overloads>
		/// <summary>
		/// Gets a collection of <see cref="Image"/> objects used to display
		/// special glyphs over a cell.
		/// </summary>
		/// <param name="row">Indicates the index of the row to inspect.</param>
		/// <param name="col">Indicates the index of the column to inspect.</param>
		/// <param name="rc">Indicates the rectangle used to display the cell.</param>
		/// <param name="glyphLeft">Left glyph, usually reserved for a representation of the current cell.</param>
		/// <param name="glyphRight">Right glyph, usually reserved for a representation of the error state.</param>
		/// <param name="glyphSort">Glyph used to represent sort of the header cells.</param>
		/// <param name="glyphExpression">Glyph used to open the expression editor of the header cells.</param>
		/// <param name="glyphPin">Glyph used to represent pinning of the header cells.</param>
		/// <param name="glyphDetail">Glyph used to represent the details of a row.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal virtual bool GetCellGlyphs(int row, int col, Rectangle rc, out Image glyphLeft, out Image glyphRight, out Image glyphSort, out Image glyphExpression, out Image glyphPin, out Image glyphDetail)
		{

			// Outputs start as null and stay so when the cell is 10 pixels high or less, which
			// then reports no glyphs.
			Image defInvalid = null;
			glyphDetail = null;
			glyphSort = glyphLeft = glyphRight = glyphExpression = glyphPin = defInvalid;
			if (rc.Height <= 10)
				return false;

			int fcol = gridLayout.GetFieldColumnIndex(row, col);
			// The order matters. Error, cell and pin glyphs each take width from rc before the
			// expression and detail glyphs are sized, so a narrow cell keeps the earlier ones. The
			// sort glyph takes no width.
			glyphLeft = GetErrorGlyph(row, col, ref rc);
			glyphRight = GetCellGlyph(row, fcol, ref rc);
			glyphPin = GetPinGlyph(row, col, ref rc);
			glyphExpression = GetExpressionGlyph(row, fcol, ref rc);
			glyphSort = GetSortGlyph(row, fcol);
			glyphDetail = GetDetailGlyph(row, col, ref rc);

			// The left slot has priority order: error, then new-row marker, then row cursor. Each
			// later one is used only while the slot is still empty.
			glyphLeft = GetAddGlyph(row, col, ref rc, glyphLeft);
			glyphLeft = GetDbCursorGlyph(row, col, ref rc, glyphLeft);

			var draw = glyphLeft != null || glyphRight != null || glyphSort != null
				|| glyphExpression != null || glyphPin != null || glyphDetail != null;

			// Right-to-left layout exchanges the left and right glyphs so that each appears on the
			// mirrored side.
			if (draw && IsRightToLeftLayout)
				SwapImages(ref glyphLeft, ref glyphRight);

			return draw;
		}

		/// <summary>
		/// Only cells that have error text get a glyph. The icon from the super error provider is
		/// preferred, and the stock error glyph is the fallback when that yields nothing.
		/// </summary>
		private Image GetErrorGlyph(int row, int col, ref Rectangle rc)
		{
			Image glyphLeft = null;
			if (showErrorGlyph && GetErrorText(row, col) != null)
			{
				glyphLeft = CreateErrorIconBitmap(row, col, ref rc);
				if (glyphLeft == null)
				{
					glyphLeft = GetGlyphImage(row, col, ref rc, GlyphEnum.ErrorInfo);
				}
			}
			if (glyphLeft != null)
			{
				// The editor is narrowed so that it does not cover the error glyph shown beside
				// it.
				UpdateEditorBounds(row, col, glyphLeft.Width);
			}
			return glyphLeft;
		}

		private void UpdateEditorBounds(int r, int c, int limit)
		{
			// Only matters while this cell is being edited after a failed validation. In every
			// other case the editor bounds are left alone.
			if (!IsEditingCell(r, c) || validationFailure == EditorValidationFailedReason.None)
			{
				return;
			}

			Rectangle rEdit = GetCellRectEditor(r, c);

			int padding = 4;
			// The editor gives up the glyph width plus 4 pixels, for example 16 + 4 = 20. In
			// left-to-right layout it also moves right by that amount, keeping its right edge.
			int borderOffset = limit + padding;
			rEdit.Width -= borderOffset;
			if (!IsRightToLeftLayout) rEdit.X += borderOffset;

			(Editor as IEmbeddedEditor)?.UpdateBounds(rEdit);
			(Editor as IC1EmbeddedEditor)?.C1EditorUpdateBounds(rEdit);
		}

		private Image GetSortGlyph(int row, int col)
		{
			Image glyphSort = null;
			int iColPosIndex = -1;
			// When a column appears more than once in the sorted list, the last match wins.
			for (int i = 0; i < engine.SortedColumns.Count; i++)
			{
				if (Cols[col] == engine.SortedColumns[i])
				{
					iColPosIndex = i;
				}
			}
			if (ShowSortPosition != ShowSortPositionEnum.None && iColPosIndex != -1 && Rows.Fixed > 0)
			{
				// With a grid layout any header row below the layout's header rows, up to the
				// fixed rows, can carry the arrow. Otherwise only the glyph row can.
				if ((gridLayout.Enabled ? row >= gridLayout.HeaderRowCount && row < Rows.Fixed : row == Rows.GetGlyphRowIndex()) && Rows.GlyphVisible)
				{
					SortFlags flags = engine.SortedColumns[iColPosIndex].Sort;
					if ((flags & (SortFlags.Ascending | SortFlags.Descending)) != 0)
					{
						// A column flagged both ascending and descending shows the ascending
						// arrow.
						GlyphEnum glyph = (flags & SortFlags.Ascending) != 0 ? GlyphEnum.Ascending : GlyphEnum.Descending;
						CellStyle cellStyle = GetCellStyleDisplay(row, col);
						glyphSort = Glyphs.GetIconImage(glyph, cellStyle, IconsStyle);
					}
				}
			}
			return glyphSort;
		}

		private Image GetCellGlyph(int row, int col, ref Rectangle rc)
		{
			Image glyphRight = null;
			if (row == Rows.GetGlyphRowIndex() && Rows.GlyphVisible)
			{
				GlyphEnum glyph = columnHeaderInfo.GetGlyph(row, col);
				// Ascending is treated as "no glyph" here, so only other header glyphs become the
				// right glyph.
				if (glyph != GlyphEnum.Ascending)
				{
					glyphRight = GetGlyphImage(row, col, ref rc, glyph);
				}
			}
			return glyphRight;
		}

		private Image GetPinGlyph(int row, int col, ref Rectangle rc)
		{
			Image glyphPin = null;
			if (pinMode != AllowPinning.None && row == Rows.GetGlyphRowIndex() && Rows.GlyphVisible)
			{
				// Ascending stands for "no pin glyph". Fixed columns keep it, frozen columns get
				// Unpin, and all other columns get Pin.
				GlyphEnum glyph = GlyphEnum.Ascending;
				if (!Cols.IsFixed(col))
				{
					if (Cols.IsFrozen(col))
					{
						glyph = GlyphEnum.Unpin;
					}
					else glyph = GlyphEnum.Pin;
				}
				if (glyph != GlyphEnum.Ascending)
				{
					glyphPin = GetGlyphImage(row, col, ref rc, glyph);
				}
			}
			return glyphPin;
		}

		private Image GetExpressionGlyph(int row, int col, ref Rectangle rc)
		{
			Image glyphExpression = null;
			if (row == Rows.GetGlyphRowIndex() && Rows.GlyphVisible && engine.ExpressionColumns.Contains(col))
			{
				glyphExpression = GetGlyphImage(row, col, ref rc, GlyphEnum.ExpressionEditor);
			}

			return glyphExpression;
		}

		private Image GetAddGlyph(int row, int col, ref Rectangle rc, Image glyphLeft)
		{
			// The new-row marker appears in the first column of a grid with fixed columns, for
			// dirty rows only, and only when the cell is wider than 12 pixels.
			if (glyphLeft == null && col == 0 && Cols.Fixed > 0 && (Rows[row].flags & RowFlags.Dirty) != 0 && rc.Width > 12)
			{
				glyphLeft = GetGlyphImage(row, col, ref rc, GlyphEnum.DBAdd);
			}

			return glyphLeft;
		}

		internal virtual Image GetDbCursorGlyph(int row, int col, ref Rectangle rc, Image glyphLeft)
		{
			// The row cursor marker appears on the current row under the same first-column,
			// fixed-column and width conditions, when that marker is enabled.
			if (glyphLeft == null && col == 0 && Cols.Fixed > 0 && dbCursorEnabled && row == Row && rc.Width > 12)
			{
				glyphLeft = GetGlyphImage(row, col, ref rc, GlyphEnum.DBCursor);
			}

			return glyphLeft;
		}

		private Image GetDetailGlyph(int row, int col, ref Rectangle rc)
		{
			Image glyphDetail = null;
			// Rows with details show a collapse or expand glyph that follows their current state.
			if (col == 0 && Cols.Fixed > 0 && rc.Width > 12)
			{
				RowWithDetails detailRow = Rows[row] as RowWithDetails;
				if (detailRow != null)
				{
					GlyphEnum glyph = detailRow.Collapsed ? GlyphEnum.DetailCollapsed : GlyphEnum.DetailExpanded;
					glyphDetail = GetGlyphImage(row, col, ref rc, glyph);
				}
			}

			return glyphDetail;
		}

		private void SwapImages(ref Image first, ref Image second)
		{
			Image temp = first;
			first = second;
			second = temp;
		}

		/// <summary>
		/// Optional tint applied to the row cursor glyph in GetGlyphImage. When it is null, the
		/// glyph is used as loaded.
		/// </summary>
		protected System.Nullable<System.Drawing.Color> DBCursorColor { get { return dbCursorColorValue; } set { dbCursorColorValue = value; } }

		internal Image GetGlyphImage(int row, int col, ref Rectangle rc, GlyphEnum glyph, bool subtractGlyphSize = true)
		{
			if (Glyphs == null)
				return null;

			Image img = null;
			if (glyph == GlyphEnum.DBCursor)
			{
				var cs = GetCellStyleDisplay(row, col);
				img = Glyphs.GetIconImage(glyph, cs, IconsStyle);
				// The tint is looked up under a fixed key, so every cursor glyph uses the same
				// tinted image.
				if (dbCursorColorValue.HasValue)
					img = imageTinter.GetTintedImage("DBCursor", img, dbCursorColorValue.Value);
			}
			else
			{
				var cs = GetCellStyleDisplay(row, col);
				img = Glyphs.GetIconImage(glyph, cs, IconsStyle);
			}

			// With subtractGlyphSize set, a glyph wider than the space left is dropped. Without
			// it, the width is still subtracted and rc may become negative.
			if (img.Width > rc.Width && subtractGlyphSize)
				return null;

			rc.Width -= img.Width;

			// In right-to-left layout the cursor arrow is mirrored into a new bitmap so that it
			// points the other way.
			if (IsRightToLeftLayout && glyph == GlyphEnum.DBCursor)
			{
				// for indent current image cell in RTL
				var newimg = (Image)new Bitmap(img);
				newimg.RotateFlip(RotateFlipType.RotateNoneFlipX);

				return newimg;
			}
			return img;
		}
		/// <summary>
		/// Builds the error glyph from the Icon property of the super error provider, found by
		/// reflection, and scales it to fit the stock error glyph's size. It returns null when
		/// there is no provider, no icon, or not enough room.
		/// </summary>
		internal Bitmap CreateErrorIconBitmap(int row, int col, ref Rectangle rc, bool subtractGlyphSize = true)
		{
			var owner = C1SuperErrorProvider;
			if (owner != null)
			{
				PropertyInfo iconProp = owner.GetType().GetProperty("Icon", typeof(Icon));
				if (iconProp != null)
				{
					Icon errorIcon = iconProp.GetValue(owner, null) as Icon;
					if (errorIcon != null)
					{
						CellStyle cellStyle = GetCellStyleDisplay(row, col);
						Image errorGlyph = Glyphs.GetIconImage(GlyphEnum.ErrorInfo, cellStyle, IconsStyle);

						// Resize

						using (Bitmap bitmap = errorIcon.ToBitmap())
						{
							var size = FitSize(bitmap.Size, errorGlyph.Size);
							if (size.Width > rc.Width && subtractGlyphSize)
								return null;
							rc.Width -= size.Width;

							Bitmap result = new Bitmap(size.Width, size.Height);
							using (Graphics g = Graphics.FromImage(result))
							{
								// High-quality bicubic interpolation keeps the icon smooth when it
								// is shrunk to glyph size.
								g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
								g.DrawImage(bitmap,
									new Rectangle(0, 0, result.Width, result.Height),
									0, 0, bitmap.Width, bitmap.Height,
									GraphicsUnit.Pixel);

								return result;
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Scales sourceSize to fit inside glyphSize while keeping its aspect ratio. For example, a
		/// 32x16 source in a 16x16 glyph takes the else branch: ratio 0.5, giving 16x8.
		/// </summary>
		private Size FitSize(Size sourceSize, Size glyphSize)
		{
			double sourceWidth = Convert.ToDouble(sourceSize.Width);
			double sourceHeight = Convert.ToDouble(sourceSize.Height);
			double boundsWidth = Convert.ToDouble(glyphSize.Width);
			double boundsHeight = Convert.ToDouble(glyphSize.Height);
			double ratio = 0;
			double width = 0;
			double height = 0;

			if (boundsWidth / boundsHeight > sourceWidth / sourceHeight)
			{
				ratio = boundsHeight / sourceHeight;
				width = ratio * sourceWidth;
				height = boundsHeight;
			}
			else
			{
				ratio = boundsWidth / sourceWidth;
				width = boundsWidth;
				height = ratio * sourceHeight;
			}

			Size result = Size.Empty;
			// Zero sizes give 0/0, which is NaN, and then Size.Empty is returned. Convert.ToInt32
			// rounds to the nearest integer, with halves going to the even value.
			if (!double.IsNaN(width) && !double.IsNaN(height))
			{
				result = new Size(Convert.ToInt32(width), Convert.ToInt32(height));
			}
			return result;
		}

		/// <summary>
		/// Returns non-empty error text or null. Event or validation text comes first, and the
		/// bound row's IDataErrorInfo is the fallback.
		/// </summary>
		internal string GetErrorText(int r, int c)
		{
			if (r < 0 || c < 0)
				return null;
			GetErrorInfoEventArgs arg = new GetErrorInfoEventArgs(r, c);
			if (validationFailure == EditorValidationFailedReason.None)
			{
				// Column 0 of a grid with fixed columns is the row header, so it asks for
				// row-level errors. Other fixed cells raise no event.
				if (c == 0 && Cols.Fixed > 0)
				{
					OnGetRowErrorInfo(arg);
				}
				else if (!IsCellFixed(r, c))
				{
					OnGetCellErrorInfo(arg);
				}
			}
			else
			{
				SetValidationErrorText(arg, r, c);
			}
			if (arg.ErrorText != null && arg.ErrorText.Length > 0)
			{
				return arg.ErrorText;
			}
			if (engine.SupportsDataErrorInfo())
			{
				System.ComponentModel.IDataErrorInfo errorInfo = Rows[r].DataSource as System.ComponentModel.IDataErrorInfo;
				if (errorInfo != null)
				{
					string columnName = Cols[c].Name;
					// A named column reads the column-level error. The row-level Error property is
					// used only for an unnamed row-header column.
					if (columnName != null && columnName.Length > 0)
					{
						string error = errorInfo[columnName];
						if (error != null && error.Length > 0)
						{
							return error;
						}
						return null;
					}
					else if (c == 0 && Cols.Fixed > 0)
					{
						string error = errorInfo.Error;
						if (error != null && error.Length > 0)
						{
							return error;
						}
						return null;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Fills in the error text only for the cell being edited. It uses the rule's own message
		/// when one is set, or the default for the failure reason, and formats it with the column
		/// caption as the first argument.
		/// </summary>
		private void SetValidationErrorText(GetErrorInfoEventArgs evtArgs, int row, int col)
		{
			CellEditor info = cellEditor;
			if (info == null)
			{
				return;
			}
			int row2 = info.EditRow;
			int col2 = info.EditCol;
			if (row2 != row || col2 != col)
			{
				return;
			}

			var aCol = Cols?[col2];
			if (aCol == null)
			{
				return;
			}
			string columnName = aCol?.Caption;
			switch (validationFailure)
			{
				case EditorValidationFailedReason.Required:
					{
						string msgFormat = aCol?.EditorValidation?.FirstOrDefault(r => r is RequiredRule)?.ErrorMessage;
						msgFormat = string.IsNullOrEmpty(msgFormat) ? RuntimeStrings.Errors.ValidationRequired : msgFormat;
						evtArgs.ErrorText = string.Format(msgFormat, columnName);
						break;
					}
				case EditorValidationFailedReason.StringLength:
					{
						var rule = aCol?.EditorValidation?.FirstOrDefault(r => r is StringLengthRule);
						var validationRule = rule as StringLengthRule;
						if (validationRule != null)
						{
							string msgFormat = validationRule.ErrorMessage;
							int min = validationRule.MinimumLength;
							int max = validationRule.MaximumLength;

							if (string.IsNullOrEmpty(msgFormat))
							{
								// Picks the default message by which bounds are active. A minimum
								// of 0 and a maximum of int.MaxValue count as no bound.
								if (0 < min && max < int.MaxValue)
									msgFormat = RuntimeStrings.Errors.ValidationStringLengthBetween;
								else if (0 < min)
									msgFormat = RuntimeStrings.Errors.ValidationStringLengthMinimum;
								else if (max < int.MaxValue)
									msgFormat = RuntimeStrings.Errors.ValidationStringLengthMaximum;
							}

							// Format arguments are the caption, then the maximum, then the
							// minimum, so a message uses {1} for the maximum and {2} for the
							// minimum.
							evtArgs.ErrorText = string.Format(msgFormat, columnName, max, min);
						}
						break;
					}
				case EditorValidationFailedReason.Range:
					{
						var rule = aCol?.EditorValidation?.FirstOrDefault(r => r is RangeRule);
						var validationRule = rule as RangeRule;
						if (validationRule != null)
						{
							string msgFormat = validationRule.ErrorMessage;
							msgFormat = string.IsNullOrEmpty(msgFormat) ? RuntimeStrings.Errors.ValidationRange : msgFormat;
							var msgMin = validationRule.Minimum;
							var msgMax = validationRule.Maximum;
							evtArgs.ErrorText = string.Format(msgFormat, columnName, msgMin, msgMax);
						}
						break;
					}
				case EditorValidationFailedReason.Compare:
					{
						var rule = aCol?.EditorValidation?.FirstOrDefault(r => r is CompareRule);
						var validationRule = rule as CompareRule;
						if (validationRule != null)
						{
							string msgFormat = validationRule.ErrorMessage;
							msgFormat = string.IsNullOrEmpty(msgFormat) ? RuntimeStrings.Errors.ValidationCompare : msgFormat;
							string otherPropertyName = validationRule.OtherProperty;
							// The compared column is looked up by the rule's other property name.
							// Its caption becomes the second format argument, or null when there
							// is no such column.
							evtArgs.ErrorText = string.Format(msgFormat, columnName, Cols[otherPropertyName]?.Caption);
						}
						break;
					}
			}
			// The editor error event is raised with these arguments for every reason, including
			// when no rule matched and no text was set.
			OnGetEditorErrorInfo(evtArgs);
		}

		internal bool IsDesignMode()
		{
			return base.DesignMode;
		}

		/// <summary>
		/// Editing is refused outside the grid and at design time. A cell already being edited is
		/// accepted without raising BeforeEdit again, and otherwise a BeforeEdit handler can
		/// cancel.
		/// </summary>
		internal bool CanBeginEdit(int r, int c)
		{
			if (!InRange(r, c))
				return false;

			if (DesignMode)
				return false;

			if (IsEditingCell(r, c))
			{
				return true;
			}

			RowColEventArgs e = new RowColEventArgs(r, c);

			OnBeforeEdit(e);
			return !e.Cancel;
		}

		internal bool ShouldShowEditButtons(int r, int c, CellEditState editState)
		{
			// Edit buttons are suppressed when editing was started by a double click, the
			// keyboard, the space key, touch or Enter, and follow the column setting otherwise.
			if (editState == CellEditState.Double || editState == CellEditState.Keyboard
				|| editState == CellEditState.SpaceKey || editState == CellEditState.Touch
				|| editState == CellEditState.Enter)
			{
				return false;
			}
			return ShowButtonsForCell(r, c);
		}

		private bool ShowButtonsForCell(int r, int c)
		{
			switch (Cols[c].GetEffectiveShowButtons())
			{
				case ShowButtonsEnum.Always: return true;
				case ShowButtonsEnum.Never: return false;
				case ShowButtonsEnum.WithFocus:
				// Inherit behaves like WithFocus: buttons appear only on the cursor cell.
				case ShowButtonsEnum.Inherit:
					return IsCellCursor(r, c);
				case ShowButtonsEnum.WhenEditing:
					// WhenEditing further needs an active editor.
					return IsCellCursor(r, c) && Editor != null;
				default:
					return false;
			}
		}

		#endregion
	}
}
