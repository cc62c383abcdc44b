namespace C1.Win.FlexGrid
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using C1.Win.FlexGrid.ColumnPicker;
    using C1.Win.FlexGrid.Util.Styles;

    /// <summary>
    /// Part of <see cref="C1FlexGridBase"/> that binds to data and rebuilds what depends on the
    /// rows: grouping, subtotals, footers, row details and the search; and that opens the column
    /// picker and the column context menu.
    /// </summary>
    public abstract partial class C1FlexGridBase
    {
        #region ** data binding

        /// <summary>
        /// Binds the grid to a data source and the list of it named by <paramref name="dataMember"/>
        /// (a DataSet's table, for example), making one column for each field when
        /// <see cref="AutoGenerateColumns"/> is set.
        /// </summary>
        /// <param name="dataSource">The data source, or null to unbind.</param>
        /// <param name="dataMember">The list of the data source to show, or an empty string.</param>
        public void SetDataBinding(object dataSource, string dataMember)
        {
            FinishEditing();
            BeginUpdate();
            try
            {
                groupRows.Clear();
                filteredRows.Clear();
                engine.SetDataBinding(dataSource, dataMember, autoGenerateColumns);
                NewRowController.Reset();
                RebuildRowDependents();
            }
            finally
            {
                EndUpdate();
            }
            if (Rows.Count > Rows.Fixed && Cols.Count > Cols.Fixed)
                Select(Rows.Fixed, Cols.Fixed, false);
            Invalidate();
        }

        /// <summary>
        /// Reloads the rows from the data source (when bound) and builds the groups, filters and
        /// footers again.
        /// </summary>
        internal void RefreshDataSource()
        {
            if (engine == null)
                return;
            BeginUpdate();
            try
            {
                RemoveGroupRows();
                if (engine.IsBound())
                    engine.UpdateGridRows(this, true);
                RebuildRowDependents();
            }
            finally
            {
                EndUpdate();
            }
            Invalidate();
        }

        /// <summary>
        /// Builds again what depends on the data rows: the groups, the filters and the footers.
        /// Runs only when one of them is in use.
        /// </summary>
        internal void RebuildRowDependents()
        {
            if (engine == null || rebuildingRows)
                return;
            rebuildingRows = true;
            try
            {
                bool grouped = GroupDescriptions != null && GroupDescriptions.Count > 0;
                if (grouped || groupRows.Count > 0)
                    RebuildGroups();
                if (filteredRows.Count > 0 || searchFilter != null || HasActiveFilter())
                    ApplyFilters();
            }
            finally
            {
                rebuildingRows = false;
            }
            UpdateFooters();
        }
        private bool rebuildingRows;

        /// <summary>
        /// Builds again what depends on the layout of the cells: the footer values and the detail
        /// controls of the rows shown.
        /// </summary>
        internal void RefreshLayoutDependents()
        {
            if (engine == null || rebuildingRows)
                return;
            UpdateFooters();
            if (rowDetailProvider != null)
                UpdateDetailRows(CurrentRange);
        }

        // whether a column filter is active
        private bool HasActiveFilter()
        {
            for (int c = 0; c < Cols.Count; c++)
            {
                if (Cols[c].ActiveFilter != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Called when the built-in styles have been made again: the caches that depend on them
        /// are dropped and the grid is repainted.
        /// </summary>
        internal void ResetItems()
        {
            textHeightCache.Clear();
            if (engine == null || engine.Styles == null)
                return;
            selectedColumnHeaderDefined = Styles.SelectedColumnHeader.DefinedElements != StyleElementFlags.None;
            selectedRowHeaderDefined = Styles.SelectedRowHeader.DefinedElements != StyleElementFlags.None;
            Invalidate();
        }

        #endregion

        #region ** grouping

        // the group header rows made by the grid
        private readonly HashSet<Row> groupRows = new HashSet<Row>();

        /// <summary>
        /// Gets or sets how the rows are grouped and sorted: the rows are sorted on each
        /// description's property, and a group header row is put above each run of rows with the
        /// same value of a description whose <see cref="GroupDescription.Group"/> is set.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<GroupDescription> GroupDescriptions
        {
            get { return groupDescriptions; }
            set
            {
                if (value != null && Transposed)
                    Transposed = false;
                groupDescriptions = value != null ? new List<GroupDescription>(value) : null;
                RefreshDataSource();
            }
        }

        /// <summary>
        /// Gets or sets the grouping as an XML string (a GroupDescriptions element).
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string GroupDefinition
        {
            get
            {
                var sb = new StringBuilder();
                var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = Encoding.UTF8 };
                using (XmlWriter w = XmlWriter.Create(sb, settings))
                {
                    WriteGroupDefinition(w);
                }
                return sb.ToString();
            }
            set
            {
                var list = new List<GroupDescription>();
                if (!string.IsNullOrEmpty(value))
                {
                    using (XmlReader r = XmlReader.Create(new StringReader(value)))
                    {
                        while (r.Read())
                        {
                            if (r.NodeType != XmlNodeType.Element || r.Name != "GroupDescription")
                                continue;
                            string name = r.GetAttribute("PropertyName");
                            if (string.IsNullOrEmpty(name))
                                continue;
                            ListSortDirection? dir = null;
                            string s = r.GetAttribute("SortDirection");
                            if (!string.IsNullOrEmpty(s))
                                dir = (ListSortDirection)Enum.Parse(typeof(ListSortDirection), s);
                            string g = r.GetAttribute("Group");
                            bool group = string.IsNullOrEmpty(g) || bool.Parse(g);
                            list.Add(new GroupDescription(name, dir, group));
                        }
                    }
                }
                GroupDescriptions = list.Count > 0 ? list : null;
            }
        }

        /// <summary>
        /// Writes the grouping as a GroupDescriptions element (part of the grid's XML layout).
        /// </summary>
        internal void WriteGroupDefinition(XmlWriter writer)
        {
            writer.WriteStartElement("GroupDescriptions");
            if (groupDescriptions != null)
            {
                foreach (var gd in groupDescriptions)
                {
                    // the descriptions the mouse made while sorting are not saved
                    if (gd is MouseSortDescription)
                        continue;
                    writer.WriteStartElement("GroupDescription");
                    writer.WriteAttributeString("PropertyName", gd.PropertyName);
                    if (gd.SortDirection.HasValue)
                        writer.WriteAttributeString("SortDirection", gd.SortDirection.Value.ToString());
                    writer.WriteAttributeString("Group", gd.Group.ToString());
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        // removes the group header rows the grid made
        private void RemoveGroupRows()
        {
            if (groupRows.Count == 0)
                return;
            for (int r = Rows.Count - 1; r >= 0; r--)
            {
                if (groupRows.Contains(Rows[r]))
                    Rows.Remove(r);
            }
            groupRows.Clear();
        }

        // sorts the data rows on the descriptions and puts group header rows above each group
        private void RebuildGroups()
        {
            BeginUpdate();
            try
            {
                RemoveGroupRows();
                var descs = groupDescriptions;
                if (descs == null || descs.Count == 0)
                    return;

                // the columns of the descriptions (unknown names are skipped)
                var keys = new List<KeyValuePair<int, GroupDescription>>();
                foreach (var gd in descs)
                {
                    int c = Cols.IndexOf(gd.PropertyName);
                    if (c >= 0)
                        keys.Add(new KeyValuePair<int, GroupDescription>(c, gd));
                }
                if (keys.Count == 0)
                    return;

                // the data rows: after the fixed ones, before the new row and the footers
                int first = Rows.Fixed;
                int last = Rows.Count - 1;
                while (last >= first && (Rows[last].IsNew || Rows[last].IsGroupRow))
                    last--;
                if (last < first)
                    return;

                // sort them (stable: equal rows keep their order); the rows of a bound grid show
                // the records in the list's order, so the list is sorted when it can be
                if (!SortBoundGroups(keys))
                {
                    var order = new Dictionary<Row, int>();
                    for (int r = first; r <= last; r++)
                        order[Rows[r]] = r;
                    engine.Sort(first, last - first + 1, new GroupRowComparer(this, keys, order));
                }

                // group header rows, one level per grouping description
                var groupKeys = keys.Where(k => k.Value.Group).ToList();
                if (groupKeys.Count == 0)
                    return;
                int treeCol = Tree.Column >= Cols.Fixed ? Tree.Column : Cols.Fixed;
                if (Tree.Column < 0)
                    Tree.Column = treeCol;

                object[] current = new object[groupKeys.Count];
                bool[] started = new bool[groupKeys.Count];
                for (int r = first; r <= last; r++)
                {
                    for (int level = 0; level < groupKeys.Count; level++)
                    {
                        object value = GetData(r, groupKeys[level].Key);
                        if (started[level] && Equals(value, current[level]))
                            continue;
                        // a new value at this level starts new groups at this level and below
                        for (int l = level; l < groupKeys.Count; l++)
                        {
                            object v = GetData(r, groupKeys[l].Key);
                            Node node = Rows.InsertNode(r, l);
                            groupRows.Add(node.Row);
                            Column col = Cols[groupKeys[l].Key];
                            string text = Convert.ToString(v);
                            SetData(r, treeCol, string.Format("{0}: {1}", col.Caption, text), false);
                            current[l] = v;
                            started[l] = true;
                            r++;
                            last++;
                        }
                        break;
                    }
                }
                // the values of the columns' group expressions in the group rows
                engine.ApplyGroupExpressions();
            }
            finally
            {
                EndUpdate();
            }
        }

        // sorts the list of a bound grid on the descriptions' fields; false when the grid is not
        // bound to a list that sorts on all of them
        private bool SortBoundGroups(List<KeyValuePair<int, GroupDescription>> keys)
        {
            if (!engine.IsBound() || engine.Binding.BindingList == null || !engine.Binding.BindingList.SupportsSorting)
                return false;
            var props = new List<int>();
            var dirs = new List<ListSortDirection>();
            foreach (var k in keys)
            {
                int p = engine.Binding.GetColumnIndex(Cols[k.Key].Name);
                if (p < 0)
                    return false;
                props.Add(p);
                dirs.Add(k.Value.SortDirection ?? ListSortDirection.Ascending);
            }
            if (!engine.Binding.ApplySort(props, dirs))
                return false;
            // the columns' former sort is over (as when the rows are sorted themselves), so the
            // rows that the groups add don't sort the list on it again
            ShowSortAt(SortFlags.None, -1);
            return true;
        }

        // compares data rows on the values of the grouping and sorting descriptions
        private class GroupRowComparer : System.Collections.IComparer
        {
            private readonly C1FlexGridBase _grid;
            private readonly List<KeyValuePair<int, GroupDescription>> _keys;
            private readonly Dictionary<Row, int> _order;

            internal GroupRowComparer(C1FlexGridBase grid, List<KeyValuePair<int, GroupDescription>> keys, Dictionary<Row, int> order)
            {
                _grid = grid;
                _keys = keys;
                _order = order;
            }

            public int Compare(object x, object y)
            {
                Row a = (Row)x, b = (Row)y;
                foreach (var k in _keys)
                {
                    int cmp = CompareValues(_grid.GetData(a.Index, k.Key), _grid.GetData(b.Index, k.Key));
                    if (k.Value.SortDirection == ListSortDirection.Descending)
                        cmp = -cmp;
                    if (cmp != 0)
                        return cmp;
                }
                int ia, ib;
                _order.TryGetValue(a, out ia);
                _order.TryGetValue(b, out ib);
                return ia.CompareTo(ib);
            }
        }

        // orders two cell values: nulls first, then by their natural order, else as text
        private static int CompareValues(object a, object b)
        {
            if (a == null || a == DBNull.Value)
                return (b == null || b == DBNull.Value) ? 0 : -1;
            if (b == null || b == DBNull.Value)
                return 1;
            if (a.GetType() == b.GetType() && a is IComparable)
                return ((IComparable)a).CompareTo(b);
            double da, db;
            if (double.TryParse(Convert.ToString(a), out da) && double.TryParse(Convert.ToString(b), out db))
                return da.CompareTo(db);
            return string.Compare(Convert.ToString(a), Convert.ToString(b), StringComparison.CurrentCulture);
        }

        #endregion

        #region ** subtotals

        /// <summary>
        /// Removes the subtotal rows (<see cref="AggregateEnum.Clear"/>); the other aggregates need
        /// the columns to group and total on (see the other overloads).
        /// </summary>
        /// <param name="function">The aggregate; <see cref="AggregateEnum.Clear"/> removes all subtotals.</param>
        public void Subtotal(AggregateEnum function)
        {
            if (function != AggregateEnum.Clear)
                throw new ArgumentException(RuntimeStrings.Errors.InvalidParamInSubtotalCall);
            if (engine == null)
                return;
            BeginUpdate();
            try
            {
                for (int r = Rows.Count - 1; r >= Rows.Fixed; r--)
                {
                    Row row = Rows[r];
                    if (row.IsNode && !groupRows.Contains(row))
                        Rows.Remove(r);
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Adds subtotal rows for a column, grouped on the values of another column.
        /// </summary>
        /// <param name="function">The aggregate to compute (Sum, Count, Average, ...).</param>
        /// <param name="groupOn">The column whose value changes start new groups; -1 for one grand total.</param>
        /// <param name="totalOn">The column whose values are aggregated.</param>
        /// <param name="caption">The caption of the subtotal rows; "{0}" stands for the group's value.</param>
        public void Subtotal(AggregateEnum function, int groupOn, int totalOn, string caption)
        {
            Subtotal(function, groupOn < 0 ? 0 : 1, groupOn, groupOn, totalOn, caption);
        }

        /// <summary>
        /// Adds subtotal rows: one node row of the given outline level above (or below, with
        /// <see cref="SubtotalPosition"/>) each group of rows, holding the aggregate of a column.
        /// A group is a run of rows where the columns <paramref name="groupFrom"/> to
        /// <paramref name="groupTo"/> keep their values; with <paramref name="groupFrom"/> -1 all
        /// rows make one group (a grand total). Raises <see cref="BeforeSubtotal"/> for each row.
        /// </summary>
        /// <param name="function">The aggregate to compute.</param>
        /// <param name="level">The outline level of the subtotal rows.</param>
        /// <param name="groupFrom">The first column that defines the groups, or -1.</param>
        /// <param name="groupTo">The last column that defines the groups.</param>
        /// <param name="totalOn">The column whose values are aggregated.</param>
        /// <param name="caption">The caption of the subtotal rows; "{0}" stands for the group's value.</param>
        public void Subtotal(AggregateEnum function, int level, int groupFrom, int groupTo, int totalOn, string caption)
        {
            if (function == AggregateEnum.Clear)
            {
                Subtotal(function);
                return;
            }
            if (engine == null || totalOn < 0 || totalOn >= Cols.Count || groupTo >= Cols.Count)
                throw new ArgumentException(RuntimeStrings.Errors.InvalidParamInSubtotalCall);
            if (groupFrom > groupTo)
            {
                int t = groupFrom;
                groupFrom = groupTo;
                groupTo = t;
            }

            bool below = SubtotalPosition == SubtotalPositionEnum.BelowData;
            int captionCol = groupFrom >= Cols.Fixed ? groupFrom : Cols.Fixed;
            if (Tree.Column < 0)
                Tree.Column = captionCol;

            BeginUpdate();
            try
            {
                int r = Rows.Fixed;
                while (r < Rows.Count)
                {
                    // a group: the rows that keep the values of the group columns (nodes of a
                    // lower or equal level end it)
                    if (!IsSubtotalDataRow(r, level))
                    {
                        r++;
                        continue;
                    }
                    int top = r, bottom = r;
                    while (bottom + 1 < Rows.Count && IsSubtotalDataRow(bottom + 1, level) && SameGroup(top, bottom + 1, groupFrom, groupTo))
                        bottom++;
                    // nested node rows of higher levels inside the group are skipped by the tally
                    var tally = new GridTally();
                    for (int i = top; i <= bottom; i++)
                    {
                        if (!Rows[i].IsNode)
                            tally.Tally(function, GetData(i, totalOn));
                    }
                    object value = tally.Value(function);
                    object groupValue = groupFrom >= 0 ? GetDataDisplay(top, groupFrom) : null;
                    string text = FormatSubtotalCaption(caption, function, groupValue);
                    int index = below ? bottom + 1 : top;
                    // a group that already has its subtotal row of this level gets that row updated
                    int existing = below ? bottom + 1 : top - 1;
                    bool isNew = !(existing >= Rows.Fixed && existing < Rows.Count && Rows[existing].IsNode && !Rows[existing].IsGroupRow && Rows[existing].Node.Level == level);
                    if (!isNew)
                        index = existing;

                    var e = new SubtotalEventArgs(function, level, groupFrom, groupTo, totalOn, text, index, isNew, top, bottom, value, Styles[groupFrom < 0 ? CellStyleEnum.GrandTotal : (CellStyleEnum)((int)CellStyleEnum.Subtotal0 + Math.Min(Math.Max(level, 0), 5))]);
                    OnBeforeSubtotal(e);
                    if (!e.Cancel)
                    {
                        Row row = isNew ? Rows.InsertNode(index, level).Row : Rows[index];
                        int nr = row.Index;
                        row.Style = e.Style;
                        SetData(nr, captionCol, e.Caption, false);
                        SetData(nr, totalOn, e.AggregateValue, false);
                        int shift = isNew && !below ? 1 : 0;
                        OnAfterSubtotal(new SubtotalEventArgs(function, level, groupFrom, groupTo, totalOn, e.Caption, nr, isNew, top + shift, bottom + shift, e.AggregateValue, e.Style));
                        if (isNew)
                            bottom++;
                    }
                    r = bottom + 1;
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        // whether a row takes part in the subtotals of a level: data rows, and nodes of deeper
        // levels
        private bool IsSubtotalDataRow(int r, int level)
        {
            Row row = Rows[r];
            if (row.IsNew || row.IsGroupRow)
                return false;
            return !row.IsNode || row.Node.Level > level;
        }

        // whether two rows have the same values in the group columns
        private bool SameGroup(int r1, int r2, int groupFrom, int groupTo)
        {
            if (groupFrom < 0)
                return true;
            for (int c = groupFrom; c <= groupTo; c++)
            {
                if (!Equals(GetData(r1, c), GetData(r2, c)))
                    return false;
            }
            return true;
        }

        // the caption of a subtotal row: the given format with the group value, or the aggregate's
        // name and the group value
        private static string FormatSubtotalCaption(string caption, AggregateEnum function, object groupValue)
        {
            if (caption != null)
                return caption.Contains("{0}") ? string.Format(caption, groupValue) : caption;
            if (groupValue == null)
                return string.Format("Grand {0}", function);
            return string.Format("{0} {1}", groupValue, function);
        }

        #endregion

        #region ** footers

        /// <summary>
        /// Makes one footer row at the end of the grid for each footer description and fills it
        /// with the captions and the aggregates of the visible data rows.
        /// </summary>
        internal void UpdateFooters()
        {
            if (footers == null || engine == null || footerUpdating || Rows == null)
                return;
            var rowsList = footers.FooterRows;
            var descs = footers.Descriptions;
            if (rowsList.Count == 0 && descs.Count == 0)
                return;

            footerUpdating = true;
            try
            {
                // one row per description, kept at the end of the rows
                while (rowsList.Count > descs.Count)
                {
                    Row extra = rowsList[rowsList.Count - 1];
                    rowsList.RemoveAt(rowsList.Count - 1);
                    if (extra.Index >= 0)
                        Rows.RemoveRowAt(extra.Index, false, true);
                }
                rowsList.RemoveAll(x => x.Index < 0);
                while (rowsList.Count < descs.Count)
                {
                    // a footer row before the rows are indexed again, so the new-row template
                    // stays the last data row
                    Row row = new Row(Rows);
                    rowsList.Add(row);
                    Rows._list.Add(row);
                    Rows.UpdateIndicies();
                    row.AllowEditing = false;
                    row.Style = Styles.Footer;
                    // marks the row as a footer (IsMerged): it is not deleted, nor given tree buttons
                    row.SetFlag(RowFlags.Frozen, true);
                    Rows.NotifyGridChanged(GridChangedTypeEnum.RowAdded, row.Index, -1);
                }

                for (int i = 0; i < descs.Count; i++)
                {
                    Row row = rowsList[i];
                    FooterDescription fd = descs[i];
                    int r = row.Index;
                    if (r < 0)
                        continue;
                    if (Cols.Count > Cols.Fixed)
                        engine.SetData(r, Cols.Fixed, fd.Caption, false, false);
                    foreach (AggregateDefinition ad in fd.Aggregates)
                    {
                        Column col = footers.ResolveColumn(ad);
                        if (col == null)
                            continue;
                        object value = ComputeFooterValue(ad, col.Index);
                        if (!string.IsNullOrEmpty(ad.Caption))
                            value = ad.Caption.Contains("{0}") ? string.Format(ad.Caption, value) : ad.Caption + " " + value;
                        engine.SetData(r, col.Index, value, false, false);
                    }
                }
            }
            finally
            {
                footerUpdating = false;
            }
        }

        // the aggregate of a column over the visible data rows, or the value of the expression
        private object ComputeFooterValue(AggregateDefinition ad, int col)
        {
            if (ad.Aggregate == AggregateEnum.None)
            {
                if (string.IsNullOrEmpty(ad.Expression))
                    return null;
                try
                {
                    using (var fx = new FooterExpression(engine))
                        return fx.Evaluate(null, ad.Expression);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            var tally = new GridTally();
            for (int r = Rows.Fixed; r < Rows.Count; r++)
            {
                Row row = Rows[r];
                if (row.IsInternal || row.IsNode || !row.IsVisible)
                    continue;
                tally.Tally(ad.Aggregate, GetData(r, col));
            }
            return tally.Value(ad.Aggregate);
        }

        #endregion

        #region ** row details

        /// <summary>
        /// Builds the detail rows again after the provider or the visibility mode changed: the
        /// detail controls are dropped and, for a bound grid, the rows are made again from the data
        /// source (each asking <see cref="RowDetailsApplying"/>).
        /// </summary>
        internal void ResetDetailRows()
        {
            if (engine == null || Rows == null)
                return;
            foreach (Row row in Rows)
            {
                var detail = row as DetailRow;
                if (detail != null)
                    detail.DisposeDetailControl();
            }
            if (engine.IsBound())
                RefreshDataSource();
            Invalidate();
        }

        /// <summary>
        /// Places the detail controls of the expanded rows of a range again (after scrolling or a
        /// layout change).
        /// </summary>
        internal void UpdateDetailRows(CellRange range)
        {
            if (engine == null || !range.IsValid)
                return;
            for (int r = Math.Max(range.TopRow, Rows.Fixed); r <= range.BottomRow && r < Rows.Count; r++)
            {
                var detail = Rows[r] as DetailRow;
                if (detail != null && detail.Parent != null && !detail.Parent.Collapsed)
                    detail.CreateDetailControl();
            }
        }

        #endregion

        #region ** outline

        /// <summary>
        /// Tells what a node row holds: bit 1 when data rows belong to it, bit 2 when nodes of a
        /// deeper level do. The rows of a node follow it, or precede it when subtotals go below
        /// their data.
        /// </summary>
        internal int CheckNodeChildren(int row, int col, int level)
        {
            int result = 0;
            int step = engine._subtotalPosition == SubtotalPositionEnum.BelowData ? -1 : 1;
            for (int r = row + step; r >= Rows.Fixed && r < Rows.Count; r += step)
            {
                Row rw = Rows[r];
                if (rw.IsGroupRow)
                    break;
                if (rw.IsNode)
                {
                    if (rw.Node.Level <= level)
                        break;
                    result |= 2;
                }
                else
                {
                    result |= 1;
                }
                if (result == 3)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Tells which edges of a cell the marquee (the border around the selection) runs along:
        /// <paramref name="selBorder"/> gets the edges of a selected cell that face cells outside
        /// the selection, <paramref name="border"/> the edges of a cell outside the selection that
        /// face selected cells. The corner flags mark corners touched only diagonally.
        /// </summary>
        internal void ComputeCellBorder(int row, int col, ref BorderState border, ref BorderState selBorder)
        {
            border = BorderState.None;
            selBorder = BorderState.None;
            int left = PrevShown(Cols, col), right = NextShown(Cols, col);
            int up = PrevShown(Rows, row), down = NextShown(Rows, row);

            bool L = IsMarqueeCell(row, left), R = IsMarqueeCell(row, right);
            bool T = IsMarqueeCell(up, col), B = IsMarqueeCell(down, col);
            bool TL = IsMarqueeCell(up, left), TR = IsMarqueeCell(up, right);
            bool BL = IsMarqueeCell(down, left), BR = IsMarqueeCell(down, right);

            if (IsMarqueeCell(row, col))
            {
                if (!L) selBorder |= BorderState.Left;
                if (!T) selBorder |= BorderState.Top;
                if (!R) selBorder |= BorderState.Right;
                if (!B) selBorder |= BorderState.Bottom;
                if (L && T && !TL) selBorder |= BorderState.TopLeft;
                if (R && T && !TR) selBorder |= BorderState.TopRight;
                if (L && B && !BL) selBorder |= BorderState.BottomLeft;
                if (R && B && !BR) selBorder |= BorderState.BottomRight;
            }
            else
            {
                if (L) border |= BorderState.Left;
                if (T) border |= BorderState.Top;
                if (R) border |= BorderState.Right;
                if (B) border |= BorderState.Bottom;
                if (!L && !T && TL) border |= BorderState.TopLeft;
                if (!R && !T && TR) border |= BorderState.TopRight;
                if (!L && !B && BL) border |= BorderState.BottomLeft;
                if (!R && !B && BR) border |= BorderState.BottomRight;
            }

            // the edges are found in column order; mirrored, the first column is on the right
            if (IsRightToLeftLayout)
            {
                border = MirrorBorder(border);
                selBorder = MirrorBorder(selBorder);
            }
        }

        // whether a cell is a selected scrollable cell (fixed cells carry no marquee)
        private bool IsMarqueeCell(int row, int col)
        {
            return row >= 0 && col >= 0 && !IsCellFixed(row, col) && IsCellSelected(row, col);
        }

        private static int PrevShown(RowColCollection coll, int index)
        {
            for (int i = index - 1; i >= 0; i--)
                if (coll[i].IsVisible) return i;
            return -1;
        }

        private static int NextShown(RowColCollection coll, int index)
        {
            for (int i = index + 1; i < coll.Count; i++)
                if (coll[i].IsVisible) return i;
            return -1;
        }

        private static BorderState MirrorBorder(BorderState b)
        {
            BorderState m = b & (BorderState.Top | BorderState.Bottom);
            if ((b & BorderState.Left) != 0) m |= BorderState.Right;
            if ((b & BorderState.Right) != 0) m |= BorderState.Left;
            if ((b & BorderState.TopLeft) != 0) m |= BorderState.TopRight;
            if ((b & BorderState.TopRight) != 0) m |= BorderState.TopLeft;
            if ((b & BorderState.BottomLeft) != 0) m |= BorderState.BottomRight;
            if ((b & BorderState.BottomRight) != 0) m |= BorderState.BottomLeft;
            return m;
        }

        #endregion

        #region ** search

        // the search that filters the rows, or null
        private SearchHighlight searchFilter;
        // whether the search leaves out the hidden columns and rows (F3 passes them by)
        internal bool searchVisibleColumnsOnly;
        internal bool searchVisibleRowsOnly;

        /// <summary>
        /// Searches the grid for a text: cells holding it (or one of its words) are highlighted as
        /// <paramref name="highlightMode"/> says and, with <paramref name="filter"/>, rows without
        /// a match are hidden. An empty text ends the search. Raises <see cref="SearchApplying"/>
        /// (which may cancel it) and <see cref="SearchApplied"/>.
        /// </summary>
        /// <param name="text">The text to search.</param>
        /// <param name="highlightMode">How matches are highlighted.</param>
        /// <param name="filter">True to hide the rows without a match.</param>
        /// <param name="onlyVisibleColumns">True to look only in visible columns.</param>
        /// <param name="onlyVisibleRows">True to look only in visible rows.</param>
        public void ApplySearch(string text, SearchHighlightMode highlightMode, bool filter, bool onlyVisibleColumns, bool onlyVisibleRows)
        {
            var e = new SearchApplyingEventArgs(text, highlightMode, filter, onlyVisibleColumns, onlyVisibleRows);
            OnSearchApplying(e);
            if (e.Cancel)
                return;

            bool any = !string.IsNullOrEmpty(text) && text.Trim().Length > 0;
            _highlightSearch = any && highlightMode != SearchHighlightMode.None ? new SearchHighlight(text, highlightMode) : null;
            var hadFilter = searchFilter != null;
            searchFilter = any && filter ? new SearchHighlight(text, highlightMode) : null;
            searchVisibleColumnsOnly = onlyVisibleColumns;
            searchVisibleRowsOnly = onlyVisibleRows;
            searchDefinition = any ? BuildSearchDefinitionXml(text, highlightMode, filter, onlyVisibleColumns, onlyVisibleRows) : null;

            if (searchFilter != null || hadFilter)
                ApplyFilters();
            Invalidate();
            OnSearchApplied(new SearchAppliedEventArgs(text, highlightMode, filter, onlyVisibleColumns, onlyVisibleRows));
        }
        private string searchDefinition;

        /// <summary>
        /// Gets the current search as an XML string (a SearchDefinition element), or null.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SearchDefinition
        {
            get { return searchDefinition; }
        }

        // whether a row holds the filtering search text in one of its cells
        private bool RowMatchesSearch(int row)
        {
            for (int c = Cols.Fixed; c < Cols.Count; c++)
            {
                if (searchVisibleColumnsOnly && !Cols[c].Visible)
                    continue;
                if (searchFilter.Matches(GetDataDisplay(row, c)))
                    return true;
            }
            return false;
        }

        #endregion

        #region ** column picker

        /// <summary>
        /// Fires before the column picker opens; set Cancel to keep it closed.
        /// </summary>
        [C1Description("ColumnPickerShowing", "Fires before the column picker opens.")]
        public event EventHandler<ColumnPickerShowingArgs> ColumnPickerShowing;

        /// <summary>
        /// Fires after the column picker has opened.
        /// </summary>
        [C1Description("ColumnPickerShown", "Fires after the column picker has opened.")]
        public event EventHandler<ColumnPickerShownArgs> ColumnPickerShown;

        /// <summary>
        /// Opens the column picker under the top-left cell: a drop-down that lists the columns
        /// with check boxes to show and hide them.
        /// </summary>
        /// <param name="searchMode">The search mode of the picker's search box, or null for the
        /// one set in <see cref="ColumnPickerInfo"/>.</param>
        public void ShowColumnPicker(object searchMode)
        {
            if (!FinishEditing())
                return;
            IColumnPickerView view = pickerView;
            if (view == null)
            {
                view = new ColumnPickerView(this);
            }
            // the view builds its items when the drop-down initializes it
            var dropDown = new ColumnPickerDropDownOwner();
            dropDown.Initialize(this, view, searchMode);
            var showing = new ColumnPickerShowingArgs(view.ColumnItems);
            ColumnPickerShowing?.Invoke(this, showing);
            if (showing.Cancel)
            {
                dropDown.HandleDropDownClosed();
                return;
            }
            (view as ColumnPickerView)?.UpdateItemsVisible();
            dropDown.OpenDropDown();
            ColumnPickerShown?.Invoke(this, new ColumnPickerShownArgs(view.ColumnItems));
        }

        /// <summary>
        /// Opens the column picker under the top-left cell.
        /// </summary>
        public void ShowColumnPicker()
        {
            ShowColumnPicker(null);
        }

        #endregion

        #region ** column context menu

        /// <summary>
        /// Opens the context menu of a column header when <see cref="ColumnContextMenuEnabled"/> is
        /// set and the user right-clicks a column header.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Right || !ColumnContextMenuEnabled)
                return;
            HitTestInfo ht = HitTest(e.X, e.Y);
            if (ht.Row < 0 || ht.Row >= Rows.Fixed || ht.Column < Cols.Fixed)
                return;
            ShowColumnContextMenu(ht.Column, e.Location);
        }

        /// <summary>
        /// Opens the context menu of a column at a point of the grid: sort, group by the column,
        /// ungroup, clear grouping, hide the column, auto-size it or all columns, and open the
        /// column picker. Raises <see cref="ColumnContextMenuOpening"/> (which may cancel it) and
        /// <see cref="ColumnContextMenuOpened"/>.
        /// </summary>
        /// <param name="col">The column.</param>
        /// <param name="location">Where the menu opens, in client coordinates.</param>
        public void ShowColumnContextMenu(int col, Point location)
        {
            if (col < 0 || col >= Cols.Count)
                return;
            if (ColumnContextMenu != null)
            {
                ColumnContextMenu.Closed -= OnContextMenuClosed;
                ColumnContextMenu.Dispose();
            }
            var menu = new ThemedContextMenu();
            ColumnContextMenu = menu;
            contextMenuColumns.Clear();
            contextMenuColumns["Column"] = col;
            BuildColumnContextMenu(menu, col);

            var opening = new ColumnContextMenuOpeningEventArgs(menu, col);
            OnColumnContextMenuOpening(opening);
            if (opening.Cancel)
                return;
            menu.Closed += OnContextMenuClosed;
            menu.Show(this, location);
            OnColumnContextMenuOpened(new ColumnContextMenuOpenedEventArgs(menu, col));
        }

        // the items of the column context menu, each doing what its text says to the column
        private void BuildColumnContextMenu(ContextMenuStrip menu, int col)
        {
            Column column = Cols[col];
            bool sortable = allowSorting != AllowSortingEnum.None && column.AllowSorting;
            // the texts for the grid's Language, as its dialogs get theirs (those of the UI culture
            // where the resources hold none for that language)
            var culture = RuntimeStrings.GetCultureForLanguage(this);
            Func<string, string, string> text = (name, uiText) => C1.Win.Localization.StringsManager.GetString(typeof(RuntimeStrings), "ContextMenu." + name, uiText, culture);
            var ascending = new ToolStripMenuItem(text("SortAscending", RuntimeStrings.ContextMenu.SortAscending), null, (s, a) => SortByMenu(col, SortFlags.Ascending));
            ascending.Enabled = sortable;
            var descending = new ToolStripMenuItem(text("SortDescending", RuntimeStrings.ContextMenu.SortDescending), null, (s, a) => SortByMenu(col, SortFlags.Descending));
            descending.Enabled = sortable;
            menu.Items.Add(ascending);
            menu.Items.Add(descending);
            menu.Items.Add(new ToolStripSeparator());

            GroupDescription group = GetColumnGroup(col);
            if (group == null || !group.Group)
                menu.Items.Add(new ToolStripMenuItem(text("GroupByThisColumn", RuntimeStrings.ContextMenu.GroupByThisColumn), null, (s, a) => GroupByColumn(col)));
            else
                menu.Items.Add(new ToolStripMenuItem(text("UnGroup", RuntimeStrings.ContextMenu.UnGroup), null, (s, a) => UngroupColumn(col)));
            var clear = new ToolStripMenuItem(text("ClearGrouping", RuntimeStrings.ContextMenu.ClearGrouping), null, (s, a) => GroupDescriptions = null);
            clear.Enabled = groupDescriptions != null && groupDescriptions.Count > 0;
            menu.Items.Add(clear);
            menu.Items.Add(new ToolStripSeparator());

            menu.Items.Add(new ToolStripMenuItem(text("HideThisColumn", RuntimeStrings.ContextMenu.HideThisColumn), null, (s, a) => Cols[col].Visible = false));
            menu.Items.Add(new ToolStripMenuItem(text("AutoSize", RuntimeStrings.ContextMenu.AutoSize), null, (s, a) => AutoSizeCol(col)));
            menu.Items.Add(new ToolStripMenuItem(text("AutoSizeAllColumns", RuntimeStrings.ContextMenu.AutoSizeAllColumns), null, (s, a) => AutoSizeCols()));
            if (ColumnPickerInfo.ShowColumnMenuItem)
            {
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(new ToolStripMenuItem(text("OpenColumnPicker", RuntimeStrings.ContextMenu.OpenColumnPicker), null, (s, a) => ShowColumnPicker(null)));
            }
        }

        // sorts one column in a direction (from the context menu)
        private void SortByMenu(int col, SortFlags order)
        {
            if (!FinishEditing())
                return;
            foreach (Column c in Cols)
                c.Sort = SortFlags.None;
            columnList.Clear();
            Cols[col].Sort = order;
            SortMultiColumn(col);
            Sort(SortFlags.UseColSort, Rows.Fixed, Rows.Count - 1, new List<int> { col }, true);
        }

        // adds a grouping on a column (from the context menu)
        private void GroupByColumn(int col)
        {
            var list = groupDescriptions != null
                ? groupDescriptions.Where(g => !(g is MouseSortDescription) && g.PropertyName != Cols[col].Name).ToList()
                : new List<GroupDescription>();
            list.Add(new GroupDescription(Cols[col].Name, ListSortDirection.Ascending, true));
            GroupDescriptions = list;
        }

        // takes the grouping on a column off (from the context menu)
        private void UngroupColumn(int col)
        {
            if (groupDescriptions == null)
                return;
            var list = groupDescriptions.Where(g => g.PropertyName != Cols[col].Name).ToList();
            GroupDescriptions = list.Count > 0 ? list : null;
        }

        #endregion
    }
}
