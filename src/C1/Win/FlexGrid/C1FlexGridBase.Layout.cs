namespace C1.Win.FlexGrid
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Part of <see cref="C1FlexGridBase"/> that lays the cells out on the screen: cell rectangles,
    /// the cell under a point, the scroll extent, the visible range, the state of each cell
    /// (fixed, cursor, selected, highlighted, edited) and the painting of the whole grid.
    /// </summary>
    public abstract partial class C1FlexGridBase
    {
        #region ** cell rectangles

        /// <summary>
        /// Gets the rectangle of a cell in client coordinates as it is shown (scrolled, mirrored in
        /// right-to-left layout, and spanning its merged range).
        /// </summary>
        internal Rectangle GetCellRectDisplay(int row, int col)
        {
            return GetCellRectDisplay(row, col, true, false);
        }

        /// <summary>
        /// Gets the rectangle of a cell in client coordinates. With <paramref name="merge"/> the
        /// rectangle spans the merged range that holds the cell; with <paramref name="clip"/> a
        /// scrolled cell is cut where it passes under the fixed and frozen cells and at the edges
        /// of the client area. A row or column index of -1 gives an empty extent at the start of
        /// the scrollable area along that axis.
        /// </summary>
        internal Rectangle GetCellRectDisplay(int row, int col, bool merge, bool clip)
        {
            if (engine == null)
                return Rectangle.Empty;

            if (merge && !engine.IsInvalidCell(row, col))
            {
                var mg = this as C1FlexGrid;
                if (mg != null)
                {
                    CellRange rg = mg.GetMergedRange(row, col, false);
                    if (rg.IsValid && !rg.IsSingleCell)
                    {
                        rg.Normalize();
                        Rectangle r1 = GetCellRectDisplay(rg.StartRow, rg.StartCol, false, false);
                        Rectangle r2 = GetCellRectDisplay(rg.EndRow, rg.EndCol, false, false);
                        Rectangle ru = Rectangle.Union(r1, r2);
                        return clip ? ClipCellRect(ru, rg.StartRow, rg.StartCol) : ru;
                    }
                }
            }

            Rectangle rc = GetCellRectCore(row, col);
            return clip ? ClipCellRect(rc, row, col) : rc;
        }

        /// <summary>
        /// Gets the rectangle of a range of cells (a cell's merged range) where the grid lays it
        /// out: not scrolled and not mirrored (its place in an image of the cells).
        /// </summary>
        internal Rectangle GetCellOuter(CellRange rg)
        {
            rg.Normalize();
            return Rectangle.FromLTRB(Cols[rg.LeftCol].Left, Rows[rg.TopRow].Top, Cols[rg.RightCol].Right, Rows[rg.BottomRow].Bottom);
        }

        // the rectangle of a single cell, not merged and not clipped
        private Rectangle GetCellRectCore(int row, int col)
        {
            Point sp = ScrollPosition;
            int rowStart, rowSize, colStart, colSize;
            // rows lie along Y and columns along X, or the other way round when transposed
            GetItemExtent(Rows, row, Transposed ? sp.X : sp.Y, out rowStart, out rowSize);
            GetItemExtent(Cols, col, Transposed ? sp.Y : sp.X, out colStart, out colSize);

            // the last column grows to the edge of the client area with ExtendLastCol
            if (!Transposed && colSize > 0 && IsLastColumnFilled(col))
            {
                int right = ClientSize.Width;
                if (colStart + colSize < right)
                    colSize = right - colStart;
            }

            Rectangle rc = Transposed
                ? new Rectangle(rowStart, colStart, rowSize, colSize)
                : new Rectangle(colStart, rowStart, colSize, rowSize);

            // right-to-left layout mirrors the cells, so the first column is on the right
            if (IsRightToLeftLayout)
                rc.X = ClientSize.Width - rc.Right;
            return rc;
        }

        // the position and size of an item of a row or column collection along its screen axis;
        // scrollable items move with the scroll position
        private void GetItemExtent(RowColCollection coll, int index, int scroll, out int start, out int size)
        {
            if (index < 0 || index >= coll.Count)
            {
                // no item: an empty extent where the scrollable items start
                int first = Math.Min(coll.Fixed + coll.Frozen, coll.Count);
                start = first > 0 ? coll[first - 1].PositionEnd : 0;
                size = 0;
                return;
            }
            RowCol item = coll[index];
            start = item.PositionStart;
            size = item.SizeDisplay;
            // fixed footer rows stay in their band at the bottom of the client area
            if (coll == Rows && Footers.Fixed && Rows[index].IsGroupRow)
                start += Footers.GetDisplayRectangle().Bottom - coll.TotalSize;
            else if (index >= coll.Fixed + coll.Frozen)
                start += scroll;
        }

        // cuts a scrolled cell where it passes under the fixed and frozen cells
        private Rectangle ClipCellRect(Rectangle rc, int row, int col)
        {
            Rectangle view = ClientRectangle;
            Rectangle scrollable = GetScrollableRectangle(true);
            bool rowScrolls = row >= Rows.Fixed + Rows.Frozen;
            bool colScrolls = col >= Cols.Fixed + Cols.Frozen;
            bool xScrolls = Transposed ? rowScrolls : colScrolls;
            bool yScrolls = Transposed ? colScrolls : rowScrolls;
            if (xScrolls)
            {
                // the scrollable area starts after the fixed columns, or ends before them when
                // the layout is mirrored
                view.X = scrollable.X;
                view.Width = scrollable.Width;
            }
            if (yScrolls)
            {
                view.Height -= scrollable.Y - view.Y;
                view.Y = scrollable.Y;
            }
            rc.Intersect(view);
            return rc;
        }

        /// <summary>
        /// Gets the rectangle of the editor of a cell: the cell's rectangle, clipped to the client
        /// area.
        /// </summary>
        internal Rectangle GetCellRectEditor(int row, int col)
        {
            return GetCellRectDisplay(row, col, true, true);
        }

        /// <summary>
        /// Gets the space taken at the start of a cell by the outline level buttons, which the
        /// first header row shows in an indented column; 0 for other cells.
        /// </summary>
        internal int GetRowIndentTop(int row, int col, Rectangle rc)
        {
            // the outline level buttons sit at the start of the first header row of an indented
            // column (see DrawOutlineButtons): one button per level and one more for all levels
            if (row != 0 || Rows.Fixed == 0 || row >= Rows.Count || Rows[row].IsOutlineExcluded)
                return 0;
            int level = Tree.GetTreeWidth(col);
            if (level <= 0)
                return 0;
            if (!engine.Tree.HasStyle(TreeStyleFlags.ButtonBar) && !engine.Tree.HasStyle(TreeStyleFlags.Columns))
                return 0;
            Rectangle button = Tree.GetLevelRect(rc, 0, IsRightToLeftLayout);
            return button.Width * (Rows.CurrentMaxLevel + 2);
        }

        #endregion

        #region ** cell under a point

        /// <summary>
        /// Gets the cell under a point in client coordinates as (column, row); -1 where the point
        /// is outside the cells.
        /// </summary>
        internal Point GetCellAt(int x, int y)
        {
            return GetCellAtPoint(x, y, true, false);
        }

        /// <summary>
        /// Gets the cell under a point in client coordinates as (column, row). With
        /// <paramref name="useFrozen"/> the frozen rows and columns stay where they are shown;
        /// without it the point is read in scrolled coordinates there too, so it finds the cell
        /// scrolled under the frozen ones. With <paramref name="extended"/> a point past the last
        /// row or column gives -2 instead of -1.
        /// </summary>
        internal Point GetCellAtPoint(int x, int y, bool useFrozen, bool extended)
        {
            if (engine == null)
                return new Point(-1, -1);
            if (IsRightToLeftLayout)
                x = ClientSize.Width - 1 - x;
            Point sp = ScrollPosition;
            int row, col;
            if (Transposed)
            {
                row = GetItemAtPosition(Rows, x, sp.X, useFrozen, extended);
                col = GetItemAtPosition(Cols, y, sp.Y, useFrozen, extended);
            }
            else
            {
                row = GetItemAtPosition(Rows, y, sp.Y, useFrozen, extended);
                col = GetItemAtPosition(Cols, x, sp.X, useFrozen, extended);
                // the last column takes the extra space of ExtendLastCol
                if (col < 0 && x >= 0 && fillLastColumn)
                {
                    int last = Cols.GetLastVisibleIndex();
                    if (last > -1)
                    {
                        Rectangle rc = GetCellRectCore(Math.Max(0, row), last);
                        int right = IsRightToLeftLayout ? ClientSize.Width - rc.X : rc.Right;
                        if (x < right)
                            col = last;
                    }
                }
            }
            return new Point(col, row);
        }

        // the index of the row or column at a client position along its axis
        private int GetItemAtPosition(RowColCollection coll, int pos, int scroll, bool useFrozen, bool extended)
        {
            int count = coll.Count;
            if (count == 0 || pos < 0)
                return -1;
            int nFixed = Math.Min(coll.Fixed, count);
            int nFrozen = Math.Min(coll.Fixed + coll.Frozen, count);
            int fixedEnd = nFixed > 0 ? coll[nFixed - 1].PositionEnd : 0;
            int frozenEnd = nFrozen > 0 ? coll[nFrozen - 1].PositionEnd : 0;

            int index;
            // fixed footer rows stay in their band at the bottom of the client area
            int footerTop = coll == Rows && Footers.TotalHeight > 0 ? Footers.GetDisplayRectangle().Top : int.MaxValue;
            if (pos >= footerTop)
                index = coll.GetItemAt(pos - footerTop + coll.TotalSize - Footers.TotalHeight);
            else if (pos < fixedEnd)
                index = coll.GetItemAt(pos);
            else if (useFrozen && pos < frozenEnd)
                index = coll.GetItemAt(pos);
            else
            {
                int content = pos - scroll;
                index = coll.GetItemAt(content);
                if (index > -1 && useFrozen && index < nFrozen)
                    index = -1;
                if (index < 0)
                    return extended && content >= coll.TotalSize ? -2 : -1;
            }
            if (index >= count)
                return extended ? -2 : -1;
            return index;
        }

        #endregion

        #region ** scroll extent and visible range

        /// <summary>
        /// Sets the scroll extent from the sizes of the rows and columns and recomputes the
        /// visible range.
        /// </summary>
        internal void UpdateScrollSize()
        {
            if (engine == null || Rows == null || Cols == null)
                return;
            int width = Cols.TotalSize;
            int height = Rows.TotalSize;
            if (Transposed)
            {
                int t = width;
                width = height;
                height = t;
            }
            ScrollSize = new Size(width, height);
            UpdateVisibleRange();
        }

        /// <summary>
        /// Recomputes the range of scrollable cells shown at the current scroll position.
        /// </summary>
        internal void UpdateVisibleRange()
        {
            if (engine == null)
                return;
            lastScrollRange = ComputeVisibleRange(ScrollPosition);
            // the open row details move with their rows
            if (rowDetailProvider != null && Rows.Count > Rows.Fixed)
                UpdateDetailRows(new CellRange(engine, Rows.Fixed, 0, Rows.Count - 1, 0));
        }

        /// <summary>
        /// Gets the range of scrollable (not fixed, not frozen) cells shown at a scroll position:
        /// from the top row and left column to the last row and column at least partly shown.
        /// </summary>
        internal CellRange ComputeVisibleRange(Point scrollPosition)
        {
            Rectangle rc = GetScrollableRectangle(true);
            int r1, r2, c1, c2;
            if (Transposed)
            {
                GetVisibleItems(Rows, rc.Left, rc.Right, scrollPosition.X, out r1, out r2);
                GetVisibleItems(Cols, rc.Top, rc.Bottom, scrollPosition.Y, out c1, out c2);
            }
            else
            {
                GetVisibleItems(Rows, rc.Top, rc.Bottom, scrollPosition.Y, out r1, out r2);
                int left = rc.Left, right = rc.Right;
                if (IsRightToLeftLayout)
                {
                    // mirrored: the scrollable columns start after the fixed ones on the right
                    int start = Math.Min(Cols.Fixed + Cols.Frozen, Cols.Count);
                    left = start > 0 ? Cols[start - 1].PositionEnd : 0;
                    right = ClientSize.Width;
                }
                GetVisibleItems(Cols, left, right, scrollPosition.X, out c1, out c2);
            }
            return new CellRange(engine, r1, c1, r2, c2);
        }

        // the first and last scrollable items shown between two client positions
        private void GetVisibleItems(RowColCollection coll, int from, int to, int scroll, out int first, out int last)
        {
            first = last = -1;
            int start = coll.Fixed + coll.Frozen;
            if (start >= coll.Count)
                return;
            int f = coll.GetItemAt(Math.Max(from - scroll, 0));
            if (f < start)
                f = start;
            if (f < 0 || f >= coll.Count)
                f = coll.Count - 1;
            int l = to > from ? coll.GetItemAt(to - 1 - scroll) : f;
            if (l < 0 || l >= coll.Count)
                l = coll.Count - 1;
            if (l < f)
                l = f;
            first = f;
            last = l;
        }

        /// <summary>
        /// Gets the range of scrollable cells currently shown.
        /// </summary>
        internal CellRange CurrentRange
        {
            get
            {
                if (!lastScrollRange.IsValid)
                    UpdateVisibleRange();
                return lastScrollRange;
            }
        }

        /// <summary>
        /// Gets whether a cell is inside the range of cells currently shown (fixed and frozen
        /// cells are always shown).
        /// </summary>
        internal bool IsCellInView(int row, int col)
        {
            if (engine == null || engine.IsInvalidCell(row, col))
                return false;
            CellRange rg = CurrentRange;
            bool rowShown = row < Rows.Fixed + Rows.Frozen || (row >= rg.TopRow && row <= rg.BottomRow);
            bool colShown = col < Cols.Fixed + Cols.Frozen || (col >= rg.LeftCol && col <= rg.RightCol);
            return rowShown && colShown;
        }

        /// <summary>
        /// Gets whether a column is the last visible one and stretches to the edge of the client
        /// area (<see cref="ExtendLastCol"/>).
        /// </summary>
        internal bool IsLastColumnFilled(int col)
        {
            return fillLastColumn && col > -1 && col == Cols.GetLastVisibleIndex();
        }

        #endregion

        #region ** state of the cells

        /// <summary>
        /// Gets whether a cell is a fixed (header) cell.
        /// </summary>
        internal bool IsCellFixed(int row, int col)
        {
            return engine.IsFixed(row, col);
        }

        /// <summary>
        /// Gets whether a cell is the cursor cell (the anchor of the selection).
        /// </summary>
        internal bool IsCellCursor(int row, int col)
        {
            var sel = SelectionManager;
            return sel != null && sel.IsFocusCell(row, col);
        }

        /// <summary>
        /// Gets whether a cell is selected.
        /// </summary>
        internal bool IsCellSelected(int row, int col)
        {
            var sel = SelectionManager;
            return sel != null && sel.IsCellSelected(row, col);
        }

        /// <summary>
        /// Gets whether a cell is painted with the Highlight style: a selected scrollable cell
        /// while highlighting applies (<see cref="HighLight"/>). In the cell and range modes the
        /// cursor cell is not highlighted, since it shows the Focus style.
        /// </summary>
        internal bool IsCellHighlighted(int row, int col)
        {
            if (highLight == HighLightEnum.Never)
                return false;
            if (highLight == HighLightEnum.WithFocus && !ContainsFocus)
                return false;
            if (IsCellFixed(row, col) || !IsCellSelected(row, col))
                return false;
            switch (SelectionMode)
            {
                case SelectionModeEnum.Row:
                case SelectionModeEnum.RowRange:
                case SelectionModeEnum.ListBox:
                case SelectionModeEnum.Column:
                case SelectionModeEnum.ColumnRange:
                    return true;
            }
            return !IsCellCursor(row, col);
        }

        /// <summary>
        /// Gets whether a cell lies in the row, column or cell under the mouse (<see cref="HoverMode"/>).
        /// </summary>
        internal bool IsCellHovered(int row, int col)
        {
            if (HoverMode == HoverMode.None || activeHoverMode == HoverMode.None)
                return false;
            return _prevMouseOverRanges.Count > 0 && _prevMouseOverRanges[0].Contains(row, col);
        }

        /// <summary>
        /// Gets whether a cell is a column header over a selected column, while the
        /// SelectedColumnHeader style defines something.
        /// </summary>
        internal bool IsCellSelectedColumnHeader(int row, int col)
        {
            if (!selectedColumnHeaderDefined || row >= Rows.Fixed || col < Cols.Fixed)
                return false;
            CellRange sel = Selection;
            return sel.IsValid && sel.ContainsCol(col);
        }

        /// <summary>
        /// Gets whether a cell is a row header beside a selected row, while the SelectedRowHeader
        /// style defines something.
        /// </summary>
        internal bool IsCellSelectedRowHeader(int row, int col)
        {
            if (!selectedRowHeaderDefined || col >= Cols.Fixed || row < Rows.Fixed)
                return false;
            CellRange sel = Selection;
            return sel.IsValid && sel.ContainsRow(row);
        }

        /// <summary>
        /// Gets whether the editor is open.
        /// </summary>
        internal bool IsEditing
        {
            get { return cellEditor != null && cellEditor.EditorControl != null; }
        }

        /// <summary>
        /// Gets whether the editor is open on a cell.
        /// </summary>
        internal bool IsEditingCell(int row, int col)
        {
            return IsEditing && cellEditor.EditRow == row && cellEditor.EditCol == col;
        }

        /// <summary>
        /// Gets whether a cell shows a check box instead of its text: a cell holding a Boolean
        /// value, or a cell of a Boolean column.
        /// </summary>
        internal bool IsCellCheckBox(int row, int col)
        {
            if (engine.IsInvalidCell(row, col))
                return false;
            return engine.GetCellType(row, col) == typeof(bool) || GetData(row, col) is bool;
        }

        /// <summary>
        /// Gets whether a cell lies inside the grid.
        /// </summary>
        internal bool IsCellValid(int row, int col)
        {
            return engine != null && !engine.IsInvalidCell(row, col);
        }

        /// <summary>
        /// Gets whether a cell lies inside the grid and its row and column are visible.
        /// </summary>
        internal bool IsValid(int row, int col)
        {
            return engine != null && engine.IsCellVisible(row, col);
        }

        /// <summary>
        /// Gets whether a cell lies inside the grid.
        /// </summary>
        internal bool InRange(int row, int col)
        {
            return IsCellValid(row, col);
        }

        /// <summary>
        /// Gets whether an editing option is on.
        /// </summary>
        internal bool HasEditOption(EditFlags option)
        {
            return cellEditor != null && (cellEditor.editFlags & option) != 0;
        }

        /// <summary>
        /// Gets the ranges of cells that are selected (several in the MultiRange and ListBox modes).
        /// </summary>
        internal IList<CellRange> GetCellRanges()
        {
            var list = new List<CellRange>();
            var sel = SelectionManager;
            if (sel == null)
                return list;
            if (SelectionMode == SelectionModeEnum.MultiRange)
            {
                foreach (var cr in sel.GetMultiRanges())
                {
                    CellRange n = cr;
                    n.Normalize();
                    list.Add(n);
                }
                CellRange cur = sel.GetCurrentRange();
                cur.Normalize();
                if (!list.Contains(cur))
                    list.Add(cur);
            }
            else if (SelectionMode == SelectionModeEnum.ListBox)
            {
                // the selected rows, each over the columns after the fixed ones
                foreach (Row row in Rows.Selected)
                    list.Add(GetCellRange(row.Index, Cols.Fixed, row.Index, Cols.Count - 1));
            }
            else
            {
                list.Add(Selection);
            }
            return list;
        }

        #endregion

        #region ** painting

        /// <summary>
        /// Paints the whole grid: the empty area, the scrollable rows and then the frozen and
        /// fixed rows over them.
        /// </summary>
        internal void DrawGrid(PaintEventArgs e, DrawColorMode colorMode)
        {
            Graphics g = e.Graphics;
            Rectangle client = ClientRectangle;

            // the area without cells takes the EmptyArea style
            Brush empty = null;
            CellStyle emptyStyle = Styles[CellStyleEnum.EmptyArea];
            Color back = emptyStyle != null ? emptyStyle.BackColor : BackColor;
            using (empty = new SolidBrush(colorMode == DrawColorMode.Grayscale ? ToGray(back) : back))
            {
                g.FillRectangle(empty, e.ClipRectangle);
            }

            if (engine == null || Rows.Count == 0 || Cols.Count == 0)
                return;

            if (!lastScrollRange.IsValid)
                UpdateVisibleRange();

            int nFrozen = Math.Min(Rows.Fixed + Rows.Frozen, Rows.Count);

            // scrollable rows, clipped to the area below (or, transposed, beside) the frozen rows
            Region clip = g.Clip;
            Rectangle rowArea = client;
            int frozenEnd = nFrozen > 0 ? Rows[nFrozen - 1].PositionEnd : 0;
            if (Transposed)
            {
                if (IsRightToLeftLayout)
                    rowArea.Width -= frozenEnd;
                else
                {
                    rowArea.X += frozenEnd;
                    rowArea.Width -= frozenEnd;
                }
            }
            else
            {
                rowArea.Y += frozenEnd;
                rowArea.Height -= frozenEnd + Footers.TotalHeight;
            }
            g.IntersectClip(rowArea);
            int top = TopRow, bottom = BottomRow;
            if (top > -1 && bottom > -1)
            {
                for (int r = top; r <= bottom; r++)
                    DrawRow(e, r, colorMode);
            }
            g.Clip = clip;
            clip.Dispose();

            // fixed footer rows in their band below the scrolled ones
            if (Footers.Fixed)
                foreach (Row row in Footers.FooterRows)
                    DrawRow(e, row.Index, colorMode);

            // frozen and fixed rows over the scrolled ones
            for (int r = nFrozen - 1; r >= 0; r--)
                DrawRow(e, r, colorMode);
        }

        // the gray of a color, for grayscale painting
        private static Color ToGray(Color c)
        {
            int l = (int)(c.R * 0.3 + c.G * 0.59 + c.B * 0.11);
            return Color.FromArgb(c.A, l, l, l);
        }

        /// <summary>
        /// Sets the mouse pointer shown over the grid.
        /// </summary>
        internal void SetCursor(Cursor cursor)
        {
            Cursor = cursor ?? Cursors.Default;
        }

        #endregion
    }
}
