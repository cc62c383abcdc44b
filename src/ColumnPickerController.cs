/*
 * Builds and filters the column picker list for a grid, and every visible change goes through the
 * host. Refresh must run first, because it creates the column and item lists that HiddenColumns
 * and ApplySearchFilter read, and it skips the column at index 0. Searching marks items whose
 * caption matches as selected and scrolls to the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.Win.FlexGrid;
using C1.Win.FlexGrid.ColumnPicker;

internal class ColumnPickerController
{
    private ColumnPickerHost _host;
    private C1FlexGridBase _grid;

    // visible and invisible
    private List<Column> _columns;

    // used for view
    private List<ColumnPickerItemBase> _pickerItems;

    internal List<Column> Columns
    {
        get { return _columns; }
        private set { _columns = value; }
    }

    internal List<ColumnPickerItemBase> PickerItems
    {
        get { return _pickerItems; }
        private set { _pickerItems = value; }
    }

    internal IEnumerable<Column> HiddenColumns
    {
        // This cast holds because Refresh adds only ColumnPickerItem instances to PickerItems.
        get { return PickerItems.Where(x => !x.Visible).Select(x => ((C1.Win.FlexGrid.ColumnPicker.ColumnPickerItem)x).Column); }
    }

    internal ColumnPickerController(ColumnPickerHost host, C1FlexGridBase grid)
    {
        _host = host;
        _grid = grid;
    }

    internal void Refresh(ColumnPickerSearchMode searchMode)
    {
        // With a search mode set, the search panel is added above the list built below.
        if (searchMode != ColumnPickerSearchMode.None)
            _host.AddFilterPanel();

        // New lists are created on every call, so a repeated Refresh does not pile up columns in
        // these lists.
        Columns = new List<Column>();
        PickerItems = new List<ColumnPickerItemBase>();

        // Count - 1 leaves out the column at index 0, which the loop below also skips.
        _host.BuildItemGrid(_grid.Cols.Count - 1);

        foreach (Column col in _grid.Cols)
        {
            if (col.Index == 0)
                continue;

            Columns.Add(col);
            PickerItems.Add(new C1.Win.FlexGrid.ColumnPicker.ColumnPickerItem(col));
            _host.AddColumnItem(col);
        }
    }

    internal void ToggleColumnVisibility(Column column)
    {
        // This flips the grid column itself and does not touch the picker items' Visible flags.
        column.Visible = !column.Visible;
    }

    internal void ApplySearchFilter(string text)
    {
        bool found = false;

        foreach (Column col in Columns)
        {
            // The search leaves hidden items alone, and blank or whitespace-only text deselects
            // every shown item.
            if (!HiddenColumns.Contains(col))
            {
                if (text.Trim().Length == 0)
                {
                    _host.SetItemSelected(col, false);
                    continue;
                }

                // The match is a case-insensitive substring test on the trimmed text, so "nam"
                // matches the caption "Name". Only the first match is scrolled into view.
                if (col.Caption.IndexOf(text.Trim(), StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    _host.SetItemSelected(col, true);

                    if (!found)
                    {
                        _host.ScrollItemIntoView(col);
                        found = true;
                    }
                    continue;
                }

                _host.SetItemSelected(col, false);
            }
        }
    }
}
