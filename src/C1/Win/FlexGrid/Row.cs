using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.FlexGrid.Util.BaseControls;
using C1.Win.FlexGrid.Util.Drawing;
using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Defines rows.
    /// </summary>
    /// <seealso cref="P:C1.Win.FlexGrid.C1FlexGridBase.Rows"/>
    public partial class Row : RowCol, ITypedList
    {
        #region Constructors
        /// <summary>
        /// A row is bound to its collection at creation; parentCollection is set only here.
        /// </summary>
        internal Row(RowCollection rows)
        {
            parentCollection = rows;
        }
        #endregion

        #region Fields

        internal ArrayList columnValues;
        internal ArrayList columnNames;
        internal short level;
        int cachedIndex;
        bool _pinned;
        bool _filtered;

        #endregion

        #region Node fields

        internal Row _parentRow;
        bool _dirty;
        /// <summary>
        /// The child list mirrors the outline structure, and _dirty marks that its order may no
        /// longer match grid order.
        /// </summary>
        List<Row> _children = new List<Row>();

        #endregion

        #region Node internal members

        internal bool IsSortPending
        {
            get { return _dirty; }
        }

        internal Row ParentRow
        {
            get
            {
                // Only rows flagged as nodes carry tree links; any other row throws.
                if (IsNode == false)
                    throw new Exception("This row is not node!");
                return _parentRow;
            }
            set
            {
                // The equality check runs before the node check, so assigning the current parent
                // never throws.
                if (_parentRow == value)
                    return;
                if (IsNode == false)
                    throw new Exception("This row is not node!");
                _parentRow = value;
            }
        }

        internal List<Row> Children
        {
            get
            {
                if (IsNode == false)
                    throw new Exception("This row is not node!");
                // The re-sort into grid order is deferred while the grid is inside an update, so
                // batch changes do not sort repeatedly.
                if (_dirty && this.Grid.UpdateDepth == 0)
                    EnsureChildrenSorted();
                return _children;
            }
        }

        internal void RemoveAllChildren()
        {
            // A copy is iterated because RemoveChild changes _children during the loop.
            foreach (Row row in _children.ToList())
                RemoveChild(row);
            // The list ends empty after the loop, so no re-sort is pending.
            _dirty = false;
        }

        internal void RemoveFromParent()
        {
            var node = ParentRow;
            if (node != null) node.RemoveChild(this);
        }

        internal void RemoveChild(Row row)
        {
            row.ParentRow = null;
            // The list is flagged for re-sort only if the row was actually a child.
            if (_children.Remove(row))
                _dirty = true;
        }

        internal void AddChild(Row row)
        {
            InsertChild(row, -1);
        }

        internal void InsertChild(Row row, int index)
        {
            row.ParentRow = this;
            // Appending may break grid order, so the list is flagged for re-sort. An explicit
            // index is trusted to be in order already.
            if (index < 0)
            {
                _children.Add(row);
                _dirty = true;
            }
            else
                _children.Insert(index, row);
        }

        internal void MoveUnder(Row parentRow)
        {
            RemoveFromParent();
            parentRow.AddChild(this);
        }

        internal void SortChildren(IComparer cmp)
        {
            // The children are copied into an ArrayList so that a non-generic IComparer can be
            // used.
            ArrayList tmp = new ArrayList(_children.ToArray());
            tmp.Sort(cmp);

            _children.Clear();
            _children.AddRange(tmp.Cast<Row>());
            // Clearing the flag keeps this custom order until the next append or removal triggers
            // a re-sort by grid index.
            _dirty = false;
        }

        internal void EnsureChildrenSorted()
        {
            if (_dirty == false)
                return;
            
            // Children are ordered by their current position in the grid.
            _children.Sort(delegate(Row x, Row y)
            {
                return x.Index.CompareTo(y.Index);
            });

            _dirty = false;
        }

        internal int GetCachedIndex()
        {
            return cachedIndex;
        }

        internal void SetCachedIndex(int index)
        {
            cachedIndex = index;
        }
        #endregion

        #region Public properties and methods

        /// <summary>
        /// Gets or sets the value stored in the specified column for this row.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        /// <returns>The content of the cell on this row and specified column.</returns>
        [Browsable(false)]
        public object this[int columnIndex]
        {
            get { return Owner.GetData(Index, columnIndex); }
            set { Owner.SetData(Index, columnIndex, value); }
        }

        /// <summary>
        /// Gets or sets the value stored in the specified column for this row.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>The content of the cell on this row and specified column.</returns>
        [Browsable(false)]
        public object this[string columnName]
        {
            get
            {
                GridContext grid = this.Owner;
                return grid.GetData(Index, grid.Cols.IndexOf(columnName));
            }
            set
            {
                GridContext grid = this.Owner;
                grid.SetData(Index, grid.Cols.IndexOf(columnName), value);
            }
        }

        /// <summary>
        /// Gets the top of this row.
        /// </summary>
        /// <remarks>Top position is relative to grid's scrollable area.</remarks>
        public int Top
        {
            get { return PositionStart; }
        }

        /// <summary>
        /// Gets the bottom of this row.
        /// </summary>
        /// <remarks>Bottom position is relative to grid's scrollable area.</remarks>
        public int Bottom
        {
            get { return PositionEnd; }
        }

        /// <summary>
        /// Gets or sets the height of this row in pixels. 
        /// Setting to -1 will use the grid's default row height.
        /// </summary>
        [DefaultValue(-1)]
        public int Height
        {
            get { return base.StoredSize; }
            set { base.StoredSize = value; }
        }

        /// <summary>
        /// Gets the display height of this row in pixels.
        /// </summary>
        public int HeightDisplay
        {
            get { return base.SizeDisplay; }
            set { base.SizeDisplay = value; }
        }

        ///<summary>
        ///Gets a 0-based number that represents the position of
        ///this row in the Rows collection.
        ///</summary>        
        public override int Index
        {
            get
            {
                if (parentCollection == null) return -1;
                parentCollection.Update();
                // A cached 0 is treated as "not yet known", so a row that really sits at index 0
                // is rescanned on every call.
                if (this.GetCachedIndex() == 0)
                    for (int i = 0; i < parentCollection._list.Count; i++)
                        if (parentCollection._list[i] == this)
                        {
                            this.SetCachedIndex(i);
                            return this.GetCachedIndex();
                        }
                return this.GetCachedIndex();
            }
        }

        /// <summary>
        /// Gets the row's index. An exception is thrown if the row is not in the grid.
        /// </summary>
        public virtual int SafeIndex
        {
            get
            {
                int idx = this.Index;
                if (idx < 0)
                    throw new InvalidOperationException(RuntimeStrings.Errors.RowNotInGrid);
                return idx;
            }
        }

        /// <summary>
        /// Gets a 0-based number that represents the position of this item in
        /// the data source. -1 is returned if the grid is unbound or if there is
        /// no mapping between grid rows and data source items (some rows might have
        /// been added via AddNew() and not yet assigned to new data source items.)
        /// </summary>
        public int DataIndex
        {
            get
            {
                if (parentCollection == null) return -1;
                parentCollection.Update();
                return dataIndexValue;
            }
        }

        /// <summary>
        /// Gets or sets the text to display in the caption of this row.
        /// </summary>
        [Browsable(false)]
        public string Caption
        {
            get
            {
                GridContext grid = this.Owner;
                // The caption is the cell in column 0; it is empty when there are no columns.
                if (grid != null && grid.Cols.Count > 0)
                    return grid.GetDataDisplay(SafeIndex, 0);
                return string.Empty;
            }
            set
            {
                GridContext grid = this.Owner;
                if (grid != null && grid.Cols.Count > 0)
                    grid.SetData(SafeIndex, 0, value, false, true);
            }
        }

        /// <summary>
        /// Gets whether this row is added by the AddNew function.
        /// </summary>
        [Browsable(false)]
        public bool IsNew
        {
            get { return (flags & RowFlags.NewRow) != 0; }
        }

        /// <summary>
        /// Gets the item used to populate this row.
        /// </summary>
        /// <returns>
        /// Null if the grid is not bound, otherwise
        /// the item used to populate this row.
        /// </returns>
        public object DataSource
        {
            get
            {
                GridContext grid = this.Owner;
                if (!grid.IsBound()) return null;
                // The item is looked up by grid row index, not by DataIndex.
                return grid.Binding.GetDataItem(Index);
            }
        }

        /// <summary>
        /// Clears values from the row or column.
        /// </summary>
		/// <param name="clearFlags">
		/// Flags to identify whether to clear values, styles, or both.
		/// </param>
        [Browsable(false)]
        public override void Clear(ClearFlags clearFlags)
        {
            // The base class clears user data and style first, and the cell contents of each
            // column are cleared afterwards.
            base.Clear(clearFlags);

            if ((clearFlags & ClearFlags.Content) != 0)
            {
                GridContext grid = this.Owner;
                int r = Index;
                for (int j = 0; j < grid.Cols.Count; j++)
                    grid.Clear(r, j, ClearFlags.Content);
            }
        }

        /// <summary>
		/// Moves this row to a different position.
        /// </summary>
        /// <param name="indexNew">The new position of this row in the Rows collection.</param>
        public override void Move(int indexNew)
        {
            // The old index is captured before moving because Index changes once the base Move
            // reorders the list.
            int indexOld = Index;
            if (indexOld != indexNew)
            {
                base.Move(indexNew);
                NotifyGridChanged(GridChangedTypeEnum.RowMoved, indexOld, -1, indexNew, -1);
            }
        }

        [DefaultValue(false)]
        public bool IsNode
        {
            get
            {
                return (flags & RowFlags.Node) != 0;
            }
            set
            {
                if (IsNode == value)
                    return;

                GridContext grid = this.Owner;
                // The edit-state check runs before the node change.
                grid.FinishPendingEdit();
                // A node is expanded before it is demoted, so the rows it hid do not stay
                // collapsed. A new node always starts expanded.
                if (value == false)
                    this.Node.Collapsed = false; // Expand node before removing node
                else
                    SetFlag(RowFlags.Collapsed, false);
                grid.Tree.SetRowNodeState(this, value);
            }
        }

        public Node Node
        {
            get { return Owner.Tree.GetNodeForRow(this); }
        }

        /// <summary>
        /// Gets or sets whether this row or column is currently selected in the grid.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(false)]
        public override bool Selected
        {
            get { return (flags & RowFlags.Selected) != 0; }
            set
            {
                if (Selected == value)
                    return;

                // BeforeSelChange is sent before the bit changes. RowSelected and AfterSelChange
                // follow with this row's index.
                NotifyGridChangedType(GridChangedTypeEnum.BeforeSelChange);
                SetFlag(RowFlags.Selected, value);

                NotifyGridChangedRange(GridChangedTypeEnum.RowSelected, Index, -1);
                NotifyGridChangedRange(GridChangedTypeEnum.AfterSelChange, Index, -1);
            }
        }

        /// <summary>
        /// Invalidates the row or column to force a repaint.
        /// </summary>
        public override void Invalidate()
        {
            // Repaint requests are dropped while the grid is updating (_updating above zero), and
            // also when the row is detached.
            if (this.parentCollection != null && this.parentCollection._owner != null && this.parentCollection._owner.UpdateDepth <= 0)
                NotifyGridChangedRange(GridChangedTypeEnum.RepaintRange, Index, -1);
        }

        #endregion

        #region ITypedList

        string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
        {
            return "rows";
        }
        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            return parentCollection._owner.GetRowProperties(this);
        }
        #endregion

        #region Row state properties
        internal bool Pinned
        {
            get { return _pinned; }
            set { _pinned = value; }
        }

        internal bool Filtered
        {
            get { return _filtered; }
            set { _filtered = value; }
        }
        #endregion
    }
}
