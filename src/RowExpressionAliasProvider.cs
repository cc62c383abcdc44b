/*
 * Connects grid columns to an expression engine held as Target, with values, expressions and
 * captions all going through the shared GridContext. The engine calls back through the overridden
 * hooks to read rows, write cells and trigger repaints. When aliases are enabled, each column
 * caption is registered as an alias of its column name, and the alias list is rebuilt whenever the
 * target, data source or data member changes. The expression editor is found on the target by
 * reflection, and its result is written to the column's Expression. RowCountSource gives the
 * engine its row count from the same context.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.FlexGrid;

// AliasProvider for direct column expression conversion.
internal class ColumnAliasExpression : ReflectiveGridBinding
{
    private GridContext _accessor;
    private bool _aliasesEnabled;
    /// <summary>
    /// Captions already registered, so a caption is sent to AddAlias at most once until SetTarget
    /// clears the list.
    /// </summary>
    private List<string> _aliases;

    public ColumnAliasExpression(GridContext accessor)
    {
        _accessor = accessor;
        ExcludedColumns = new List<string>();
        DataAccessor = new RowCountSource(accessor);
    }

    /// <summary>
    /// Created on first use, so SetTarget clears it only if it already exists.
    /// </summary>
    private List<string> Aliases
    {
        get
        {
            if (_aliases == null)
            {
                _aliases = new List<string>();
            }
            return _aliases;
        }
    }


    public bool AliasesEnabled
    {
        get { return _aliasesEnabled; }
        set
        {
            if (_aliasesEnabled != value)
            {
                _aliasesEnabled = value;
                // Disabling also reaches this call, which returns at once when aliases are off, so
                // existing aliases and captions stay as they are.
                AddAliasesForAllColumns();
            }
        }
    }

    public bool IsExpressionEditable(int colIndex)
    {
        return IsBound && _accessor.Cols[colIndex].AllowExpressionEditing && IsEditableColumnIndex(colIndex);
    }

    public bool IsEditableColumnIndex(int colIndex)
    {
        // Columns below Cols.Fixed are never editable.
        if (colIndex < _accessor.Cols.Fixed)
            return false;
        return IsColumnEditable(_accessor.Cols[colIndex]);
    }

    public bool IsColumnEditable(Column column)
    {
        // A column is editable only when the binding has no property with its name, so a column
        // mapped to a source field returns false; a null binding or property collection gives
        // true.
        return _accessor.Binding?.Properties?[column.Name] == null;
    }

    public void OpenExpressionEditorForm(int col)
    {
        if (IsBound)
        {
            MethodInfo mi = Target.GetType().GetMethod("OpenExpressionEditorForm");
            if (mi != null)
            {
                Column column = _accessor.Cols[col];
                string fieldName = column.Name;
                if (IsNonEmpty(fieldName))
                {
                    // Makes sure the engine knows the column before the editor opens on it.
                    if (DataAccessor == null || !DataAccessor.HasColumn(fieldName))
                        RefreshColumnAlias(column);

                    string title = string.Format("Edit Expression of the {0} column", fieldName);
                    Point p = new Point(Cursor.Position.X, Cursor.Position.Y);
                    // The target's method is called with the field name, title, a false flag and
                    // the cursor position, and its result is cast to string.
                    string expression = (string)mi.Invoke(Target, new object[] { fieldName, title, false, p });
                    // A cancelled editor returns null and leaves the expression as it was.
                    if (expression != null)
                        _accessor.Cols[col].Expression = expression;
                }
                else 
                {
                    throw new ExpressionException(RuntimeStrings.Errors.InvalidExpressionColumnName);
                }
            }
        }
    }

    public void AddAliasesForAllColumns()
    {
        if (AliasesEnabled)
        {
            foreach (Column column in this._accessor.Cols)
            {
                AddAlias(column);
            }
        }
    }

    public void RefreshColumnAlias(Column column)
    {
        this.UpdateValue(column.Name);
    }

    public void AddAlias(Column column)
    {
        if (AliasesEnabled)
        {
            // Keyed by caption, not by name: if two columns share a caption, only the first one
            // gets the alias.
            if (!Aliases.Contains(column.Caption))
            {
                Aliases.Add(column.Caption);
                AddAlias(column.Name, column.Caption);
            }
        }
    }

    public bool Rename(string oldName, Column newColumn)
    {
        // The new column's caption is registered only when the base rename succeeds.
        if (!Rename(oldName, newColumn.Name))
        {
            return false;
        }
        AddAlias(newColumn);
        return true;
    }


    #region Overrides

    protected override object DataSourceObject
    {
        get { return _accessor.GetDataSource(); }
    }

    protected override string DataMemberName
    {
        get { return _accessor.GetGridDesignName(); }
    }

    // Sets the value corresponding to the column name.
    // 
    protected override void SetCellValue(int rowIndex, string columnName, object value)
    {
        // Converts the engine's column name back to a grid column index before writing.
        _accessor.SetData(rowIndex, _accessor.Cols.IndexOf(columnName, true), value);
    }

    // Returns the value corresponding to the row position.
    // 
    protected override bool TryGetItem(int rowIndex, out object value)
    {
        // Only rows bound to a data item (DataIndex > -1) return their DataSource; unbound rows
        // return false with null.
        Row row = _accessor.Rows[rowIndex];
        if (row.DataIndex > -1)
        {
            value = row.DataSource;
            return true;
        }
        else
        {
            value = null;
            return false;
        }
    }

    // Returns the expression corresponding to the column name.
    // 
    protected override string InvokeEvaluate(string columnName)
    {
        // Returns the column's stored expression text rather than a computed value.
        return _accessor.Cols[columnName].Expression;
    }

    // Returns if the given column name column is an expression column.
    // 
    protected override bool ShouldInitialize(string columnName)
    {
        return _accessor.Cols[columnName].HasExpression;
    }

    protected override bool ShouldUpdateImmediately(string columnName)
    {
        // Columns with no binding property update immediately; bound ones do not.
        return IsColumnEditable(_accessor.Cols[columnName]);
    }

    public override void Refresh()
    {
        foreach (Column col in this._accessor.Cols)
        {
            if (col.HasExpression)
            {
                RefreshColumnAlias(col);
            }
        }
    }

    protected override void OnCellUpdated(int rowIndex, string columnName)
    {
        // Repaints only the changed cell, while a column update repaints the whole grid.
        _accessor.OnGridChanged(GridChangedTypeEnum.RepaintRange, rowIndex, _accessor.Cols[columnName].Index);
    }

    protected override void OnColumnUpdated(string columnName)
    {
        _accessor.OnGridChanged(GridChangedTypeEnum.RepaintGrid);
    }

    protected override void OnRowUpdated(int index)
    {
        // A row update at index 0 is rejected with the invalid column name error.
        if (index == 0)
            throw new ExpressionException(RuntimeStrings.Errors.InvalidExpressionColumnName);
    }


    // resetting data source for being decided to use alias.
    // 
    public override void SetTarget(object f)
    {
        // Setting the same target again does nothing; a new target clears the captions, adds the
        // aliases again and refreshes every expression column.
        if(Target != f)
        {
            base.SetTarget(f);
            _aliases?.Clear();
            AddAliasesForAllColumns();
            Refresh();
        }
    }

    protected override void OnDataSourceChanged()
    {
        base.OnDataSourceChanged();
        AddAliasesForAllColumns();
    }

    protected override void OnDataMemberChanged()
    {
        base.OnDataMemberChanged();
        AddAliasesForAllColumns();
    }
    #endregion
}

internal class RowCountSource : UnboundDataSource
{
    private GridContext _context;

    public RowCountSource(GridContext context)
    {
        _context = context;
    }

    public override int RowCount
    {
        get
        {
            if (_context == null)
            {
                // With no context there are zero rows to evaluate.
                return 0;
            }
            return _context.Rows.Count;
        }
    }
}
