namespace C1.Win.FlexGrid
{
    public partial class GridContext
    {
        #region Multi-row layout
        // With a multi-row layout (MultiRow, set through IFlexGridMultiRow.Headers/DataFields),
        // each item of the data source takes MultiRow.DataRowCount grid rows, all with the item's
        // DataIndex, and each cell of those rows shows the field the layout puts there.

        bool _applyingMultiRowLayout;
        // the kind of the item rows last made: rows per item, and whether with detail rows
        int _itemRowsPer = 1;
        bool _itemRowsDetails;

        /// <summary>
        /// Gets the number of grid rows each item of the data source takes.
        /// </summary>
        internal int RowsPerItem
        {
            get { return MultiRow != null && MultiRow.Enabled && IsBound() ? MultiRow.DataRowCount : 1; }
        }

        /// <summary>
        /// Makes the scrollable rows (before the footers) hold <paramref name="count"/> items of
        /// the data source: one row per item, <see cref="RowsPerItem"/> rows per item with a
        /// multi-row layout, or a <see cref="RowWithDetails"/> and its <see cref="DetailRow"/>
        /// per item with a row detail provider. Rows made for another kind are dropped first.
        /// </summary>
        void ResizeItemRows(int count)
        {
            bool details = Grid != null && Grid.RowDetailProvider != null;
            int per = details ? 1 : RowsPerItem;
            // with AllowAddNew, ResizeRows counts the new-row template as one of the rows
            int template = Rows.HasNewRowTemplate() ? 1 : 0;
            // detail rows are added in pairs but removed one by one, so they are always made anew
            if (details || _itemRowsDetails || per != _itemRowsPer)
                Rows.ResizeRows(Rows.Fixed + template, false, true);
            _itemRowsPer = per;
            _itemRowsDetails = details;
            Rows.ResizeRows(Rows.Fixed + count * per + template, true, true);
        }

        /// <summary>
        /// Gets the name of the data field a cell shows: the field the multi-row layout puts at
        /// the cell, or the name of the cell's column.
        /// </summary>
        internal string GetBoundFieldName(int row, int col)
        {
            if (MultiRow != null && MultiRow.IsMultiRow && row >= Rows.Fixed)
                return MultiRow.GetFieldNameByPos(row, col);
            return Cols[col].columnName;
        }

        /// <summary>
        /// Lays the multi-row layout out on the columns again (after the rows or the columns
        /// were made again from the data source): the layout's columns and the field captions
        /// of the fixed rows.
        /// </summary>
        void ApplyMultiRowLayout()
        {
            if (MultiRow == null || !MultiRow.Enabled || _applyingMultiRowLayout)
                return;
            _applyingMultiRowLayout = true;
            try
            {
                MultiRow.ApplyLayout();
            }
            finally
            {
                _applyingMultiRowLayout = false;
            }
        }
        #endregion
    }
}
