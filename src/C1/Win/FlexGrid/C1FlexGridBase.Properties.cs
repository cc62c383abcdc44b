namespace C1.Win.FlexGrid
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Automation.Provider;
    using System.Windows.Forms;
    using System.Xml;
    using C1.Win.FlexGrid.Util.Styles;

    /// <summary>
    /// Part of <see cref="C1FlexGridBase"/> that holds the public settings the other parts read:
    /// adding and deleting rows, pinning, filtering, the clipboard, column generation, footers,
    /// glyphs, the marquee, printing and the filter layout.
    /// </summary>
    public abstract partial class C1FlexGridBase
    {
        #region ** new row and deleting

        // the new-row template and the Delete key
        private NewRowController newRows;

        internal NewRowController NewRowController
        {
            get
            {
                if (newRows == null || newRows.Owner != engine)
                {
                    bool add = newRows != null && newRows.AllowAddNew;
                    bool del = newRows != null && newRows.AllowDelete;
                    newRows = new NewRowController(engine);
                    newRows.DeleteAllowed = del;
                    if (add)
                        newRows.AllowAddNew = true;
                }
                return newRows;
            }
        }

        /// <summary>
        /// Gets or sets whether the grid shows a new-row template at the bottom, where typing adds
        /// a row (and a record when the grid is bound).
        /// </summary>
        [C1Description("AllowAddNew", "Gets or sets whether the grid shows a new row template where typing adds a row.")]
        [DefaultValue(false), C1Category("Behavior")]
        public bool AllowAddNew
        {
            get { return NewRowController.AllowAddNew; }
            set
            {
                if (value == NewRowController.AllowAddNew)
                    return;
                // the new row and transposition are mutually exclusive
                if (value && Transposed)
                    Transposed = false;
                NewRowController.AllowAddNew = value;
                UpdateScrollSize();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets whether the Delete key deletes the selected rows.
        /// </summary>
        [C1Description("AllowDelete", "Gets or sets whether the Delete key deletes the selected rows.")]
        [DefaultValue(false), C1Category("Behavior")]
        public bool AllowDelete
        {
            get { return NewRowController.AllowDelete; }
            set
            {
                if (value && Transposed)
                    Transposed = false;
                NewRowController.AllowDelete = value;
            }
        }

        /// <summary>
        /// Gets or sets the text shown in the new-row template while it is empty.
        /// </summary>
        [C1Description("NewRowWatermark", "Gets or sets the text shown in the new row template.")]
        [DefaultValue(null), C1Category("Appearance")]
        public string NewRowWatermark
        {
            get { return newRowWatermark; }
            set
            {
                if (newRowWatermark != value)
                {
                    newRowWatermark = value;
                    Invalidate();
                }
            }
        }

        #endregion

        #region ** behavior

        /// <summary>
        /// Gets or sets whether the user may pin (freeze) columns with the pin glyph of their
        /// headers.
        /// </summary>
        [C1Description("AllowPinning", "Gets or sets whether the user may pin columns with the glyph in their headers.")]
        [DefaultValue(AllowPinning.None), C1Category("Behavior")]
        public AllowPinning AllowPinning
        {
            get { return pinMode; }
            set
            {
                if (pinMode == value)
                    return;
                if (value != AllowPinning.None && Transposed)
                    Transposed = false;
                pinMode = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets whether the column headers show filter glyphs that open the column filter
        /// editors.
        /// </summary>
        [C1Description("AllowFiltering", "Gets or sets whether the user may filter the columns.")]
        [DefaultValue(false), C1Category("Behavior")]
        public bool AllowFiltering
        {
            get { return allowFiltering; }
            set
            {
                if (allowFiltering == value)
                    return;
                allowFiltering = value;
                columnHeaderInfo.ColumnFiltersEnabled = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets when the filter glyph of a column header is shown.
        /// </summary>
        [C1Description("ShowFilterIcon", "Gets or sets when the filter glyph of a column header is shown.")]
        [DefaultValue(FilterIconVisibility.Always), C1Category("Appearance")]
        public FilterIconVisibility ShowFilterIcon
        {
            get { return showFilterIcon; }
            set
            {
                if (showFilterIcon != value)
                {
                    showFilterIcon = value;
                    Invalidate();
                }
            }
        }
        private FilterIconVisibility showFilterIcon = FilterIconVisibility.Always;

        /// <summary>
        /// Gets or sets whether the grid handles the clipboard keys (Ctrl+C, Ctrl+X, Ctrl+V and
        /// Delete).
        /// </summary>
        [C1Description("AutoClipboard", "Gets or sets whether the grid handles the clipboard keys.")]
        [DefaultValue(false), C1Category("Behavior")]
        public bool AutoClipboard
        {
            get { return autoClipboard; }
            set { autoClipboard = value; }
        }

        /// <summary>
        /// Gets or sets what the clipboard text holds.
        /// </summary>
        [C1Description("ClipboardCopyMode", "Gets or sets what the clipboard text holds.")]
        [DefaultValue(ClipboardCopyModeEnum.DataOnly), C1Category("Behavior")]
        public ClipboardCopyModeEnum ClipboardCopyMode
        {
            get { return clipboardCopyMode; }
            set { clipboardCopyMode = value; }
        }

        /// <summary>
        /// Gets or sets whether binding to a data source makes one column for each of its fields.
        /// </summary>
        [C1Description("AutoGenerateColumns", "Gets or sets whether binding makes one column for each field of the data source.")]
        [DefaultValue(true), C1Category("Data")]
        public bool AutoGenerateColumns
        {
            get { return autoGenerateColumns; }
            set
            {
                if (value && Transposed)
                    Transposed = false;
                autoGenerateColumns = value;
            }
        }

        /// <summary>
        /// Gets or sets whether text is drawn with GDI+ (true) rather than GDI.
        /// </summary>
        [C1Description("UseCompatibleTextRendering", "Gets or sets whether text is drawn with GDI+ rather than GDI.")]
        [DefaultValue(false), C1Category("Appearance")]
        public bool UseCompatibleTextRendering
        {
            get { return useCompatibleTextRendering; }
            set
            {
                if (useCompatibleTextRendering != value)
                {
                    useCompatibleTextRendering = value;
                    textHeightCache.Clear();
                    Invalidate();
                }
            }
        }
        private bool useCompatibleTextRendering;

        #endregion

        #region ** appearance

        /// <summary>
        /// Gets the glyphs (images) the grid draws: sort arrows, check boxes, tree buttons and the
        /// like.
        /// </summary>
        [C1Description("Glyphs", "Gets the glyphs (images) the grid draws."), C1Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GridGlyphs Glyphs
        {
            get { return engine != null ? engine.Glyphs : null; }
        }

        /// <summary>
        /// Gets the settings of the border drawn around the selection.
        /// </summary>
        [C1Description("MarqueeStyle", "Gets the settings of the border drawn around the selection."), C1Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MarqueeStyle MarqueeStyle
        {
            get { return marqueeStyle; }
        }

        /// <summary>
        /// Gets the footer rows of the grid.
        /// </summary>
        [C1Description("Footers", "Gets the footer rows of the grid."), C1Category("Layout")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Footers Footers
        {
            get { return footers; }
        }

        /// <summary>
        /// Gets or sets where subtotal and group rows are placed relative to their data.
        /// </summary>
        [C1Description("SubtotalPosition", "Gets or sets where subtotal rows are placed relative to their data.")]
        [DefaultValue(SubtotalPositionEnum.AboveData), C1Category("Behavior")]
        public SubtotalPositionEnum SubtotalPosition
        {
            get { return engine._subtotalPosition; }
            set
            {
                if (engine._subtotalPosition != value)
                {
                    engine._subtotalPosition = value;
                    Invalidate();
                }
            }
        }

        #endregion

        #region ** printing

        /// <summary>
        /// Gets the settings used to print the grid (document, header, footer, fonts and flags).
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GridPrinter PrintParameters
        {
            get
            {
                if (printer == null)
                    printer = new GridPrinter(this);
                return printer;
            }
        }

        /// <summary>
        /// Prints the grid with the given document title and flags (for example to show the print
        /// or preview dialogs first), using <see cref="PrintParameters"/>.
        /// </summary>
        /// <param name="title">The name of the print document.</param>
        /// <param name="flags">What to print and which dialogs to show.</param>
        /// <returns>True if the grid was printed.</returns>
        public bool PrintGrid(string title, PrintGridFlags flags)
        {
            FinishEditing();
            return PrintParameters.ShowDialogsAndPrint(title, flags);
        }

        /// <summary>
        /// Prints the grid with the given document title.
        /// </summary>
        /// <param name="title">The name of the print document.</param>
        /// <returns>True if the grid was printed.</returns>
        public bool PrintGrid(string title)
        {
            return PrintGrid(title, PrintParameters.PrintGridFlags);
        }

        #endregion

        #region ** layout strings

        /// <summary>
        /// Gets or sets an XML string with the filters of the columns.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FilterDefinition
        {
            get { return columnHeaderInfo.SaveFilters(); }
            set { columnHeaderInfo.LoadFilters(value); }
        }

        /// <summary>
        /// Writes the filters of the columns as a ColumnFilters element (part of the grid's XML
        /// layout).
        /// </summary>
        internal void SaveLayout(XmlWriter writer)
        {
            columnHeaderInfo.WriteFilters(writer);
        }

        #endregion

        #region ** accessibility

        /// <summary>
        /// Gets the UI Automation provider of the grid (its table of cells).
        /// </summary>
        internal IRawElementProviderFragment AccessibilityProvider
        {
            get
            {
                if (accessibilityProvider == null)
                    accessibilityProvider = new CellProviderSource(this);
                return accessibilityProvider;
            }
        }
        private CellProviderSource accessibilityProvider;

        /// <summary>
        /// Answers a UI Automation client that asks the grid's window for its provider
        /// (WM_GETOBJECT with the root object id) with <see cref="AccessibilityProvider"/>.
        /// </summary>
        /// <param name="m">The window message.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void WndProc(ref Message m)
        {
            const int WM_GETOBJECT = 0x003D;
            if (m.Msg == WM_GETOBJECT && m.LParam == (IntPtr)AutomationInteropProvider.RootObjectId && !DesignMode)
            {
                m.Result = AutomationInteropProvider.ReturnRawElementProvider(Handle, m.WParam, m.LParam, AccessibilityProvider);
                return;
            }
            base.WndProc(ref m);
        }

        #endregion
    }
}
