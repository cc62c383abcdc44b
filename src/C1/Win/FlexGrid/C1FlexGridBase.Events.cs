namespace C1.Win.FlexGrid
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Part of <see cref="C1FlexGridBase"/> that declares the grid's events and the methods that
    /// raise them.
    /// </summary>
    public abstract partial class C1FlexGridBase
    {
        #region ** events

        /// <summary>
        /// Fires when the grid's layout, data, styles or selection change.
        /// </summary>
        [C1Description("GridChanged", "Fires when the grid's layout, data, styles or selection change.")]
        public event GridChangedEventHandler GridChanged;

        /// <summary>
        /// Fires before the grid enters edit mode; set Cancel to keep the cell from being edited.
        /// </summary>
        [C1Description("BeforeEdit", "Fires before the grid enters edit mode; set Cancel to keep the cell from being edited.")]
        public event RowColEventHandler BeforeEdit;

        /// <summary>
        /// Raises the <see cref="BeforeEdit"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeEdit(RowColEventArgs e)
        {
            BeforeEdit?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when the grid enters edit mode; the Editor property may be set in its handlers.
        /// </summary>
        [C1Description("StartEdit", "Fires when the grid enters edit mode; the Editor property may be set in its handlers.")]
        public event RowColEventHandler StartEdit;

        /// <summary>
        /// Raises the <see cref="StartEdit"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnStartEdit(RowColEventArgs e)
        {
            // the template may have come under the cursor by a list change, with no move of the cursor
            if (AllowAddNew && e.Row >= 0 && Rows[e.Row].IsNew)
                NewRowController.ResetPending(false);
            // editing the new-row template first makes it a row (and a record when bound), so the
            // value typed goes there; a refused add refuses the edit
            if (AllowAddNew && e.Row >= 0 && !NewRowController.OnCellChanged(e.Row, e.Col))
                e.Cancel = true;
            StartEdit?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before the edited value is stored; set Cancel to reject it.
        /// </summary>
        [C1Description("ValidateEdit", "Fires before the edited value is stored; set Cancel to reject it.")]
        public event EventHandler<ValidateEditEventArgs> ValidateEdit;

        /// <summary>
        /// Raises the <see cref="ValidateEdit"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnValidateEdit(ValidateEditEventArgs e)
        {
            ValidateEdit?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after an edited value has been stored in the cell.
        /// </summary>
        [C1Description("AfterEdit", "Fires after an edited value has been stored in the cell.")]
        public event RowColEventHandler AfterEdit;

        /// <summary>
        /// Raises the <see cref="AfterEdit"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterEdit(RowColEventArgs e)
        {
            AfterEdit?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when the grid leaves edit mode.
        /// </summary>
        [C1Description("LeaveEdit", "Fires when the grid leaves edit mode.")]
        public event RowColEventHandler LeaveEdit;

        /// <summary>
        /// Raises the <see cref="LeaveEdit"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnLeaveEdit(RowColEventArgs e)
        {
            // a new row added when its editing began keeps a new-row template below it (Escape
            // then removes it)
            if (AllowAddNew)
                NewRowController.UpdateNewRowState();
            LeaveEdit?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when the editor has been prepared for the cell and before it is shown.
        /// </summary>
        [C1Description("SetupEditor", "Fires when the editor has been prepared for the cell and before it is shown.")]
        public event RowColEventHandler SetupEditor;

        /// <summary>
        /// Raises the <see cref="SetupEditor"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnSetupEditor(RowColEventArgs e)
        {
            SetupEditor?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when the text in the editor changes.
        /// </summary>
        [C1Description("ChangeEdit", "Fires when the text in the editor changes.")]
        public event EventHandler ChangeEdit;

        /// <summary>
        /// Raises the <see cref="ChangeEdit"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnChangeEdit(EventArgs e)
        {
            ChangeEdit?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when a key is pressed down in the editor.
        /// </summary>
        [C1Description("KeyDownEdit", "Fires when a key is pressed down in the editor.")]
        public event EventHandler<KeyEditEventArgs> KeyDownEdit;

        /// <summary>
        /// Raises the <see cref="KeyDownEdit"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnKeyDownEdit(KeyEditEventArgs e)
        {
            KeyDownEdit?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when a key is released in the editor.
        /// </summary>
        [C1Description("KeyUpEdit", "Fires when a key is released in the editor.")]
        public event EventHandler<KeyEditEventArgs> KeyUpEdit;

        /// <summary>
        /// Raises the <see cref="KeyUpEdit"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnKeyUpEdit(KeyEditEventArgs e)
        {
            KeyUpEdit?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when a character is typed in the editor.
        /// </summary>
        [C1Description("KeyPressEdit", "Fires when a character is typed in the editor.")]
        public event EventHandler<KeyPressEditEventArgs> KeyPressEdit;

        /// <summary>
        /// Raises the <see cref="KeyPressEdit"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnKeyPressEdit(KeyPressEditEventArgs e)
        {
            KeyPressEdit?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when the button of a cell is clicked.
        /// </summary>
        [C1Description("CellButtonClick", "Fires when the button of a cell is clicked.")]
        public event RowColEventHandler CellButtonClick;

        /// <summary>
        /// Raises the <see cref="CellButtonClick"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnCellButtonClick(RowColEventArgs e)
        {
            CellButtonClick?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when the check box of a cell is toggled.
        /// </summary>
        [C1Description("CellChecked", "Fires when the check box of a cell is toggled.")]
        public event RowColEventHandler CellChecked;

        /// <summary>
        /// Raises the <see cref="CellChecked"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnCellChecked(RowColEventArgs e)
        {
            CellChecked?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after the content of a cell has changed.
        /// </summary>
        [C1Description("CellChanged", "Fires after the content of a cell has changed.")]
        public event RowColEventHandler CellChanged;

        /// <summary>
        /// Raises the <see cref="CellChanged"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnCellChanged(RowColEventArgs e)
        {
            // a value typed into the new-row template makes it a data row, and a new template
            // follows it
            if (AllowAddNew && e.Row >= 0 && NewRowController.OnCellChanged(e.Row, e.Col))
                NewRowController.UpdateNewRowState();
            CellChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when an error is found while the grid sets or shows data; set Handled to keep it from being thrown.
        /// </summary>
        [C1Description("GridError", "Fires when an error is found while the grid sets or shows data; set Handled to keep it from being thrown.")]
        public event EventHandler<GridErrorEventArgs> GridError;

        /// <summary>
        /// Raises the <see cref="GridError"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnGridError(GridErrorEventArgs e)
        {
            GridError?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when the grid starts a drag operation (DragMode); the handler may change the allowed effect.
        /// </summary>
        [C1Description("StartDrag", "Fires when the grid starts a drag operation (DragMode); the handler may change the allowed effect.")]
        public event DragEventHandler StartDrag;

        /// <summary>
        /// Raises the <see cref="StartDrag"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnStartDrag(DragEventArgs e)
        {
            StartDrag?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before the new row becomes a data row; set Cancel to keep it from being added.
        /// </summary>
        [C1Description("BeforeAddRow", "Fires before the new row becomes a data row; set Cancel to keep it from being added.")]
        public event RowColEventHandler BeforeAddRow;

        /// <summary>
        /// Raises the <see cref="BeforeAddRow"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeAddRow(RowColEventArgs e)
        {
            BeforeAddRow?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after the new row has been added to the grid.
        /// </summary>
        [C1Description("AfterAddRow", "Fires after the new row has been added to the grid.")]
        public event RowColEventHandler AfterAddRow;

        /// <summary>
        /// Raises the <see cref="AfterAddRow"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterAddRow(RowColEventArgs e)
        {
            AfterAddRow?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when adding a new row is cancelled.
        /// </summary>
        [C1Description("CancelAddRow", "Fires when adding a new row is cancelled.")]
        public event RowColEventHandler CancelAddRow;

        /// <summary>
        /// Raises the <see cref="CancelAddRow"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnCancelAddRow(RowColEventArgs e)
        {
            CancelAddRow?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before a row is deleted with the Delete key; set Cancel to keep it.
        /// </summary>
        [C1Description("BeforeDeleteRow", "Fires before a row is deleted with the Delete key; set Cancel to keep it.")]
        public event RowColEventHandler BeforeDeleteRow;

        /// <summary>
        /// Raises the <see cref="BeforeDeleteRow"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeDeleteRow(RowColEventArgs e)
        {
            BeforeDeleteRow?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after rows have been deleted with the Delete key.
        /// </summary>
        [C1Description("AfterDeleteRow", "Fires after rows have been deleted with the Delete key.")]
        public event RowColEventHandler AfterDeleteRow;

        /// <summary>
        /// Raises the <see cref="AfterDeleteRow"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterDeleteRow(RowColEventArgs e)
        {
            AfterDeleteRow?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before a node or a row detail is collapsed or expanded; set Cancel to keep it as it is.
        /// </summary>
        [C1Description("BeforeCollapse", "Fires before a node or a row detail is collapsed or expanded; set Cancel to keep it as it is.")]
        public event RowColEventHandler BeforeCollapse;

        /// <summary>
        /// Raises the <see cref="BeforeCollapse"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeCollapse(RowColEventArgs e)
        {
            BeforeCollapse?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after a node or a row detail has been collapsed or expanded.
        /// </summary>
        [C1Description("AfterCollapse", "Fires after a node or a row detail has been collapsed or expanded.")]
        public event RowColEventHandler AfterCollapse;

        /// <summary>
        /// Raises the <see cref="AfterCollapse"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterCollapse(RowColEventArgs e)
        {
            AfterCollapse?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before the user resizes a column with the mouse; set Cancel to prevent it.
        /// </summary>
        [C1Description("BeforeResizeColumn", "Fires before the user resizes a column with the mouse; set Cancel to prevent it.")]
        public event RowColEventHandler BeforeResizeColumn;

        /// <summary>
        /// Raises the <see cref="BeforeResizeColumn"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeResizeColumn(RowColEventArgs e)
        {
            BeforeResizeColumn?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after the user has resized a column with the mouse.
        /// </summary>
        [C1Description("AfterResizeColumn", "Fires after the user has resized a column with the mouse.")]
        public event RowColEventHandler AfterResizeColumn;

        /// <summary>
        /// Raises the <see cref="AfterResizeColumn"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterResizeColumn(RowColEventArgs e)
        {
            AfterResizeColumn?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before the user resizes a row with the mouse; set Cancel to prevent it.
        /// </summary>
        [C1Description("BeforeResizeRow", "Fires before the user resizes a row with the mouse; set Cancel to prevent it.")]
        public event RowColEventHandler BeforeResizeRow;

        /// <summary>
        /// Raises the <see cref="BeforeResizeRow"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeResizeRow(RowColEventArgs e)
        {
            BeforeResizeRow?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after the user has resized a row with the mouse.
        /// </summary>
        [C1Description("AfterResizeRow", "Fires after the user has resized a row with the mouse.")]
        public event RowColEventHandler AfterResizeRow;

        /// <summary>
        /// Raises the <see cref="AfterResizeRow"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterResizeRow(RowColEventArgs e)
        {
            AfterResizeRow?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before a column is sized to fit its content by a double click on its border; set Cancel to prevent it.
        /// </summary>
        [C1Description("BeforeAutosizeColumn", "Fires before a column is sized to fit its content by a double click on its border; set Cancel to prevent it.")]
        public event RowColEventHandler BeforeAutosizeColumn;

        /// <summary>
        /// Raises the <see cref="BeforeAutosizeColumn"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeAutosizeColumn(RowColEventArgs e)
        {
            BeforeAutosizeColumn?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before a row is sized to fit its content by a double click on its border; set Cancel to prevent it.
        /// </summary>
        [C1Description("BeforeAutosizeRow", "Fires before a row is sized to fit its content by a double click on its border; set Cancel to prevent it.")]
        public event RowColEventHandler BeforeAutosizeRow;

        /// <summary>
        /// Raises the <see cref="BeforeAutosizeRow"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeAutosizeRow(RowColEventArgs e)
        {
            BeforeAutosizeRow?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before the user freezes columns with the mouse; set Cancel to prevent it.
        /// </summary>
        [C1Description("BeforeFreezeColumn", "Fires before the user freezes columns with the mouse; set Cancel to prevent it.")]
        public event RowColEventHandler BeforeFreezeColumn;

        /// <summary>
        /// Raises the <see cref="BeforeFreezeColumn"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeFreezeColumn(RowColEventArgs e)
        {
            BeforeFreezeColumn?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after the user has frozen columns with the mouse.
        /// </summary>
        [C1Description("AfterFreezeColumn", "Fires after the user has frozen columns with the mouse.")]
        public event RowColEventHandler AfterFreezeColumn;

        /// <summary>
        /// Raises the <see cref="AfterFreezeColumn"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterFreezeColumn(RowColEventArgs e)
        {
            AfterFreezeColumn?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before the user freezes rows with the mouse; set Cancel to prevent it.
        /// </summary>
        [C1Description("BeforeFreezeRow", "Fires before the user freezes rows with the mouse; set Cancel to prevent it.")]
        public event RowColEventHandler BeforeFreezeRow;

        /// <summary>
        /// Raises the <see cref="BeforeFreezeRow"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeFreezeRow(RowColEventArgs e)
        {
            BeforeFreezeRow?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after the user has frozen rows with the mouse.
        /// </summary>
        [C1Description("AfterFreezeRow", "Fires after the user has frozen rows with the mouse.")]
        public event RowColEventHandler AfterFreezeRow;

        /// <summary>
        /// Raises the <see cref="AfterFreezeRow"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterFreezeRow(RowColEventArgs e)
        {
            AfterFreezeRow?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before a column dragged with the mouse is moved; set Cancel to keep it in place.
        /// </summary>
        [C1Description("BeforeDragColumn", "Fires before a column dragged with the mouse is moved; set Cancel to keep it in place.")]
        public event EventHandler<DragRowColEventArgs> BeforeDragColumn;

        /// <summary>
        /// Raises the <see cref="BeforeDragColumn"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeDragColumn(DragRowColEventArgs e)
        {
            BeforeDragColumn?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after a column has been moved with the mouse.
        /// </summary>
        [C1Description("AfterDragColumn", "Fires after a column has been moved with the mouse.")]
        public event EventHandler<DragRowColEventArgs> AfterDragColumn;

        /// <summary>
        /// Raises the <see cref="AfterDragColumn"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterDragColumn(DragRowColEventArgs e)
        {
            AfterDragColumn?.Invoke(this, e);
        }

        /// <summary>
        /// Fires while a column is dragged with the mouse.
        /// </summary>
        [C1Description("DraggingColumn", "Fires while a column is dragged with the mouse.")]
        public event EventHandler<DragRowColEventArgs> DraggingColumn;

        /// <summary>
        /// Raises the <see cref="DraggingColumn"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnDraggingColumn(DragRowColEventArgs e)
        {
            DraggingColumn?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before a row dragged with the mouse is moved; set Cancel to keep it in place.
        /// </summary>
        [C1Description("BeforeDragRow", "Fires before a row dragged with the mouse is moved; set Cancel to keep it in place.")]
        public event EventHandler<DragRowColEventArgs> BeforeDragRow;

        /// <summary>
        /// Raises the <see cref="BeforeDragRow"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeDragRow(DragRowColEventArgs e)
        {
            BeforeDragRow?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after a row has been moved with the mouse.
        /// </summary>
        [C1Description("AfterDragRow", "Fires after a row has been moved with the mouse.")]
        public event EventHandler<DragRowColEventArgs> AfterDragRow;

        /// <summary>
        /// Raises the <see cref="AfterDragRow"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterDragRow(DragRowColEventArgs e)
        {
            AfterDragRow?.Invoke(this, e);
        }

        /// <summary>
        /// Fires while a row is dragged with the mouse.
        /// </summary>
        [C1Description("DraggingRow", "Fires while a row is dragged with the mouse.")]
        public event EventHandler<DragRowColEventArgs> DraggingRow;

        /// <summary>
        /// Raises the <see cref="DraggingRow"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnDraggingRow(DragRowColEventArgs e)
        {
            DraggingRow?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before a column is sorted by a click on its header; set Cancel to prevent it.
        /// </summary>
        [C1Description("BeforeSort", "Fires before a column is sorted by a click on its header; set Cancel to prevent it.")]
        public event EventHandler<SortColEventArgs> BeforeSort;

        /// <summary>
        /// Raises the <see cref="BeforeSort"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeSort(SortColEventArgs e)
        {
            BeforeSort?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after a column has been sorted by a click on its header.
        /// </summary>
        [C1Description("AfterSort", "Fires after a column has been sorted by a click on its header.")]
        public event EventHandler<SortColEventArgs> AfterSort;

        /// <summary>
        /// Raises the <see cref="AfterSort"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterSort(SortColEventArgs e)
        {
            AfterSort?.Invoke(this, e);
        }

        /// <summary>
        /// Fires while the grid is printed, for each row that could start a new page; set Cancel to keep the row on the page.
        /// </summary>
        [C1Description("BeforePageBreak", "Fires while the grid is printed, for each row that could start a new page; set Cancel to keep the row on the page.")]
        public event RowColEventHandler BeforePageBreak;

        /// <summary>
        /// Raises the <see cref="BeforePageBreak"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforePageBreak(RowColEventArgs e)
        {
            BeforePageBreak?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when the grid starts printing.
        /// </summary>
        [C1Description("BeginPrint", "Fires when the grid starts printing.")]
        public event System.Drawing.Printing.PrintEventHandler BeginPrint;

        /// <summary>
        /// Raises the <see cref="BeginPrint"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeginPrint(System.Drawing.Printing.PrintEventArgs e)
        {
            BeginPrint?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when the grid has finished printing.
        /// </summary>
        [C1Description("EndPrint", "Fires when the grid has finished printing.")]
        public event System.Drawing.Printing.PrintEventHandler EndPrint;

        /// <summary>
        /// Raises the <see cref="EndPrint"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnEndPrint(System.Drawing.Printing.PrintEventArgs e)
        {
            EndPrint?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after each page of the grid has been printed.
        /// </summary>
        [C1Description("PrintPage", "Fires after each page of the grid has been printed.")]
        public event System.Drawing.Printing.PrintPageEventHandler PrintPage;

        /// <summary>
        /// Raises the <see cref="PrintPage"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnPrintPage(System.Drawing.Printing.PrintPageEventArgs e)
        {
            PrintPage?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when the filter editor of a column is built, so it can be customized.
        /// </summary>
        [C1Description("CustomizeFilterEditor", "Fires when the filter editor of a column is built, so it can be customized.")]
        public event EventHandler<CustomizeFilterEditorEventArgs> CustomizeFilterEditor;

        /// <summary>
        /// Raises the <see cref="CustomizeFilterEditor"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnCustomizeFilterEditor(CustomizeFilterEditorEventArgs e)
        {
            CustomizeFilterEditor?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when ShowErrors is on, to get the error text of a cell.
        /// </summary>
        [C1Description("GetCellErrorInfo", "Fires when ShowErrors is on, to get the error text of a cell.")]
        public event EventHandler<GetErrorInfoEventArgs> GetCellErrorInfo;

        /// <summary>
        /// Raises the <see cref="GetCellErrorInfo"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnGetCellErrorInfo(GetErrorInfoEventArgs e)
        {
            GetCellErrorInfo?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when ShowErrors is on, to get the error text of a row.
        /// </summary>
        [C1Description("GetRowErrorInfo", "Fires when ShowErrors is on, to get the error text of a row.")]
        public event EventHandler<GetErrorInfoEventArgs> GetRowErrorInfo;

        /// <summary>
        /// Raises the <see cref="GetRowErrorInfo"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnGetRowErrorInfo(GetErrorInfoEventArgs e)
        {
            GetRowErrorInfo?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when an edited value fails a validation rule, to get the error text shown for it.
        /// </summary>
        [C1Description("GetEditorErrorInfo", "Fires when an edited value fails a validation rule, to get the error text shown for it.")]
        public event EventHandler<GetErrorInfoEventArgs> GetEditorErrorInfo;

        /// <summary>
        /// Raises the <see cref="GetEditorErrorInfo"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnGetEditorErrorInfo(GetErrorInfoEventArgs e)
        {
            GetEditorErrorInfo?.Invoke(this, e);
        }

        /// <summary>
        /// Fires for each cell painted while DrawMode is OwnerDraw.
        /// </summary>
        [C1Description("OwnerDrawCell", "Fires for each cell painted while DrawMode is OwnerDraw.")]
        public event EventHandler<OwnerDrawCellEventArgs> OwnerDrawCell;

        /// <summary>
        /// Raises the <see cref="OwnerDrawCell"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnOwnerDrawCell(OwnerDrawCellEventArgs e)
        {
            OwnerDrawCell?.Invoke(this, e);
        }

        /// <summary>
        /// Fires for each outline level button painted while DrawMode is OwnerDraw.
        /// </summary>
        [C1Description("OwnerDrawOutlineButton", "Fires for each outline level button painted while DrawMode is OwnerDraw.")]
        public event EventHandler<OwnerDrawOutlineButtonEventArgs> OwnerDrawOutlineButton;

        /// <summary>
        /// Raises the <see cref="OwnerDrawOutlineButton"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnOwnerDrawOutlineButton(OwnerDrawOutlineButtonEventArgs e)
        {
            OwnerDrawOutlineButton?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when the mouse enters a cell.
        /// </summary>
        [C1Description("MouseEnterCell", "Fires when the mouse enters a cell.")]
        public event RowColEventHandler MouseEnterCell;

        /// <summary>
        /// Raises the <see cref="MouseEnterCell"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnMouseEnterCell(RowColEventArgs e)
        {
            MouseEnterCell?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when the mouse leaves a cell.
        /// </summary>
        [C1Description("MouseLeaveCell", "Fires when the mouse leaves a cell.")]
        public event RowColEventHandler MouseLeaveCell;

        /// <summary>
        /// Raises the <see cref="MouseLeaveCell"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnMouseLeaveCell(RowColEventArgs e)
        {
            MouseLeaveCell?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when the mouse moves from one cell to another.
        /// </summary>
        [C1Description("MouseHoverCell", "Fires when the mouse moves from one cell to another.")]
        public event EventHandler MouseHoverCell;

        /// <summary>
        /// Raises the <see cref="MouseHoverCell"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnMouseHoverCell(EventArgs e)
        {
            MouseHoverCell?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before a scroll tip is shown, so its text can be set.
        /// </summary>
        [C1Description("ShowScrollTip", "Fires before a scroll tip is shown, so its text can be set.")]
        public event EventHandler<ToolTipEventArgs> ShowScrollTip;

        /// <summary>
        /// Raises the <see cref="ShowScrollTip"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnShowScrollTip(ToolTipEventArgs e)
        {
            ShowScrollTip?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before the grid handles a mouse button press; set Cancel to skip the grid's handling.
        /// </summary>
        [C1Description("BeforeMouseDown", "Fires before the grid handles a mouse button press; set Cancel to skip the grid's handling.")]
        public event EventHandler<BeforeMouseDownEventArgs> BeforeMouseDown;

        /// <summary>
        /// Raises the <see cref="BeforeMouseDown"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeMouseDown(BeforeMouseDownEventArgs e)
        {
            BeforeMouseDown?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before the grid handles a double click; set Cancel to skip the grid's handling.
        /// </summary>
        [C1Description("BeforeDoubleClick", "Fires before the grid handles a double click; set Cancel to skip the grid's handling.")]
        public event EventHandler<BeforeMouseDownEventArgs> BeforeDoubleClick;

        /// <summary>
        /// Raises the <see cref="BeforeDoubleClick"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeDoubleClick(BeforeMouseDownEventArgs e)
        {
            BeforeDoubleClick?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before the selection changes; set Cancel to keep it.
        /// </summary>
        [C1Description("BeforeSelChange", "Fires before the selection changes; set Cancel to keep it.")]
        public event EventHandler<RangeEventArgs> BeforeSelChange;

        /// <summary>
        /// Raises the <see cref="BeforeSelChange"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeSelChange(RangeEventArgs e)
        {
            BeforeSelChange?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after the selection has changed.
        /// </summary>
        [C1Description("AfterSelChange", "Fires after the selection has changed.")]
        public event EventHandler<RangeEventArgs> AfterSelChange;

        /// <summary>
        /// Raises the <see cref="AfterSelChange"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterSelChange(RangeEventArgs e)
        {
            AfterSelChange?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after the selection has changed.
        /// </summary>
        [C1Description("SelChange", "Fires after the selection has changed.")]
        public event EventHandler SelChange;

        /// <summary>
        /// Raises the <see cref="SelChange"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnSelChange(EventArgs e)
        {
            SelChange?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before the cursor moves to another row or column; set Cancel to keep it.
        /// </summary>
        [C1Description("BeforeRowColChange", "Fires before the cursor moves to another row or column; set Cancel to keep it.")]
        public event EventHandler<RangeEventArgs> BeforeRowColChange;

        /// <summary>
        /// Raises the <see cref="BeforeRowColChange"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeRowColChange(RangeEventArgs e)
        {
            BeforeRowColChange?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after the cursor has moved to another row or column.
        /// </summary>
        [C1Description("AfterRowColChange", "Fires after the cursor has moved to another row or column.")]
        public event EventHandler<RangeEventArgs> AfterRowColChange;

        /// <summary>
        /// Raises the <see cref="AfterRowColChange"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterRowColChange(RangeEventArgs e)
        {
            AfterRowColChange?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after the cursor has moved to another row or column.
        /// </summary>
        [C1Description("RowColChange", "Fires after the cursor has moved to another row or column.")]
        public event EventHandler RowColChange;

        /// <summary>
        /// Raises the <see cref="RowColChange"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnRowColChange(EventArgs e)
        {
            RowColChange?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before the grid scrolls; set Cancel to keep its position.
        /// </summary>
        [C1Description("BeforeScroll", "Fires before the grid scrolls; set Cancel to keep its position.")]
        public event EventHandler<RangeEventArgs> BeforeScroll;

        /// <summary>
        /// Raises the <see cref="BeforeScroll"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeScroll(RangeEventArgs e)
        {
            BeforeScroll?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after the grid has scrolled.
        /// </summary>
        [C1Description("AfterScroll", "Fires after the grid has scrolled.")]
        public event EventHandler<RangeEventArgs> AfterScroll;

        /// <summary>
        /// Raises the <see cref="AfterScroll"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterScroll(RangeEventArgs e)
        {
            AfterScroll?.Invoke(this, e);
        }

        /// <summary>
        /// Fires when a text of the grid's dialogs is localized, so it can be replaced.
        /// </summary>
        [C1Description("GetLocalizedString", "Fires when a text of the grid's dialogs is localized, so it can be replaced.")]
        public event EventHandler<GetLocalizedStringEventArgs> GetLocalizedString;

        /// <summary>
        /// Raises the <see cref="GetLocalizedString"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnGetLocalizedString(GetLocalizedStringEventArgs e)
        {
            GetLocalizedString?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before a subtotal row is made by Subtotal; its caption, value and style can be changed, or set Cancel to skip the row.
        /// </summary>
        [C1Description("BeforeSubtotal", "Fires before a subtotal row is made by Subtotal; its caption, value and style can be changed, or set Cancel to skip the row.")]
        public event EventHandler<SubtotalEventArgs> BeforeSubtotal;

        /// <summary>
        /// Raises the <see cref="BeforeSubtotal"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnBeforeSubtotal(SubtotalEventArgs e)
        {
            BeforeSubtotal?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after a subtotal row has been made by Subtotal.
        /// </summary>
        [C1Description("AfterSubtotal", "Fires after a subtotal row has been made by Subtotal.")]
        public event EventHandler<SubtotalEventArgs> AfterSubtotal;

        /// <summary>
        /// Raises the <see cref="AfterSubtotal"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnAfterSubtotal(SubtotalEventArgs e)
        {
            AfterSubtotal?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before a search is applied; set Cancel to prevent it.
        /// </summary>
        [C1Description("SearchApplying", "Fires before a search is applied; set Cancel to prevent it.")]
        public event EventHandler<SearchApplyingEventArgs> SearchApplying;

        /// <summary>
        /// Raises the <see cref="SearchApplying"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnSearchApplying(SearchApplyingEventArgs e)
        {
            SearchApplying?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after a search has been applied.
        /// </summary>
        [C1Description("SearchApplied", "Fires after a search has been applied.")]
        public event EventHandler<SearchAppliedEventArgs> SearchApplied;

        /// <summary>
        /// Raises the <see cref="SearchApplied"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnSearchApplied(SearchAppliedEventArgs e)
        {
            SearchApplied?.Invoke(this, e);
        }

        /// <summary>
        /// Fires before the context menu of a column header opens; set Cancel to keep it closed.
        /// </summary>
        [C1Description("ColumnContextMenuOpening", "Fires before the context menu of a column header opens; set Cancel to keep it closed.")]
        public event EventHandler<ColumnContextMenuOpeningEventArgs> ColumnContextMenuOpening;

        /// <summary>
        /// Raises the <see cref="ColumnContextMenuOpening"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnColumnContextMenuOpening(ColumnContextMenuOpeningEventArgs e)
        {
            ColumnContextMenuOpening?.Invoke(this, e);
        }

        /// <summary>
        /// Fires after the context menu of a column header has opened.
        /// </summary>
        [C1Description("ColumnContextMenuOpened", "Fires after the context menu of a column header has opened.")]
        public event EventHandler<ColumnContextMenuOpenedEventArgs> ColumnContextMenuOpened;

        /// <summary>
        /// Raises the <see cref="ColumnContextMenuOpened"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnColumnContextMenuOpened(ColumnContextMenuOpenedEventArgs e)
        {
            ColumnContextMenuOpened?.Invoke(this, e);
        }

        #endregion
    }
}
