/*
 * Tracks and changes a grid's selection: the current range, row and column anchors that let that
 * range follow inserted or removed rows and columns, and, in MultiRange mode, a list of extra
 * ranges. Changes go through ApplySelection, reached from SelectRange or SelectRanges, or through
 * SelectRow. Each raises BeforeSelChange and stops if IsLocked is set and the change is not
 * forced. Otherwise it updates the range and row flags, then raises AfterSelChange and repaint
 * requests through the shared GridContext. ValidateSelection re-resolves the range against its
 * anchors after the collections change, and IsCellSelected answers per-cell queries from the
 * current mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using C1.Win.FlexGrid;
using static C1.Win.FlexGrid.RuntimeStrings;

internal class SelectionManager
{
    #region Fields
    /// <summary>
    /// Shared grid state; every row, column, focus and change event used here is reached through
    /// it.
    /// </summary>
    internal GridContext context;
    internal SelectionModeEnum CurrentSelectionMode;
    internal CellRange CurrentRange;
    /// <summary>
    /// Row objects at the two row ends of CurrentRange, kept so ResolveIndex can find their new
    /// indexes after rows move; null when that end has no valid row.
    /// </summary>
    internal RowCol FirstRowAnchor, LastRowAnchor;
    internal RowCol FirstColAnchor, LastColAnchor;
    /// <summary>
    /// Staged just before BeforeSelChange is raised, so handlers of that event can see the range
    /// being left and the one requested.
    /// </summary>
    internal CellRange OldRange, NewRange;

    /// <summary>
    /// Read right after BeforeSelChange is raised; when true the change is dropped unless the
    /// caller passes force.
    /// </summary>
    internal bool IsLocked;
    /// <summary>
    /// True only while SelectRange or SelectRanges is running ApplySelection.
    /// </summary>
    internal bool IsBatchSelecting;
    #endregion Fields

    /// <summary>
    /// Extra ranges that count as selected in MultiRange mode, checked by IsCellSelected alongside
    /// CurrentRange.
    /// </summary>
    private List<CellRange> multiRanges;
    internal SelectionManager(GridContext context)
    {
        this.context = context;
        CurrentSelectionMode = SelectionModeEnum.Default;
        // Starts at -2, -2, the lowest index IsOutOfBounds still accepts.
        CurrentRange = new CellRange(this.context, -2, -2);
        multiRanges = new List<CellRange>();
    }
    internal SelectionModeEnum SelectionMode
    {
        get
        {
            return CurrentSelectionMode;
        }
        set
        {
            // Setting the same mode again raises no repaint.
            if (CurrentSelectionMode == value) return;

            // clear old list selection before changing the selection mode
            if (CurrentSelectionMode == SelectionModeEnum.ListBox)
            {
                // Selected row flags set in ListBox mode are still honored by IsCellSelected's
                // final row check in other modes, so they are cleared when leaving ListBox.
                var rows = context.Rows;
                for (int i = 0; i < context.Rows.Count; i++)
                    rows[i].SetFlag(RowFlags.Selected, false);
            }
            //
            CurrentSelectionMode = value;
            context.OnGridChanged(GridChangedTypeEnum.RepaintGrid);
        }
    }

    /// <summary>
    /// Checks every range before changing anything, so one bad range throws and leaves the
    /// selection untouched. All ranges, the last included, are stored in multiRanges, and the last
    /// one becomes CurrentRange through ApplySelection with skipEvent set, because BeforeSelChange
    /// has already been raised here.
    /// </summary>
    internal void SelectRanges(C1FlexGridBase grid, IList<C1.Win.FlexGrid.CellRange> ranges, bool showCell, bool force)
    {
        if (SelectionMode != SelectionModeEnum.MultiRange)
            throw new InvalidOperationException(Errors.SelectionModeIsNotMultiRange);

        // If the active editor cannot finish, the call returns silently without selecting.
        if (grid != null && !grid.FinishEditing())
            return;

        foreach (var range in ranges)
        {
            if (this.IsOutOfBounds(range))
                throw new IndexOutOfRangeException(Errors.InvalidSelectParam);
        }

        // update current range
        this.OldRange = this.CurrentRange;
        // An empty list reaches Last() here and throws.
        this.NewRange = ranges.Last();

        // raise event
        this.context.OnGridChanged(GridChangedTypeEnum.BeforeSelChange);

        // if the application cancels it, we're done
        if (IsLocked && !force) return;

        // update selection
        this.ClearMultiRanges();
        // ClearMultiRanges has already requested repaints of the old ranges, so they redraw
        // unselected.
        this.multiRanges.AddRange(ranges);
        // The last range is skipped because ApplySelection repaints it.
        foreach (var range in ranges.Take(ranges.Count - 1))
            this.context.OnGridChanged(GridChangedTypeEnum.RepaintRange, range);
        IsBatchSelecting = true;
        this.ApplySelection(grid, ranges.Last(), showCell, force, true);
        IsBatchSelecting = false;
    }

    internal void SelectRange(C1FlexGridBase grid, CellRange range, bool showCell, bool force)
    {
        IsBatchSelecting = true;
        // The event is not skipped, so BeforeSelChange and the IsLocked check apply.
        this.ApplySelection(grid, range, showCell, force, false);
        IsBatchSelecting = false;
    }

    /// <summary>
    /// Validates the range, stages OldRange and NewRange, optionally raises BeforeSelChange,
    /// updates ListBox row flags, stores the range and its anchors, moves the focus cell, then
    /// requests repaints of the old and new areas, scrolling first when showCell is set.
    /// </summary>
    internal void ApplySelection(C1FlexGridBase grid, C1.Win.FlexGrid.CellRange range, bool showCell, bool force, bool skipEvent)
    {
        // In ListBox mode the same range is still applied, so row flags are set again.
        if (range.Equals(CurrentRange) && CurrentSelectionMode != SelectionModeEnum.ListBox)
            return;
        if (this.IsOutOfBounds(range))
        {
            throw new IndexOutOfRangeException(Errors.InvalidSelectParam);
        }

        if (grid != null && !grid.FinishEditing())
            return;

        if (this.IsOutOfBounds(range))
        {
            range = new CellRange(this.context, -1, -1);
        }

        if (CurrentSelectionMode == SelectionModeEnum.ListBox)
        {
            context.Rows.HasSelection = true;
        }

        // update current range
        this.OldRange = this.CurrentRange;
        this.NewRange = range;

        if (!skipEvent)
        {
            // raise event
            context.OnGridChanged(GridChangedTypeEnum.BeforeSelChange);

            // if the application cancels it, we're done
            if (IsLocked && !force) return;
        }

        // update or signal selected rows
        if (this.CurrentSelectionMode == SelectionModeEnum.ListBox && !force)
        {
            int min = -1, max = -1, cnt = 0;
            var rows = this.context.Rows;
            for (int row = 0; row < rows.Count; row++)
            {
                // determine new selection state
                bool selected = range.ContainsRow(row);
                // While navigating, extending or auto-searching, hidden rows inside the range stay
                // unselected.
                if (context.Grid.Activity == GridActivity.Navigating || context.Grid.Activity == GridActivity.ExtendingSelection || context.Grid.Activity == GridActivity.AutoSearching)
                    selected = selected && context.Rows[row].IsVisible;
                // update selection of row
                if (rows[row].SetFlag(RowFlags.Selected, selected))
                {
                    // update min/max
                    if (min < 0) min = row;
                    max = row;
                    cnt++;
                }
            }
            // signal rows selected
            if (cnt > 0 && cnt <= 2)
            {
                context.OnGridChanged(GridChangedTypeEnum.RowSelected, min, -1, min, -1);
                if (max != min)
                    context.OnGridChanged(GridChangedTypeEnum.RowSelected, max, -1, max, -1);
            }
            else
                context.OnGridChanged(GridChangedTypeEnum.RowSelected, min, -1, max, -1);
        }

        // get rectangle to invalidate + cell to show (if appropriate)
        CellRange old = this.CurrentRange;
        CellRange r1 = range;

        // Chooses what to repaint: in ListBox mode only the focus cell, in row modes the full
        // width from the first scrollable column, in column modes the full height from the first
        // scrollable row, otherwise the union of old and new ranges, keeping the old range when
        // the union is not valid.
        switch (this.CurrentSelectionMode)
        {
            case SelectionModeEnum.ListBox:
                old = new CellRange(this.context, this.CurrentRange.StartRow, this.CurrentRange.StartCol);
                r1 = new CellRange(this.context, range.StartRow, range.StartCol);
                break;
            case SelectionModeEnum.Row:
            case SelectionModeEnum.RowRange:
                int firstCol = this.context.Cols.Fixed;
                int lastCol = this.context.Cols.Count - 1;
                old = new CellRange(this.context, this.CurrentRange.StartRow, firstCol, this.CurrentRange.EndRow, lastCol);
                r1 = new CellRange(this.context, range.StartRow, firstCol, range.EndRow, lastCol);
                break;
            case SelectionModeEnum.Column:
            case SelectionModeEnum.ColumnRange:
                int firstRow = this.context.Rows.Fixed;
                int lastRow = this.context.Rows.Count - 1;
                old = new CellRange(context, firstRow, this.CurrentRange.StartCol, lastRow, this.CurrentRange.EndCol);
                r1 = new CellRange(context, firstRow, range.StartCol, lastRow, range.EndCol);
                break;
            default:
                {
                    CellRange union = this.CurrentRange.Union(range);
                    if (union.IsValid)
                    {
                        old = union;
                    }
                    break;
                }
        }

        // update selection & current cell
        this.AssignCurrentRange(range);
        // The focus cell is the start corner of the repaint range chosen above.
        this.context.CellFocus.SetCurrentCell(r1.StartRow, r1.StartCol);

        // signal that selection has changed
        this.context.OnGridChanged(GridChangedTypeEnum.AfterSelChange);

        // invalidate selection rectangle
        if (this.context.Grid.MarqueeStyle.BorderMode == MarqueeBorderMode.CellRange) old.Expand(5, 5);
        Rectangle r = Rectangle.Empty;
        if (grid != null)
        {
            r = grid.ScrollableRectangle;
        }
        // When neither corner of the area is in view and the scrollable area is not empty, the
        // repaint is cut down to its intersection with grid.CurrentRange, keeping the whole area
        // if that intersection is not valid.
        if (grid != null && !grid.IsCellInView(old.StartRow, old.StartCol) && !grid.IsCellInView(old.EndRow, old.EndCol) && r.Width > 0 && r.Height > 0)
        {
            CellRange clipped = old.Intersection(grid.CurrentRange);
            if (clipped.IsValid)
            {
                old = clipped;
            }
        }
        context.OnGridChanged(GridChangedTypeEnum.RepaintRange, old);
        // Update is raised before scrolling to the end corner of the new range.
        if (showCell && grid != null)
        {
            context.OnGridChanged(GridChangedTypeEnum.Update);
            grid.ShowCell(CurrentRange.EndRow, CurrentRange.EndCol);
        }
        // invalidate new selection only
        if (this.context.Grid.MarqueeStyle.BorderMode == MarqueeBorderMode.CellRange) r1.Expand(5, 5);
        if (grid != null && !grid.IsCellInView(r1.StartRow, r1.StartCol) && !grid.IsCellInView(r1.EndRow, r1.EndCol) && r.Width > 0 && r.Height > 0)
        {
            CellRange clipped = r1.Intersection(grid.CurrentRange);
            if (clipped.IsValid)
            {
                r1 = clipped;
            }
        }
        context.OnGridChanged(GridChangedTypeEnum.RepaintRange, r1);
    }

    /// <summary>
    /// With no previous selection, sets the Selected flag of one row and makes it the current range
    /// and both row anchors. With one, extends the range from its start row to row: rows leaving
    /// the range get back their state from previousSelection, rows inside get select.
    /// </summary>
    internal void SelectRow(C1FlexGridBase grid, int row, int col, bool select, RowCollection previousSelection)
    {
        GridContext ctx = this.context;
        RowCollection rows = ctx.Rows;

        if (!grid.FinishEditing())
            return;
        // Set before the event; IsSelectionCancelled resets it to false when the change is
        // dropped.
        rows.HasSelection = true;
        if (previousSelection == null)
        {
            //
            this.OldRange = this.NewRange = this.CurrentRange;
            this.NewRange.StartRow = this.NewRange.EndRow = row;
            // raise event
            ctx.OnGridChanged(GridChangedTypeEnum.BeforeSelChange);

            // if the application cancels it, we're done
            if (this.IsSelectionCancelled(rows)) return;

            // signal ALL rows repainted
            ctx.OnGridChanged(GridChangedTypeEnum.RepaintRange, this.CurrentRange);
            // update range
            this.CurrentRange.StartRow = this.CurrentRange.EndRow = row;
            // The column changes only when col is a scrollable column; otherwise the range keeps
            // its columns.
            if (col >= ctx.Cols.Fixed)
                this.CurrentRange.StartCol = this.CurrentRange.EndCol = col;

            // update row starts/ends
            this.LastRowAnchor = this.FirstRowAnchor = rows[row];

            // update row selection
            rows[row].SetFlag(RowFlags.Selected, select);

            // signal ALL rows selected
            ctx.OnGridChanged(GridChangedTypeEnum.RowSelected, this.CurrentRange);

            // notify edited row
            ctx.OnGridChanged(GridChangedTypeEnum.AfterSelChange, row, -1);
        }
        else
        {
            // First and last rows whose flag SetFlag reported as changed, in scan order across
            // both loops.
            int start = -1, end = -1;
            //
            this.OldRange = this.NewRange = this.CurrentRange;
            // The start row is kept, so the range grows or shrinks from it toward row.
            this.NewRange.EndRow = row;
            // raise event
            ctx.OnGridChanged(GridChangedTypeEnum.BeforeSelChange);

            // if the application cancels it, we're done
            if (this.IsSelectionCancelled(rows)) return;

            // scan old selection to unselect rows
            for (int r = CurrentRange.TopRow; r <= CurrentRange.BottomRow; r++)
            {
                if (!this.NewRange.ContainsRow(r))
                {
                    bool wasSelected = previousSelection.Contains(rows[r]);
                    if (rows[r].SetFlag(RowFlags.Selected, wasSelected))
                    {
                        if (start < 0) start = r;
                        end = r;
                    }
                }
            }

            this.CurrentRange = this.NewRange;
            // scan new selection to select rows
            for (int r = CurrentRange.TopRow; r <= CurrentRange.BottomRow; r++)
            {
                if (rows[r].SetFlag(RowFlags.Selected, select))
                {
                    if (start < 0) start = r;
                    end = r;
                }
            }

            // signal rows selected
            ctx.OnGridChanged(GridChangedTypeEnum.RowSelected, start, -1, end, -1);

            // notify edited rows
            ctx.OnGridChanged(GridChangedTypeEnum.AfterSelChange, start, -1, end, -1);
            // Brings the target cell into view after the rows have changed.
            grid.ScrollToCell(row, col, false, true);
        }
    }

    /// <summary>
    /// Shared cancel check for SelectRow: a locked selection also clears HasSelection.
    /// </summary>
    private bool IsSelectionCancelled(RowCollection rows)
    {
        if (this.IsLocked)
        {
            rows.HasSelection = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Cells with an invalid index are never selected. Otherwise the mode's own test is tried, for
    /// example Row mode with StartRow 4 selects every cell of row 4; if it fails, a Selected flag
    /// on the cell's row or column still counts, in any mode.
    /// </summary>
    internal bool IsCellSelected(int row, int col)
    {
        if (this.context.IsInvalidCell(row, col))
            return false;
        switch (this.CurrentSelectionMode)
        {
            case SelectionModeEnum.Cell:
                if (row == this.CurrentRange.StartRow && col == this.CurrentRange.StartCol)
                    return true;
                break;
            case SelectionModeEnum.CellRange:
                if (this.CurrentRange.Contains(row, col))
                    return true;
                break;
            case SelectionModeEnum.Default:
                if (this.CurrentRange.Contains(row, col))
                    return true;
                break;
            case SelectionModeEnum.Row:
                if (row == this.CurrentRange.StartRow)
                    return true;
                break;
            case SelectionModeEnum.RowRange:
                if (this.CurrentRange.ContainsRow(row))
                    return true;
                break;
            case SelectionModeEnum.Column:
                if (col == this.CurrentRange.StartCol)
                    return true;
                break;
            case SelectionModeEnum.ColumnRange:
                if (this.CurrentRange.ContainsCol(col))
                    return true;
                break;
            case SelectionModeEnum.MultiRange:
                if (multiRanges.Any(cellrange => cellrange.Contains(row, col)))
                {
                    return true;
                }
                if (CurrentRange.Contains(row, col))
                    return true;
                break;
        }

        GridContext ctx = this.context;
        // Guards the indexing of the row and column collections below.
        if (row < ctx.Rows.Count && col < ctx.Cols.Count)
        {
            if (ctx.Rows[row].Selected || ctx.Cols[col].Selected)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Only the three single-item modes reject ranges; every other mode, ListBox and MultiRange
    /// included, accepts them.
    /// </summary>
    internal bool SupportsRangeSelection()
    {
        switch (this.CurrentSelectionMode)
        {
            case SelectionModeEnum.Cell:
            case SelectionModeEnum.Row:
            case SelectionModeEnum.Column:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// The focus cell is always the range's start corner, whichever way the range was extended.
    /// </summary>
    internal bool IsFocusCell(int row, int col)
    {
        return (row == this.CurrentRange.StartRow && col == this.CurrentRange.StartCol);
    }

    internal bool IsFocusHidden()
    {
        return !this.context.IsCellVisible(this.CurrentRange.StartRow, this.CurrentRange.StartCol);
    }

    // accessors
    internal CellRange GetCurrentRange()
    {
        return this.CurrentRange;
    }

    internal IList<CellRange> GetMultiRanges()
    {
        return this.multiRanges.AsReadOnly();
    }

    /// <summary>
    /// Widens the current range to the whole scrollable extent for row or column modes; for
    /// example, with one fixed column and ten columns, a Row-mode range gets columns 1 to 9. Other
    /// modes return it unchanged.
    /// </summary>
    internal CellRange GetFullSelectionRange()
    {
        var range = this.GetCurrentRange();
        switch (this.CurrentSelectionMode)
        {
            case SelectionModeEnum.Column:
            case SelectionModeEnum.ColumnRange:
                range.StartRow = this.context.Rows.Fixed;
                range.EndRow = this.context.Rows.Count - 1;
                break;
            case SelectionModeEnum.Row:
            case SelectionModeEnum.RowRange:
            case SelectionModeEnum.ListBox:
                range.StartCol = this.context.Cols.Fixed;
                range.EndCol = this.context.Cols.Count - 1;
                break;
        }
        return range;
    }

    /// <summary>
    /// X holds the column and Y the row.
    /// </summary>
    internal Point GetFocusPoint()
    {
        return new Point(this.CurrentRange.StartCol, this.CurrentRange.StartRow);
    }

    /// <summary>
    /// -2 is the lowest index accepted on any side, and Count - 1 the highest; with five rows, a
    /// range starting at row 5 is out of bounds.
    /// </summary>
    internal bool IsOutOfBounds(CellRange range)
    {
        // check range
        if (range.StartRow < -2 || range.StartCol < -2 || range.EndRow < -2 || range.EndCol < -2)
            return true;

        // check rows and columns
        var ctx = this.context;
        int max = ctx.Rows.Count - 1;
        if (range.StartRow > max || range.EndRow > max) return true;
        max = ctx.Cols.Count - 1;
        if (range.StartCol > max || range.EndCol > max)
            return true;

        return false;
    }

    /// <summary>
    /// Resolves each corner of CurrentRange against its anchor and, if any index moved, reapplies
    /// the range through SelectRange with force and no grid, so no editor is finished and nothing
    /// scrolls.
    /// </summary>
    internal void ValidateSelection(GridChangedTypeEnum changeType)
    {
        this.NewRange = this.OldRange = this.CurrentRange;
        var ctx = this.context;
        int start = this.NewRange.StartRow;
        this.ResolveIndex(ctx.Rows, ref start, ref this.FirstRowAnchor);
        this.NewRange.StartRow = start;
        int end = this.NewRange.EndRow;
        this.ResolveIndex(ctx.Rows, ref end, ref this.LastRowAnchor);
        this.NewRange.EndRow = end;
        int firstcol = this.NewRange.StartCol;
        this.ResolveIndex(ctx.Cols, ref firstcol, ref this.FirstColAnchor);
        this.NewRange.StartCol = firstcol;
        int lastcol = this.NewRange.EndCol;
        this.ResolveIndex(ctx.Cols, ref lastcol, ref this.LastColAnchor);
        this.NewRange.EndCol = lastcol;
        if (!this.NewRange.Equals(this.OldRange))
        {
            this.SelectRange(null, this.NewRange, false, true);
            this.CurrentRange = this.NewRange;
        }
    }

    /// <summary>
    /// Rules in order: -1 clears the anchor; an index in the fixed area moves to the first
    /// scrollable item when one exists; an index still pointing at its anchor stays; otherwise the
    /// index follows the anchor's new position if it lies past the fixed items (anchor at 7, two
    /// rows inserted above, index becomes 9); otherwise an index past the end is clamped to Count -
    /// 1, or -2 when only fixed items remain. The anchor is then reset to the item at the final
    /// index.
    /// </summary>
    internal void ResolveIndex(RowColCollection items, ref int index, ref RowCol anchor)
    {
        if (index == -1)
        {
            anchor = null;
            return;
        }
        if (index < items.Fixed && items.Count > items.Fixed)
        {
            index = items.Fixed;
            anchor = items[index];
            return;
        }
        if (index >= 0 && index < items.Count && items[index] == anchor)
            return;
        if (anchor != null && items.Count >= items.Fixed)
        {
            int found = items._list.IndexOf(anchor);
            if (found > -1 && found >= items.Fixed)
            {
                index = found;
                return;
            }
        }
        if (index >= items.Count)
        {
            index = items.Count - 1;
            if (index < items.Fixed) index = -2;
        }
        anchor = (index > -1 ? items[index] : null);
    }

    /// <summary>
    /// Only row anchors are cleared; the next ValidateSelection keeps row indexes unless they are
    /// out of range.
    /// </summary>
    internal void ClearRowAnchors()
    {
        this.FirstRowAnchor = null;
        this.LastRowAnchor = null;
    }

    /// <summary>
    /// Moves the single highlighted row in ListBox mode only; no repaint or selection event is
    /// raised here.
    /// </summary>
    internal void MoveListBoxHighlight(int from, int to)
    {
        if (this.CurrentSelectionMode == SelectionModeEnum.ListBox && from != to)
        {
            var rows = this.context.Rows;
            rows[from].SetFlag(RowFlags.Selected, false);
            rows[to].SetFlag(RowFlags.Selected, true);
        }
    }

    /// <summary>
    /// Each anchor is null when its index is not a valid row or column.
    /// </summary>
    internal void AssignCurrentRange(CellRange range)
    {
        var ctx = this.context;
        this.CurrentRange = range;
        this.FirstRowAnchor = ctx.IsInvalidRow(range.StartRow) ? null : ctx.Rows[range.StartRow];
        this.LastRowAnchor = ctx.IsInvalidRow(range.EndRow) ? null : ctx.Rows[range.EndRow];
        this.FirstColAnchor = ctx.IsInvalidCol(range.StartCol) ? null : ctx.Cols[range.StartCol];
        this.LastColAnchor = ctx.IsInvalidCol(range.EndCol) ? null : ctx.Cols[range.EndCol];
    }

    /// <summary>
    /// Appends the current range unless it equals the last stored one, so committing the same range
    /// twice stores it once.
    /// </summary>
    internal void CommitCurrentRange()
    {
        if (SelectionMode != SelectionModeEnum.MultiRange)
            throw new InvalidOperationException(Errors.SelectionModeIsNotMultiRange);
        if (multiRanges.Count > 0 
            && multiRanges.Last() == CurrentRange) return; //no need to add for the same cell.
        multiRanges.Add(CurrentRange); //add current selection to multiranges.
    }
    internal void UpdateLastRange()
    {
        ReplaceLastRange(CurrentRange); //update current selection to last range.
    }

    /// <summary>
    /// The last entry tracks the range still being built; an empty list gets it as its first entry.
    /// </summary>
    internal void ReplaceLastRange(CellRange cr)
    {
        if (multiRanges.Count > 0)
            multiRanges[multiRanges.Count - 1] = cr; //update last multirange.
        else
            multiRanges.Add(cr); //add to multirange if empty.
    }

    /// <summary>
    /// The new range runs from the current start corner to (r2, c2) and replaces the last entry;
    /// CurrentRange itself is left unchanged.
    /// </summary>
    internal void ExtendMultiRange(int r2, int c2)
    {
        CellRange range = new CellRange(context, CurrentRange.StartRow, CurrentRange.StartCol, r2, c2);
        //update multiranges
        ReplaceLastRange(range);
    }

    /// <summary>
    /// Each stored range is repainted before the list is emptied, so it redraws unselected.
    /// </summary>
    internal void ClearMultiRanges()
    {
        foreach (var r in multiRanges)            
            this.context.OnGridChanged(GridChangedTypeEnum.RepaintRange, r);
        multiRanges.Clear();
    }
}
