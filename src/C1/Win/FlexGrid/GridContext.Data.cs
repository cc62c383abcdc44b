using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using C1.Win.FlexGrid.Util;
using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
    public partial class GridContext
    {
        #region Cell storage
        // Unbound values are kept per row, in Row.columnValues, at the column's storage slot
        // (Column.dataIndexValue), so moving a column keeps its values. The extras of a cell
        // (style, check state, image, user data) are kept the same way in Row.cellData.

        static object GetSlot(ArrayList list, int slot)
        {
            if (list == null || slot < 0 || slot >= list.Count) return null;
            return list[slot];
        }

        static ArrayList SetSlot(ArrayList list, int slot, object value, int size)
        {
            if (list == null)
            {
                if (value == null) return null;
                list = new ArrayList(Math.Max(size, slot + 1));
            }
            while (list.Count < Math.Max(size, slot + 1))
                list.Add(null);
            list[slot] = value;
            return list;
        }

        /// <summary>
        /// Gets the extras of a cell, creating them when asked.
        /// </summary>
        internal CellData GetCellData(int row, int col, bool create)
        {
            Row r = Rows[row];
            Column c = Cols[col];
            CellData cd = GetSlot(r.cellData, c.dataIndexValue) as CellData;
            if (cd == null && create)
            {
                cd = new CellData();
                r.cellData = SetSlot(r.cellData, c.dataIndexValue, cd, Cols.SlotCount);
            }
            return cd;
        }

        /// <summary>
        /// Gets the index of the bound property of a cell, or -1 when the cell keeps its own value.
        /// </summary>
        internal int GetBoundProperty(int row, int col)
        {
            if (Binding == null || !Binding.IsBound || row < Rows.Fixed)
                return -1;
            Row r = Rows[row];
            if (r.DataIndex < 0 || r.DataIndex >= Binding.Count)
                return -1;
            return Binding.GetColumnIndex(GetBoundFieldName(row, col));
        }
        #endregion

        #region Data
        /// <summary>
        /// Gets the value of a cell.
        /// </summary>
        internal object GetData(int row, int col)
        {
            if (IsExpressionCell(row, col))
                return GetExpressionValue(row, col);
            int prop = GetBoundProperty(row, col);
            if (prop >= 0)
                return Binding.GetValue(Rows[row].DataIndex, prop);
            return GetSlot(Rows[row].columnValues, Cols[col].dataIndexValue);
        }

        /// <summary>
        /// Gets the value of a cell; with <paramref name="getCheck"/>, the check state of a cell
        /// that holds a check box instead.
        /// </summary>
        internal object GetData(int row, int col, bool getCheck)
        {
            if (getCheck)
            {
                CellData cd = GetCellData(row, col, false);
                if (cd != null && cd.checkState != CheckEnum.None)
                    return cd.checkState;
            }
            return GetData(row, col);
        }

        /// <summary>
        /// Sets the value of a cell and notifies the grid.
        /// </summary>
        internal bool SetData(int row, int col, object value)
        {
            return SetData(row, col, value, true, true);
        }

        /// <summary>
        /// Sets the value of a cell.
        /// </summary>
        /// <param name="row">Row index.</param>
        /// <param name="col">Column index.</param>
        /// <param name="value">New value.</param>
        /// <param name="coerce">Convert the value to the cell's data type (fixed cells are never converted); false is returned when it can't be converted.</param>
        /// <param name="notify">Raise a CellChanged notification.</param>
        internal bool SetData(int row, int col, object value, bool coerce, bool notify)
        {
            if (IsInvalidCell(row, col))
                throw new IndexOutOfRangeException();
            if (coerce && value != null && row >= Rows.Fixed && col >= Cols.Fixed)
            {
                Type t = GetCellType(row, col);
                if (t != null && t != typeof(object))
                {
                    try
                    {
                        object coerced = Types.Coerce(value, t);
                        // Coerce gives null for what it can't convert; only empty text clears
                        if (coerced == null && !"".Equals(value))
                            return false;
                        value = coerced;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            int prop = GetBoundProperty(row, col);
            if (prop >= 0)
            {
                try
                {
                    Binding.SetValue(Rows[row].DataIndex, prop, value);
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                Row r = Rows[row];
                r.columnValues = SetSlot(r.columnValues, Cols[col].dataIndexValue, value, Cols.SlotCount);
            }

            if (notify)
                OnGridChanged(GridChangedTypeEnum.CellChanged, row, col);
            return true;
        }

        /// <summary>
        /// Gets the data type of a cell (from its style, its row or its column).
        /// </summary>
        internal Type GetCellType(int row, int col)
        {
            return GetDataType(GetStyleDisplay(row, col));
        }

        static Type GetDataType(Style s)
        {
            return s == null ? null : s.GetAttribute("DataType") as Type;
        }

        static bool IsBoolType(Type t)
        {
            return t == typeof(bool) || t == typeof(bool?);
        }

        /// <summary>
        /// Gets the text shown in a cell.
        /// </summary>
        internal string GetDataDisplay(int row, int col)
        {
            Image img;
            CheckEnum chk;
            return GetDataDisplay(row, col, out img, out chk);
        }

        /// <summary>
        /// Gets the text, the image and the check state shown in a cell.
        /// </summary>
        internal string GetDataDisplay(int row, int col, out Image img, out CheckEnum chk)
        {
            img = null;
            chk = CheckEnum.None;
            if (IsInvalidCell(row, col))
                return string.Empty;

            object value = GetData(row, col);
            Style s = GetStyleDisplay(row, col);
            CellData cd = GetCellData(row, col, false);
            if (cd != null)
            {
                img = cd.image;
                chk = cd.checkState;
            }

            // images stored as values, or mapped from values
            if (value is Image)
            {
                if (img == null) img = (Image)value;
                return string.Empty;
            }
            IDictionary imageMap = s == null ? null : s.GetAttribute("ImageMap") as IDictionary;
            if (img == null && imageMap != null && value != null && imageMap.Contains(value))
                img = imageMap[value] as Image;

            // boolean values show as check boxes in scrollable cells
            if (row >= Rows.Fixed && col >= Cols.Fixed && (value is bool || IsBoolType(GetDataType(s))))
            {
                if (chk == CheckEnum.None)
                    chk = value is bool && (bool)value ? CheckEnum.Checked : CheckEnum.Unchecked;
                return string.Empty;
            }

            return FormatValue(value, s);
        }

        /// <summary>
        /// Formats a value with the DataMap and Format of a style.
        /// </summary>
        internal static string FormatValue(object value, Style s)
        {
            if (value == null || value is DBNull)
                return string.Empty;

            IDictionary dataMap = s == null ? null : s.GetAttribute("DataMap") as IDictionary;
            if (dataMap != null && dataMap.Contains(value))
            {
                // a multi-column map shows its display column
                if (dataMap is IC1MultiColumnDictionary)
                    return ((IC1MultiColumnDictionary)dataMap).GetDisplayValue(value);
                object mapped = dataMap[value];
                return mapped == null ? string.Empty : mapped.ToString();
            }

            return GridEditorTextBox.FormatValue(value, s == null ? null : s.GetAttribute("Format") as string);
        }
        #endregion

        #region Styles of cells
        /// <summary>
        /// Gets the style assigned to a cell (null when it has none).
        /// </summary>
        internal Style GetStyle(int row, int col)
        {
            CellData cd = GetCellData(row, col, false);
            return cd == null ? null : cd.style;
        }

        /// <summary>
        /// Assigns a style to a cell (null removes it).
        /// </summary>
        internal void SetStyle(int row, int col, Style style)
        {
            CellData cd = GetCellData(row, col, style != null);
            if (cd == null || cd.style == style) return;
            cd.style = style;
            OnGridChanged(GridChangedTypeEnum.StyleApplied, row, col);
        }

        /// <summary>
        /// Gets the style used to paint a cell: its own style, or the style of its row or column,
        /// or the built-in style for its position.
        /// </summary>
        internal Style GetStyleDisplay(int row, int col)
        {
            if (IsInvalidCell(row, col))
                return GetBuiltInStyle(CellStyleEnum.Normal);
            Style cell = GetStyle(row, col);

            // The styles are stacked: the attributes the cell's own style sets come first, then
            // those of its row, then those of its column, then the built-in style of its position.
            Row r = Rows[row];
            Column c = Cols[col];
            Style basis;
            Style rowStyle, colStyle;
            if (row < Rows.Fixed || col < Cols.Fixed)
            {
                basis = GetBuiltInStyle(CellStyleEnum.Fixed);
                rowStyle = r.fixedCellStyle;
                colStyle = c.fixedCellStyle;
            }
            else
            {
                if (r.IsNew)
                    basis = GetBuiltInStyle(CellStyleEnum.NewRow);
                else if (col < Cols.Fixed + Cols.Frozen)
                    basis = GetBuiltInStyle(CellStyleEnum.Frozen);
                else
                {
                    CellStyle rs = r.StyleDisplay;
                    basis = rs != null ? rs._style : GetBuiltInStyle(CellStyleEnum.Normal);
                }
                rowStyle = r.cellStyle;
                colStyle = c.cellStyle;
            }
            if (colStyle != null)
                basis = new Style(colStyle, basis);
            if (rowStyle != null)
                basis = new Style(rowStyle, basis);
            if (cell != null)
                basis = new Style(cell, basis);
            return basis;
        }

        /// <summary>
        /// Gets the style of a cell that holds the cursor.
        /// </summary>
        internal Style GetCursorStyle(int row, int col)
        {
            return new Style(GetBuiltInStyle(CellStyleEnum.Focus), GetStyleDisplay(row, col));
        }
        #endregion

        #region Check boxes, images, user data
        /// <summary>
        /// Gets the check state of a cell: from its value when it holds a boolean, else the state
        /// set with <see cref="SetCheck"/>.
        /// </summary>
        internal CheckEnum GetCheck(int row, int col)
        {
            if (IsInvalidCell(row, col)) return CheckEnum.None;
            CellData cd = GetCellData(row, col, false);
            if (cd != null && cd.checkState != CheckEnum.None)
                return cd.checkState;
            if (row >= Rows.Fixed && col >= Cols.Fixed)
            {
                object value = GetData(row, col);
                if (value is bool)
                    return (bool)value ? CheckEnum.Checked : CheckEnum.Unchecked;
                if (IsBoolType(GetCellType(row, col)))
                    return CheckEnum.Unchecked;
            }
            return CheckEnum.None;
        }

        /// <summary>
        /// Sets the check state of a cell; a boolean cell gets the matching value.
        /// </summary>
        internal void SetCheck(int row, int col, CheckEnum check)
        {
            if (row >= Rows.Fixed && col >= Cols.Fixed &&
                (GetData(row, col) is bool || IsBoolType(GetCellType(row, col))) &&
                (check == CheckEnum.Checked || check == CheckEnum.Unchecked || check == CheckEnum.TSChecked || check == CheckEnum.TSUnchecked))
            {
                bool value = check == CheckEnum.Checked || check == CheckEnum.TSChecked;
                CellData old = GetCellData(row, col, false);
                if (old != null) old.checkState = CheckEnum.None;
                SetData(row, col, value);
                return;
            }
            CellData cd = GetCellData(row, col, check != CheckEnum.None);
            if (cd == null || cd.checkState == check) return;
            cd.checkState = check;
            OnGridChanged(GridChangedTypeEnum.CellChanged, row, col);
        }

        /// <summary>
        /// Gets the image assigned to a cell.
        /// </summary>
        internal Image GetCellImage(int row, int col)
        {
            CellData cd = GetCellData(row, col, false);
            return cd == null ? null : cd.image;
        }

        /// <summary>
        /// Assigns an image to a cell.
        /// </summary>
        internal void SetCellImage(int row, int col, Image image)
        {
            CellData cd = GetCellData(row, col, image != null);
            if (cd == null || cd.image == image) return;
            cd.image = image;
            OnGridChanged(GridChangedTypeEnum.RepaintRange, row, col);
        }

        /// <summary>
        /// Gets the user data of a cell.
        /// </summary>
        internal object GetUserData(int row, int col)
        {
            CellData cd = GetCellData(row, col, false);
            return cd == null ? null : cd.tag;
        }

        /// <summary>
        /// Sets the user data of a cell.
        /// </summary>
        internal void SetUserData(int row, int col, object data)
        {
            CellData cd = GetCellData(row, col, data != null);
            if (cd != null) cd.tag = data;
        }

        /// <summary>
        /// Clears the parts of a cell given by the flags.
        /// </summary>
        internal void Clear(int row, int col, ClearFlags flags)
        {
            if (IsInvalidCell(row, col)) return;
            CellData cd = GetCellData(row, col, false);
            if ((flags & ClearFlags.Content) != 0)
            {
                if (GetBoundProperty(row, col) >= 0)
                    SetData(row, col, null, false, false);
                else
                {
                    Row r = Rows[row];
                    if (r.columnValues != null)
                        SetSlot(r.columnValues, Cols[col].dataIndexValue, null, 0);
                }
                if (cd != null)
                {
                    cd.checkState = CheckEnum.None;
                    cd.image = null;
                }
            }
            if (cd != null && (flags & ClearFlags.Style) != 0)
                cd.style = null;
            if (cd != null && (flags & ClearFlags.UserData) != 0)
                cd.tag = null;
            OnGridChanged(GridChangedTypeEnum.RepaintRange, row, col);
        }

        /// <summary>
        /// Clears the parts of every cell of a range given by the flags.
        /// </summary>
        internal void Clear(ClearFlags flags, CellRange range)
        {
            if (!range.IsValid) return;
            for (int r = range.TopRow; r <= range.BottomRow; r++)
                for (int c = range.LeftCol; c <= range.RightCol; c++)
                    Clear(r, c, flags);
        }
        #endregion
    }
}
