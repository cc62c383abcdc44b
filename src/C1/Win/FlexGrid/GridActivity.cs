namespace C1.Win.FlexGrid
{
    /// <summary>
    /// What the user is doing with the grid (the grid's Activity). Editing never starts by itself
    /// while the grid is idle or the mouse selects, resizes or moves rows and columns; when the
    /// cursor moves by keyboard, list-box selection skips hidden rows.
    /// </summary>
    internal enum GridActivity
    {
        /// <summary>
        /// The user is doing nothing with the grid.
        /// </summary>
        Idle,
        /// <summary>
        /// The user selects cells with the mouse.
        /// </summary>
        Selecting,
        /// <summary>
        /// The user resizes a row or a column.
        /// </summary>
        Resizing,
        /// <summary>
        /// The user moves a row.
        /// </summary>
        MovingRow,
        /// <summary>
        /// The user moves a column.
        /// </summary>
        MovingColumn,
        /// <summary>
        /// The user moves the cursor with the navigation keys.
        /// </summary>
        Navigating,
        /// <summary>
        /// The user extends the selection with Shift and the navigation keys.
        /// </summary>
        ExtendingSelection,
        /// <summary>
        /// The auto-search moves the cursor to a row that matches the typed text.
        /// </summary>
        AutoSearching,
    }
}
