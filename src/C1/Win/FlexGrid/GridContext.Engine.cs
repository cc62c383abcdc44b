using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using C1.Win.FlexGrid.Util;
using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Keeps the current cell of a grid model (the cell that has the focus).
    /// </summary>
    internal class CellFocus
    {
        readonly GridContext _owner;

        internal CellFocus(GridContext owner)
        {
            _owner = owner;
            Row = -1;
            Col = -1;
        }

        /// <summary>
        /// Row of the current cell.
        /// </summary>
        internal int Row { get; private set; }

        /// <summary>
        /// Column of the current cell.
        /// </summary>
        internal int Col { get; private set; }

        /// <summary>
        /// Records the current cell after the selection changed.
        /// </summary>
        internal void SetCurrentCell(int row, int col)
        {
            Row = row;
            Col = col;
            // the new-row controller follows the current cell
            if (_owner.Grid != null)
                _owner.Grid.NewRowController.SetCurrentCell(row, col);
        }

        /// <summary>
        /// Gives the focus back to the grid and shows the recorded current cell (after an editor
        /// that had the focus went away).
        /// </summary>
        internal void RestoreCurrentCell()
        {
            C1FlexGridBase grid = _owner.Grid;
            if (grid == null || _owner.IsInvalidCell(Row, Col))
                return;
            if (grid.CanFocus && !grid.Focused)
                grid.Focus();
            grid.ShowCell(Row, Col);
        }

        /// <summary>
        /// Gives the model the first chance at a key: Escape while the current cell lies outside
        /// the grid (after rows or columns were removed) brings it back inside. Returns true when
        /// the key was handled.
        /// </summary>
        internal bool HandleKeyDown(C1FlexGridBase grid, KeyEventArgs e)
        {
            if (grid == null || e == null)
                return false;
            if (e.KeyCode == Keys.Escape && !grid.IsEditing && _owner.IsInvalidCell(Row, Col) &&
                _owner.Rows.Count > _owner.Rows.Fixed && _owner.Cols.Count > _owner.Cols.Fixed)
            {
                grid.Select(_owner.Rows.Fixed, _owner.Cols.Fixed);
                return true;
            }
            return false;
        }
    }

    public partial class GridContext
    {
        #region Grid-wide settings
        CellFocus _cellFocus;
        List<Column> _sortedColumns = new List<Column>();
        // set while a sort runs: the rows it moves or makes again are not sorted again on the
        // columns of the sort before
        bool _sorting;

        /// <summary>
        /// The current cell of the grid.
        /// </summary>
        internal CellFocus CellFocus
        {
            get
            {
                if (_cellFocus == null)
                    _cellFocus = new CellFocus(this);
                return _cellFocus;
            }
        }

        /// <summary>
        /// Whether rows are shown as columns and columns as rows.
        /// </summary>
        internal bool IsTransposed;

        /// <summary>
        /// Set to let the grid handle the loss of the focus even in design mode.
        /// </summary>
        internal bool _forceLostFocus;

        /// <summary>
        /// Set while values are changed by code, so cell selection does not need the focus.
        /// </summary>
        internal bool ReadOnlyValueChange;

        /// <summary>
        /// The column and row separators used by the clipboard text (two different characters).
        /// </summary>
        internal string ClipSeparators = "\t\n";

        /// <summary>
        /// The grid-wide list for the drop-down editor (null when there is none).
        /// </summary>
        internal string ComboList;

        /// <summary>
        /// The grid-wide edit mask (null when there is none).
        /// </summary>
        internal string EditMask;

        /// <summary>
        /// The image drawn on cell buttons (null draws an ellipsis).
        /// </summary>
        internal Image CellButtonImage;

        /// <summary>
        /// The hover mode of the grid.
        /// </summary>
        internal HoverMode HoverMode
        {
            get { return Grid == null ? HoverMode.None : Grid.HoverMode; }
        }

        /// <summary>
        /// Whether the items of the bound list report their errors (IDataErrorInfo).
        /// </summary>
        internal bool SupportsDataErrorInfo()
        {
            if (!IsBound()) return false;
            Type t = ListBindingHelper.GetListItemType(Binding.List);
            if (t != null && typeof(IDataErrorInfo).IsAssignableFrom(t))
                return true;
            return Binding.Count > 0 && Binding.List[0] is IDataErrorInfo;
        }
        #endregion

        #region Editing
        /// <summary>
        /// Whether an edit of the cell must be canceled because the cell can no longer be edited.
        /// </summary>
        internal bool ShouldCancelEdit(int row, int col)
        {
            if (IsInvalidCell(row, col))
                return true;
            if (Grid != null && !Grid.AllowEditing)
                return true;
            return !Rows[row].AllowEditing || !Cols[col].AllowEditing;
        }

        /// <summary>
        /// Whether the grid shows a cell editor.
        /// </summary>
        internal bool IsEditingNow()
        {
            return Grid != null && Grid.IsEditing;
        }

        /// <summary>
        /// Gets the custom editor control of a cell (style element Editor).
        /// </summary>
        internal Control GetSpecialEditor(int row, int col)
        {
            Style s = GetStyleDisplay(row, col);
            return s == null ? null : s.GetAttribute("Editor") as Control;
        }

        /// <summary>
        /// Gets the list of the drop-down editor of a cell: the ComboList of its style, else the
        /// grid's ComboList, else null.
        /// </summary>
        internal string GetComboList(int row, int col)
        {
            Style s = GetStyleDisplay(row, col);
            string list = s == null ? null : s.GetAttribute("ComboList") as string;
            if (string.IsNullOrEmpty(list))
                list = ComboList;
            return string.IsNullOrEmpty(list) ? null : list;
        }

        /// <summary>
        /// Gets the text of the button of a cell whose list is a button ("..." or "|..."), else null.
        /// </summary>
        internal string GetButtonText(int row, int col)
        {
            string list = GetComboList(row, col);
            return list == "..." || list == "|..." ? list : null;
        }

        /// <summary>
        /// Gets the edit mask of a cell's style (null when it has none).
        /// </summary>
        internal string GetMask(int row, int col)
        {
            Style s = GetStyleDisplay(row, col);
            string mask = s == null ? null : s.GetAttribute("EditMask") as string;
            return string.IsNullOrEmpty(mask) ? null : mask;
        }

        /// <summary>
        /// Gets the text shown beside the check box of a boolean cell: the part of its format
        /// ("true text;false text") that matches the value, else null.
        /// </summary>
        internal string GetCheckBoxText(int row, int col)
        {
            Style s = GetStyleDisplay(row, col);
            string format = s == null ? null : s.GetAttribute("Format") as string;
            if (string.IsNullOrEmpty(format) || format.IndexOf(';') < 0)
                return null;
            string[] parts = format.Split(';');
            object value = GetData(row, col);
            bool on = value is bool && (bool)value;
            return on ? parts[0] : parts[1];
        }
        #endregion

        #region Clipboard text
        char ColSeparator { get { return ClipSeparators[0]; } }
        char RowSeparator { get { return ClipSeparators[1]; } }

        /// <summary>
        /// Builds the clipboard text of a range: the cells of a row joined by the column
        /// separator, the rows joined by the row separator.
        /// </summary>
        /// <param name="range">The cells.</param>
        /// <param name="mode">What is copied (data only, or also the headers).</param>
        /// <param name="skipHidden">Leave hidden rows and columns out.</param>
        /// <param name="formatted">Copy the text shown in the cells rather than the values.</param>
        internal string BuildClipString(CellRange range, ClipboardCopyModeEnum mode, bool skipHidden, bool formatted)
        {
            if (!range.IsValid && range.Grid == null)
                range.Grid = this;
            if (IsInvalidCell(range.TopRow, range.LeftCol) || IsInvalidCell(range.BottomRow, range.RightCol))
                return string.Empty;
            List<int> rows = new List<int>();
            for (int r = range.TopRow; r <= range.BottomRow; r++)
                if (!skipHidden || Rows[r].IsVisible)
                    rows.Add(r);
            return BuildClipString(rows, range.LeftCol, range.RightCol, skipHidden, formatted);
        }

        /// <summary>
        /// Builds the clipboard text of the selected rows (list-box selection), all scrollable
        /// columns of each.
        /// </summary>
        internal string BuildListBoxClipString(ClipboardCopyModeEnum mode, bool skipHidden)
        {
            List<int> rows = new List<int>();
            for (int r = Rows.Fixed; r < Rows.Count; r++)
                if (Rows[r].Selected && (!skipHidden || Rows[r].IsVisible))
                    rows.Add(r);
            return BuildClipString(rows, Cols.Fixed, Cols.Count - 1, skipHidden, true);
        }

        string BuildClipString(List<int> rows, int c1, int c2, bool skipHidden, bool formatted)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < rows.Count; i++)
            {
                if (i > 0) sb.Append(RowSeparator);
                bool first = true;
                for (int c = c1; c <= c2; c++)
                {
                    if (skipHidden && !Cols[c].IsVisible) continue;
                    if (!first) sb.Append(ColSeparator);
                    first = false;
                    string text;
                    if (formatted)
                        text = GetDataDisplay(rows[i], c);
                    else
                    {
                        object value = GetData(rows[i], c);
                        text = value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
                    }
                    if (text != null)
                        sb.Append(text.Replace(ColSeparator, ' ').Replace(RowSeparator, ' '));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Pastes clipboard text into the grid, starting at the top left cell of the range.
        /// Returns the size (columns, rows) of the pasted block.
        /// </summary>
        /// <param name="grid">The grid that raises edit events for the cells (null sets the values directly).</param>
        /// <param name="range">Where the text goes.</param>
        /// <param name="value">The text.</param>
        /// <param name="throwIfTooBig">Throw when the text does not fit in the grid (otherwise it is cut).</param>
        /// <param name="fillRange">Fill the range: text smaller than the range is repeated over it.</param>
        /// <param name="trimStart">Remove leading blanks of the values.</param>
        /// <param name="updateEditor">Let the grid's editor show the new value of its cell.</param>
        internal Size SetClipString(C1FlexGridBase grid, CellRange range, string value, bool throwIfTooBig, bool fillRange, bool trimStart, bool updateEditor)
        {
            if (value == null)
                value = string.Empty;
            int top = Math.Max(0, range.TopRow);
            int left = Math.Max(0, range.LeftCol);
            string text = value.Replace("\r\n", RowSeparator.ToString());
            if (text.EndsWith(RowSeparator.ToString()))
                text = text.Substring(0, text.Length - 1);
            string[] lines = text.Split(RowSeparator);
            string[][] cells = lines.Select(l => l.Split(ColSeparator)).ToArray();
            int width = cells.Length == 0 ? 0 : cells.Max(l => l.Length);
            int height = cells.Length;

            if (throwIfTooBig && (top + height > Rows.Count || left + width > Cols.Count))
                throw new ArgumentException(RuntimeStrings.Errors.InvalidCellRange);

            int rowsToFill = height, colsToFill = width;
            if (fillRange && range.IsValid && !range.IsSingleCell)
            {
                // a single value or a smaller block fills the whole range
                rowsToFill = Math.Max(height, range.BottomRow - range.TopRow + 1);
                colsToFill = Math.Max(width, range.RightCol - range.LeftCol + 1);
            }

            int pastedRows = 0, pastedCols = 0;
            int rr = 0;
            for (int i = 0; i < rowsToFill && top + rr < Rows.Count; i++, rr++)
            {
                // hidden rows are skipped
                while (top + rr < Rows.Count && !Rows[top + rr].IsVisible) rr++;
                if (top + rr >= Rows.Count) break;
                string[] line = cells[i % height];
                int cc = 0;
                for (int j = 0; j < colsToFill && left + cc < Cols.Count; j++, cc++)
                {
                    while (left + cc < Cols.Count && !Cols[left + cc].IsVisible) cc++;
                    if (left + cc >= Cols.Count) break;
                    string cell = j % width < line.Length ? line[j % width] : string.Empty;
                    if (trimStart) cell = cell.TrimStart();
                    int r = top + rr, c = left + cc;
                    if (grid != null)
                    {
                        if (!ShouldCancelEdit(r, c))
                        {
                            var args = new RowColEventArgs(r, c);
                            grid.OnBeforeEdit(args);
                            if (!args.Cancel)
                            {
                                grid.SetData(r, c, cell, true);
                                grid.OnAfterEdit(args);
                            }
                        }
                    }
                    else
                        SetData(r, c, cell);
                    pastedCols = Math.Max(pastedCols, cc + 1);
                }
                pastedRows = rr + 1;
            }
            if (updateEditor && grid != null && grid.IsEditing)
                grid.Invalidate();
            return new Size(pastedCols, pastedRows);
        }
        #endregion

        #region Find
        /// <summary>
        /// Finds the first row at or after <paramref name="rowStart"/> whose cell in the column
        /// shows the text. Returns -1 when no row matches.
        /// </summary>
        internal int FindRow(string strFind, int rowStart, int col, bool caseSensitive, bool fullMatch, bool wrap, bool findRegex)
        {
            if (strFind == null || IsInvalidCol(col))
                return -1;
            Regex regex = null;
            if (findRegex)
                regex = new Regex(strFind, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
            StringComparison cmp = caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            return FindRow(rowStart, wrap, r =>
            {
                string text = GetDataDisplay(r, col) ?? string.Empty;
                if (regex != null)
                    return fullMatch ? regex.Match(text).Value.Length == text.Length && regex.IsMatch(text) : regex.IsMatch(text);
                return fullMatch ? string.Equals(text, strFind, cmp) : text.StartsWith(strFind, cmp);
            });
        }

        /// <summary>
        /// Finds the first row at or after <paramref name="rowStart"/> whose cell in the column
        /// holds a value equal to <paramref name="objFind"/>. Returns -1 when no row matches.
        /// </summary>
        internal int FindRow(object objFind, int rowStart, int col, bool wrap)
        {
            if (IsInvalidCol(col))
                return -1;
            return FindRow(rowStart, wrap, r =>
            {
                object value = GetData(r, col);
                if (value == null || objFind == null)
                    return value == objFind;
                if (value.Equals(objFind))
                    return true;
                try
                {
                    return Types.Compare(value, objFind) == 0;
                }
                catch
                {
                    return false;
                }
            });
        }

        /// <summary>
        /// Finds the first row at or after <paramref name="rowStart"/> whose cell text in the
        /// column matches the regular expression. Returns -1 when no row matches.
        /// </summary>
        internal int FindRowRegex(string pattern, int rowStart, int col, bool wrap)
        {
            return FindRow(pattern, rowStart, col, true, false, wrap, true);
        }

        int FindRow(int rowStart, bool wrap, Func<int, bool> match)
        {
            int count = Rows.Count;
            int first = Rows.Fixed;
            if (rowStart < first) rowStart = first;
            for (int r = rowStart; r < count; r++)
                if (match(r)) return r;
            if (wrap)
                for (int r = first; r < rowStart && r < count; r++)
                    if (match(r)) return r;
            return -1;
        }
        #endregion

        #region Sorting
        /// <summary>
        /// The sorted columns, the first one being the main sort key.
        /// </summary>
        internal List<Column> SortedColumns
        {
            get { return _sortedColumns; }
        }

        /// <summary>
        /// Whether rows added or moved must be sorted again to keep the current sort.
        /// </summary>
        internal bool HasActiveSort()
        {
            return IsBound() && Binding.BindingList != null && Binding.BindingList.SupportsSorting && Binding.BindingList.IsSorted;
        }

        /// <summary>
        /// Sorts the rows again on the sorted columns (see <see cref="HasActiveSort"/>).
        /// </summary>
        internal void ReapplySort()
        {
            if (_sortedColumns.Count == 0 || _sorting)
                return;
            List<int> cols = _sortedColumns.Where(c => c.Index >= 0).Select(c => c.Index).ToList();
            if (cols.Count > 0)
                Sort(SortFlags.UseColSort, Rows.Fixed, Rows.Count - 1, cols);
        }

        /// <summary>
        /// Sorts a range of rows with a comparer of rows.
        /// </summary>
        internal void Sort(int rowStart, int rowCount, IComparer comparer)
        {
            if (rowStart < 0 || rowStart + rowCount > Rows.Count)
                throw new ArgumentOutOfRangeException("rowStart");
            // the footer rows and the new-row template stay at the end
            while (rowCount > 0 && (Rows[rowStart + rowCount - 1].IsGroupRow || Rows[rowStart + rowCount - 1].IsNew))
                rowCount--;
            if (comparer == null || rowCount <= 1)
                return;
            FinishPendingEdit();
            // keep the row order as the tie-break (see RowComparer)
            Rows.Update();
            ArrayList range = new ArrayList(Rows._list.GetRange(rowStart, rowCount));
            range.Sort(comparer);
            Rows._list.SetRange(rowStart, range);
            Rows.UpdateIndicies();
            Rows.Update();
            OnGridChanged(GridChangedTypeEnum.RowMoved);
        }

        /// <summary>
        /// Sorts the rows from <paramref name="r1"/> to <paramref name="r2"/> on the columns. A
        /// bound list that can sort is sorted itself (so edits keep going to the right items);
        /// otherwise the grid rows are reordered.
        /// </summary>
        internal void Sort(SortFlags order, int r1, int r2, IEnumerable<int> columns)
        {
            List<int> cols = columns.Where(c => !IsInvalidCol(c)).ToList();
            if (cols.Count == 0)
                return;
            FinishPendingEdit();
            _sorting = true;
            try
            {
                if (IsBound() && Binding.BindingList != null && Binding.BindingList.SupportsSorting)
                {
                    List<int> props = new List<int>();
                    List<ListSortDirection> dirs = new List<ListSortDirection>();
                    foreach (int c in cols)
                    {
                        SortFlags f = (order & SortFlags.UseColSort) != 0 ? Cols[c].Sort : order;
                        int p = Binding.GetColumnIndex(Cols[c].columnName);
                        if (p < 0 || (f & (SortFlags.Ascending | SortFlags.Descending)) == 0)
                            continue;
                        props.Add(p);
                        dirs.Add((f & SortFlags.Descending) != 0 ? ListSortDirection.Descending : ListSortDirection.Ascending);
                    }
                    if (props.Count == cols.Count && Binding.ApplySort(props, dirs))
                        return;
                }

                int first = Math.Max(Rows.Fixed, Math.Min(r1, r2));
                int last = Math.Min(Rows.Count - 1, Math.Max(r1, r2));
                if (last <= first)
                    return;
                Sort(first, last - first + 1, new RowComparer(this, order, cols));
            }
            finally
            {
                _sorting = false;
            }
        }

        /// <summary>
        /// Records the sort of the columns (shown by the sort glyphs); a column of -1 or the flag
        /// None clears the sort. The columns' own Sort is kept (UseColSort reads it, also after a
        /// row move cleared the glyphs).
        /// </summary>
        internal void UpdateSortGlyphs(IEnumerable<SortFlags> orders, IEnumerable<int> columns)
        {
            List<SortFlags> o = orders.ToList();
            List<int> c = columns.ToList();
            _sortedColumns.Clear();
            for (int i = 0; i < c.Count; i++)
            {
                if (IsInvalidCol(c[i])) continue;
                SortFlags f = i < o.Count ? o[i] : o.LastOrDefault();
                Column col = Cols[c[i]];
                if (f == SortFlags.UseColSort)
                    f = col.Sort;
                else
                    col.sortFlags = f;
                if ((f & (SortFlags.Ascending | SortFlags.Descending)) != 0)
                    _sortedColumns.Add(col);
            }
            OnGridChanged(GridChangedTypeEnum.RepaintGrid);
        }
        #endregion

        #region Row properties
        /// <summary>
        /// Gets the named columns as properties of a row (for binding to a row).
        /// </summary>
        internal PropertyDescriptorCollection GetRowProperties(Row row)
        {
            List<PropertyDescriptor> list = new List<PropertyDescriptor>();
            for (int c = 0; c < Cols.Count; c++)
            {
                string name = Cols[c].columnName;
                if (!string.IsNullOrEmpty(name) && !list.Any(p => p.Name == name))
                    list.Add(new RowCellPropertyDescriptor(Cols[c]));
            }
            return new PropertyDescriptorCollection(list.ToArray());
        }

        /// <summary>
        /// A column seen as a property of the rows.
        /// </summary>
        class RowCellPropertyDescriptor : PropertyDescriptor
        {
            readonly Column _col;

            internal RowCellPropertyDescriptor(Column col)
                : base(col.columnName, null)
            {
                _col = col;
            }

            public override Type ComponentType { get { return typeof(Row); } }
            public override bool IsReadOnly { get { return !_col.AllowEditing; } }
            public override Type PropertyType { get { return _col.DataType ?? typeof(object); } }
            public override bool CanResetValue(object component) { return false; }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }

            public override object GetValue(object component)
            {
                return ((Row)component)[_col.Index];
            }

            public override void SetValue(object component, object value)
            {
                ((Row)component)[_col.Index] = value;
            }
        }
        #endregion
    }
}
