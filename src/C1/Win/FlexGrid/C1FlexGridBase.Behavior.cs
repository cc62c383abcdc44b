namespace C1.Win.FlexGrid
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Part of <see cref="C1FlexGridBase"/> that moves the cursor with the keys, raises the
    /// selection events, copies and pastes through the clipboard, sorts on header clicks, applies
    /// the column filters and handles drag and drop.
    /// </summary>
    public abstract partial class C1FlexGridBase
    {
        #region ** keyboard navigation

        /// <summary>
        /// Moves the cursor (or, with <paramref name="extend"/>, the far corner of the selection)
        /// as a navigation key asks, skipping hidden rows and columns, and scrolls the new cell
        /// into view.
        /// </summary>
        internal void MoveSelection(MoveCursorEnum move, bool extend)
        {
            if (engine == null || Rows.Count <= Rows.Fixed || Cols.Count <= Cols.Fixed)
                return;

            CellRange sel = SelectionManager.GetCurrentRange();
            int row = extend ? sel.EndRow : sel.StartRow;
            int col = extend ? sel.EndCol : sel.StartCol;
            if (row < Rows.Fixed || row >= Rows.Count)
                row = Rows.GetFirstVisibleIndex();
            if (col < Cols.Fixed || col >= Cols.Count)
                col = Cols.GetFirstVisibleIndex();
            if (row < 0 || col < 0)
                return;

            int newRow = row, newCol = col;
            switch (move)
            {
                case MoveCursorEnum.CellUp:
                    newRow = NextVisible(Rows, row, -1);
                    break;
                case MoveCursorEnum.CellDown:
                    newRow = NextVisible(Rows, row, 1);
                    break;
                case MoveCursorEnum.CellLeft:
                case MoveCursorEnum.CellRight:
                    // on a node in the tree column the keys collapse, expand and walk the tree
                    if (!extend && col == Tree.Column && Rows[row].IsNode)
                        newRow = Tree.NavigateTree(row, move);
                    else
                        newCol = NextVisible(Cols, col, move == MoveCursorEnum.CellLeft ? -1 : 1);
                    break;
                case MoveCursorEnum.CellNext:
                    newCol = NextVisible(Cols, col, 1);
                    // past the last column the cursor wraps to the first column of the next row
                    if (newCol == col)
                    {
                        int r = NextVisible(Rows, row, 1);
                        if (r != row)
                        {
                            newRow = r;
                            newCol = Cols.GetFirstVisibleIndex();
                        }
                    }
                    break;
                case MoveCursorEnum.CellPrev:
                    newCol = NextVisible(Cols, col, -1);
                    if (newCol == col)
                    {
                        int r = NextVisible(Rows, row, -1);
                        if (r != row)
                        {
                            newRow = r;
                            newCol = Cols.GetLastVisibleIndex();
                        }
                    }
                    break;
                case MoveCursorEnum.CellHome:
                    newCol = Cols.GetFirstVisibleIndex();
                    break;
                case MoveCursorEnum.CellEnd:
                    newCol = Cols.GetLastVisibleIndex();
                    break;
                case MoveCursorEnum.CellTop:
                    newRow = Rows.GetFirstVisibleIndex();
                    break;
                case MoveCursorEnum.CellBottom:
                    newRow = Rows.GetLastVisibleIndex();
                    break;
                case MoveCursorEnum.PageDown:
                    newRow = PageRow(row, 1);
                    break;
                case MoveCursorEnum.PageUp:
                    newRow = PageRow(row, -1);
                    break;
                default:
                    return;
            }
            if (newRow < Rows.Fixed || newCol < Cols.Fixed)
                return;

            GridActivity saved = Activity;
            Activity = extend ? GridActivity.ExtendingSelection : GridActivity.Navigating;
            try
            {
                if (extend)
                    Select(sel.StartRow, sel.StartCol, newRow, newCol, true);
                else
                    Select(newRow, newCol, true);
            }
            finally
            {
                Activity = saved;
            }
        }

        // the next visible scrollable item in a direction, or the item itself at the end
        private static int NextVisible(RowColCollection coll, int index, int step)
        {
            for (int i = index + step; i >= coll.Fixed && i < coll.Count; i += step)
            {
                if (coll[i].IsVisible)
                    return i;
            }
            return index;
        }

        // the row one page (the rows shown) above or below a row
        private int PageRow(int row, int step)
        {
            // the visible rows shown below the top row (hidden rows between them take no room)
            int page = 0;
            for (int r = TopRow + 1; r <= BottomRow; r++)
                if (Rows[r].IsVisible)
                    page++;
            page = Math.Max(1, page);
            int target = row;
            for (int i = 0; i < page; i++)
            {
                int next = NextVisible(Rows, target, step);
                if (next == target)
                    break;
                target = next;
            }
            return target;
        }

        #endregion

        #region ** selection events

        /// <summary>
        /// Raises <see cref="BeforeSelChange"/>, and <see cref="BeforeRowColChange"/> when the
        /// cursor moves; a handler that cancels either one keeps the selection as it is.
        /// </summary>
        internal void RaiseBeforeSelChange()
        {
            var sel = SelectionManager;
            if (sel == null)
                return;
            var e = new RangeEventArgs(sel.OldRange, sel.NewRange);
            inSelChange = true;
            try
            {
                OnBeforeSelChange(e);
                if (!e.Cancel && CursorMoves(sel.OldRange, sel.NewRange))
                {
                    var e2 = new RangeEventArgs(sel.OldRange, sel.NewRange);
                    inRangeChange = true;
                    try
                    {
                        OnBeforeRowColChange(e2);
                    }
                    finally
                    {
                        inRangeChange = false;
                    }
                    e.Cancel = e2.Cancel;
                }
            }
            finally
            {
                inSelChange = false;
            }
            sel.IsLocked = e.Cancel;
        }

        /// <summary>
        /// Raises <see cref="AfterSelChange"/> and <see cref="SelChange"/>, and the row and column
        /// change events when the cursor moved.
        /// </summary>
        internal void RaiseAfterSelChange()
        {
            var sel = SelectionManager;
            if (sel == null)
                return;
            CellRange oldRange = sel.OldRange;
            CellRange newRange = sel.GetCurrentRange();
            var e = new RangeEventArgs(oldRange, newRange);
            inSelChange = true;
            try
            {
                OnAfterSelChange(e);
                OnSelChange(EventArgs.Empty);
            }
            finally
            {
                inSelChange = false;
            }

            if (CursorMoves(oldRange, newRange))
            {
                inRowChange = oldRange.StartRow != newRange.StartRow;
                inColChange = oldRange.StartCol != newRange.StartCol;
                try
                {
                    OnAfterRowColChange(new RangeEventArgs(oldRange, newRange));
                    OnRowColChange(EventArgs.Empty);
                }
                finally
                {
                    inRowChange = inColChange = false;
                }

                // the record selector follows the cursor row
                if (dbCursorEnabled && Cols.Fixed > 0 && oldRange.StartRow != newRange.StartRow)
                {
                    if (oldRange.StartRow > -1)
                        Invalidate(oldRange.StartRow, 0);
                    if (newRange.StartRow > -1)
                        Invalidate(newRange.StartRow, 0);
                }
            }
        }

        // whether a selection change moves the cursor cell
        private static bool CursorMoves(CellRange oldRange, CellRange newRange)
        {
            return oldRange.StartRow != newRange.StartRow || oldRange.StartCol != newRange.StartCol;
        }

        /// <summary>
        /// Ends any mouse operation in progress (resizing, moving, selecting) and leaves the grid
        /// idle; called when the grid loses focus and when the editor opens.
        /// </summary>
        internal void ResetView()
        {
            if (hitTester != null)
                hitTester.EndInteraction();
            Activity = GridActivity.Idle;
        }

        #endregion

        #region ** clipboard

        /// <summary>
        /// Copies the selection to the clipboard as tab-separated text.
        /// </summary>
        internal void Copy()
        {
            string text = Clip;
            if (!string.IsNullOrEmpty(text))
                Clipboard.SetDataObject(text, true);
        }

        /// <summary>
        /// Copies the selection to the clipboard and clears its cells (only while editing is
        /// allowed).
        /// </summary>
        internal void Cut()
        {
            Copy();
            if (!allowEditing)
                return;
            CellRange rg = Selection;
            if (rg.IsValid)
                rg.ClearAll();
        }

        /// <summary>
        /// Pastes the text of the clipboard into the cells from the cursor on.
        /// </summary>
        internal void Paste()
        {
            IDataObject data = Clipboard.GetDataObject();
            if (data == null || !data.GetDataPresent(DataFormats.Text))
                return;
            string text = data.GetData(DataFormats.Text) as string;
            if (text != null)
                Clip = text;
        }

        #endregion

        #region ** sorting with the mouse

        /// <summary>
        /// Sorts a column after a click on its header: ascending first, then the other way at each
        /// click. With <paramref name="addToSort"/> (Ctrl) the column is added to the sorted ones
        /// as the next key; otherwise it becomes the only one. Raises <see cref="BeforeSort"/> and
        /// <see cref="AfterSort"/>.
        /// </summary>
        internal void SortColumnFromHeader(int col, bool addToSort)
        {
            if (col < 0 || col >= Cols.Count || !FinishEditing())
                return;
            Column column = Cols[col];
            SortFlags order = (column.Sort & SortFlags.Ascending) != 0 ? SortFlags.Descending : SortFlags.Ascending;
            var e = new SortColEventArgs(col, order);
            OnBeforeSort(e);
            if (e.Cancel)
                return;
            if (!e.Handled)
            {
                if (!addToSort)
                {
                    foreach (Column c in Cols)
                    {
                        if (c != column)
                            c.Sort = SortFlags.None;
                    }
                    columnList.Clear();
                }
                column.Sort = e.Order;
                SortMultiColumn(col);
                Sort(SortFlags.UseColSort, Rows.Fixed, Rows.Count - 1, columnList.Select(x => x.Index).ToList(), true);
            }
            OnAfterSort(e);
        }

        /// <summary>
        /// Puts a column at the end of the columns sorted with the mouse, or takes it out when it
        /// no longer sorts.
        /// </summary>
        internal void SortMultiColumn(int col)
        {
            if (col >= 0 && col < Cols.Count)
                columnList.Add(Cols[col]);
        }

        #endregion

        #region ** filters

        // rows hidden by the filters (so rows hidden by the application stay hidden)
        private readonly HashSet<Row> filteredRows = new HashSet<Row>();

        /// <summary>
        /// Applies the active column filters (and the filter of the current search) to the data
        /// rows: rows that do not match every filter are hidden, the others are shown again.
        /// </summary>
        public void ApplyFilters()
        {
            if (engine == null || Rows == null || Cols == null)
                return;

            var filters = new List<KeyValuePair<int, IC1ColumnFilter>>();
            for (int c = Cols.Fixed; c < Cols.Count; c++)
            {
                IC1ColumnFilter f = Cols[c].ActiveFilter;
                if (f != null)
                    filters.Add(new KeyValuePair<int, IC1ColumnFilter>(c, f));
            }
            bool search = searchFilter != null;

            BeginUpdate();
            try
            {
                for (int r = Rows.Fixed; r < Rows.Count; r++)
                {
                    Row row = Rows[r];
                    // group rows, footers, detail rows and the new row template are never filtered
                    if (row.IsNode || row.IsInternal)
                        continue;
                    bool show = true;
                    foreach (var f in filters)
                    {
                        if (!f.Value.Apply(ValueFilterEditor.GetFilterValue(this, r, f.Key)))
                        {
                            show = false;
                            break;
                        }
                    }
                    if (show && search)
                        show = RowMatchesSearch(r);

                    if (!show && row.Visible)
                    {
                        row.Visible = false;
                        filteredRows.Add(row);
                        // a record hidden here closes its open detail
                        var details = row as RowWithDetails;
                        if (details != null && !details.Collapsed)
                            details.Collapsed = true;
                    }
                    else if (show && filteredRows.Remove(row))
                    {
                        row.Visible = true;
                    }
                }
                // rows that left the grid are forgotten
                filteredRows.RemoveWhere(x => x.Index < 0);
            }
            finally
            {
                EndUpdate();
            }
            Invalidate();
        }

        #endregion

        #region ** drag and drop

        /// <summary>
        /// Gets or sets how the grid starts dragging the selection with the mouse.
        /// </summary>
        [C1Description("DragMode", "Gets or sets how the grid starts dragging the selection with the mouse.")]
        [DefaultValue(DragModeEnum.Manual), C1Category("Behavior")]
        public DragModeEnum DragMode
        {
            get { return dragSettings.DragMode; }
            set { dragSettings.DragMode = value; }
        }

        /// <summary>
        /// Gets or sets how the grid accepts data dropped on it.
        /// </summary>
        [C1Description("DropMode", "Gets or sets how the grid accepts data dropped on it.")]
        [DefaultValue(DropModeEnum.None), C1Category("Behavior")]
        public DropModeEnum DropMode
        {
            get { return dropHandler.DropMode; }
            set { dropHandler.DropMode = value; }
        }

        /// <summary>
        /// Picks the drop effect while data is dragged into the grid (DropMode).
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            dropHandler.OnDragEnter(e);
        }

        /// <summary>
        /// Scrolls near the edges while data is dragged over the grid (DropMode).
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            dropHandler.OnDragOver(e);
        }

        /// <summary>
        /// Pastes the dropped data into the cells under the mouse (DropMode).
        /// </summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            dropHandler.OnDragDrop(e);
        }

        #endregion

        #region ** controls by name

        /// <summary>
        /// Finds a control by name on the form (or the parent chain) that holds the grid; used when
        /// a column layout names its editor control.
        /// </summary>
        internal static Control GetControl(C1FlexGridBase grid, string name)
        {
            if (grid == null || string.IsNullOrEmpty(name))
                return null;
            Control root = grid.FindForm() ?? grid.TopLevelControl ?? grid.Parent;
            if (root == null)
                return null;
            Control[] found = root.Controls.Find(name, true);
            return found.Length > 0 ? found[0] : null;
        }

        #endregion
    }
}
