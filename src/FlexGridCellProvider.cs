using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using C1.Win.Accessibility;
using C1.Win.FlexGrid;

/// <summary>
/// UIA element for one grid cell, identified only by its row and column index. It is the child of
/// the row's <see cref="RowProvider"/> and exposes the Value, GridItem, TableItem, SelectionItem
/// and ScrollItem patterns. A tree cell that shows an outline button has that button
/// (<see cref="TreeCellProvider"/>) as its only child.
/// </summary>
internal class FlexGridCellProvider : IRawElementProviderFragmentRoot, IValueProvider, ITableItemProvider, ISelectionItemProvider, IScrollItemProvider
{
    private RowProvider _rowProvider;
    private int _row;
    private int _col;

    internal FlexGridCellProvider(RowProvider rowProvider, int row, int col)
    {
        _rowProvider = rowProvider;
        _row = row;
        _col = col;
    }

    /// <summary>
    /// Gets the index of the cell's row.
    /// </summary>
    internal int RowIndex => _row;

    /// <summary>
    /// Gets the index of the cell's column.
    /// </summary>
    internal int ColumnIndex => _col;

    /// <summary>
    /// Gets the grid that owns the cell.
    /// </summary>
    internal C1FlexGridBase Grid => _rowProvider?.Grid;

    /// <summary>
    /// Raises a UIA event (selection, focus, ...) about this cell while a client listens.
    /// </summary>
    internal void RaiseAutomationEvent(AutomationEvent eventId)
    {
        this.RaiseUiaEvent(eventId);
    }

    // IRawElementProviderSimple

    object IRawElementProviderSimple.GetPatternProvider(int patternId)
    {
        if (patternId == ValuePatternIdentifiers.Pattern.Id
            || patternId == GridItemPatternIdentifiers.Pattern.Id
            || patternId == TableItemPatternIdentifiers.Pattern.Id
            || patternId == SelectionItemPatternIdentifiers.Pattern.Id
            || patternId == ScrollItemPatternIdentifiers.Pattern.Id)
            return this;

        return null;
    }

    object IRawElementProviderSimple.GetPropertyValue(int propertyId)
    {
        var fg = Grid;
        if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
            return Name;
        if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
            return fg != null && fg.IsCellFixed(_row, _col) ? ControlType.HeaderItem.Id : ControlType.DataItem.Id;
        if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
            return fg?.Enabled ?? false;
        if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
            return fg?.CanFocus ?? false;
        // Only the grid's current cell has the focus, and only while the grid has it.
        if (propertyId == AutomationElementIdentifiers.HasKeyboardFocusProperty.Id)
            return fg != null && fg.Focused && fg.Row == _row && fg.Col == _col;
        if (propertyId == AutomationElementIdentifiers.IsOffscreenProperty.Id)
            return IsOffscreen;

        return null;
    }

    ProviderOptions IRawElementProviderSimple.ProviderOptions => ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading;

    IRawElementProviderSimple IRawElementProviderSimple.HostRawElementProvider => null;

    // IRawElementProviderFragment

    /// <summary>
    /// Siblings are the neighbouring cells of the same row; the only child is the outline button of
    /// a tree cell.
    /// </summary>
    IRawElementProviderFragment IRawElementProviderFragment.Navigate(NavigateDirection direction)
    {
        switch (direction)
        {
            case NavigateDirection.Parent: return _rowProvider;
            case NavigateDirection.PreviousSibling: return _rowProvider?.GetCellProvider(_col - 1);
            case NavigateDirection.NextSibling: return _rowProvider?.GetCellProvider(_col + 1);
            case NavigateDirection.FirstChild:
            case NavigateDirection.LastChild: return OutlineButton;
        }

        return null;
    }

    /// <summary>
    /// The leading 3 is UiaAppendRuntimeId, followed by the row and the column.
    /// </summary>
    int[] IRawElementProviderFragment.GetRuntimeId()
    {
        return new int[]
        {
            3, // requires a constant 3
            _row,
            _col
        };
    }

    IRawElementProviderSimple[] IRawElementProviderFragment.GetEmbeddedFragmentRoots() => null;

