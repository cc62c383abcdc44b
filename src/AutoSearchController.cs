/*
 * Turns keyboard input on a grid into actions: clipboard shortcuts, opening the cell editor,
 * cursor moves, cancelling a bound row edit, F3 jumps to highlighted cells, and type-ahead search.
 * HandleKeyDown and HandleKeyPress are the entry points. KeyDown tries its handlers in a fixed
 * order and stops at the first one that claims the key. KeyPress feeds characters first to the
 * search and then to the editor. Search state is the typed searchText plus a timer: each search
 * character restarts the timer, and its tick, Escape, any cursor move or a mode change calls
 * ResetSearch to clear the text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.FlexGrid;

//------------------------------------------------------------------------------
// Helper class used by C1FlexGrid to interpret keyboard input
internal class AutoSearchController : IDisposable
{
    //------------------------------------------------------------------
    private bool _disposed;

    /// <summary>
    /// Grid whose keys are handled; its Engine is kept in gridHost, whose CellFocus gets the first
    /// chance at every key down.
    /// </summary>
    internal C1FlexGridBase grid;
    internal GridContext gridHost;
    /// <summary>
    /// None turns type-ahead off; FromTop restarts each typed search at the first non-fixed row;
    /// other modes search from the focused row.
    /// </summary>
    internal AutoSearchEnum searchMode;
    /// <summary>
    /// Seconds without typing before the search text is dropped; the timer interval holds the same
    /// value in milliseconds.
    /// </summary>
    internal double searchDelay;
    internal Timer searchTimer;
    /// <summary>
    /// What Enter does when no editor takes it, and on key up: move down, move across, or nothing
    /// when None, which also makes Enter a non-navigation key.
    /// </summary>
    internal KeyActionEnum enterKeyAction;
    /// <summary>
    /// How Tab moves. None passes Tab on to the form, and MoveAcrossOut moves across until the last
    /// visible cell (the first with Shift) and then passes Tab on.
    /// </summary>
    internal KeyActionEnum navigationAction;
    /// <summary>
    /// Characters typed so far in the current search; empty means no search is active, as
    /// HasSearchText reports.
    /// </summary>
    internal string searchText;
    internal const double DefaultSearchDelay = 1.0;
    /// <summary>
    /// Set while Tab is re-sent to the form through SendKeys, so a Tab that reaches GetTabAction
    /// during that call is not sent again.
    /// </summary>
    private bool IsTabReentrant;

    internal AutoSearchController(C1FlexGridBase grid)
    {
        this.grid = grid;
        gridHost = grid.Engine;
        // The timer must exist before SearchDelay is assigned, since the setter writes its
        // interval; the closing ResetSearch finds the timer off and the text empty, so it changes
        // nothing.
        searchTimer = new Timer();
        searchTimer.Tick += new EventHandler(OnSearchTimerTick);
        enterKeyAction = KeyActionEnum.MoveDown;
        navigationAction = KeyActionEnum.None;
        searchText = String.Empty;
        SearchDelay = DefaultSearchDelay;
        ResetSearch();
    }

    #region Public interface

    ~AutoSearchController()
    {
        // The finalizer passes false, so the timer is left alone on this path.
        Dispose(false);
    }

    #region Dispose
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeated calls return at once; only the explicit Dispose path disposes the timer.
        if (_disposed)
            return;

        if (disposing && searchTimer != null)
            searchTimer.Dispose();

        _disposed = true;
    }
    #endregion Dispose

    internal AutoSearchEnum SearchMode
    {
        get { return searchMode; }
        set
        {
            // Assigning the current mode keeps a search in progress; a different mode drops it.
            if (value != searchMode)
            {
                searchMode = value;
                ResetSearch();
            }
        }
    }
    internal double SearchDelay
    {
        // we support fractional delays for testing purposes only.
        get { return searchDelay; }
        set
        {
            // Zero or negative delays throw. The interval is the delay in milliseconds, truncated:
            // 1.0 gives 1000 and 1.5 gives 1500.
            if (value <= 0) throw new ArgumentOutOfRangeException(RuntimeStrings.Errors.AutoSearchDelayMustBePositive);
            searchDelay = Math.Max(0, value);
            searchTimer.Interval = (int)(searchDelay * 1000);
        }
    }
    #endregion Public interface

    #region Public methods
    internal bool IsNavigationKey(Keys key)
    {
        // Modifier bits are read from the key value and then stripped before the switch, so
        // Shift+Up is judged as Up. Home, End and all other unlisted keys return false.
        var alt = (key & Keys.Alt) != 0;
        var control = (key & Keys.Control) != 0;
        var shift = (key & Keys.Shift) != 0;
        key &= ~(Keys.Shift | Keys.Control | Keys.Alt);

        // process the action-related keys our way
        switch (key)
        {
            case Keys.Tab:
                if (alt || control)
                    return false;
                if (navigationAction == KeyActionEnum.MoveAcrossOut)
                {
                    // With the cursor in a fixed row or column, Tab is not kept by the grid.
                    if (grid.Row < grid.Rows.Fixed || grid.Col < grid.Cols.Fixed)
                        return false;
                    // leave the grid when tabbing out of the first or last cell
                    if (shift
                        ? grid.Row == grid.Rows.GetFirstVisibleIndex() && grid.Col == grid.Cols.GetFirstVisibleIndex()
                        : grid.Row == grid.Rows.GetLastVisibleIndex() && grid.Col == grid.Cols.GetLastVisibleIndex())
                        return false;
                }
                // Reached for MoveDown, MoveAcross, and MoveAcrossOut away from the edge cells;
                // with None, Tab goes to the form.
                return navigationAction != KeyActionEnum.None;
            case Keys.Enter:
                return enterKeyAction != KeyActionEnum.None;
            case Keys.PageUp:
            case Keys.PageDown:
            case Keys.Left:
            case Keys.Up:
            case Keys.Right:
            case Keys.Down:
            case Keys.F2:
            case Keys.F4:
                return true;
        }

        return false;
    }

    // return true if key processed
    internal bool HandleKeyDown(KeyEventArgs e)
    {
        // Order matters: cell focus handling, the keyboard-enabled check, clipboard keys,
        // editor-opening keys, search continuation, row-edit cancel, then cursor moves. The first
        // step that claims the key ends the chain.
        if (gridHost.CellFocus.HandleKeyDown(grid, e)) return true;

        // check important flag
        if (!grid.IsKeyboardEnabled())
            return false;

        // Modifiers come from Control.ModifierKeys, the current keyboard state, rather than from
        // e.
        var shift = (Control.ModifierKeys & Keys.Shift) != 0;
        var ctrl = (Control.ModifierKeys & Keys.Control) != 0;
        var alt = (Control.ModifierKeys & Keys.Alt) != 0;

        if (TryHandleClipboardKey(e.KeyCode, ctrl, shift))
            return true;

        // handled means something only when TryHandleEditorKey returns true; its value is then
        // returned even when false, so F2 on a cell that cannot be edited still ends the chain.
        bool handled;
        if (TryHandleEditorKey(e.KeyCode, alt, out handled))
            return handled;

        // continue the search with the down key
        if (TryContinueSearch(e.KeyCode))
            return true;

        // handle Escape to cancel editing of the bound row
        if (TryCancelRowEdit(e.KeyCode))
            return true;

        // get action
        var act = GetMoveAction(e.KeyCode, ctrl, shift, alt);

        // process action
        if (act != MoveCursorEnum.None)
        {
            // Any cursor move ends the type-ahead search.
            ResetSearch();
            // extend selection with shift arrow keys
            var extend = shift && grid.SelectionManager.SupportsRangeSelection() && e.KeyCode != Keys.Tab;
            // In MultiRange mode a plain move starts over with one range; Ctrl keeps the existing
            // ranges.
            if (grid.SelectionMode == SelectionModeEnum.MultiRange && !extend && !ctrl)
                grid.SelectionManager.ClearMultiRanges();
            grid.MoveSelection(act, extend);

            // Returns true unless PreserveEditMode is on and the editor is finishing an edit; in
            // that case the editor is reopened at the new cell with '\r', and the result of that
            // is returned.
            return !grid.PreserveEditMode || !grid.cellEditor.finishingEdit || TypeIntoEditor('\r');
        }

        // Only F3 does anything here, and the key is still reported as unhandled.
        FindNextHighlighted(e.KeyCode, e.Shift);
        return false;
    }

    // return true if key processed
    internal bool HandleKeyPress(KeyPressEventArgs e)
    {
        if (!grid.IsKeyboardEnabled())
            return false;

        // Escape (27) only clears the search and is consumed.
        if (e.KeyChar == 27)
        {
            ResetSearch();
            return true;
        }

        // if the editor is not open, process the character as text
        if (ProcessSearchChar(e.KeyChar))
            return true;

        // if the editor is open give it a chance to process keys
        if (TypeIntoEditor(e.KeyChar))
            return true;

        // process enter key if editor closed
        if (e.KeyChar == '\r')
        {
            // Enter gets here only when TypeIntoEditor declined it, meaning no editor is open and
            // editing could not start; with None it stays unprocessed.
            switch (enterKeyAction)
            {
                case KeyActionEnum.MoveDown:
                    grid.MoveSelection(MoveCursorEnum.CellDown, false);
                    return true;
                case KeyActionEnum.MoveAcross:
                case KeyActionEnum.MoveAcrossOut:
                    grid.MoveSelection(MoveCursorEnum.CellNext, false);
                    return true;
            }
        }

        // unprocessed key
        return false;
    }

    internal bool HasSearchText()
    {
        return searchText.Length > 0;
    }
    internal bool ProcessSearchChar(char c)
    {
        // Adds c to the search text and selects the next row in the focus column whose text
        // matches. Down sends '\0' to find the next match without adding a character. Returns true
        // when the character was consumed.
        var pos = grid.SelectionManager.GetFocusPoint();

        // Control characters other than '\0' end the search and are left for the editor or the
        // Enter handling.
        if (searchMode == AutoSearchEnum.None || (c > (char)0 && c < ' '))
        {
            ResetSearch();
            return false;
        }

        // A first space on an editable checkbox cell is left alone, so it can toggle the box
        // rather than start a search.
        if (c == ' ' && !HasSearchText() && grid.AllowEditing && grid.cellEditor.GetEditorKind(pos.Y, pos.X) == CellEditState.Checkbox)
        {
            return false;
        }

        if (!HasSearchText() && c > ' ')
            ResetSearch();

        // Restarting the timer on every character means the text is dropped only after SearchDelay
        // seconds with no typing.
        searchTimer.Stop();
        searchTimer.Start();

        // process this key
        if (c > ' ' || (c == ' ' && searchText.Length > 0))
            searchText += c;

        // find row and select
        var start = pos.Y;
        // Example with the focus on row 5: a first character 'a' searches from row 6, so the
        // current row is not matched again, while 'ab' searches from row 5, so the row stays
        // selected as the text grows. Down ('\0') always starts past the current row. In FromTop
        // mode, typed characters restart at the first non-fixed row.
        if (searchText.Length == 1 || c == '\0')
            start++;
        if (searchMode == AutoSearchEnum.FromTop && c != '\0')
            start = grid.Rows.Fixed;
        var rw = grid.FindRow(searchText, start, pos.X, false, false, true, false);
        // hidden rows (filtered out, collapsed) are passed by; back at the first match none is visible
        var first = rw;
        while (rw >= 0 && !grid.Rows[rw].IsVisible)
        {
            rw = grid.FindRow(searchText, rw + 1, pos.X, false, false, true, false);
            if (rw == first)
                rw = -1;
        }
        if (rw >= 0)
        {
            grid.Select(rw, pos.X, true);
            return true;
        }

        // no text found: restart search or close
        if (c == ' ')
            return false;
        // With no match, a longer text is dropped and the search retried with just this character:
        // 'x' after 'ab' finds nothing for 'abx' and then searches 'x' alone. The retry has length
        // 1, so it cannot recurse again.
        if (c > ' ' && searchText.Length > 1)
        {
            searchText = string.Empty;
            return ProcessSearchChar(c);
        }
        // A single character or '\0' with no match ends the search but still consumes the key.
        ResetSearch();
        return true;
    }

    internal void ResetSearch()
    {
        // Stops the timer. The focus cell is invalidated only when there was text to clear, and
        // only if a SelectionManager exists.
        if (searchTimer.Enabled)
            searchTimer.Enabled = false;
        if (HasSearchText() && grid.SelectionManager != null)
        {
            searchText = string.Empty;
            grid.InvalidatePoint(grid.SelectionManager.GetFocusPoint());
        }
    }

    // process keys when the editor is visible, return true if processed
    internal bool TypeIntoEditor(char key)
    {
        // With an editor open, the key is forwarded to it and true is returned; otherwise editing
        // of the focus cell starts with key as its first character. '\r' and '\n' pass this
        // control-character filter, and F2 uses '\n' to open the editor.
        if (key < ' ' && key != '\r' && key != '\n')
            return false;

        // ideographic space
        if (key == '\u3000')
            return false;
        // process char in editor
        var ctl = grid.Editor;
        if (ctl != null)
        {
            if (key != (char)0)
            {
                var tb = ctl as GridEditorTextBox;
                // Text box and combo box editors get the character as window message 0x102 through
                // their own send methods.
                if (tb != null)
                    tb.SendMessageWithValue(0x102, key);
                var editor = ctl as GridEditorComboBox;
                if (editor != null)
                    editor.SendWindowMessage(0x102, key);

                // The control may not have handled the event, so pass the character as a string
                if (tb == null && editor == null)
                {
                    // Other editors get the character appended to their Text; exceptions from that
                    // are swallowed.
                    try
                    {
                        ctl.Text += key;
                    }
                    catch { } // Catch and forget (Alt gr key)
                }
            }
            // With an editor open, the key counts as processed whatever happened above.
            return true;
        }

        // (re)start editing with this character
        if (!grid.AllowEditing || !grid.IsKeyboardEnabled())
            return false;
        var sel = grid.SelectionManager.GetFocusPoint();
        // Negative coordinates mean there is no focus cell to edit.
        if (sel.X < 0 || sel.Y < 0)
            return false;

        // no editable column or row
        if (!grid.Cols[sel.X].AllowEditing || !grid.Rows[sel.Y].AllowEditing)
            return false;
        // don't start editing on non-visible cells
        if (!grid.Cols[sel.X].IsVisible || !grid.Rows[sel.Y].IsVisible)
            return false;

        // assume we want to replace contents
        ResetSearch();
        grid.StartEditing(sel.Y, sel.X, key, false);
        return true;
    }

    // handle key down when editor is visible
    internal void HandleKeyUp(KeyEventArgs e)
    {
        // On key up, Return moves the cursor according to enterKeyAction, with Shift reversing the
        // direction, and does nothing for None. Every other key goes through the full
        // HandleKeyDown chain.
        if (e.KeyCode == Keys.Return)
        {
            switch (enterKeyAction)
            {
                case KeyActionEnum.MoveDown:
                    grid.MoveSelection(e.Shift ? MoveCursorEnum.CellUp : MoveCursorEnum.CellDown, false);
                    break;
                case KeyActionEnum.MoveAcross:
                case KeyActionEnum.MoveAcrossOut:
                    grid.MoveSelection(e.Shift ? MoveCursorEnum.CellPrev : MoveCursorEnum.CellNext, false);
                    break;
            }
            return;
        }

        HandleKeyDown(e);
    }
    #endregion Public methods

    #region Implementation

    // clipboard shortcuts
    private bool TryHandleClipboardKey(Keys key, bool ctrl, bool shift)
    {
        // Active only with AutoClipboard. Ctrl+C or Ctrl+Insert copies, Ctrl+X or Shift+Delete
        // cuts, and Ctrl+V or Shift+Insert pastes; a paste key is consumed even when editing is
        // not allowed.
        if (grid.AutoClipboard)
        {
            if (ctrl && (key == Keys.C || key == Keys.Insert))
            {
                grid.Copy();
                return true;
            }
            // && binds tighter than ||, so this reads (Ctrl and X) or (Shift and Delete).
            if (ctrl && key == Keys.X || shift && key == Keys.Delete)
            {
                grid.Cut();
                return true;
            }
            if (ctrl && key == Keys.V || shift && key == Keys.Insert)
            {
                // only if allowed
                if (grid.AllowEditing)
                    grid.Paste();
                return true;
            }
            if (!ctrl && !shift && key == Keys.Delete)
            {
                var selection = grid.Selection;
                // Plain Delete clears the selection only when editing is allowed and its top-left
                // cell has no checkbox; the key is consumed either way.
                if (grid.AllowEditing && selection.IsValid && grid.GetCellCheck(selection.TopRow, selection.LeftCol) == CheckEnum.None)
                    grid.Selection.ClearAll();
                return true;
            }
        }
        return false;
    }

    // keys that open the cell editor
    private bool TryHandleEditorKey(Keys key, bool alt, out bool handled)
    {
        // Returns true when the key belongs to this step, and handled then gives the result for
        // HandleKeyDown. F2 always tries to open the editor. F4 with no modifiers, or Alt+Down,
        // opens it only on drop-down and date cells; on other cells these keys fall through to the
        // later steps.
        if (key == Keys.F2)
        {
            handled = TypeIntoEditor('\n');
            return true;
        }
        if (Control.ModifierKeys == Keys.None && key == Keys.F4 || alt && key == Keys.Down)
        {
            var row = grid.Row;
            var col = grid.Col;
            var state = grid.cellEditor.GetEditorKind(row, col);
            if (state == CellEditState.DropDown || state == CellEditState.DateTime || state == CellEditState.DateTimeEdit)
            {
                handled = TypeIntoEditor('\n');
                return true;
            }
        }
        if (key == Keys.ProcessKey)  // AltGr key (in ascii tables) -or- IME key (in chinese windows)
        {
            if (grid.Editor == null)
            {
                // A negative GetKeyState result means that key is currently down; the editor then
                // starts with a space, otherwise with '\r'.
                bool kd = C1.Util.Win.Win32.GetKeyState(32) < 0;
                TypeIntoEditor(kd ? ' ' : '\r');
            }
            // ProcessKey is consumed whether or not an editor was started.
            handled = true;
            return true;
        }
        handled = false;
        return false;
    }

    private bool TryContinueSearch(Keys key)
    {
        // During an active search, Down looks for the next match instead of moving the cursor.
        // When nothing matches, ProcessSearchChar ends the search but still returns true, so the
        // cursor stays put.
        return key == Keys.Down && HasSearchText() && ProcessSearchChar('\0');
    }

    private bool TryCancelRowEdit(Keys key)
    {
        // Escape on a bound grid cancels pending edits on the current row's item when it
        // implements IEditableObject, then invalidates that row. Otherwise Escape falls through,
        // and GetMoveAction gives it no move.
        if (key == Keys.Escape && grid.DataSource != null && grid.Row > -1)
        {
            var item = grid.Rows[grid.Row].DataSource as IEditableObject;
            if (item != null)
            {
                item.CancelEdit();
                grid.Invalidate(grid.Row, -1);
                return true;
            }
        }
        return false;
    }

    private MoveCursorEnum GetMoveAction(Keys key, bool ctrl, bool shift, bool alt)
    {
        // Maps a key to a cursor move. In right-to-left layout Left and Right swap, so Right gives
        // CellLeft and Ctrl+Right gives CellHome. Ctrl turns Up and Down into top and bottom, and
        // Home and End into top and bottom. Back and unlisted keys give None.
        var act = MoveCursorEnum.None;
        var rightToLeft = grid.IsRightToLeftLayout;
        switch (key)
        {
            case Keys.Tab:
                act = GetTabAction(ctrl, shift, alt);
                break;
            case Keys.Down:
                act = ctrl ? MoveCursorEnum.CellBottom : MoveCursorEnum.CellDown;
                break;
            case Keys.PageDown:
                act = MoveCursorEnum.PageDown;
                break;
            case Keys.Up:
                act = ctrl ? MoveCursorEnum.CellTop : MoveCursorEnum.CellUp;
                break;
            case Keys.PageUp:
                act = MoveCursorEnum.PageUp;
                break;
            case Keys.Right:
                if (rightToLeft) act = ctrl ? MoveCursorEnum.CellHome : MoveCursorEnum.CellLeft;
                else act = ctrl ? MoveCursorEnum.CellEnd : MoveCursorEnum.CellRight;
                break;
            case Keys.Left:
                if (rightToLeft) act = ctrl ? MoveCursorEnum.CellEnd : MoveCursorEnum.CellRight;
                else act = ctrl ? MoveCursorEnum.CellHome : MoveCursorEnum.CellLeft;
                break;
            case Keys.Home:
                act = ctrl ? MoveCursorEnum.CellTop : MoveCursorEnum.CellHome;
                break;
            case Keys.End:
                act = ctrl ? MoveCursorEnum.CellBottom : MoveCursorEnum.CellEnd;
                break;
            case Keys.Back:
                break;
        }
        return act;
    }

    // move sel
    private MoveCursorEnum GetTabAction(bool ctrl, bool shift, bool alt)
    {
        // This has a side effect: when Tab should leave the grid, it is re-sent to the form and
        // None is returned.
        var act = MoveCursorEnum.None;
        var passToForm = navigationAction == KeyActionEnum.None;
        switch (navigationAction)
        {
            case KeyActionEnum.MoveDown:
                act = shift ? MoveCursorEnum.CellUp : MoveCursorEnum.CellDown;
                break;
            case KeyActionEnum.MoveAcross:
                act = shift ? MoveCursorEnum.CellPrev : MoveCursorEnum.CellNext;
                break;
            case KeyActionEnum.MoveAcrossOut:
                // At the last visible cell (the first with Shift), Tab does not wrap around but
                // leaves the grid.
                var atEdge = shift
                    ? grid.Row == grid.Rows.GetFirstVisibleIndex() && grid.Col == grid.Cols.GetFirstVisibleIndex()
                    : grid.Row == grid.Rows.GetLastVisibleIndex() && grid.Col == grid.Cols.GetLastVisibleIndex();
                if (!atEdge)
                    act = shift ? MoveCursorEnum.CellPrev : MoveCursorEnum.CellNext;
                else
                    passToForm = true;
                break;
        }

        // pass tab to form, but not ctrl/alt-tab
        if (passToForm && grid.Focused && Application.MessageLoop && !ctrl && !alt && !IsTabReentrant)
        {
            // The flag brackets SendWait, so a Tab that reaches this code during the call is not
            // sent again.
            IsTabReentrant = true;
            SendKeys.SendWait("{tab}");
            IsTabReentrant = false;
        }
        return act;
    }

    // F3 goes to next highlighted cell
    private void FindNextHighlighted(Keys key, bool shift)
    {
        // F3 steps through cells row by row from the current cell (Shift+F3 backwards), wrapping
        // between the last cell and the first non-fixed one. It moves to the first cell whose
        // display text has highlight ranges. Example with one fixed row and column on a 4x4 grid:
        // forward from (1,3) goes to (2,1), and from (3,3) it wraps to (1,1). The loop stops after
        // a full circle, so the starting cell itself is never tested.
        if (key == Keys.F3 && grid._highlightSearch != null)
        {
            // A cursor in the fixed area, or at -1, is clamped to the first non-fixed row or
            // column; positions past the last row or column stop the search.
            var row = Math.Max(grid.Row, grid.Rows.Fixed);
            var col = Math.Max(grid.Col, grid.Cols.Fixed);
            if (row >= grid.Rows.Count || col >= grid.Cols.Count)
                return;
            var nextr = row;
            var nextc = col;
            if (!shift)
            {
                if (nextc == grid.Cols.Count - 1 && nextr == grid.Rows.Count - 1)
                {
                    nextr = grid.Rows.Fixed;
                    nextc = grid.Cols.Fixed;
                }
                else if (nextc == grid.Cols.Count - 1)
                {
                    nextr++;
                    nextc = grid.Cols.Fixed;
                }
                else
                {
                    nextc++;
                }
            }
            else
            {
                if (nextc == grid.Cols.Fixed && nextr == grid.Rows.Fixed)
                {
                    nextr = grid.Rows.Count - 1;
                    nextc = grid.Cols.Count - 1;
                }
                else if (nextc == grid.Cols.Fixed)
                {
                    nextr--;
                    nextc = grid.Cols.Count - 1;
                }
                else
                {
                    nextc--;
                }
            }
            // loop until found or back to current
            while (nextr != row || nextc != col)
            {
                var txt = grid.GetDataDisplay(nextr, nextc);
                // a search limited to visible rows or columns passes the hidden ones by
                if ((!grid.searchVisibleRowsOnly || grid.Rows[nextr].IsVisible) && (!grid.searchVisibleColumnsOnly || grid.Cols[nextc].IsVisible) && grid.FindHighlightRanges(txt, nextr, nextc).Count > 0)
                {
                    grid.Row = nextr;
                    grid.Col = nextc;
                    grid.ShowCell(nextr, nextc);
                    return;
                }
                // Advances one cell with the same stepping and wrapping used before the loop.
                if (!shift)
                {
                    if (nextc == grid.Cols.Count - 1 && nextr == grid.Rows.Count - 1)
                    {
                        nextr = grid.Rows.Fixed;
                        nextc = grid.Cols.Fixed;
                    }
                    else if (nextc == grid.Cols.Count - 1)
                    {
                        nextr++;
                        nextc = grid.Cols.Fixed;
                    }
                    else
                    {
                        nextc++;
                    }
                }
                else
                {
                    if (nextc == grid.Cols.Fixed && nextr == grid.Rows.Fixed)
                    {
                        nextr = grid.Rows.Count - 1;
                        nextc = grid.Cols.Count - 1;
                    }
                    else if (nextc == grid.Cols.Fixed)
                    {
                        nextr--;
                        nextc = grid.Cols.Count - 1;
                    }
                    else
                    {
                        nextc--;
                    }
                }
            }
        }
    }

    internal void OnSearchTimerTick(object sender, EventArgs e)
    {
        // Fires SearchDelay seconds after the last search character and ends the search.
        ResetSearch();
    }
    #endregion Implementation
}
//------------------------------------------------------------------------------
