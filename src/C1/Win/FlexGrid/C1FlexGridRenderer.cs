using System.Drawing;
using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Represents an renderer-object used to display custom
	/// cells in the <see cref="C1FlexGrid"/>. The renderer is a
	/// simplified form of the <see cref="CellStyle"/> object,
	/// allowing you to modify only the style and not the contents
	/// of the grid cells.
	/// </summary>
	public abstract class C1FlexGridRenderer
	{
		private CellStyle _headerstyle;

		/// <summary>
		/// Gets a value indicating whether the renderer depends on grid selection.
		/// </summary>
		/// <returns><b>true</b> if the renderer should be notified of changes to the grid selection, or <b>false</b> otherwise.</returns>
		/// <remarks>
		/// The <b>TracksSelection</b> property defaults to <b>true</b>. Setting it to <b>false</b> can improve the grid's
		/// performance, because it tells the grid he can keep the cached renderer and not ask it again about changes to
		/// the grid's selection. To learn more about how to set this property, click <see cref="OnDrawCell(C1FlexGridBase, OwnerDrawCellEventArgs)"/> method.
		/// </remarks>
		public virtual bool TracksSelection
		{
			get { return true; }
		}

		/// <summary>
		/// Gets a value indicating whether the renderer depends on mouse position.
		/// </summary>
		/// <returns><b>true</b> if the renderer should be notified of changes to the
		/// <see cref="CellStyle.VisualStyle"/> property based on the current mouse position, or <b>false</b> otherwise.</returns>
		/// <remarks>
		/// The <b>TracksMouse</b> property defaults to <b>false</b>. Setting it to <b>true</b> can hinder the grid's
		/// performance, because it tells the grid he needs to ask the renderer about changes to
		/// the grid's selection and mouse position. To learn more about how to set this property, click <see cref="OnDrawCell(C1FlexGridBase, OwnerDrawCellEventArgs)"/> method.
		/// </remarks>
		public virtual bool TracksMouse
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the fore color of the column and row headers.
		/// </summary>
		/// <returns>
		/// The default color of the grid's header cells.
		/// </returns>
		public virtual Color HeaderForeColor
		{
			get { return Color.Empty; }
		}

		/// <summary>										 
		/// Paint events of the grid may call this version of the <see cref="OnDrawCell(C1FlexGridBase, OwnerDrawCellEventArgs)"/> method.
		/// Derived classes may override this method to provide their own rendering, based on the grid's current input state.
		/// </summary>
		/// <param name="flex">Calling grid.</param>
		/// <param name="e">Contains event data.</param>
		public virtual void OnDrawCell(C1FlexGridBase flex, OwnerDrawCellEventArgs e)
		{
			// The top-left cell is used only when both fixed rows and fixed columns exist.
			// Otherwise fixed columns are checked before fixed rows, so cells in both are treated
			// as row headers.
			CellType ct = CellType.Normal;
			// determine the type of the cell
			if (e.Row == 0 && e.Col == 0 && flex.Rows.Fixed > 0 && flex.Cols.Fixed > 0)
				ct = CellType.TopLeft;

			else if (e.Col < flex.Cols.Fixed)
			{
				// on a row header
				bool selected = flex.Rows[e.Row].Selected
					|| flex.Selection.ContainsRow(e.Row);
				if (!selected)
					selected = flex.IsCellSelectedRowHeader(e.Row, e.Col);
				// A row header is drawn as selected when its row is selected, or when themed
				// headers are not limited to selected ones and whole columns are being selected.
				bool show = selected
					|| (flex.ShowThemedHeaders != ShowThemedHeadersEnum.SelectedOnly
					&& (flex.SelectionMode == SelectionModeEnum.Column
					|| flex.SelectionMode == SelectionModeEnum.ColumnRange));

				bool hot = ((flex.HoverCell.X == e.Col) && (flex.HoverCell.Y == e.Row));
				ct = (hot) ? ((show) ? CellType.RowHeaderSelectedHot : CellType.RowHeaderHot) : ((show) ? CellType.RowHeaderSelected : CellType.RowHeader);
			}
			else if (e.Row < flex.Rows.Fixed)
			{
				// on a col header
				bool selected = flex.Cols[e.Col].Selected
					|| flex.Selection.ContainsCol(e.Col);
				if (!selected)
					selected = flex.IsCellSelectedColumnHeader(e.Row, e.Col);
				// Column headers mirror the row case: they are shown as selected in row-style
				// selection modes unless themed headers are limited to selected ones.
				bool show = selected
					|| (flex.ShowThemedHeaders != ShowThemedHeadersEnum.SelectedOnly
					&& (flex.SelectionMode == SelectionModeEnum.ListBox
					|| flex.SelectionMode == SelectionModeEnum.Row
					|| flex.SelectionMode == SelectionModeEnum.RowRange));
					
				bool hot = ((flex.HoverCell.X == e.Col) && (flex.HoverCell.Y == e.Row));
				ct = (hot) ? ((show) ? CellType.ColumnHeaderSelectedHot : CellType.ColumnHeaderHot) : ((show) ? CellType.ColumnHeaderSelected : CellType.ColumnHeader);
			}
			else
			{
				// data cell
				if (flex.IsCellHighlighted(e.Row, e.Col))
					ct = flex.FocusRect == FocusRectEnum.None ||
						!(flex.IsCellCursor(e.Row, e.Col) && flex.ContainsFocus) ?
						CellType.Highlight : CellType.Cursor;
				else if (flex.Rows[e.Row].IsGroupRow)
					ct = CellType.Footer;
			}
			OnDrawCell(flex, e, ct);
		}

		/// <summary>
		/// When you use the <see cref="C1FlexGrid"/> control, this version of <see cref="OnDrawCell(C1FlexGridBase, OwnerDrawCellEventArgs, CellType)"/> allows you to
		/// modify the calling grid's appearance, based on the grid's current input state and the
		/// type of the cell you are currently drawing.
		/// </summary>
		/// <param name="flex">Calling grid.</param>
		/// <param name="e">Contains event data.</param>
		/// <param name="cellType">The type of cell you are currently drawing.</param>
		/// <remarks>
		/// <para>In this example, we create a <b>ThemedRenderer</b> object, which uses an off-screen
		/// grid, the <b>themedGrid</b>, as a source of graphical style, using the currently chosen
		/// theme, and applying it to the calling grid's cells. There are several steps in the code.</para>
		/// <para>The first step is to create an off-screen grid.</para>
		/// <para>The second step is to override the <see cref="OnDrawCell(C1FlexGridBase, OwnerDrawCellEventArgs, CellType)"/> method to render the calling grid cell based on
		/// the type of cell obtained from the renderer.</para>
		/// <para>The next step is to write the grid initialization code that creates the renderer and assigns it to the calling grid.</para>
		/// <para>Note that this example only works for themes that don't define separate row and column header styles (
		/// <b>AeroLiquid</b>, <b>Arctic</b> and <b>OliveDrab</b>).</para>
		/// </remarks>
		public virtual void OnDrawCell(C1FlexGridBase flex, OwnerDrawCellEventArgs e, CellType cellType)
		{
			Rectangle rc = e.Bounds;
			// Empty bounds are skipped, so nothing is drawn and DrawCell is never called.
			if (rc.Width < 1 || rc.Height < 1)
				return;
			Graphics g = e.Graphics;
			DrawCellFlags flags = DrawCellFlags.All;
			C1.Win.FlexGrid.Util.Styles.Style cellStyle = flex.Engine.GetStyleDisplay(e.Row, e.Col);
			CellStyle additionalStyle = cellStyle != null ? new CellStyle(cellStyle) : null;
			// if it's the cursor, update the draw style
			if (cellType == CellType.Cursor)
				e.Style = additionalStyle ?? new CellStyle(flex.Engine.GetCursorStyle(e.Row, e.Col));
			// paint background if it's not the highlight and background is not set in additional style
			if (cellType != CellType.Highlight && !HasBackground(additionalStyle))
			{
				Brush brush = GetBackgroundBrush(flex, cellType, rc);
				if (brush != null)
				{
					g.FillRectangle(brush, rc);
					// tell fg to not paint back groung unless there are runs
					flags &= ~DrawCellFlags.Background;
					// mark that we've drawn background - for first cell
					e.Style.BackgroundDrawn = true;
				}
			}
			// check whether the additional style defines borders
			bool hasBorder = HasBorder(additionalStyle);
			// header fore color
			if (cellType == CellType.ColumnHeader || cellType == CellType.RowHeader)
			{
				// only do it when foreColor is not empty.
				if (!Equals(HeaderForeColor, Color.Empty)
					&& !(additionalStyle != null && (additionalStyle.DefinedElements & StyleElementFlags.ForeColor) != 0))
				{
					// One shared style is created lazily in the grid's style collection and reused
					// for every header cell. Its color is updated only when HeaderForeColor
					// changes.
					if (_headerstyle == null)
						_headerstyle = flex.Styles.Add(null);
					if (_headerstyle.ForeColor != HeaderForeColor)
						_headerstyle.ForeColor = HeaderForeColor;
					e.Style = _headerstyle;
				}
			}
			//****** NOW WE'RE READY TO DRAW IT
			e.DrawCell(flags);
			//****** GRID LINES
			// NOTE: paint border unless the borders are drawn in the additional style, or the caller didn't define it
			if (!hasBorder)
			{
				Pen borderPen = GetBorderPen(cellType);
				if (borderPen != null)
				{
					// Width and height are reduced by one so that the right and bottom lines fall
					// inside the cell bounds.
					rc.Width--;
					rc.Height--;
					g.DrawLine(borderPen, rc.X, rc.Bottom, rc.Right, rc.Bottom);
					g.DrawLine(borderPen, rc.Right, rc.Y, rc.Right, rc.Bottom);
					// AeroLiquid/AeroLiquidWhite/Nature Glow theme on *selected* col/row header:
					// draw a left/right border to match the theme appearance
					if (cellType == CellType.ColumnHeaderHot ||
						cellType == CellType.ColumnHeaderSelected ||
						cellType == CellType.ColumnHeaderSelectedHot)
					{
						if (e.Col > 0 && !flex.IsCellSelected(flex.Row, e.Col - 1))
						{
							// AeroLiquid/AfroLiquidWhite/Nature Glow theme: the left border on the selected column header appears double.
							// Some icons used in the FG Theme Project contain 2 pix trans color in left column,
							// which causes double drawn line - draw the col border only if the current col is not mouse hot tracked.
							if (flex.HoverCell.X != e.Col - 1)
								g.DrawLine(borderPen, rc.X, rc.Y, rc.X, rc.Bottom);
						}
					}
					if (cellType == CellType.RowHeaderHot ||
						cellType == CellType.RowHeaderSelected ||
						cellType == CellType.RowHeaderSelectedHot)
					{
						if (e.Row > 0 && !flex.IsCellSelected(e.Row - 1, flex.Col))
						{
							// draw the top border only if the previous row is not mouse hot tracked.
							if (flex.HoverCell.Y != e.Row - 1)
								g.DrawLine(borderPen, rc.X, rc.Y, rc.Right, rc.Y);
						}
					}
					// theming now draws a lines on bottom (left top right) of footers, so replicate theme's behavior
					if (flex.Footers.FooterRows.IndexOf(flex.Rows[e.Row]) == 0)
					{
						g.DrawLine(borderPen, rc.X, rc.Y, rc.Right, rc.Y);
					}
				}
			}
		}

		/// <summary>
		/// Gets the background brush for a specified cel and bounds.
		/// </summary>
		/// <returns>A Brush object used to paint the grid's background.</returns>
		public virtual Brush GetBackgroundBrush(C1FlexGridBase flex, CellType cellType, Rectangle bounds)
		{
			// The default returns no brush, so the grid paints its own background.
			return null;
		}

		/// <summary>
		/// Gets the border pen for a specified cel and bounds.
		/// </summary>
		/// <returns>A Pen object used to paint the grid's background border.</returns>
		public virtual Pen GetBorderPen(CellType cellType)
		{
			// The default returns no pen, so no extra grid lines are drawn.
			return null;
		}

		bool HasBackground(CellStyle style)
		{
			return style != null && (style._style.HasAttributeInherited("BackColor", true) || style._style.HasAttributeInherited("BackImage", true));
		}

		bool HasBorder(CellStyle style)
		{
			return style != null && style._style.HasAttributeInherited("Border", true);
		}

		/// <summary>
		/// Defines type of a <see cref="C1FlexGrid"/> cell.
		/// </summary>
		public enum CellType
		{
			Normal,
			TopLeft,
			ColumnHeader,
			ColumnHeaderSelected,
			ColumnHeaderHot,
			ColumnHeaderSelectedHot,
			RowHeader,
			RowHeaderSelected,
			RowHeaderHot,
			RowHeaderSelectedHot,
			Highlight,
			Cursor,
			Footer
		}
	}
}
