/*
 * Keeps a placeholder row flagged NewRow at the end of a grid's rows and turns it into real rows
 * on demand. UpdateNewRowState inserts or removes that placeholder depending on CanAddNew. When
 * the current cell lands on it, OnCellChanged calls TryAddNewRow, which either converts it
 * (unbound) or adds a row through the binding, then sets AddPending and JustAdded. Leaving that
 * row, or pressing Escape, runs CancelAddNew, which removes the added row and rebuilds the
 * placeholder. The code treats NewRowIndex - 1 as the row just added, and Updating blocks re-entry
 * while the rows are being changed.
 */
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.FlexGrid;

internal class NewRowController {
    internal GridContext Owner;
    // Флаг разрешения добавления записей
    internal bool AddAllowed;
    // Флаг разрешения удаления записей
    internal bool DeleteAllowed;
    /// <summary>
    /// Set after a successful add. Cleared by SetCurrentCell or when the cell leave is to another
    /// row. While set, leaving a row other than NewRowIndex - 1 cancels the add.
    /// </summary>
    internal bool AddPending;
    /// <summary>
    /// Guards UpdateNewRowState against re-entry, since it inserts and removes rows itself;
    /// TryAddNewRow and CancelAddNew refuse to run while it is set.
    /// </summary>
    internal bool Updating;
    internal bool Pending;
    internal bool Navigating;
    // индекс строки для добавления в конце
    internal int NewRowIndex;
    internal int CurrentRow;
    private int currentCol;
    internal bool JustAdded;

    internal NewRowController( GridContext newGrid ) {
        Owner = newGrid;

        NewRowIndex = -1;
        CurrentRow = -1;
        currentCol = -1;
    }

    internal bool AllowAddNew {
        get { return ( AddAllowed ); }
        set { AddAllowed = value; UpdateNewRowState(); }
    }

    internal bool AllowDelete {
        get { return ( DeleteAllowed ); }
        set { DeleteAllowed = value; }
    }

    internal bool CanAddNew() {
        if( ( !AddAllowed ) )
            return false;
        if( Owner.IsBound() ) {
            var bl = Owner.Binding.BindingList;
            if( bl == null || !bl.AllowNew )
                return false;
        }
        return true;
    }

    internal bool CanDelete() {
        if( ( !DeleteAllowed ) )
            return false;
        if( Owner.IsBound() ) {
            var bl = Owner.Binding.BindingList;
            if( bl == null || !bl.AllowRemove )
                return false;
        }
        return true;
    }

    /// <summary>
    /// Reset to -1 first, so every early return (no rows, design mode, editing, re-entry) leaves no
    /// placeholder index. Example: adding allowed and last data row not new inserts a
    /// NewRow-flagged row at rc.Count with the NewRow style; adding disallowed while the last data
    /// row is new removes the collection's last row.
    /// </summary>
    internal bool UpdateNewRowState() {
        NewRowIndex = -1;
        RowCollection rc = Owner.Rows;
        if( rc == null )
            return false;

        if( Owner.Grid.IsDesignMode() || Owner.Grid.IsEditing )
            return false;

        bool mustAddNew = CanAddNew();
        if( Updating )
            return false;
        Updating = true;
        var curRow = rc.GetLastDataRow();
        var curRowIsNew = ( curRow != null ) ? curRow.IsNew : false;
        if( mustAddNew ) {
            // adding
            if( !curRowIsNew )
                // add new row, only if previous is not new row, in other case don't add a line
                rc.InsertRowWithFlags( rc.Count, false, RowFlags.NewRow, 0 ).Style = Owner.Styles[CellStyleEnum.NewRow];
            // Runs whether the placeholder was just inserted or already existed, and gives its
            // position in the underlying list.
            NewRowIndex = rc._list.IndexOf( rc.GetLastDataRow() );
        }
        if( curRowIsNew && ( !mustAddNew ) ) {
            // removing
            rc.RemoveRowAt( rc.Count - 1, false, false );
            NewRowIndex = -1;
        }
        Updating = false;
        return mustAddNew;
    }

