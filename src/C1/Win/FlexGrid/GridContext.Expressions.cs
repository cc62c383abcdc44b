using System.Collections.Generic;
using System.Linq;

namespace C1.Win.FlexGrid
{
    public partial class GridContext
    {
        #region Calculated columns
        // A column with an Expression that is not a field of the data source is calculated: its
        // cells show the expression evaluated (by the expression plug-in, through
        // ColumnAliasExpression) over the data item of their row.

        /// <summary>
        /// Gets whether a cell shows the value computed by its column's expression.
        /// </summary>
        internal bool IsExpressionCell(int row, int col)
        {
            if (_expression == null || row < Rows.Fixed || col < Cols.Fixed)
                return false;
            Column column = Cols[col];
            return column.HasExpression && _expression.IsBound && _expression.IsColumnEditable(column);
        }

        /// <summary>
        /// Gets the value of a calculated cell: the column's expression evaluated over the data
        /// item of the row (null for rows without an item, such as footers or the new row).
        /// </summary>
        internal object GetExpressionValue(int row, int col)
        {
            return _expression.Evaluate(row, Cols[col].Name);
        }

        /// <summary>
        /// Hands the expression of a column (after it changed) to the expression plug-in, which
        /// is loaded the first time a column has an expression. A change without a column
        /// refreshes every expression column.
        /// </summary>
        void OnExpressionChanged(int col)
        {
            // An unnamed column is registered once it gets a name (see Column.Name).
            if (col >= 0 && col < Cols.Count)
            {
                if (Cols[col].Name.Length > 0)
                    Expression.UpdateValue(Cols[col].Name);
            }
            else if (_expression != null)
                _expression.Refresh();
        }

        /// <summary>
        /// Gives the expressions the new data source of the model: the plug-in gets the source
        /// (its aggregates run over its items), and the expression columns are registered again.
        /// </summary>
        void RebindExpressions()
        {
            if (_expression == null)
                return;
            DataSourceBinding binding = _expression;
            binding.ApplyDataSource();
            binding.ApplyDataMember();
            _expression.ApplyDataSource();
            _expression.Refresh();
        }
        #endregion

        #region Group expressions
        /// <summary>
        /// Fills the group (node) rows, in the columns that have a
        /// <see cref="Column.GroupExpression"/>, with that expression evaluated over the rows of
        /// the group (for example "Sum(Price)" gives the total price of the group).
        /// </summary>
        internal void ApplyGroupExpressions()
        {
            if (Rows == null || Cols == null)
                return;
            var cols = new List<int>();
            for (int c = Cols.Fixed; c < Cols.Count; c++)
            {
                // the tree column holds the captions of the groups
                if (c != Tree.Column && !string.IsNullOrEmpty(Cols[c].GroupExpression))
                    cols.Add(c);
            }
            if (cols.Count == 0)
                return;

            var nodes = new List<int>();
            for (int r = Rows.Fixed; r < Rows.Count; r++)
            {
                if (Rows[r].IsNode)
                    nodes.Add(r);
            }
            if (nodes.Count == 0)
                return;

            // The cells are cleared first and the outer groups computed before the groups nested
            // in them, so the values of the nested group rows are not counted again.
            foreach (int r in nodes)
                foreach (int c in cols)
                    SetData(r, c, null, false, false);

            using (var expression = new GroupExpression(this))
            {
                foreach (int r in nodes.OrderBy(r => Rows[r].Node.Level))
                {
                    CellRange range = Rows[r].Node.GetCellRange();
                    if (range.BottomRow <= r)
                        continue;
                    foreach (int c in cols)
                    {
                        object value = expression.EvaluateRange(null, Cols[c].GroupExpression, r + 1, range.BottomRow);
                        SetData(r, c, value, false, false);
                    }
                }
            }
            OnGridChanged(GridChangedTypeEnum.RepaintGrid);
        }
        #endregion
    }
}
