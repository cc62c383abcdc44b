using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using C1.Win.FlexGrid.Util.BaseControls;
using C1.Win.FlexGrid.Util.Drawing;
using C1.Win.FlexGrid.Util.Styles;
using System.Drawing.Design;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Defines columns and rows.
    /// </summary>
    public abstract class RowCol
    {
        #region Constructor
        /// <summary>
        /// The default constructor.
        /// </summary>
        protected RowCol()
        {
            // A negative stored size means the collection's default size is used (see
            // SizeDisplay), so a new row or column starts at the default.
            storedSize = -1;
        }
        #endregion

        #region Private members
        /// <summary>
        /// The explicitly set size exposed through StoredSize and Height; a value below zero means
        /// "use default".
        /// </summary>
        internal int storedSize;
        /// <summary>
        /// Start offset filled in by the collection's Update; read only through PositionStart,
        /// which refreshes it when positions are dirty.
        /// </summary>
        internal int offsetCache;
        internal int dataIndexValue;
        internal RowFlags flags;
        internal RowColCollection parentCollection;

        // Styles
        internal Style cellStyle;
        internal Style fixedCellStyle;

		internal object userData;
        #endregion

        /// <summary>
        /// Invalidates the row or column to force a repaint.
        /// </summary>
        public abstract void Invalidate();

		#region Basic properties
        /// <summary>
		/// Gets or sets whether this row or column is visible.
		/// </summary>
        [C1Category("Layout")]
        [C1Description("RC.Visible", "Gets or sets whether this row or column is visible.")]
        [DefaultValue(true)]
        public virtual bool Visible
        {
            // The Visible bit is stored inverted: when it is set, the row or column is hidden. The
            // setter passes !value for the same reason.
            get { return (flags & RowFlags.Visible) == 0; }
            set
            {
                // SetFlag returns false when the bit is unchanged, so re-assigning the same value
                // causes no layout refresh.
                if (SetFlag(RowFlags.Visible, !value))
                {
                    InvalidateCollection();
                    NotifyGridChangedType(GridChangedTypeEnum.GridChanged);
                }
            }
        }

        /// <summary>
		/// Gets whether this row or column is collapsed.
        /// </summary>
        [Browsable(false)]
        public bool IsCollapsed
        {
            get { return (flags & RowFlags.HiddenByParent) != 0; }
        }

        /// <summary>
        /// Gets whether this row or column is visible and not collapsed.
        /// </summary>
        [Browsable(false)]
        public bool IsVisible
        {
            // A row or column can be Visible yet still occupy no space because a collapsed outline
            // node hides it.
            get { return Visible && !IsCollapsed; }
        }

        /// <summary>
        /// Gets or sets whether this row or column is currently selected in the grid.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(false)]
        public virtual bool Selected
        {
            get { return (flags & RowFlags.Selected) != 0; }
            set
            {
                if (SetFlag(RowFlags.Selected, value))
                    Invalidate();
            }
        }

        /// <summary>
		/// Gets or sets a custom object to be associated with this row or column.
        /// </summary>
        /// <remarks>
		/// FlexGrid ignores this property, it's a regular storage place for you to save objects.
		/// The storage is cleared when you call the Clear method.
        /// </remarks>
        [Browsable(false)]
        public virtual object UserData
        {
            get { return userData; }
            set { userData = value; }
        }
		#endregion

		#region Behavior
        /// <summary>
        /// Gets or sets whether the user can drag this row or column with the mouse.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("RC.AllowDragging", "Gets or sets whether the user can drag this row or column with the mouse.")]
		[DefaultValue(true)]
		public virtual bool AllowDragging
		{
			// NoMove is stored inverted, so the default of zero flags means dragging is allowed.
			get { return (flags & RowFlags.NoMove) == 0; }
			set { SetFlag(RowFlags.NoMove, !value); }
		}

        /// <summary>
        /// Gets or sets whether the user can resize this row or column with the mouse.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("RC.AllowResizing", "Gets or sets whether the user can resize this row or column with the mouse.")]
        [DefaultValue(true)]
        public virtual bool AllowResizing
        {
            get { return (flags & RowFlags.NoSize) == 0; }
            set { SetFlag(RowFlags.NoSize, !value); }
        }

        /// <summary>
        /// Specifies whether adjacent cells with similar contents will be merged.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("RC.AllowMerging", "Specifies whether adjacent cells with similar contents will be merged.")]
        [DefaultValue(false)]
        public virtual bool AllowMerging 
        { 
            get { return ((flags & RowFlags.AllowMerging)) != 0;}
            set { if (SetFlag(RowFlags.AllowMerging, value)) NotifyGridChangedType(GridChangedTypeEnum.RepaintGrid);}
        }

        /// <summary>
        /// Gets or sets whether cells on this row or column can be edited by the user.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("RC.AllowEditing", "Gets or sets whether cells on this row or column can be edited by the user.")]
        [DefaultValue(true)]
        public virtual bool AllowEditing
        {
            get { return (flags & RowFlags.NoEdit) == 0; }
            set { if (SetFlag(RowFlags.NoEdit, !value))  Invalidate();}
        }

		/// <summary>
        /// Gets or sets the type of object stored in this row or column.
		/// </summary>
        [C1Category("Layout")]
        [C1Description("RC.DataType", "Gets or sets the type of object stored in this row or column.")]
		[RefreshProperties(RefreshProperties.Repaint)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue((string)null)]
        [TypeConverter(typeof(GridDataTypeConverter))]
        public virtual Type DataType
        {
			get { return StyleDisplay.DataType; }
			set
			{
				// The type is written into this row's or column's own style, which StyleNew
				// creates if needed.
				StyleNew.DataType = value;
                // While the collection delays data types, only the type is stored, and alignment
                // and format are left untouched.
                if (parentCollection != null && parentCollection.DelaySetDataType) return;
                SetAlignmentForDataType(value); 
				// Switching away from a date type clears the format only if it is still the
				// automatic "d", so a custom format the user set survives.
				if (value == typeof(DateTime) || value == typeof(DateTime?))
					Format = "d"; 
				else if (Format == "d")
					Format = null; 
			}
        }

        /// <summary>
        /// This is true only for value types; a null DataType yields false.
        /// </summary>
        internal bool IsValueDataType()
        {
            Type t = DataType;
            if (t == null) return false;
            return t.IsValueType;
        }

		/// <summary>
		/// Gets or sets the format used to display values in this row or column.
		/// </summary>
		///		<remarks>
		/// The default is a null reference (Nothing in Visual Basic), which displays
		/// the object using its ToString method, or the empty string if the object
		/// is null.
		///		</remarks>
		[C1Category("Appearance")]
		[C1Description("RC.Format", "Gets or sets the format used to display values in this row or column.")]
		[Editor("C1.Win.Design.C1FormatStringUITypeEditor", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue((string)null)]
		public string Format
		{
			get { return StyleDisplay.Format; }
			set { StyleNew.Format = value; }
		}

        /// <summary>
        /// Gets or sets the edit mask to be used when editing entries in this row or column.
        /// </summary>
        ///		<remarks>
        /// Edit masks work on bound and unbound columns as well as tree
        /// and outline columns.
        ///		</remarks>
        [C1Category("Behavior")]
        [C1Description("RC.EditMask", "Gets or sets the edit mask to be used when editing entries in this row or column.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue((string)null)]
        [Editor("C1.Win.FlexGrid.Design.InputMaskEditor", typeof(UITypeEditor))]
        public string EditMask
        {
			get { return StyleDisplay.EditMask; }
			set { StyleNew.EditMask = value; }
        }
		#endregion

		#region Indexes
        /// <summary>
        /// Gets a 0-based number that represents the position of this row or column in the
        /// Rows or Cols collection.
        /// </summary>
        [Browsable(false)]
        public virtual int Index
        {
            get
			{
				if (parentCollection == null) return -1;
				// This is a linear search of the collection, so its cost grows with the number of
				// rows or columns.
				return parentCollection._list.IndexOf(this);
			}
        }

		/// <summary>
        /// Gets the style for this row or column. If no style is set, then the functionality
		/// returns null. There is no way to tell the default style
        /// at run time. Changing the styles of the row or column
        /// will cause a repaint of the control.
        /// </summary>
        [Browsable(false)]
		public virtual CellStyle Style
        {
			get 
			{ 
				// Each call returns a new CellStyle wrapper around the shared style, so two reads
				// are never the same object.
				if (cellStyle == null) return null;
				return new CellStyle(cellStyle); 
			}
			set
			{
				Style style = (value == null) ? null : value._style;
				// Equality is checked on the underlying style, so assigning a wrapper of the
				// current style does not notify or repaint.
				if (style == cellStyle) return;
				cellStyle = style;
                NotifyGridChangedType(GridChangedTypeEnum.StyleApplied);
				Invalidate();
			}
        }

		/// <summary>
		/// Gets the style for this row or column and creates it if it doesn't already exist.
		/// </summary>
        [Browsable(false)]
		public virtual CellStyle StyleNew
		{
            get 
            {
                // The style is created only when attached to a collection; a detached row or
                // column returns null.
                if (cellStyle == null && parentCollection != null)
                    cellStyle = parentCollection.StyleNewInternal();
				if (cellStyle != null)
					return new CellStyle(cellStyle);
				return null;
            }
		}

		/// <summary>
        /// Gets a style for this row or column that actually gets used when
		/// painting the row or column. If no style is set for this row or column,
		/// then the grid's default style is returned.
        /// </summary>
        [Browsable(false)]
		public virtual CellStyle StyleDisplay
        {
			get 
			{ 
				Style style = cellStyle;
                // When no own style is set, the style is chosen by position. Fixed entries get
                // Fixed. Frozen entries alternate, with the first frozen one using
                // FrozenAlternate. Beyond that, only rows get Alternate, on every second row
                // counted from the first non-fixed one, and columns keep Normal. Example: with
                // Fixed=1 and Frozen=2, index 1 is FrozenAlternate, 2 is Frozen, 3 is Alternate
                // for rows, and 4 is Normal.
                if (style == null && parentCollection != null)
                {
                    style = parentCollection.StyleInternal(CellStyleEnum.Normal);
                    int idx = this.Index;
                    if (idx < parentCollection.Fixed) style = parentCollection.StyleInternal(CellStyleEnum.Fixed);
                    else if (idx < parentCollection.Fixed + parentCollection.Frozen)
                    {
                        if ((idx - parentCollection.Fixed) % 2 == 0) style = parentCollection.StyleInternal(CellStyleEnum.FrozenAlternate);
                        else style = parentCollection.StyleInternal(CellStyleEnum.Frozen);
                    }
                    else if (parentCollection is RowCollection && (idx - parentCollection.Fixed) % 2 == 0) style = parentCollection.StyleInternal(CellStyleEnum.Alternate);
                }
                if (style != null) return new CellStyle(style);
                return null;
            }
        }

        /// <summary>
        /// Gets the style for this fixed row or column. If no style is set, then the functionality
        /// returns null. There is no way to tell the default style
        /// at run time. Changing the styles of the row or column
        /// will cause a repaint of the control.
        /// </summary>
        [Browsable(false)]
        public virtual CellStyle StyleFixed
        {
            get
            {
                if (fixedCellStyle == null) return null;
                return new CellStyle(fixedCellStyle);
            }
            set
            {
                Style style = (value == null) ? null : value._style;
                if (style == fixedCellStyle) return;
                fixedCellStyle = style;
                NotifyGridChangedType(GridChangedTypeEnum.StyleApplied);
                Invalidate();
            }
        }

        /// <summary>
        /// Gets the style for this fixed row or column and creates it if it doesn't already exist.
        /// </summary>
        [Browsable(false)]
        public virtual CellStyle StyleFixedNew
        {
            get
            {
                if (fixedCellStyle == null && parentCollection != null)
                    fixedCellStyle = parentCollection.StyleNewInternal();
                if (fixedCellStyle != null)
                    return new CellStyle(fixedCellStyle);
                return null;
            }
        }

        /// <summary>
        /// Gets a style for this fixed row or column that actually gets used when
        /// painting the row or column. If no style is set for this fixed row or column,
        /// then the grid's default style is returned.
        /// </summary>
        [Browsable(false)]
        public virtual CellStyle StyleFixedDisplay
        {
            get
            {
                Style style = fixedCellStyle;
                if (style == null && parentCollection != null)
                    style = parentCollection.StyleInternal(CellStyleEnum.Fixed);
                if (style != null) return new CellStyle(style);
                return null;
            }
        }
		#endregion

		#region Appearance
        /// <summary>
		/// Gets or sets the alignment for text in this row or column.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("RC.TextAlign", "Gets or sets the alignment for text in this row or column.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(TextAlignEnum.GeneralCenter)]
		public TextAlignEnum TextAlign
        {
			get { return StyleDisplay.TextAlign; }
			set { StyleNew.TextAlign = value; }
        }

        /// <summary>
		/// Gets or sets the alignment for text in fixed cells in this row or column.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("RC.TextAlignFixed", "Gets or sets the alignment for text in fixed cells in this row or column.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(TextAlignEnum.GeneralCenter)]
		public TextAlignEnum TextAlignFixed
        {
			get { return StyleFixedDisplay.TextAlign; }
			set { StyleFixedNew.TextAlign = value; }
        }

        /// <summary>
		/// Gets or sets the alignment for images in this row or column.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("RC.ImageAlign", "Gets or sets the alignment for images in this row or column.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(ImageAlignEnum.LeftCenter)]
		public ImageAlignEnum ImageAlign
        {
			get { return StyleDisplay.ImageAlign; }
			set { StyleNew.ImageAlign = value; }
        }

        /// <summary>
		/// Gets or sets the alignment for images in fixed cells in this row or column.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("RC.ImageAlignFixed", "Gets or sets the alignment for images in fixed cells in this row or column.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(ImageAlignEnum.LeftCenter)]
		public ImageAlignEnum ImageAlignFixed
        {
			get { return StyleFixedDisplay.ImageAlign; }
			set { StyleFixedNew.ImageAlign = value; }
        }

		/// <summary>
        /// Gets or sets a mapping between cell content and images.
		/// </summary>
		///		<remarks>
		///	If an entry exists in the mapping, the associated image is displayed when the 
		///	cell content matches the mapping key.
		///		</remarks>
		[Browsable(false)]
        public IDictionary ImageMap
        {
			get { return StyleDisplay.ImageMap; }
			set { StyleNew.ImageMap = value; }
        }

		/// <summary>
		/// Gets or sets whether a cell displays an image and content.
		/// </summary>
		///		<remarks>
		/// The default is for cells not to display both an image and content,
		/// which causes the cell to display its image and not any cell content.
		///		</remarks>
		[Browsable(false)]
		public bool ImageAndText
		{
			get { return StyleDisplay.Display != DisplayEnum.ImageOnly; }
			set { StyleNew.Display = value ? DisplayEnum.ImageAndText : DisplayEnum.ImageOnly; }
		}

        /// <summary>
        /// Gets or sets a mapping between cell content and display values.
        /// </summary>
        ///		<remarks>
        ///	If an entry exists in the mapping, the display value is shown when the 
        ///	cell content matches the mapping key.
        ///		</remarks>
        [Browsable(false)]
        public IDictionary DataMap
        {
            get { return StyleDisplay.DataMap; }
			set 
			{ 
				StyleNew.DataMap = value;
                Type dataType = DataType;
				// Alignment follows the type of the first non-null map value, because that is what
				// the cell will show. It falls back to DataType when the map is null or holds only
				// nulls.
				if (value != null) 
				{
                    foreach (object qs in value.Values)
                        if (qs != null)
                        {
                            dataType = qs.GetType();
                            break;
                        }
				}
                SetAlignmentForDataType(dataType);
			}
        }

        /// <summary>
        /// Gets or sets a pipe-delimited list of items used in the list editor for this row or column.
        /// </summary>
        ///		<remarks>
        /// This property is used when the cell's edit style is set to ComboBox. You can
        /// initialize a combo list manually or by calling BuildComboList.
        ///		</remarks>
        [C1Category("Behavior")]
        [C1Description("RC.ComboList", "Gets or sets a pipe-delimited list of items used in the list editor for this row or column.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue((string)null)]
        public string ComboList
        {
			get { return StyleDisplay.ComboList; }
			set { StyleNew.ComboList = value; }
        }

        /// <summary>
        /// Gets or sets the custom editor used to edit cells in this column.
        /// </summary>
        [C1Category("Behavior")]
		[C1Description("RC.Editor", "Gets or sets the custom editor used to edit cells in this column.")]
		[DefaultValue((string)null)]
        [TypeConverter("C1.Win.FlexGrid.Design.GridColumnEditorConverter, C1.Win.FlexGrid.5.Design")]
        public virtual Control Editor
        {
			get 
			{
				return StyleDisplay.Editor;
			}
			set 
			{
				StyleNew.Editor = value;
                // A directly assigned editor control replaces any editor chosen by name.
                this.EditorName = "";
			}
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string EditorName
        { get; set; }

        #endregion

		#region Methods
        /// <summary>
        /// Clears values from the row or column.
        /// </summary>
        [Browsable(false)]
        public virtual void Clear(ClearFlags clearFlags)
        {
			// The style bit is tested twice. The first test drops both own styles. The second
			// resets flags and size.
			if ((clearFlags & ClearFlags.UserData) != 0)
                UserData = null;
            if ((clearFlags & ClearFlags.Style) != 0)
            {
                cellStyle = null;
                fixedCellStyle = null;
            }
            if ((clearFlags & ClearFlags.Style) != 0)
            {
                // Only the NewRow bit survives, so visibility, selection, editing and node bits
                // return to their defaults. Resetting storedSize to -1 restores the default size.
                flags &= RowFlags.NewRow;
                storedSize = -1;
                InvalidateCollection();
                NotifyGridChangedType(GridChangedTypeEnum.GridChanged);
            }
            Invalidate();
        }

        /// <summary>
        /// Moves a row or column to a different position.
        /// </summary>
        public virtual void Move(int indexNew)
        {
            // For a detached row or column, Index is -1, so Move(-1) returns without throwing.
            if (indexNew == this.Index) return;
            if (parentCollection == null || indexNew < 0 || indexNew >= parentCollection.Count)
                throw new IndexOutOfRangeException();

            // The removal happens before the insert, so indexNew is a position in the list after
            // this item is taken out.
            parentCollection._list.RemoveAt(this.Index);
            parentCollection._list.Insert(indexNew, this);
            parentCollection.Invalidate();
        }
		#endregion

		#region Internal members

        #region Internal basic properties
        [Browsable(false)]
        public C1FlexGridBase Grid
        {
            get { return Owner.Grid; }
        }

        internal bool IsMerged
        {
            get { return (flags & RowFlags.Frozen) != 0; }
        }

        internal bool IsLocked
        {
            get { return (flags & RowFlags.NoAutoSize) != 0; }
        }
        #endregion

        /// <summary>
        /// The size of a row or column. A negative size (or no size) means
        /// use the default.
        /// </summary>
        internal int StoredSize
        {
            get { return storedSize; }
            set
            {
                if (storedSize == value) return;
                storedSize = value;
                InvalidateCollection();
                NotifyGridChangedType(GridChangedTypeEnum.GridChanged);
            }
        }

        /// <summary>
        /// The effective display size of a row or column. That is, if no size
		/// has been explicitly set, then the default size is returned (otherwise)
		/// the set size is returned.
        /// </summary>
        internal int SizeDisplay
        {
            get
            {
                bool vis = Visible;
                // Hidden columns keep their width while filter buttons are shown.
                if (!vis && this is Column && parentCollection != null && parentCollection._owner._showFilterButtons)
                    vis = true;
				if (!vis || IsCollapsed) return 0;
                // With no collection there is no default size, so an unset (negative) size yields
                // 0.
                if (parentCollection == null) return Math.Max(0, storedSize);
                int size = storedSize < 0 ? parentCollection.DefaultSizeDisplay : storedSize;
                // The first column, when it is fixed and has no explicit width, gets a third of
                // the default width unless uniform column resizing is on. Example: a default of 75
                // gives 25.
                if (storedSize < 0 && parentCollection.Fixed > 0 && this is Column && parentCollection[0] == this)
                {
                    AllowResizingEnum ar = Grid.AllowResizing;
                    if (ar != AllowResizingEnum.BothUniform && ar != AllowResizingEnum.ColumnsUniform)
                        size = parentCollection.DefaultSizeDisplay / 3;
                }
                // The minimum is applied first and the maximum second, so the maximum wins if the
                // two conflict. A maximum of 0 or less means no upper limit.
                if (size < parentCollection._minSize) size = parentCollection._minSize;
                if (parentCollection._maxSize > 0 && size > parentCollection._maxSize) size = parentCollection._maxSize;
                return size;
            }
            set
            {
                // Setting a display size also makes the row or column visible. A collapsed node
                // still reports 0.
                Visible = true;
                StoredSize = value;
            }
        }

        /// <summary>
        /// The position relative to the grid's client area.
        /// </summary>
        internal int PositionStart
        {
            get
            {
                if (parentCollection == null) return 0;
                // Positions are recomputed lazily by the collection only when marked dirty.
                if (parentCollection._dirtyPosition) parentCollection.Update();
                return offsetCache;
            }
        }

        /// <summary>
        /// The ending position relative to the grid's client area.
        /// </summary>
        internal int PositionEnd
        {
            get { return PositionStart + SizeDisplay; }
        }

        /// <remarks><para>Used to change the value of a property.</para></remarks>
        internal bool SetFlag(RowFlags mask, bool value)
        {
            RowFlags oldFlags = flags;
            if (value) flags |= mask;
            else flags &= ~mask;
            // The return is true only when a bit actually changed; callers use it to skip
            // redundant notifications.
            if (flags == oldFlags) return false;
            if (parentCollection != null && ((mask | RowFlags.Selected) != 0))
                parentCollection.HasSelection = true;
            return true;
        }

        /// <summary>
        /// Performs additional actions after changing anything.
        /// </summary>
        internal void InvalidateCollection()
        {
            // Invalidating the collection marks its layout for recalculation; this does nothing
            // when detached.
            if (parentCollection != null) parentCollection.Invalidate();
        }

        /// <summary>
        /// Invalidates the area under this row or column.
        /// </summary>
        internal void NotifyGridChanged(GridChangedTypeEnum t, int start, int end, int startH, int endH)
        {
            if (parentCollection != null)
                parentCollection.Invalidate(t, start, end, startH, endH);
        }

        /// <summary>
        /// Invalidates cell at the specified row and same column.
        /// </summary>
        internal void NotifyGridChangedRange(GridChangedTypeEnum t, int r, int c)
        {
            NotifyGridChanged(t, r, c, r, c);
        }

        /// <summary>
        /// Notifies a change of the given type without a specific range.
        /// </summary>
        internal void NotifyGridChangedType(GridChangedTypeEnum t)
        {
            // A value of -1 for every bound means the change is not limited to a cell range.
            NotifyGridChanged(t, -1, -1, -1, -1);
        }

		/// <summary>
		/// The object owning this row or column.
		/// </summary>
        internal GridContext Owner
        {
            get
            {
                // Both failures surface as NullReferenceException carrying a message, rather than
                // a plain null dereference.
                if (parentCollection == null) throw new NullReferenceException(RuntimeStrings.Errors.RowColRemoved);
                if (parentCollection._owner == null) throw new NullReferenceException(RuntimeStrings.Errors.RowsColsHaveNoParent);
                return parentCollection._owner;
            }
        }

        private void SetAlignmentForDataType(Type dataType)
        {
            // Check boxes and images are drawn as centered images, with text to the left.
            if (dataType == typeof(bool) || dataType == typeof(bool?) || dataType == typeof(Image))
            {
                this.TextAlign = TextAlignEnum.LeftCenter;
                this.ImageAlign = ImageAlignEnum.CenterCenter;
            }
            else if (dataType == typeof(string) || dataType == typeof(DateTime) || dataType == typeof(DateTime?))
                this.TextAlign = TextAlignEnum.LeftCenter;
            else this.TextAlign = TextAlignEnum.GeneralCenter;
        }
        #endregion
    }
}