    /// <summary>
    /// Returns true when the key was handled. For Delete it returns true even if every row deletion
    /// was cancelled; AfterDeleteRow is raised once, and only when the row count changed.
    /// </summary>
    internal bool HandleKeyDown( C1FlexGridBase currentGrid, KeyEventArgs e ) {
        if( ( e.KeyCode == Keys.Escape ) && !e.Handled ) {
            return _editCancelCore( currentGrid );
        }
        else if( ( e.KeyCode == Keys.Delete ) && CanDelete() && !e.Handled ) {
            int rcBefore = currentGrid.Rows.Count;

            try {
                currentGrid.BeginUpdate();
                if( currentGrid.SelectionMode == SelectionModeEnum.ListBox ) {
                    foreach( Row rD in currentGrid.Rows.Selected ) {
                        // Merged and placeholder rows are never deleted; each remaining row can be
                        // vetoed through BeforeDeleteRow.
                        if( rD.IsMerged || rD.IsNew )
                            continue;
                        var rdc = new RowColEventArgs( rD.Index, -1 );
                        currentGrid.OnBeforeDeleteRow( rdc );
                        if( ( !rdc.Cancel ) ) {
                            currentGrid.Rows.Remove( rdc.Row );
                        }
                    }
                }
                else {
                    CellRange sr = currentGrid.Selection;
                    // Because && binds tighter than ||, this is true for a selection spanning from
                    // the first scrollable column to the last, or for either row selection mode.
                    bool wholeRows = ( sr.StartCol == currentGrid.Cols.Fixed ) && ( sr.EndCol == ( currentGrid.Cols.Count - 1 ) ) || ( currentGrid.SelectionMode == SelectionModeEnum.Row ) || ( currentGrid.SelectionMode == SelectionModeEnum.RowRange );
                    RowCollection rows = currentGrid.Rows;
                    if( ( sr.StartRow >= rows.Fixed ) && wholeRows )
                        for( int i = sr.EndRow; i >= sr.StartRow; i-- ) {
                            if( ( i < rows.Count ) && ( !rows[i].IsMerged ) && ( !rows[i].IsNew ) ) {
                                var rdc = new RowColEventArgs( i, -1 );
                                currentGrid.OnBeforeDeleteRow( rdc );
                                if( ( !rdc.Cancel ) ) {
                                    rows.Remove( rdc.Row );
                                }
                            }
                        }
                }
            }
            finally {
                currentGrid.EndUpdate();
            }

            if( currentGrid.Rows.Count != rcBefore )
                currentGrid.OnAfterDeleteRow( new RowColEventArgs( -1, -1 ) );

            return true;
        }
        return false;
    }

    internal void SetCurrentCell( int rw, int cl ) {
        CurrentRow = rw;
        currentCol = cl;
        Pending = false;
        AddPending = false;
    }

    /// <summary>
    /// Returns false only when the cell is on the placeholder (directly or through a merged range
    /// reaching down to it) and TryAddNewRow refuses. After a successful add the cell is selected
    /// again unless the cursor or the selection end is already there.
    /// </summary>
    internal bool OnCellChanged( int rw, int cl ) {
        bool cancelled = false;
        CurrentRow = rw;
        currentCol = cl;
        int bottomRow = GetMergedBottomRow( rw, cl );
        if( !Pending ) {
            if( rw == NewRowIndex || bottomRow == NewRowIndex ) {
                Navigating = true;
                if( TryAddNewRow() ) {
                    Pending = true;
                    C1FlexGridBase grid = Owner.Grid;
                    if( ( grid.Row != rw || grid.Col != cl ) && ( grid.RowSel != rw || grid.ColSel != cl ) )
                        Owner.Grid.Select( rw, cl );
                }
                else {
                    cancelled = true;
                }
                Navigating = false;
            }
            else {
                Pending = false;
            }
        }
        return !cancelled;
    }

    /// <summary>
    /// Uses the bottom of the merged range when the grid is a C1FlexGrid, otherwise the row itself.
    /// </summary>
    private int GetMergedBottomRow( int rw, int cl ) {
        int result = rw;
        var flex = Owner.Grid as C1FlexGrid;
        if( flex != null )
            result = flex.GetMergedRange( rw, cl ).BottomRow;
        return result;
    }

    internal void ResetPending( bool value ) {
        Pending = false;
    }

    /// <summary>
    /// After a cancel, UpdateNewRowState has recomputed NewRowIndex, so a row index at or past it
    /// is pulled back onto the placeholder before selecting.
    /// </summary>
    internal void HandleCellLeave( int rw, int cl ) {
        if( rw != NewRowIndex - 1 && AddPending ) {
            Navigating = true;
            if( CancelAddNew() ) {
                Pending = false;
                if( rw >= NewRowIndex )
                    rw = NewRowIndex;
                Owner.Grid.Select( rw, cl );
            }
            Navigating = false;
        }
        if( rw != CurrentRow ) {
            AddPending = false;
            JustAdded = false;
        }
    }