    /// <summary>
    /// Makes this cell the grid's current cell.
    /// </summary>
    void IRawElementProviderFragment.SetFocus()
    {
        var fg = Grid;
        if (fg == null)
            return;

        fg.Focus();

        if (fg.Row != _row)
            fg.Row = _row;
        if (fg.Col != _col)
            fg.Col = _col;
    }

    /// <summary>
    /// The cell's rectangle as shown (spanning its merged range), in screen coordinates.
    /// </summary>
    Rect IRawElementProviderFragment.BoundingRectangle
    {
        get
        {
            var fg = Grid;
            if (fg == null)
                return Rect.Empty;

            var rct = fg.GetCellRectDisplay(_row, _col);
            var rect = fg.RectangleToScreen(rct);

            return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }

    IRawElementProviderFragmentRoot IRawElementProviderFragment.FragmentRoot => _rowProvider;

    // IRawElementProviderFragmentRoot

    /// <summary>
    /// Returns the outline button when the point is over it, otherwise null (the cell itself).
    /// </summary>
    IRawElementProviderFragment IRawElementProviderFragmentRoot.ElementProviderFromPoint(double x, double y)
    {
        IRawElementProviderFragment button = OutlineButton;
        if (button != null && button.BoundingRectangle.Contains(x, y))
            return button;

        return null;
    }

    /// <summary>
    /// The outline button never takes the focus, so no child of the cell has it.
    /// </summary>
    IRawElementProviderFragment IRawElementProviderFragmentRoot.GetFocus() => null;

    // IValueProvider

    /// <summary>
    /// The cell's contents as the grid shows them (formatted).
    /// </summary>
    public string Value => Grid?.GetDataDisplay(_row, _col) ?? string.Empty;

    /// <summary>
    /// Header cells, and cells whose grid, row or column doesn't allow editing, are read-only.
    /// </summary>
    public bool IsReadOnly
    {
        get
        {
            var fg = Grid;
            if (fg == null)
                return true;
            if (!fg.AllowEditing || fg.IsCellFixed(_row, _col))
                return true;

            return !fg.Rows[_row].AllowEditing || !fg.Cols[_col].AllowEditing;
        }
    }

    /// <summary>
    /// Stores the text in the cell, converted to the column's data type.
    /// </summary>
    public void SetValue(string value)
    {
        var fg = Grid;
        if (fg == null)
            return;
        if (!fg.Enabled)
            throw new ElementNotEnabledException();
        if (IsReadOnly)
            throw new InvalidOperationException();

        fg.SetData(_row, _col, value);
    }

    // IGridItemProvider

    int IGridItemProvider.Row => _row;

    int IGridItemProvider.Column => _col;

    /// <summary>
    /// A merged cell spans the rows of its merged range.
    /// </summary>
    int IGridItemProvider.RowSpan
    {
        get
        {
            var rg = MergedRange;
            return rg.IsValid ? rg.EndRow - rg.StartRow + 1 : 1;
        }
    }

    /// <summary>
    /// A merged cell spans the columns of its merged range.
    /// </summary>
    int IGridItemProvider.ColumnSpan
    {
        get
        {
            var rg = MergedRange;
            return rg.IsValid ? rg.EndCol - rg.StartCol + 1 : 1;
        }
    }

    IRawElementProviderSimple IGridItemProvider.ContainingGrid => _rowProvider?.Provider;

    // ITableItemProvider

    /// <summary>
    /// The fixed cells at the start of this cell's row. Null when there are no fixed columns.
    /// </summary>
    IRawElementProviderSimple[] ITableItemProvider.GetRowHeaderItems()
    {
        var cols = Grid?.Cols;
        if (cols == null || cols.Fixed == 0)
            return null;

        var ret = new IRawElementProviderSimple[cols.Fixed];
        for (int col = 0; col < cols.Fixed; col++)
            ret[col] = _rowProvider.GetCellProvider(col);
        return ret;
    }

    /// <summary>
    /// The fixed cells at the top of this cell's column. Null when there are no fixed rows.
    /// </summary>
    IRawElementProviderSimple[] ITableItemProvider.GetColumnHeaderItems()
    {
        var rows = Grid?.Rows;
        var source = _rowProvider?.Provider;
        if (rows == null || source == null || rows.Fixed == 0)
            return null;

        var ret = new IRawElementProviderSimple[rows.Fixed];
        for (int row = 0; row < rows.Fixed; row++)
            ret[row] = source.GetCellProvider(row, _col);
        return ret;
    }

    // ISelectionItemProvider

    public bool IsSelected => Grid?.IsCellSelected(_row, _col) ?? false;

    IRawElementProviderSimple ISelectionItemProvider.SelectionContainer => _rowProvider?.Provider;

    /// <summary>
    /// Makes this cell the only selected cell (and the current cell).
    /// </summary>
    void ISelectionItemProvider.Select()
    {
        var fg = Grid;
        if (fg == null)
            return;

        fg.Select(_row, _col);
    }

    /// <summary>
    /// In the MultiRange mode the cell is added as a range of its own and in the ListBox mode its
    /// row is selected. The other modes hold one range only, so the cell becomes the selection.
    /// </summary>
    void ISelectionItemProvider.AddToSelection()
    {
        var fg = Grid;
        if (fg == null || IsSelected)
            return;

        switch (fg.SelectionMode)
        {
            case SelectionModeEnum.MultiRange:
                var ranges = new List<CellRange>(fg.GetCellRanges());
                ranges.Add(fg.GetCellRange(_row, _col));
                fg.Select(ranges, false);
                break;
            case SelectionModeEnum.ListBox:
                fg.Rows[_row].Selected = true;
                break;
            default:
                fg.Select(_row, _col);
                break;
        }
    }

    /// <summary>
    /// In the ListBox mode the cell's row is deselected, and in the MultiRange mode the ranges that
    /// hold the cell are dropped. The other modes always keep one range selected, and the last
    /// range of the MultiRange mode can't be dropped either: these throw InvalidOperationException.
    /// </summary>
    void ISelectionItemProvider.RemoveFromSelection()
    {
        var fg = Grid;
        if (fg == null || !IsSelected)
            return;

        switch (fg.SelectionMode)
        {
            case SelectionModeEnum.ListBox:
                fg.Rows[_row].Selected = false;
                break;
            case SelectionModeEnum.MultiRange:
                var ranges = fg.GetCellRanges().Where(rg => !rg.Contains(_row, _col)).ToList();
                if (ranges.Count == 0)
                    throw new InvalidOperationException();
                fg.Select(ranges, false);
                break;
            default:
                throw new InvalidOperationException();
        }
    }

    // IScrollItemProvider

    /// <summary>
    /// Scrolls the grid so the cell is visible.
    /// </summary>
    void IScrollItemProvider.ScrollIntoView()
    {
        Grid?.ShowCell(_row, _col);
    }

    /// <summary>
    /// "Caption Row N": the column's caption, or its name, or "Column N" when it has neither.
    /// </summary>
    private string Name
    {
        get
        {
            var cols = Grid?.Cols;
            string colName = null;
            if (cols != null && _col >= 0 && _col < cols.Count)
            {
                var column = cols[_col];
                colName = column.Caption;
                if (string.IsNullOrEmpty(colName))
                    colName = column.Name;
            }
            if (string.IsNullOrEmpty(colName))
                colName = "Column " + _col;

            return colName + " Row " + _row;
        }
    }

    /// <summary>
    /// A cell scrolled out of the visible area (or hidden) has no visible rectangle.
    /// </summary>
    private bool IsOffscreen
    {
        get
        {
            var fg = Grid;
            if (fg == null)
                return true;

            var rct = fg.GetCellRectDisplay(_row, _col, true, true);
            return rct.Width <= 0 || rct.Height <= 0;
        }
    }

    /// <summary>
    /// The merged range that holds the cell, or the cell itself when it isn't merged.
    /// </summary>
    private CellRange MergedRange
    {
        get
        {
            var fg = Grid;
            if (fg == null)
                return default(CellRange);

            var mg = fg as C1FlexGrid;
            CellRange rg = mg != null ? mg.GetMergedRange(_row, _col, false) : fg.GetCellRange(_row, _col);
            rg.Normalize();
            return rg;
        }
    }

    /// <summary>
    /// The outline button of a tree cell whose row is a node with children, or null.
    /// </summary>
    private TreeCellProvider OutlineButton
    {
        get
        {
            var tree = Grid?.Tree;
            if (tree == null || !tree.HasSymbol(_row, _col))
                return null;

            return new TreeCellProvider(this, _row, _col);
        }
    }
}
