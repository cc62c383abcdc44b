/*
 * Lays out a grid's fixed header area and its data records when fields span several rows or
 * columns. Header fields and data fields are expanded into row-by-column slot tables (_headers and
 * _dataHeaderInfos), where every cell a field covers holds a reference to that field. Update
 * rebuilds both tables and resizes the fixed rows, then either refreshes the grid rows through the
 * context or calls ApplyLayout, which inserts or moves columns and writes captions. Queries such
 * as GetCellRange and GetFieldNameByPos read these tables and treat consecutive scrollable rows
 * that share a DataIndex as one record. Nothing is rebuilt until Headers or DataFields is first
 * set, and calls between BeginUpdate and EndUpdate defer the rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.Win.FlexGrid;
using C1.Win.FlexGrid.MultiRow;

class MultiRowManager : MultiRowHostBase, IFlexGridMultiRow
{
    private const string c_nameFormat = "MultiRowColumn{0}";

    #region Fields
    /// <summary>
    /// Set by Initialilze; until then Update returns early, so the collections below may still be
    /// null.
    /// </summary>
    bool _init;
    /// <summary>
    /// Nesting depth of BeginUpdate; any non-zero value suppresses Update, UpdateHeaderRows and
    /// UpdateBindingFields.
    /// </summary>
    int _updating;
    GridContext _ext;
    /// <summary>
    /// True when any data field spans more than one column; together with _fieldRowCount it drives
    /// IsMultiRow.
    /// </summary>
    bool _containsMergedHeaderField;
    /// <summary>
    /// Columns inserted by ApplyLayout, keyed by the index they were inserted at, so
    /// RemoveMultiRowColumns can take them out again.
    /// </summary>
    Dictionary<int, Column> _multiRowColmns;
    Dictionary<string, IMultiRowFieldInfo> _dataFieldInfos;
    /// <summary>
    /// Slot table for data fields: one list per data row, indexed by column, holding the covering
    /// field or null.
    /// </summary>
    IList<IList<IMultiRowFieldInfo>> _dataHeaderInfos;
    IMultiRowFieldInfo[] _headerFields;
    /// <summary>
    /// Slot table built the same way from _headerFields.
    /// </summary>
    IList<IList<IMultiRowFieldInfo>> _headers;
    /// <summary>
    /// Raised while the context rebuilds grid rows, so any Update reached during that rebuild
    /// returns immediately.
    /// </summary>
    bool _fixedRowUpdating;
    int _fieldRowCount = 1;
    int _headerRowCount;
    #endregion

    #region Constructor
    public MultiRowManager(GridContext ext)
    {
        _ext = ext;
        // Starts with one data row and no header rows, so Enabled is false and every query falls
        // back to single-cell behaviour.
        UpdateFieldBounds();
    }
    #endregion

    #region Methods
    private void Initialilze()
    {
        _multiRowColmns = new Dictionary<int, Column>();
        _dataFieldInfos = new Dictionary<string, IMultiRowFieldInfo>();
        _dataHeaderInfos = new List<IList<IMultiRowFieldInfo>>();
        _headers = new List<IList<IMultiRowFieldInfo>>();
        _init = true;
    }

    private void UpdateFieldBounds()
    {
        // A single data row per record is the layout used when no data fields are defined.
        _fieldRowCount = 1;
    }

    private void Update()
    {
        if (_updating != 0 || !_init || _fixedRowUpdating)
            return;

        // Captured before the rebuild so that DoUpdate learns whether the multi-row state flipped.
        bool wasMultiRow = IsMultiRow;
        UpdateHeaderRows();
        UpdateMultiRow();
        UpdateGridRows();

        // When DoUpdate declines (no flip, and grid unbound or not multi-row), the layout is
        // applied directly here.
        if (!DoUpdate(!(wasMultiRow == IsMultiRow)))
            ApplyLayout();
    }

    private bool DoUpdate(bool multiRowChanged)
    {
        // A change in multi-row state always forces the row refresh; otherwise it is done only for
        // a bound multi-row grid.
        if (!multiRowChanged)
        {
            if (!_ext.IsBound() || !IsMultiRow)
                return false;
        }

        var grid = _ext.Grid;
        _fixedRowUpdating = true;
        _ext.UpdateGridRows(grid, true);
        _fixedRowUpdating = false;

        var desc = grid.GroupDescriptions;
        // Grouped data is re-read so that group rows are rebuilt against the new fixed-row layout.
        if (desc != null && desc.Count > 0)
            grid.RefreshDataSource();
        return true;
    }

    private void UpdateMultiRow()
    {
        _containsMergedHeaderField = false;
        if (_dataFieldInfos.Count == 0)
        {
            _dataHeaderInfos.Clear();
            UpdateFieldBounds();
            return;
        }

        _dataHeaderInfos.Clear();
        int groupLastMergedCell = 0;
        foreach (KeyValuePair<string, IMultiRowFieldInfo> item in _dataFieldInfos)
        {
            var headerInfo = item.Value;
            // The flag is recomputed on each rebuild, so IsMultiRow reflects only the current
            // fields.
            _containsMergedHeaderField |= (headerInfo.FirstCol != headerInfo.LastCol);
            // AddHeaderField returns the exclusive end column of the field just added; the value
            // kept is the one returned for the final entry enumerated.
            groupLastMergedCell = AddHeaderField(_dataHeaderInfos, item.Value);
        }
        // The table has one list per row up to the largest LastRow, so fields covering rows 0..1
        // give two data rows per record.
        _fieldRowCount = _dataHeaderInfos.Count();

        foreach (IList<IMultiRowFieldInfo> headers in _dataHeaderInfos)
        {
            // Pads every data row with null slots to that column count, so lookups by column see
            // equal-length rows up to it.
            EnsureHeaderCountForField(headers, groupLastMergedCell);
        }
    }

    private void UpdateHeaderRows()
    {
        if (_updating != 0)
            return;

        _headers.Clear();
        _headerRowCount = 0;

        if (_headerFields == null || _headerFields.Count() == 0)
            return;

        int lastMergedCell = 0;
        foreach (IMultiRowFieldInfo headerRow in _headerFields)
            lastMergedCell = AddHeaderField(_headers, headerRow);
        _headerRowCount = _headers.Count();

        foreach (IList<IMultiRowFieldInfo> headers in _headers)
        {
            EnsureHeaderCountForField(headers, lastMergedCell);
        }
    }

    /// <summary>
    /// Writes field into every slot it spans. For FirstRow 0, LastRow 1, FirstCol 2 and LastCol 3,
    /// rows 0 and 1 become [null, null, f, f] and 4 is returned; a null field adds nothing and
    /// returns 0.
    /// </summary>
    private int AddHeaderField(IList<IList<IMultiRowFieldInfo>> fieldInfoRows, IMultiRowFieldInfo field)
    {
        if (field == null)
            return 0;
        IMultiRowFieldInfo info = field;

        // Grows the table until row LastRow exists.
        while (fieldInfoRows.Count <= info.LastRow)
            fieldInfoRows.Add(new List<IMultiRowFieldInfo>());

        int lastCol = info.LastCol + 1;
        for (int i = info.FirstRow; i <= info.LastRow; i++)
        {
            IList<IMultiRowFieldInfo> headerList = fieldInfoRows[i];
            // Pads with nulls up to FirstCol so that the appends below land at index j; later
            // fields overwrite earlier ones in shared slots.
            EnsureHeaderCountForField(headerList, info.FirstCol);

            for (int j = info.FirstCol; j < lastCol; j++)
            {
                if (headerList.Count > j)
                    headerList[j] = field;
                else
                    headerList.Add(field);
            }
        }

        return lastCol;
    }

    private void EnsureHeaderCountForField(IList<IMultiRowFieldInfo> headerList, int length)
    {
        while (headerList.Count < length)
            headerList.Add(null);
    }

    private void RemoveMultiRowColumns()
    {
        foreach (KeyValuePair<int, Column> item in _multiRowColmns)
        {
            Column col = item.Value;
            if (_ext.Cols.Contains(col))
                _ext.Cols.Remove(col);
        }

        _multiRowColmns.Clear();
    }

    /// <summary>
    /// Walks upward while rows keep the same DataIndex and returns the topmost such row. With rows
    /// 4 to 6 sharing DataIndex 2, row 6 yields 4.
    /// </summary>
    private int GetGroupFirstCellIndex(int rowIndex, int groupIndex)
    {
        RowCollection rows = _ext.Rows;
        int result = rowIndex;
        for (int i = rowIndex - 1; i >= 0; i--)
        {
            if (rows[i].DataIndex != groupIndex)
                break;
            result = i;
        }
        return result;
    }

    /// <summary>
    /// Maps a slot to grid rows. rowFirst shifts groupRowIndex back by the slot's offset inside the
    /// field: at grid row 7, slot row 2 and a field on rows 1..2, the range is rows 6..7. When
    /// lastMultiRow is set, a header field on the last header row and the same field in data row 0
    /// are joined into one vertical range.
    /// </summary>
    private CellRange SelectingCell(IList<IList<IMultiRowFieldInfo>> headersList, int groupRowIndex, int colIndex, int fieldRowIndex, bool lastMultiRow)
    {
        IMultiRowFieldInfo info = GetDataFieldInfo(headersList, fieldRowIndex, colIndex);
        if (info != null)
        {
            // groupRowIndex is the grid row and fieldRowIndex is the row inside the slot table, so
            // their difference locates the field's top row in the grid.
            int rowFirst = groupRowIndex + info.FirstRow - fieldRowIndex;
            int rowLast = rowFirst + (info.LastRow - info.FirstRow);

            if (lastMultiRow)
            {
                if (object.ReferenceEquals(headersList, _headers))
                {
                    // include multi-header 
                    if (rowLast == _headerRowCount - 1)
                    {
                        var dataHeaderInfo = GetDataFieldInfo(_dataHeaderInfos, 0, colIndex);
                        if (dataHeaderInfo != null && IsSameField(info, dataHeaderInfo))
                            rowLast += dataHeaderInfo.LastRow - dataHeaderInfo.FirstRow + 1;
                    }
                }
                else
                {
                    if (fieldRowIndex == 0)
                    {
                        var headerInfo = GetDataFieldInfo(_headers, _headerRowCount - 1, colIndex);
                        if (headerInfo != null && IsSameField(info, headerInfo))
                            rowFirst = headerInfo.FirstRow;
                    }
                }
            }

            return new CellRange(_ext, rowFirst, info.FirstCol, rowLast, info.LastCol);
        }

        // An empty slot in the fixed area spans every fixed row of that column; elsewhere it stays
        // a single cell.
        if (groupRowIndex < _ext.Rows.Fixed)
            return new CellRange(_ext, 0, colIndex, _ext.Rows.Fixed - 1, colIndex);
        else
            return new CellRange(_ext, groupRowIndex, colIndex, groupRowIndex, colIndex);
    }

    /// <summary>
    /// Rows are not compared, so a header field and a data field placed on different rows still
    /// match when name, caption and columns agree.
    /// </summary>
    private bool IsSameField(IMultiRowFieldInfo info1, IMultiRowFieldInfo info2)
    {
        return (info1.Name == info2.Name) &&
            (info1.Caption == info2.Caption) &&
            (info1.LastCol == info2.LastCol) &&
            (info1.FirstCol == info2.FirstCol);
    }

    /// <summary>
    /// Returns null for a negative or out-of-range row, a column beyond the row's list, or an empty
    /// slot.
    /// </summary>
    private IMultiRowFieldInfo GetDataFieldInfo(IList<IList<IMultiRowFieldInfo>> headerInfos, int rowIndex, int colIndex)
    {
        if (rowIndex >= 0 && headerInfos.Count > rowIndex)
        {
            IList<IMultiRowFieldInfo> infoList = headerInfos[rowIndex];
            if (infoList.Count > colIndex)
            {
                IMultiRowFieldInfo info = infoList[colIndex];
                if (info != null)
                    return info;
            }
        }

        return null;
    }

    private void UpdateBindingFields()
    {
        if (_updating != 0)
            return;

        #region Sets the caption for the data fields in multi-row.
        if (_dataFieldInfos.Count > 0)
        {
            foreach (KeyValuePair<string, IMultiRowFieldInfo> item in _dataFieldInfos)
            {
                var info = item.Value;
                // Data fields are numbered from 0 below the header rows, so their grid rows are
                // offset by _headerRowCount.
                int lastRow = (info.LastRow + _headerRowCount);
                for (int i = info.FirstRow + _headerRowCount; i <= lastRow; i++)
                {
                    // Grid bounds cut the loops short, so fields placed beyond the current rows or
                    // columns are partly or wholly skipped.
                    if (i >= _ext.Rows.Count)
                        break;

                    Row row = _ext.Rows[i];
                    for (int j = info.FirstCol; j <= info.LastCol; j++)
                    {
                        if (j >= _ext.Cols.Count)
                            break;
                        row[j] = info.Caption;
                    }
                }
            }
        }
        #endregion

        #region Sets the captions for the fixed headers.
        if (_headerFields != null)
        {
            // Header field rows are used as grid rows directly, without an offset.
            foreach (var info in _headerFields)
            {
                for (int i = info.FirstRow; i <= info.LastRow; i++)
                {
                    if (i >= _ext.Rows.Count)
                        break;

                    Row row = _ext.Rows[i];
                    for (int j = info.FirstCol; j <= info.LastCol; j++)
                    {
                        if (j >= _ext.Cols.Count)
                            break;
                        row[j] = info.Caption;
                    }
                }
            }
        }
        #endregion
    }

     private void UpdateGridRows()
    {
        // Only an unbound grid has its row collection resized here. Going from 1 to 3 fixed rows
        // inserts 2 rows at index 1, and going from 4 to 2 removes rows 2 and 3.
        if (!_ext.IsBound())
        {
            int oldFixedCount = _ext.Rows.Fixed;
            int newFixedCount = _fieldRowCount + _headerRowCount;

            int rowCountDiff = newFixedCount - oldFixedCount;
            if (rowCountDiff > 0)
                _ext.Rows.InsertRange(oldFixedCount, rowCountDiff);
            else if (rowCountDiff < 0)
                _ext.Rows.RemoveRange(newFixedCount, -1 * rowCountDiff); // Removes rows from the end
        }

        // Set in both the bound and the unbound case.
        _ext.Rows.Fixed = _fieldRowCount + _headerRowCount;
    }

    /// <summary>
    /// For a scrollable row, returns its offset inside its DataIndex group; for a fixed row,
    /// returns its index among the data-field rows below the headers.
    /// </summary>
    private int GetSourceIndex(int index)
    {
        RowCollection fieldRows = _ext.Rows;
        return (index >= fieldRows.Fixed) ? index - GetGroupFirstCellIndex(index, fieldRows[index].DataIndex) : index - _headerRowCount;
    }

    #endregion

    #region Properties
    public bool IsApplying
    {
        get { return _fixedRowUpdating; }
        private set { _fixedRowUpdating = value; }
    }

    public int DataRowCount
    {
        get { return _fieldRowCount; }
        private set { _fieldRowCount = value; }
    }

    public int HeaderRowCount
    {
        get { return _headerRowCount; }
        private set { _headerRowCount = value; }
    }
    #endregion

    #region IFlexGridMultiRow

    public bool Enabled
    {
        // Any header row, or more than one data row, turns the multi-row behaviour on.
        get { return (_fieldRowCount > 1 || _headerRowCount > 0); }
    }

    public bool IsMultiRow
    {
        // Unlike Enabled, header rows alone do not count here; a column-spanning data field does.
        get { return (_fieldRowCount > 1 || _containsMergedHeaderField); }
    }

    public bool IsFieldCell(int row, int col)
    {
        if (!Enabled)
            return false;

        // With Enabled, every fixed-row cell is a field cell; below the fixed rows, only columns
        // inserted by ApplyLayout are.
        if (col == 0 && row < _ext.Rows.Fixed)
            return true;

        if (row < _ext.Rows.Fixed) // for column headers
            return true;

        return _multiRowColmns.ContainsKey(col);
    }

    public bool IsHeaderFieldCell(int row, int col)
    {
        // Fixed columns and rows below the header and data-header band are never header field
        // cells.
        if (!Enabled || col < _ext.Cols.Fixed || row >= _headerRowCount + _fieldRowCount)
            return false;

        // With a single data row, the data-header row is checked against the first header row's
        // slots.
        if (row < _headerRowCount || (_fieldRowCount <= 1 && _headers.Count > 0))
        {
            IList<IMultiRowFieldInfo> dataFieldRow = row < _headerRowCount ? _headers[row] : _headers[0];
            return (dataFieldRow.Count > col && dataFieldRow[col] != null);
        }

        return _multiRowColmns.ContainsKey(col);
    }

    public void ApplyLayout()
    {
        if (Enabled)
        {
            if (this.IsMultiRow)
            {
                // Previously inserted columns are removed first, so repeated calls do not add
                // columns twice.
                RemoveMultiRowColumns();
                foreach (KeyValuePair<string, IMultiRowFieldInfo> multiRowField in _dataFieldInfos)
                {
                    IMultiRowFieldInfo fieldInfo = multiRowField.Value;

                    for (int i = fieldInfo.FirstCol; i <= fieldInfo.LastCol; i++)
                    {
                        // Columns shared by several fields are inserted once; each is named from
                        // c_nameFormat with its index, e.g. MultiRowColumn2.
                        if (_multiRowColmns.ContainsKey(i))
                            continue;

                        Column newColumn = _ext.Cols.Insert(i);
                        newColumn.Name = string.Format(c_nameFormat, i);
                        _multiRowColmns.Add(i, newColumn);
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, IMultiRowFieldInfo> item in _dataFieldInfos)
                {
                    // Without multi-row, the grid column named like the field is moved to the
                    // field's FirstCol; missing columns and targets beyond the column count are
                    // skipped.
                    Column column = _ext.Cols[item.Key];
                    if (column == null)
                        continue;

                    int index = item.Value.FirstCol;
                    if (index < _ext.Cols.Count)
                    {
                        if (column.Index != index)
                            column.Move(index);
                    }
                }
            }

            UpdateBindingFields();
        }
    }

    public string GetFieldNameByPos(int row, int col)
    {
        var cols = _ext.Cols;

        if (col < _ext.Cols.Fixed)
            return null;

        if (Enabled)
        {
            if (row < _headerRowCount)
            {
                // In multi-row mode, header rows never name a data field.
                if (this.IsMultiRow)
                    return null; // fixed headers

                CellRange hitRange = this.GetCellRange(row, col);
                if (hitRange.EndRow < _headerRowCount)
                    return null; // fixed headers

                // A header cell merged down into the data-header row is resolved as that lower
                // row.
                row = hitRange.EndRow;
            }

            if (this.IsMultiRow)
            {
                // Only MultiRowFieldInfo instances supply a name here; other implementations fall
                // back to the column name.
                MultiRowFieldInfo info = GetDataFieldInfo(_dataHeaderInfos, GetSourceIndex(row), col) as MultiRowFieldInfo;
                if (info != null)
                    return info.Name;
            }
        }

        return cols[col].Name;
    }

    public int GetFieldColumnIndex(int row, int col)
    {
        if (!IsMultiRow)
            return col;

        // Maps a visual position to the index of the grid column named after the field found
        // there.
        string name = GetFieldNameByPos(row, col);
        if (name != null)
            col = _ext.Cols[name].Index;
        return col;
    }

    public string GetFieldCaption(string name)
    {
        Column col = _ext.Cols[name];
        if (col == null)
            return null;

        // The caption is read from the first row below the headers only when such a fixed row
        // exists; a non-string cell falls back to Column.Caption.
        if (_headerRowCount > 0 && _headerRowCount < _ext.Rows.Fixed)
        {
            string caption = _ext.GetData(_headerRowCount, col.Index) as string;
            if (caption != null)
                return caption;
        }

        return col.Caption;
    }

    public CellRange GetCellRange(int row, int col)
    {
        if (Enabled)
        {
            int rowOfGroup = -1;
            int fieldStartRow = row;
            int fieldRowCount;
            bool isHeader = false;
            IList<IList<IMultiRowFieldInfo>> headersList;
            // Inside the header rows, the range is computed against _headers; with a single data
            // row, the data-header row is counted in too, so merges can reach it.
            if (row < _headerRowCount)
            {
                headersList = _headers;
                rowOfGroup = row;
                fieldStartRow = 0;
                fieldRowCount = _headerRowCount;
                if (_fieldRowCount <= 1)
                {
                    isHeader = true;
                    fieldRowCount++;
                }
            }
            else
            {
                headersList = _dataHeaderInfos;
                fieldRowCount = _fieldRowCount;
                if (row < _ext.Rows.Fixed)
                {
                    // For a fixed data-header row, fieldStartRow works out to _headerRowCount.
                    rowOfGroup = row - _headerRowCount;
                    fieldStartRow = row - rowOfGroup;
                    isHeader = _fieldRowCount <= 1;
                }
                else
                {
                    int groupIndex = _ext.Rows[row].DataIndex;
                    // A row with a negative DataIndex keeps rowOfGroup at -1 and gets a
                    // single-cell range.
                    if (groupIndex >= 0)
                    {
                        // With 1 header row, 2 data rows and rows 4 and 5 sharing DataIndex 2 (row
                        // 3 differing), row 5 gets fieldStartRow 4 and rowOfGroup 1.
                        fieldStartRow = GetGroupFirstCellIndex(row, groupIndex);
                        rowOfGroup = row - fieldStartRow;
                    }
                }
            }

            if (rowOfGroup >= 0)
            {
                // Column 0 and columns beyond the first slot row span the whole record vertically;
                // for a header the span starts at row 0.
                if (col == 0 || (headersList.Count > 0 && col >= headersList[0].Count))
                    return new CellRange(_ext, isHeader ? 0 : fieldStartRow, col, fieldStartRow + fieldRowCount - 1, col);
                else
                    return SelectingCell(headersList, row, col, rowOfGroup, isHeader);
            }

        }
        return new CellRange(_ext, row, col, row, col);
    }

    public int GetRowOffset(int row, int col)
    {
        if (!IsMultiRow)
            return col;

        int result = row;
        // In multi-row mode, col is compared with each row's DataIndex walking upward, and the
        // distance to the first row of that run is returned: rows 4 to 6 sharing DataIndex 2 give
        // 2 for row 6.
        for (int i = row; i >= 0; i--)
        {
            if (_ext.Rows[i].DataIndex != col)
                break;
            result = i;
        }

        return row - result;
    }

    public void BeginUpdate()
    {
        _updating++;
    }

    public void EndUpdate()
    {
        // Only the outermost EndUpdate rebuilds; an unmatched call clamps the counter back to
        // zero.
        if (--_updating == 0)
            Update();
        else if (_updating < 0)
            _updating = 0;
    }
    #endregion

    #region IFlexGridMultiRow Properties

    public IEnumerable<IMultiRowFieldInfo> Headers
    {
        get {  return _headerFields; }
        set
        {
            // The setter compares references only; assigning the same sequence object again does
            // nothing.
            if ((object)_headerFields != value)
            {
                if (!_init)
                    Initialilze();

                // The sequence is copied into an array, so later changes to the caller's sequence
                // are not seen.
                _headerFields = value.ToArray();
                Update();
            }
        }
    }

    public IEnumerable<IMultiRowFieldInfo> DataFields
    {
        get
        {
            // An empty field set is reported as null rather than as an empty sequence.
            if (_dataFieldInfos != null && _dataFieldInfos.Count() != 0)
                return _dataFieldInfos.Values.ToArray();
            return null;
        }

        set
        {
            if (!_init)
                Initialilze();

            _dataFieldInfos.Clear();
            if (value != null && value.Count() != 0)
            {
                foreach (IMultiRowFieldInfo dataField in value)
                {
                    // Fields without a name are dropped; Dictionary.Add throws on a repeated name.
                    if (!string.IsNullOrEmpty(dataField.Name))
                        _dataFieldInfos.Add(dataField.Name, dataField);
                }
            }
            // Inserted columns are removed before the rebuild, because they belonged to the
            // previous field layout.
            RemoveMultiRowColumns();
            UpdateFieldBounds();
            Update();
        }
    }

    #endregion

    #region Internal classes

    /// <summary>
    /// Steps through records rather than grid rows when the grid is bound and Enabled: Position
    /// advances once per _fieldRowCount calls to Advance.
    /// </summary>
    internal class RowCursor
    {
        private MultiRowManager _multiRow;
        private int _counter;
        private bool _multiRowActive;
        private int _position;

        public RowCursor(MultiRowManager multiRow, int rangeRow, int rowIndex)
        {
            _multiRow = multiRow;
            _multiRowActive = _multiRow._ext.IsBound() && _multiRow.Enabled;
            if (_multiRowActive)
            {
                // A negative rowIndex starts one step before record 0, so the first Advance lands
                // on it without moving Position.
                if (rowIndex < 0)
                {
                    _counter = -1;
                    rowIndex = 0;
                }
                else
                    _counter = _multiRow.GetRowOffset(rangeRow, rowIndex);
            }

            this.Position = rowIndex;
        }

        public int Position
        {
            get { return this._position; }
            private set { this._position = value; }
        }

        public void Advance()
        {
            if (_multiRowActive)
            {
                _counter++;
                // With 3 data rows and a counter of 2, the next Advance reaches 3, moves Position
                // on and resets the counter to 0.
                if (_counter >= _multiRow._fieldRowCount)
                {
                    _position++;
                    _counter = 0;
                }
            }
            else
                _position++;
        }
    }

    #endregion
}
