using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using C1.Win.FlexGrid;
using static C1.Win.FlexGrid.RuntimeStrings;

internal class SelectionManager
{
    #region Fields
    internal GridContext context;
    internal SelectionModeEnum CurrentSelectionMode;
    internal CellRange CurrentRange;
    internal RowCol FirstRowAnchor, LastRowAnchor;
    internal RowCol FirstColAnchor, LastColAnchor;
    internal CellRange OldRange, NewRange;

    internal bool IsLocked;
    internal bool IsBatchSelecting;
    #endregion Fields

    private List<CellRange> multiRanges;
    internal SelectionManager(GridContext context)
    {
        this.context = context;
        CurrentSelectionMode = SelectionModeEnum.Default;
        CurrentRange = new CellRange(this.context, -2, -2);
        multiRanges = new List<CellRange>();
    }
    /// <summary>
    /// Leaving ListBox mode clears the row flag on every row, because no other mode resets those
    /// flags; the whole grid is then repainted.
    /// </summary>
    internal SelectionModeEnum SelectionMode
    {
        get
        {
            return CurrentSelectionMode;
        }
        set
        {
            if (CurrentSelectionMode == value) return;

            // clear old list selection before changing the selection mode
            if (CurrentSelectionMode == SelectionModeEnum.ListBox)
            {
                var rows = context.uy;
                for (int i = 0; i < context.uy.Count; i++)
                    rows[i].b(RowFlags.c, false);
            }
            //
            CurrentSelectionMode = value;
            context.bh(GridChangedTypeEnum.RepaintGrid);
        }
    }

    /// <summary>
    /// Every range is validated before any state changes, so an out-of-bounds entry throws with the
    /// old selection intact. Only the last range goes through ApplySelection and becomes current;
    /// earlier ones are stored and repainted only. An empty list fails at ranges.Last().
    /// </summary>
    internal void SelectRanges(C1FlexGridBase grid, IList<C1.Win.FlexGrid.CellRange> ranges, bool showCell, bool force)
    {
        if (SelectionMode != SelectionModeEnum.MultiRange)
            throw new InvalidOperationException(Errors.SelectionModeIsNotMultiRange);

        if (grid != null && !grid.FinishEditing())
            return;

        foreach (var range in ranges)
        {
            if (this.IsOutOfBounds(range))
                throw new IndexOutOfRangeException(Errors.InvalidSelectParam);
        }

        // update current range
        this.OldRange = this.CurrentRange;
        this.NewRange = ranges.Last();

        // raise event
        this.context.bh(GridChangedTypeEnum.BeforeSelChange);

        // if the application cancels it, we're done
        if (IsLocked && !force) return;

        // update selection
        this.ClearMultiRanges();
        this.multiRanges.AddRange(ranges);
        foreach (var range in ranges.Take(ranges.Count - 1))
            this.context.bh(GridChangedTypeEnum.RepaintRange, range);
        IsBatchSelecting = true;
        this.ApplySelection(grid, ranges.Last(), showCell, force, true);
        IsBatchSelecting = false;
    }

    internal void SelectRange(C1FlexGridBase grid, CellRange range, bool showCell, bool force)
    {
        IsBatchSelecting = true;
        this.ApplySelection(grid, range, showCell, force, false);
        IsBatchSelecting = false;
    }

    /// <summary>
    /// skipEvent is true only when the caller has already raised BeforeSelChange and checked for
    /// cancellation, as SelectRanges does.
    /// </summary>
    internal void ApplySelection(C1FlexGridBase grid, C1.Win.FlexGrid.CellRange range, bool showCell, bool force, bool skipEvent)
    {
        // In ListBox mode an identical range is still processed, because the row flags are
        // recomputed on every call.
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
            context.uy.abl = true;
        }

        // update current range
        this.OldRange = this.CurrentRange;
        this.NewRange = range;

        if (!skipEvent)
        {
            // raise event
            context.bh(GridChangedTypeEnum.BeforeSelChange);

            // if the application cancels it, we're done
            if (IsLocked && !force) return;
        }

        // update or signal selected rows
        if (this.CurrentSelectionMode == SelectionModeEnum.ListBox && !force)
        {
            // min, max and cnt count only rows whose flag actually changed, so an unchanged row
            // never widens the signalled span.
            int min = -1, max = -1, cnt = 0;
            var rows = this.context.uy;
            for (int row = 0; row < rows.Count; row++)
            {
                // determine new selection state
                bool selected = range.ContainsRow(row);
                if (context.bc_.ViewPort == VisibilityMode.i || context.bc_.ViewPort == VisibilityMode.j || context.bc_.ViewPort == VisibilityMode.k)
                    selected = selected && context.uy[row].IsVisible;
                // update selection of row
                if (rows[row].b(RowFlags.c, selected))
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
                context.bh(GridChangedTypeEnum.RowSelected, min, -1, min, -1);
                if (max != min)
                    context.bh(GridChangedTypeEnum.RowSelected, max, -1, max, -1);
            }
            else
                context.bh(GridChangedTypeEnum.RowSelected, min, -1, max, -1);
        }

