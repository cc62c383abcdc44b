using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using C1.Win.FlexGrid.Util;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Represents a collection of <see cref="Column"/> objects in the <see cref="C1FlexGridBase"/> control.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ColumnCollection : RowColCollection
    {
        /// <summary>
        /// Next free storage slot: each column keeps the slot of its cell values for its whole life.
        /// </summary>
        int _nextSlot;
        bool _filterChanged;
        bool _allowHiding;
        RightToLeft _rightToLeft;

        #region Ctor
        internal ColumnCollection(GridContext owner, int count, int fixedCols, int defSize)
        {
            _owner = owner;
            _fixed = fixedCols;
            _list = new ArrayList(count);
            for (int i = 0; i < count; i++)
                _list.Add(NewColumn());
            _defaultSize = defSize;
            UpdateIndicies();
        }

        Column NewColumn()
        {
            Column col = new Column(this, _nextSlot++);
            col.TextDirection = _rightToLeft;
            return col;
        }
        #endregion

        #region Public members
        /// <summary>
        /// Gets the <see cref="Column"/> at the specified index.
        /// </summary>
        /// <param name="index">The index of the column.</param>
        public new Column this[int index]
        {
            get { return (Column)_list[index]; }
        }

        /// <summary>
        /// Gets the <see cref="Column"/> with the specified name.
        /// </summary>
        /// <param name="columnName">The name of the column.</param>
        public Column this[string columnName]
        {
            get { return this[IndexOf(columnName, true)]; }
        }

        /// <summary>
        /// Gets or sets the number of columns in the grid.
        /// </summary>
        [C1Category("Layout")]
        [C1Description("RCC.Count", "Gets or sets the number of columns in the grid.")]
        [DefaultValue(10)]
        public override int Count
        {
            get { return _list.Count; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", RuntimeStrings.Errors.ColsCountMustBePositive);
                if (value == _list.Count) return;
                if (value > _list.Count)
                {
                    int first = _list.Count;
                    while (_list.Count < value)
                        _list.Add(NewColumn());
                    UpdateIndicies();
                    NotifyGridChanged(GridChangedTypeEnum.ColAdded, -1, first, -1, value - 1);
                }
                else
                {
                    int first = value;
                    int last = _list.Count - 1;
                    _list.RemoveRange(value, _list.Count - value);
                    if (_fixed > value) _fixed = value;
                    UpdateIndicies();
                    NotifyGridChanged(GridChangedTypeEnum.ColRemoved, -1, first, -1, last);
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of fixed columns in the grid.
        /// </summary>
        [DefaultValue(1)]
        public override int Fixed
        {
            get { return base.Fixed; }
            set { base.Fixed = value; }
        }

        /// <summary>
        /// Adds a column at the end of the grid.
        /// </summary>
        /// <returns>The new column.</returns>
        public Column Add()
        {
            return Insert(_list.Count);
        }

        /// <summary>
        /// Inserts a column at the specified index.
        /// </summary>
        /// <param name="index">Position of the new column.</param>
        /// <returns>The new column.</returns>
        public Column Insert(int index)
        {
            if (index < 0 || index > _list.Count)
                throw new IndexOutOfRangeException();
            Column col = NewColumn();
            _list.Insert(index, col);
            UpdateIndicies();
            NotifyGridChanged(GridChangedTypeEnum.ColAdded, -1, index, -1, index);
            return col;
        }

        /// <summary>
        /// Inserts columns at the specified index.
        /// </summary>
        /// <param name="index">Position of the first new column.</param>
        /// <param name="count">Number of columns to insert.</param>
        public void InsertRange(int index, int count)
        {
            if (index < 0 || index > _list.Count || count < 0)
                throw new IndexOutOfRangeException();
            for (int i = 0; i < count; i++)
                _list.Insert(index + i, NewColumn());
            UpdateIndicies();
            NotifyGridChanged(GridChangedTypeEnum.ColAdded, -1, index, -1, index + count - 1);
        }

        /// <summary>
        /// Removes the column at the specified index.
        /// </summary>
        /// <param name="index">Index of the column to remove.</param>
        /// <returns>The removed column.</returns>
        public Column Remove(int index)
        {
            Column col = this[index];
            _list.RemoveAt(index);
            if (index < _fixed) _fixed--;
            UpdateIndicies();
            col.parentCollection = null;
            NotifyGridChanged(GridChangedTypeEnum.ColRemoved, -1, index, -1, index);
            return col;
        }

        /// <summary>
        /// Removes a column.
        /// </summary>
        /// <param name="column">The column to remove.</param>
        /// <returns>The removed column.</returns>
        public Column Remove(Column column)
        {
            return Remove(_list.IndexOf(column));
        }

        /// <summary>
        /// Removes columns starting at the specified index.
        /// </summary>
        /// <param name="index">Index of the first column to remove.</param>
        /// <param name="count">Number of columns to remove.</param>
        public void RemoveRange(int index, int count)
        {
            if (index < 0 || count < 0 || index + count > _list.Count)
                throw new IndexOutOfRangeException();
            for (int i = 0; i < count; i++)
                ((Column)_list[index + i]).parentCollection = null;
            _list.RemoveRange(index, count);
            _fixed -= Math.Max(0, Math.Min(_fixed, index + count) - index);
            UpdateIndicies();
            NotifyGridChanged(GridChangedTypeEnum.ColRemoved, -1, index, -1, index + count - 1);
        }

        /// <summary>
        /// Moves a column to a new position.
        /// </summary>
        /// <param name="indexOld">Index of the column to move.</param>
        /// <param name="indexNew">New position of the column.</param>
        public override void Move(int indexOld, int indexNew)
        {
            if (indexOld == indexNew) return;
            base.Move(indexOld, indexNew);
            NotifyGridChanged(GridChangedTypeEnum.ColMoved, -1, indexOld, -1, indexNew);
        }

        /// <summary>
        /// Moves a range of columns to a new position.
        /// </summary>
        /// <param name="index">Index of the first column to move.</param>
        /// <param name="count">Number of columns to move.</param>
        /// <param name="indexNew">New index of the first column moved.</param>
        public override void MoveRange(int index, int count, int indexNew)
        {
            base.MoveRange(index, count, indexNew);
            NotifyGridChanged(GridChangedTypeEnum.ColMoved, -1, index, -1, indexNew);
        }

        /// <summary>
        /// Returns whether a column of the given name exists.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        public bool Contains(string columnName)
        {
            return IndexOf(columnName) >= 0;
        }

        /// <summary>
        /// Returns whether the collection contains the column.
        /// </summary>
        /// <param name="column">The column.</param>
        public bool Contains(Column column)
        {
            return column != null && _list.Contains(column);
        }

        /// <summary>
        /// Gets the index of the column with the given name (case-insensitive), or -1.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        public int IndexOf(string columnName)
        {
            return IndexOf(columnName, 0);
        }

        /// <summary>
        /// Gets the index of the first column with the given name at or after a start index, or -1.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="startIndex">The first index looked at.</param>
        public int IndexOf(string columnName, int startIndex)
        {
            if (string.IsNullOrEmpty(columnName)) return -1;
            for (int i = Math.Max(0, startIndex); i < _list.Count; i++)
                if (string.Compare(((Column)_list[i]).columnName, columnName, StringComparison.OrdinalIgnoreCase) == 0)
                    return i;
            return -1;
        }

        /// <summary>
        /// Gets the index of the column with the given name.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="throwIfMissing">Throw an <see cref="ArgumentException"/> when there is no such column.</param>
        public int IndexOf(string columnName, bool throwIfMissing)
        {
            int index = IndexOf(columnName);
            if (index < 0 && throwIfMissing)
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, RuntimeStrings.Errors.CannotFindColFmt, columnName));
            return index;
        }

        /// <summary>
        /// Gets the index of a column, or -1.
        /// </summary>
        /// <param name="column">The column.</param>
        public int IndexOf(Column column)
        {
            return _list.IndexOf(column);
        }
        #endregion

        #region Internal members
        /// <summary>
        /// Number of storage slots handed out so far.
        /// </summary>
        internal int SlotCount
        {
            get { return _nextSlot; }
        }

        /// <summary>
        /// Set when a filter changed, so the visibility of columns is refreshed.
        /// </summary>
        internal bool FilterChanged
        {
            get { return _filterChanged; }
            set { _filterChanged = value; }
        }

        /// <summary>
        /// Set when columns may be hidden while their layout is refreshed.
        /// </summary>
        internal bool AllowHiding
        {
            get { return _allowHiding; }
            set { _allowHiding = value; }
        }

        /// <summary>
        /// The text direction of the grid; columns pass it on to their sparklines.
        /// </summary>
        internal RightToLeft RightToLeft
        {
            get { return _rightToLeft; }
            set
            {
                _rightToLeft = value;
                foreach (Column col in _list)
                    col.TextDirection = value;
            }
        }

        /// <summary>
        /// The resize areas depend on the sizes: they are recomputed on the next layout.
        /// </summary>
        internal void InvalidateResize()
        {
            Invalidate();
        }

        /// <summary>
        /// Recomputes positions and clears a pending filter change.
        /// </summary>
        protected internal override void Update()
        {
            // an update asked for after a filter change (AllowHiding) completes that change
            if (_allowHiding)
            {
                _filterChanged = false;
                _allowHiding = false;
            }
            base.Update();
        }

        /// <summary>
        /// Builds the layout string of the columns: the collection settings, then each column
        /// whose properties differ from the defaults.
        /// </summary>
        internal string BuildString(bool includeDefaults)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},Columns:",
                Fixed, Frozen, _minSize, _maxSize, 0, DefaultSize);
            for (int i = 0; i < _list.Count; i++)
            {
                string css = this[i].ToCssString(includeDefaults);
                if (!string.IsNullOrEmpty(css))
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}{{{1}}}\t", i, css);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Loads a layout string built by <see cref="BuildString"/>.
        /// </summary>
        internal void ParseString(C1FlexGridBase grid, string value)
        {
            if (string.IsNullOrEmpty(value)) return;
            int colon = value.IndexOf("Columns:", StringComparison.Ordinal);
            string head = colon < 0 ? value : value.Substring(0, colon);
            string[] parts = head.Split(',');
            int n;
            if (parts.Length > 0 && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) Fixed = Math.Max(0, n);
            if (parts.Length > 1 && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) Frozen = Math.Max(0, n);
            if (parts.Length > 2 && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) MinSize = n;
            if (parts.Length > 3 && int.TryParse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) MaxSize = n;
            if (parts.Length > 5 && int.TryParse(parts[5], NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) DefaultSize = n;
            if (colon < 0) return;

            string cols = value.Substring(colon + "Columns:".Length);
            foreach (string item in cols.Split('\t'))
            {
                int brace = item.IndexOf('{');
                if (brace <= 0 || !item.EndsWith("}")) continue;
                int index;
                if (!int.TryParse(item.Substring(0, brace), NumberStyles.Integer, CultureInfo.InvariantCulture, out index) || index < 0)
                    continue;
                if (index >= Count) Count = index + 1;
                this[index].LoadFromCss(grid, item.Substring(brace + 1, item.Length - brace - 2));
            }
        }
        #endregion
    }
}
