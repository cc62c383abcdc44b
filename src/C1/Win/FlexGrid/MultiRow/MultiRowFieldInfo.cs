namespace C1.Win.FlexGrid.MultiRow
{
    /// <summary>
    /// Represents the header field in a multi-row.
    /// </summary>
    public class MultiRowFieldInfo : IMultiRowFieldInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1.Win.FlexGrid.MultiRow.MultiRowFieldInfo"/> class.
        /// </summary>
        /// <param name="name">The name of the binding data field.</param>
        /// <param name="caption">The caption of the field in a multi-row.</param>
        /// <param name="firstRow">The first row position of the field in a multi-row.</param>
        /// <param name="firstCol">The first column position of the field in a multi-row.</param>
        /// <param name="lastRow">The last row position of the field in a multi-row.</param>
        /// <param name="lastCol">The last column position of the field in a multi-row.</param>
		public MultiRowFieldInfo(string name, string caption, int firstRow, int firstCol, int lastRow, int lastCol)
        {
            Name = name;
            Caption = caption;
            FirstRow = firstRow;
            FirstCol = firstCol;
            LastRow = lastRow;
            LastCol = lastCol;
        }

        /// <summary>
        /// Gets the name of the binding data field.
        /// </summary>
        public string Name
        {
            get;
        }

        /// <summary>
        /// Gets the caption of the field in a multi-row.
        /// </summary>
        public string Caption
        {
            get;
        }

        /// <summary>
        /// Gets the first row position of the field in a multi-row.
        /// </summary>
        public int FirstRow
        {
            get;
        }

        /// <summary>
        /// Gets the first column position of the field in a multi-row.
        /// </summary>
        public int FirstCol
        {
            get;
        }

        /// <summary>
        /// Gets the last row position of the field in a multi-row.
        /// </summary>
        public int LastRow
        {
            get;
        }

        /// <summary>
        /// Gets the last column position of the field in a multi-row.
        /// </summary>
        public int LastCol
        {
            get;
        }
    }
}
