namespace C1.Win.FlexGrid.MultiRow
{
    /// <summary>
    /// Describes one field of a multi-row layout: the data field it shows, its caption and the
    /// block of cells (first and last row and column, inclusive) it covers within one record.
    /// </summary>
    public interface IMultiRowFieldInfo
    {
        /// <summary>
        /// Gets the name of the binding data field.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the caption of the field in a multi-row.
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// Gets the first row position of the field in a multi-row.
        /// </summary>
        int FirstRow { get; }

        /// <summary>
        /// Gets the first column position of the field in a multi-row.
        /// </summary>
        int FirstCol { get; }

        /// <summary>
        /// Gets the last row position of the field in a multi-row.
        /// </summary>
        int LastRow { get; }

        /// <summary>
        /// Gets the last column position of the field in a multi-row.
        /// </summary>
        int LastCol { get; }
    }
}
