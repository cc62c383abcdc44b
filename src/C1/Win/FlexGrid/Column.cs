using System;
using System.Data;
using System.Text;
using System.Reflection;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Drawing.Design;
using C1.Win.FlexGrid.Util;
using System.Windows.Forms;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Column of a grid: width and star sizing, filtering, sorting, expressions, sparkline and
	/// CSS-like persistence.
	/// </summary>
	[TypeConverterAttribute(typeof(C1.Win.FlexGrid.Util.DisablePropConverter))]
	public class Column : RowCol, IDisposable
	{
		#region Fields

		private bool _disposed;

        private ShowButtonsEnum _cshowButtons = ShowButtonsEnum.Inherit;
        private bool _allowNull = true;

        private bool _allowExpressionEditing = false;
        private string _expression = "";

		/// <summary>
		/// Specifies the name for this column.
		/// </summary>
		internal string columnName;

		/// <summary>
		/// Specifies how to sort this column.
		/// </summary>
		internal SortFlags sortFlags;

		/// <summary>
		/// Specifies a filter applied on this column.
		/// </summary>
		internal IC1ColumnFilter filter;

        /// <summary>
		/// Specifies whether this column can be filterable.
		/// </summary>
		internal AllowFiltering allowFiltering;

		private int _minWidth = -1;
		private int _maxWidth = -1;
		private string _groupExpression = "";
		private AggregateEnum _aggregate;
		private Sparkline _sparkline = null;
		private bool _showSparkline = false;
		private object _theme;
		private RightToLeft _rtl;
		private string _starWidth;
		private ValidationRuleCollection _validRules;

		#endregion

		#region Ctors

		/// <summary>
		/// Initializes a new instance of the <see cref="Column"/> class.
		/// </summary>
		internal Column()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Column"/> class.
		/// </summary>
		/// <param name="cols">The cols.</param>
		/// <param name="colIndex">Index of the col.</param>
		internal Column(ColumnCollection cols, int colIndex)
		{
			this.parentCollection = cols;
			this.dataIndexValue = colIndex;
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="Column"/> 
		/// and optionally releases the managed resources.
		/// </summary>
		~Column()
		{
			Dispose(false);
		}
		#endregion

		#region Object Model

		/// <summary>
		/// Gets or sets the maximum number of characters the user can type or paste into the editor.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("RCC.MaxLength", "The maximum number of characters the user can type or paste into the TextBoxBase-based editor.")]
		[DefaultValue(-1)]
		public int MaxLength { get; set; } = -1;

		/// <summary>
		/// Gets or sets the value of the cell in this column at the specified row index.
		/// </summary>
		/// <param name="rowIndex">Row index.</param>
		/// <returns>The value of the cell at the specified row index.</returns>
		[Browsable(false)]
		public object this[int rowIndex]
		{
			get
			{
				// A detached column has Index -1, which is passed through to the grid unchanged.
				return Owner.GetData(rowIndex, Index);
			}
			set
			{
				Owner.SetData(rowIndex, Index, value);
			}
		}

		/// <summary>
		/// Gets the x-coordinate of the left boundary of this column.
		/// </summary>
		[Browsable(false)]
		public int Left
		{
			get { return PositionStart; }
		}

		/// <summary>
		/// Gets the x-coordinate of the right boundary of this column.
		/// </summary>
		[Browsable(false)]
		public int Right
		{
			get { return PositionEnd; }
		}

		/// <summary>
		/// Gets or sets the width for this column in pixels. Set this value to -1 to use the default width.
		/// </summary>
		[C1Description("RC.Width", "Gets or sets the width for this column (-1 means use default width).")]
		[C1Category("Layout")]
		[DefaultValue(-1)]
		public int Width
		{
			// The pixel width is kept in StoredSize.
			get { return StoredSize; }
			set 
			{
				// A pixel width replaces any star width set earlier.
				_starWidth = null;
				StoredSize = value; 
			}
		}

		/// <summary>
		/// Gets or sets the star-width for this column.
		/// </summary>
		[C1Description("RC.StarWidth", "Gets or sets the star-width for this column.")]
		[C1Category("Layout")]
		[DefaultValue(null)]
		public string StarWidth
		{
			get { return _starWidth; }
			set
			{
				// Null or empty clears the star width.
				if (string.IsNullOrEmpty(value))
					value = null;

				// The value needs a '*' somewhere to be accepted, for example "*", "2*" or "0.5*";
				// "100" fails and the old value is kept without an error.
				if (value == null || Regex.Match(value, "[0-9]*\\.?[0-9]*\\*").Length > 0)
				{
					// Notifies only on a real change.
					if (_starWidth != value)
					{
						_starWidth = value;
						base.InvalidateCollection();
						NotifyGridChangedType(GridChangedTypeEnum.GridChanged);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the minimum width to use when star-sizing this column.
		/// </summary>
		[C1Description("RC.MinWidth", "Gets or sets the minimum width to use when star-sizing this column.")]
		[C1Category("Layout")]
		[DefaultValue(-1)]
		public int MinWidth
		{
			get { return _minWidth; }
			set 
			{
				// Notifies only on a real change; -1 is the default.
				if (value != _minWidth)
				{
					_minWidth = value;
					base.InvalidateCollection();
					NotifyGridChangedType(GridChangedTypeEnum.GridChanged);
				}
			}
		}

		/// <summary>
		/// Gets or sets the maximum width to use when star-sizing this column.
		/// </summary>
		[C1Description("RC.MaxWidth", "Gets or sets the maximum width to use when star-sizing this column.")]
		[C1Category("Layout")]
		[DefaultValue(-1)]
		public int MaxWidth
		{
			get { return _maxWidth; }
			set 
			{
				// Notifies only on a real change; -1 is the default.
				if (value != _maxWidth)
				{
					_maxWidth = value;
					base.InvalidateCollection();
					NotifyGridChangedType(GridChangedTypeEnum.GridChanged);
				}
			}
		}

		/// <summary>
		/// Gets or sets the aggregate to display on group rows for this column.
		/// </summary>
		[C1Description("RC.Aggregate", "Gets or sets the aggregate to display on group rows for this column.")]
		[C1Category("Data")]
		[DefaultValue(AggregateEnum.None)]
		public AggregateEnum Aggregate
		{
			get { return _aggregate; }
			set 
			{ 
				if (value != _aggregate)
				{
					_aggregate = value;
					NotifyGridChangedType(GridChangedTypeEnum.GridChanged);
				}
				
			}
		}

		/// <summary>
		/// Gets or sets the group expression for column.
		/// </summary>
		[C1Description("RC.GroupExpression", "Gets or sets the group expression for column.")]
		[C1Category("Behavior")]
		[Editor("C1.Win.FlexGrid.Design.ExpressionEditor", typeof(UITypeEditor))]
		[DefaultValue("")]
		[Browsable(true)]
		public string GroupExpression
		{
			get { return _groupExpression; }
			set 
			{
				if (_groupExpression != value)
				{
					_groupExpression = value;
					// Carries this column's index so only its group expression is re-evaluated.
					NotifyGridChangedRange(GridChangedTypeEnum.GroupExpressionChanged, -1, Index);
				}
			}
		}

		/// <summary>
		/// The group expression is treated as read-only whenever an aggregate is set.
		/// </summary>
		internal bool IsGroupExpressionReadOnly()
		{
			return Aggregate != AggregateEnum.None;
		}
		#endregion

		/// <summary>
		/// Gets column width in pixels.
		/// </summary>
		[Browsable(false)]
		public int WidthDisplay
		{
			get { return SizeDisplay; }
			set { SizeDisplay = value; }
		}

		/// <summary>
		/// Gets the column index within the Cols collection.
		/// </summary>
		[Browsable(false)]
		public virtual int SafeIndex
		{
			get
			{
				// Unlike Index, this throws instead of returning -1 for a column outside a grid.
				int index = Index;
				if (index < 0)
				{
					throw new InvalidOperationException(RuntimeStrings.Errors.ColNotInGrid);
				}

				return index;
			}
		}

		/// <summary>
		/// Gets the index of the data field for the column, or -1 if there is none.
		/// </summary>
		[Browsable(false)]
		public int DataIndex
		{
			get
			{
				GridContext provider = Owner;
				// In bound mode the data field is found by column name.
				if (provider.IsBound())
				{
					return provider.Binding.GetColumnIndex(columnName);
				}
				else
				{
					// Unbound data indexes skip the fixed columns: with one fixed column, Index 3
					// gives 2, and a fixed column gives -1.
					int dataIndex = Index - parentCollection.Fixed;

					if (dataIndex >= 0)
						return dataIndex;
				}

				return -1;
			}
		}

        /// <summary>
        /// Gets or sets whether cells in this column can contain null values.
        /// </summary>
        [C1Description("RC.AllowNull", "Gets or sets whether the cells in column accept null value or null will be replaced by default value in unbound mode.")]
        [C1Category("Behavior")]
        [DefaultValue(true)]
        public bool AllowNull
        {
            get { return _allowNull; }
            set { SetAllowNull(value); }
        }

        void SetAllowNull(bool value)
        {
            if (_allowNull != value)
            {
                _allowNull = value;

                GridContext grid = parentCollection._owner;

                // Bound grids only record the flag.
                if (grid.IsBound())
                    return;

                Type type = DataType;
                if (!_allowNull)
                {
                    if (IsValueDataType() || type == typeof(string))
                    {
                        C1FlexGridBase cgrid = grid.Grid;
                        RowCollection rows = cgrid.Rows;
                        for (int i = rows.Fixed; i < rows.Count; i++)
                        {
                            object val = cgrid.GetData(i, Index);
                            if (val == null)
                                cgrid.SetData(i, Index, val);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether values in this column can be sorted by clicking on the column header.
        /// </summary>
        [C1Description("RC.AllowSorting", "Gets or sets whether this column can be sorted by clicking on the column header.")]
        [C1Category("Behavior")]
        [DefaultValue(true)]
        public bool AllowSorting
        {
            // The Sort flag is stored inverted: when it is set, sorting is turned off, so a column
            // with no flags allows sorting.
            get { return ((flags & (RowFlags.Sort)) == (0)); }
            set { SetFlag(RowFlags.Sort, !value); }
        }

        /// <summary>
        /// Gets or sets whether values in this column can be filtered.
        /// </summary>
        [C1Description("RC.AllowFiltering", "Gets or sets whether this column can be filtered.")]
        [C1Category("Behavior")]
        [DefaultValue(AllowFiltering.Default)]
		public AllowFiltering AllowFiltering
        {
			get { return allowFiltering; }
            set
            {
				if (value != allowFiltering)
                {
					allowFiltering = value;
                    // Dropping the current filter lets the Filter getter build one that matches
                    // the new mode.
                    if (filter != null)
						filter = null;
                    this.Grid.ApplyFilters();
                }
            }
        }

        /// <summary>
		/// Gets or sets a filter applied to this column.
        /// </summary>
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IC1ColumnFilter Filter
		{
			get
			{
				if (filter == null)
				{
					// Built lazily from AllowFiltering; for any mode not listed here the getter
					// returns null.
					switch (AllowFiltering)
					{
						case FlexGrid.AllowFiltering.ByValue:
							filter = new ValueFilter();
							return filter;
						case FlexGrid.AllowFiltering.ByCondition:
							filter = new ConditionFilter();
							return filter;
						case FlexGrid.AllowFiltering.Default:
							// Bool and enum columns default to a value filter, since they have few
							// distinct values; other types get a ColumnFilter.
							if (DataType != null)
							{
								if (DataType == typeof(bool) || DataType.IsEnum)
								{
									filter = new ValueFilter();
									return filter;
								}
							}
							filter = new ColumnFilter();
							break;
					}
				}
				return filter;
			}
			set
			{
				// Compared by reference, so assigning the same instance again does nothing.
				if (!object.ReferenceEquals(value, filter))
				{
					// Filters are re-applied only if the old or the new filter is active, so
					// swapping inactive filters costs nothing.
					bool needReapplyFilter = 
						(filter != null && filter.IsActive) || 
						(value != null && value.IsActive);
					filter = value;
					if (needReapplyFilter)
					{
						Grid.ApplyFilters();
					}
				}
			}
		}

		/// <summary>
		/// Gets the active filter applied to the column.
		/// </summary>
		[Browsable(false)]
		public IC1ColumnFilter ActiveFilter
		{
			get
			{
				// An inactive filter is reported as null.
				return (filter != null && filter.IsActive) ? filter : null;
			}
		}

        /// <summary>
        /// Gets or sets the name for this column. 
        /// </summary>
        /// <remarks>
        /// Tip: you can index or specify this column by this name in other methods and properties.
        /// </remarks>
        [C1Description("RC.Name", "Gets or sets the name for this column (can be used as an indexer).")]
        [C1Category("Layout")]
        [MergableProperty(false)]
        [DefaultValue((string)null)]
        public string Name
        {
            // Never returns null; an unnamed column reads as an empty string.
            get { return (columnName == null) ? string.Empty : columnName; }
            set
            {
                if (columnName != value)
                {
                    string oldName = columnName;
                    columnName = value;
                    // The rename needs the old name, so it runs before the alias is registered
                    // again under the new one.
                    if (HasExpression)
                    {
                        parentCollection._owner.Expression.Rename(oldName, this);
                    }
                    parentCollection._owner.Expression.AddAlias(this);
                    NotifyGridChangedType(GridChangedTypeEnum.RepaintGrid);
                }
            }
        }

        #region Explicit ChildItem

        /// <summary>
		/// Gets the way sorting should happen on this column.
        /// </summary>
		[Browsable(false)]
		[DefaultValue(SortFlags.None)]
		public SortFlags Sort
        {
			get { return sortFlags; }
            set { sortFlags = value; }
        }

        #endregion

		/// <summary>
		/// Gets the column index within the parent Cols collection
		/// or -1 if the column doesn't exists.
		/// </summary>
		[Browsable(false)]
		public override int Index
		{
			get 
			{
				// -1 while the column is not attached to a grid's column list; the search is
				// linear on every call.
				return (parentCollection == null
					|| parentCollection._owner == null
					|| parentCollection._owner.Cols == null)
				   ? -1
				   : parentCollection._owner.Cols._list.IndexOf(this);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the whole column is selected.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(false)]
		public override bool Selected
		{
			get { return (flags & RowFlags.Selected) != 0; }
			set 
			{
				// Setting the current value raises no selection events.
				if (Selected == value)
					return;

				// Order matters: listeners see BeforeSelChange before the flag changes, then
				// ColSelected and AfterSelChange once it has changed.
				NotifyGridChangedType(GridChangedTypeEnum.BeforeSelChange);
				SetFlag(RowFlags.Selected, value);

				NotifyGridChangedRange(GridChangedTypeEnum.ColSelected, -1, Index);
                NotifyGridChangedRange(GridChangedTypeEnum.AfterSelChange, -1, Index);
			}
		}

		/// <summary>
		/// Invalidates rectangle associated with this column.
		/// </summary>
		public override void Invalidate()
		{
			// Repaints are suppressed while InCollectionDisabledInternal is positive.
			if (parentCollection != null
				&& parentCollection._owner != null
				&& parentCollection._owner.UpdateDepth <= 0)
			{
				NotifyGridChangedRange(GridChangedTypeEnum.RepaintRange, -1, Index);
			}
		}

		/// <summary>
		/// Gets or sets the column caption.
		/// </summary>
		[C1Description("RC.Caption", "Gets or sets the text of the column's header cell.")]
		[C1Category("Layout")]
		[DefaultValue((string)null)]
		public string Caption
		{
			get
			{
                GridContext provider = Owner;
                // The caption lives in the row 0 cell; with no fixed rows the getter returns an
                // empty string and the setter does nothing.
                return (provider == null || provider.Rows.Fixed <= 0) ? string.Empty : provider.GetDataDisplay(0, SafeIndex);
			}
			set
			{
                GridContext provider = Owner;
                if (provider != null && provider.Rows.Fixed > 0)
                {
                    provider.SetData(0, SafeIndex, value, false, true);
                    // Registered again as an alias so the new caption can be used for lookups.
                    parentCollection._owner.Expression.AddAlias(this);
                }
			}
		}

        /// <summary>
        /// Clears the column.
        /// </summary>
        /// <param name="clearFlags">
        /// The parts of the node that you wish to clear.
        /// Note that clearing the content has the same effect as clearing cells
        /// in this column.
        /// </param>
        /// <remarks>
        /// Reset this column to its default state.
        /// </remarks>
        [Browsable(false)]
        public override void Clear(ClearFlags clearFlags)
        {
            base.Clear(clearFlags);

            // Columns with the Special flag keep their name, filter mode and sort.
            if ((clearFlags & ClearFlags.Content) != 0 && (flags & RowFlags.Special) == 0)
            {
                Name = string.Empty;
				AllowFiltering = FlexGrid.AllowFiltering.Default;
                Sort = SortFlags.None;

                GridContext provider = Owner;
                int col = Index;

                // Starts at row 0, so fixed header cells such as the caption are cleared too.
                for (int r = 0; r < provider.Rows.Count; r++)
                    provider.Clear(r, col, ClearFlags.Content);
            }
        }
        
        /// <summary>
		/// Moves the column in the parent Cols collection.
        /// </summary>
        /// <param name="indexNew">
		/// The new index of the column.
        /// </param>
		public override void Move(int indexNew)
        {
			// Holds the old index, which the ColMoved notification reports along with the new one.
			int oldIndex = Index;
			if (oldIndex != indexNew)
			{
                base.Move(indexNew);
                NotifyGridChanged(GridChangedTypeEnum.ColMoved, -1, oldIndex, -1, indexNew);
			}
        }

		/// <summary>
		/// Gets or sets when to display combo buttons in cells.
		/// </summary>
		[C1Description("ShowButtons", "Gets or sets when to display combo buttons in cells.")]
		[C1Category("Appearance")]
		[DefaultValue(ShowButtonsEnum.Inherit)]
		[Browsable(true)]
		public ShowButtonsEnum ShowButtons
        {
			get { return _cshowButtons; }
			set 
			{
				if (_cshowButtons != value)
				{
					_cshowButtons = value;
					Invalidate();
				}
			}
        }

		#region Expression for ChildItem

		/// <summary>
		/// Allows the end-user to edit the expression for the field/column using FlexGrid's default Expression Editor.
		/// </summary>
		/// <remarks>
		/// The expression editor can be accessed by clicking the ... icon in the column header.
		/// </remarks>
		[C1Description("RC.AllowExpressionEditing", "Gets or sets whether the Expression property of this column can be edited by clicking on the ExpressionEditor icon in the column header.")]
		[C1Category("Appearance")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool AllowExpressionEditing
		{
			get { return _allowExpressionEditing; }
			set
			{
				_allowExpressionEditing = value;
                // Only turning editing on is announced; turning it off just stores the flag.
                if (_allowExpressionEditing)
			        NotifyGridChangedType(GridChangedTypeEnum.ExpressionsAllowed);
				
			}
		}

		/// <summary>
		/// Gets or sets expression for column. It is used for computing value of cells in row.
		/// </summary>
		[C1Description("RC.Expression", "Gets or sets the expression for column.")]
		[C1Category("Behavior")]
		[Editor("C1.Win.FlexGrid.Design.ExpressionEditor", typeof(UITypeEditor))]
		[DefaultValue("")]
		[Browsable(true)]
		public string Expression
		{
			get { return _expression; }
			set 
            { 
                if (_expression != value)
                {
                    _expression = value;
				    // Carries this column's index so only its computed values are refreshed.
				    NotifyGridChangedRange(GridChangedTypeEnum.ExpressionChanged, -1, Index);
                }
			}
		}

		#endregion
		#region Sparkline
		/// <summary>
		///  Gets or sets when to display sparkline in cells.
		/// </summary>
		[DefaultValue(false)]
		[C1Category("Appearance")]
		[C1Description("ShowSparkline", "Gets or sets when to display sparkline in cells.")]
		public bool ShowSparkline
		{
			get { return _showSparkline; }
			set
			{
				if (_showSparkline != value)
				{
					_showSparkline = value;
					// A sparkline needs a visible column, so turning it on also shows the column.
					if (_showSparkline && !Visible)
						Visible = true;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets the sparkline defined for column.
		/// </summary>
		public Sparkline Sparkline
		{
			get
			{
				if (_sparkline == null)
					_sparkline = new Sparkline(this, TextDirection);
				return _sparkline;
			}
		}
		#endregion

		#region EditorValidation

		/// <summary>
		/// A collection of validation rules for an editor value.
		/// </summary>
		[C1Description("RCC.EditorValidation", "A collection of validation rules for an editor value.")]
		[C1Category("Behavior")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ValidationRuleCollection EditorValidation
		{
			get
			{
				if (_validRules == null)
					_validRules = new ValidationRuleCollection(this);
				return _validRules;
			}
		}

        #endregion

		#region IDisposable Members
		/// <summary>
		/// Releases all resources used by this <see cref="Column"/>. 
		/// </summary>
		public void Dispose()
		{
			// Suppressing finalization after an explicit dispose keeps the finalizer from running
			// a second time.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// When overridden in a derived class, releases the
		/// unmanaged resources used by an <see cref="Column"/> and
		/// optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">
		/// If <lang langword="true" />, release both managed and unmanaged
		/// resources; <lang langword="false" />, release only the unmanaged
		/// resources.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			// Repeated calls do nothing.
			if (_disposed)
				return;

			// The sparkline is released only when disposing explicitly; the finalizer path leaves
			// managed objects alone.
			if (disposing)
			{
				if (_sparkline != null)
					_sparkline.Dispose();
			}

			_disposed = true;
		}
		#endregion
		#region Persisting

		internal ShowButtonsEnum GetEffectiveShowButtons()
		{
			// Inherit falls back to the grid-wide setting.
			if (_cshowButtons != ShowButtonsEnum.Inherit)
				return _cshowButtons;
			else
				return Grid.ShowButtons;
		}

		internal RightToLeft TextDirection
		{
			get
			{
				return _rtl;
			}
			set
			{
				if (_rtl != value)
				{
					_rtl = value;
					UpdateSparklineDirection();
				}
			}
		}

		internal virtual void UpdateSparklineDirection()
		{
			if (_sparkline != null)
			{
				_sparkline.RightToLeft = TextDirection;
			}
		}

		/// <summary>
		/// Returns the DataColumn with this column's name when the data source is a DataView,
		/// otherwise null.
		/// </summary>
		internal DataColumn GetDataColumn()
		{
			DataView view = Owner?.Binding?.DataSource as DataView;
			if (view != null)
				return view.Table.Columns[Name];
			return null;
		}

		/// <summary>
		/// Writes "Name:value;" pairs in invariant culture, for example "Width:" plus the width
		/// text plus ";". Only read/write, browsable properties that are not hidden from
		/// serialization are written.
		/// </summary>
		internal string ToCssString(bool ignoreDefault)
		{
			StringBuilder sb = new StringBuilder();

			PropertyInfo[] pis = GetType().GetProperties();
			foreach (PropertyInfo pi in pis)
			{
				if (!IsBrowsable(pi))
					continue;

				if (!IsSerializable(pi))
					continue;

				object value = pi.GetValue(this, null);
				if (value != null)
				{
					// Default values are skipped only when ignoreDefault is false.
					if (!ignoreDefault && IsDefaultValue(pi, value))
						continue;

					// Controls are written by name and resolved again on load.
					if (value is System.Windows.Forms.Control)
						value = ((System.Windows.Forms.Control)value).Name;
					
					if (value is string)
					{
						string sval = (string)value;
						// Empty strings are left out, so on load they leave the property
						// unchanged.
						if (sval.Length == 0)
							continue;
						value = Types.EncodeCSSValue(sval);
					}

					sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}:{1};", pi.Name, Types.ToString(value));
				}
			}

			// Styles are appended only if this column has its own style objects.
			if (cellStyle != null)
			{
				string str = Types.EncodeCSSValue(this.Style.BuildString());
				sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "Style:{0};", str);
			}

			if (fixedCellStyle != null)
			{
				string str = Types.EncodeCSSValue(this.StyleFixed.BuildString());
				sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "StyleFixed:{0};", str);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Sets each browsable property found in the string; entries that are absent are left
		/// unchanged.
		/// </summary>
		internal bool LoadFromCss(C1FlexGridBase c1Grid, string cssStyle)
		{
			PropertyInfo[] pis = GetType().GetProperties();
			foreach (PropertyInfo pi in pis)
			{
				if (!IsBrowsable(pi))
					continue;

				string val = Types.GetCSSValue(cssStyle, pi.Name);
				if (val == null)
					continue;

				try
				{
					// Each property is converted on its own, so a bad entry is skipped without
					// stopping the rest.
					object value = Types.FromString(val, pi.PropertyType);
					// Control values are looked up in the grid by name; if none is found yet, the
					// name is stored in the matching "...Name" property.
					if (pi.PropertyType == typeof(Control))
					{
						value = C1FlexGridBase.GetControl(c1Grid, val);
						if (value == null)
						{
							SetControlName(pi, val);
							continue;
						}
					}

					pi.SetValue(this, value, null);
				}
				catch
				{
				}
			}

			// Styles are parsed after the properties, into the column's own style objects.
			string styleDef = Types.GetCSSValue(cssStyle, "Style");
			if (!string.IsNullOrEmpty(styleDef))
				StyleNew.ParseString(styleDef);

			styleDef = Types.GetCSSValue(cssStyle, "StyleFixed");
			if (!string.IsNullOrEmpty(styleDef))
				StyleFixedNew.ParseString(styleDef);

			// Always returns true.
			return true;
		}

		internal void SetControlName(PropertyInfo controlProperty, string value)
		{
			if (controlProperty == null)
				throw new ArgumentNullException("controlProperty");

			// For example, a property Editor pairs with EditorName; non-public properties are
			// tried before public ones, and the pair is used only if it is a string.
			string relatedPropName = controlProperty.Name + "Name";
			PropertyInfo pi = controlProperty.DeclaringType.GetProperty(relatedPropName,
				BindingFlags.NonPublic | BindingFlags.Instance) ??
			controlProperty.DeclaringType.GetProperty(relatedPropName,
				BindingFlags.Public | BindingFlags.Instance);
			if (pi != null && pi.PropertyType == typeof(string))
				pi.SetValue(this, value, null);
		}

		internal bool IsSerializable(PropertyInfo pi)
		{
			object[] attrs = pi.GetCustomAttributes(
				typeof(DesignerSerializationVisibilityAttribute),
				true);
			// With no attribute the property is serialized; only Hidden is excluded, so Visible
			// and Content pass.
			if (attrs.Length == 0)
				return true;

			return !object.Equals(
				(DesignerSerializationVisibilityAttribute)attrs[0],
				DesignerSerializationVisibilityAttribute.Hidden);
		}

		internal bool IsBrowsable(PropertyInfo pi)
		{
			// Must have a getter and a setter.
			if (!pi.CanRead || !pi.CanWrite)
				return false;

			// Check browsable attribute.
			object[] attrs = pi.GetCustomAttributes(
				typeof(BrowsableAttribute),
				true);
			// With no attribute the property counts as browsable.
			if (attrs.Length == 0)
				return true;

			return ((BrowsableAttribute)attrs[0]).Browsable;
		}

		internal bool IsDefaultValue(PropertyInfo pi, object value)
		{
			// Null always counts as default.
			if (value == null)
				return true;

			object[] attrs = pi.GetCustomAttributes(
				typeof(DefaultValueAttribute),
				true);
			if (attrs.Length == 0)
				return false;

			DefaultValueAttribute dft =
				(DefaultValueAttribute)attrs[0];

			// Equals needs matching types: an int -1 equals DefaultValue(-1), but a long -1 would
			// not.
			return value.Equals(dft.Value);
		}

		internal void ThemeChanged(object newTheme)
		{
			// Reading Sparkline creates one if needed; the theme is stored only after it has been
			// passed on.
			if (_theme != newTheme && Sparkline != null)
			{
				Sparkline.ThemeChanged(newTheme);
				_theme = newTheme;
			}
		}
		#endregion

		#region Internal
		internal bool HasExpression
		{
			get { return !string.IsNullOrEmpty(this.Expression); }
		}

		#endregion
	}
}
