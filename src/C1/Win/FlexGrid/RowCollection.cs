using System;
using System.Collections;
using System.ComponentModel;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Represents a collection of <see cref="Row"/> objects in the <see cref="C1FlexGridBase"/> control.
	/// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public partial class RowCollection : RowColCollection
	{
		internal int MaxLevel;
		internal int MinLevel;
		private int _glyphRow = -1;
		private bool _glyphVisible = true;

		#region Ctor

		internal RowCollection(GridContext owner, int size, int fixedRows, int defSize)
		{
			// creating rows
			_owner = owner;
			_fixed = fixedRows;
			_offset = 0;

			_list = new ArrayList(size);

			C1FlexGridBase fg = Grid;
			if (fg != null && fg.RowDetailProvider != null)
			{
				IList list = GridDataList;

				// Each row reads the bound item at its own position; when a provider is set and a
				// handler cancels, a plain row takes that slot.
				int detailIndex = 0;
				for (int i = 0; i < size; i++)
				{
					object detailValue = null;
					if (list != null && detailIndex < list.Count)
					{
						detailValue = list[detailIndex];
					}

					RowDetailsApplyingEventArgs e = new RowDetailsApplyingEventArgs(detailValue);
					fg.OnRowDetailsApplying(e);

					if (!e.Cancel)
					{
						DetailRow detail = new DetailRow(this);
						RowWithDetails parent = new RowWithDetails(this);
						parent.DetailRow = detail;

						if (_owner.IsVirtual())
						{
							parent.dataIndexValue = detailIndex;
							detail.dataIndexValue = detailIndex;
						}

						_list.Add(parent);
						_list.Add(detail);
					}
					else
					{
						_list.Add(new Row(this));
					}

					detailIndex++;
				}
			}
			else
			{
				for (int i = 0; i < size; i++)
				{
					_list.Add(new Row(this));
				}
			}
			// DefaultSize is applied with updates held off, and indices are built once afterwards.
			owner.Grid.UpdateDepth++;
			DefaultSize = defSize;
			owner.Grid.UpdateDepth--;

			UpdateIndicies();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets the <see cref="Row"/> of this <see cref="RowCollection"/> at the specified index.
		/// </summary>
		/// <param name="index">The ordinal position of the <see cref="Row"/> in this row collection to access.</param>
		/// <returns>The <see cref="Row"/> at the specified index.</returns>
		public Row this[int index]
        {
            get 
			{
				return (Row)_list[index]; 
			}
		}

		/// <summary>
		/// Gets or sets the number of rows in the grid.
		/// </summary>
		[C1Category("Layout")]
        [C1Description("RCR.Count", "Gets or sets the number of rows in the grid.")]
        [DefaultValue(50)]
        public override int Count
		{
			get 
			{ 
				return _list.Count; 
			}
			set 
			{
				if (_list.Count == value) return;
				_owner.CheckReadOnly();

				SetRowCount(value);
				return;
			}
		}

		/// <summary>
		/// Gets or sets the row index that contains the grid glyphs. 
		/// </summary>
		/// <remarks>
		///	If -1 the glyphs are placed in the last header row. 
		/// </remarks>
		[C1Category("Layout")]
		[C1Description("RCR.GlyphRow", "Gets or sets the index of the row used to display the sorting and filtering glyphs.")]
		[DefaultValue(-1)]
		public int GlyphRow
		{
			get 
			{ 
				return _glyphRow;
			}
			set 
			{ 
				_glyphRow = value;
				NotifyGridChanged(GridChangedTypeEnum.RepaintGrid);
			}
		}

		/// <summary>
		/// Calculates the correct GlyphRow value to use by looking at Fixed Rows
		/// </summary>
		internal int GetGlyphRowIndex()
		{
			if (_glyphRow >= 0)
			{
				// user sets a value already, return it
				return _glyphRow;
			}
			else
			{
				// return Fixed - 1 (Last Fixed Row), so it will return Fixed or 0.
				return Fixed - 1;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether sort, filter, pin and expression editor glyphs are displayed
		/// on the grid in the last fixed row or the <see cref="GlyphRow"/> if it is set.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("RCR.GlyphVisible", "Gets or sets a value indicating whether sort, filter, pin and expression editor glyphs are displayed.")]
		[DefaultValue(true)]
		public bool GlyphVisible
		{
			get 
			{ 
				return _glyphVisible; 
			}
			set 
			{ 
				_glyphVisible = value;
				NotifyGridChanged(GridChangedTypeEnum.RepaintGrid);
			}
		}

		/// <summary>
		/// Gets or sets the number of fixed rows in the grid.
		/// </summary>
		public override int Fixed
		{
			get
			{
				return _fixed;
			}
			set
			{
				// In virtual mode each fixed row is inserted or removed one at a time, with _fixed
				// adjusted first so the data source is not involved.
				if (_owner.IsVirtual())
				{
					while (value > _fixed)
					{
						_fixed++;
						InsertRowAt(_fixed - 1, false);
					}
					while (value < _fixed)
					{
						_fixed--;
						RemoveRowAt(_fixed, false, false);
					}
					return;
				}
				base.Fixed = value;
			}
		}

		/// <summary>
		/// Gets all the selected rows in the grid as a <see cref="RowCollection"/> object.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RowCollection Selected
		{
			get
			{
				ArrayList al = new ArrayList();
				foreach (Row r in _list)
				{
					if (r.Selected) 
					{
						al.Add(r);
					}
				}
				// Returns a separate snapshot collection. Later selection changes do not update
				// it.
				RowCollection rc = new RowCollection(_owner, 0, 0, this.DefaultSize);
				rc._list = al;
				return rc;
			}
		}

		/// <summary>
		/// Adds a row at the end of the grid.
		/// </summary>
		/// <returns>Row that has been added to the grid.</returns>
		public Row Add()
		{
			// insert a new row
			return InsertRowAt(_list.Count, true);
		}
		/// <summary>
		/// Adds an n rows to the end of the grid.
		/// </summary>
		/// <param name="count">The number of the rows to be added to the grid.</param>
		public void Add(int count)
		{
			 InsertRange(_list.Count, count);
		}
		/// <summary>
		/// Adds a row at the specified index.
		/// </summary>
		/// <param name="index">The index at the which to add the row.</param>
		/// <returns>Row that has been added to the grid.</returns>
		public Row Insert(int index)
		{
			// insert a new row
			return InsertRowAt(index, true);
		}
		/// <summary>
		/// Inserts a node at the specified index and at the specified level in the grid.
		/// </summary>
		/// <remarks>
		/// When you use this method the new node is placed at the specified index. By design, if a node is created by the call of this method, the state of the new node and all its parent nodes is expanded.
		/// </remarks>
		/// <param name="index">The index at which to insert the new node.</param>
		/// <param name="level">The outline level of the new node.</param>
		/// <returns>A Node object associated to the new row that has been added to the grid.</returns>
		public Node InsertNode(int index, int level)
		{
			Row r = InsertRowCore(ref index, false, RowFlags.Node, level); 
			// A row still reporting index 0 gets the index it was actually inserted at, which may
			// have shifted past group or placeholder rows.
			if(r.GetCachedIndex() == 0) r.SetCachedIndex(index);
			r.Node.RefreshParent();
			return r.Node;
		}
		/// <summary>
		/// Inserts a node at the specified index and and at the specified level in the grid.
		/// </summary>
		/// <param name="index">The index at which to insert the new node.</param>
		/// <param name="collapsed">True to create a collapsed node. False to create an expanded node.</param>
		/// <param name="parentCollapsed">True to create a node within a collapsed parent node. False to create a node within an expanded parent node.</param>
		/// <param name="level">The outline level of the new node.</param>
		/// <returns>A Node object associated to the new row that has been added to the grid.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Node InsertNode(int index, bool collapsed, bool parentCollapsed, int level)
		{	
			Row r;
			RowFlags flags = RowFlags.Node;				
			if (collapsed)  flags |= RowFlags.Collapsed;
			if (parentCollapsed)  flags |= RowFlags.HiddenByParent;
			if(level <= 0)
			{
				r = InsertRowCore(ref index, false, flags, level); 				
			}
			else
			{
				r = InsertRowCore(ref index, false, flags, level); 
			}
			if(r.GetCachedIndex() == 0) r.SetCachedIndex(index);
			r.Node.RefreshParent();

			return r.Node;
		}

		/// <summary>
		/// Adds a node at the specified level in the grid.
		/// </summary>
		/// <remarks>
		/// When you use this method the new node is placed at the end of the grid.
		/// </remarks>
		/// <param name="level">The outline level of the new node.</param>
		/// <returns>A Node object associated to the new row that has been added to the grid.</returns>
		public Node AddNode(int level)
		{
			return InsertNode(Count, level);
		}
		
		/// <summary>
		/// Inserts row at the specified index.
		/// </summary>
		/// <param name="index">The index at the which to insert the row.</param>
		/// <param name="count">The count of the rows to insert.</param>
		public void InsertRange(int index, int count)
		{
			_owner.CheckReadOnly();

			int total = 0;

			C1FlexGridBase fg = Grid;
			if (fg != null && fg.RowDetailProvider != null)
			{
				IList list = GridDataList;

				int detailIndex = 0;
				if (_owner.IsVirtual())
				{
					// In virtual mode the detail data index continues from the nearest row at or
					// above the insert point whose DataIndex is above 0; otherwise it starts at 0.
					for (int j = index; (0 <= j) && (detailIndex == 0); j--)
					{
						if (j < this.Count)
						{
							Row row = this[j];
							if ((row != null) && (row.DataIndex > 0))
							{
								detailIndex = row.DataIndex + 1;
							}
						}
					}
				}

				int insertIndex = index;

				for (int i = 0; i < count; i++)
				{
					object detailValue = null;
					if (list != null && detailIndex < list.Count)
					{
						detailValue = list[detailIndex];
					}

					RowDetailsApplyingEventArgs e = new RowDetailsApplyingEventArgs(detailValue);
					fg.OnRowDetailsApplying(e);

					if (!e.Cancel)
					{
						DetailRow detail = new DetailRow(this);
						RowWithDetails parent = new RowWithDetails(this);
						parent.DetailRow = detail;

						if (_owner.IsVirtual())
						{
							parent.dataIndexValue = detailIndex;
							detail.dataIndexValue = detailIndex;
						}

						_list.Insert(insertIndex, parent);
						insertIndex++;

						_list.Insert(insertIndex, detail);
						insertIndex++;

						total += 2;
					}
					else
					{
						_list.Insert(insertIndex, new Row(this));
						insertIndex++;

						total++;
					}

					detailIndex++;
				}
			}
			else
			{
				for (int i = 0; i < count; i++)
				{
					_list.Insert(index, new Row(this));
					total++;
				}
			}

			UpdateIndicies();

			// Listeners get the whole inserted block, including detail rows, e.g. index 5 with 3
			// rows added reports rows 5 to 7.
			NotifyGridChanged(GridChangedTypeEnum.RowAdded,
				index, -1, index + total - 1, -1);
		}
        
		/// <summary>
		/// Removes a <see cref="Row"/> from the <see cref="RowCollection"/> at the specified index.
		/// </summary>
		/// <param name="index">The ordinal position (zero-based) of the row to be removed.</param>
		/// <returns>The removed <see cref="Row"/></returns>
		public Row Remove(int index)
		{
			// remove row
			Row row = this[index];
			if (row.IsGroupRow)
			{
				// Group rows belong to footer descriptions; removing the description removes the
				// row.
				_owner.Grid.Footers.Descriptions.RemoveAt(_owner.Grid.Footers.FooterRows.IndexOf(row));
				return row;
			}
			return RemoveRowAt(index, true, false);
		}

		/// <summary>
		/// Removes a row from the <see cref="RowCollection"/>.
		/// </summary>
		/// <param name="row">The <see cref="Row"/> to be removed.</param>
		/// <returns>The removed <see cref="Row"/></returns>
		public Row Remove(Row row)
		{
			return Remove(row.Index);
		}

		/// <summary>
		/// Removes rows from the selected position.
		/// </summary>
		/// <param name="index">The index at the which to start removing the rows.</param>
		/// <param name="count">The count of the rows to remove.</param>
		public void RemoveRange(int index, int count)
		{
			if (index < 0 || count < 0 || index + count > Count)
				throw new IndexOutOfRangeException();

			_owner.CheckReadOnly();

			for (int i = 0; i < count; i++)
			{
				Row row = this[index];
				// The new-row placeholder is skipped rather than removed, and the window slides
				// past it. A group row is removed through its footer description, so the same
				// index is examined again.
				if (row.IsNew)
				{
					index++; 
					continue;
				}
				else if (row.IsGroupRow)
				{
					_owner.Grid.Footers.Descriptions.RemoveAt(_owner.Grid.Footers.FooterRows.IndexOf(row));
					continue;
				}
				// dispose associated detail control
				DisposeDetailAt(index);
				// The node link is cleared before removal so the outline no longer points at the
				// removed row.
				this[index]._parentRow = null;
				_list.RemoveAt(index);
			}

			UpdateIndicies();

			NotifyGridChanged(GridChangedTypeEnum.RowRemoved, index, -1);
		}

		/// <summary>
		/// Moves a row from an index to a new index.
		/// </summary>
		/// <param name="indexOld">The <see cref="Row"/> index that will be moved.</param>
		/// <param name="indexNew">The row new position index.</param>
		public override void Move(int indexOld, int indexNew)
		{
            MoveRowAt(indexOld, indexNew, true);
        }

		/// <summary>
		/// Moves rows from an index to a new index.
		/// </summary>
		/// <param name="index">The index of the first row moved.</param>
		/// <param name="count">The number of rows to move.</param>
		/// <param name="indexNew">The new index of the first row moved.</param>
		public override void MoveRange(int index, int count, int indexNew)
		{
            _owner.CheckReadOnly();

			base.MoveRange(index, count, indexNew);
			NotifyGridChanged(GridChangedTypeEnum.RowMoved, index, -1, indexNew, -1);
		}
        #endregion

		#region Protected Methods

		internal void SetRowCount(int newrows)
		{
			ResizeRows(newrows, true, false);
			// the count takes the new-row template in (see ResizeRows): it follows the rows again
			_owner.Grid.NewRowController.UpdateNewRowState();
		}

		internal void ResizeRows(int newrows, bool announce, bool excludeGroupRows = false)
		{
			int count = newrows;

			if (newrows < 0)
			{
				throw new ArgumentOutOfRangeException(
					RuntimeStrings.Errors.RowsCountMustBePositive);
			}
			// With AllowAddNew active the placeholder row is part of the count, so one fewer data
			// row is created, and a count of 0 is rejected.
			if (HasNewRowTemplate())
			{
				count--;
				if (newrows == 0)
				{
					// must have at least row for AllowAddNew condition
					throw new ArgumentOutOfRangeException(
						RuntimeStrings.Errors.RowsCountMustBeGreaterZero);
				}
			}

			// Group rows are taken out during the resize and appended again afterwards, so they
			// stay at the end and are not counted.
			if (excludeGroupRows)
			{
				foreach (Row r in Grid.Footers.FooterRows)
					_list.Remove(r);
			}

			// add rows if need
            int cnt = _list.Count;
			if (newrows > cnt)
            {
				if (_list.Capacity < newrows) // to avoid multiple Capacity resizing
					_list.Capacity = newrows;

                if (cnt > 0)
                {
                    Row lastAddedRow = GetLastDataRow();
                    // The old placeholder becomes an ordinary row before rows are appended after
                    // it.
                    if (lastAddedRow != null && lastAddedRow.IsNew)
                    {
						lastAddedRow.Style = null;
						lastAddedRow.SetFlag(RowFlags.NewRow, false);
                    }
                }

				C1FlexGridBase fg = Grid;
				if (fg != null && fg.RowDetailProvider != null)
				{
					IList list = GridDataList;

					int detailIndex = 0;
					if (_owner.IsVirtual())
					{
						for (int j = cnt - 1; (0 <= j) && (detailIndex == 0); j--)
						{
							if (j < this.Count)
							{
								Row row = this[j];
								if ((row != null) && (row.DataIndex > 0))
								{
									detailIndex = row.DataIndex + 1;
								}
							}
						}
					}

					for (int i = cnt; i < count; i++)
					{
						object detailValue = null;
						if (list != null && detailIndex < list.Count)
						{
							detailValue = list[detailIndex];
						}

						RowDetailsApplyingEventArgs e = new RowDetailsApplyingEventArgs(detailValue);
						fg.OnRowDetailsApplying(e);

						if (!e.Cancel)
						{
							DetailRow detail = new DetailRow(this);
							RowWithDetails parent = new RowWithDetails(this);
							parent.DetailRow = detail;

							if (_owner.IsVirtual())
							{
								parent.dataIndexValue = detailIndex;
								detail.dataIndexValue = detailIndex;
							}

							_list.Add(parent);
							_list.Add(detail);
						}
						else
						{
							_list.Add(new Row(this));
						}

						detailIndex++;
					}
				}
				else
				{
					for (int i = cnt; i < count; i++)
					{
						_list.Add(new Row(this));
					}
				}
			}
			// remove rows if need
			else if (newrows < cnt)
			{
				// Rows are removed from the tail of the non-group part. Any excess beyond it
				// removes group descriptions from the front instead.
				int removeCount = cnt - (count);

				int removeofseed = cnt - (excludeGroupRows ? 0 : _owner.Grid.Footers.FooterRows.Count);

				int i1 = Math.Max(0, removeofseed - removeCount);
				int i2 = Math.Max(0, removeCount - removeofseed);

				// Detail controls in the doomed range are disposed before their rows leave the
				// list.
				for (int i = i1; i < (removeofseed); i++)
				{
					DisposeDetailAt(i);
				}
				for (int i = 0; i < i2; i++)
				{
					_owner.Grid.UpdateDepth++;
                    _owner.Grid.Footers.Descriptions.RemoveAt(0);
					_owner.Grid.UpdateDepth--;
				}
				_list.RemoveRange(i1, removeCount);
			}

			// the footer rows stay last (rows added go before them), and are back before the
			// change is announced: the announce updates the footers
			if (excludeGroupRows || newrows > cnt)
			{
				foreach (Row r in Grid.Footers.FooterRows)
				{
					_list.Remove(r);
					_list.Add(r);
				}
			}
			if (newrows != cnt)
			{
				UpdateIndicies();

				if (announce)
				{
					NotifyGridChanged(newrows > cnt ? GridChangedTypeEnum.RowAdded : GridChangedTypeEnum.RowRemoved);
				}
			}

			if (HasNewRowTemplate())
			{
				_owner.Grid.RenderCache.Reset();
			}
        }

		private void RemoveDetailRow(DetailRow detail)
		{
			if (detail != null)
			{
				int removeIndex = detail.Index;

				// A detail row is removed only if it lies in the scrollable range; fixed rows are
				// never removed here.
				if (Fixed <= removeIndex && removeIndex < Count)
				{
					DisposeDetailAt(removeIndex);

					_list.RemoveAt(removeIndex);
					detail._parentRow = null;
				}
			}
		}

		/// <summary>
		/// dispose the detail control of the row at the given index if it is a detail row
		/// </summary>
		/// <param name="j"></param>
		private void DisposeDetailAt(int j)
		{
			DetailRow detail = _list[j] as DetailRow;

			if (detail == null)
			{
				return;
			}

			detail.DisposeDetailControl();
		}

		internal Row GetLastDataRow()
		{
			int i = Count - 1;
			while (i >= 0 && (this[i].IsGroupRow))
			{
				i--;
			}
			if (i < 0) return null;
			return this[i];
		}

		internal int GetDataRowCount()
		{
			int i = Count - 1;
			while (i >= 0 && (this[i].IsGroupRow)) i--;
			return i + 1;
		}

		internal bool HasNewRowTemplate()
		{
			return _owner.Grid.AllowAddNew && !_owner.Grid.IsDesignMode() && !_owner.Grid.IsEditing && !_owner.IsVirtual();
		}

		internal Row InsertRowAt(int index, bool viaDataSource)
		{
			return InsertRowWithFlags(index, viaDataSource, RowFlags.None, 0);
		}

		internal Row InsertRowWithFlags(int index, bool viaDataSource, RowFlags rowFlags, int level)
		{
			return InsertRowCore(ref index, viaDataSource, rowFlags, level);
		}

		// index is passed by reference
		internal Row InsertRowCore(ref int index, bool viaDataSource, RowFlags rowFlags, int level)
		{
			// In virtual mode with viaDataSource the data source performs the insert and the
			// returned row is whatever now sits at the index. An insert at the end returns null.
			// (a bound grid adds and removes its records through the data source)
			if (viaDataSource && _owner.IsBound())
			{
				_owner.Binding.InvokeInsertedRow(index - _fixed);
				if (index >= _list.Count)
				{
					return null;  //index == Count for _baseVM.InvokeInsertedRow case
				}
				else
				{
					return this[index];
				}
			}

			// never show "New" row in the middle of the grid...
			int rows = _list.Count;
			// Rows appended at the end go above trailing group rows and above the new-row
			// placeholder, so the placeholder stays last. Rows flagged IsNaturalRow skip this and
			// land exactly at the given index.
			if (index == _list.Count &&
				(rowFlags & RowFlags.IsNaturalRow) != RowFlags.IsNaturalRow)
			{
				while (index > 0 && ((Row)_list[index - 1]).IsGroupRow)
				{
					index--;
					rows--;
				}
			}
			if (index == rows && index > 0 && ((Row)_list[index - 1]).IsNew &&
				(rowFlags & RowFlags.IsNaturalRow) != RowFlags.IsNaturalRow)
			{
				index--;
			}

			bool flatChanged = m_HasFlatWasChanged;

			Row row = null;

			C1FlexGridBase fg = Grid;
			// Outline nodes, natural rows and new-row placeholders never get a detail row,
			// whatever the detail provider says.
			if (fg != null && fg.RowDetailProvider != null &&
				((rowFlags & RowFlags.IsNaturalRow) != RowFlags.IsNaturalRow) &&
				((rowFlags & RowFlags.Node) != RowFlags.Node) &&
				((rowFlags & RowFlags.NewRow) != RowFlags.NewRow)
				)
			{
				IList list = GridDataList;

				int detailIndex = 0;
				if (_owner.IsVirtual())
				{
					// In virtual mode the data index continues from the nearest row at or above
					// the insert point whose DataIndex is above 0, e.g. DataIndex 4 makes the new
					// row read item 5. When no such row exists it starts at 0.
					for (int i = index; (0 <= i) && (detailIndex == 0); i--)
					{
						if (i < this.Count)
						{
							Row activeRow = this[i];
							if ((activeRow != null) && (activeRow.DataIndex > 0))
							{
								detailIndex = activeRow.DataIndex + 1;
							}
						}
					}
				}

				object detailValue = null;
				if (list != null && detailIndex < list.Count)
				{
					detailValue = list[detailIndex];
				}

				RowDetailsApplyingEventArgs e = new RowDetailsApplyingEventArgs(detailValue);
				fg.OnRowDetailsApplying(e);

				// Unless the handler cancels, each data item takes two list entries, a
				// RowWithDetails followed directly by its DetailRow. Index arithmetic elsewhere
				// relies on the detail coming right after its parent.
				if (!e.Cancel)
				{
					DetailRow detail = new DetailRow(this);
					RowWithDetails parent = new RowWithDetails(this);
					parent.DetailRow = detail;

					if (_owner.IsVirtual())
					{
						parent.dataIndexValue = detailIndex;
						detail.dataIndexValue = detailIndex;
					}

					_list.Insert(index, parent);
					_list.Insert(index + 1, detail);

					row = parent;
				}
				else
				{
					row = new Row(this);
					_list.Insert(index, row);
				}
			}
			else
			{
				row = new Row(this);
				_list.Insert(index, row);
			}
			UpdateIndicies();

			// When the new row is the last one, positions are refreshed from that index only, and
			// only if no other change was pending before the insert.
			if (index > 0  && index == _list.Count - 1 && _list[index] == row)
				if (!flatChanged) Update(index);

			bool fullichange = false;
			if (rowFlags != 0)
			{
				row.level = (short)level;
				row.flags |= rowFlags;
				fullichange = true;
			}

			// mark rows placed under a collapsed parent
			if (!row.IsGroupRow)
			{
				// Walks up the outline from the new row; the first collapsed ancestor found marks
				// it ParentCollapsed, so it starts hidden.
				Node n = row.IsNode ? row.Node.GetNode(NodeTypeEnum.Parent) : row.Node;
				while (n != null)
				{
					bool col = n.Row.IsCollapsed || n.Collapsed;
					if (col && _owner._eventsBlocked <= 0)
						fullichange = true;
					if (col)
					{
						row.flags |= RowFlags.HiddenByParent;
						break;
					}
					n = n.GetNode(NodeTypeEnum.Parent);
				}
			}

			if (_owner._eventsBlocked <= 0)
			{
				row._parentRow?.EnsureChildrenSorted();
			}
			// Flags or collapse state changed after the first index pass, so indices are rebuilt
			// before listeners are told.
			if (fullichange)
			{
				UpdateIndicies();
				Update();
			}

			NotifyGridChanged(GridChangedTypeEnum.RowAdded, index, -1);

			if (fullichange)
			{
				m_HasFlatWasChanged = false;
			}

			return row;
		}

		internal Row RemoveRowItem(Row row, bool viaDataSource, bool clear = false)
		{
			int index = _list.IndexOf (row);
			if (index == -1) {
				return null;
			}
			return RemoveRowAt(index, viaDataSource, clear);
		}

		internal Row RemoveRowAt(int index, bool viaDataSource, bool clear = false)
		{
			Row row = this[index];

			// A node is expanded before removal so its children are made visible and the outline
			// links are rebuilt around the gap.
			if (row.IsNode)
			{
				row.Node.Collapsed = false;
				row.MoveChildrenToParent();
				row.DetachFromParent();
			}

			// In virtual mode a bound row is removed through the data source and returned without
			// touching the list here. Only unbound rows go on to shift the fixed and offset
			// counts.
			if (viaDataSource && _owner.IsBound())
			{
				if (row.DataIndex > -1)
				{
					_owner.Binding.InvokeRemovedRow(row.DataIndex, clear);
					row._parentRow = null;
					return row;
				}

				if (index < _offset)
				{
					_offset--;
				}
				if (index < _fixed)
				{
					_fixed--;
				}
			}

			RowWithDetails parent = row as RowWithDetails;

			if (parent != null)
			{
				RemoveDetailRow(parent.DetailRow);
			}
			else
			{
				// Removing a detail row also removes its parent: the detail goes first, then the
				// index is moved to the parent's position so the parent is removed too.
				DetailRow childDetail = row as DetailRow;

				if (childDetail != null)
				{
					parent = childDetail.Parent;
					if (parent != null)
					{
						index = parent.Index;
					}

					RemoveDetailRow(childDetail);
				}
			}

			_list.RemoveAt(index);
			row._parentRow = null;

			UpdateIndicies();

			NotifyGridChanged(GridChangedTypeEnum.RowRemoved, index, -1);

			return row;
		}

		internal void MoveRowAt(int indexOld, int indexNew, bool viaDataSource)
		{
			// In virtual mode two bound rows are moved by the data source. Moving a bound row
			// against an unbound one throws, and two unbound rows fall through to a plain list
			// move.
			if (viaDataSource && _owner.IsVirtual())
			{
                int dataIndexOld = this[indexOld].DataIndex;
                int dataIndexNew = this[indexNew].DataIndex;
                if (dataIndexOld > -1 && dataIndexNew > -1)
				{
                    _owner.Binding.InvokeMovedRow(dataIndexOld, dataIndexNew);
                    NotifyGridChanged(GridChangedTypeEnum.RowMoved, indexOld, -1, indexNew, -1); 
                    return;
                }
                if (dataIndexOld > -1 || dataIndexNew > -1)
                {
                    throw new ArgumentException(RuntimeStrings.Errors.InvalidDataRowPos);
                }
            }
			base.Move(indexOld, indexNew);
			NotifyGridChanged(GridChangedTypeEnum.RowMoved, indexOld, -1, indexNew, -1); 
		}

		private IList GridDataList
		{
			get
			{
				return _owner?.Binding?.List;
			}
		}

		#endregion

		#region UpdateEx etc etc
		internal void Update(int startRow)
		{
			if (!m_HasFlatWasChanged)
				return;

			Update(startRow, _list.Count - 1);
			m_HasFlatWasChanged = false;
			_owner.ScrollSizeChanged();
		}

        internal void Update(int startRow, int lastRow)
        {
            int curpos = 0;
			int firstflat = -1;

            // MaxLevel and MinLevel are reset only when the pass covers every row; a partial pass
            // can only widen the existing range.
            bool change = startRow <= 0 && lastRow == _list.Count - 1;
			if (startRow < 1)
			{
                startRow = 0;
                if (change)
                {
                    MaxLevel = -1;
                    MinLevel = int.MaxValue;
                }
			}
			else
			{
				Row row = (Row)_list[startRow - 1];
				// Resumes from the row before startRow: its position plus height gives the running
				// offset, e.g. RowPos 40 and height 20 start this pass at 60. If that row has no
				// flat index (fixed, node, group or trailing new row), the whole list is
				// recomputed from row 0 instead.
				curpos = row.offsetCache + row.SizeDisplay;
				firstflat = row.dataIndexValue;
				if (firstflat < 0)
				{
					startRow = 0;
					curpos = 0;
					firstflat = -1;
                    if (change)
                    {
                        MaxLevel = -1;
                        MinLevel = int.MaxValue;
                    }
                }
			}

			// The cursor starts just before startRow at the flat index resumed from the previous
			// row, or -1 when counting from the top.
			MultiRowManager.RowCursor ff = new MultiRowManager.RowCursor(_owner.MultiRow, startRow - 1, firstflat);
			for (int i = startRow; i <= lastRow; i++)
			{
				Row row = (Row)_list[i];
				row.SetCachedIndex(i);	// fast update Index property
				row.offsetCache = curpos;
				curpos += row.SizeDisplay;
				if (row.IsNode || row.IsGroupRow)
				{
					row.dataIndexValue = -1;
					if (MaxLevel < row.level)
						MaxLevel = row.level;
					if (MinLevel > row.level)
						MinLevel = row.level;
				}
				else
				{
					if (row.IsNew)
					{
						// The trailing new-row placeholder gets no flat index, so it never counts
						// as a data item.
						if (row == GetLastDataRow())
						{
							row.dataIndexValue = -1;
							continue;
						}
						// A new-row flag on a row that is not last and has no style is dropped
						// together with its row, then the whole list is recomputed from scratch
						// and this pass stops.
						if (row.cellStyle == null)
						{
                            _list.Remove(row);
                            UpdateIndicies();
                            Update();
							return;
						}
						row.SetFlag(RowFlags.NewRow, false);
					}
					if (i < _fixed)
					{
						row.dataIndexValue = -1; // fixed
					}
					else
					{
						// Only the parent of a parent/detail pair advances the cursor, so both
						// rows share one flat index.
						if (!(row is DetailRow))
                        {
                            ff.Advance();
                        }
						row.dataIndexValue = ff.Position;
					}
				}
			}
		}
		
		internal void RefreshRowIndices(int a, int b)
		{
			// Negative starts are clamped to 0; b must be a valid index.
			if (a < 0) a = 0;
			for (int i=a; i<=b; i++)
			{
				((Row)_list[i]).SetCachedIndex (i);
			}
			return;
		}

        /// <summary>
        /// Update row positions, visibility, styles, etc.
        /// </summary>
		protected internal override void Update()
		{
			Update(-1);
		}

		internal int CurrentMaxLevel 
		{
			get
			{
				// Flat indices and levels are recomputed lazily on read when marked stale.
				if (m_HasFlatWasChanged) Update();
				return MaxLevel;
			}
		}
		#endregion
	}
}