        // get rectangle to invalidate + cell to show (if appropriate)
        CellRange old = this.CurrentRange;
        CellRange r1 = range;

        switch (this.CurrentSelectionMode)
        {
            case SelectionModeEnum.ListBox:
                old = new CellRange(this.context, this.CurrentRange.r1, this.CurrentRange.c1);
                r1 = new CellRange(this.context, range.r1, range.c1);
                break;
            case SelectionModeEnum.Row:
            case SelectionModeEnum.RowRange:
                // Row modes repaint the full width from the first scrollable column to the last,
                // whatever columns the range holds.
                int firstCol = this.context.uz.Fixed;
                int lastCol = this.context.uz.Count - 1;
                old = new CellRange(this.context, this.CurrentRange.r1, firstCol, this.CurrentRange.r2, lastCol);
                r1 = new CellRange(this.context, range.r1, firstCol, range.r2, lastCol);
                break;
            case SelectionModeEnum.Column:
            case SelectionModeEnum.ColumnRange:
                // Column modes likewise repaint the full height from the first scrollable row to
                // the last.
                int firstRow = this.context.uy.Fixed;
                int lastRow = this.context.uy.Count - 1;
                old = new CellRange(context, firstRow, this.CurrentRange.c1, lastRow, this.CurrentRange.c2);
                r1 = new CellRange(context, firstRow, range.c1, lastRow, range.c2);
                break;
            default:
                {
                    CellRange intsc = this.CurrentRange.g(range);
                    if (intsc.IsValid)
                    {
                        old = r1 = intsc;
                    }
                    break;
                }
        }

        // update selection & current cell
        this.AssignCurrentRange(range);
        this.context.vj.i(r1.r1, r1.c1);

        // signal that selection has changed
        this.context.bh(GridChangedTypeEnum.AfterSelChange);

