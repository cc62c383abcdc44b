using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
    #region ColumnContextMenuOpenedEventArgs
    /// <summary>
    /// Provides data for the <see cref="C1FlexGridBase.ColumnContextMenuOpened"/> and C1FlexGridBase.RowContextMenuOpened event.
    /// </summary>
    public class ColumnContextMenuOpenedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnContextMenuOpenedEventArgs"/> class.
        /// </summary>
        /// <param name="columnContextMenu">The context menu shown after handling event.</param>
        /// <param name="columnIndex">Column index to get context menu for</param>
        public ColumnContextMenuOpenedEventArgs(ContextMenuStrip columnContextMenu, int columnIndex)
        {
            // Both values are fixed at construction and read-only afterwards.
            ContextMenuStrip = columnContextMenu;
            Col = columnIndex;
        }

        /// <summary>
        /// Gets the context menu to show.
        /// </summary>
        public ContextMenuStrip ContextMenuStrip { get; }
        /// <summary>
        /// Gets the column index to get context menu for.
        /// </summary>
        public int Col { get; }
    }
    #endregion

    #region ColumnContextMenuOpeningEventArgs
    /// <summary>
    /// Provides data for the <see cref="C1FlexGridBase.ColumnContextMenuOpening"/> and C1FlexGridBase.RowContextMenuOpening event.
    /// </summary>
    public class ColumnContextMenuOpeningEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnContextMenuOpeningEventArgs"/> class.
        /// </summary>
        /// <param name="columnContextMenu">The context menu to show.</param>
        /// <param name="columnIndex">Column index to get context menu for</param>
        public ColumnContextMenuOpeningEventArgs(ContextMenuStrip columnContextMenu, int columnIndex)
        {
            // Derives from CancelEventArgs, so a handler can set Cancel to stop the menu from
            // showing.
            ContextMenuStrip = columnContextMenu;
            Col = columnIndex;
        }

        /// <summary>
        /// Gets the context menu to show.
        /// </summary>
        public ContextMenuStrip ContextMenuStrip { get; }
        /// <summary>
        /// Gets the column index to get context menu for.
        /// </summary>
        public int Col { get; }
    }
    #endregion

    #region OwnerDrawEventArgs

    /// <summary>
    /// Provides data for owner-drawing a row group outline button.
    /// </summary>
    public class OwnerDrawOutlineButtonEventArgs : EventArgs
    {
        /// <summary>
        /// The grid is kept so the drawing calls and the style lookup can be made on it.
        /// </summary>
        private readonly C1FlexGridBase _grid;
        /// <summary>
        /// Initializes a new instance of the OwnerDrawOutlineButtonEventArgs class.
        /// </summary>
        public OwnerDrawOutlineButtonEventArgs(C1FlexGridBase view, Graphics graphics,
            int row, int col, int level, CellStyle style, Rectangle bounds,
            string text, Image img)
        {
            // Level, Style, Text and Image stay settable, so a handler can change them before
            // calling DrawOutlineButton.
            _grid = view;
            Graphics = graphics;
            Row = row;
            Col = col;
            Level = level;
            Style = style;
            Bounds = bounds;
            Text = text;
            Image = img;
        }

        #region Public interface.

        /// <summary>
        /// Gets the Graphics object to paint on.
        /// </summary>
        public Graphics Graphics { get; }
        /// <summary>
        /// Gets the current row index.
        /// </summary>
        public int Row { get; }
        /// <summary>
        /// Gets the current column index.
        /// </summary>
        public int Col { get; }
        /// <summary>
        /// Gets the rectangle that the row group outline button occupies.
        /// </summary>
        public Rectangle Bounds { get; }

        /// <summary>
        /// Gets or sets the group level.
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// Gets or sets the style object that defines the cell appearance and format.
        /// </summary>
        public CellStyle Style { get; set; }
        /// <summary>
        /// Gets or sets the string to draw.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Gets or sets the image to draw.
        /// </summary>
        public Image Image { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the row group outline button was painted during the event.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Draws the cell using the given string and style properties.
        /// </summary>
        /// <param name="flags">DrawCellFlags.</param>
        public void DrawOutlineButton(DrawCellFlags flags)
        {

            // Zero-size bounds draw nothing and leave Handled false.
            if (Bounds.Width == 0 || Bounds.Height == 0)
                return;

            _grid.DrawCellSegment(Graphics, Row, Col, OutlineStyle, Bounds, Text, Image, flags, DrawColorMode.Color);
            // Handled is set only after a real draw.
            Handled = true;
        }

        /// <summary>
        /// Draws the cell using the given string and style properties.
        /// </summary>
        public void DrawOutlineButton()
        {
            DrawOutlineButton(DrawCellFlags.All);
        }

        #endregion

        #region Implementing.

        /// <summary>
        /// Gets the effective style of a grid cell.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal Style OutlineStyle
        {
            get
            {
                // Style must be set before drawing. A null Style throws with a descriptive
                // message.
                if (Style == null)
                {
                    throw new NullReferenceException(RuntimeStrings.Errors.NullStyleInOwnerDraw);
                }
                var origStyle = Style._style;
                var origParent = origStyle.GetParent();
                var defStyle = _grid.ResolveCellStyle(Row, Col);
                // When the cell's resolved style already is this style or its parent, it is used
                // as is. Otherwise the style is re-parented under the cell style, and the result
                // of SetParent is returned.
                if (defStyle.Equals(origStyle) || defStyle.Equals(origParent))
                {
                    return origStyle;
                }
                return origStyle.SetParent(defStyle, false);
            }
        }

        #endregion
    }
    #endregion

    #region RowDetailsApplyingEventArgs
    /// <summary>
    /// The event variable for RowDetailsApplying event.
    /// </summary>
    public class RowDetailsApplyingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Constructor for RowDetailsApplyingEventArgs.
        /// </summary>
        /// <param name="dataObject">Row Data Object.</param>
        public RowDetailsApplyingEventArgs(object dataObject)
        {
            // Cancelable, so a handler can stop the row details being applied for this data
            // object.
            DataObject = dataObject;
        }
        /// <summary>
        /// Gets row data object.
        /// </summary>
        public object DataObject { get;  }

    }
    #endregion

    #region SearchApplyingEventArgs
    /// <summary>
    /// Provides data for the <see cref="C1FlexGridBase.SearchApplying"/> event.
    /// </summary>
    public class SearchApplyingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SearchApplyingEventArgs"/> class.
        /// </summary>
        /// <param name="text">Search text</param>
        /// <param name="highlight">True if highlight</param>
        /// <param name="filter">True if filtered</param>
        /// <param name="onlyVisibleColumns">True if search in visible columns</param>
        /// <param name="onlyVisibleRows">True if search in visible rows</param>
        [Obsolete("Call constructor with HighlightMode argument instead.")]
        public SearchApplyingEventArgs(string text, bool highlight, bool filter, bool onlyVisibleColumns, bool onlyVisibleRows)
            : this(text, highlight?SearchHighlightMode.Search:SearchHighlightMode.None, filter, onlyVisibleColumns, onlyVisibleRows)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SearchApplyingEventArgs"/> class.
        /// </summary>
        /// <param name="text">Search text</param>
        /// <param name="highlightMode">Highlight mode</param>
        /// <param name="filter">True if filtered</param>
        /// <param name="onlyVisibleColumns">True if search in visible columns</param>
        /// <param name="onlyVisibleRows">True if search in visible rows</param>
        public SearchApplyingEventArgs(string text, SearchHighlightMode highlightMode, bool filter, bool onlyVisibleColumns, bool onlyVisibleRows)
        {
            // All values are fixed at construction. A handler can only set Cancel.
            Text = text;
            HighlightMode = highlightMode;
            Filter = filter;
            OnlyVisibleColumns = onlyVisibleColumns;
            OnlyVisibleRows = onlyVisibleRows;
        }

        /// <summary>
        /// Gets the text to search.
        /// </summary>
        public string Text { get; }
        /// <summary>
        /// Use <see cref="HighlightMode"/> instead.
        /// </summary>
        [Obsolete("Use HighlightMode instead.")]
        public bool Highlight { get; }
        /// <summary>
        /// Gets the highlight mode.
        /// </summary>
        public SearchHighlightMode HighlightMode { get; }
        /// <summary>
        /// Gets a value indicating whether to filter content of the grid.
        /// </summary>
        public bool Filter { get; }
        /// <summary>
        /// Gets a value indicating whether to search through visible columns only.
        /// </summary>
        public bool OnlyVisibleColumns { get; }
        /// <summary>
        /// Gets a value indicating whether to search through visible rows only.
        /// </summary>
        public bool OnlyVisibleRows { get; }
    }
    #endregion

    #region SearchAppliedEventArgs
    /// <summary>
    /// Provides data for the <see cref="C1FlexGridBase.SearchApplied"/> event.
    /// </summary>
    public class SearchAppliedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SearchAppliedEventArgs"/> class.
        /// </summary>
        /// <param name="text">Search text</param>
        /// <param name="highlight">True if highlight</param>
        /// <param name="filter">True if filtered</param>
        /// <param name="onlyVisibleColumns">True if search in visible columns</param>
        /// <param name="onlyVisibleRows">True if search in visible rows</param>
        [Obsolete("Call constructor with HighlightMode argument instead.")]
        public SearchAppliedEventArgs(string text, bool highlight, bool filter, bool onlyVisibleColumns, bool onlyVisibleRows)
            : this(text, highlight ? SearchHighlightMode.Search : SearchHighlightMode.None, filter, onlyVisibleColumns, onlyVisibleRows)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SearchAppliedEventArgs"/> class.
        /// </summary>
        /// <param name="text">Search text</param>
        /// <param name="highlightMode">Highlight mode</param>
        /// <param name="filter">True if filtered</param>
        /// <param name="onlyVisibleColumns">True if search in visible columns</param>
        /// <param name="onlyVisibleRows">True if search in visible rows</param>
        public SearchAppliedEventArgs(string text, SearchHighlightMode highlightMode, bool filter, bool onlyVisibleColumns, bool onlyVisibleRows)
        {
            // Reports the search as applied. The values are fixed at construction and read-only.
            Text = text;
            HighlightMode = highlightMode;
            Filter = filter;
            OnlyVisibleColumns = onlyVisibleColumns;
            OnlyVisibleRows = onlyVisibleRows;
        }

        /// <summary>
        /// Gets the text to search.
        /// </summary>
        public string Text { get; }
        /// <summary>
        /// Use <see cref="HighlightMode"/> instead.
        /// </summary>
        [Obsolete("Use HighlightMode instead.")]
        public bool Highlight { get; }
        /// <summary>
        /// Gets the highlight mode.
        /// </summary>
        public SearchHighlightMode HighlightMode { get; }
        /// <summary>
        /// Gets a value indicating whether to filter content of the grid.
        /// </summary>
        public bool Filter { get; }
        /// <summary>
        /// Gets a value indicating whether to search through visible columns only.
        /// </summary>
        public bool OnlyVisibleColumns { get; }
        /// <summary>
        /// Gets a value indicating whether to search through visible rows only.
        /// </summary>
        public bool OnlyVisibleRows { get; }
    }
    #endregion
}
