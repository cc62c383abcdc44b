/*
 * Keeps a DataTable of calculated values beside an external row source whose size comes from the
 * abstract RowCount. Update creates the table lazily, and each later Update grows or trims it to
 * RowCount once it has columns. List-change notifications that add, delete or reset rows clear the
 * table and rebuild blank rows. Columns are added by name as object columns, and Rename drops the
 * old column's values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System;
using System.ComponentModel;
using System.Dynamic;

internal abstract class UnboundDataSource : IDisposable
{
    DataTable _calcTable;
    public abstract int RowCount { get; }
    /// <summary>
    /// True only until the first Update or ClearRows call creates the table.
    /// </summary>
    public bool IsUnbound { get { return _calcTable == null; } }

    public void InsertRow(int index)
    {
        if (_calcTable != null)
        {
            _calcTable.Rows.InsertAt(_calcTable.NewRow(), index);
        }
    }

    public bool HasColumn(string name)
    {
        return _calcTable == null ? false : _calcTable.Columns.Contains(name);
    }

    /// <summary>
    /// Requires the table to exist, and the row and column to be present.
    /// </summary>
    public object this[int row, string col]
    {
        get { return _calcTable.Rows[row][col]; }
        set { _calcTable.Rows[row][col] = value; }
    }

    public void Rename(string oldName, string newName)
    {
        if (_calcTable != null && _calcTable.Columns.Contains(oldName))
        {
            _calcTable.Columns.Remove(oldName);
            Update(newName);
        }
    }

    public void Remove(string name)
    {
        if (_calcTable != null && _calcTable.Columns.Contains(name))
        {
            _calcTable.Columns.Remove(name);
        }
    }

    public void ClearRows()
    {
        if (_calcTable != null)
        {
            _calcTable.Rows.Clear();
        }
        Update();
    }

    public void Update()
    {
        if (_calcTable == null)
        {
            _calcTable = new DataTable("UnboundCalcData");
            // The first call only creates an empty table; rows are added on a later call, once a
            // column exists.
            return;
        }
        if (_calcTable.Columns.Count > 0)
        {
            // For example, RowCount 5 with 3 rows adds two blank rows, and RowCount 1 removes rows
            // from the end down to one.
            int newRows = RowCount;
            if (newRows > _calcTable.Rows.Count)
            {
                for (int i = _calcTable.Rows.Count; i < newRows; i++)
                {
                    _calcTable.Rows.Add(_calcTable.NewRow());
                }
            }
            else if (newRows < _calcTable.Rows.Count)
            {
                for (int i = _calcTable.Rows.Count - 1; i >= newRows; i--)
                {
                    _calcTable.Rows.RemoveAt(i);
                }
            }
        }
    }

    public void Update(System.ComponentModel.ListChangedEventArgs e)
    {
        if (_calcTable == null) { Update(); return; }
        // Other change types, such as ItemChanged, leave the table untouched.
        switch (e.ListChangedType)
        {
            case ListChangedType.ItemAdded:
            case ListChangedType.ItemDeleted:
            case ListChangedType.Reset:
                {
                    ClearRows();
                    break;
                }
        }
    }

    public void Update(string columnName, bool clear = false)
    {
        if (_calcTable == null)
        {
            _calcTable = new DataTable("UnboundCalcData");
        }
        if (!_calcTable.Columns.Contains(columnName))
        {
            _calcTable.Columns.Add(columnName, typeof(object));
            // Adding a column resizes the table, so the new column has a cell for every source
            // row.
            Update();
        }
        else if (clear)
        {
            foreach (DataRow row in _calcTable.Rows)
            {
                row[columnName] = null;
            }
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            _calcTable?.Dispose();
            _calcTable = null;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
