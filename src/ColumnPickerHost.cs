using C1.Win.FlexGrid;

/// <summary>
/// What ColumnPickerController needs from the view it drives (ColumnPickerView): build the search
/// panel, the item grid and one item per column, mark and scroll to the items a search finds, and
/// apply or reset the theme.
/// </summary>
internal interface ColumnPickerHost
{
    /// <summary>
    /// Adds the search panel above the items.
    /// </summary>
    void AddFilterPanel();

    /// <summary>
    /// Creates the grid that holds the items, sized for the given number of items.
    /// </summary>
    void BuildItemGrid(int initItemSize);

    /// <summary>
    /// Adds the item of a column to the next free cell of the item grid.
    /// </summary>
    void AddColumnItem(Column column);

    /// <summary>
    /// Shows the item of a column as selected (found by the search) or not.
    /// </summary>
    void SetItemSelected(Column column, bool selected);

    /// <summary>
    /// Scrolls the item of a column into view.
    /// </summary>
    void ScrollItemIntoView(Column column);

    /// <summary>
    /// Applies the theme of the given control.
    /// </summary>
    void ApplyTheme(object parentControl);

    /// <summary>
    /// Resets all styles to their defaults.
    /// </summary>
    void ResetStyles();
}