        // invalidate selection rectangle
        if (this.context.bc_.MarqueeStyle.BorderMode == MarqueeBorderMode.CellRange) old.i(5, 5);
        Rectangle r = Rectangle.Empty;
        if (grid != null)
        {
            r = grid.ScrollableRectangle;
        }
        if (grid != null && !grid.IsCellEditable(old.r1, old.c1) && !grid.IsCellEditable(old.r2, old.c2) && r.Width > 0 && r.Height > 0)
        {
            CellRange clipped = old.f(grid.CurrentRange);
            if (clipped.IsValid)
            {
                old = clipped;
            }
        }
        // The old area is repainted before ShowCell may scroll, and the new area after it.
        context.bh(GridChangedTypeEnum.RepaintRange, old);
        if (showCell && grid != null)
        {
            context.bh(GridChangedTypeEnum.Update);
            grid.ShowCell(CurrentRange.r2, CurrentRange.c2);
        }
        // invalidate new selection only
        if (this.context.bc_.MarqueeStyle.BorderMode == MarqueeBorderMode.CellRange) r1.i(5, 5);
        if (grid != null && !grid.IsCellEditable(r1.r1, r1.c1) && !grid.IsCellEditable(r1.r2, r1.c2) && r.Width > 0 && r.Height > 0)
        {
            CellRange clipped = r1.f(grid.CurrentRange);
            if (clipped.IsValid)
            {
                r1 = clipped;
            }
        }
        context.bh(GridChangedTypeEnum.RepaintRange, r1);
    }

    /// <summary>
    /// A null previousSelection means a fresh single-row selection. Otherwise the range is extended
    /// to row, and rows that leave the range get back the state recorded in previousSelection.
    /// </summary>
    internal void SelectRow(C1FlexGridBase grid, int row, int col, bool select, RowCollection previousSelection)
    {
        GridContext ctx = this.context;
        RowCollection rows = ctx.uy;

        if (!grid.FinishEditing())
            return;
        // This flag is reset by IsSelectionCancelled when a handler cancels, so each early return
        // after this point must go through it.
        rows.abl = true;
        if (previousSelection == null)
        {
            //
            this.OldRange = this.NewRange = this.CurrentRange;
            this.NewRange.r1 = this.NewRange.r2 = row;
            // raise event
            ctx.bh(GridChangedTypeEnum.BeforeSelChange);

            // if the application cancels it, we're done
            if (this.IsSelectionCancelled(rows)) return;

            // signal ALL rows repainted
            ctx.bh(GridChangedTypeEnum.RepaintRange, this.CurrentRange);
            // update range
            this.CurrentRange.r1 = this.CurrentRange.r2 = row;
            // A column inside the fixed area leaves the current column unchanged.
            if (col >= ctx.uz.Fixed)
                this.CurrentRange.c1 = this.CurrentRange.c2 = col;

            // update row starts/ends
            this.LastRowAnchor = this.FirstRowAnchor = rows[row];

            // update row selection
            rows[row].b(RowFlags.c, select);

            // signal ALL rows selected
            ctx.bh(GridChangedTypeEnum.RowSelected, this.CurrentRange);

            // notify edited row
            ctx.bh(GridChangedTypeEnum.AfterSelChange, row, -1);
        }
        else
        {
            int start = -1, end = -1;
            //
            this.OldRange = this.NewRange = this.CurrentRange;
            this.NewRange.r2 = row;
            // raise event
            ctx.bh(GridChangedTypeEnum.BeforeSelChange);

            // if the application cancels it, we're done
            if (this.IsSelectionCancelled(rows)) return;

            // scan old selection to unselect rows
            for (int r = CurrentRange.TopRow; r <= CurrentRange.BottomRow; r++)
            {
                if (!this.NewRange.ContainsRow(r))
                {
                    bool wasSelected = previousSelection.Contains(rows[r]);
                    if (rows[r].b(RowFlags.c, wasSelected))
                    {
                        if (start < 0) start = r;
                        end = r;
                    }
                }
            }

            // From here the loop bounds refer to the new range.
            this.CurrentRange = this.NewRange;
            // scan new selection to select rows
            for (int r = CurrentRange.TopRow; r <= CurrentRange.BottomRow; r++)
            {
                if (rows[r].b(RowFlags.c, select))
                {
                    if (start < 0) start = r;
                    end = r;
                }
            }

            // signal rows selected
            ctx.bh(GridChangedTypeEnum.RowSelected, start, -1, end, -1);

            // notify edited rows
            ctx.bh(GridChangedTypeEnum.AfterSelChange, start, -1, end, -1);
            grid.ScrollToCell(row, col, true, false);
        }
    }

    /// <summary>
    /// On cancellation, this undoes the flag set at the start of SelectRow.
    /// </summary>
    private bool IsSelectionCancelled(RowCollection rows)
    {
        if (this.IsLocked)
        {
            rows.abl = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false at once when the context check on the cell succeeds. Row or column Selected
    /// flags count as selected in every mode, but only for indices inside the collections.
    /// </summary>
    internal bool IsCellSelected(int row, int col)
    {
        if (this.context.g(row, col))
            return false;
        switch (this.CurrentSelectionMode)
        {
            case SelectionModeEnum.Cell:
                if (row == this.CurrentRange.r1 && col == this.CurrentRange.c1)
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
                if (row == this.CurrentRange.r1)
                    return true;
                break;
            case SelectionModeEnum.RowRange:
                if (this.CurrentRange.ContainsRow(row))
                    return true;
                break;
            case SelectionModeEnum.Column:
                if (col == this.CurrentRange.c1)
                    return true;
                break;
            case SelectionModeEnum.ColumnRange:
                if (this.CurrentRange.ContainsCol(col))
                    return true;
                break;
            // The current range counts too, since it may not have been committed to the list yet.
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
        if (row < ctx.uy.Count && col < ctx.uz.Count)
        {
            if (ctx.uy[row].Selected || ctx.uz[col].Selected)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Only the single cell, single row and single column modes refuse range extension.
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

    internal bool IsFocusCell(int row, int col)
    {
        return (row == this.CurrentRange.r1 && col == this.CurrentRange.c1);
    }

    internal bool IsFocusHidden()
    {
        return !this.context.d(this.CurrentRange.r1, this.CurrentRange.c1);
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
    /// Widens the current range to the full scrollable height or width that the mode implies, as
    /// ApplySelection does when it repaints.
    /// </summary>
    internal CellRange GetFullSelectionRange()
    {
        var range = this.GetCurrentRange();
        switch (this.CurrentSelectionMode)
        {
            case SelectionModeEnum.Column:
            case SelectionModeEnum.ColumnRange:
                range.r1 = this.context.uy.Fixed;
                range.r2 = this.context.uy.Count - 1;
                break;
            case SelectionModeEnum.Row:
            case SelectionModeEnum.RowRange:
            case SelectionModeEnum.ListBox:
                range.c1 = this.context.uz.Fixed;
                range.c2 = this.context.uz.Count - 1;
                break;
        }
        return range;
    }

    /// <summary>
    /// The point holds the column in X and the row in Y.
    /// </summary>
    internal Point GetFocusPoint()
    {
        return new Point(this.CurrentRange.c1, this.CurrentRange.r1);
    }

    /// <summary>
    /// -1 and -2 pass as in-range values, so an empty selection (the constructor starts at -2) is
    /// accepted; any other negative index or any index past the last row or column is rejected.
    /// </summary>
    internal bool IsOutOfBounds(CellRange range)
    {
        // check range
        if (range.r1 < -2 || range.c1 < -2 || range.r2 < -2 || range.c2 < -2)
            return true;

        // check rows and columns
        var ctx = this.context;
        int max = ctx.uy.Count - 1;
        if (range.r1 > max || range.r2 > max) return true;
        max = ctx.uz.Count - 1;
        if (range.c1 > max || range.c2 > max)
            return true;

        return false;
    }

    /// <summary>
    /// Re-resolves all four corners through their anchors after the collection changes, so the
    /// selection follows the same rows and columns. The change is applied with force and a null
    /// grid, so a cancelling handler cannot block it and editing is not finished.
    /// </summary>
    internal void ValidateSelection(GridChangedTypeEnum changeType)
    {
        this.NewRange = this.OldRange = this.CurrentRange;
        var ctx = this.context;
        int start = this.NewRange.r1;
        this.ResolveIndex(ctx.uy, ref start, ref this.FirstRowAnchor);
        this.NewRange.r1 = start;
        int end = this.NewRange.r2;
        this.ResolveIndex(ctx.uy, ref end, ref this.LastRowAnchor);
        this.NewRange.r2 = end;
        int firstcol = this.NewRange.c1;
        this.ResolveIndex(ctx.uz, ref firstcol, ref this.FirstColAnchor);
        this.NewRange.c1 = firstcol;
        int lastcol = this.NewRange.c2;
        this.ResolveIndex(ctx.uz, ref lastcol, ref this.LastColAnchor);
        this.NewRange.c2 = lastcol;
        if (!this.NewRange.Equals(this.OldRange))
        {
            this.SelectRange(null, this.NewRange, false, true);
            this.CurrentRange = this.NewRange;
        }
    }

    /// <summary>
    /// Maps a stale index back to a live row or column, using the anchor to follow items that
    /// moved. The rules apply in order: -1 clears the anchor; an index inside the fixed area snaps
    /// to the first scrollable item when one exists; an index still pointing at its anchor stays;
    /// otherwise the anchor's new position is used if it lies past the fixed items. Failing that,
    /// an index past the end is clamped to the last item, or set to -2 when only fixed items
    /// remain. Example: with Fixed=1 and Count=5, index 7 with a removed anchor becomes 4, and the
    /// anchor becomes item 4.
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
            int found = items.m.IndexOf(anchor);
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

    internal void ClearRowAnchors()
    {
        this.FirstRowAnchor = null;
        this.LastRowAnchor = null;
    }

    /// <summary>
    /// Only acts in ListBox mode and when the two rows differ; both indices must be valid rows.
    /// </summary>
    internal void MoveListBoxHighlight(int from, int to)
    {
        if (this.CurrentSelectionMode == SelectionModeEnum.ListBox && from != to)
        {
            var rows = this.context.uy;
            rows[from].b(RowFlags.c, false);
            rows[to].b(RowFlags.c, true);
        }
    }

    /// <summary>
    /// An anchor is null whenever its index fails the context check, so ResolveIndex then cannot
    /// follow it.
    /// </summary>
    internal void AssignCurrentRange(CellRange range)
    {
        var ctx = this.context;
        this.CurrentRange = range;
        this.FirstRowAnchor = ctx.b(range.r1) ? null : ctx.uy[range.r1];
        this.LastRowAnchor = ctx.b(range.r2) ? null : ctx.uy[range.r2];
        this.FirstColAnchor = ctx.c(range.c1) ? null : ctx.uz[range.c1];
        this.LastColAnchor = ctx.c(range.c2) ? null : ctx.uz[range.c2];
    }

    /// <summary>
    /// A repeat of the last committed range is not added again, so repeated commits of one cell do
    /// not build duplicates.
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
    /// On an empty list this appends instead, so there is always a last range afterwards.
    /// </summary>
    internal void ReplaceLastRange(CellRange cr)
    {
        if (multiRanges.Count > 0)
            multiRanges[multiRanges.Count - 1] = cr; //update last multirange.
        else
            multiRanges.Add(cr); //add to multirange if empty.
    }

    /// <summary>
    /// Keeps the current range's first corner and moves only the far corner.
    /// </summary>
    internal void ExtendMultiRange(int r2, int c2)
    {
        CellRange range = new CellRange(context, CurrentRange.r1, CurrentRange.c1, r2, c2);
        //update multiranges
        ReplaceLastRange(range);
    }

    internal void ClearMultiRanges()
    {
        foreach (var r in multiRanges)            
            this.context.bh(GridChangedTypeEnum.RepaintRange, r);
        multiRanges.Clear();
    }
}
