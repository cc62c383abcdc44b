/*
 * Runs in-cell editing for the grid. BeginEdit picks an editor kind with GetEditorKind. Checkbox,
 * bool-toggle and button cells are handled without a control through _ProcessSpecialCell. Other
 * cells reuse one of four cached controls from _CreateEditor, raise StartEdit, and are then set up
 * by _StartEditing, which wraps the control in an adapter, copies the cell style to it, hooks its
 * key and Leave events and replays the key or click that started the edit. EndEdit validates and
 * commits through the grid, unhooks the events, hides the control and raises AfterEdit or
 * LeaveEdit. The fields activeEditor, embeddedEditor, _row, _col and editArgs are shared by every
 * step, and a non-null activeEditor means an edit is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using C1.Win.FlexGrid;
using C1.Win.FlexGrid.Util.Styles;
using C1.Util.Win;

internal class CellEditor : IDisposable
{
    #region Fields
    /// <summary>
    /// Window message codes posted to the editor control to replay a typed character or a mouse
    /// click that started the edit.
    /// </summary>
    private const int WM_CHAR = 0x0102;
    private const int WM_LBUTTONDOWN = 0x0201;
    private const int WM_LBUTTONUP = 0x0202;

    internal C1FlexGridBase grid;
    private int _row;
    private int _col;
    /// <summary>
    /// Event args for the edited cell, created once per BeginEdit and passed to the StartEdit,
    /// SetupEditor, AfterEdit and LeaveEdit events of that edit.
    /// </summary>
    internal RowColEventArgs editArgs;
    /// <summary>
    /// Kind chosen by GetEditorKind when editing starts; it selects the control in _CreateEditor
    /// and the no-control handling in _ProcessSpecialCell.
    /// </summary>
    internal CellEditState editorKind;
    /// <summary>
    /// Set true only when EndEdit's commit is rejected and the editor stays open; each EndEdit call
    /// clears it first.
    /// </summary>
    internal bool validationFailed;
    internal EditFlags editFlags;
    /// <summary>
    /// Editor controls are created lazily on first use, kept across edits and reused, and released
    /// in Dispose.
    /// </summary>
    internal GridEditorTextBox textBoxEditor;
    internal GridEditorComboBox comboBoxEditor;
    internal GridEditorDatePicker datePickerEditor;
    internal GridEditorNumericTextBox numericEditor;
    /// <summary>
    /// The control now editing, or null when no edit is open; BeginEdit refuses to start while it
    /// is set.
    /// </summary>
    internal Control activeEditor;
    /// <summary>
    /// Set when _EditorCheckEscape closes the editor on a key, so the KeyPress that follows that
    /// key is swallowed; cleared on each KeyDown and once consumed.
    /// </summary>
    internal bool keyHandled;
    /// <summary>
    /// When true, closing keys are checked on KeyUp instead of KeyDown.
    /// </summary>
    internal bool deferKeyHandling;
    /// <summary>
    /// True only while _EditorCheckEscape is running EndEdit for an open editor.
    /// </summary>
    internal bool finishingEdit;
    /// <summary>
    /// ImeMode the control had before _StartEditing switched it to Inherit; EndEdit puts it back
    /// when hiding the control.
    /// </summary>
    private ImeMode _editor_ImeMode;
    /// <summary>
    /// Adapter around activeEditor that initializes, positions, validates and reads the control's
    /// value.
    /// </summary>
    internal C1.Win.IEmbeddedEditor embeddedEditor;
    #endregion
    #region Constructor

    internal CellEditor(C1FlexGridBase owner)
    {
        grid = owner;

        // Every edit option is on until the grid changes the flags.
        editFlags = EditFlags.All;
    }
    #endregion
    #region Dispose
	/// <summary>
	/// Finalizes the cell editor.
	/// </summary>
	~CellEditor()
	{
		// From the finalizer the managed editor controls are not touched; only Dispose releases
		// them.
		Dispose(false);
	}

	/// <summary>
	/// Disposes of the cell editor.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
        GC.SuppressFinalize(this);
	}
	private bool disposed = false;
	/// <summary>
	/// Disposes of the cell editor.
	/// </summary>
    /// <param name="disposing">
    /// true if called from Dispose.
    /// false if called from the finalizer.
    /// </param>
	protected virtual void Dispose(bool disposing)
	{
        // Repeated Dispose calls do nothing.
        if (disposed)
            return;

        if (disposing)
        {
			// Release managed resources
            if (textBoxEditor != null)
            {
                textBoxEditor.Dispose();
            }
            if (comboBoxEditor != null)
            {
                comboBoxEditor.Dispose();
            }
            if (datePickerEditor != null)
            {
                datePickerEditor.Dispose();
            }
            if (numericEditor != null)
            {
                numericEditor.Dispose();
            }
        }
		disposed = true;

	}
    #endregion
    #region Editor properties
    internal System.Windows.Forms.Control EditorControl
    {
        get { return activeEditor; }
        set
        {
            if (value != activeEditor)
                activeEditor = value;
        }
    }
    internal int EditRow
    {
        get { return _row; }
    }
    internal int EditCol
    {
        get { return _col; }
    }
    #endregion
    #region Start & Finish editing

    // Returns true if item is editing.
    internal bool BeginEdit(int row, int col, char key, bool startEdit, System.Drawing.Point hitPoint, bool forceEditStart)
    {
        // Cleared so a KeyPress flag left over from an earlier edit cannot swallow a key of this
        // one.
        keyHandled = false;
        // Only one edit at a time: a second request fails instead of ending the open edit.
        if (activeEditor != null)
            return false;
        _row = row;
        _col = col;

        editArgs = new RowColEventArgs(row, col);

        // An invalid cell is refused here only when startEdit is false; otherwise the later
        // IsCellValid check decides.
        bool isRowColValid = grid.IsValid(row, col);
        if (!startEdit && !isRowColValid)
        {
            activeEditor = null;
            embeddedEditor = null;
            return false;
        }

        editorKind = GetEditorKind(row, col);

        // on mouse clicks only start editing for clicks on the drop-down button
        if (key == '\0' && !forceEditStart && editorKind != CellEditState.Checkbox)
        {
            Rectangle r = grid.GetCellRectDisplay(row, col);
            r = this.GetNormalDropButtonRect(r);
            if (!r.Contains(hitPoint))
                return false;
        }

        // The cell is repainted when the column's effective show-buttons value is the default one.
        if (grid.Cols[col].GetEffectiveShowButtons() == default)
            grid.Invalidate(row, col);

        // Select the cell being edited
        if (editorKind != CellEditState.Checkbox)
        {
            CellRange r = grid.Selection;
            if (!r.Contains(row, col))
            {
                var flexGrid = grid as C1FlexGrid;
                if (flexGrid != null)
                {
                    // A click inside a merged range that already touches the selection leaves the
                    // selection as it is.
                    if (!(flexGrid.GetMergedRange(row, col, false).Intersects(grid.Selection)))
                        grid.Select(row, col, false);
                }
                else
                    grid.Select(row, col, false);
            }
        }

        // make sure the cell is valid to edit
        if (!grid.IsCellValid(row, col))
            return false;

        // show cell before creating editor... (so focus will be set right)
        if (editorKind != CellEditState.Button)
            grid.ShowCell(row, col);

        // create an editor if needed
        if (activeEditor == null)
            activeEditor = GetEditorControl(row, col);

        // handle cells that are edited without an editor control
        if (activeEditor == null)
        {
            // The render cache must accept the edit before a control-less action runs; otherwise
            // editing is refused.
            if (!grid.RenderCache.InitializeEdit(row, col))
            {
                activeEditor = null;
                return false;
            }

            try
            {
                // True means a toggle or button click finished without any control, so the edit is
                // recorded as done and BeginEdit reports success.
                if (_ProcessSpecialCell(key, hitPoint, forceEditStart))
                {
                    grid.RenderCache.StateEdit(row, col);
                    return true;
                }
            }
            catch
            {
                // An exception is swallowed only when the cell has stopped being valid meanwhile;
                // otherwise it propagates.
                if (!grid.IsCellValid(row, col))
                    return false;
                throw;
            }
        }

        // Reached for text, numeric, drop-down and date kinds, and for button kinds whose key or
        // click did not complete an action; _HandleButton may already have set the text box here.
        if (activeEditor == null && !_CreateEditor())
            return false;

        // store cached values to compare
        string cachedComboList = grid.ComboList;
        string cachedColComboList = grid.Cols[col].ComboList;
        string cachedRowComboList = grid.Rows[row].ComboList;

        // raise StartEdit event
        grid.RaiseStartEdit(editArgs);

        // check if row canceled
        if (editArgs.Cancel || activeEditor == null)
        {
            activeEditor = null;
            return false;
        }

        // Only the text box is re-evaluated. For example, a handler that gives a plain text cell a
        // combo list turns the kind into DropDown, and the combo box replaces the text box.
        if (activeEditor is GridEditorTextBox)
        {
            if (cachedComboList != grid.ComboList || cachedColComboList != grid.Cols[col].ComboList || cachedRowComboList != grid.Rows[row].ComboList)
            {
                editorKind = GetEditorKind(row, col);
                _CreateEditor();
            }
        }

        _StartEditing(key, hitPoint, forceEditStart);

        // _StartEditing can end the edit at once (SetupEditor handler, or CycleOnDoubleClick
        // committing), so success means an editor is still open.
        return (activeEditor != null);
    }

    /// <summary>
    /// Returns true when editing is over or nothing was being edited, and false when the editor
    /// stays open because the commit was rejected or focus could not leave it.
    /// </summary>
    internal bool EndEdit(bool cancel)
    {
        if (grid == null || grid.IsDisposed || grid.RenderCache == null || grid.Engine == null)
            return true;

		// While the render cache is updating, the request is answered as done without touching the
		// editor.
		if (grid.RenderCache.IsUpdating)
			return true;

        validationFailed = false;

        if (activeEditor == null)
            return true;

        // cancel if the cell can no longer be edited
        if (grid.Engine.ShouldCancelEdit(_row, _col))
        {
            cancel = true;
        }
        object value;
        if (!cancel)
        {
            // Without an adapter the value counts as valid.
            bool isValid = embeddedEditor != null ? embeddedEditor.IsValueValid() : true;
            // A true result means the value was rejected: the cell is brought into view and the
            // editor stays open.
            if (grid.CommitCellEdit(_row, _col, isValid))
            {
                grid.ShowCell(_row, _col);
                validationFailed = true;
                return false;
            }
        }
        else
            grid.validationFailure = EditorValidationFailedReason.None;
        if (activeEditor == null)
            return true;

        // Update value and clean up
        value = null;
        // With no adapter there is no value to read, so the edit is treated as cancelled.
        if (embeddedEditor == null)
        {
            cancel = true;
        }
        else
        {
            value = embeddedEditor.GetValue();
        }

        // Events are unhooked before focus moves back to the grid, so the Leave handler cannot
        // re-enter EndEdit.
        _SetEditorWrapperEvents(false);

        if (activeEditor != null)
        {
            activeEditor.Capture = false;
            if (activeEditor.ContainsFocus)
            {
                grid.Focus();
                // for these 2 editor types the value must be read again after the editor lost focus
                if ((activeEditor is DateTimePicker) || (activeEditor is NumericUpDown))
                {
                    value = embeddedEditor.GetValue();
                }
            }
        }

        // If the editor still has focus after grid.Focus(), focus was refused: the events are
        // re-hooked and editing continues.
        if (activeEditor != null && activeEditor.ContainsFocus)
        {
            _SetEditorWrapperEvents(true);
            return false;
        }
        else if (activeEditor != null)
        {
            activeEditor.Visible = false;
            activeEditor.ImeMode = _editor_ImeMode;
        }
        // Cleared before SetDataEdit and the events, so handlers see no open editor and may start
        // a new edit.
        activeEditor = null;
        embeddedEditor = null;

        // A stored value raises AfterEdit; a cancel or a refused store raises LeaveEdit instead.
        if (!cancel && grid.SetDataEdit(_row, _col, value, true))
        {
            grid.RenderCache.StateEdit(_row, _col);
            grid.OnAfterEdit(editArgs);
        }
        else
        {
            grid.OnLeaveEdit(editArgs);
        }

        // Event handlers may have torn down the engine.
        if (grid.Engine == null)
            return false;

        grid.RenderCache.EditingFinished(cancel);

        // If the grid lost focus while the engine still reports editing, its current cell is
        // restored.
        if (!grid.Focused && grid.Engine.IsEditingNow())
        {
            grid.Engine.CellFocus.RestoreCurrentCell();
        }

        return true;
    }

    /// <summary>
    /// Starts editing the current cell without a key or click. It returns false when editing is
    /// off, the grid has no focus, edits only on request, or the cell is fixed, invalid, a new row
    /// or a group node.
    /// </summary>
    internal bool TryStartEdit()
    {
        if (!grid.AllowEditing || !grid.Focused || !grid.Selection.IsValid || grid.IsCellFixed(grid.Row, grid.Col))
            return false;

        if (grid.HasEditOption(EditFlags.EditOnRequest))
            return false;

        // These activities never start an edit here; any other activity proceeds.
        switch (grid.Activity)
        {
            case GridActivity.Idle:
            case GridActivity.Selecting:
            case GridActivity.Resizing:
            case GridActivity.MovingRow:
            case GridActivity.MovingColumn:
                return false;
        }

        int r = grid.Row;
        int c = grid.Col;

        if (!grid.IsValid(r, c))
            return false;

        // Do not start editing in new rows or group nodes
        if (grid.Rows[r].IsNew || grid.Rows[r].IsNode)
            return false;

        // Get editing type
        switch (this.GetEditorKind(r, c))
        {
            case CellEditState.Text:
            case CellEditState.NumericEdit:
            case CellEditState.Numeric:
            case CellEditState.DropDownList:
                // Text-like kinds start with '\r', so _StartEditing selects the whole text;
                // drop-down and date kinds start with ' ', so the caret goes to the end. Neither
                // key is replayed, because only keys above 0x20 are sent. Checkbox and button
                // kinds return false.
                return BeginEdit(r, c, '\r', true, System.Drawing.Point.Empty, false);
            case CellEditState.DropDown:
            case CellEditState.DateTimeEdit:
            case CellEditState.DateTime:
                return BeginEdit(r, c, ' ', true, System.Drawing.Point.Empty, false);
        }
        return false;
    }
    #endregion
    #region Get editor

    internal System.Windows.Forms.Control GetEditorControl(int row, int col)
    {
        return grid.Engine.GetSpecialEditor(row, col);
    }

    /// <summary>
    /// Order of precedence: custom control, checkbox, button text, combo list or data map, enum,
    /// numeric, date, bool with text, then plain text.
    /// </summary>
    internal CellEditState GetEditorKind(int row, int col)
    {
        System.Windows.Forms.Control ed = GetEditorControl(row, col);
        if(ed != null)
        {
            // A custom control decides by its UITypeEditor style: Modal gives Button, DropDown
            // gives DropDown, and anything else gives Text.
            ControlEditorAdapter wrapper = new ControlEditorAdapter(ed);
            UITypeEditorEditStyle editStyle = wrapper.GetEditorStyle();
            switch (editStyle)
            {
                case UITypeEditorEditStyle.Modal:
                    return CellEditState.Button;
                case UITypeEditorEditStyle.DropDown:
                    return CellEditState.DropDown;
            }
            return CellEditState.Text;
        }
        if (grid.GetCellCheck(row, col) != CheckEnum.None)
            return CellEditState.Checkbox;

        // Button text "..." gives a modal button, "|..." a button beside an editable text box, and
        // any other non-empty text a drop-down.
        string buttonText = grid.Engine.GetButtonText(row, col);
        if (buttonText != null && buttonText.Length > 0)
        {
            if (buttonText == "...")
                return CellEditState.Button;
            if(buttonText == "|...")
                return CellEditState.DropDownList;
            return CellEditState.DropDown;
        }
        if (grid.Engine.GetComboList(row, col) != null || grid.GetCellStyleDisplay(row, col).DataMap != null)
            return CellEditState.DropDown;

        Type t = grid.Engine.GetCellType(row, col);
        if (t != null && t.IsEnum)
            return CellEditState.DropDown;

        string editMask = grid.Engine.GetMask(row, col);
        if (string.IsNullOrEmpty(editMask))
            editMask = grid.EditMask;
        // Numeric types are checked before masks, so a mask never takes a numeric cell out of the
        // numeric editor. A bound column decides nulls by AllowDBNull; an unbound one by Nullable,
        // so int? gives Numeric and int gives NumericEdit.
        if (C1.Win.FlexGrid.Util.Types.IsNumeric(t) && grid.HasEditOption(EditFlags.UseNumericEditor))
        {
            DataColumn dtcol = grid.Cols[col].GetDataColumn();
            if (dtcol != null)
            {
                if (!dtcol.AllowDBNull)
                    return CellEditState.NumericEdit;
                return CellEditState.Numeric;
            }

            if (Nullable.GetUnderlyingType(t) != null)
                return CellEditState.Numeric;
            return CellEditState.NumericEdit;                
        }

        // A cell or grid mask keeps dates in the masked text box.
        if (string.IsNullOrEmpty(editMask))
        {
            if (t == typeof(DateTime))
            {
                C1.Win.FlexGrid.Column gridCol = grid.Cols[col];
                var dtColumn = gridCol.GetDataColumn();
                // DateTimeEdit (no check box) is used while an edit is open or when the column
                // disallows null, provided any bound column also disallows DBNull. In every other
                // case DateTime is used, which shows a check box.
                if (grid.Engine.IsEditingNow() || !gridCol.AllowNull)
                {
                    if (dtColumn == null || !dtColumn.AllowDBNull)
                        return CellEditState.DateTimeEdit;
                }
                return CellEditState.DateTime;
            }
            if (t == typeof(DateTime?))
            {
                return CellEditState.DateTime;
            }
        }

        // A bool cell with checkbox text is toggled by _ToggleBool rather than edited.
        if (t == typeof(bool) && !string.IsNullOrEmpty(grid.Engine.GetCheckBoxText(row, col)))
            return CellEditState.CheckboxText;
        return CellEditState.Text;
    }

    /// <summary>
    /// The editing a cell allows, as hit testing sees it: None when the grid, the row or the
    /// column is read-only, else the kind of input its editor takes.
    /// </summary>
    internal CellEditState GetAllowEditing(int row, int col)
    {
        if (grid.Engine.ShouldCancelEdit(row, col))
            return CellEditState.None;
        // Any custom control counts as TextBoxEx, whatever its edit style.
        if (GetEditorControl(row, col) != null)
            return CellEditState.TextBoxEx;
        switch (GetEditorKind(row, col))
        {
            case CellEditState.Checkbox:
            case CellEditState.CheckboxText:
                return CellEditState.CheckBox;
            case CellEditState.Button:
                return CellEditState.EditButton;
            case CellEditState.DropDownList:
                return CellEditState.ListBox;
            case CellEditState.DropDown:
            case CellEditState.DateTime:
            case CellEditState.DateTimeEdit:
                return CellEditState.ComboBox;
            default:
                return CellEditState.TextBox;
        }
    }

    /// <summary>
    /// The button an editable cell shows: Button for "...", ButtonFixed for "|..." (it stays while
    /// the text is edited), Combo for a list of values, DropDown for a drop-down custom editor,
    /// Calendar for a date picker, else None.
    /// </summary>
    internal CellEditState GetEditState(int row, int col)
    {
        if (grid.Engine.ShouldCancelEdit(row, col))
            return CellEditState.None;
        switch (GetEditorKind(row, col))
        {
            case CellEditState.Button:
                return CellEditState.Button;
            case CellEditState.DropDownList:
                return CellEditState.ButtonFixed;
            case CellEditState.DropDown:
                return GetEditorControl(row, col) != null ? CellEditState.DropDown : CellEditState.Combo;
            case CellEditState.DateTime:
            case CellEditState.DateTimeEdit:
                return CellEditState.Calendar;
            default:
                return CellEditState.None;
        }
    }
    #endregion
    #region Drop-down button

    /// <summary>
    /// The button is a strip one vertical scroll bar wide at the right of the style's content
    /// bounds; in right-to-left layout X is left unchanged, so it sits at the left. It is empty
    /// when the bounds are narrower than the strip or under 5 px tall. For example, bounds at X 10,
    /// 80 wide, with a 17 px bar give X 73, width 17.
    /// </summary>
    internal Rectangle GetDropButtonRect(Rectangle rc, Style style)
    {
        rc = style.GetBounds(rc);
        int width = SystemInformation.VerticalScrollBarWidth;
        if (rc.Width < width || rc.Height < 5)
            return Rectangle.Empty;
        if (!grid.IsRightToLeftLayout)
            rc.X = rc.Right - width;
        rc.Width = width;
        return rc;
    }

    internal Rectangle GetNormalDropButtonRect(Rectangle rc)
    {
        return this.GetDropButtonRect(rc, grid.Styles.Normal._style);
    }

    private Rectangle GetEditingButtonRect(int row, int col)
    {
        return this.GetNormalDropButtonRect(grid.GetCellRectDisplay(row, col));
    }

    /// <summary>
    /// Keeps the open editor over its cell, and ends the edit with cancel if the cell can no longer
    /// be edited.
    /// </summary>
    internal void UpdateEditorBounds()
    {
        if (embeddedEditor != null)
        {
            if (grid.Engine.ShouldCancelEdit(_row, _col))
            {
                grid.FinishEditing(true);
                return;
            }
            Rectangle rc = grid.GetCellRectEditor(_row, _col);
            embeddedEditor.UpdateBounds(rc);
        }
    }
    #endregion
    #region Cells edited without an editor control

    /// <summary>
    /// True means a no-control action completed; false lets BeginEdit go on to create a control, or
    /// give up when none fits.
    /// </summary>
    private bool _ProcessSpecialCell(char key, Point hitPoint, bool forceEditStart)
    {
        switch (editorKind)
        {
            case CellEditState.Checkbox:
                return _HandleCheckBox(key, hitPoint, forceEditStart);
            case CellEditState.CheckboxText:
                return _HandleBoolToggle(key, hitPoint, forceEditStart);
            case CellEditState.Button:
            case CellEditState.DropDownList:
                return _HandleButton(key, hitPoint, forceEditStart);
            default:
                return false;
        }
    }

    /// <summary>
    /// For Button cells, space or Enter fires CellButtonClick and AfterEdit, and other keys do
    /// nothing. For DropDownList cells, any key creates the text box, and false continues editing
    /// in it with that key. _CreateEditor has no control for Button, so a false result there ends
    /// BeginEdit without editing.
    /// </summary>
    private bool _HandleButton(char key, Point hitPoint, bool forceEditStart)
    {
        if (key != '\0')
        {
            if (editorKind == CellEditState.Button)
            {
                if (key == ' ' || key == '\r')
                {
                    grid.Invalidate(_row, _col);
                    grid.OnCellButtonClick(editArgs);
                    grid.OnAfterEdit(editArgs);
                    return true;
                }
                return false;
            }
            _CreateEditor();
            return false;
        }

        Rectangle rc = grid.GetCellRectDisplay(_row, _col);
        rc = this.GetNormalDropButtonRect(rc);
        bool hit = rc.Contains(hitPoint);
        // On a forced start, a DropDownList cell clicked outside its button opens the text box; a
        // click on the button does nothing.
        if (forceEditStart)
        {
            if (editorKind == CellEditState.DropDownList && !hit)
                _CreateEditor();
            return false;
        }
        if (!hit)
            return false;

        if (!grid.Selection.Contains(_row, _col))
            grid.Select(_row, _col, false);
        grid.Invalidate(_row, _col);
        grid.OnCellButtonClick(editArgs);
        return true;
    }

    /// <summary>
    /// Space and Enter toggle the check. A click toggles only when not forced and when HitTest
    /// reports the checkbox glyph.
    /// </summary>
    private bool _HandleCheckBox(char key, Point hitPoint, bool forceEditStart)
    {
        switch (key)
        {
            case ' ':
            case '\r':
                return _ToggleCheck(_row, _col);
            case '\0':
                if (forceEditStart)
                    return false;
                if (grid.HitTest(hitPoint.X, hitPoint.Y).Type != HitTestTypeEnum.Checkbox)
                    return false;
                if (!grid.IsCellFixed(_row, _col))
                {
                    // A click on an unselected cell moves the selection there unless the point
                    // lies inside the current cell's rectangle.
                    if (!grid.Selection.Contains(_row, _col) && !grid.Rows[_row].Selected)
                    {
                        if (!grid.GetCellRectDisplay(grid.Row, grid.Col).Contains(hitPoint))
                            grid.Select(_row, _col, false);
                    }
                }
                return _ToggleCheck(_row, _col);
            default:
                return false;
        }
    }

    /// <summary>
    /// Unlike checkbox cells, a click toggles the value only on a forced start.
    /// </summary>
    private bool _HandleBoolToggle(char key, Point hitPoint, bool forceEditStart)
    {
        switch (key)
        {
            case ' ':
            case '\r':
                return _ToggleBool(_row, _col);
            case '\0':
                if (!forceEditStart)
                    return false;
                return _ToggleBool(_row, _col);
            default:
                return false;
        }
    }

    /// <summary>
    /// GetToggledCheck supplies the next state, and None means the cell has no check to toggle.
    /// With MultiCheck, that one state is applied to the selected rows or to the selected range.
    /// </summary>
    private bool _ToggleCheck(int row, int col)
    {
        CheckEnum check = grid.GetToggledCheck(row, col);
        if (check == CheckEnum.None)
            return false;

        RowColEventArgs e;
        if (grid.HasEditOption(EditFlags.MultiCheck))
        {
            bool changed = false;
            bool listBox = grid.SelectionMode == SelectionModeEnum.ListBox;

            // toggle all selected rows
            if (listBox && grid.Rows[row].Selected)
            {
                // In ListBox mode, when the clicked row is selected, every selected editable row
                // with a check is set, bottom-up, each after its own CanStartEdit.
                for (int r = grid.Rows.Count - 1; r >= grid.Rows.Fixed; r--)
                {
                    if (grid.Cols[col].AllowEditing && grid.Rows[r].AllowEditing && grid.Rows[r].Selected && grid.GetCellCheck(r, col) != CheckEnum.None)
                    {
                        e = new RowColEventArgs(r, col);
                        if (grid.CanStartEdit(e))
                        {
                            changed = true;
                            grid.SetCellCheckEdit(r, col, check);
                            grid.OnCellChecked(e);
                            grid.OnAfterEdit(e);
                        }
                    }
                }
                return changed;
            }

            // toggle all cells in the selection
            CellRange sel = grid.Selection;
            // The last selected row is dropped when it is a new or merged row other than the
            // current one. For example, with rows 3–7 selected, row 3 current and row 7 new, rows
            // 3–6 are toggled.
            if (sel.EndRow != grid.Row)
            {
                if (grid.Rows[sel.EndRow].IsNew || grid.Rows[sel.EndRow].IsMerged)
                    sel.EndRow--;
            }
            if (!listBox && sel.Contains(row, col))
            {
                for (int r = sel.EndRow; r >= sel.StartRow; r--)
                {
                    for (int c = sel.StartCol; c <= sel.EndCol; c++)
                    {
                        if (grid.CanBeginEdit(r, c))
                        {
                            CheckEnum current = grid.GetCellCheck(r, c);
                            // Cells already in the target state are skipped, so a mixed range ends
                            // with every check-capable cell in one state.
                            if (current != CheckEnum.None && current != check)
                            {
                                e = new RowColEventArgs(r, c);
                                if (grid.ValidateStartEdit(e, check))
                                {
                                    changed = true;
                                    // A cell counts as changed once ValidateStartEdit passes, even
                                    // when IsCellValid then skips the write.
                                    if (grid.IsCellValid(r, c))
                                    {
                                        grid.SetCellCheckEdit(r, c, check);
                                        grid.OnCellChecked(e);
                                        grid.OnAfterEdit(e);
                                    }
                                }
                            }
                        }
                    }
                }
                return changed;
            }
        }

        // Without MultiCheck, or with a click outside the selection, only the clicked cell is
        // toggled.
        e = new RowColEventArgs(row, col);
        if (!grid.CanStartEdit(e))
            return false;
        if (grid.IsCellValid(row, col))
        {
            grid.SetCellCheckEdit(row, col, check);
            grid.OnCellChecked(e);
            grid.OnAfterEdit(e);
        }
        return true;
    }

    /// <summary>
    /// A null or non-bool value counts as false, so its first toggle writes true.
    /// </summary>
    private bool _ToggleBool(int row, int col)
    {
        RowColEventArgs e = new RowColEventArgs(row, col);
        if (!grid.CanStartEdit(e))
            return false;
        object value = grid.GetData(row, col);
        if (value == null || !(value is bool))
            value = false;
        grid.SetDataEdit(row, col, !(bool)value, true);
        grid.OnAfterEdit(e);
        return true;
    }
    #endregion
    #region Editing implementation

    /// <summary>
    /// One static table shared by all instances; each _StartEditing clears and refills it before
    /// passing it to the adapter's Initialize.
    /// </summary>
    static Hashtable _editorProps = new Hashtable();

    // Instantiate an editor as needed
    bool _CreateEditor()
    {
        // Maps the kind to a cached control: Text and DropDownList use the text box. Kinds without
        // a branch (Button, the checkbox kinds) leave activeEditor as it was. The chosen control
        // stays hidden until _StartEditing positions it.
        if (editorKind == CellEditState.None)
            return false;
        if (editorKind == CellEditState.Text || editorKind == CellEditState.DropDownList)
        {
            if (textBoxEditor == null)
                textBoxEditor = new GridEditorTextBox(grid);
            activeEditor = textBoxEditor;
        }
        else if ((editorKind == CellEditState.NumericEdit) || (editorKind == CellEditState.Numeric))
        {
            if (numericEditor == null)
                numericEditor = new GridEditorNumericTextBox(grid);
            // Only the Numeric kind lets the numeric editor hold no value.
            numericEditor.AllowNulls = editorKind == CellEditState.Numeric;
            activeEditor = numericEditor;
        }
        else if (editorKind == CellEditState.DropDown)
        {
            if (comboBoxEditor == null)
                comboBoxEditor = new GridEditorComboBox(grid);
            activeEditor = comboBoxEditor;
        }
        else if ((editorKind == CellEditState.DateTimeEdit) || (editorKind == CellEditState.DateTime))
        {
            if (datePickerEditor == null)
                datePickerEditor = new GridEditorDatePicker(grid);
            // Only DateTime shows the picker's check box; Checked starts true, so editing begins
            // with a value present.
            datePickerEditor.ShowCheckBox = editorKind == CellEditState.DateTime;
            datePickerEditor.Checked = true;
            activeEditor = datePickerEditor;
        }
        if (activeEditor != null)
            activeEditor.Visible = false;
        return activeEditor != null;
    }

    // Setup an editor, using common logic.
    void _StartEditing(char key, Point hitPoint, bool forceEditStart)
    {
        // Give it the same font as the cell, and give it a special
        // property telling it what it is editing, and where the value is located.

        embeddedEditor = new ControlEditorAdapter(activeEditor);
        // Bounds are applied before Initialize and again after it, once AutoSize is off.
        Rectangle range = grid.GetCellRectEditor(_row, _col);
        embeddedEditor.UpdateBounds(range);

        activeEditor.Parent = grid;
        // The control's own IME mode is saved so EndEdit can restore it.
        _editor_ImeMode = activeEditor.ImeMode;
        activeEditor.ImeMode = ImeMode.Inherit;

        grid.RenderCache.InitializeEdit(_row, _col);

        // Raw cell value, replaced below by the display text when a mask is used.
        object oldValue = grid[_row, _col];

        _editorProps.Clear();

        CellStyle cs = grid.GetCellStyleDisplay(_row, _col);
        // Style attributes are copied under their own names, except Wrap and Padding, which the
        // editor receives as WordWrap and Margins.
        _SetProp(cs, "DataType");
        _SetProp(cs, "Font");
        _SetProp(cs, "BackColor");
        _SetProp(cs, "ForeColor");
        _SetProp(cs, "Format");
        _SetProp(cs, "Wrap", "WordWrap");
        _SetProp(cs, "Padding", "Margins");


        // The cell style's mask takes precedence over the grid-wide one.
        string mask = cs.EditMask;

        if (mask == null || mask.Length == 0)
            mask = grid.EditMask;

        if (mask != null && mask.Length > 0)
            _editorProps["EditMask"] = mask;

        // Setup escape commands
        _editorProps["AcceptEscape"] = true;
        _editorProps["AcceptReturn"] = true;

        _editorProps["AcceptTab"] = true;
        _editorProps["AcceptShiftTab"] = true;

        string displayValue = grid.GetDataDisplay(_row, _col);
        // Alignment is computed from the displayed text, since general alignment can depend on it.
        _editorProps["ContentAlignment"] = cs.GetAlignment(grid, displayValue);

        // With a mask, the editor gets the display text rather than the raw value, unless the
        // value is numeric and the numeric editor option is on. A DateTime under a mask, for
        // example, starts as its formatted string.
        if (_editorProps.Contains("EditMask"))
        {
            if (oldValue == null || !C1.Win.FlexGrid.Util.Types.IsNumeric(oldValue.GetType()) || !grid.HasEditOption(EditFlags.UseNumericEditor))
                oldValue = displayValue;
        }

        embeddedEditor.Initialize(oldValue, _editorProps);

        if (embeddedEditor == null)
            return;
        activeEditor.AutoSize = false;
        embeddedEditor.UpdateBounds(range);

        // Determine maxlength for possible textbase
        TextBoxBase tb = this.TextBoxBaseOf(activeEditor);
        if (tb != null)
        {
            var currentCol = grid?.Cols?[_col];
            if (currentCol != null)
            {
                int colMaxLength = currentCol.MaxLength;
                // A column MaxLength of -1 leaves the text box limit untouched; 0 or more is
                // copied.
                if (-1 < colMaxLength)
                    tb.MaxLength = colMaxLength;
            }
        }

        // Raise OnSetupEditor
        grid.OnSetupEditor(editArgs);
        // A SetupEditor handler may have ended the edit.
        if (activeEditor == null)
            return;

        _SetEditorWrapperEvents(true);

        // Grid mouse capture is released before the editor is shown.
        if (grid.Capture)
            grid.Capture = false;

        grid.ResetView();

        // Position & display the editor
        activeEditor.Visible = true;
        activeEditor.Focus();

        // Invalidate the active cell, which might have been covered by the editor
        grid.Invalidate(_row, _col);

        // On a forced start with CycleOnDoubleClick, a combo box advances one item and wraps: with
        // 3 items, index 2 becomes 0. No selection (-1) advances to 0 only in DropDownList style.
        // The edit is then committed at once.
        if (forceEditStart && grid.HasEditOption(EditFlags.CycleOnDoubleClick))
        {
            ComboBox cb = activeEditor as ComboBox;
            if (cb != null && cb.Items.Count > 0)
            {
                int idx = cb.SelectedIndex;
                if (idx > -1 || cb.DropDownStyle == ComboBoxStyle.DropDownList)
                {
                    cb.SelectedIndex = (idx + 1) % cb.Items.Count;
                    if (grid.FinishEditing())
                        return;
                }
            }
        }

        // Space or a forced start puts the caret at the end; other keys select all text, so typed
        // input replaces it.
        TextBoxBase etb = TextBoxBaseOf(activeEditor);
        if(etb != null)
        {
            if(!etb.Focused)
                etb.Focus();
            if(key == ' ' | forceEditStart)
                etb.Select(etb.Text.Length, 0);
            else
                etb.SelectAll();
        }

        // Printable keys above space are replayed into the focused editor. Without an inner edit
        // control they go out as synthetic input, with case flipped while Caps Lock is on;
        // otherwise they are posted as WM_CHAR to that control.
        if (activeEditor != null && key != '\0' && activeEditor.ContainsFocus)
        {
            if (key > 0x20)
            {
                Control f = _FindEditControl(activeEditor);
                if (f == null)
                {
                    if (Win32.GetCapsLock())
                        key = Char.IsUpper(key) ? Char.ToLower(key) : Char.ToUpper(key);
                    Win32.SendKeyAsInput(key);
                }
                else
                    Win32.PostMessageW(f, WM_CHAR, (int)key);
            }

            // A '\n' key opens the drop-down: directly for a ComboBox, or by Alt+Down for other
            // controls with a DroppedDown property.
            if (key == '\n')
            {
                if (activeEditor is ComboBox)
                    ((ComboBox)(activeEditor)).DroppedDown = true;
                else if (activeEditor.GetType().GetProperty("DroppedDown") != null)
                    SendKeys.SendWait("%{down}");
            }
        }

        // A starting click is replayed as button down and up at the same screen point in editor
        // coordinates, so it also acts on the editor.
        if (activeEditor != null && key == '\0'&& hitPoint != Point.Empty)
        {
            DateTimePicker dtp = activeEditor as DateTimePicker;
            if (dtp != null)
            {
                Rectangle cellButtonrect = GetEditingButtonRect(_row, _col);
                if (cellButtonrect.Contains(hitPoint))
                {
                    // A click on a date picker's cell button that lies below the editor's bottom
                    // edge is moved up to the editor's top.
                    if (activeEditor.Location.Y + activeEditor.Height < hitPoint.Y)
                    {
                        hitPoint.Y = activeEditor.Location.Y;
                    }
                }
            }

            var hPoint = activeEditor.PointToClient(grid.PointToScreen(hitPoint));
            // Date pickers with a check box get no replay when the click's editor X is at most the
            // picker's height; for a 20 px tall picker, X 0–20 is ignored.
            if (dtp == null || !dtp.ShowCheckBox || hPoint.X > dtp.Height)
            {
                if (activeEditor.Bounds.Contains(hitPoint))
                {
                    Win32.PostMessage(activeEditor.Handle, WM_LBUTTONDOWN, 0, hPoint);
                    Win32.PostMessage(activeEditor.Handle, WM_LBUTTONUP, 0, hPoint);
                }
            }
        }
    }

    /// <summary>
    /// Walks the base types up to, but excluding, Control, comparing full type names.
    /// </summary>
    bool IsWrapperOf(System.Windows.Forms.Control ctl, string typeNameToCompare)
    {
        for (Type t = ctl.GetType(); t != typeof(System.Windows.Forms.Control); t = t.BaseType)
        {
            if (t.ToString() == typeNameToCompare)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the control itself when it is a text box, or the first child of an IEmbeddedEditor
    /// control when that child is one; otherwise null.
    /// </summary>
    TextBoxBase TextBoxBaseOf(Control ctl)
    {
        TextBoxBase tb = ctl as TextBoxBase;
        if (tb != null)
            return tb;
        // look for child edit control.
        if (ctl is C1.Win.IEmbeddedEditor && ctl.Controls.Count > 0)
        {
            TextBoxBase tb1 = ctl.Controls[0] as TextBoxBase;
            if (tb1 != null)
                return tb1;
        }
        return null;
    }

    // Find the most specific control in the container chain
    Control _FindEditControl(Control editor)
    {
        // Tries in order: the control itself if text or list, its inner text box, the first text
        // or list child window found by native enumeration, then one specific wrapper type name,
        // else null. The GCHandle carries the list through the native callback and is always
        // freed.
        if(editor is TextBoxBase || editor is ListControl)
            return editor;
        TextBoxBase tb = this.TextBoxBaseOf(editor);
        if (tb != null)
            return tb;
        List<IntPtr> list = new List<IntPtr>();
        GCHandle handle = GCHandle.Alloc(list);
        IntPtr ptrToList = GCHandle.ToIntPtr(handle);
        try
        {
            Win32.EnumWindowProc cb = new Win32.EnumWindowProc(_EnumWindowCallback);
            Win32.EnumChildWindows(activeEditor, cb, ptrToList);
        }
        finally
        {
            handle.Free();
        }
        if (list.Count > 0)
            return Control.FromHandle(list[0]);
        if (IsWrapperOf(editor, "GrapeCity.Win.Editors.EditBase"))
            return editor;
        return null;
    }

    // Routine to walk down control tree to locate the editor
    // Called repeatedly from _FindEditControl
    private bool _EnumWindowCallback(IntPtr hwnd, IntPtr lParam)
    {
        GCHandle gch = GCHandle.FromIntPtr(lParam);
        if (gch.Target == null)
            return false;
        List<IntPtr> list = gch.Target as List<IntPtr>;
        Control ctl = Control.FromHandle(hwnd);
        if (TextBoxBaseOf(ctl) != null || ctl is ListControl)
        {
            list.Add(hwnd);
            return false;
        }
        return true;
    }
    private void _SetProp(CellStyle cs, string attrName)
    {
        _SetProp(cs, attrName, attrName);
    }

    /// <summary>
    /// Attributes the style lacks are skipped, so the editor keeps its own. A SolidBrush becomes
    /// its color with alpha forced to 255, e.g. ARGB(128,255,0,0) becomes ARGB(255,255,0,0).
    /// </summary>
    private void _SetProp(CellStyle cs, string attrName, string editorPropName)
    {
        object val = cs._style.GetAttribute(attrName);
        if (val == null)
            return;
        // Make opaque brush 
        if (val is SolidBrush)
        {
            Color col = ((SolidBrush)(val)).Color;
            if (col.A != 255)
                col = Color.FromArgb(255, col);
            val = col;
        }
        _editorProps[editorPropName] = val;
    }

    // Hook or unhook the editor events
    private void _SetEditorWrapperEvents(bool set)
    {
        if (activeEditor == null)
            return;
        if (set)
        {
            // Each hook must be matched by one unhook; EndEdit unhooks before moving focus and
            // re-hooks when the editor keeps it.
            activeEditor.Leave += new EventHandler(_wrapper_FinishEditEvent);
            activeEditor.KeyDown += new KeyEventHandler(_wrapper_KeyDownEvent);
            activeEditor.KeyUp += new KeyEventHandler(_wrapper_KeyUpEvent);
            activeEditor.KeyPress += new KeyPressEventHandler(_wrapper_KeyPressEvent);
            activeEditor.TextChanged += new EventHandler(_wrapper_TextChangedEvent);
        }
        else
        {
            activeEditor.Leave -= new EventHandler(_wrapper_FinishEditEvent);
            activeEditor.KeyDown -= new KeyEventHandler(_wrapper_KeyDownEvent);
            activeEditor.KeyUp -= new KeyEventHandler(_wrapper_KeyUpEvent);
            activeEditor.KeyPress -= new KeyPressEventHandler(_wrapper_KeyPressEvent);
            activeEditor.TextChanged -= new EventHandler(_wrapper_TextChangedEvent);
        }
    }

    /// <summary>
    /// Leaving the editor commits the edit rather than cancelling it.
    /// </summary>
    void _wrapper_FinishEditEvent(object sender, EventArgs e)
    {
        EndEdit(false);
    }

    void _EditorCheckEscape(KeyEventArgs e)
    {
        if(embeddedEditor == null)
            return;
        // The adapter decides whether the key closes the editor; Left and Right close it only with
        // ExitOnLeftRightKeys.
        bool close = embeddedEditor.HandleFinishEdit(e);
        var keyCode = e.KeyCode;
        if((keyCode == Keys.Left || keyCode == Keys.Right) && !grid.HasEditOption(EditFlags.ExitOnLeftRightKeys))
            close = false;

        if(close)
        {
            // A key already handled, or Escape, cancels; other closing keys commit.
            bool cancel = e.Handled || e.KeyCode == Keys.Escape;

            finishingEdit = activeEditor != null;
            // Inform grid and finish editing
            if (EndEdit(cancel))
            {
                // After a successful close, the grid processes the key itself (unless already
                // handled), and keyHandled drops the KeyPress that follows.
                if (!e.Handled)
                    grid.behavior.HandleKeyUp(e);
                e.Handled = true;
                keyHandled = true;
            }
            // A refused key stays out of the editor too (Enter would type a line break).
            else e.SuppressKeyPress = true;
            finishingEdit = false;
        }
    }

    /// <summary>
    /// The KeyDownEdit event sees the key first. F2 switches between select-all and caret-at-end;
    /// the closing check then runs unless deferred, followed by Home and End handling.
    /// </summary>
    private void _wrapper_KeyDownEvent(object sender, KeyEventArgs e)
    {
        keyHandled = false;

        if (e.Handled)
            return;

        KeyEditEventArgs ea = new KeyEditEventArgs(_row, _col, e);

        grid.OnKeyDownEdit(ea);
        e.Handled = ea.Handled;

        if (e.Handled)
            return;

        if (e.KeyCode == Keys.F2)
        {
            TextBoxBase tbb = this.TextBoxBaseOf(activeEditor);
            if (tbb != null)
            {
                if (tbb.SelectionStart == 0 && tbb.SelectionLength == tbb.TextLength)
                    tbb.Select(tbb.TextLength, 0);
                else tbb.SelectAll();
            }
        }

        if (deferKeyHandling == false)
            _EditorCheckEscape(e);

        // Home targets the first non-fixed column and End the last column.
        _DoHomeEndRightLeft(e.KeyCode, Keys.Home, grid.Cols.Fixed);
        _DoHomeEndRightLeft(e.KeyCode, Keys.End, grid.Cols.Count - 1);
    }

    void _DoHomeEndRightLeft(Keys appliedKey, Keys desiredKey, int desiredCol)
    {
        // Acts only when the editor holds null, DBNull or an empty string. The edit is cancelled
        // if the cell is also empty and committed otherwise, then the column moves. For example,
        // End while editing column 3 of 6 moves to column 5.
        if (appliedKey == desiredKey && _col != desiredCol && embeddedEditor != null)
        {
            object ov = embeddedEditor.GetValue();
            if (ov == null || ov is DBNull || (ov is string && string.IsNullOrEmpty(ov.ToString())))
            {
                object cv = grid[_row, _col];
                if (cv == null || cv is DBNull || (cv is string && string.IsNullOrEmpty(cv.ToString())))
                {
                    this.EndEdit(true);
                }
                else
                {
                    this.EndEdit(false);
                }
                grid.RenderCache.ChangedRowCol(grid.Rows.Count - 1, grid.Col);
                grid.Col = desiredCol;
            }
        }
    }

    void _wrapper_KeyUpEvent(object sender, KeyEventArgs e)
    {
        if (!e.Handled)
        {
            KeyEditEventArgs ea = new KeyEditEventArgs(_row, _col, e);
            grid.OnKeyUpEdit(ea);
            e.Handled = ea.Handled;
        }
        // With deferred handling, closing keys are checked here, after KeyUpEdit.
        if (deferKeyHandling == true)
            _EditorCheckEscape(e);
    }

    void _wrapper_KeyPressEvent(object sender, KeyPressEventArgs e)
    {
        // This character never reaches the editor.
        if (e.KeyChar == '\u263b')
        {
            e.Handled = true;
        }
        // A key that already closed the editor has its KeyPress dropped once.
        if (keyHandled)
        {
            keyHandled = false;
            e.Handled = true;
        }
        if (!e.Handled)
        {
            KeyPressEditEventArgs ea = new KeyPressEditEventArgs(_row, _col, e.KeyChar);

            grid.OnKeyPressEdit(ea);
            e.Handled = ea.Handled;
        }
    }

    void _wrapper_TextChangedEvent(object sender, EventArgs e)
    {
        // Every text change in the editor raises ChangeEdit on the grid.
        grid.OnChangeEdit(e);
    }
    #endregion
}