    /// <summary>
    /// Requires adding to be allowed, no update in progress, a non-fixed current row whose merged
    /// bottom is the last data row, and that row being the placeholder; BeforeAddRow can veto.
    /// Unbound, the placeholder itself becomes a data row by losing its flag, style and selection.
    /// Bound, a row is added through the rows collection.
    /// </summary>
    internal bool TryAddNewRow() {
        C1FlexGridBase grid = Owner.Grid;
        if( !CanAddNew() || Updating )
            return false;

        RowCollection rc = grid.Rows;
        if( rc == null )
            return false;
        int rw = GetMergedBottomRow( CurrentRow, currentCol );
        int totalCount = rc.GetDataRowCount();
        if( totalCount <= 0 || CurrentRow < rc.Fixed || rw != totalCount - 1 )
            return false;
        var curRow = rc[rw];
        if( !curRow.IsNew )
            return false;
        var args = new RowColEventArgs( CurrentRow, -1 );
        grid.OnBeforeAddRow( args );
        if( args.Cancel )
            return false;
        if( !Owner.IsBound() ) {
            curRow.Selected = false;
            curRow.Style = null;
            curRow.SetFlag( RowFlags.NewRow, false );
            rc.UpdateIndicies();
            rc.Update( rc.Count - 1 );
            grid.SelectionManager.ClearRowAnchors();
            if( curRow != null )
                curRow.Invalidate();
        }
        else {
            grid.SelectionManager.ClearRowAnchors();
            Row addedRow = Owner.Rows.Add();
            if( addedRow != null ) {
                grid.SelectionManager.MoveListBoxHighlight( addedRow.Index, grid.Row );
            }
        }
        // A bound add that left the row count unchanged is reported as CancelAddRow, but the
        // method still returns true.
        if( Owner.IsBound() && rc.Count == totalCount ) {
            grid.Select( grid.Row, grid.Col, true );
            grid.OnCancelAddRow( args );
        }
        else {
            grid.OnAfterAddRow( args );
            AddPending = true;
            JustAdded = true;
        }
        return true;
    }

    /// <summary>
    /// Escape cancels only a just-added row sitting right above the placeholder that the grid
    /// cursor is still on and that is not fixed.
    /// </summary>
    private bool _editCancelCore( C1FlexGridBase currentGrid ) {
        return ( ( AddAllowed ) && ( CurrentRow == NewRowIndex - 1 ) && JustAdded && ( currentGrid.Row == CurrentRow ) && currentGrid.Row >= currentGrid.Rows.Fixed && ( CancelAddNew() ) );
    }

    /// <summary>
    /// Refuses when the current row is not directly above the placeholder, is out of range or
    /// fixed, or is itself the placeholder. CancelAddRow is raised before the row is removed, and
    /// UpdateNewRowState then rebuilds the placeholder index.
    /// </summary>
    internal bool CancelAddNew() {
        C1FlexGridBase currentGrid = Owner.Grid;
        if( !CanAddNew() || Updating )
            return false;
        RowCollection rc = currentGrid.Rows;

        if( rc == null )
            return false;

        int rcCountBefore = rc.Count;

        if( rcCountBefore <= 0 || CurrentRow != NewRowIndex - 1 || CurrentRow > rc.Count - 1 || CurrentRow < rc.Fixed ) {
            return false;
        }

        if( rc[CurrentRow].IsNew ) {
            return false;
        }

        currentGrid.OnCancelAddRow( new RowColEventArgs( CurrentRow, -1 ) );

        rc.RemoveRowAt( CurrentRow, true, true );
        rc.Update( rc.Count - 1 );
        UpdateNewRowState();
        // When the count ends up the same as before, the current cell is selected again.
        if( rc.Count == rcCountBefore ) {
            currentGrid.Select( currentGrid.Row, currentGrid.Col, true );
        }

        Pending = JustAdded = false;
        return true;
    }

    /// <summary>
    /// Clears the tracking state, then rebuilds the placeholder according to the current
    /// permissions.
    /// </summary>
    internal void Reset() {
        NewRowIndex = CurrentRow = -1;
        Updating = Pending = Navigating = JustAdded = false;
        UpdateNewRowState();
    }
}
