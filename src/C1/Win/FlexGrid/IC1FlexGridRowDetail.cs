using System.Drawing;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Implemented by a control shown as the detail of a grid row. The control is created by the
    /// grid's <see cref="RowDetailProvider"/> and placed below the row's cells.
    /// </summary>
    public interface IC1FlexGridRowDetail
    {
        /// <summary>
        /// Sets up the control for a row, after it has been added to the grid's controls.
        /// </summary>
        /// <param name="parentGrid">The grid that shows the detail.</param>
        /// <param name="rowIndex">The index of the row.</param>
        void Setup(C1FlexGrid parentGrid, int rowIndex);

        /// <summary>
        /// Sizes the control; the grid then makes the row as high as the control.
        /// </summary>
        /// <param name="parentGrid">The grid that shows the detail.</param>
        /// <param name="rowIndex">The index of the row.</param>
        /// <param name="proposedSize">The width of the grid's columns and the control's current height.</param>
        void UpdateSize(C1FlexGrid parentGrid, int rowIndex, Size proposedSize);

        /// <summary>
        /// Tells the control that it is about to be removed from the row and disposed.
        /// </summary>
        /// <param name="parentGrid">The grid that shows the detail.</param>
        /// <param name="rowIndex">The index of the row.</param>
        void Removing(C1FlexGrid parentGrid, int rowIndex);
    }

    /// <summary>
    /// Represents the method that creates the detail control of a grid row.
    /// </summary>
    /// <param name="parentGrid">The grid that shows the detail.</param>
    /// <param name="rowIndex">The index of the row.</param>
    /// <returns>A control that implements <see cref="IC1FlexGridRowDetail"/>, or null for no detail.</returns>
    public delegate IC1FlexGridRowDetail RowDetailProvider(C1FlexGrid parentGrid, int rowIndex);
}
