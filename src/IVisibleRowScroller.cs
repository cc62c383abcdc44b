/// <summary>
/// Reports and sets the visible rows of a control that shows a proxy's data. VisibleRowAdapter
/// implements it over an object found by reflection.
/// </summary>
internal interface IVisibleRowScroller
{
    /// <summary>
    /// Returns the index of the first visible row, or -1 when not known.
    /// </summary>
    int GetFirstVisibleRow();

    /// <summary>
    /// Returns the number of visible rows.
    /// </summary>
    int GetVisibleRowCount();

    /// <summary>
    /// Scrolls to the given row.
    /// </summary>
    void ScrollToRow(int row, int delta);
}
