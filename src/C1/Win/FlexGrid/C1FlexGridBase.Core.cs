namespace C1.Win.FlexGrid
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using C1.Util.Localization;
    using C1.Win.FlexGrid.MultiRow;
    using C1.Win.FlexGrid.Util.Styles;

    /// <summary>
    /// Part of <see cref="C1FlexGridBase"/> that holds the grid's state: the model (engine), the
    /// helpers that handle the mouse, the keyboard, the selection, the editor, the XML layouts and
    /// the cell labels, and the settings behind the public properties.
    /// </summary>
    public abstract partial class C1FlexGridBase
    {
        #region ** fields

        // the model: rows, columns, cell data, styles, binding
        internal GridContext engine;
        // mouse handling and hit-testing
        internal GridControlState hitTester;
        // XML layouts
        internal FlexGridXmlSerializer xmlStore;
        // keyboard handling and auto search
        internal AutoSearchController behavior;
        // the cell editor
        internal CellEditor cellEditor;
        // the label shown over cells whose content is cut (ShowCellLabels); null while off
        internal CellTooltip cellLabel;
        // header glyphs and column filters
        internal GlyphResolver columnHeaderInfo;
        // tinted copies of glyph images
        internal ImageTinter imageTinter;
        // starts drag operations (DragMode)
        internal DragStarter dragSettings;
        // accepts drop operations (DropMode)
        internal AutoScrollDropHandler dropHandler;
        // the selection (see SelectionManager)
        private SelectionManager selection;
        // the footer rows
        private Footers footers;
        // the print settings and printing
        private GridPrinter printer;
        // the columns sorted by the user with the mouse, in sort order
        internal SortColumnList columnList;

        // behavior settings
        internal AllowResizingEnum allowResizing = AllowResizingEnum.Columns;
        internal AllowFreezingEnum allowFreezing = AllowFreezingEnum.None;
        internal AllowDraggingEnum allowDragging = AllowDraggingEnum.Columns;
        internal AllowSortingEnum allowSorting = AllowSortingEnum.Auto;
        internal AllowPinning pinMode = AllowPinning.None;
        internal bool allowEditing = true;
        internal bool allowFiltering;
        internal bool autoClipboard;
        internal bool autoGenerateColumns = true;
        internal ClipboardCopyModeEnum clipboardCopyMode = ClipboardCopyModeEnum.DataOnly;
        internal bool preserveEditMode;
        internal ScrollFlags scrollFlags = ScrollFlags.None;
        internal bool emptyAsNullValue;

        // appearance settings
        internal HighLightEnum highLight = HighLightEnum.Always;
        internal FocusRectEnum FocusRectStyle = FocusRectEnum.Light;
        internal ShowButtonsEnum showButtons = ShowButtonsEnum.WithFocus;
        internal bool dbCursorEnabled;
        internal Color? dbCursorColorValue;
        internal ShowSortPositionEnum showSortPosition = ShowSortPositionEnum.Auto;
        internal bool showErrorGlyph;
        internal bool fillLastColumn;
        internal DrawModeEnum drawMode = DrawModeEnum.Normal;
        internal ShowThemedHeadersEnum showThemedHeaders = ShowThemedHeadersEnum.Auto;
        internal IconsStyle iconsStyle = IconsStyle.Default;
        internal MarqueeStyle marqueeStyle;
        internal string newRowWatermark;
        internal int cellLabelDelay;
        internal Image columnPickerIcon;
        internal IColumnPickerView pickerView;
        internal Language language = Language.Default;

        // row details
        internal RowDetailProvider rowDetailProvider;
        internal RowDetailsVisibilityMode rowDetailsMode = RowDetailsVisibilityMode.Collapsed;
        internal bool rowDetailsFrozen = true;

        // initialization (ISupportInitialize): changes are held until EndInit
        internal bool ignoreGridChanges;
        internal string pendingStyleInfo;
        internal string pendingColumnInfo;
        internal string defaultStyleString;

        // editing state
        internal bool editorSettable;
        internal EditorValidationFailedReason validationFailure = EditorValidationFailedReason.None;
        // false while focus is going to a control that does not cause validation
        internal bool focusCausesValidation = true;
        // set while SelectionMode changes and the selection is applied again
        internal bool changingSelectionMode;
        // set while GridError is raised, so errors in its handlers are not reported again
        internal bool reportingGridError;

        // painting state
        internal readonly object paintLock = new object();
        internal Form _parent;
        internal Point hoverCell = new Point(-1, -1);
        internal HoverMode activeHoverMode = HoverMode.None;
        internal readonly List<CellRange> _prevMouseOverRanges = new List<CellRange>();
        internal readonly Dictionary<string, int> textHeightCache = new Dictionary<string, int>();
        internal bool selectedColumnHeaderDefined;
        internal bool selectedRowHeaderDefined;
        internal C1FlexGridRenderer renderer;
        internal SearchHighlight _highlightSearch;

        // mouse state
        internal MouseEventArgs lastMouseArgs;
        internal MouseButtons pressedButtons = MouseButtons.None;

        // scrolling state: the visible range as of the last layout or scroll
        internal CellRange lastScrollRange;
        internal RangeEventArgs scrollRangeArgs;
        internal bool suppressScrollEvent;
        internal int lastTrackPosition = -1;

        // notification state: set while the matching events are raised
        internal bool inSelChange;
        internal bool inRowChange;
        internal bool inColChange;
        internal bool inRangeChange;
        internal bool inScrollChange;
        internal bool footerUpdating;

        // column context menu
        internal ThemedContextMenu ColumnContextMenu;
        internal readonly Dictionary<string, object> contextMenuColumns = new Dictionary<string, object>();

        // grouping
        internal IList<GroupDescription> groupDescriptions;

        #endregion

        #region ** ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1FlexGridBase"/> control with 50 rows and
        /// 10 columns, one of each fixed.
        /// </summary>
        protected C1FlexGridBase()
        {
            // the model comes first: every helper reads it
            engine = new GridContext(this, 50, 10, 1, 1);
            engine.GridChanged += new GridChangedEventHandler(OnGridChanged);
            lastScrollRange = new CellRange(engine, -1, -1);

            selection = new SelectionManager(engine);
            cellEditor = new CellEditor(this);
            behavior = new AutoSearchController(this);
            hitTester = new GridControlState(this);
            xmlStore = new FlexGridXmlSerializer(this);
            columnHeaderInfo = new GlyphResolver(this);
            imageTinter = new ImageTinter();
            dragSettings = new DragStarter(this);
            dropHandler = new AutoScrollDropHandler(this);
            columnList = new SortColumnList(this);
            footers = new Footers(this);
            marqueeStyle = new MarqueeStyle();
            marqueeStyle.PropertyChanged += MarqueeStyle_PropertyChanged;
            ColumnPickerInfo = new ColumnPickerInfo();

            // the control colors and font follow the Normal style
            base.BackColor = Styles.Normal.BackColor;
            base.ForeColor = Styles.Normal.ForeColor;
            defaultStyleString = Styles.BuildString(true);

            // the cursor starts on the first scrollable cell
            Select(Rows.Fixed, Cols.Fixed, false);
        }

        /// <summary>
        /// Releases the resources used by the grid and its helpers.
        /// </summary>
        /// <param name="disposing">True to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (cellLabel != null)
                {
                    cellLabel.Dispose();
                    cellLabel = null;
                }
                if (cellEditor != null)
                    cellEditor.Dispose();
                if (behavior != null)
                    behavior.Dispose();
                if (hitTester != null)
                    hitTester.Dispose();
                if (printer != null)
                {
                    printer.Dispose();
                    printer = null;
                }
                if (ColumnContextMenu != null)
                {
                    ColumnContextMenu.Dispose();
                    ColumnContextMenu = null;
                }
                if (imageTinter != null)
                    imageTinter.Clear();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region ** model and helpers

        /// <summary>
        /// Gets the model shown by the grid (rows, columns, data, styles and binding).
        /// </summary>
        internal GridContext Engine
        {
            get { return engine; }
        }

        /// <summary>
        /// Gets the selection of the grid. The selection follows the model: when the grid is given
        /// another model (through <see cref="DataSource"/>), a new selection is made for it and
        /// keeps the selection mode.
        /// </summary>
        internal SelectionManager SelectionManager
        {
            get
            {
                if (engine == null)
                    return null;
                if (selection == null || selection.context != engine)
                {
                    SelectionModeEnum mode = selection != null ? selection.SelectionMode : SelectionModeEnum.Default;
                    selection = new SelectionManager(engine);
                    selection.CurrentSelectionMode = mode;
                }
                return selection;
            }
        }

        /// <summary>
        /// Gets the layout of records that span several rows (multi-row views).
        /// </summary>
        internal MultiRowManager gridLayout
        {
            get { return engine.MultiRow; }
        }

        /// <summary>
        /// Gets the renderer that paints the cells instead of the styles, or null.
        /// </summary>
        internal C1FlexGridRenderer GetRenderer()
        {
            return renderer;
        }

        /// <summary>
        /// Gets the render cache of the grid (sizes and states kept between paints).
        /// </summary>
        internal RenderCache RenderCache
        {
            get
            {
                if (renderCache == null)
                    renderCache = new RenderCache(this);
                return renderCache;
            }
        }
        private RenderCache renderCache;

        /// <summary>
        /// Gets what the user is doing with the grid: moving the cursor with the keys, selecting,
        /// resizing or moving rows and columns with the mouse, or nothing.
        /// </summary>
        internal GridActivity Activity { get; set; } = GridActivity.Idle;

        /// <summary>
        /// Gets the view settings of the grid.
        /// </summary>
        internal GridView View { get; } = new GridView();

        /// <summary>
        /// Gets whether the grid is being painted by an owner-draw handler or a renderer.
        /// </summary>
        internal bool IsOwnerDrawing { get; set; }

        /// <summary>
        /// Gets or sets the brush that paints the cell backgrounds while an off-screen image is
        /// made (see <see cref="CreateImage()"/>), or null.
        /// </summary>
        internal Brush DoubleBufferBrush { get; set; }

        /// <summary>
        /// Gets or sets whether the button of the current cell is pressed.
        /// </summary>
        internal bool IsCellPressed { get; set; }

        // the internal owner-draw handlers, which run after the OwnerDrawCell event
        private readonly List<Action<OwnerDrawCellEventArgs>> ownerDrawHandlers = new List<Action<OwnerDrawCellEventArgs>>();

        /// <summary>
        /// Gets whether internal owner-draw handlers are attached.
        /// </summary>
        internal bool HasOwnerDrawHandlers
        {
            get { return ownerDrawHandlers.Count > 0; }
        }

        /// <summary>
        /// Attaches or detaches an internal owner-draw handler.
        /// </summary>
        internal void SetOwnerDrawHandler(Action<OwnerDrawCellEventArgs> handler, bool attach)
        {
            ownerDrawHandlers.Remove(handler);
            if (attach)
                ownerDrawHandlers.Add(handler);
        }

        /// <summary>
        /// Runs the internal owner-draw handlers until one handles the cell.
        /// </summary>
        internal void InvokeOwnerDrawHandlers(OwnerDrawCellEventArgs e)
        {
            foreach (var handler in ownerDrawHandlers.ToArray())
            {
                handler(e);
                if (e.Handled)
                    break;
            }
        }

        /// <summary>
        /// Gets whether the keyboard is handled by the grid: not at design time, and only while the
        /// grid has columns and rows.
        /// </summary>
        internal bool IsKeyboardEnabled()
        {
            return !DesignMode && engine != null && Rows.Count > 0 && Cols.Count > 0;
        }

        /// <summary>
        /// Gets whether column headers are drawn with the system theme.
        /// </summary>
        internal bool drawColumnHeadersThemed
        {
            get { return showThemedHeaders == ShowThemedHeadersEnum.Auto && UseThemedHeaders(); }
        }

        /// <summary>
        /// Gets whether row headers are drawn with the system theme.
        /// </summary>
        internal bool drawRowHeadersThemed
        {
            get { return showThemedHeaders == ShowThemedHeadersEnum.Auto && UseThemedHeaders(); }
        }

        // themed headers need visual styles and a grid that paints its own styles
        private bool UseThemedHeaders()
        {
            return Application.RenderWithVisualStyles
                && System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsSupported
                && renderer == null;
        }

        #endregion

        #region ** ISupportInitialize

        /// <summary>
        /// Signals the grid that initialization is starting: layout and style strings set from now
        /// on are kept and applied in <see cref="EndInit"/>.
        /// </summary>
        public void BeginInit()
        {
            ignoreGridChanges = true;
            BeginUpdate();
        }

        /// <summary>
        /// Signals the grid that initialization is complete: the kept style and column layout
        /// strings are applied and the grid is laid out again.
        /// </summary>
        public void EndInit()
        {
            ignoreGridChanges = false;
            if (pendingStyleInfo != null)
            {
                StyleInfo = pendingStyleInfo;
                pendingStyleInfo = null;
            }
            if (pendingColumnInfo != null)
            {
                ColumnInfo = pendingColumnInfo;
                pendingColumnInfo = null;
            }
            EndUpdate();
            OnGridChanged(this, new GridChangedEventArgs(GridChangedTypeEnum.GridChanged));
        }

        #endregion

        #region ** IGridHost (localization)

        /// <summary>
        /// Gets or sets the language of the grid's texts and dialogs; <see cref="C1.Util.Localization.Language.Default"/>
        /// follows the current UI culture.
        /// </summary>
        [C1Description("Language", "Gets or sets the language of the grid's texts and dialogs.")]
        [DefaultValue(Language.Default), C1Category("Behavior")]
        public Language Language
        {
            get { return language; }
            set { language = value; }
        }

        Language IGridHost.GetLanguageId()
        {
            return language;
        }

        string IGridHost.GetObjectString(string value, string name, Control control, Component component)
        {
            // handlers of GetLocalizedString may replace the text of each dialog item
            var e = new GetLocalizedStringEventArgs(value, name, control, component);
            OnGetLocalizedString(e);
            return e.Value;
        }

        #endregion

        #region ** IFlexGridMultiRow

        /// <summary>
        /// Gets or sets the header fields of a multi-row layout.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<IMultiRowFieldInfo> Headers
        {
            get { return ((IFlexGridMultiRow)engine.MultiRow).Headers; }
            set { ((IFlexGridMultiRow)engine.MultiRow).Headers = value; }
        }

        /// <summary>
        /// Gets or sets the data fields of a multi-row layout.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<IMultiRowFieldInfo> DataFields
        {
            get { return ((IFlexGridMultiRow)engine.MultiRow).DataFields; }
            set { ((IFlexGridMultiRow)engine.MultiRow).DataFields = value; }
        }

        #endregion
    }

    /// <summary>
    /// The view settings of a grid (<see cref="C1FlexGridBase.View"/>).
    /// </summary>
    internal class GridView
    {
        /// <summary>
        /// Gets or sets the appearance of the view.
        /// </summary>
        internal ViewAppearance Appearance { get; set; } = ViewAppearance.Default;
    }

    /// <summary>
    /// The text the grid highlights in its cells after a search (see
    /// <see cref="C1FlexGridBase.ApplySearch(string, SearchHighlightMode, bool, bool, bool)"/>).
    /// </summary>
    internal class SearchHighlight
    {
        internal SearchHighlight(string text, SearchHighlightMode mode)
        {
            Mode = mode;
            var line = (text ?? string.Empty).Trim();
            // the whole search line is matched first, then its single words
            PartWords = line.Length > 0 ? new List<string> { line } : new List<string>();
            Words = new List<string>(line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>Gets how matches are highlighted.</summary>
        internal SearchHighlightMode Mode { get; }

        /// <summary>Gets the whole search line.</summary>
        internal IList<string> PartWords { get; }

        /// <summary>Gets the words of the search line.</summary>
        internal IList<string> Words { get; }

        /// <summary>Gets whether a text contains the search line or one of its words.</summary>
        internal bool Matches(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            foreach (var s in PartWords)
                if (value.IndexOf(s, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    return true;
            foreach (var s in Words)
                if (value.IndexOf(s, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    return true;
            return false;
        }
    }

    /// <summary>
    /// Makes and keeps tinted copies of glyph images (for example the record selector in the
    /// color set by DBCursorColor).
    /// </summary>
    internal class ImageTinter
    {
        private readonly Dictionary<string, Image> _cache = new Dictionary<string, Image>();

        /// <summary>
        /// Returns a copy of the image whose opaque pixels take the given color, keeping their
        /// transparency.
        /// </summary>
        internal Image GetTintedImage(string key, Image source, Color color)
        {
            if (source == null)
                return null;
            string id = key + "|" + color.ToArgb() + "|" + source.Width + "x" + source.Height;
            Image img;
            if (_cache.TryGetValue(id, out img))
                return img;
            var bmp = new Bitmap(source);
            for (int y = 0; y < bmp.Height; y++)
            {
                for (int x = 0; x < bmp.Width; x++)
                {
                    Color c = bmp.GetPixel(x, y);
                    if (c.A > 0)
                        bmp.SetPixel(x, y, Color.FromArgb(c.A, color.R, color.G, color.B));
                }
            }
            _cache[id] = bmp;
            return bmp;
        }

        /// <summary>
        /// Disposes the kept images.
        /// </summary>
        internal void Clear()
        {
            foreach (var img in _cache.Values)
                img.Dispose();
            _cache.Clear();
        }
    }

    /// <summary>
    /// The columns sorted with the mouse, in the order of their sort keys; the grid shows each
    /// column's position in the headers when more than one column is sorted.
    /// </summary>
    internal class SortColumnList : IEnumerable<Column>
    {
        private readonly List<Column> _columns = new List<Column>();
        private readonly C1FlexGridBase _grid;

        internal SortColumnList(C1FlexGridBase grid)
        {
            _grid = grid;
        }

        /// <summary>Gets the number of sorted columns.</summary>
        internal int Count
        {
            get { return _columns.Count; }
        }

        /// <summary>Gets the sort position of a column (0 for the main key), or -1.</summary>
        internal int GetPosition(Column column)
        {
            return _columns.IndexOf(column);
        }

        /// <summary>
        /// Replaces the list with the given columns when they are sorted (an explicit order, or
        /// the columns' own sort with <see cref="SortFlags.UseColSort"/>).
        /// </summary>
        internal void Update(IList<int> columns, SortFlags order)
        {
            ColumnCollection cols = _grid.Cols;
            _columns.Clear();
            foreach (int c in columns)
            {
                if (c < 0 || c >= cols.Count)
                    continue;
                SortFlags f = (order & SortFlags.UseColSort) != 0 ? cols[c].Sort : order;
                if ((f & (SortFlags.Ascending | SortFlags.Descending)) != 0)
                    _columns.Add(cols[c]);
            }
        }

        /// <summary>
        /// Adds a column as the last sort key, or removes it when it is no longer sorted.
        /// </summary>
        internal void Add(Column column)
        {
            _columns.Remove(column);
            if ((column.Sort & (SortFlags.Ascending | SortFlags.Descending)) != 0)
                _columns.Add(column);
        }

        /// <summary>Removes every column.</summary>
        internal void Clear()
        {
            _columns.Clear();
        }

        public IEnumerator<Column> GetEnumerator()
        {
            return _columns.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _columns.GetEnumerator();
        }
    }
}
