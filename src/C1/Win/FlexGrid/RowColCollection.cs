using System;
using System.Collections;
using System.ComponentModel;
using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Base class for the <see cref="RowCollection"/> and <see cref="ColumnCollection"/> classes:
    /// holds the items, the fixed and frozen counts, the default size and the item positions.
    /// </summary>
    public abstract class RowColCollection : IEnumerable
    {
        #region Fields
        /// <summary>
        /// The grid model that owns this collection.
        /// </summary>
        internal GridContext _owner;
        /// <summary>
        /// The rows or columns, in display order.
        /// </summary>
        internal ArrayList _list = new ArrayList();
        internal int _fixed;
        internal int _frozen;
        /// <summary>
        /// Number of leading items that are not part of the data (virtual mode).
        /// </summary>
        internal int _offset;
        internal int _defaultSize = -1;
        internal int _defaultSizeDisplay;
        internal int _minSize;
        internal int _maxSize;
        /// <summary>
        /// Set when the order, the sizes or the flags of the items changed, so positions and flat
        /// (data) indices are recomputed by <see cref="Update()"/> on the next read.
        /// </summary>
        internal bool m_HasFlatWasChanged = true;
        bool _hasSelection;
        #endregion

        #region Flags
        /// <summary>
        /// Set when a flag of an item (Selected, Visible, collapsed...) was changed. Flags decide
        /// sizes and flat indices, so setting it also marks the positions for recalculation.
        /// </summary>
        internal bool HasSelection
        {
            get { return _hasSelection; }
            set
            {
                _hasSelection = value;
                if (value)
                    Invalidate();
            }
        }
        /// <summary>
        /// While set, a DataType assignment only stores the type (used while binding).
        /// </summary>
        internal bool DelaySetDataType;
        #endregion

        #region Public members
        /// <summary>
        /// Gets or sets the number of items in the collection.
        /// </summary>
        public virtual int Count
        {
            get { return _list.Count; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Gets or sets the number of fixed (non-scrollable) items.
        /// </summary>
        [C1Category("Layout")]
        [C1Description("RC.Fixed", "Gets or sets the number of fixed (non-scrollable) rows or columns.")]
        public virtual int Fixed
        {
            get { return _fixed; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value");
                if (value == _fixed)
                    return;
                // A new fixed count larger than the collection grows the collection.
                if (value > Count)
                    Count = value;
                _fixed = value;
                Invalidate();
                NotifyGridChanged(GridChangedTypeEnum.GridChanged);
            }
        }

        /// <summary>
        /// Gets or sets the number of frozen items (scrollable items that stay in view).
        /// </summary>
        [C1Category("Layout")]
        [C1Description("RC.Frozen", "Gets or sets the number of frozen (non-scrollable) rows or columns.")]
        [DefaultValue(0)]
        public int Frozen
        {
            get { return _frozen; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value");
                if (value == _frozen)
                    return;
                _frozen = value;
                Invalidate();
                NotifyGridChanged(GridChangedTypeEnum.GridChanged);
            }
        }

        /// <summary>
        /// Gets or sets the default size of the items, in pixels (-1 means a size that follows the font).
        /// </summary>
        [C1Category("Layout")]
        [C1Description("RC.DefaultSize", "Gets or sets the default size of rows or columns, in pixels.")]
        public int DefaultSize
        {
            get { return _defaultSize; }
            set
            {
                if (value == _defaultSize)
                    return;
                _defaultSize = value;
                if (value >= 0)
                    _defaultSizeDisplay = value;
                Invalidate();
                NotifyGridChanged(GridChangedTypeEnum.GridChanged);
            }
        }

        /// <summary>
        /// Gets or sets the minimum size of the items, in pixels.
        /// </summary>
        [C1Category("Layout")]
        [C1Description("RC.MinSize", "Gets or sets the minimum size of rows or columns, in pixels.")]
        [DefaultValue(0)]
        public int MinSize
        {
            get { return _minSize; }
            set
            {
                if (value == _minSize) return;
                _minSize = value;
                Invalidate();
                NotifyGridChanged(GridChangedTypeEnum.GridChanged);
            }
        }

        /// <summary>
        /// Gets or sets the maximum size of the items, in pixels (0 means no maximum).
        /// </summary>
        [C1Category("Layout")]
        [C1Description("RC.MaxSize", "Gets or sets the maximum size of rows or columns, in pixels.")]
        [DefaultValue(0)]
        public int MaxSize
        {
            get { return _maxSize; }
            set
            {
                if (value == _maxSize) return;
                _maxSize = value;
                Invalidate();
                NotifyGridChanged(GridChangedTypeEnum.GridChanged);
            }
        }

        /// <summary>
        /// Gets the grid that owns this collection.
        /// </summary>
        [Browsable(false)]
        public C1FlexGridBase Grid
        {
            get { return _owner?.Grid; }
        }

        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        public RowCol this[int index]
        {
            get { return (RowCol)_list[index]; }
        }

        /// <summary>
        /// Moves an item to a new position.
        /// </summary>
        /// <param name="indexOld">Index of the item to move.</param>
        /// <param name="indexNew">New position of the item.</param>
        public virtual void Move(int indexOld, int indexNew)
        {
            if (indexOld == indexNew) return;
            if (indexOld < 0 || indexOld >= _list.Count || indexNew < 0 || indexNew >= _list.Count)
                throw new IndexOutOfRangeException();
            object item = _list[indexOld];
            _list.RemoveAt(indexOld);
            _list.Insert(indexNew, item);
            UpdateIndicies();
        }

        /// <summary>
        /// Moves a range of items to a new position.
        /// </summary>
        /// <param name="index">Index of the first item to move.</param>
        /// <param name="count">Number of items to move.</param>
        /// <param name="indexNew">New position of the first item.</param>
        public virtual void MoveRange(int index, int count, int indexNew)
        {
            if (count <= 0 || index == indexNew) return;
            if (index < 0 || index + count > _list.Count || indexNew < 0 || indexNew + count > _list.Count)
                throw new IndexOutOfRangeException();
            ArrayList items = new ArrayList(_list.GetRange(index, count));
            _list.RemoveRange(index, count);
            _list.InsertRange(indexNew, items);
            UpdateIndicies();
        }

        /// <summary>
        /// Returns whether the collection contains the item.
        /// </summary>
        public bool Contains(RowCol item)
        {
            return item != null && _list.Contains(item);
        }

        /// <summary>
        /// Returns whether the item at the index is fixed.
        /// </summary>
        public bool IsFixed(int index)
        {
            return index >= 0 && index < _fixed;
        }

        /// <summary>
        /// Returns whether the item at the index is frozen.
        /// </summary>
        public bool IsFrozen(int index)
        {
            return index >= _fixed && index < _fixed + _frozen;
        }

        /// <summary>
        /// Gets an enumerator over the items.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        #endregion

        #region Internal members
        /// <summary>
        /// Gets the grid model that owns this collection.
        /// </summary>
        internal GridContext Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// Gets or sets the size used for items with no size of their own.
        /// </summary>
        internal int DefaultSizeDisplay
        {
            get { return _defaultSize >= 0 ? _defaultSize : _defaultSizeDisplay; }
            set
            {
                if (_defaultSizeDisplay == value) return;
                _defaultSizeDisplay = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Index of the first visible scrollable item, or -1.
        /// </summary>
        internal int GetFirstVisibleIndex()
        {
            for (int i = _fixed; i < _list.Count; i++)
                if (((RowCol)_list[i]).IsVisible) return i;
            return -1;
        }

        /// <summary>
        /// Index of the last visible item, or -1.
        /// </summary>
        internal int GetLastVisibleIndex()
        {
            for (int i = _list.Count - 1; i >= 0; i--)
                if (((RowCol)_list[i]).IsVisible) return i;
            return -1;
        }

        /// <summary>
        /// Index of the item at the given position (relative to the first item), or -1.
        /// </summary>
        internal int GetItemAt(int position)
        {
            if (_dirtyPosition) Update();
            if (position < 0) return -1;
            // binary search on the start positions
            int lo = 0, hi = _list.Count - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                RowCol rc = (RowCol)_list[mid];
                int start = rc.offsetCache;
                int end = start + rc.SizeDisplay;
                if (position < start) hi = mid - 1;
                else if (position >= end)
                {
                    lo = mid + 1;
                }
                else return mid;
            }
            return lo < _list.Count ? lo : -1;
        }

        /// <summary>
        /// Gets a built-in style of the owner's styles.
        /// </summary>
        internal Style StyleInternal(CellStyleEnum style)
        {
            if (_owner == null || _owner.Styles == null) return null;
            return _owner.Styles[style]._style;
        }

        /// <summary>
        /// Creates a new unnamed style for an item.
        /// </summary>
        internal Style StyleNewInternal()
        {
            if (_owner == null || _owner.Styles == null) return null;
            return _owner.Styles.CreateUnnamedStyle();
        }

        /// <summary>
        /// Gets whether positions must be recomputed before they are read.
        /// </summary>
        internal bool _dirtyPosition
        {
            get { return m_HasFlatWasChanged; }
        }

        /// <summary>
        /// Marks positions and flat indices for recalculation.
        /// </summary>
        internal void Invalidate()
        {
            m_HasFlatWasChanged = true;
        }

        /// <summary>
        /// Forwards a change notification of an item to the grid model.
        /// </summary>
        internal void Invalidate(GridChangedTypeEnum t, int r1, int c1, int r2, int c2)
        {
            if (_owner != null)
                _owner.OnGridChanged(t, r1, c1, r2, c2);
        }

        internal void NotifyGridChanged(GridChangedTypeEnum t)
        {
            Invalidate(t, -1, -1, -1, -1);
        }

        internal void NotifyGridChanged(GridChangedTypeEnum t, int r, int c)
        {
            Invalidate(t, r, c, r, c);
        }

        internal void NotifyGridChanged(GridChangedTypeEnum t, int r1, int c1, int r2, int c2)
        {
            Invalidate(t, r1, c1, r2, c2);
        }

        /// <summary>
        /// Called after items were added, removed or moved: every item gets its collection and
        /// positions and indices are recomputed on the next read.
        /// </summary>
        internal virtual void UpdateIndicies()
        {
            for (int i = 0; i < _list.Count; i++)
                ((RowCol)_list[i]).parentCollection = this;
            Invalidate();
        }

        /// <summary>
        /// Recomputes the start position of every item.
        /// </summary>
        protected internal virtual void Update()
        {
            UpdatePositions();
        }

        /// <summary>
        /// Recomputes the start position of every item.
        /// </summary>
        internal void UpdatePositions()
        {
            // cleared first: SizeDisplay may read positions of the collection again
            m_HasFlatWasChanged = false;
            int pos = 0;
            for (int i = 0; i < _list.Count; i++)
            {
                RowCol rc = (RowCol)_list[i];
                rc.offsetCache = pos;
                pos += rc.SizeDisplay;
            }
        }

        /// <summary>
        /// Total size of all items, in pixels.
        /// </summary>
        internal int TotalSize
        {
            get
            {
                if (_list.Count == 0) return 0;
                RowCol last = (RowCol)_list[_list.Count - 1];
                return last.PositionEnd;
            }
        }
        #endregion
    }
}
