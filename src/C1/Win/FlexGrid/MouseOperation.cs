namespace C1.Win.FlexGrid
{
    /// <summary>
    /// The mouse operation in progress on the grid (GridControlState.DragState): what a press of the
    /// left button started and what the following mouse moves and the release do.
    /// </summary>
    internal enum MouseOperation
    {
        /// <summary>
        /// No mouse operation is in progress.
        /// </summary>
        None,
        /// <summary>
        /// A press on a cell started a selection; moving the mouse extends it.
        /// </summary>
        Selecting,
        /// <summary>
        /// A selection started by a press is being extended while the mouse moves.
        /// </summary>
        SelectingMoved,
        /// <summary>
        /// A press on a row header started selecting whole rows.
        /// </summary>
        SelectingRows,
        /// <summary>
        /// A press on a column header started selecting whole columns.
        /// </summary>
        SelectingColumns,
        /// <summary>
        /// A Ctrl+press in list-box selection mode toggles the selection of the rows the mouse crosses.
        /// </summary>
        ListBox,
        /// <summary>
        /// The mouse is over a row or column border that a press would start resizing.
        /// </summary>
        ResizePending,
        /// <summary>
        /// A row or column is being resized.
        /// </summary>
        Resizing,
        /// <summary>
        /// The mouse is over the frozen-area border that a press would start moving.
        /// </summary>
        FreezePending,
        /// <summary>
        /// The frozen rows or columns are being changed by dragging their border.
        /// </summary>
        Freezing,
        /// <summary>
        /// A row or column header was pressed; moving the mouse starts dragging it, releasing it sorts.
        /// </summary>
        HeaderDown,
        /// <summary>
        /// A row or column is being dragged to a new position.
        /// </summary>
        Dragging,
        /// <summary>
        /// An OLE drag-and-drop operation started from the grid.
        /// </summary>
        DragDrop,
    }
}
