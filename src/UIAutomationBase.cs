/*
 * Exposes a FlexGrid to UI Automation as a tree with three levels: CellProviderSource is the root
 * for the whole grid, RowProvider is the element for each row, and each row has one
 * FlexGridCellProvider per column. TreeCellProvider is an outline button that sits under a cell.
 * Row, cell and button elements are built fresh on every request and are identified only by row
 * and column index. The only state kept between calls is the previous selection and focus
 * position. The grid's owner must call RaiseFocusChanged and RaiseSelectionChanged when the grid
 * changes, because those methods compare the new state with the stored state to decide which
 * events to raise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using C1.Win.Accessibility;
using C1.Win.FlexGrid;

/// <summary>
/// Root fragment for the grid. It answers the Grid, Table and Selection patterns itself and builds
/// row and cell elements on demand from indices into the grid's Rows and Cols.
/// </summary>
internal class CellProviderSource : IRawElementProviderFragmentRoot, ITableProvider, IGridProvider, ISelectionProvider
{
    private C1FlexGridBase _fg;
    /// <summary>
    /// Cells selected when events were last raised. RaiseSelectionChanged compares against this
    /// list to work out which cells were added or removed, and then replaces it.
    /// </summary>
    List<FlexGridCellProvider> _uiaSelectionOld = new List<FlexGridCellProvider>();
    /// <summary>
    /// Row index is held in X and column index in Y. RaiseFocusChanged compares against this so
    /// that repeated reports of the same cell raise no event.
    /// </summary>
    internal Point FocusPosition;

    public CellProviderSource(C1FlexGridBase fg)
    {
        _fg = fg;
        // Takes the starting selection as the baseline, so the first RaiseSelectionChanged reports
        // only real changes and not every cell already selected.
        _uiaSelectionOld = GetCurrentGridCellSelection(); // store initial selection
        FocusPosition = new Point(fg.Row, fg.Col);
    }

    /// <summary>
    /// The root serves all three of its patterns itself; every other pattern id gets null.
    /// </summary>
    object IRawElementProviderSimple.GetPatternProvider(int patternId)
    {
        if (patternId == GridPatternIdentifiers.Pattern.Id 
            || patternId == TablePatternIdentifiers.Pattern.Id 
            || patternId == SelectionPatternIdentifiers.Pattern.Id)
            return this;

        return null;

    }

    /// <summary>
    /// Retrieves properties that are exposed to UI Automation clients.
    /// </summary>
    /// <returns>
    /// The property of information.
    /// </returns>
    /// <param name="propertyId">The identifier of a Microsoft UI Automation property.</param>
    object IRawElementProviderSimple.GetPropertyValue(int propertyId)
    {
        // A null return means the property is not supplied here, so UI Automation can use what the
        // host window provider reports.
        if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
            return Name;

        if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
            return _fg?.GetType()?.ToString() ?? string.Empty;

        if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
            return ControlType.Table.Id;

        if (propertyId == AutomationElementIdentifiers.IsControlElementProperty.Id)
            return true;

        if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
            return _fg?.Enabled ?? false;

        if (propertyId == AutomationElementIdentifiers.HasKeyboardFocusProperty.Id)
            return false;

        if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
            return _fg?.CanFocus ?? false;

        if (propertyId == AutomationElementIdentifiers.IsGridPatternAvailableProperty.Id || propertyId == AutomationElementIdentifiers.IsTablePatternAvailableProperty.Id || propertyId == AutomationElementIdentifiers.IsSelectionPatternAvailableProperty.Id)
            return true; 

        if (propertyId == SelectionPatternIdentifiers.IsSelectionRequiredProperty.Id)
            return IsSelectionRequired;

        if (propertyId == SelectionPatternIdentifiers.CanSelectMultipleProperty.Id)
            return CanSelectMultiple;

        return null;
    }

    /// <summary>
    /// When implemented by a class, retrieves a set of flags that specify the characteristics of the provider.
    /// </summary>
    /// <returns>
    /// Bitfield containing one or more of the 
    /// <see cref="T:System.Windows.Automation.Provider.ProviderOptions"/> characteristics of the provider.
    /// </returns>
    ProviderOptions IRawElementProviderSimple.ProviderOptions => ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading;

    /// <summary>
    /// The grid's window handle supplies the host provider, which ties this fragment tree to the
    /// real control. With no grid there is no host.
    /// </summary>
    IRawElementProviderSimple IRawElementProviderSimple.HostRawElementProvider
    {
        get
        {
            if (_fg == null)
                return null;

            return AutomationInteropProvider.HostProviderFromHandle(_fg.Handle);
        }
    }

    /// <summary>
    /// The root is only navigated downward, to its first and last row. Any other direction gets
    /// null, and when there are no rows both children are null as well.
    /// </summary>
    IRawElementProviderFragment  IRawElementProviderFragment.Navigate(NavigateDirection direction)
    {
        switch (direction)
        {
            case NavigateDirection.FirstChild: return Row0;
            case NavigateDirection.LastChild: return RowLast;
        }

        return null;
    }

    int[] IRawElementProviderFragment.GetRuntimeId()
    {
        return null;
    }

    /// <summary>
    /// Returns one row element per grid row, fixed rows included.
    /// </summary>
    IRawElementProviderSimple[] IRawElementProviderFragment.GetEmbeddedFragmentRoots()
    {
        var rows = _fg?.Rows;
        if (rows == null)
            return null;

        var roots = new IRawElementProviderSimple[rows.Count];
        for (int i = 0; i < rows.Count; i++)
            roots[i] = GetRowProvider(i);

        return roots;
    }

    void IRawElementProviderFragment.SetFocus()
    {
        if (_fg == null)
            return;

        _fg.Focus();
    }

    /// <summary>
    /// Bounds is in the parent's coordinates, so the parent converts it to screen coordinates. A
    /// grid with no parent gets an empty rectangle.
    /// </summary>
    Rect IRawElementProviderFragment.BoundingRectangle
    {
        get
        {
            var grid = _fg;
            if (grid == null)
                return Rect.Empty;

            var parent = grid.Parent;
            if (parent == null)
                return Rect.Empty;

            var rect = parent.RectangleToScreen(grid.Bounds);

            return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }

    IRawElementProviderFragmentRoot IRawElementProviderFragment.FragmentRoot
    {
        get
        {
            return this;
        }
    }
    /// <summary>
    /// Hit test that scans the rows in order and stops at the first row whose screen rectangle
    /// holds the point. It then asks that row for a cell and falls back to the row itself when no
    /// cell matches. Each step builds new providers, so the cost grows with the number of rows.
    /// </summary>
    IRawElementProviderFragment IRawElementProviderFragmentRoot.ElementProviderFromPoint(double x, double y)
    {
        var rows = _fg?.Rows;
        if (rows == null)
            return null;

        for (int i = 0; i < rows.Count; i++)
        {
            IRawElementProviderFragmentRoot row = GetRowProvider(i);
            if (row != null)
            {
                if (((IRawElementProviderFragment)row).BoundingRectangle.Contains(x, y))
                {
                    var cell = row.ElementProviderFromPoint(x, y);
                    if (cell != null)
                        return cell;
                    return row;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Reports the grid's current cell, but only while the grid has keyboard focus.
    /// </summary>
    IRawElementProviderFragment IRawElementProviderFragmentRoot.GetFocus()
    {
        return GetCurrentFocus();
    }

    /// <summary>
    /// Both counts include fixed rows and columns, so they match the indices taken by GetItem and
    /// GetCellProvider.
    /// </summary>
    int IGridProvider.RowCount => GetRowCount();
    int IGridProvider.ColumnCount => GetColumnCount();

    /// <summary>
    /// Out-of-range indices give null through the range checks in GetRowProvider and
    /// RowProvider.GetCellProvider.
    /// </summary>
    IRawElementProviderSimple IGridProvider.GetItem(int row, int column)
    {
        return GetCellProvider(row, column);
    }

    /// <summary>
    /// Returns the fixed columns of every row in row-major order, at index row * fixedCols + col.
    /// With 3 rows and 2 fixed columns that gives 6 entries, and row 1, column 0 sits at index 2.
    /// Null, not an empty array, is returned when there are no rows or no fixed columns.
    /// </summary>
    IRawElementProviderSimple[] ITableProvider.GetRowHeaders()
    {
        int rowCount = GetRowCount();
        if (rowCount == 0)
            return null;

        var cols = _fg?.Cols;
        if (cols == null)
            return null;

        int fixedCols = cols.Fixed;
        if (fixedCols == 0)
            return null;

        var ret = new IRawElementProviderSimple[rowCount * fixedCols];
        for (int row = 0; row < rowCount; row++)
        {
            for (int col = 0; col < fixedCols; col++)
                ret[row * fixedCols + col] = GetCellProvider(row, col);
        }
        return ret;
    }

    /// <summary>
    /// Grouped by column, at index col * fixedRows + row. With 4 columns and 1 fixed row that gives 4
    /// entries. Null is returned when there are no columns or no fixed rows.
    /// </summary>
    IRawElementProviderSimple[] ITableProvider.GetColumnHeaders()
    {
        int colCount = GetColumnCount();
        if (colCount == 0)
            return null;

        var rows = _fg?.Rows;
        if (rows == null)
            return null;

        int fixedRows = rows.Fixed;
        if (fixedRows == 0)
            return null;

        var ret = new IRawElementProviderSimple[colCount * fixedRows];
        for (int col = 0; col < colCount; col++)
        {
            for (int row = 0; row < fixedRows; row++)
                ret[col * fixedRows + row] = GetCellProvider(row, col);
        }
        return ret;
    }

    RowOrColumnMajor ITableProvider.RowOrColumnMajor { get { return RowOrColumnMajor.RowMajor; } }

    internal C1FlexGridBase Grid => _fg;
    /// <summary>
    /// Falls back to "FlexGrid" when there is no grid or its AccessibleName is null or empty.
    /// </summary>
    private string Name
    {
        get
        {
            var grid = _fg;
            if (grid == null)
                return "FlexGrid";

            var name = grid.AccessibleName;
            if (string.IsNullOrEmpty(name))
                return "FlexGrid";

            return name;
        }
    }

    public bool CanSelectMultiple => true;

    public bool IsSelectionRequired => false;


    // IGridProvider

    private int GetColumnCount()
    {
        var cols = _fg?.Cols;
        if (cols == null)
            return 0;

        return cols.Count;
    }

    private int GetRowCount()
    {
        var rows = _fg?.Rows;
        if (rows == null)
            return 0;

        return rows.Count;
    }

    /// <summary>
    /// Returns null for a negative index or one at or beyond Rows.Count. Every call creates a new
    /// instance, so callers must compare rows by index, not by reference.
    /// </summary>
    internal RowProvider GetRowProvider(int row)
    {
        var rows = _fg?.Rows;
        if (rows == null)
            return null;

        if (row < 0 || rows.Count <= row)
            return null;

        return new RowProvider(this, row);
    }

    private RowProvider Row0 { get { return GetRowProvider(0); } }
    /// <summary>
    /// With zero rows this asks for index -1, which the range check turns into null.
    /// </summary>
    private RowProvider RowLast { get { return GetRowProvider(GetRowCount() - 1); } }

    internal FlexGridCellProvider GetCellProvider(int row, int col)
    {
        var rowEle = GetRowProvider(row);
        if (rowEle == null)
            return null;

        return rowEle.GetCellProvider(col);
    }

    /// <summary>
    /// Raises a focus event only when both indices are non-negative and differ from the stored
    /// position, but always stores the new position. For example, with (2,3) stored, a call with
    /// (2,3) raises nothing and a call with (2,4) raises for that cell. A call with (-1,0) raises
    /// nothing but is stored, so a later call with (2,4) raises again.
    /// </summary>
    internal void RaiseFocusChanged(int row, int col)
    {
        if(row >= 0 && col >= 0)
        {
            if (FocusPosition.X != row || FocusPosition.Y != col)
            {
                UiAutomationExt.RaiseUiaEvent(GetCellProvider(row, col), AutomationElementIdentifiers.AutomationFocusChangedEvent, null);
            }
        }

        FocusPosition = new Point(row, col);
    }

    /// <summary>
    /// When exactly one cell is selected, only ElementSelected is raised on it. Otherwise the new
    /// and old lists are compared in both directions. For example, going from {(1,1)} to
    /// {(1,1),(1,2)} raises AddedToSelection for (1,2) and raises no removal. In every case the new
    /// list becomes the baseline.
    /// </summary>
    internal void RaiseSelectionChanged()
    {
        var uiaSelectionNew = GetCurrentGridCellSelection();

        if (uiaSelectionNew.Count == 1)
        {
            uiaSelectionNew[0].RaiseAutomationEvent(SelectionItemPatternIdentifiers.ElementSelectedEvent);
        }
        else
        {
            // Added events come first, for cells in the new list that are absent from the old one;
            // removed events follow, for the reverse.
            UpdateSelectionCore(uiaSelectionNew, _uiaSelectionOld, SelectionItemPatternIdentifiers.ElementAddedToSelectionEvent);
            UpdateSelectionCore(_uiaSelectionOld, uiaSelectionNew, SelectionItemPatternIdentifiers.ElementRemovedFromSelectionEvent);
        }
        _uiaSelectionOld = uiaSelectionNew;
    }

    /// <summary>
    /// Cells are matched by row and column index rather than by reference, because each call
    /// creates new cell providers. Every item in a is checked against all of b.
    /// </summary>
    private void UpdateSelectionCore(List<FlexGridCellProvider> a, List<FlexGridCellProvider> b, AutomationEvent eventId)
    {
        foreach (var selItem in a)
        {
            // if selItem is not contained in second list, raise UIA event
            if (b.Where(x => x.RowIndex == selItem.RowIndex && x.ColumnIndex == selItem.ColumnIndex).Count() == 0)
                selItem.RaiseAutomationEvent(eventId);
        }            
    }

    private FlexGridCellProvider GetCurrentGridCell()
    {
        if (_fg == null)
            return null;
        return GetCellProvider(_fg.Row, _fg.Col);
    }

    /// <summary>
    /// Null when the grid is missing or not focused, so clients see no focused cell while focus is
    /// elsewhere.
    /// </summary>
    private FlexGridCellProvider GetCurrentFocus()
    {
        var f = _fg;
        if (f == null)
            return null;
        if (!f.Focused)
            return null;

        return GetCurrentGridCell();
    }

    // ISelectionProvider Methods
    public IRawElementProviderSimple[] GetSelection()
    {
        if (_fg == null)
            return null;
        if (!_fg.Enabled)
            throw new ElementNotEnabledException();

        return GetCurrentGridCellSelection().ToArray();
    }

    /// <summary>
    /// Expands each valid range cell by cell, with both ends included. A range over rows 1–2 and
    /// columns 0–1 gives (1,0), (1,1), (2,0) and (2,1). Ranges are not merged, so a cell covered by
    /// two ranges appears twice.
    /// </summary>
    private List<FlexGridCellProvider> GetCurrentGridCellSelection()
    {
        if (_fg == null)
            return null;

        var ret = new List<FlexGridCellProvider>();
        foreach (var cr in _fg.GetCellRanges())
        {
            if (cr.IsValid)
            {
                for (int r = cr.StartRow; r <= cr.EndRow; r++)
                {
                    for (int c = cr.StartCol; c <= cr.EndCol; c++)
                    {
                        ret.Add(GetCellProvider(r, c));
                    }
                }
            }
        }
        return ret;
    }


}
/// <summary>
/// Element for one grid row. It holds only its root and row index, and the grid is reached through
/// the root each time it is needed.
/// </summary>
internal class RowProvider : IRawElementProviderFragmentRoot
{
    private CellProviderSource _root;
    private int _row;

    internal RowProvider(CellProviderSource root, int row)
    {
        _root = root;
        _row = row;
    }

    object IRawElementProviderSimple.GetPatternProvider(int patternId)
    {
        return null;
    }

    object IRawElementProviderSimple.GetPropertyValue(int propertyId)
    {
        if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
            return Name;
        // The class name comes from the type of the row object stored at this index.
        if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
        { 
            var rows = Grid?.Rows;
            if(rows == null)
                return string.Empty;

            return rows[_row].GetType().ToString();
        }
        if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
            return ControlType.Custom.Id;
        if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
            return Grid?.Enabled ?? false;

        return null;
    }

    ProviderOptions IRawElementProviderSimple.ProviderOptions => ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading;

    /// <summary>
    /// A row has no window of its own, so it has no host provider and sits under the root's host.
    /// </summary>
    IRawElementProviderSimple IRawElementProviderSimple.HostRawElementProvider
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Siblings are the rows at index -1 and +1. Past the first or last row the root's range check
    /// returns null, which ends the navigation.
    /// </summary>
    IRawElementProviderFragment IRawElementProviderFragment.Navigate(NavigateDirection direction)
    {
        switch (direction)
        {
            case NavigateDirection.Parent: return _root;
            case NavigateDirection.PreviousSibling: return PreviousSibling;
            case NavigateDirection.NextSibling: return NextSibling;
            case NavigateDirection.FirstChild: return Cell0;
            case NavigateDirection.LastChild: return CellLast;
        }

        return null;
    }

    /// <summary>
    /// The leading 3 is the value of AutomationInteropProvider.AppendRuntimeId, which tells UI
    /// Automation to append the row index to the fragment root's runtime id.
    /// </summary>
    int[] IRawElementProviderFragment.GetRuntimeId()
    {
        // https://stackoverflow.com/questions/15817126/what-should-a-custom-raw-element-providers-getruntimeid-method-return
        return new int[]
        {
            3, // requires a constant 3
            _row
        };
    }

    /// <summary>
    /// Returns one cell element per column, fixed columns included.
    /// </summary>
    IRawElementProviderSimple[] IRawElementProviderFragment.GetEmbeddedFragmentRoots()
    {
        var cols = Grid?.Cols;
        if (cols == null)
            return null;

        var roots = new IRawElementProviderSimple[cols.Count];
        for (int i = 0; i < cols.Count; i++)
            roots[i] = GetCellProvider(i);

        return roots;
    }

    /// <summary>
    /// Focuses the grid and moves its current row here, leaving the current column as it was.
    /// </summary>
    void IRawElementProviderFragment.SetFocus()
    {
        var fg = Grid;
        if (fg == null)
            return;

        fg.Focus();

        if (fg.Row != _row)
            fg.Row = _row;
    }

    /// <summary>
    /// Spans from the grid's left edge to the right edge of the last column, in grid client
    /// coordinates converted to screen.
    /// </summary>
    Rect IRawElementProviderFragment.BoundingRectangle
    {
        get
        {
            var fg = Grid;
            if (fg == null)
                return Rect.Empty;

            var cols = fg.Cols;
            if (cols == null)
                return Rect.Empty;

            var rct = fg.GetCellRectDisplay(_row, cols.Count - 1);
            // Width must take Right before X is set to 0, because Right is X plus Width. With a
            // last cell at X 300 and width 80, Width becomes 380 and X becomes 0.
            rct.Width = rct.Right; // note: First Row Cell is always row header therefore width spans entire row
            rct.X = 0;
            var rect = fg.RectangleToScreen(rct);

            return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }

    IRawElementProviderFragmentRoot IRawElementProviderFragment.FragmentRoot
    {
        get
        {
            return _root;
        }
    }

    /// <summary>
    /// Scans the columns for the first cell whose rectangle holds the point. It returns a deeper
    /// element when that cell has one, and otherwise the cell itself.
    /// </summary>
    IRawElementProviderFragment IRawElementProviderFragmentRoot.ElementProviderFromPoint(double x, double y)
    {
        var cols = Grid?.Cols;
        if (cols == null)
            return null;

        for (int i = 0; i < cols.Count; i++)
        {
            IRawElementProviderFragmentRoot col = GetCellProvider(i);
            if (col != null)
            {
                if (((IRawElementProviderFragment)col).BoundingRectangle.Contains(x, y))
                {
                    var cell = col.ElementProviderFromPoint(x, y);
                    if (cell != null)
                        return cell;
                    return col;
                }
            }
        }

        return null;
    }

    IRawElementProviderFragment IRawElementProviderFragmentRoot.GetFocus()
    {
        return GetCurrentFocus();
    }

    internal C1FlexGridBase Grid => _root?.Grid;
    internal CellProviderSource Provider => _root;
    /// <summary>
    /// The number is the grid row index, which counts fixed rows.
    /// </summary>
    private string Name
    {
        get
        {
            return "Row " + _row;
        }
    }

    private RowProvider PreviousSibling
    {
        get { return _root?.GetRowProvider(_row - 1); }
    }

    private RowProvider NextSibling
    {
        get { return _root?.GetRowProvider(_row + 1); }
    }

    private int GetColumnCount()
    {
        var cols = Grid?.Cols;
        if (cols == null)
            return 0;
        return cols.Count;
    }

    /// <summary>
    /// Returns null for a negative column or one at or beyond Cols.Count; otherwise it returns a
    /// new cell for this row.
    /// </summary>
    internal FlexGridCellProvider GetCellProvider(int col)
    {
        var cols = Grid?.Cols;
        if (cols == null)
            return null;

        if(col < 0 || cols.Count <= col)
            return null;

        return new FlexGridCellProvider(this, _row, col);
    }

    private FlexGridCellProvider Cell0 { get { return GetCellProvider(0); } }
    /// <summary>
    /// With zero columns this asks for index -1 and gets null.
    /// </summary>
    private FlexGridCellProvider CellLast { get { return GetCellProvider(GetColumnCount() - 1); } }

    /// <summary>
    /// Only the row that is the grid's current row reports a focused cell, and only while the
    /// current column is non-negative.
    /// </summary>
    private FlexGridCellProvider CurrentFocus
    {
        get
        {
            var fg = Grid;
            if (fg == null)
                return null;
            if (fg.Row != _row)
                return null;
            if (fg.Col < 0)
                return null;
            return GetCellProvider(fg.Col);
        }
    }

    /// <summary>
    /// The grid must also have keyboard focus before the current cell is reported.
    /// </summary>
    private FlexGridCellProvider GetCurrentFocus()
    {
        var fg = Grid;
        if (fg == null)
            return null;
        if (!fg.Focused)
            return null;

        return CurrentFocus;
    }


}
/// <summary>
/// Outline button in a tree cell. It lives under its cell, exposes only the Invoke pattern and
/// reaches the grid through that cell.
/// </summary>
internal class TreeCellProvider : IRawElementProviderFragment, IInvokeProvider
{
    private FlexGridCellProvider _cell;
    private int _rownum;
    private int _colnum;
    internal TreeCellProvider(FlexGridCellProvider cell, int rownum, int colnum)
    {
        _cell = cell;
        _rownum = rownum;
        _colnum = colnum;
    }

    object IRawElementProviderSimple.GetPatternProvider(int patternId) => patternId == InvokePatternIdentifiers.Pattern.Id ? this : null;

    object IRawElementProviderSimple.GetPropertyValue(int propertyId)
    {
        if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
            return Name;
        if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
            return ControlType.Custom.Id;
        if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
            return _fg?.Enabled ?? false;
        return null;
    }

    ProviderOptions IRawElementProviderSimple.ProviderOptions => ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading;

    IRawElementProviderSimple IRawElementProviderSimple.HostRawElementProvider => null;

    /// <summary>
    /// Only the parent cell can be reached; the button has no siblings and no children.
    /// </summary>
    IRawElementProviderFragment IRawElementProviderFragment.Navigate(NavigateDirection direction)
    {
        switch (direction)
        {
            case NavigateDirection.Parent: return _cell;
        }

        return null;
    }

    /// <summary>
    /// Uses the same AppendRuntimeId marker followed by the row index.
    /// </summary>
    int[] IRawElementProviderFragment.GetRuntimeId()
    {
        return new int[]
        {
            3, // requires a constant 3
            _rownum
        };
    }

    IRawElementProviderSimple[] IRawElementProviderFragment.GetEmbeddedFragmentRoots() => null;

    /// <summary>
    /// Moves both the current row and the current column to this button's cell after focusing the
    /// grid.
    /// </summary>
    void IRawElementProviderFragment.SetFocus()
    {
        var fg = _fg;
        if (fg == null)
            return;

        fg.Focus();

        if (fg.Row != _rownum)
            fg.Row = _rownum;
        if (fg.Col != _colnum)
            fg.Col = _colnum;
    }

    /// <summary>
    /// Takes the tree's symbol rectangle for this cell, which is in grid client coordinates, and
    /// converts it to screen coordinates. A missing grid or tree gives an empty rectangle.
    /// </summary>
    Rect IRawElementProviderFragment.BoundingRectangle
    {
        get
        {
            var fg = _fg;
            if (fg == null)
                return Rect.Empty;
            var tree = fg.Tree;
            if (tree == null)
                return Rect.Empty;
            var rct = tree.GetSymbolCellRect(_rownum, _colnum);
            var rect = fg.RectangleToScreen(rct);

            return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }

    /// <summary>
    /// The owning cell acts as this button's fragment root.
    /// </summary>
    public IRawElementProviderFragmentRoot FragmentRoot
    {
        get
        {
            return _cell;
        }
    }

    /// <summary>
    /// Toggles the row's node, so an expanded node collapses and a collapsed one expands. It does
    /// nothing when the row has no node.
    /// </summary>
    void IInvokeProvider.Invoke()
    {
        var ele = TreeNode;
        if (ele == null)
            return;

        ele.Expanded = !ele.Expanded;
    }

    private C1FlexGridBase _fg => _cell?.Grid;

    private string Name
    {
        get { return "Row " + _rownum + " outline button"; }
    }

    /// <summary>
    /// Null when there is no grid, no rows collection or no row object at this index; otherwise it
    /// returns that row's Node.
    /// </summary>
    private Node TreeNode
    {
        get
        {
            var rows = _fg?.Rows;
            if (rows == null)
                return null;

            var row = rows[_rownum];
            if (row == null)
                return null;

            return row.Node;
        }
    }
}
