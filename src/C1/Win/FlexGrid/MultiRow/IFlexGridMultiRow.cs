using System.Collections.Generic;

namespace C1.Win.FlexGrid.MultiRow
{
    /// <summary>
    /// Implemented by grids that can lay out each record over several rows; external multi-row
    /// views hand their layout to the grid through it.
    /// </summary>
    public interface IFlexGridMultiRow
    {
        /// <summary>
        /// Gets or sets the fields shown in the fixed header rows.
        /// </summary>
        IEnumerable<IMultiRowFieldInfo> Headers { get; set; }

        /// <summary>
        /// Gets or sets the data fields, and the cells each of them covers, of one record.
        /// </summary>
        IEnumerable<IMultiRowFieldInfo> DataFields { get; set; }
    }
}
