using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Xml.Serialization;
using C1.Framework;
using C1.Win.FlexGrid.Util.BaseControls;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Defines the properties for displaying hierarchical data in a FlexGrid.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public partial class GridTree : IDisposable
    {
        #region ** fields:

        private bool _disposed;
        internal GridContext grid;

        internal bool collapseCancelled;

        private const int c_defaultIndent = 13;
        private int _indent = c_defaultIndent;
        internal int treeColumn = NoColumn;

        internal Size _imgSize = new Size(0, 0);
        // painting the grey line
        internal Brush lineBrush;
        internal DashStyle lineDashStyle = DashStyle.Dot;
        internal Color outlineColor = Color.DarkGray;
        private TreeStyleFlags _style = TreeStyleFlags.Simple;
        private bool _handleInvisibleChildren;

        // column indexes must be >= 0, -1 means disabled
        internal const int NoColumn = -1;

        #endregion ** fields

        #region ** ctor

        internal GridTree(GridContext g)
        {
            grid = g;

            _indent = c_defaultIndent;
            treeColumn = NoColumn;
            lineDashStyle = DashStyle.Dot;
            outlineColor = Color.DarkGray;
            _imgSize = new Size(0, 0);
            _style = TreeStyleFlags.Simple;

            // Measures the glyphs and creates the line brush without requesting a repaint.
            this.Update(false);
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the <see cref="GridTree"/> is reclaimed by garbage collection.
        /// </summary>
        ~GridTree()
        {
            // Passes false so that the brush is not disposed from the finalizer.
            this.Dispose(false);
        }

        #endregion ** ctor

        #region ** IDisposable
        /// <summary>
        /// Releases all resources used by the <see cref="GridTree"/> object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            // this object will be cleaned up by the Dispose method
            // therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources allocated by the <see cref="GridTree"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources </param>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (this._disposed)
            {
                return;
            }

            if (disposing)
            {
                if (lineBrush != null)
                    lineBrush.Dispose();

            }

            // Note disposing has been done.
            _disposed = true;
        }
        #endregion ** IDisposable

        #region ** object model

        /// <summary>
        /// Clears the grid tree.
        /// All nodes are removed.
        /// </summary>
        public void Clear()
        {
            // The grid gets a fresh tree with default settings. This instance is no longer the one
            // the grid uses, so later changes made through it do not reach the grid.
            grid.Tree = new GridTree(grid);
            grid.OnGridChanged(GridChangedTypeEnum.GridChanged);
        }

        #region visible if tree displayed
        internal bool HasColumn
        {
            get
            {
                // Any index of 0 or more counts as a tree column.
                return Column > NoColumn;
            }
        }

        /// <summary>
        /// Gets or sets the color of the lines in the outline tree.
        /// </summary>
        [
        C1Description("T.LineColor", "Gets or sets the color of the lines in the outline tree."),
        DefaultValue(typeof(Color), "DarkGray")
        ]
        public Color LineColor
        {
            get
            {
                return outlineColor;
            }
            set
            {
                if (outlineColor == value)
                    return;
                outlineColor = value;
                Update(true);
            }
        }

        /// <summary>
        /// Gets or sets the line style used to draw the outline tree.
        /// </summary>
        [
        C1Description("T.LineStyle", "Gets or sets the line style used to draw the outline tree."),
        DefaultValue(DashStyle.Dot)
        ]
        public DashStyle LineStyle
        {
            get
            {
                return lineDashStyle;
            }
            set
            {
                if (lineDashStyle == value)
                    return;
                lineDashStyle = value;
                Update(true);
            }
        }

        /// <summary>
        /// Gets or sets the style of the outline tree.
        /// </summary>
        [
        C1Description("T.Style", "Gets or sets the style of the outline tree."),
        DefaultValue(TreeStyleFlags.Simple)
        ]
        public TreeStyleFlags Style
        {
            get
            {
                return _style;
            }
            set
            {
                if (_style == value)
                    return;
                _style = value;
                Update(true);
            }
        }

        /// <summary>
        /// Gets or sets the index of the column where the outline tree is displayed.
        /// </summary>
        [
        C1Description("T.Column", "Gets or sets the index of the column where the outline tree is displayed."),
        DefaultValue(NoColumn)
        ]
        public int Column
        {
            get
            {
                return treeColumn;
            }
            set
            {
                if (treeColumn == value)
                    return;

                // A valid tree column forces grid._noTreeColumn off; setting NoColumn leaves that flag
                // unchanged.
                if ((value > NoColumn) && grid._noTreeColumn)
                    grid._noTreeColumn = false;

                treeColumn = value;
                Update(true);
            }
        }

        /// <summary>
        /// Gets or sets the indentation, in pixels, of each tree level.
        /// </summary>
        [
        C1Description("T.Indent", "Gets or sets the indentation, in pixels, of each tree level."),
        DefaultValue(c_defaultIndent)
        ]
        public int Indent
        {
            get
            {
                return _indent;
            }
            set
            {
                // No equality check here. Update raises the value to at least the symbol width, so
                // 5 with 9-pixel symbols reads back as 9.
                _indent = value;
                Update(true);
            }
        }

        /// <summary>
        /// Gets style of FlexGrid.Tree checkboxes
        /// </summary>
        [
        C1Description("Tree.IconsStyle", "Gets style of FlexGrid.Tree checkboxes."),
        DefaultValue(IconsStyle.Default),
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public IconsStyle IconsStyle { get; internal set; }

        /// <summary>
        /// Gets or sets the image displayed next to collapsed nodes.
        /// </summary>
        [
        C1Description("T.NodeImageCollapsed", "Gets or sets the image displayed next to collapsed nodes."),
        DefaultValue(null)
        ]
        public C1Icon NodeImageCollapsed
        {
            get
            {
                return grid.Glyphs.GetCustomIcon(GlyphEnum.Collapsed);
            }
            set
            {
                // Update measures the new glyph again, which can also widen Indent.
                grid.Glyphs.SetIcon(GlyphEnum.Collapsed, value, IconsStyle);
                this.Update(true);
            }
        }

        /// <summary>
        /// Gets or sets the image displayed next to expanded nodes.
        /// </summary>
        [
        C1Description("T.NodeImageExpanded", "Gets or sets the image displayed next to expanded nodes."),
        DefaultValue(null)
        ]
        public C1Icon NodeImageExpanded
        {
            get
            {
                return grid.Glyphs.GetCustomIcon(GlyphEnum.Expanded);
            }
            set
            {
                grid.Glyphs.SetIcon(GlyphEnum.Expanded, value, IconsStyle);
                this.Update(true);
            }
        }

        /// <summary>
        /// If True then the collapse/expand button will not be displayed if all children of node are invisible.
        /// </summary>
        [
        C1Description("T.HandleInvisibleChildren", "If True then the collapse/expand button will not be displayed if all children of node are invisible."),
        DefaultValue(false)
        ]
        public bool HandleInvisibleChildren
        {
            get
            {
                return _handleInvisibleChildren;
            }
            set
            {
                if (_handleInvisibleChildren != value)
                {
                    _handleInvisibleChildren = value;
                    // Only repaints; the flag is read when drawing.
                    grid.Grid.Invalidate();
                }
            }
        }

        /// <summary>
        /// Collapses or expands all outline levels up to the specified level.
        /// </summary>
        /// <param name="level">
        /// Non-negative integer, starting at level zero. If <paramref name="level"/> 
        /// is -1, the entire tree will be expanded; if <paramref name="level"/> 
        /// is greater than or equal to <see cref="MaximumLevel"/> the entire
        /// tree will be collapsed.
        /// </param>
        public void Show(int level)
        {
            if (level < 0)
            {
                // No node has level int.MaxValue, so every node ends up expanded.
                level = int.MaxValue;
            }

            grid.OnGridChanged(GridChangedTypeEnum.BeforeCollapse, -1, -1);
            // The flag is read after the BeforeCollapse notification, so anything that sets it
            // while that notification runs cancels the whole call, and AfterCollapse is then not
            // raised.
            if (grid.Tree.collapseCancelled)
                return;

            try
            {
                // Every increment is undone in the finally block, so an exception never leaves
                // _eventsBlocked raised.
                grid._eventsBlocked++;

                RowCollection rows = grid.Rows;
                rows.Update();
                for (int r = rows.Fixed; r < rows.Count; r++)
                {
                    Row row = rows[r];
                    if (row.IsNode)
                    {
                        int nlvl = row.level;
                        // Nodes up to the given level are expanded, and nodes at that level are
                        // collapsed. Deeper nodes keep their state: with level 1, level-0 nodes
                        // expand, level-1 nodes collapse and level-2 nodes are left untouched.
                        if (nlvl >= 0 && nlvl <= level)
                        {
                            // The flag is cleared only for the single Collapsed assignment and is
                            // restored right after it.
                            rows.AutoInvalidate = false;
                            row.Node.Collapsed = (row.IsNode && nlvl == level);
                            rows.AutoInvalidate = true;
                        }
                    }
                }
            }
            finally
            {
                grid._eventsBlocked--;
            }
            grid.OnGridChanged(GridChangedTypeEnum.AfterCollapse, -1, -1);
        }

        /// <summary>
        /// Gets the maximum tree level in the Grid.
        /// </summary>
        [Browsable(false)]
        public int MaximumLevel
        {
            get
            {
                return grid.Rows.CurrentMaxLevel;
            }
        }

        /// <summary>
        /// Sorts the tree, starting at the specified level.
        /// </summary>
        /// <param name="level">The first tree level to sort.</param>
        /// <param name="order">Sort direction, either <see cref="SortFlags.Ascending"/> or <see cref="SortFlags.Descending"/>.</param>
        /// <param name="col1">The index of the first column to sort.</param>
        /// <param name="col2">The index of the second column to sort.</param>
        public void Sort(int level, SortFlags order, int col1, int col2)
        {
            Sort(level, null, order, col1, col2);
        }

        /// <summary>
        /// Sorts the tree, starting at a specified level, using a specified comparer.
        /// </summary>
        /// <param name="level">The first tree level to sort.</param>
        /// <param name="comparer">A custom comparer used to sort the tree.</param>
        public void Sort(int level, IComparer comparer)
        {
            // A null comparer leaves the order unchanged.
            if (comparer != null)
                Sort(level, comparer, SortFlags.None, -1, -1);
        }

        void Sort(int level, IComparer comparer, SortFlags order, int col1, int col2)
        {
            try
            {
                grid._eventsBlocked++;

                RowCollection rows = grid.Rows;
                for (int r = rows.Fixed; r < rows.Count; r++)
                {
                    Row row = rows[r];

                    // Only nodes whose level equals the given level are handled here.
                    if (row.IsNode && row.level == level)
                    {
                        Node node = row.Node;

                        if (comparer != null)
                        {
                            Node.SortSiblingRows(node, comparer);
                        }
                        else
                        {
                            Node.SortSiblingRange(node, order, col1, col2);
                        }

                        // move to the last child node
                        node = node.GetNode(NodeTypeEnum.LastSibling);

                        // move to the end of this children
                        CellRange rg = node.GetCellRange();
                        // Jumps past the whole range of the last sibling, so each sibling group is
                        // sorted once; the loop increment then moves to the next row. Math.Max
                        // covers ranges whose start row is after the end row.
                        r = Math.Max(rg.StartRow, rg.EndRow);
                    }
                }

            }
            finally
            {
                grid._eventsBlocked--;
            }
        }

        #endregion

        #endregion

        #region ** internal
        internal bool HasStyle(TreeStyleFlags type)
        {
            return (_style & type) != 0;
        }

        internal void Update(bool notify)
        {
            CellStyle s = grid?.Styles?.Normal;
            Image cImg = grid.Glyphs.GetIconImage(GlyphEnum.Collapsed, s, IconsStyle);
            Image eImg = grid.Glyphs.GetIconImage(GlyphEnum.Expanded, s, IconsStyle);
            // The symbol size changes only when both glyphs exist; otherwise the last size is
            // kept, which is 0 x 0 until then.
            if (cImg != null && eImg != null)
            {
                _imgSize.Width = Math.Max(cImg.Width, eImg.Width);
                _imgSize.Height = Math.Max(cImg.Height, eImg.Height);
            }

            // indentation must at least be _imgSize.Width
            if (_indent < _imgSize.Width)
                _indent = _imgSize.Width;

            // The brush is rebuilt on every Update, and the previous one is disposed first.
            if (lineBrush != null)
                lineBrush.Dispose();
            // Lines are drawn by filling one-pixel rectangles rather than with a pen, so the dash
            // style only chooses a hatch pattern. Solid and any unlisted style get a solid brush.
            switch (lineDashStyle)
            {
                case DashStyle.Dash:
                    lineBrush = new HatchBrush(HatchStyle.DarkUpwardDiagonal, outlineColor, Color.Transparent);
                    break;
                case DashStyle.DashDot:
                    lineBrush = new HatchBrush(HatchStyle.DiagonalCross, outlineColor, Color.Transparent);
                    break;
                case DashStyle.DashDotDot:
                    lineBrush = new HatchBrush(HatchStyle.DashedUpwardDiagonal, outlineColor, Color.Transparent);
                    break;
                case DashStyle.Dot:
                    lineBrush = new HatchBrush(HatchStyle.Percent50, outlineColor, Color.Transparent);
                    break;
                default:
                    lineBrush = new SolidBrush(outlineColor);
                    break;
            }

            if (notify)
                grid.OnGridChanged(GridChangedTypeEnum.RepaintGrid);
        }

        internal void SetRowNodeState(Row row, bool check)
        {
            if (row.IsNode == check)
                return;

            if (check)
            {
                row.SetFlag(RowFlags.Node, true);
                // Children are moved under the row only when the row is not the last one.
                if (grid.Rows.Count > 1 && row.Index < grid.Rows.Count - 1)
                {
                    foreach (Node node in row.Node.Nodes)
                        node.Row.MoveUnder(row);
                }

                // A row that becomes a node is shown unless its parent is collapsed.
                if (!row.Visible)
                {
                    Node p = row.Node.Parent;
                    if (p == null || p.Expanded)
                        row.Visible = true;
                }
            }
            else
            {
                row.RemoveAllChildren();
                row.RemoveFromParent();
                // The node flag is cleared only after the detail control is created and the row is
                // removed from its parent.
                row.SetFlag(RowFlags.Node, false);
            }

            // Show and Sort raise _eventsBlocked around their loops, so refreshing the row
            // collection and repainting are skipped per row while they run.
            if (grid._eventsBlocked <= 0)
            {
                row.parentCollection.Invalidate();
                grid.OnGridChanged(GridChangedTypeEnum.RepaintGrid);
            }
        }

        // get node corresponding to specified row
        internal Node GetNodeForRow(Row row)
        {
            if (row.IsNode)
                return new Node(row);

            RowCollection rows = grid.Rows;
            if (grid._subtotalPosition == SubtotalPositionEnum.AboveData)
            {
                // nodes are above their data: search upwards
                for (int r = row.Index; r >= 0; r--)
                {
                    if (rows[r].IsNode)
                        return new Node(rows[r]);
                }
            }
            else
            {
                // nodes are below their data: search downwards
                for (int r = row.Index; r < rows.Count; r++)
                {
                    if (rows[r].IsNode)
                        return new Node(rows[r]);
                }
            }
            return null;
        }

        // get the collapsed/expanded icon for the node at the specified row
        internal Image GetNodeIcon(int index)
        {
            Row row = grid.Rows[index];
            if (!row.IsNode)
                return null; // only nodes display an icon

            Row adjacentRow = null;
            bool above = grid._subtotalPosition == SubtotalPositionEnum.AboveData;

            // With nodes above their data the children follow the node, otherwise they precede it.
            // A node at the edge of the rows has no children and gets no icon.
            if (above && index < grid.Rows.Count - 1)
                adjacentRow = grid.Rows[index + 1];

            // Index must be past the fixed rows, so a fixed row is never taken as a child.
            if (!above && index > grid.Rows.Fixed)
                adjacentRow = grid.Rows[index - 1];

            if (adjacentRow == null)
                return null; // no next/prev row

            // check if node is a parent/ancestor
            if (adjacentRow.IsNode && adjacentRow.level <= row.level)
                return null;

            // A merged child row gives no icon.
            if (adjacentRow.IsMerged)
                return null;

            // RowFlags.Collapsed selects the collapsed glyph; any other row gets the expanded one.
            GlyphEnum gly = (grid.Rows[index].flags & RowFlags.Collapsed) != 0 ? GlyphEnum.Collapsed : GlyphEnum.Expanded;

            CellStyle s = grid.Grid.GetCellStyleDisplay(index, treeColumn);
            return grid.Glyphs.GetIconImage(gly, s, IconsStyle);
        }

        internal bool HasSymbol(int r, int c)
        {
            return !GetSymbolCellRect(r, c).IsEmpty;
        }

        internal Rectangle GetSymbolCellRect(int r, int c)
        {
            C1FlexGridBase g = grid.Grid;
            // Zero width covers a different column, the None style and an absence of levels.
            if (GetTreeWidth(c) == 0)
                return Rectangle.Empty;

            RowCollection rows = g.Rows;
            if (rows == null)
                return Rectangle.Empty;

            if (r < 0 || rows.Count <= r)
                return Rectangle.Empty;

            Row row = rows[r];
            if (row == null || row.IsMerged)
                return Rectangle.Empty;

            if (!HasStyle(TreeStyleFlags.Symbols))
                return Rectangle.Empty;

            if (!row.IsNode)
                return Rectangle.Empty;

            Node node = row.Node;

            Rectangle cr = g.GetCellRectDisplay(r, c);

            cr = GetSymbolRect(cr, node.Level, g.IsRightToLeftLayout);

            return cr;
        }

        internal Rectangle GetLevelRect(Rectangle rc, int level, bool rtl)
        {
            if (level < 0)
                return Rectangle.Empty;

            // With Indent 13, level 2 and a cell at X 100 and width 200, the slot starts at 126,
            // or at 300 - 39 = 261 in right-to-left layout. The slot is always one indent wide.
            if (rtl)
                rc.X = rc.Right - _indent * (level + 1);
            else
                rc.X += level * _indent;
            rc.Width = _indent;
            return rc;
        }

        /// <summary>
        /// Gets the rectangle where the tree symbol of the given level is drawn within a cell.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Rectangle GetSymbolRect(Rectangle rc, int level, bool rtl)
        {
            if (level < 0)
                return Rectangle.Empty;

            // Horizontal center of the level's slot. With Indent 13, level 1 and rc.X 100 the
            // center is 100 + 13 + 6 = 119, so a 9-pixel symbol starts at 115.
            int x = rtl ? rc.Right - level * _indent - _indent / 2 : rc.X + level * _indent + _indent / 2;
            Rectangle r = new Rectangle(x - _imgSize.Width / 2, rc.Y + (rc.Height - _imgSize.Height) / 2, _imgSize.Width, _imgSize.Height);
            // Clipped to the cell, so the result is empty when the level falls outside it.
            r.Intersect(rc);
            return r;
        }

        #region Draw /Painting
        internal int GetTreeWidth(int c)
        {
            if (Column != c)
                return 0;
            if (Style == TreeStyleFlags.None)
                return 0;

            int maxLevel = MaximumLevel;
            if (maxLevel < 0)
                return 0;

            // each level occupies a fixed amount of space
            return Indent * (maxLevel + 1);
        }

        internal int GetIndentWidth(int r, int c)
        {
            if (Column != c)
                return 0;

            if (grid == null)
                return 0;

            RowCollection rows = grid.Rows;
            if (rows == null)
                return 0;

            // range check (also, optional children may not be added)
            if (r < rows.Fixed || r >= rows.Count)
                return 0;

            if (Style == TreeStyleFlags.None)
                return 0;

            Row row = rows[r];
            Node node = row?.Node;
            if (node == null || node.Level < 0)
                return 0;

            if (row.IsMerged)
                return 0;

            // the column must be wide enough to draw tree nodes..
            return (node.Level + 1) * Indent;
        }

        internal void DrawTree(C1FlexGridBase g, Graphics dc, Rectangle rc, Node node, int r, DrawColorMode colorMode = DrawColorMode.Color)
        {
            if (rc.Height == 0 || rc.Width == 0)
            {
                return; // nothing to draw
            }

            // Rows without a node use level -1, which gives an empty symbol rectangle.
            int level = node != null ? node.Level : -1;

            Rectangle rcs = GetSymbolRect(rc, level, g.IsRightToLeftLayout);

            // with HandleInvisibleChildren set, nodes without visible children get no branch and no symbol
            bool drawBranch = !_handleInvisibleChildren || node == null || node.HasVisibleChildren;

            if (HasStyle(TreeStyleFlags.Lines))
            {
                RowCollection rows = grid.Rows;
                bool isNode = rows[r].IsNode;
                bool isCollapsed = isNode && rows[r].Node.Collapsed;
                bool isFirstLevel = level <= 0;
                bool showLeaf = HasStyle(TreeStyleFlags.Leaf);
                bool beforeData = grid._subtotalPosition == SubtotalPositionEnum.AboveData;
                if (r < g.Rows.Fixed || rows[r].IsMerged)
                    showLeaf = false;

                // Bit 2 alone counts as a visible child, while bit 1 counts only when leaf lines
                // are shown.
                int hasChildren = g.CheckNodeChildren(r, Column, level);
                bool hasVisibleChild = (hasChildren & 2) != 0 || (showLeaf && (hasChildren & 1) != 0);

                Point midl = new Point(rcs.X + rcs.Width / 2, rcs.Y + rcs.Height / 2);
                // Signed by layout direction, so the same arithmetic steps right in left-to-right
                // layout and left in right-to-left layout. Note that C# integer division truncates
                // toward zero, so -13 / 2 is -6.
                int offset = g.IsRightToLeftLayout ? -_indent : _indent;
                Point tmid = midl;
                Point bmid = new Point(midl.X + offset / 2, midl.Y);

                // draw horizontal line of the node if not first level
                if (isNode && !isFirstLevel)
                {
                    // Steps back one indent to the parent's column. The horizontal line runs from
                    // there to this symbol, and the vertical half runs toward the parent row: up
                    // when nodes are above their data, down otherwise.
                    tmid.X -= offset;
                    DrawLine(dc, rc, tmid.X, tmid.Y, midl.X - tmid.X, 1, colorMode);
                    if (beforeData)
                        DrawLine(dc, rc, tmid.X, rc.Y, 1, tmid.Y - rc.Y, colorMode);
                    else
                        DrawLine(dc, rc, tmid.X, tmid.Y, 1, rc.Bottom - tmid.Y, colorMode);
                }
                else if (!isNode && showLeaf)
                {
                    // Data rows get a short stub of half an indent toward the text.
                    DrawLine(dc, rc, tmid.X, tmid.Y, bmid.X - tmid.X, 1, colorMode);
                }

                if (drawBranch && (isNode | showLeaf))
                {
                    tmid = bmid = midl;
                    // The vertical line reaches the cell edge on the child side only while the
                    // node is expanded and has a visible child. Data rows always connect on the
                    // side of their node.
                    if (beforeData)
                    {
                        if (!isNode) tmid.Y = rc.Y;
                        if (!isCollapsed && hasVisibleChild)
                            bmid.Y = rc.Bottom;
                    }
                    else
                    {
                        if (!isNode) bmid.Y = rc.Bottom;
                        if (!isCollapsed && hasVisibleChild)
                            tmid.Y = rc.Y;
                    }

                    DrawLine(dc, rc, tmid.X, tmid.Y, 1, bmid.Y - tmid.Y, colorMode);
                }

                // draw upper level vertical lines.. 
                int n0 = 10000;	// last drawn level
                if (beforeData) // nodes above grouped data
                {
                    for (int rr = (r + 1); rr < rows.Count; rr++)
                    {
                        if (rows[rr].IsNode)
                        {
                            int nlvl = rows[rr].level;
                            // do not draw root-level subtotal lines
                            if (nlvl <= 0)
                                break;

                            // Data rows draw columns up to one level deeper than their node, while
                            // node rows draw only their own level and shallower ones.
                            if (nlvl < n0 && nlvl <= level + 1)
                            {
                                if (!isNode || nlvl <= level)
                                {
                                    // For an odd Indent the start shifts one pixel outward so that
                                    // these lines meet the symbol centers. With Indent 13, left to
                                    // right, rc.X 100 and nlvl 2: startX 99, xx = 99 + 26 - 6 =
                                    // 119, the same x as the center of a 9-pixel symbol at level 1
                                    // (115 + 4).
                                    int roundOff = (_indent % 2) != 0 ? 1 : 0;
                                    int startX = g.IsRightToLeftLayout ? rc.Right + roundOff : rc.X - roundOff;
                                    int xx = startX + nlvl * offset - offset / 2;
                                    // The scan stops once a line would fall outside the cell.
                                    if (xx < rc.X || xx > rc.Right)
                                        break;
                                    DrawLine(dc, rc, xx, rc.Y, 1, rc.Height, colorMode);

                                    n0 = nlvl;
                                }
                            }
                        }
                    }
                }
                else            // nodes below grouped data
                {
                    for (int rr = (r - 1); rr >= rows.Fixed; rr--)
                    {
                        if (rows[rr].IsNode)
                        {
                            int nlvl = rows[rr].level;
                            // do not draw root-level subtotal lines
                            if (nlvl <= 0)
                                break;

                            if (nlvl < n0 && nlvl <= level + 1)
                            {
                                if (!isNode || nlvl <= level)
                                {
                                    // include tree symbol width compensation for sub-total levels when spacing tree lines
                                    int roundOff = (_indent % 2) != 0 ? 1 : 0;
                                    int startX = g.IsRightToLeftLayout ? rc.Right + roundOff : rc.X - roundOff;
                                    int xx = startX + nlvl * offset - offset / 2;
                                    if (xx < rc.X || xx > rc.Right)
                                        break;

                                    DrawLine(dc, rc, xx, rc.Y, 1, rc.Height, colorMode);

                                    n0 = nlvl;
                                }
                            }
                        }
                    }
                }
            }

            if (drawBranch && HasStyle(TreeStyleFlags.Symbols))
            {
                // draw outline symbol
                Image icon = GetNodeIcon(r);
                if (icon != null)
                    GridContext.DefaultStyle.DrawImageOnly(dc, rcs, icon, colorMode, null);
            }
        }

        private void DrawLine(Graphics dc, Rectangle rc, int x, int y, int width, int height, DrawColorMode colorMode = DrawColorMode.Color)
        {
            // A negative width, as produced in right-to-left layout, becomes a rectangle that
            // extends left from x.
            if (width < 0)
            {
                width = -width;
                x -= width;
            }

            Rectangle rcs = new Rectangle(x, y, width, height);
            // Every line is clipped to the cell being painted.
            rcs.Intersect(rc);
            if (colorMode == DrawColorMode.Grayscale)
            {
                // A grayscale copy of the brush is created and disposed for each line.
                using (var brush = ImagePainter.ToGrayscale(lineBrush))
                    dc.FillRectangle(brush, rcs);
            }
            else
                dc.FillRectangle(lineBrush, rcs);
        }
        #endregion

        internal int NavigateTree(int r, MoveCursorEnum mov)
        {
            if (grid.IsInvalidCol(Column) || !HasStyle(TreeStyleFlags.Symbols))
                return r;

            if (!grid.Rows[r].IsNode)
                return r;

            Node node = grid.Rows[r].Node;
            if (node.Level < 0)
                return r;

            if (mov == MoveCursorEnum.CellLeft)
            {
                if (!node.Collapsed)
                {
                    node.Collapsed = true;
                    // Collapsed is read again because the assignment may not take effect. When it
                    // does, the cursor stays on this row. Otherwise it moves to the parent, but
                    // only if the parent row is visible.
                    if (node.Collapsed)
                        return r;
                }
                node = node.GetNode(NodeTypeEnum.Parent);
                if (node != null && node.Row.IsVisible)
                    r = node.Row.Index;
                return r;
            }

            if (mov == MoveCursorEnum.CellRight)
            {
                if (node.Collapsed)
                {
                    node.Collapsed = false;
                    // Mirror of the left move: expand first, and only move to the first visible
                    // child when the node was already expanded or could not be expanded.
                    if (!node.Collapsed)
                        return r;
                }
                node = node.GetNode(NodeTypeEnum.FirstVisibleChild);
                if (node != null && node.Row.IsVisible)
                    r = node.Row.Index;
                return r;
            }

            return r;
        }
        #endregion
    }
}
