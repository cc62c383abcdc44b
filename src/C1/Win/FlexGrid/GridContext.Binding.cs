using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Connects a grid model to a data source (DataTable, DataView, DataSet with a DataMember,
    /// IList, IBindingList, IListSource...): it gives the list and the properties of its items,
    /// reads and writes item values and passes the list's changes on to the model.
    /// </summary>
    internal class GridDataBinding : IDisposable
    {
        readonly GridContext _owner;
        object _dataSource;
        string _dataMember;
        IList _list;
        IBindingList _bindingList;
        PropertyDescriptorCollection _properties;
        Dictionary<string, int> _propertyIndex;

        internal GridDataBinding(GridContext owner, object dataSource, string dataMember)
        {
            _owner = owner;
            _dataSource = dataSource;
            _dataMember = dataMember ?? string.Empty;
            Attach();
        }

        void Attach()
        {
            object list = ListBindingHelper.GetList(_dataSource, _dataMember);
            _list = list as IList;
            if (_list == null && list is IEnumerable && !(list is string))
            {
                // a plain enumerable is copied into a list
                ArrayList items = new ArrayList();
                foreach (object o in (IEnumerable)list)
                    items.Add(o);
                _list = items;
            }
            _bindingList = _list as IBindingList;
            if (_bindingList != null)
                _bindingList.ListChanged += OnListChanged;
            LoadProperties();

            if (_dataSource != null)
            {
                VirtualSource = BoundControlAdapter.GetDataSource(_dataSource);
                if (VirtualSource != null)
                    ((IBoundControl)VirtualSource).SetBoundControl(_owner.Grid, _dataMember);
            }
        }

        void LoadProperties()
        {
            _properties = _list == null
                ? new PropertyDescriptorCollection(new PropertyDescriptor[0])
                : ListBindingHelper.GetListItemProperties(_list);
            _propertyIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < _properties.Count; i++)
                if (!_propertyIndex.ContainsKey(_properties[i].Name))
                    _propertyIndex.Add(_properties[i].Name, i);
        }

        /// <summary>
        /// The object the grid was bound to.
        /// </summary>
        internal object DataSource
        {
            get { return _dataSource; }
        }

        /// <summary>
        /// The data member within the data source.
        /// </summary>
        internal string DataMember
        {
            get { return _dataMember; }
        }

        /// <summary>
        /// The list of items shown by the grid.
        /// </summary>
        internal IList List
        {
            get { return _list; }
        }

        /// <summary>
        /// The list as an <see cref="IBindingList"/> (null when it is not one).
        /// </summary>
        internal IBindingList BindingList
        {
            get { return _bindingList; }
        }

        /// <summary>
        /// The properties (fields) of the items.
        /// </summary>
        internal PropertyDescriptorCollection Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// Whether a list is attached.
        /// </summary>
        internal bool IsBound
        {
            get { return _list != null; }
        }

        /// <summary>
        /// Number of items.
        /// </summary>
        internal int Count
        {
            get { return _list == null ? 0 : _list.Count; }
        }

        /// <summary>
        /// The data source's virtual-mode proxy, when it offers one.
        /// </summary>
        internal BoundControlAdapter VirtualSource { get; private set; }

        /// <summary>
        /// Index of the property of the given name, or -1.
        /// </summary>
        internal int GetColumnIndex(string name)
        {
            int index;
            if (string.IsNullOrEmpty(name) || _propertyIndex == null || !_propertyIndex.TryGetValue(name, out index))
                return -1;
            return index;
        }

        /// <summary>
        /// Gets the item shown by a grid row (null for rows that show no item).
        /// </summary>
        internal object GetDataItem(int row)
        {
            if (_list == null || _owner.IsInvalidRow(row)) return null;
            int index = _owner.Rows[row].DataIndex;
            return index >= 0 && index < _list.Count ? _list[index] : null;
        }

        /// <summary>
        /// Reads a property of an item.
        /// </summary>
        internal object GetValue(int index, int property)
        {
            object item = _list[index];
            object value = _properties[property].GetValue(item);
            return value is DBNull ? null : value;
        }

        /// <summary>
        /// Writes a property of an item (null is written as DBNull to data rows).
        /// </summary>
        internal void SetValue(int index, int property, object value)
        {
            object item = _list[index];
            PropertyDescriptor pd = _properties[property];
            if (value == null && item is DataRowView)
                value = DBNull.Value;
            pd.SetValue(item, value);
            // a committed edit of a data row, or of the record the new-row template added, shows
            // in the source at once
            DataRowView drv = item as DataRowView;
            if (drv != null)
            {
                if (drv.IsEdit || drv.IsNew)
                {
                    // a sorted view may move the record: the cursor on it follows it
                    C1FlexGridBase grid = _owner.Grid;
                    bool current = grid != null && grid.Row == _owner.GetRowOfItem(index);
                    drv.EndEdit();
                    int row = _owner.GetRowOfItem(_list.IndexOf(item));
                    if (current && row >= 0 && row != grid.Row)
                        grid.Select(row, grid.Col);
                }
            }
            else if (_bindingList is ICancelAddNew)
                ((ICancelAddNew)_bindingList).EndNew(index);
        }

        /// <summary>
        /// Adds a new item at the given position of the list (at the end when the list can't
        /// insert).
        /// </summary>
        internal void InvokeInsertedRow(int index)
        {
            if (_bindingList != null && _bindingList.AllowNew)
            {
                // the record stays new until its first value is stored (see SetValue)
                _bindingList.AddNew();
                return;
            }
            if (_list != null && !_list.IsFixedSize && !_list.IsReadOnly)
            {
                Type t = ListBindingHelper.GetListItemType(_list);
                object item = t != null && t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
                _list.Insert(Math.Max(0, Math.Min(index, _list.Count)), item);
                if (_bindingList == null) _owner.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
        }

        /// <summary>
        /// Removes an item from the list.
        /// </summary>
        internal void InvokeRemovedRow(int index, bool clear)
        {
            if (_list == null || index < 0 || index >= _list.Count) return;
            _list.RemoveAt(index);
            if (_bindingList == null) _owner.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Moves an item in the list.
        /// </summary>
        internal void InvokeMovedRow(int indexOld, int indexNew)
        {
            if (_list == null || _list.IsFixedSize || _list.IsReadOnly) return;
            object item = _list[indexOld];
            _list.RemoveAt(indexOld);
            _list.Insert(indexNew, item);
            if (_bindingList == null) _owner.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Sorts the list on the given properties, when it can sort.
        /// </summary>
        internal bool ApplySort(IList<int> properties, IList<ListSortDirection> directions)
        {
            if (_bindingList == null || !_bindingList.SupportsSorting || properties.Count == 0)
                return false;
            IBindingListView view = _bindingList as IBindingListView;
            if (view != null && view.SupportsAdvancedSorting && properties.Count > 1)
            {
                ListSortDescription[] sorts = new ListSortDescription[properties.Count];
                for (int i = 0; i < sorts.Length; i++)
                    sorts[i] = new ListSortDescription(_properties[properties[i]], directions[i]);
                view.ApplySort(new ListSortDescriptionCollection(sorts));
                return true;
            }
            _bindingList.ApplySort(_properties[properties[0]], directions[0]);
            return true;
        }

        void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded ||
                e.ListChangedType == ListChangedType.PropertyDescriptorDeleted ||
                e.ListChangedType == ListChangedType.PropertyDescriptorChanged)
                LoadProperties();
            _owner.OnListChanged(e);
        }

        /// <summary>
        /// Stops listening to the list.
        /// </summary>
        public void Dispose()
        {
            if (_bindingList != null)
                _bindingList.ListChanged -= OnListChanged;
            _bindingList = null;
            _list = null;
        }
    }

    public partial class GridContext
    {
        ColumnAliasExpression _expression;
        bool _inListChanged;

        #region Binding
        /// <summary>
        /// Whether the grid shows a data source.
        /// </summary>
        internal bool IsBound()
        {
            return Binding != null && Binding.IsBound;
        }

        /// <summary>
        /// Whether the data source drives the rows itself (it offers the virtual-mode proxy):
        /// row insertions, removals and moves then go to the data source.
        /// </summary>
        internal bool IsVirtual()
        {
            return IsBound() && Binding.VirtualSource != null;
        }

        /// <summary>
        /// Gets the data source object the grid is bound to.
        /// </summary>
        internal object GetDataSource()
        {
            return Binding == null ? null : Binding.DataSource;
        }

        /// <summary>
        /// Gets the data member the grid is bound to.
        /// </summary>
        internal string GetDataMember()
        {
            return Binding == null ? string.Empty : Binding.DataMember;
        }

        /// <summary>
        /// Binds the model to a data source (null unbinds): the columns are created from the
        /// item properties (when <paramref name="autoGenerateColumns"/> is set) and there is one
        /// row per item.
        /// </summary>
        internal void SetDataBinding(object dataSource, string dataMember, bool autoGenerateColumns)
        {
            if (Binding != null)
            {
                Binding.Dispose();
                Binding = null;
            }
            if (dataSource != null)
                Binding = new GridDataBinding(this, dataSource, dataMember);
            if (!IsBound())
                Binding = null;

            Grid?.BeginUpdate();
            try
            {
                if (IsBound() && autoGenerateColumns)
                    GenerateColumns();
                else if (IsBound())
                    UpdateColumnTypes();
                LoadRows();
                ApplyMultiRowLayout();
            }
            finally
            {
                Grid?.EndUpdate();
            }
            RebindExpressions();
            OnGridChanged(GridChangedTypeEnum.GridChanged);
        }

        /// <summary>
        /// Creates one column per item property, keeping the fixed columns.
        /// </summary>
        void GenerateColumns()
        {
            PropertyDescriptorCollection props = Binding.Properties;
            int fixedCols = Cols.Fixed;
            // the scrollable columns are replaced by new ones (with new storage slots)
            Cols.Count = fixedCols;
            Cols.Count = fixedCols + props.Count;
            for (int i = 0; i < props.Count; i++)
            {
                Column col = Cols[fixedCols + i];
                col.columnName = props[i].Name;
                // sets the alignment and format for the type too
                col.DataType = props[i].PropertyType;
                col.AllowEditing = !props[i].IsReadOnly;
                if (Rows.Fixed > 0)
                    SetData(0, fixedCols + i, props[i].DisplayName, false, false);
            }
        }

        /// <summary>
        /// Gives existing columns bound to a property that property's type.
        /// </summary>
        void UpdateColumnTypes()
        {
            for (int c = Cols.Fixed; c < Cols.Count; c++)
            {
                int p = Binding.GetColumnIndex(Cols[c].columnName);
                if (p >= 0 && Cols[c].DataType == null)
                    Cols[c].DataType = Binding.Properties[p].PropertyType;
            }
        }

        /// <summary>
        /// Makes the scrollable rows match the items of the data source (one row per item);
        /// an unbound model keeps its rows.
        /// </summary>
        internal void LoadRows()
        {
            if (!IsBound())
                return;
            int count = Binding.Count;
            ResizeItemRows(count);
            Rows.UpdateIndicies();
            Rows.Update();
            // the new-row template, taken off or made a data row by the resize, follows the records again
            Grid?.NewRowController.UpdateNewRowState();
        }

        /// <summary>
        /// Rebuilds the grid rows from the data source (after the layout of records changed).
        /// </summary>
        internal void UpdateGridRows(C1FlexGridBase grid, bool notify)
        {
            LoadRows();
            ApplyMultiRowLayout();
            if (notify)
                OnGridChanged(GridChangedTypeEnum.GridChanged);
        }

        /// <summary>
        /// Passes a change of the bound list on to the rows.
        /// </summary>
        internal void OnListChanged(ListChangedEventArgs e)
        {
            if (_inListChanged || !IsBound()) return;
            _inListChanged = true;
            try
            {
                switch (e.ListChangedType)
                {
                    case ListChangedType.ItemChanged:
                        {
                            int row = GetRowOfItem(e.NewIndex);
                            if (row >= 0)
                            {
                                int col = e.PropertyDescriptor == null ? -1 : Cols.IndexOf(e.PropertyDescriptor.Name);
                                OnGridChanged(GridChangedTypeEnum.RepaintRange, row, col, row, col < 0 ? Cols.Count - 1 : col);
                            }
                            else
                                OnGridChanged(GridChangedTypeEnum.RepaintGrid);
                            // the groups (when a grouping field changed) or the footers follow the record
                            Grid?.RefreshGroupsForListChange(e);
                        }
                        break;
                    case ListChangedType.ItemAdded:
                        {
                            // a data view may report a new item again when it is committed: when
                            // the rows show every item already, none is added
                            if (GetRowOfItem(Binding.Count - 1) >= 0)
                            {
                                OnGridChanged(GridChangedTypeEnum.RepaintGrid);
                                break;
                            }
                            // several rows per item, or detail rows: the rows are made as binding makes
                            // them; the layout stays, as the editor may be opening on the template
                            if (_itemRowsPer > 1 || _itemRowsDetails)
                            {
                                LoadRows();
                                OnGridChanged(GridChangedTypeEnum.GridChanged);
                                break;
                            }
                            int row = GetRowForNewItem(e.NewIndex);
                            Rows.InsertRowWithFlags(row, false, RowFlags.IsNaturalRow, 0);
                            Rows.Update();
                            Grid?.NewRowController.UpdateNewRowState();
                        }
                        break;
                    case ListChangedType.ItemDeleted:
                        {
                            int row = GetRowOfItem(e.NewIndex);
                            if (row >= 0 && _itemRowsPer == 1)
                                Rows.RemoveRowAt(row, false, false);
                            else
                                LoadRows();
                            Rows.Update();
                            Grid?.NewRowController.UpdateNewRowState();
                        }
                        break;
                    case ListChangedType.PropertyDescriptorAdded:
                    case ListChangedType.PropertyDescriptorDeleted:
                    case ListChangedType.PropertyDescriptorChanged:
                        if (Grid == null || Grid.AutoGenerateColumns)
                            GenerateColumns();
                        LoadRows();
                        OnGridChanged(GridChangedTypeEnum.GridChanged);
                        break;
                    default:
                        // Reset, ItemMoved: the rows are reloaded; the grid takes its group rows
                        // out first and builds the groups, filters and footers again
                        if (Grid != null)
                            Grid.RefreshDataSource();
                        else
                        {
                            LoadRows();
                            OnGridChanged(GridChangedTypeEnum.GridChanged);
                        }
                        break;
                }
            }
            finally
            {
                _inListChanged = false;
            }
        }

        /// <summary>
        /// Index of the row that shows the item at the given list index, or -1.
        /// </summary>
        internal int GetRowOfItem(int index)
        {
            if (index < 0) return -1;
            Rows.Update();
            for (int r = Rows.Fixed; r < Rows.Count; r++)
                if (Rows[r].dataIndexValue == index && !(Rows[r] is DetailRow))
                    return r;
            return -1;
        }

        /// <summary>
        /// Position where a row for a new item at the given list index goes.
        /// </summary>
        int GetRowForNewItem(int index)
        {
            Rows.Update();
            int r = GetRowOfItem(index);
            if (r >= 0) return r;
            // after the row of the previous item
            r = GetRowOfItem(index - 1);
            if (r >= 0) return r + 1;
            Row last = Rows.GetLastDataRow();
            int pos = last == null ? Rows.Count : last.Index + 1;
            if (last != null && last.IsNew) pos--;
            return Math.Max(Rows.Fixed, pos);
        }
        #endregion

        #region Expressions
        /// <summary>
        /// The expressions of the columns (computed columns and their aliases).
        /// </summary>
        internal ColumnAliasExpression Expression
        {
            get
            {
                if (_expression == null)
                    _expression = new ColumnAliasExpression(this);
                return _expression;
            }
        }

        /// <summary>
        /// Indices of the columns whose expression the user can edit.
        /// </summary>
        internal List<int> ExpressionColumns
        {
            get
            {
                List<int> list = new List<int>();
                if (_expression == null) return list;
                for (int c = Cols.Fixed; c < Cols.Count; c++)
                    if (Cols[c].AllowExpressionEditing && _expression.IsExpressionEditable(c))
                        list.Add(c);
                return list;
            }
        }
        #endregion
    }
}
