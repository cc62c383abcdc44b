using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Framework; using Style = C1.Win.FlexGrid.Util.Styles.Style;
using C1.Util.Win;
using C1.Win.FlexGrid.ColumnPicker;
using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
    public abstract partial class C1FlexGridBase : C1.Win.FlexGrid.Util.BaseControls.ScrollableControl,
        C1.Win.FlexGrid.MultiRow.IFlexGridMultiRow,
        IGridHost,
        C1.Win.CoditionalFormatting.IFormattableView,
        IFlexDataGrid,
        ISupportInitialize
    {
        /// <summary>
        /// Runs the column's validation rules and then the ValidateEdit event for the value being
        /// committed. It returns true when the edit is rejected, so callers must treat the result
        /// as a cancel flag, not as success. It also records the failure reason in validationFailure.
        /// </summary>
        internal bool CommitCellEdit(int r, int c, bool isValid)
        {
            CheckEnum check = GetToggledCheck(r, c);
            ValidateEditEventArgs e = new ValidateEditEventArgs(r, c, check);
            // focusCausesValidation starts true and is cleared only in one case: the focused control sits on this
            // grid's form, has CausesValidation off, and is not inside the grid.
            focusCausesValidation = true;
            Control control = Win32.GetFocusedControl();
            if (control != null)
            {
                Form focusedForm = control.FindForm();
                if (this.FindForm() == focusedForm)
                {
                    if (!control.CausesValidation)
                    {
                         Control root = control;
                         // Walks up the parents and stops at the first ancestor that is either
                         // this grid or the form. Reaching the form means the focused control lies
                         // outside the grid.
                         for (; root != this && root != focusedForm; root = root.Parent) { }
                         if (root == focusedForm)
                         {
                             focusCausesValidation = false;
                         }
                    }
                }
            }
            
            // The cancel flag is seeded from the caller's verdict. ValidateCellPrivate returns at
            // once when it is already set, so column rules run only for values the caller
            // accepted.
            e.Cancel = !isValid;

            // Taken from the fresh event args before any rule runs. The cell is repainted only
            // when the final reason differs from this starting value.
            EditorValidationFailedReason failedBefore = e.FailedReason;
            ValidateCellPrivate(e, c);

            // Raised after the column rules, so handlers see the Cancel and FailedReason the rules
            // left and may override either one.
            OnValidateEdit(e);
            if (!e.Cancel)
            {
                // If a handler clears Cancel, the stored reason becomes None even when a rule had
                // failed.
                validationFailure = EditorValidationFailedReason.None;
            }
            else
            {
                validationFailure = e.FailedReason;
            }

            if (failedBefore != validationFailure)
            {
                Invalidate(r,c);
            }

            return e.Cancel;
        }

        /// <summary>
        /// Applies the column's EditorValidation rules to the current editor value. It sets Cancel
        /// and FailedReason from the first rule that fails. It does nothing when the edit is
        /// already cancelled, when the editor does not implement both embedded editor interfaces,
        /// or when the column has no rule collection.
        /// </summary>
        private void ValidateCellPrivate(ValidateEditEventArgs e, int c)
        {
            if (e.Cancel)
            {
                return;
            }
            var embeddedEditor = Editor as IEmbeddedEditor;
            if (embeddedEditor == null)
            {
                return;
            }
            var embeddedC1Editor = Editor as IC1EmbeddedEditor;
            if (embeddedC1Editor == null)
            {
                return;
            }


            // A null column entry or a null rule collection both mean there is nothing to check.
            ValidationRuleCollection validationRules = Cols[c]?.EditorValidation;
            if (validationRules == null)
            {
                return;
            }

            object value = embeddedEditor != null ? embeddedEditor.GetValue() : null;

            // The value from C1EditorGetValue takes precedence over the one from GetValue.
            if (embeddedC1Editor != null)
            {
                value = embeddedC1Editor.C1EditorGetValue();
            }

            // Rules run in collection order and stop at the first failure. Reordering the
            // collection changes which reason is reported, and later rules are then not evaluated.
            foreach (ValidationRule rule in validationRules)
            {
                EditorValidationFailedReason failedReason = rule.Validate(value);
                if (failedReason != EditorValidationFailedReason.None)
                {
                    e.Cancel = true;
                    e.FailedReason = failedReason;
                    return;
                }
            }
        }

        /// <summary>
        /// StartEdit is raised first. If it is cancelled, ValidateEdit is not raised. Editing may
        /// start only when neither event cancels.
        /// </summary>
        internal bool ValidateStartEdit(RowColEventArgs e, CheckEnum check)
        {
            this.RaiseStartEdit(e);

            if (e.Cancel)
                return false;

            // The toggled check state is passed in, so a ValidateEdit handler can veto a check-box
            // toggle before it happens.
            ValidateEditEventArgs ec = new ValidateEditEventArgs(e.Row, e.Col, check);
            this.OnValidateEdit(ec);

            if (ec.Cancel)
                return false;

            return true;
        }

        internal bool CanStartEdit(RowColEventArgs e)
        {
            CheckEnum check = this.GetToggledCheck(e.Row, e.Col);
            return ValidateStartEdit(e, check);
        }

        /// <summary>
        /// editorSettable is true only while StartEdit handlers run. The finally resets it even if a handler
        /// throws.
        /// </summary>
        internal void RaiseStartEdit(RowColEventArgs e)
        {
            try
            {
                editorSettable = true;
                this.OnStartEdit(e);
            }
            finally
            {
                editorSettable = false;
            }
        }

        /// <summary>
        /// Reports ex through GridError when a handler is attached and the grid is not already
        /// reporting, then rethrows ex unless it ends up handled. The parameter handled is the
        /// initial value, and the handler's Handled replaces it.
        /// </summary>
        internal void HandleGridError(int r, int c, Exception ex, bool handled)
        {
            // reportingGridError blocks re-entry. An error raised while a GridError handler runs is not reported
            // again and goes straight to the handled check.
            if ((this.GridError != null) && !reportingGridError)
            {
                reportingGridError = true;
                GridErrorEventArgs ge = new GridErrorEventArgs(r, c, ex, handled);
                this.OnGridError(ge);
                handled = ge.Handled;
                reportingGridError = false;
            }
            if (!handled)
                throw ex;
        }

        /// <summary>
        /// Raises StartDrag with the current mouse position and modifier keys. The caller's allowed
        /// effects serve as both the allowed and the initial effect, and the handler's chosen
        /// effect is written back through the ref parameter.
        /// </summary>
        internal void StartDragOperation(System.Windows.Forms.IDataObject data, ref System.Windows.Forms.DragDropEffects allowedEffects)
        {
            Point mousePos = System.Windows.Forms.Control.MousePosition;
            System.Windows.Forms.DragEventArgs e = new System.Windows.Forms.DragEventArgs(data,
                (int)System.Windows.Forms.Control.ModifierKeys, mousePos.X, mousePos.Y, allowedEffects, allowedEffects);
            this.OnStartDrag(e);
            allowedEffects = e.Effect;
        }


        //--------------------------------------------------------------------
        #region ** interface
        /// <summary>
        /// Gets or sets the contents of a cell, specified by row and column index.
        /// </summary>
        public object this[int row, int col]
        {
            get { return this.GetData(row, col); }
            set { this.SetData(row, col, value); }
        }

        /// <summary>
        /// Gets or sets the contents of a cell, specified by row index and column name.
        /// </summary>
        public object this[int row, string colName]
        {
            get { return this.GetData(row, this.Cols.IndexOf(colName, true)); }
            set { this.SetData(row, this.Cols.IndexOf(colName, true), value); }
        }

        /// <summary>
        /// Gets or sets the text associated with the control.
        /// </summary>
        /// <remarks>This property is not used by the C1FlexGrid control and must NOT be specified.</remarks>
        [Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        /// <summary>
        /// Gets or sets the grid transpose mode.
        /// </summary>
        /// <remarks>
        /// You should leave this property off, as other C1FlexGrid features do not yet provide full support for row and 
        /// column manipulations (e.g. reordering, pinning, etc.).
        /// </remarks>
        [C1Description("Transposed", "Gets or sets the grid transpose mode."),
        DefaultValue(false), C1Category("Layout")]
        public bool Transposed
        {
            get { return Engine.IsTransposed; }
            set
            {
                if (Engine.IsTransposed == value)
                    return;

                // Turning transposition on switches off features that depend on the normal
                // row/column axes: dragging, add/delete, pinning, column generation, grouping,
                // subtotals, footers, row details and the tree column. Turning it off does not
                // restore any of them.
                if (value)
                {
                    // This must be None, because any other AllowDragging value turns Transposed
                    // back off.
                    this.AllowDragging = AllowDraggingEnum.None;
                    this.AllowAddNew = false;
                    this.AllowDelete = false;
                    this.AllowPinning = AllowPinning.None;
                    this.AutoGenerateColumns = false;
                    this.GroupDescriptions = null;
                    this.Subtotal(AggregateEnum.Clear);
                    this.Footers.Descriptions.Clear();
                    this.RowDetailProvider = null;
                    this.Tree.Column = -1;
                }

                // The style context and the engine are switched together so that styling and
                // layout agree on the axis.
                Styles.Context.Transposed = value;
                Engine.IsTransposed = value;

                // Swapping the axes changes the extents, so the scroll size is recomputed before
                // repainting.
                this.UpdateScrollSize();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Retrieves a copy of the style used for a cell by row index and column name.
        /// </summary>
        public CellStyle GetCellStyle(int row, string colName)
        {
            return GetCellStyle(row, this.Cols.IndexOf(colName, true));
        }

        /// <summary>
        /// Retrieves a copy of the style used for a cell by row and column index.
        /// </summary>
        public CellStyle GetCellStyle(int row, int col)
        {
            // Null when the cell has no style of its own. GetCellStyleDisplay resolves the
            // inherited style instead.
            Style s = engine.GetStyle(row, col);
            return s == null ? null : new CellStyle(s);
        }

        /// <summary>
        /// Sets the style of a cell.
        /// </summary>
        public void SetCellStyle(int row, string colName, CellStyle newStyle)
        {
            SetCellStyle(row, this.Cols.IndexOf(colName, true), newStyle);
        }

        /// <summary>
        /// Sets the style of a cell.
        /// </summary>
        public void SetCellStyle(int row, int col, CellStyle newStyle)
        {
            // A null CellStyle is passed on as a null Style.
            Style s = (newStyle == null) ? null : newStyle._style;
            SetCellStyle(row, col, s);
        }

        /// <summary>
        /// Sets the style of a cell.
        /// </summary>
        /// <remarks>
        /// For internal use only or framework test code.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected void SetCellStyle(int row, int col, Style newStyle)
        {
            engine.SetStyle(row, col, newStyle);
        }

        /// <summary>
        /// Sets the name of the style to be used for a cell.
        /// </summary>
        public void SetCellStyle(int row, int col, string styleName)
        {
            SetCellStyle(row, col, Styles[styleName]);
        }

        /// <summary>
        /// Gets a copy of the style used for a cell (the cell style is obtained from the column 
        /// or row style if the cell does not have one).
        /// </summary>
        /// <returns>A CellStyle object with attributes copied into it.</returns>
        public CellStyle GetCellStyleDisplay(int row, int col)
        {
            // Resolves the style the cell actually displays, falling back to row or column styles.
            return new CellStyle(this.ResolveCellStyle(row, col));
        }

        /// <summary>
        /// Gets a reference to the image attached to a cell by row index and column name.
        /// </summary>
        /// <returns>Returns an Image object, or null if no image is attached to the cell.</returns>
        public Image GetCellImage(int row, string colName)
        {
            return engine.GetCellImage(row, this.Cols.IndexOf(colName, true));
        }

        /// <summary>
        /// Gets a reference to the image attached to a cell by row and column index.
        /// </summary>
        /// <returns>Returns an Image object, or null if no image is attached to the cell.</returns>
        public Image GetCellImage(int row, int col)
        {
            return engine.GetCellImage(row, col);
        }

        /// <summary>
        /// Sets or removes an image to be attached to a cell by row index and column name.
        /// </summary>
        /// <param name="row">Index of the row containing the cell.</param>
        /// <param name="colName">Name of the column containing the cell.</param>
        /// <param name="newImage">Image object to attach to the cell, or null to delete an existing image.</param>
        public void SetCellImage(int row, string colName, Image newImage)
        {
            engine.SetCellImage(row, this.Cols.IndexOf(colName, true), newImage);
        }

        /// <summary>
        /// Sets or removes an image to be attached to a cell by row and column index.
        /// </summary>
        /// <param name="row">Index of the row containing the cell.</param>
        /// <param name="col">Index of the column containing the cell.</param>
        /// <param name="newImage">Image object to attach to the cell, or null to delete an existing image.</param>
        public void SetCellImage(int row, int col, Image newImage)
        {
            engine.SetCellImage(row, col, newImage);
        }

        /// <summary>
        /// Gets or sets whether the user is allowed to resize rows and columns with the mouse.
        /// </summary>
        /// <remarks>
        /// Set this property to one of the settings in the <see cref="AllowResizingEnum"/> enum.
        /// </remarks>
        [C1Description("AllowResizing", "Gets or sets whether the user is allowed to resize rows and columns with the mouse."),
        DefaultValue(AllowResizingEnum.Columns), C1Category("Behavior")]
        public AllowResizingEnum AllowResizing
        {
            get { return allowResizing; }
            set
            {
                if (value != allowResizing)
                {
                    allowResizing = value;
                    // Resize hit areas depend on this setting, so the columns' resize state is
                    // invalidated along with the repaint.
                    this.Cols.InvalidateResize();
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the user is allowed to freeze rows and columns with the mouse.
        /// </summary>
        /// <remarks>
        /// Set this property to one of the settings in the <see cref="AllowFreezingEnum"/> enum.
        /// </remarks>
        [C1Description("AllowFreezing", "Gets or sets whether the user is allowed to freeze rows and columns with the mouse."),
        DefaultValue(AllowFreezingEnum.None), C1Category("Behavior")]
        public AllowFreezingEnum AllowFreezing
        {
            get { return allowFreezing; }
            // Unlike most settings here, no repaint is triggered.
            set { allowFreezing = value; }
        }

        /// <summary>
        /// Gets or sets whether the user is allowed to drag rows and columns with the mouse.
        /// </summary>
        /// <remarks>
        /// Set this property to one of the settings in the <see cref="AllowDraggingEnum"/> enum.
        /// </remarks>
        [C1Description("AllowDragging", "Gets or sets whether the user is allowed to drag rows and columns with the mouse."),
        DefaultValue(AllowDraggingEnum.Columns),
        C1Category("Behavior")]
        public AllowDraggingEnum AllowDragging
        {
            get { return this.allowDragging; }
            set
            {
                // Dragging and transposition are mutually exclusive. Enabling dragging turns
                // transposition off.
                if (value != AllowDraggingEnum.None && this.Transposed)
                {
                    this.Transposed = false;
                }
                this.allowDragging = value;
            }
        }

        /// <summary>
        /// Gets or sets the style of the icons used in the grid.
        /// </summary>
        [C1Description("IconsStyle", "Style of icons that are used in the C1FlexGrid."),
        DefaultValue(IconsStyle.Default), RefreshProperties(RefreshProperties.Repaint),
        C1Category("Appearance")]
        public IconsStyle IconsStyle
        {
            get { return iconsStyle; }
            set
            {
                if (iconsStyle != value)
                {
                    iconsStyle = value;
                    // The tree column icons follow the grid setting. PropertyChanged is raised
                    // before the repaint.
                    this.Tree.IconsStyle = value;
                    OnPropertyChanged("IconsStyle");
                    this.Invalidate();
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs when the value of a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets whether the current cell should be high-lighted when 
        /// the grid does not have the input focus.
        /// </summary>
        /// <remarks>
        /// Set this property to one of the settings in the <see cref="HighLightEnum"/> enum.
        /// </remarks>
        [C1Description("HighLight", "Gets or sets when to highlight selected cells."),
        DefaultValue(HighLightEnum.Always),
        C1Category("Appearance")]
        public HighLightEnum HighLight
        {
            get { return highLight; }
            set
            {
                if (highLight != value)
                {
                    highLight = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="MarqueeStyle"/> property 
        /// should be persisted at design time.
        /// </summary>
        /// <returns>
        /// True if the <see cref="MarqueeStyle"/> property should be persisted; otherwise, False.
        /// </returns>
        protected bool ShouldSerializeMarqueeStyle()
        {
            return MarqueeStyle.HasSerializableValues();
        }

        /// <summary>
        /// Resets the value of the <i>MarqueeStyle</i> property to its default value.
        /// </summary>
        protected void ResetMarqueeStyle()
        {
            MarqueeStyle.Reset();
        }

        /// <summary>
        /// Implements handler for <see cref="CellStyle.PropertyChanged"/>.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">E.</param>
        protected void MarqueeStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// Gets or sets the type of focus rectangle to display around the current cell.
        /// </summary>
        /// <remarks>
        /// Set this property to one of the settings in the <see cref="FocusRectEnum"/> enum.
        /// </remarks>
        [C1Description("FocusRect", "Gets or sets the type of focus rectangle to display."),
        DefaultValue(FocusRectEnum.Light), C1Category("Appearance")]
        public FocusRectEnum FocusRect
        {
            get
            {
                return FocusRectStyle;
            }
            set
            {
                if (FocusRectStyle == value)
                {
                    return;
                }

                FocusRectStyle = value;
                // Only the current cell is repainted, because the focus rectangle is drawn there
                // alone.
                InvalidatePoint(SelectionManager.GetFocusPoint());
            }
        }

        /// <summary>
        /// Gets or sets whether the user is allowed to edit grid contents.
        /// </summary>
        [C1Description("AllowEditing", "Gets or sets whether the user is allowed to edit grid contents."),
        DefaultValue(true), C1Category("Behavior")]
        public bool AllowEditing
        {
            get { return allowEditing; }
            set
            {
                if (allowEditing != value)
                {
                    allowEditing = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the grid displays combo buttons in cells that hold lists.
        /// </summary>
        /// <remarks>
        /// This behavior works both with <see cref="Column.DataMap"/>s, which have their 
        /// own drop-down buttons, and to cells which have custom editors attached to them.
        /// </remarks>
        /// <remarks>
        /// Set this property to one of the settings in the <see cref="ShowButtonsEnum"/> enum, which 
        /// include Never, Always, WithFocus, and EmptyAlso.
        /// </remarks>
        [C1Description("ShowButtons", "Gets or sets when to display combo buttons in cells."),
        DefaultValue(ShowButtonsEnum.WithFocus),
        C1Category("Appearance")]
        public ShowButtonsEnum ShowButtons
        {
            get { return showButtons; }
            set
            {
                showButtons = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets whether the grid displays a record selector (similar to the ones used in
        /// Access forms and subform datasheets) on the first fixed column.
        /// </summary>
        [C1Description("ShowCursor", "Gets or sets whether the grid displays a record selector image on the first fixed column."),
        DefaultValue(false), C1Category("Appearance")]
        public bool ShowCursor
        {
            get { return dbCursorEnabled; }
            set
            {
                dbCursorEnabled = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the sort order and sort direction are displayed in header cells.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Obsolete("Please use the ShowSortPosition property instead.")]
        public bool ShowSort { get { return this.ShowSortPosition != ShowSortPositionEnum.None; } set { this.ShowSortPosition = value ? ShowSortPositionEnum.Normal : ShowSortPositionEnum.None; this.Invalidate(); } }


        /// <summary>
        /// Describes the Column picker info.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1Category("Data")]
        [C1Description("ColumnPickerInfo", "Describes the Column picker info.")]
        public ColumnPickerInfo ColumnPickerInfo { get; private set; }

        /// <summary>
        /// Gets the column picker view.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IColumnPickerView ColumnPickerView { get { return pickerView; } }

        /// <summary>
        /// Sets the column picker view.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetColumnPickerView(Control columnPickerView)
        {
            // The view must be a non-null Control that also implements IColumnPickerView. Either
            // violation throws ArgumentException.
            if (columnPickerView == null)
            {
                throw new ArgumentException("Column picker view cannot be null.");
            }

            if (!(columnPickerView is IColumnPickerView))
            {
                throw new ArgumentException("Column picker view must implement IColumnPickerView.");
            }

            pickerView = (IColumnPickerView)columnPickerView;
        }

        /// <summary>
        /// Created lazily in the window text color and cached. SetColumnPickerColor replaces the
        /// cached image.
        /// </summary>
        internal Image ColumnPickerIcon
        {
            get
            {
                if (null == columnPickerIcon)
                {
                    columnPickerIcon = CreateColumnPickerIcon(SystemColors.WindowText);
                }

                return columnPickerIcon;
            }
        }

        private protected void SetColumnPickerColor(Color color)
        {
            columnPickerIcon = CreateColumnPickerIcon(color);
        }

        private Image CreateColumnPickerIcon(Color color)
        {
            var iconData = new C1PathIcon
            {
                Data = C1IconTemplate.ColumnPickerToolIcon,
                AllowSmoothing = true,
                Size = new Size(24, 16)
            };

            // Rendered at this control's DPI from a 24 by 16 logical size.
            var pathIconRenderer = new PathIconRenderer(iconData, DpiExtensions.GetDpi(this))
            {
                Color = color
            };

            return pathIconRenderer.GetImage();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the sort order and sort direction are displayed in header cells,
        /// and also the position of sort glyphs.
        /// </summary>

        [C1Description("ShowSort", "Gets or sets a value that determines the position of the sort glyphs within column header cells."),
        DefaultValue(ShowSortPositionEnum.Auto), C1Category("Appearance")]
        public ShowSortPositionEnum ShowSortPosition
        {
            get { return showSortPosition; }
            set
            {
                showSortPosition = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets whether the grid should display error information in cells and rows.
        /// </summary>
        [C1Description("ShowErrors", "Gets or sets whether the grid should display error information in cells and rows."),
        DefaultValue(false), C1Category("Data")]
        public bool ShowErrors
        {
            get { return showErrorGlyph; }
            set
            {
                showErrorGlyph = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets whether the grid should display labels over cells whose contents are partially
        /// hidden.
        /// </summary>
        [C1Description("ShowCellLabels", "Gets or sets whether the grid should display labels over cells whose contents are partially hidden."),
        DefaultValue(false), C1Category("Behavior")]
        public bool ShowCellLabels
        {
            // Labels count as on exactly while a CellTooltip instance exists in cellLabel.
            get
            {
                return cellLabel != null;
            }
            // Creating or disposing the label window can move activation, so the form's focus
            // state is captured first and restored afterwards.
            set
            {
                // fix focus and activation problems
                var form = this.TopLevelControl as Form;
                // Focus is restored only if this form was both the active form and held focus
                // before the change.
                bool focused = form != null && form.ContainsFocus && Form.ActiveForm == form;
                var ctl = form != null ? form.ActiveControl : null;

                // first, then last
                if (value && cellLabel == null)
                {
                    cellLabel = new CellTooltip(this);
                    // The delay is copied when the tooltip is created. Later changes reach it
                    // through CellLabelDelay.
                    cellLabel.Delay = this.CellLabelDelay;
                }
                if (!value && cellLabel != null)
                {
                    cellLabel.Visible = false;
                    cellLabel.Dispose();
                    cellLabel = null;
                }
                if (focused && form != null)
                {
                    // activate/focus previously focused form/control
                    form.Activate();
                    // The previously active control may have been disposed in the meantime, so it
                    // is refocused only if it still exists.
                    if (ctl != null && !ctl.IsDisposed)
                        ctl.Focus();
                }
                // The label is shown only after focus has been restored.
                if (value && cellLabel != null)
                {
                    cellLabel.ShowTooltip();
                }
            }
        }

        /// <summary>
        /// Gets or sets the delay before displaying cell label.
        /// </summary>
        [C1Description("CellLabelDelay", "Represents the period of time, in milliseconds, that the mouse pointer remains over a cell whose contents are partially hidden, before the tooltip label is displayed."),
        DefaultValue(0), C1Category("Behavior")]
        public int CellLabelDelay
        {
            get
            {
                return cellLabelDelay;
            }
            set
            {
                // Changes are pushed to the live tooltip only while labels are on. Otherwise the
                // value is applied when labels are next turned on.
                if (value != cellLabelDelay)
                {
                    cellLabelDelay = value;
                    if (ShowCellLabels)
                    {
                        if (cellLabel == null)
                        {
                            cellLabel = new CellTooltip(this);
                        }
                        cellLabel.Delay = cellLabelDelay;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the user is allowed to sort columns using the mouse.
        /// </summary>
        /// <remarks>
        /// If you set this property to true, the grid sorts the underlying data rows
        /// according to the column order. Ascending and descending sorts are alternated
        /// each time the user clicks the same column.
        /// </remarks>
        [C1Description("AllowSorting", "Gets or sets whether the user is allowed to sort columns using the mouse."),
        DefaultValue(AllowSortingEnum.Auto), C1Category("Behavior")]
        public AllowSortingEnum AllowSorting
        {
            get { return allowSorting; }
            set
            {
                allowSorting = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets whether the last column should be extended to fill the control.
        /// </summary>
        [C1Description("ExtendLastCol", "Gets or sets whether the last column should be extended to fill the control."),
        DefaultValue(false), C1Category("Layout")]
        public bool ExtendLastCol
        {
            get { return fillLastColumn; }
            set
            {
                if (fillLastColumn == value)
                    return;
                fillLastColumn = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the index of the currently selected row.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Row
        {
            get
            {
                // Returns -1 before the selection object exists.
                if (SelectionManager != null)
                    return SelectionManager.CurrentRange.StartRow;
                return -1;
            }
            set
            {
                // Selecting a new row through this setter collapses the selection to one cell and
                // scrolls it into view.
                if (value != this.Row)
                    this.Select(value, this.Col);
            }
        }

        /// <summary>
        /// Gets or sets the index of the currently selected column.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Col
        {
            get
            {
                if (SelectionManager != null)
                    return SelectionManager.CurrentRange.StartCol;
                return -1;
            }
            set
            {
                if (value != this.Col)
                    this.Select(this.Row, value);
            }
        }

        /// <summary>
        /// Gets or sets the index of the second selected row.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int RowSel
        {
            get { return SelectionManager.CurrentRange.EndRow; }
            set
            {
                // Moves only the selection end and keeps the anchor cell. It does not scroll.
                SelectionManager.ExtendMultiRange(value, this.ColSel);
                this.ExtendSelection(value, this.ColSel, false);
            }
        }

        /// <summary>
        /// Gets or sets the index of the second selected column.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ColSel
        {
            get { return SelectionManager.CurrentRange.EndCol; }
            set
            {
                SelectionManager.ExtendMultiRange(this.RowSel, value);
                this.ExtendSelection(this.RowSel, value, false);
            }
        }

        /// <summary>
        /// Gets the collection of rows on the grid.
        /// </summary>
        [C1Description("Rows", "Gets the collection of Rows in the grid."),
        C1Category("Layout"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RowCollection Rows
        {
            get { return engine.Rows; }
        }

        /// <summary>
        /// Gets the collection of columns on the grid.
        /// </summary>
        [C1Description("Cols", "Gets the collection of Columns in the grid."),
        C1Category("Layout"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ColumnCollection Cols
        {
            get
            {
                if (engine != null)
                    return engine.Cols;
                return null;
            }
            // The column collection cannot be replaced, only modified.
            set { throw new NotSupportedException(RuntimeStrings.Errors.PropIsReadOnly); }
        }

        /// <summary>
        /// Gets or sets the column layout as a string.
        /// </summary>
        [Localizable(true), Browsable(false), EditorBrowsable(EditorBrowsableState.Never), RefreshProperties(RefreshProperties.All), DefaultValue("1,0,0,0,0,-1,Columns:")]
        public string ColumnInfo
        {
            get { return Cols.BuildString(false); }
            set
            {
                // While ignoreGridChanges is set, the layout string is stored in pendingColumnInfo instead of being parsed.
                if (!ignoreGridChanges)
                {
                    Cols.ParseString(this, value);
                }
                else
                {
                    pendingColumnInfo = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the leftmost visible non-frozen column on the grid.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int LeftCol
        {
            // The visible range is recalculated on read when it is stale, so the value reflects
            // the latest scroll and layout.
            get
            {
                // force refresh before returning
                if (!lastScrollRange.IsValid)
                {
                    UpdateVisibleRange();
                }

                // return view value
                return lastScrollRange.StartCol;
            }
            // Scrolls so the given column is the leftmost non-frozen column, clamped to the
            // scrollable range.
            set
            {
                // UpdateDepth is zeroed while scrolling and restored at the end. If the grid is
                // hidden or inside BeginUpdate, the scroll size is recomputed first so the cap
                // below uses current extents.
                int udSave = base.UpdateDepth;
                base.UpdateDepth = 0;
                if (!this.Visible || udSave > 0)
                    UpdateScrollSize();

                // make sure top left and fixed cells are visible
                int cT = this.Cols.Fixed + this.Cols.Frozen;
                // Fixed and frozen columns never scroll. With Fixed = 1 and Frozen = 2, any value
                // below 3 becomes 3.
                if (value < cT) value = cT;

                // limit to valid range
                if (value >= this.Cols.Count) value = this.Cols.Count - 1;

                // set the new left column
                if (value >= cT)
                {
                    // The offset is measured from the first scrollable column and capped at the
                    // scroll width. For example, Left 400 against 100 gives dx = 300, so
                    // ScrollPosition.X becomes -300.
                    int dx = Cols[value].Left - Cols[cT].Left;
                    var maxX = ScrollSize.Width;
                    if (dx > maxX)
                    {
                        dx = maxX;
                    }

                    ScrollPosition = new Point(-dx, ScrollPosition.Y);
                }

                // restore update depth
                base.UpdateDepth = udSave;
            }
        }

        /// <summary>
        /// Gets or sets the index of the top visible non-fixed row on the grid.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int TopRow
        {
            get
            {
                // force refresh before returning
                if (!lastScrollRange.IsValid)
                {
                    UpdateVisibleRange();
                }

                // return view value
                return lastScrollRange.StartRow;
            }
            // Same clamping and scrolling rules as LeftCol, applied to rows and to the vertical
            // scroll offset.
            set
            {
                int udSave = base.UpdateDepth;
                base.UpdateDepth = 0;
                if (!this.Visible || udSave > 0)
                    UpdateScrollSize();

                // make sure top left and fixed cells are visible
                int rT = this.Rows.Fixed + this.Rows.Frozen;
                if (value < rT) value = rT;

                // limit to valid range
                if (value >= this.Rows.Count) value = this.Rows.Count - 1;

                // set the new top row
                if (value >= rT)
                {
                    // For example, Rows[value].Top = 250 and Rows[rT].Top = 50 give dy = 200, so
                    // ScrollPosition.Y becomes -200 unless that exceeds the scroll height.
                    int dy = Rows[value].Top - Rows[rT].Top;
                    var maxY = ScrollSize.Height;
                    if (dy > maxY)
                    {
                        dy = maxY;
                    }

                    ScrollPosition = new Point(ScrollPosition.X, -dy);
                }

                // restore update depth
                base.UpdateDepth = udSave;
            }
        }

        /// <summary>
        /// Gets the index of the rightmost visible column on the grid.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int RightCol
        {
            get
            {
                // force refresh before returning
                if (!lastScrollRange.IsValid)
                {
                    UpdateVisibleRange();
                }

                // return view value
                return lastScrollRange.EndCol;
            }
        }

        /// <summary>
        /// Gets the index of the bottom visible row on the grid.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int BottomRow
        {
            get
            {
                // force refresh before returning
                if (!lastScrollRange.IsValid)
                {
                    UpdateVisibleRange();
                }

                // return view value
                return lastScrollRange.EndRow;
            }
        }

        /// <summary>
        /// Sets value in grid cell.
        /// </summary>
        /// <param name="row">The index of the row to edit.</param>
        /// <param name="col">The index of the column to edit.</param>
        /// <param name="value">The new value for the cell.</param>
        /// <param name="coerce">Specifies whether the new value should be coerced 
        /// to the column's data type and DataMap.</param>
        /// <returns>True on success, False on failure.</returns>
        public virtual bool SetData(int row, int col, object value, bool coerce)
        {
            return TrySetCellData(row, col, value, coerce);
        }

        /// <summary>
        /// Sets value in grid cell.
        /// </summary>
        /// <param name="rg">The range to be set with the new value.</param>
        /// <param name="value">The new value for the cell.</param>
        /// <param name="coerce">Specifies whether the new value should be coerced 
        /// to the column's data type and DataMap.</param>
        /// <returns>True on success, False on failure.</returns>
        public virtual bool SetData(CellRange rg, object value, bool coerce)
        {
            bool result = true;

            // setting one cell
            rg.Normalize();
            if (rg.IsSingleCell)
            {
                result = TrySetCellData(rg.StartRow, rg.StartCol, value, coerce);
            }
            // setting entire range
            else
            {
                // Inside BeginUpdate/EndUpdate, the many single-cell writes repaint only once.
                this.BeginUpdate();

                // Rows are captured as objects before any write, and each index is read again per
                // write. If a write moves rows, the value still lands in the rows that were
                // addressed at the start.
                List<Row> rowsList = new List<Row>();
                for (int r2Index = rg.StartRow; r2Index <= rg.EndRow; r2Index++)
                {
                    rowsList.Add(Rows[r2Index]);
                }

                for (int rIndex = 0; rIndex < rowsList.Count; rIndex++)
                {
                    for (int cIndex = rg.StartCol; cIndex <= rg.EndCol; cIndex++)
                    {
                        if (!TrySetCellData(rowsList[rIndex].Index, cIndex, value, coerce))
                        {
                            result = false;
                        }
                    }
                }

                // In buffered mode the buffer area is invalidated explicitly after the bulk write.
                if (engine.IsVirtual())
                {
                    engine.Grid.Invalidate();
                }
                this.EndUpdate();
            }
            return result;
        }

        /// <summary>
        /// Sets value in grid cell.
        /// </summary>
        /// <param name="row">The index of the row to edit.</param>
        /// <param name="col">The index of the column to edit.</param>
        /// <param name="value">The new value for the cell.</param>
        /// <returns>True on success, False on failure.</returns>
        public virtual bool SetData(int row, int col, object value)
        {
            return SetData(row, col, value, true);
        }

        /// <summary>
        /// Sets value in grid cell.
        /// </summary>
        /// <param name="rg">The range to be set with the new value.</param>
        /// <param name="value">The new value for the cell.</param>
        /// <returns>True on success, False on failure.</returns>
        public virtual bool SetData(CellRange rg, object value)
        {
            return SetData(rg, value, true);
        }

        /// <summary>
        /// Sets value in grid cell.
        /// </summary>
        /// <param name="row">The index of the row to edit.</param>
        /// <param name="colName">The name of the column to edit.</param>
        /// <param name="value">The new value for the cell.</param>
        /// <param name="coerce">Specifies whether the new value should be coerced 
        /// to the column's data type and DataMap.</param>
        /// <returns>True on success, False on failure.</returns>
        public virtual bool SetData(int row, string colName, object value, bool coerce)
        {
            return SetData(row, this.Cols.IndexOf(colName, true), value, coerce);
        }

        /// <summary>
        /// Sets value in grid cell.
        /// </summary>
        /// <param name="row">The index of the row to edit.</param>
        /// <param name="colName">The name of the column to edit.</param>
        /// <param name="value">The new value for the cell.</param>
        /// <returns>True on success, False on failure.</returns>
        public virtual bool SetData(int row, string colName, object value)
        {
            return SetData(row, this.Cols.IndexOf(colName, true), value);
        }

        /// <summary>
        /// Editor commits go through TrimEmptyValue. Programmatic SetData calls keep empty strings
        /// as they are.
        /// </summary>
        protected internal virtual bool SetDataEdit(int row, int col, object data, bool coerce)
        {
            data = TrimEmptyValue(data);
            return SetData(row, col, data, coerce);
        }

        /// <summary>
        /// Returns the normalized value: converts an empty string to null when this option is enabled.
        /// </summary>
        /// <param name="value">The value to be checked.</param>
        /// <returns>The normalized value.</returns>
        internal object TrimEmptyValue(object value)
        {
            // Only a zero-length string becomes null, and only while emptyAsNullValue is set. Whitespace-only
            // strings and non-string values pass through unchanged.
            if (emptyAsNullValue)
            {
                string valueAsString = value as string;
                if (valueAsString != null && valueAsString.Length == 0)
                {
                    return null;
                }
            }

            return value;
        }

        /// <summary>
        /// Gets the contents of a grid cell.
        /// </summary>
        /// <param name="row">The index of the row to get the value from.</param>
        /// <param name="col">The index of the column to get the value from.</param>
        /// <returns>The contents of the cell.</returns>
        /// <remarks>
        /// <para>This method returns either the cell contents of the cell if
        /// the grid is not bound to a data source, or the contents of the
        /// corresponding item in the data source.</para>
        /// </remarks>
        public virtual object GetData(int row, int col)
        {
            return engine.GetData(row, col);
        }

        /// <summary>
        /// Gets the contents of a grid cell.
        /// </summary>
        /// <param name="row">The index of the row to get the value from.</param>
        /// <param name="col">The index of the column to get the value from.</param>
        /// <param name="getCheck">Determine whether await column check in the cell.</param>
        /// <returns>The contents of the cell.</returns>
        /// <remarks>
        /// <para>This method returns either the cell contents of the cell if
        /// the grid is not bound to a data source, or the contents of the
        /// corresponding item in the data source.</para>
        /// </remarks>
        public virtual object GetData(int row, int col, bool getCheck)
        {
            return engine.GetData(row, col, getCheck);
        }

        /// <summary>
        /// Gets the contents of a grid cell.
        /// </summary>
        /// <param name="row">The index of the row to get the value from.</param>
        /// <param name="colName">The name of the column to get the value from.</param>
        /// <returns>The contents of the cell.</returns>
        /// <remarks>
        /// <para>This method returns either the cell contents of the cell if
        /// the grid is not bound to a data source, or the contents of the
        /// corresponding item in the data source.</para>
        /// </remarks>
        public virtual object GetData(int row, string colName)
        {
            return GetData(row, this.Cols.IndexOf(colName, true));
        }

        /// <summary>
        /// Gets the value in the grid's user data area for the specified cell coordinates.
        /// </summary>
        /// <param name="row">Index of the row containing the cell.</param>
        /// <param name="col">Index of the columns containing the cell.</param>
        /// <returns>Value stored at the given location, or null if the location contains no value.</returns>
        /// <remarks>
        /// The C1FlexGrid control provides a "user data" area where non-intrusive
        /// user-defined values can be stored without being associated to the grid's
        /// data source. The contents of the user data area do not participate in 
        /// the grid's data-binding mechanism. Grid operations (adding and removing 
        /// rows, sorting, etc.) also do not affect the user data area.
        /// </remarks>
        public virtual object GetUserData(int row, int col)
        {
            return engine.GetUserData(row, col);
        }

        /// <summary>
        /// Gets the value in the grid's user data area for the specified cell coordinates.
        /// </summary>
        /// <param name="row">Index of the row containing the cell.</param>
        /// <param name="colName">Name of the column containing the cell.</param>
        /// <returns>Value stored at the given location, or null if the location contains no value.</returns>
        /// <remarks>
        /// The C1FlexGrid control provides a "user data" area where non-intrusive
        /// user-defined values can be stored without being associated to the grid's
        /// data source. The contents of the user data area do not participate in 
        /// the grid's data-binding mechanism. Grid operations (adding and removing 
        /// rows, sorting, etc.) also do not affect the user data area.
        /// </remarks>
        public virtual object GetUserData(int row, string colName)
        {
            return GetUserData(row, this.Cols.IndexOf(colName, true));
        }

        /// <summary>
        /// Sets a value in the grid's user data area for the specified cell coordinates.
        /// </summary>
        /// <param name="row">Index of the row containing the cell.</param>
        /// <param name="col">Index of the column containing the cell.</param>
        /// <param name="data">Value to store at the given location.</param>
        /// <remarks>
        /// The C1FlexGrid control provides a "user data" area where non-intrusive
        /// user-defined values can be stored without being associated to the grid's
        /// data source. The contents of the user data area do not participate in 
        /// the grid's data-binding mechanism. Grid operations (adding and removing 
        /// rows, sorting, etc.) also do not affect the user data area.
        /// </remarks>
        public virtual void SetUserData(int row, int col, object data)
        {
            engine.SetUserData(row, col, data);
        }

        /// <summary>
        /// Sets a value in the grid's user data area for the specified cell coordinates.
        /// </summary>
        /// <param name="row">Index of the row containing the cell.</param>
        /// <param name="colName">Name of the column containing the cell.</param>
        /// <param name="data">Value to store at the given location.</param>
        /// <remarks>
        /// The C1FlexGrid control provides a "user data" area where non-intrusive
        /// user-defined values can be stored without being associated to the grid's
        /// data source. The contents of the user data area do not participate in 
        /// the grid's data-binding mechanism. Grid operations (adding and removing 
        /// rows, sorting, etc.) also do not affect the user data area.
        /// </remarks>
        public virtual void SetUserData(int row, string colName, object data)
        {
            SetUserData(row, this.Cols.IndexOf(colName, true), data);
        }

        /// <summary>
        /// Gets the contents of a grid cell as a formatted string.
        /// </summary>
        /// <param name="row">The index of the row to get the value from.</param>
        /// <param name="col">The index of the column to get the value from.</param>
        /// <returns>The formatted contents of the cell.</returns>
        public virtual string GetDataDisplay(int row, int col)
        {
            return engine.GetDataDisplay(row, col);
        }

        /// <summary>
        /// Gets the contents of a grid cell as a formatted string.
        /// </summary>
        /// <param name="row">The index of the row to get the value from.</param>
        /// <param name="colName">The name of the column to get the value from.</param>
        /// <returns>The formatted contents of the cell.</returns>
        public virtual string GetDataDisplay(int row, string colName)
        {
            return engine.GetDataDisplay(row, this.Cols.IndexOf(colName, true));
        }

        /// <summary>
        /// Gets the contents of a grid cell as a formatted string.
        /// </summary>
        /// <param name="row">The index of the row to get the value from.</param>
        /// <param name="col">The index of the column to get the value from.</param>
        /// <param name="img">The image used in the cell.</param>
        /// <param name="chk">The checkbox value in the cell (if the value is a boolean).</param>
        /// <returns>The formatted contents of the cell.</returns>
        public virtual string GetDataDisplay(int row, int col, out Image img, out CheckEnum chk)
        {
            return engine.GetDataDisplay(row, col, out img, out chk);
        }

        /// <summary>
        /// Gets the contents of a grid cell as a formatted string.
        /// </summary>
        /// <param name="row">The index of the row to get the value from.</param>
        /// <param name="colName">The name of the column to get the value from.</param>
        /// <param name="img">The image used in the cell.</param>
        /// <param name="chk">The checkbox value in the cell (if the value is a boolean).</param>
        /// <returns>The formatted contents of the cell.</returns>
        public virtual string GetDataDisplay(int row, string colName, out Image img, out CheckEnum chk)
        {
            return engine.GetDataDisplay(row, this.Cols.IndexOf(colName, true), out img, out chk);
        }

        /// <summary>
        /// Gets or sets grid's hover mode.
        /// </summary>
        /// <remarks>
        /// The C1FlexGrid control can optionally highlight the current row or
        /// column based on the mouse position (see the <see cref="HoverMode"/>
        /// enumeration for details).
        /// </remarks>
        [C1Description("HoverMode", "Grid hover mode."),
        DefaultValue(HoverMode.None), C1Category("Behavior")]
        public HoverMode HoverMode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the selection mode.
        /// </summary>
        /// <remarks>
        /// Set this property to one of the settings in the
        /// <see cref="SelectionModeEnum"/> enumeration.
        /// </remarks>
        [C1Description("SelectionMode", "Gets or sets the grid selection mode."),
        DefaultValue(SelectionModeEnum.Default),
        C1Category("Behavior")]
        public SelectionModeEnum SelectionMode
        {
            get { return SelectionManager.SelectionMode; }
            set
            {
                // Reassigning the same mode does nothing. A new mode reapplies the current
                // selection under its rules without scrolling.
                if (value != this.SelectionMode)
                {
                    // changingSelectionMode is set only while the mode changes and the reselection runs, and the
                    // finally always clears it.
                    changingSelectionMode = true;
                    try
                    {
                        SelectionManager.SelectionMode = value;
                        this.Select(this.Row, this.Col, this.RowSel, this.ColSel, false);
                    }
                    finally
                    {
                        changingSelectionMode = false;
                    }
                }
            }
        }

        /// <summary>
        /// Selects a range of cells and optionally scrolls to make the selection visible.
        /// </summary>
        /// <param name="rg">Range to select.</param>
        /// <param name="show">Scroll to make the selection visible.</param>
        /// <remarks>
        /// This method allows you to programmatically select a range of cells.
        /// To select multiple rows or columns, use the <see cref="SelectionModeEnum.ListBox"/> or 
        /// <see cref="SelectionModeEnum.MultiRange"/> selection modes, 
        /// then call Select to replace the current selection.
        /// </remarks>
        public void Select(CellRange rg, bool show)
        {
            SelectionManager.SelectRange(this, rg, show, false);
        }

        /// <summary>
        /// Selects multiple ranges of cells and optionally scrolls to make the selection visible.
        /// </summary>
        /// <param name="ranges">Ranges to select.</param>
        /// <param name="show">Scroll to make the selection visible.</param>
        /// <remarks>
        /// This method allows you to programmatically select multiple ranges of cells.
        /// </remarks>
        /// <exception cref="InvalidOperationException">SelectionMode must be MultiRange.</exception>
        public void Select(IList<CellRange> ranges, bool show)
        {
            // Multiple ranges are accepted only in MultiRange mode. Any other mode throws
            // InvalidOperationException.
            if (this.SelectionMode != SelectionModeEnum.MultiRange)
            {
                throw new InvalidOperationException(RuntimeStrings.Errors.SelectionModeIsNotMultiRange);
            }

            SelectionManager.SelectRanges(this, ranges, show, false);
        }

        /// <summary>
        /// Selects a range of cells.
        /// </summary>
        /// <param name="rg">Range to select.</param>
        /// <remarks>
        /// This method allows you to programmatically select a range of cells.
        /// To select multiple rows or columns, use the <see cref="SelectionModeEnum.ListBox"/> or 
        /// <see cref="SelectionModeEnum.MultiRange"/> selection modes, 
        /// then call Select to replace the current selection.
        /// </remarks>
        public void Select(CellRange rg)
        {
            Select(rg, true);
        }

        /// <summary>
        /// Selects ranges of cells.
        /// </summary>
        /// <param name="ranges">Ranges to select.</param>
        /// <remarks>
        /// This method allows you to programmatically select ranges of cells.
        /// </remarks>
        public void Select(IList<CellRange> ranges)
        {
            Select(ranges, true);
        }

        /// <summary>
        /// Selects a range of cells and optionally scrolls to make the selection visible.
        /// </summary>
        /// <remarks>
        /// This method works exactly like the Select(CellRange rg, bool show) method.
        /// </remarks>
        public void Select(int row, int col, int rowSel, int colSel, bool show)
        {
            Select(new CellRange(this.engine, row, col, rowSel, colSel), show);
        }

        /// <summary>
        /// Selects a range of cells and scrolls to make the selection visible.
        /// </summary>
        /// <remarks>
        /// This method works exactly like the Select(CellRange rg) method.
        /// </remarks>
        public void Select(int row, int col, int rowSel, int colSel)
        {
            Select(row, col, rowSel, colSel, true);
        }

        /// <summary>
        /// Selects a cell and optionally scrolls to make the selection visible.
        /// </summary>
        /// <remarks>
        /// This method works exactly like the Select(CellRange rg, bool show) method.
        /// </remarks>
        public void Select(int row, int col, bool show)
        {
            Select(row, col, row, col, show);
        }

        /// <summary>
        /// Selects a cell.
        /// </summary>
        /// <remarks>
        /// This method works exactly like the Select(CellRange rg) method.
        /// </remarks>
        public void Select(int row, int col)
        {
            Select(row, col, true);
        }

        internal void SelectPoint(Point cell, bool show)
        {
            Select(cell.Y, cell.X, show);
        }

        /// <summary>
        /// Keeps the anchor at StartRow/StartCol and does nothing when the end cell is already the
        /// one requested.
        /// </summary>
        internal void ExtendSelection(int rowSel, int colSel, bool show)
        {
            CellRange ss = SelectionManager.GetCurrentRange();
            if (ss.EndRow != rowSel || ss.EndCol != colSel)
            {
                Select(ss.StartRow, ss.StartCol, rowSel, colSel, show);
            }
        }

        internal void ExtendSelectionTo(Point cell, bool show)
        {
            this.ExtendSelection(cell.Y, cell.X, show);
        }

        internal void ApplyTreeSelection(int r0, int r1, bool show, RowCollection dataSource)
        {
            SelectionManager.SelectRow(this, r0, r1, show, dataSource);
        }

        internal bool HasPendingSelection()
        {
            return engine.Rows.HasSelection;
        }

        //----------------------------------------------------------------------------
        /// <summary>
        /// Sorts the underlying data by the contents of the column using the current SortAlgorithm.
        /// </summary>
        public virtual void Sort(SortFlags order, int col)
        {
            Sort(order, col, col);
        }

        /// <summary>
        /// Sorts the underlying data by contents of range of columns using the current SortAlgorithm.
        /// </summary>
        public virtual void Sort(SortFlags order, int col1, int col2)
        {
            // Covers every non-fixed row. With Rows.Fixed = 1 and Rows.Count = 20, rows 1..19 are
            // sorted.
            Sort(order, new CellRange(this.engine, this.Rows.Fixed, col1, this.Rows.Count - 1, col2));
        }

        /// <summary>
        /// Sort the underlying data by contents of range of columns using the current SortAlgorithm.
        /// </summary>
        /// <param name="order">The type of sorting (ascending, descending, or custom).</param>
        /// <param name="rg">The range of columns to be included into sorting.</param>
        /// <remarks>
        /// Unless <see cref="SortFlags.UseColSort"/> is passed, the sort settings of all columns are cleared first.
        /// </remarks>
        public virtual void Sort(SortFlags order, CellRange rg)
        {
            // Without UseColSort, every column's Sort flag is reset first, so only the columns
            // sorted now carry sort state.
            if (!order.HasFlag(SortFlags.UseColSort))
            {
                foreach (Column column in Cols)
                {
                    column.Sort = SortFlags.None;
                }
            }

            // The column span is clipped to existing columns. For example, StartCol -1 and EndCol
            // 10 on a 5-column grid give columns 0..4.
            int startIndex = Math.Max(rg.StartCol, 0);
            int endIndex = Math.Min(rg.EndCol, Cols.Count - 1);

            var columns = Enumerable.Range(startIndex, endIndex - startIndex + 1).ToList();

            columnList.Update(columns, order);

            this.Sort(order, rg.StartRow, rg.EndRow, columns, true);
        }

        /// <summary>
        /// Sorts <paramref name="rowCount"/> rows of the underlying data, starting at <paramref name="rowStart"/>,
        /// using the given comparer.
        /// </summary>
        public virtual void Sort(int rowStart, int rowCount, IComparer comparer)
        {
            engine.Sort(rowStart, rowCount, comparer);
            // A comparer sort has no column, so the sort glyphs are cleared by passing None and
            // column -1.
            ShowSortAt(SortFlags.None, -1);
        }

        /// <summary>
        /// Sorts the underlying data using the given comparer.
        /// </summary>
        public virtual void Sort(IComparer comparer)
        {
            // Row count excludes fixed rows. With Fixed = 1 and Count = 11 the sort starts at row
            // 1 and covers 10 rows.
            engine.Sort(this.Rows.Fixed, this.Rows.Count - this.Rows.Fixed, comparer);
            ShowSortAt(SortFlags.None, -1);
        }

        /// <summary>
        /// When the grid is grouped, and not in buffered mode, a sort is turned into a change of
        /// the group descriptions and the data source is refreshed. The direct row sort and the
        /// glyph update are skipped, and order is ignored on that path.
        /// </summary>
        private void Sort(SortFlags order, int r1, int r2, IEnumerable<int> columns, bool checkGroupDescriptions)
        {
            IList<GroupDescription> groups = this.GroupDescriptions;

            if (checkGroupDescriptions && !this.engine.IsVirtual() && groups != null && groups.Count > 0)
            {
                // Only the last column of the list decides the grouping change.
                int col = columns.Last();
                string colName = Cols[col].Name;
                bool groupLevelExists = false;
                foreach (var groupDesc in groups)
                {
                    if (groupDesc.PropertyName == colName)
                    {
                        groupLevelExists = true;
                        // The column already has a group level, so its direction is flipped in
                        // place: Ascending becomes Descending, and anything else becomes
                        // Ascending.
                        groupDesc.SortDirection = groupDesc.SortDirection == ListSortDirection.Ascending
                            ? ListSortDirection.Descending : ListSortDirection.Ascending;
                        break;
                    }
                }

                if (!groupLevelExists)
                {
                    // Trailing MouseSortDescription entries are removed before the new one is
                    // appended. Repeated sort clicks therefore replace each other instead of
                    // piling up. Group descriptions added in other ways before them are kept.
                    while (groups.Count > 0 && (groups[groups.Count - 1] is MouseSortDescription))
                    {
                        groups.RemoveAt(groups.Count - 1);
                    }

                    MouseSortDescription newGroupDesc = new MouseSortDescription(colName, ListSortDirection.Ascending);
                    this.GroupDescriptions.Add(newGroupDesc);
                }

                this.RefreshDataSource();
                return;
            }

            // sort
            this.engine.Sort(order, r1, r2, columns);

            // optionally update sort glyphs
            if (order == SortFlags.UseColSort)
            {
                // With UseColSort every sorted column gets the same UseColSort glyph flag.
                List<SortFlags> orders = Enumerable.Repeat(order, columns.Count()).ToList();
                this.engine.UpdateSortGlyphs(orders, columns);
            }
            else
            {
                ShowSortAt(order, columns.ElementAt(0));
            }
        }

        /// <summary>
        /// Shows sort glyph within specified column 
        /// </summary>
        /// <param name="order">Sort order to be shown.</param>
        /// <param name="col">The index of the column.</param>
        public void ShowSortAt(SortFlags order, int col)
        {
            // A column of -1 with None is used to clear glyphs after comparer sorts.
            this.engine.UpdateSortGlyphs(new List<SortFlags>() { order }, new List<int>() { col });
        }
        #endregion
    }
}
