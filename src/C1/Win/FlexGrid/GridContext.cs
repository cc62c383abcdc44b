using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// The model of a grid: its rows and columns, the cell data, the cell styles, the data
    /// binding and the outline tree. A <see cref="C1FlexGridBase"/> shows one model; giving a
    /// grid to another grid's DataSource makes both show the same model.
    /// </summary>
    public partial class GridContext
    {
        #region Static styles
        static StyleContext _staticContext;
        static Style _defaultStyle;
        static Style _buttonStyle;

        static StyleContext StaticContext
        {
            get
            {
                if (_staticContext == null)
                    _staticContext = new StyleContext();
                return _staticContext;
            }
        }

        /// <summary>
        /// A plain style (no owner grid) used to draw glyphs and images.
        /// </summary>
        internal static Style DefaultStyle
        {
            get
            {
                if (_defaultStyle == null)
                {
                    Style s = StaticContext.CreateStyle("Default", null);
                    s.SetAttribute("AlignImage", ImageAlignment.MiddleCenter, false);
                    _defaultStyle = s;
                }
                return _defaultStyle;
            }
        }

        /// <summary>
        /// A style with centered content used to draw the face of cell buttons.
        /// </summary>
        internal static Style ButtonStyle
        {
            get
            {
                if (_buttonStyle == null)
                {
                    Style s = StaticContext.CreateStyle("Button", null);
                    s.SetAttribute("AlignHorz", CellHorzAlignment.Center, false);
                    s.SetAttribute("AlignVert", CellVertAlignment.Middle, false);
                    s.SetAttribute("AlignImage", ImageAlignment.MiddleCenter, false);
                    s.SetAttribute("BackColor", SystemBrushes.Control, false);
                    s.SetAttribute("ForeColor", SystemBrushes.ControlText, false);
                    _buttonStyle = s;
                }
                return _buttonStyle;
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// The grid control that shows this model (the owner of the model).
        /// </summary>
        internal C1FlexGridBase Grid;
        /// <summary>
        /// The rows of the grid.
        /// </summary>
        internal RowCollection Rows;
        /// <summary>
        /// The columns of the grid.
        /// </summary>
        internal ColumnCollection Cols;
        CellStyleCollection _styles;
        /// <summary>
        /// The outline tree settings.
        /// </summary>
        internal GridTree Tree;
        /// <summary>
        /// The glyphs (icons) of the grid.
        /// </summary>
        internal GridGlyphs Glyphs;
        /// <summary>
        /// Lays out records that span several rows.
        /// </summary>
        internal MultiRowManager MultiRow;
        /// <summary>
        /// The data binding, or null when the grid is unbound.
        /// </summary>
        internal GridDataBinding Binding;
        /// <summary>
        /// Above zero while the grid holds repaints (BeginUpdate/EndUpdate).
        /// </summary>
        internal int UpdateDepth;
        /// <summary>
        /// Above zero while the outline is changed in a batch: the per-row refresh and repaint
        /// of the tree is then skipped.
        /// </summary>
        internal int _eventsBlocked;
        /// <summary>
        /// Where the outline nodes (subtotals) are placed relative to their data.
        /// </summary>
        internal SubtotalPositionEnum _subtotalPosition = SubtotalPositionEnum.AboveData;
        /// <summary>
        /// Set while filter buttons are shown; hidden columns keep their width then.
        /// </summary>
        internal bool _showFilterButtons;
        /// <summary>
        /// Set when the grid shows no tree column; assigning a tree column clears it.
        /// </summary>
        internal bool _noTreeColumn;
        bool _readOnly;

        /// <summary>
        /// Raised whenever the model changes (layout, data, selection, styles).
        /// </summary>
        public event GridChangedEventHandler GridChanged;
        #endregion

        #region Ctor
        /// <summary>
        /// Creates a model with the given numbers of rows, columns, fixed rows and fixed columns.
        /// </summary>
        internal GridContext(C1FlexGridBase grid, int rows, int cols, int fixedRows, int fixedCols)
        {
            Grid = grid;
            // styles first: the glyphs, the tree and the collections read them
            _styles = new CellStyleCollection(this);
            Glyphs = new GridGlyphs(this);
            Tree = new GridTree(this);
            MultiRow = new MultiRowManager(this);
            Cols = new ColumnCollection(this, cols, fixedCols, -1);
            Rows = new RowCollection(this, rows, fixedRows, -1);
            Rows._defaultSizeDisplay = 20;
            Cols._defaultSizeDisplay = 75;
        }
        #endregion

        #region Styles
        /// <summary>
        /// Gets or sets the cell styles of the grid.
        /// </summary>
        internal CellStyleCollection Styles
        {
            get { return _styles; }
            set
            {
                if (_styles == value) return;
                if (_styles != null)
                    _styles.SetGrid(null);
                _styles = value;
                if (_styles != null)
                    _styles.SetGrid(this);
                OnGridChanged(GridChangedTypeEnum.StyleChanged);
            }
        }

        /// <summary>
        /// Gets the style of a built-in style element.
        /// </summary>
        internal Style GetBuiltInStyle(CellStyleEnum style)
        {
            return _styles[style]._style;
        }

        /// <summary>
        /// Handles changes of a style of the grid's styles.
        /// </summary>
        internal void OnStyleChanged(object sender, StyleChangedEventArgs e)
        {
            OnGridChanged(GridChangedTypeEnum.StyleChanged);
        }
        #endregion

        #region Notifications
        /// <summary>
        /// Raises <see cref="GridChanged"/>.
        /// </summary>
        internal void OnGridChanged(GridChangedTypeEnum type)
        {
            OnGridChanged(new GridChangedEventArgs(type, -1, -1, -1, -1));
        }

        /// <summary>
        /// Raises <see cref="GridChanged"/> for a cell (-1 for a whole row or column).
        /// </summary>
        internal void OnGridChanged(GridChangedTypeEnum type, int r, int c)
        {
            OnGridChanged(new GridChangedEventArgs(type, r, c, r, c));
        }

        /// <summary>
        /// Raises <see cref="GridChanged"/> for a range of cells.
        /// </summary>
        internal void OnGridChanged(GridChangedTypeEnum type, int r1, int c1, int r2, int c2)
        {
            OnGridChanged(new GridChangedEventArgs(type, r1, c1, r2, c2));
        }

        /// <summary>
        /// Raises <see cref="GridChanged"/> for a range of cells.
        /// </summary>
        internal void OnGridChanged(GridChangedTypeEnum type, CellRange range)
        {
            OnGridChanged(new GridChangedEventArgs(type, range.TopRow, range.LeftCol, range.BottomRow, range.RightCol));
        }

        void OnGridChanged(GridChangedEventArgs e)
        {
            // layout changes make the item positions stale
            switch (e.GridChangedType)
            {
                case GridChangedTypeEnum.GridChanged:
                case GridChangedTypeEnum.RowAdded:
                case GridChangedTypeEnum.RowRemoved:
                case GridChangedTypeEnum.RowMoved:
                case GridChangedTypeEnum.ColAdded:
                case GridChangedTypeEnum.ColRemoved:
                case GridChangedTypeEnum.ColMoved:
                    if (Rows != null) Rows.Invalidate();
                    if (Cols != null) Cols.Invalidate();
                    break;
                case GridChangedTypeEnum.ExpressionChanged:
                    OnExpressionChanged(e.StartColumn);
                    break;
                case GridChangedTypeEnum.GroupExpressionChanged:
                    ApplyGroupExpressions();
                    break;
            }
            GridChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Called when the total size of the rows changed: the grid's scroll range follows.
        /// </summary>
        internal void ScrollSizeChanged()
        {
            if (_inScrollSizeChanged || Grid == null || UpdateDepth > 0 || Rows == null)
                return;
            // only a change of the total height changes the scroll range
            int total = Rows.TotalSize;
            if (total == _lastRowsSize)
                return;
            _lastRowsSize = total;
            _inScrollSizeChanged = true;
            try
            {
                Grid.UpdateScrollSize();
            }
            finally
            {
                _inScrollSizeChanged = false;
            }
        }
        bool _inScrollSizeChanged;
        int _lastRowsSize = -1;
        #endregion

        #region Cell index checks
        /// <summary>
        /// Returns whether the row index is outside the rows.
        /// </summary>
        internal bool IsInvalidRow(int row)
        {
            return row < 0 || Rows == null || row >= Rows.Count;
        }

        /// <summary>
        /// Returns whether the column index is outside the columns.
        /// </summary>
        internal bool IsInvalidCol(int col)
        {
            return col < 0 || Cols == null || col >= Cols.Count;
        }

        /// <summary>
        /// Returns whether the cell is outside the grid.
        /// </summary>
        internal bool IsInvalidCell(int row, int col)
        {
            return IsInvalidRow(row) || IsInvalidCol(col);
        }

        /// <summary>
        /// Returns whether the cell is inside the grid and its row and column are visible.
        /// </summary>
        internal bool IsCellVisible(int row, int col)
        {
            if (IsInvalidCell(row, col)) return false;
            return Rows[row].IsVisible && Cols[col].IsVisible;
        }

        /// <summary>
        /// Returns whether the cell is a fixed cell.
        /// </summary>
        internal bool IsFixed(int row, int col)
        {
            return (row >= 0 && row < Rows.Fixed) || (col >= 0 && col < Cols.Fixed);
        }
        #endregion

        #region Read-only state
        /// <summary>
        /// Gets or sets whether the structure (row and column counts) may not be changed, as
        /// while the grid is bound to a list that does not allow it.
        /// </summary>
        internal bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; }
        }

        /// <summary>
        /// Throws when the structure of the grid may not be changed.
        /// </summary>
        internal void CheckReadOnly()
        {
            if (_readOnly)
                throw new InvalidOperationException(RuntimeStrings.Errors.PropIsReadOnly);
        }

        /// <summary>
        /// Finishes a pending edit before the outline structure changes.
        /// </summary>
        internal void FinishPendingEdit()
        {
            if (Grid != null && Grid.IsEditing)
                Grid.FinishEditing();
        }
        #endregion

        #region Tree
        /// <summary>
        /// Rebuilds the outline structure: each node row gets its children again.
        /// </summary>
        internal void EnsureTree()
        {
            if (Rows == null) return;
            _eventsBlocked++;
            try
            {
                Row[] parents = new Row[Math.Max(1, Rows.CurrentMaxLevel + 2)];
                for (int r = Rows.Fixed; r < Rows.Count; r++)
                {
                    Row row = Rows[r];
                    if (!row.IsNode) continue;
                    int level = Math.Max(0, (int)row.level);
                    if (level >= parents.Length)
                        Array.Resize(ref parents, level + 1);
                    Row parent = null;
                    for (int l = level - 1; l >= 0 && parent == null; l--)
                        parent = parents[l];
                    if (parent != null)
                    {
                        if (row.ParentRow != parent)
                            row.MoveUnder(parent);
                    }
                    else if (row.ParentRow != null)
                        row.RemoveFromParent();
                    parents[level] = row;
                    for (int l = level + 1; l < parents.Length; l++)
                        parents[l] = null;
                }
            }
            finally
            {
                _eventsBlocked--;
            }
        }
        #endregion

        #region Grid names
        /// <summary>
        /// Gets the name of the grid control as the designer knows it (or its Name).
        /// </summary>
        internal string GetGridDesignName()
        {
            if (Grid == null) return string.Empty;
            if (Grid.Site != null && !string.IsNullOrEmpty(Grid.Site.Name))
                return Grid.Site.Name;
            return Grid.Name;
        }
        #endregion
    }
}
