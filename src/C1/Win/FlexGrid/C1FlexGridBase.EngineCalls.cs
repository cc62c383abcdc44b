using System;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Text;

using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using Debug = System.Diagnostics.Debug;
using Image = System.Drawing.Image;
using System.Drawing.Imaging;
using System.ComponentModel.Design;
using System.Linq;
using C1.Util;
using C1.Win.FlexGrid.Sparklines;
using System.Runtime.InteropServices;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Base class for <see cref="C1FlexGrid"/>.
	/// </summary>
    public abstract partial class C1FlexGridBase : C1.Win.FlexGrid.Util.BaseControls.ScrollableControl, MultiRow.IFlexGridMultiRow, IGridHost, C1.Win.CoditionalFormatting.IFormattableView, IFlexDataGrid, ISupportInitialize
    {
        #region ** ... the part that passes calls to the engine

        #region ** Sort

        /// <summary>
        /// Gets or sets an XML string containing the current sorting state.
        /// </summary>
        [C1Description("SortDefinition", "Gets or sets an XML string containing the current sorting state.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [C1Category("Behavior")]
        public string SortDefinition
        {
            get
            {
                return BuildSortDefinition();
            }
            set
            {
                ApplySortDefinition(value);
            }
        }
        // get
        private string BuildSortDefinition()
        {
            /*
			<ColumnsSort>
			   <ColumnSort ColumnIndex="columnIndex" ColumnName="columnName" Sort="sort"/>
			</ColumnsSort>
			*/
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Encoding = System.Text.Encoding.UTF8;
            // Entitizing new lines keeps line breaks in column names intact when the string is
            // read back.
            xmlWriterSettings.NewLineHandling = NewLineHandling.Entitize;
            // The result is an XML fragment stored in a string, so no declaration is written.
            xmlWriterSettings.OmitXmlDeclaration = true;

            using (XmlWriter w = XmlWriter.Create(sb, xmlWriterSettings))
            {
                if (engine != null)
                {                    
                    var lst = engine.SortedColumns;
                    // With no sorted-column list the output stays empty, which the setter treats
                    // as "no sorting".
                    if (lst != null)
                    {
                        w.WriteStartElement("ColumnsSort");
                        foreach (C1.Win.FlexGrid.Column col in lst)
                        {
                            // Columns in the sorted list whose Sort is None are skipped, so the
                            // XML lists only columns that actually sort.
                            if (col.Sort != SortFlags.None)
                            {
                                w.WriteStartElement("ColumnSort");
                                // The index is written relative to the first non-fixed column so
                                // the definition still means the same data column if the number of
                                // fixed columns differs when it is applied.
                                int i = col.Index - Cols.Fixed;
                                w.WriteAttributeString("ColumnIndex", i.ToString());
                                if (!string.IsNullOrEmpty(col.Name))
                                {
                                    w.WriteAttributeString("ColumnName", col.Name);
                                }
                                w.WriteAttributeString("Sort", col.Sort.ToString());
                                w.WriteEndElement();
                            }
                        }
                        w.WriteEndElement();
                    }
                }
            }

            return sb.ToString();
        }
        // set
        private void ApplySortDefinition(string ss)
        {
            ColumnCollection cols = Cols;
            if (cols != null)
            {
                // Every column is reset first, so columns absent from the XML end up unsorted
                // instead of keeping an earlier sort.
                foreach (object col in cols)
                {
                    ((C1.Win.FlexGrid.Column)col).Sort = SortFlags.None;
                }
            }

            // An empty definition clears all sorting: with every column at SortFlags.None, sorting
            // by UseColSort applies no sort keys.
            if (string.IsNullOrEmpty(ss))
            {
                Sort(SortFlags.UseColSort, cols.Fixed, cols.Count - 1);
                return;
            }

            if (cols != null)
            {
                XmlReader xr = XmlReader.Create(new StringReader(ss));

                while (xr.Read())
                {
                    if (xr.NodeType == XmlNodeType.Element && xr.Name == "ColumnSort")
                    {
                        string colName = xr.GetAttribute("ColumnName");

                        int iCol = -1;
                        string cIndex = xr.GetAttribute("ColumnIndex");
                        if (cIndex != null)
                        {
                            // The stored index is relative to the first non-fixed column, so the
                            // fixed count is added back; with 1 fixed column, ColumnIndex="2"
                            // addresses Cols[3].
                            iCol = Convert.ToInt32(cIndex) + cols.Fixed;
                        }

                        SortFlags sortFlags = SortFlags.None;
                        string ss1 = xr.GetAttribute("Sort");
                        if (ss1 != null)
                        {
                            // Enum.Parse throws on a value that is not a SortFlags name; combined
                            // flags written by ToString as "A, B" parse back to the same value.
                            sortFlags = (SortFlags)Enum.Parse(typeof(SortFlags), ss1);
                        }

                        if (iCol >= 0)
                        {
                            var col = cols[iCol];
                            // When a name was saved, the flags are applied only if the column at
                            // that index still has that name; a reordered or renamed column keeps
                            // SortFlags.None. SortMultiColumn still runs for the index either way.
                            if (colName != null)
                            {
                                if (col.Name == colName)
                                {
                                    col.Sort = sortFlags;
                                }
                            }
                            else
                            {
                                col.Sort = sortFlags;
                            }
                            SortMultiColumn(iCol);                            
                        }
                    }
                }
                // only sorted at the end
                Sort(SortFlags.UseColSort, Rows.Fixed, Rows.Count - 1, columnList.Select(x => x.Index), true);
            }
        }
        #endregion

        #region ** Selection

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual CellRange Selection
        {
            get
            {
                if (SelectionManager != null)
                {
                    CellRange cr = SelectionManager.GetCurrentRange();
                    cr.Normalize();
                    return cr;
                }
                else return new CellRange(null,-1,-1);
            }
        }
        [C1Description("CursorCell", "Gets the anchor point of the selection (Row, Col).")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual CellRange CursorCell
        {
            get
            {
                CellRange cr = SelectionManager.GetCurrentRange();
                cr.EndRow = cr.StartRow;
                cr.EndCol = cr.StartCol;
                return cr;
            }
        }

        #endregion

        #region ** Scroll position

        public virtual void ShowCell(int row, int col)
        {
            ScrollToCell(row, col, true, true);
        }

        internal void ScrollToCell(int row, int col, bool showHorz, bool showVert)
        {
            // make sure everything is up to date
            if (!Visible || UpdateDepth > 0)
                UpdateScrollSize();

            // get visible area rect and cell bounds rect
            Rectangle rView = ScrollableRectangle;
            Rectangle rCell = GetCellRectDisplay(row, col);

            // are we done?
            if (rView.Contains(rCell))
                return;

            // scroll
            Rectangle rGrid = ClientRectangle;
            var firstScrollableRow = Rows.Fixed + Rows.Frozen;
            var firstScrollableCol = Cols.Fixed + Cols.Frozen;

            // r keeps the original bounds; the scroll offset is the difference between it and the
            // adjusted rr.
            Rectangle r = rCell;    // save original scroll
            Rectangle rr = rCell;
            // Fixed and frozen columns never scroll, so only scrollable columns change the
            // horizontal position.
            if (col >= firstScrollableCol)
            {
                if(RightToLeft == System.Windows.Forms.RightToLeft.Yes)
                {
                    // make sure the column is entirely inside the visible area
                    int min = rGrid.X;
                    if (rr.X < min) rr.X = min;
                    // In right-to-left layout the scrollable area ends where the fixed and frozen
                    // columns begin, so their width is taken off the right edge.
                    int max = rGrid.Right - Cols[firstScrollableCol].Left;
                    if (rr.Right > max)
                        rr.X = max - rr.Width;
                }
                else
                {
                    // make sure the column is entirely inside the visible area
                    int max = rGrid.Right;
                    if (rr.Right > max)
                        rr.X = max - rr.Width;
                    // When transposed, rows lie across the screen, so the left limit of the
                    // scrollable area comes from the first scrollable row.
                    int min = Transposed ? Rows[firstScrollableRow].Top : Cols[firstScrollableCol].Left;
                    if (rr.X < min)
                        rr.X = min;
                }
            }
            // Fixed and frozen rows never scroll, so only scrollable rows change the vertical
            // position.
            if (row >= firstScrollableRow)
            {
                // make sure the row is entirely inside the visible area
                if (rr.Bottom > rView.Bottom)
                    rr.Y -= rr.Bottom - rView.Bottom;
                
                // if the rectangle is still outside the visible area, align with top
                int min = Transposed ? Cols[firstScrollableCol].Left : Rows[firstScrollableRow].Top;
                if (rr.Y < min)
                    rr.Y = min;
            }

            // do the scroll if necessary
            if (rr.X != r.X || rr.Y != r.Y)
            {
                Point ptScr = ScrollPosition;
                // In right-to-left layout the horizontal offset is reversed, because the scroll
                // position grows in the opposite direction to screen X.
                int left = IsRightToLeftLayout ? r.X - rr.X : rr.X - r.X;
                // With fixed footers, a footer row is not scrolled vertically; only the horizontal
                // offset is applied.
                int top = Footers.Fixed && row >= 0 && Rows[row].IsMerged ? 0 : rr.Y - r.Y;
                ptScr.Offset(left, top);

                // Only the requested axes change; the other keeps its current scroll position.
                if (showHorz && showVert)
                    ScrollPosition = ptScr;
                else if (showHorz)
                    ScrollPosition = new Point(ptScr.X, ScrollPosition.Y);
                else if (showVert)
                    ScrollPosition = new Point(ScrollPosition.X, ptScr.Y);
            }
        }

        #endregion

        #region ** Invalidation and painting

        public void Invalidate() 
        {
            if (UpdateDepth <= 0)
                base.Invalidate();
        }
        public void Invalidate(int row, int col)
        {
            Invalidate(new CellRange(engine, row, col));
        }
        public void Invalidate(int topRow, int leftCol, int bottomRow, int rightCol)
        {
            Invalidate(new CellRange(engine, topRow, leftCol, bottomRow, rightCol));
        }
        internal void InvalidatePoint(Point cell)
        {
            Invalidate(new CellRange(engine, cell.Y, cell.X));
        }

        public virtual void Invalidate(CellRange rg)
        {
            // While updates are suspended nothing is repainted; EndUpdate refreshes the layout
            // when the last level ends.
            if (UpdateDepth > 0)
            {
                return;
            }

            // A negative column with a valid row means the whole row, so it spans every column; a
            // negative row with a valid column likewise means the whole column.
            if (rg.StartCol < 0 && rg.StartRow > -1)
            {
                rg.StartCol = 0;
                rg.EndCol = Cols.Count - 1;
            }

            if (rg.StartRow < 0 && rg.StartCol > -1)
            {
                rg.StartRow = 0;
                rg.EndRow = Rows.Count - 1;
            }

            // The footer area is repainted on every call, even when the range turns out to be off
            // screen.
            if (Footers.HasFixedRows)
            {
                base.Invalidate(Footers.GetDisplayRectangle());
            }

            if (!rg.IsValid) 
                return;
            
            rg.Normalize();

            // Ranges that start in scrollable rows or columns are skipped when they lie wholly
            // outside the visible rows or columns; ranges starting in fixed or frozen parts are
            // always repainted.
            if (rg.StartRow > Rows.Fixed + Rows.Frozen)
            {
                if (rg.StartRow > BottomRow || rg.EndRow < TopRow)
                {
                    return;
                }
            }

            if (rg.StartCol > Cols.Fixed + Cols.Frozen)
            {
                if (rg.StartCol > RightCol || rg.EndCol < LeftCol)
                {
                    return;
                }
            }

            // The repaint area is the union of the corner cells' display rectangles, covering the
            // whole range.
            Rectangle rc = GetCellRectDisplay(rg.StartRow, rg.StartCol);
            if (!rg.IsSingleCell)
                rc = Rectangle.Union(rc, GetCellRectDisplay(rg.EndRow, rg.EndCol));
            base.Invalidate(rc);
        }

		protected override void OnClientSizeChanged(EventArgs e)
		{
			// A pending filter change means column visibility may depend on the new size, so
			// columns and scroll size are refreshed before the base handler runs.
			if (Cols.FilterChanged)
			{
                Cols.AllowHiding = true;
				Cols.Update();
				UpdateScrollSize();
			}

			base.OnClientSizeChanged(e);
		}
        #endregion

        #region ** Styles

        [C1Description("Styles", "Style collection."), C1Category("Appearance"),
        RefreshProperties(RefreshProperties.Repaint), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CellStyleCollection Styles
        {
            get
            {
                if (engine != null)
                    return engine.Styles;
                return null;
            }
            set
            {
                if (value == null)
                    return;

                // At run time styles are replaced only while grid changes are being ignored, such
                // as during initialization; otherwise the property acts as read-only.
                if (!ignoreGridChanges && !DesignMode)
				    throw new NotSupportedException(RuntimeStrings.Errors.PropIsReadOnly);

                // set value
                engine.Styles = value;
                engine.Styles.SetGrid(engine);
                // The control's back color follows the Normal style so areas the grid does not
                // paint match the cells.
                base.BackColor = Styles.Normal.BackColor;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), RefreshProperties(RefreshProperties.All), DefaultValue(null)]
        public string StyleInfo
        {
            get
            {
                string strInfo = Styles.BuildString(true);
                // Returning null when the styles match the defaults keeps the designer from
                // serializing an unchanged value (DefaultValue is null).
                return strInfo == defaultStyleString ? null : strInfo;
            }
            set
            {
                // During initialization the string is kept and applied later in EndInit, when the
                // styles can be parsed.
                if (ignoreGridChanges)
                {
                    // store loaded value for later use in ISupportInitialize.EndInit
                    pendingStyleInfo = value;
                }
                else
                {
                    if (value != null)
                    {
                        // Parsing styles can change UseCompatibleTextRendering, so the current
                        // setting is saved and restored afterwards.
                        bool tx = UseCompatibleTextRendering;

                        Styles.Clear();
                        Styles.ParseString(value);
                        // Parsed styles carry no layout state, so the check-box style map is given
                        // the current right-to-left and transposed settings.
                        Styles.CheckStyleMap.IsRightToLeft = IsRightToLeftLayout;
                        Styles.CheckStyleMap.Transposed = Transposed;

                        UseCompatibleTextRendering = tx;

                        // The control font follows the Normal style font, but is set only when
                        // they differ so no extra font change is raised.
                        if (!C1.Win.FlexGrid.Util.Styles.Style.FontsEqual(base.Font, Styles.Normal.Font))
                            base.Font = Styles.Normal.Font;

                        pendingStyleInfo = null;
                    }
                }
            }
        }
        #endregion
        #region ** Behavior
        [C1Description("AutoSearch", "Gets or sets whether the grid should move the cursor searching for entries as the user types.")]
        [C1Category("Behavior")]
        [DefaultValue(AutoSearchEnum.None)]
        public AutoSearchEnum AutoSearch
        {
            get { return behavior.SearchMode; }
            set { behavior.SearchMode = value; }
        }
        [C1Description("AutoSearchDelay", "Gets or sets the delay (in seconds) before the AutoSearch buffer is reset.")]
        [C1Category("Behavior")]
        [DefaultValue(1.0)]
        public double AutoSearchDelay
        {
            get { return behavior.SearchDelay; }
            set { behavior.SearchDelay = value; }
        }
        [C1Description("KeyActionEnter", "Gets or sets the action to be performed when the user presses the ENTER key.")]
        [C1Category("Behavior")]
        [DefaultValue(KeyActionEnum.MoveDown)]
        public KeyActionEnum KeyActionEnter
        {
            get { return behavior.enterKeyAction; }
            set { behavior.enterKeyAction = value; }
        }
        [C1Description("KeyActionTab", "Gets or sets the action to be performed when the user presses the TAB key.")]
        [C1Category("Behavior")]
        [DefaultValue(KeyActionEnum.None)]
        public KeyActionEnum KeyActionTab
        {
            get { return behavior.navigationAction; }
            set { behavior.navigationAction = value; }
        }

        [C1Description("CellButtonImage", "Gets or sets the image to be used in cell buttons.")]
        [C1Category("Appearance")]
        [DefaultValue(null)]
        public virtual Image CellButtonImage
        {
            get { return engine.CellButtonImage; }
            set { engine.CellButtonImage = value; }
        }
 
        #endregion

        #region ** Hittesting

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int MouseRow
        {
            get 
            {
                var ht = HitTest();
                return ht.Row; 
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int MouseCol
        {
            get 
            {
                var ht = HitTest();
                return ht.Column; 
            }
        }

        /// <summary>
        /// Returns a <see cref="C1FlexGrid.HitTestInfo"/> object that contains information 
        /// about the specified grid location.
        /// </summary>
        /// <param name="x">Cursor x-coordinate.</param>
        /// <param name="y">Cursor y-coordinate.</param>
        /// <returns>A <see cref="C1.Win.FlexGrid.HitTestInfo"/>.</returns>
        public HitTestInfo HitTest(int x, int y)
        {
            return hitTester.HitTest(x, y, HitTestOptions.AllView);
        }
        /// <summary>
        /// Returns a <see cref="C1FlexGrid.HitTestInfo"/> object that contains information 
        /// about the specified grid location.
        /// </summary>
        /// <param name="pt">Point to test.</param>
        /// <returns>A <see cref="C1.Win.FlexGrid.HitTestInfo"/>.</returns>
        public HitTestInfo HitTest(Point pt)
        {
            return hitTester.HitTest(pt.X, pt.Y, HitTestOptions.AllView);
        }

        // hit testing based on mouse position
        public HitTestInfo HitTest()
        {
            if (!IsHandleCreated) return new HitTestInfo();
            return HitTest(PointToClient(Control.MousePosition));
        }

        #endregion

        #region ** Cell rectangle

        public Rectangle GetCellRect(int row, int col, bool show)
        {
            if (show) ShowCell(row, col);
            return GetCellRectDisplay(row, col, true, true);
        }
        public Rectangle GetCellRect(int row, int col)
        {
            return GetCellRect(row, col, false);
        }

        #endregion

        #region ** Find

        internal virtual int FindRow(string strFind, int rowStart, int col, bool caseSensitive, bool fullMatch, bool wrap, bool findRegex = false)
        {
            return engine.FindRow(strFind, rowStart, col, caseSensitive, fullMatch, wrap, findRegex);
        }

        public virtual int FindRow(string strFind, int rowStart, int col, bool caseSensitive, bool fullMatch, bool wrap)
        {
            return engine.FindRow(strFind, rowStart, col, caseSensitive, fullMatch, wrap, false);
        }

        public virtual int FindRow(object objFind, int rowStart, int col, bool wrap)
        {
            return engine.FindRow(objFind, rowStart, col, wrap);
        }

        public virtual int FindRowRegex(string pattern, int rowStart, int col, bool wrap)
        {
            return engine.FindRowRegex(pattern, rowStart, col, wrap);
        }
        #endregion

        #region ** Original Updates
        /// <summary>
		/// Gets or sets a value indicating whether the control paints itself, or passes 
        /// repaint commands along to the base implementation.
        /// </summary>
        [C1Description("Redraw", "Gets or sets whether the grid should paint its contents."), C1Category("Behavior")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Redraw
        {
            get { return UpdateDepth <= 0; }
            set
            {
                if (value)
                {
                    // Setting Redraw to true ends every nesting level of BeginUpdate, not just
                    // one.
                    while (UpdateDepth > 0)
                        EndUpdate();
                }
                else
                {
                    // Setting Redraw to false suspends painting by one level only if it is not
                    // already suspended.
                    while (UpdateDepth <= 0)
                        BeginUpdate();
                }
            }
        }

        public override void BeginUpdate()
        {
            base.BeginUpdate();
            // The engine keeps its own copy of the update depth, so it is synced after every
            // change.
            if (engine != null)
                engine.UpdateDepth = UpdateDepth;
        }

        /// <summary>
        /// Resumes painting the control after painting is suspended by the <see cref="BeginUpdate"/> method.
        /// </summary>
        public override void EndUpdate()
        {
            base.EndUpdate();
            // Layout, scroll size, visible range and unused styles are refreshed only when the
            // outermost update ends.
            if (UpdateDepth <= 0)
            {
                UpdateFooters();
                UpdateScrollSize();
                UpdateVisibleRange();
                Styles.ClearUnused();
            }
            if (engine != null)
                engine.UpdateDepth = UpdateDepth;
        }
        #endregion
        #endregion

        #region ** ... grid-only properties and events

        [C1Description("DrawMode", "Gets or sets whether the control should fire the OwnerDrawCell event.")]
        [C1Category("Behavior")]
        [DefaultValue(DrawModeEnum.Normal)]
        public DrawModeEnum DrawMode
        {
            get { return drawMode; }
            set
            {
                if (drawMode == value)
                    return;

                drawMode = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="C1FlexGridRenderer"/> that paints the cells instead of the
        /// styles, or null to paint them with the styles.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public C1FlexGridRenderer Renderer
        {
            get { return renderer; }
            set
            {
                renderer = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this control should redraw its surface using a buffer.
        /// </summary>
        [C1Description("DoubleBuffer", "Gets or sets whether the control should use an off-screen buffer when painting to reduce flicker.")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DoubleBuffer
        {
            get { return GetStyle(ControlStyles.OptimizedDoubleBuffer); }
            set
            {
                if (DoubleBuffer == value)
                    return;

                SetStyle(ControlStyles.OptimizedDoubleBuffer, value);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ClipSeparators
        {
            get { return engine.ClipSeparators; }
            set
            {
                // Exactly two different characters are required; the two act as separate
                // separators, so equal ones could not be told apart.
                if (value == null || value.Length != 2 || value[0] == value[1])
                {
                    throw new ArgumentException(RuntimeStrings.Errors.ClipSeparatorsMustBeDistinctChars);
                }

                engine.ClipSeparators = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Clip
        {
            get
            {
                // In ListBox selection mode the text is built from the selected rows instead of
                // the cell selection.
                return SelectionMode == SelectionModeEnum.ListBox
                    ? engine.BuildListBoxClipString(ClipboardCopyMode, false)
                    : engine.BuildClipString(SelectionManager.GetFullSelectionRange(), ClipboardCopyMode, false, true);
            }
            set
            {
                PasteText(SelectionManager.GetFullSelectionRange(), value, false, true, true, true);
            }
        }

        internal Size PasteText(CellRange range, string value, bool throwIfTooBig, bool fillRange, bool trimStart, bool updateEditor = true)
        {
            return engine.SetClipString(this, range, value, throwIfTooBig, fillRange, trimStart, updateEditor);
        }
        #endregion

        #region ** public methods

        #region ** Cell Range
        /// <summary>
        /// Clears the grid and removes all the rows except for the fixed and frozen ones.
        /// </summary>
        /// <param name="clearFlags">CellRange areas to be removed.</param>
        /// <param name="rg">CellRange to remove.</param>
        public void Clear(ClearFlags clearFlags, CellRange rg)
        {
            // A pending edit is finished first so the editor does not write a value back into the
            // cleared cells.
            FinishEditing();
            // Active filters in the range's columns are reset and re-applied once before the
            // engine clears the cells, so rows they had hidden are back in view.
            if ((clearFlags & ClearFlags.Filter) != 0)
            {
                bool hasFilter = false;
                for (int ci = rg.LeftCol; ci <= rg.RightCol; ci++)
                {
                    var cols = Cols;
                    if (cols != null && ci > -1 && ci < cols.Count)
                    {
                        var col = cols[ci];
                        if (col != null)
                        {
                            var filter = col.Filter;
                            if (filter != null && filter.IsActive)
                            {
                                filter.Reset();
                                hasFilter = true;
                            }
                        }
                    }
                }
                if (hasFilter) ApplyFilters();
            }

            engine.Clear(clearFlags, rg);
        }
        /// <summary>
        /// Clears the grid and removes all the rows except for the fixed and frozen ones.
        /// </summary>
        /// <param name="clearFlags">CellRange areas to be removed.</param>
        /// <param name="topRow">Top row of range to remove.</param>
        /// <param name="leftCol">Left column of range to remove.</param>
        /// <param name="bottomRow">Bottom row of range to remove.</param>
        /// <param name="rightCol">Right column of range to remove.</param>
        public void Clear(ClearFlags clearFlags, int topRow, int leftCol, int bottomRow, int rightCol)
        {
            Clear(clearFlags, new CellRange(engine, topRow, leftCol, bottomRow, rightCol));
        }
        /// <summary>
        /// Clears the grid and removes all the rows except for the fixed and frozen ones.
        /// </summary>
        /// <param name="clearFlags">CellRange areas to be removed.</param>
        /// <param name="row">Row of the cell to remove.</param>
        /// <param name="col">Column of the cell to remove.</param>
        public void Clear(ClearFlags clearFlags, int row, int col)
        {
            Clear(clearFlags, new CellRange(engine, row, col, row, col));
        }

        /// <summary>
        /// Clears the grid and removes all the rows except for the fixed and frozen ones.
        /// </summary>
        /// <param name="clearFlags">ClearFlags areas to be removed.</param>
        public void Clear(ClearFlags clearFlags)
        {
            // Without an engine there are no rows or columns to clear, so the call does nothing.
            if (engine != null )
                Clear(clearFlags, new CellRange(engine, 0, 0, Rows.Count - 1, Cols.Count - 1));
        }
		/// <summary>
        /// Clears the grid and removes all the rows except for the fixed and frozen ones.
        /// </summary>
		public virtual void Clear()
        {
            Clear(ClearFlags.All);
        }

        /// <summary>
        /// Returns a <see cref="CellRange"/> object corresponding to the given row and column indices.
        /// </summary>
		/// <param name="row">Index of the desired row.</param> 
		/// <param name="col">Index of the desired column.</param> 
        /// <returns>A <see cref="CellRange"/> with the specified coordinates.</returns>
        public CellRange GetCellRange(int row, int col)
        {
			return new CellRange(engine, row, col);
        }

		/// <summary>
		/// Returns a <see cref="CellRange"/> object corresponding to the given row and column ranges.
		/// </summary>
		/// <param name="topRow">Index of the top row.</param>
		/// <param name="leftCol">Index of the left column.</param>
		/// <param name="bottomRow">Index of the bottom row.</param>
		/// <param name="rightCol">Index of the right column.</param>
		/// <returns>A <see cref="CellRange"/> with the specified coordinates.</returns>
		public CellRange GetCellRange(int topRow, int leftCol, int bottomRow, int rightCol)
		{
			return new CellRange(engine, topRow, leftCol, bottomRow, rightCol);
		}
		#endregion

        #region ** CreateImage
        /// <summary>
        /// Creates a <see cref="Metafile"/> that contains all the grid contents.
        /// </summary>
        /// <returns>A <see cref="Metafile"/> that represents the contents of the grid.</returns>
        public Image CreateImage()
        {
            return CreateImage(0, 0, this.Rows.Count - 1, this.Cols.Count - 1);
        }
        /// <summary>
        /// Creates a <see cref="Metafile"/> that contains all the given grid contents.
        /// </summary>
		/// <param name="topRow">Top row of range to create image from.</param>
		/// <param name="leftCol">Left column of range to create image from.</param>
		/// <param name="bottomRow">Bottom row of range to create image from.</param>
		/// <param name="rightCol">Right column of range to create image from.</param>
        /// <returns>A <see cref="Metafile"/> that represents the given contents of the grid.</returns>
        public Image CreateImage(int topRow, int leftCol, int bottomRow, int rightCol)
        {
            CellRange rg = new CellRange(engine, topRow, leftCol, bottomRow, rightCol);
            return CreateImage(rg);
        }
        /// <summary>
        /// Creates a <see cref="Image"/> object for a given range.
        /// </summary>
        /// <param name="rg">The range to create image from.</param>
        /// <returns>A <see cref="Image"/> object that represents the given <see cref="CellRange"/> content of the grid.</returns>
        public Image CreateImage(CellRange rg)
        {
            return CreateImage(rg, EmfType.EmfOnly, DrawColorMode.Color);
        }

		/// <summary>
		/// Creates a <see cref="Image"/> object for a given rows and columns range.
		/// </summary>
		/// <param name="topRow">Top row of range to create image from.</param>
		/// <param name="leftCol">Left column of range to create image from.</param>
		/// <param name="bottomRow">Bottom row of range to create image from.</param>
		/// <param name="rightCol">Right column of range to create image from.</param>
		/// <param name="emfType">One of the EmfType.</param>
		/// <returns>A <see cref="Image"/> object that represents the given rows and columns range 
		/// of the grid.</returns>
		public Image CreateImage(int topRow, int leftCol, int bottomRow, int rightCol, EmfType emfType)
		{
			CellRange rg = new CellRange(engine, topRow, leftCol, bottomRow, rightCol);
			return CreateImage(rg, emfType , DrawColorMode.Color);
		}

		/// <summary>
		/// Creates a <see cref="Image"/> object for a given <see cref="CellRange"/>.
		/// </summary>
		/// <param name="rg">The cell range to create image from.</param>
		/// <param name="emfType">One of the EmfType.</param>
        /// <param name="colorMode">Color mode to draw.</param>
		/// <returns>A <see cref="Image"/> object that represents the given <see cref="CellRange"/>  
		/// content of the grid.</returns>
		public Image CreateImage(CellRange rg, EmfType emfType, DrawColorMode colorMode = DrawColorMode.Color)
		{
			Image emf = null;
			try
			{
                BeginUpdate();

                int r, c;
				var hiddenRows = new List<int>();
				var hiddenColumns = new List<int>();

                rg.Normalize();
                // Rows and columns outside the range are hidden for the drawing so the image packs
                // only the requested cells; fixed and frozen ones stay visible and are drawn too.
                if (rg.StartRow > 0 || rg.EndRow < Rows.Count - 1)
                {
                    for (r = Rows.Fixed + Rows.Frozen; r <= rg.EndRow; r++)
					{
                        if (Rows[r].Visible && !rg.ContainsRow(r))
						{
                            Rows[r].Visible = false;
							hiddenRows.Add(r);
						}
					}
				}
                if (rg.StartCol > 0 || rg.EndCol < Cols.Count - 1)
                {
                    for (c = Cols.Fixed + Cols.Frozen; c <= rg.EndCol; c++)
					{
                        if (Cols[c].Visible && !rg.ContainsCol(c))
						{
                            Cols[c].Visible = false;
							hiddenColumns.Add(c);
						}
					}
				}

                // The image runs from the grid origin to the bottom-right of the range's last
                // cell; a zero width or height is raised to 1 because the metafile needs a
                // non-empty frame.
                var rc = new Rectangle(0, 0, Cols[rg.EndCol].Right, Rows[rg.EndRow].Bottom);
		        if (rc.Width == 0) rc.Width = 1;
		        if (rc.Height == 0) rc.Height = 1;

		        // Mono's GDI+ (libgdiplus) records nothing into a metafile, so there the cells are
		        // painted into a bitmap.
		        if (Type.GetType("Mono.Runtime") != null)
			        emf = new Bitmap(rc.Width, rc.Height);
		        else
		        using (var gr = CreateGraphics())
		        {
                    gr.PageUnit = GraphicsUnit.Pixel;
			        // The metafile is made from the control's device context so it takes on the
			        // screen resolution; the handle is released straight away.
			        var hdc = gr.GetHdc();
			        emf = new Metafile(hdc, rc, MetafileFrameUnit.Pixel, emfType);
			        gr.ReleaseHdc(hdc);
		        }

                // paint image
				using (var gg = Graphics.FromImage(emf))
				{
                    // paint background
                    var bBkgrnd = Styles.Normal.BackgroundBrush;
                    if (colorMode == DrawColorMode.Grayscale)
                        bBkgrnd = ImagePainter.ToGrayscale(Styles.Normal.BackgroundBrush);
                    gg.FillRectangle(bBkgrnd, rc);

                    // Cells are painted against this brush while the image is drawn; it is cleared
                    // afterwards.
                    DoubleBufferBrush = bBkgrnd;

                	// paint cells
                    rg.Normalize();
                    // Rows and columns start at 0, so fixed headers are included; hidden ones have
                    // zero size and drop out in DrawCellImage's intersect test.
                    for (r = 0; r <= rg.EndRow; r++)
					{
                        if (Rows[r].HeightDisplay > 0)
                        {
                            for (c = 0; c <= rg.EndCol; c++)
                            {
                                DrawCellImage(gg, r, c, rc, colorMode);
                            }
                        }
					}

                    // Check-box images cached during this drawing are dropped from the style map
                    // cache.
                    Engine.Styles.CheckStyleMap.RemoveFromCache();

                    DoubleBufferBrush = null;

                    // A grayscale brush is a new object made here, so it is disposed; the color
                    // brush belongs to the style and is kept.
                    if (colorMode == DrawColorMode.Grayscale)
                        bBkgrnd.Dispose();

                    // paint free area
                    var styleEmptyArea_ = Styles[CellStyleEnum.EmptyArea];
                    // The empty-area border is drawn around the whole image, with 1-pixel strips
                    // on the left, right and top edges.
                    if (styleEmptyArea_.Border.Style != BorderStyleEnum.None)
                    {
                        styleEmptyArea_._style.DrawWithStyle(gg, rc, string.Empty, null, BorderDefaults.Default, colorMode, null);
                        var bounds = rc; bounds.Width = 1;
                        styleEmptyArea_._style.DrawWithStyle(gg, bounds, string.Empty, null, BorderDefaults.Default, colorMode, null);
                        bounds.X = rc.Right - 1; styleEmptyArea_._style.DrawWithStyle(gg, bounds, string.Empty, null, BorderDefaults.Default, colorMode, null);
                        bounds = rc; bounds.Height = 1;
                        styleEmptyArea_._style.DrawWithStyle(gg, bounds, string.Empty, null, BorderDefaults.Default, colorMode, null);
                    }
                }
				if (emf is Metafile)
				{
					// The metafile is written to bytes and read back, so the returned image is
					// independent of the device context and graphics used to record it.
					var metafileData = C1.Util.Win.Win32.GetMetafileData( (Metafile)emf );
					emf.Dispose();
					emf = C1.Util.Win.Win32.ReadMetafileFromMemory(metafileData);
				}
				// Hidden rows and columns are shown again only if drawing succeeds; EndUpdate in
				// finally runs either way.
				foreach (int r1 in hiddenRows)
                    Rows[r1].Visible = true;
                foreach (int c1 in hiddenColumns)
                    Cols[c1].Visible = true;
            }
			finally
			{
                EndUpdate();
			}
			return emf;
		}

        protected internal virtual void DrawCellImage(Graphics g, int row, int col, Rectangle rcBounds)
        {
            DrawCellImage(g, row, col, rcBounds, DrawColorMode.Color);
        }

        protected internal virtual void DrawCellImage(Graphics g, int row, int col, Rectangle rcBounds, DrawColorMode colorMode)
        {
            // A merged range is drawn once, by its first cell shown (the rows above a printed page
            // are hidden), with the data and style of its first cell.
            var mg = this as C1FlexGrid;
            CellRange all = mg != null ? mg.GetMergedRange(row, col, false) : GetCellRange(row, col);
            if (!all.IsSingleCell)
            {
                if (Rows[row].Top != Rows[all.TopRow].Top || Cols[col].Left != Cols[all.LeftCol].Left)
                    return;
                row = all.TopRow;
                col = all.LeftCol;
            }
            Rectangle bounds = GetCellOuter(all);

            // quick intersect test
            bounds.Intersect(rcBounds);
            if (bounds.Width == 0 || bounds.Height == 0)
                return;

            if (IsRightToLeftLayout)
            {
                // In right-to-left layout the cell is mirrored within the image: with width 200, a
                // 50-wide cell at X=10 is drawn at X=140.
                bounds.X = rcBounds.Width - bounds.Width - bounds.X;
            }

            // get data to display
            Image image; CheckEnum chk;
            string s = GetDataDisplay(row, col, out image, out chk);

            // get cell style
            var style = ResolveCellStyle(row, col);
            // get highlighted text ranges
            var ranges = FindHighlightRanges(s, row, col);

            Sparkline sparkline = null;
            if (Cols[col].ShowSparkline)
            {
                sparkline = Cols[col].Sparkline;
                // The sparkline object belongs to the column and is shared, so its data is set
                // from this cell just before it is drawn.
                sparkline.Data = GetData(row, col);
            }

            DrawCellContent(g, row, col, style, bounds, s, ranges, image, chk, sparkline, colorMode);
        }
		#endregion  

        #endregion  

        #region ** public properties (1)

        #region ** Editing

        [C1Description("Editor", "Gets or sets a reference to the cell editor that is currently active.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Control Editor
        {
            get { return cellEditor.EditorControl; }
            set
            {
                // The editor can be replaced only while editorSettable allows it; otherwise an
                // exception is thrown.
                if (!editorSettable)
                    throw new ApplicationException(RuntimeStrings.Errors.EditorCannotBeSet);
                cellEditor.EditorControl = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="C1.Win.FlexGrid.ComboBoxEditor"/> that exposes the list, the selection
        /// and the data map key of the combo box editing a cell.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ComboBoxEditor ComboBoxEditor
        {
            get
            {
                if (comboBoxEditor == null)
                    comboBoxEditor = new ComboBoxEditor(this);
                return comboBoxEditor;
            }
        }
        private ComboBoxEditor comboBoxEditor;

        [DefaultValue(false)]
        [C1Description("EmptyAsNull", "If True then empty strings from editor are interpreted as null values.")]
        public bool EmptyAsNull
        {
            get { return emptyAsNullValue; }
            set
            {
                if (emptyAsNullValue != value)
                {
                    emptyAsNullValue = value;
                }
            }
        }

        [C1Description("ComboList", "Gets or sets the list of items to be used by the drop-down editor.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ComboList
        {
            get { return engine.ComboList; }
            set 
            {
                // An empty string is stored as null, so "" and null both mean no list.
                engine.ComboList = value != null && value.Length > 0 ? value : null;
            }
        }

        [C1Description("EditMask", "Gets or sets the input mask to use when editing cells.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Editor("C1.Win.FlexGrid.Design.InputMaskEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public string EditMask
        {
            get { return engine.EditMask; }
            set
            {
                // An empty string is stored as null, so "" and null both mean no mask.
                engine.EditMask = value != null && value.Length > 0 ? value : null;
            }
        }

        /// <summary>
        /// Starts editing the selected cell using the given key as the first input.
        /// </summary>
        /// <param name="row">Row where edition should occur.</param>
        /// <param name="col">Column where edition should occur.</param>
        /// <param name="key">First key to enter in the cell editing.</param>
        /// <returns>True if the operation succeeded.</returns>
        public virtual bool StartEditing(int row, int col, char key)
        {
            return StartEditing(row, col, key, true);
        }

        public virtual bool StartEditing(int row, int col, char key, Point ptMouse)
        {
            return StartEditingCore(row, col, key, true, ptMouse, true);
        }
        /// <summary>
        /// Starts editing the selected cell.
        /// </summary>
        /// <param name="row">Row where edition should occur.</param>
        /// <param name="col">Column where edition should occur.</param>
        /// <returns>True if the operation succeeded.</returns>

        public bool StartEditing(int row, int col) 
        {
            return StartEditing(row, col, '\r', true);
        }

		public bool StartEditing()
        {
			// '\r' as the key starts editing without typing a first character into the editor.
			return StartEditing(Row, Col, '\r', true);            
        }

        /// <summary>
        /// Finishes editing the selected cell.
        /// </summary>
        /// <returns>True if the editor was active.</returns>
		public bool FinishEditing()
		{
            return FinishEditing(false);
		}

        /// <summary>
        /// Finishes editing the selected cell.
        /// </summary>
        /// <param name="cancel">True if the editing should be discarded.</param>
        /// <returns>True if the editor was active.</returns>
        public bool FinishEditing(bool cancel) 
        {
            return cellEditor?.EndEdit(cancel) ?? false;
        }

		#endregion

		#region ** Editing support
		/// <summary>
        /// Cell editor start building.
        /// </summary>
        /// <param name="row">Row.</param>
        /// <param name="col">Column.</param>
        /// <param name="key">Key that caused editor to activate. If '\0', then caused by mouse.</param>
        /// <param name="force">True is activation caused programmatically, false if using keyboard or mouse.</param>
        /// <returns></returns>
        protected internal virtual bool StartEditing(int row, int col, char key, bool force)
        {
            return StartEditingCore(row, col, key, force, Point.Empty, false);
        }

        /// <summary>
        /// Cell editor start building.
        /// </summary>
        /// <param name="row">Row.</param>
        /// <param name="col">Column.</param>
        /// <param name="ptMouse">Optional: mouse position.</param>
        /// <param name="dblClick"></param>
        /// <returns></returns>
        protected internal virtual bool StartEditing(int row, int col, Point ptMouse, bool dblClick)
        {
            // Key '\0' marks a mouse-started edit.
            return StartEditingCore(row, col, '\x0000', false, ptMouse, dblClick);
        }

        private bool StartEditingCore(int row, int col, char key, bool force, Point ptMouse, bool dblClick)
        {
            // BeforeEdit may refuse; a mouse start ('\0') has asked it already
            if (key != '\0' && !CanBeginEdit(row, col))
                return false;
            var mg = this as C1FlexGrid;
            // -2,-2 gives an invalid range when the grid is not a C1FlexGrid, so no merged range
            // is selected.
            CellRange range = new CellRange(engine, -2, -2);

            if (mg != null)
                range = mg.GetMergedRange(row, col, false);

            // If the cell is not selected, fixed, or the current merged range, it is selected
            // first (the whole merged range if there is one); editing starts only if it ended up
            // selected.
            if(!IsCellSelected(row, col) && !IsCellFixed(row, col) && !Selection.Equals(range))
            {
                if (range.IsValid)
                    Select(range);
                else
                    Select(row, col);
            }

            if ((IsCellSelected(row, col) || IsCellFixed(row, col) || Selection.Equals(range)))
                return cellEditor.BeginEdit(row, col, key, force, ptMouse, dblClick);
            return false;
        }
		#endregion

        #region ** Tree and outline
        /// <summary>
        /// Gets a reference to the object that controls the appearance and
        /// behavior of the grid tree.
        /// </summary>
        /// <remarks>
        /// <para>The tree allows users to collapse and expand nodes associated
        /// with the grid rows. The tree can be used to show outline totals
        /// using the <see cref="C1FlexGridBase.Subtotal"/> method, or to provide insight
        /// into hierarchical data (database-style) or directory-type data 
        /// (see the <a href="5e5befa2-c816-40f9-8370-96faf4a2bf26.htm">
        /// Showing hierarchical data</a> topic).</para>
        /// <para>The grid tree is similar to the treeview controls offered 
        /// by most applications.</para>
        /// </remarks>
        [C1Description("Tree", "Controls the appearance of the grid tree (outline column)."), C1Category("Layout")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridTree Tree
        {
            get { return engine.Tree; }
        }
        /// <summary>
        /// Gets the <see cref="Node"/> objects defined for this <c>C1FlexGrid</c>.
        /// </summary>
        [Browsable(false)]
        public Node[] Nodes
        {
            get
            {
                List<Node> lst = new List<Node>();
                foreach (Row row in Rows)
                {
                    if (row.IsNode)
                    {
                        var node = row.Node;
                        // Only level-0 nodes are returned; deeper nodes are reached through them.
                        if (node.Level == 0)
                            lst.Add(node);
                    }
                }
                return lst.ToArray();
            }
        }

        #endregion

        #region ** Data source

        /// <summary>
		/// Gets or sets the specific list in a DataSource object that the grid should 
        /// display.
        /// </summary>
		/// <remarks>
		/// <para>If the <see cref="C1.Win.Binder.C1BindingContext"/> is not present
		/// and the <see cref="DataSource"/> property is a DataTable, 
		/// the DataMember property specifies 
		/// the name of the table in DataTable.Tables to bind to.</para>
		/// <para>If the <see cref="C1.Win.Binder.C1BindingContext"/> is not present
		/// and the <see cref="DataSource"/> property is a DataSet, the <b>DataMember</b> 
		/// property specifies the name of the DataTable in the DataSet 
		/// to bind to.</para>
		/// <para>If the <see cref="C1.Win.Binder.C1BindingContext"/> is not present
		/// and the <see cref="DataSource"/> property is an array, the <b>DataMember</b>
		/// propert is ignored.</para>
		/// <para>With the <see cref="C1.Win.Binder.C1BindingContext"/> present you have
		/// following options:</para>
		/// <list type="bullet">
		/// <item><description>Set the <b>DataMember</b> property to the nested DataTable name.
		/// This works when <b>DataSource</b> is DataSet or DataViewManager</description></item>
		/// <item><description>Set the <b>DataMember</b> property to the related DataTable name, 
		/// following by the "." and this mtembers name. 
		/// This works when <b>DataSource</b> is DataSet or DataViewManager </description></item>
		/// <item><description>Set <b>DataMember</b> property to "." and set 
		/// <see cref="DataSource"/> property to "." and set 
		/// <see cref="C1.Win.Binder.C1BindingContext.Current"/>
		/// to DataSet or DataViewManager.</description></item>
		/// <item><description>Set <b>DataMember</b> property to "." and set 
		/// <see cref="DataSource"/> property to array.</description></item>
		/// <item><description>Set <b>DataMember</b> property to any string 
		/// (for example to ".") and set <b>DataSource</b> to 
		/// IList, IListSource, IBindingList or IDataGetter 
		/// - in this case the grid will use that object instead the object get it 
		/// from <see cref="C1.Win.Binder.C1BindingContext"/>
		/// for current
		/// <b>CurrencyManager</b> and then will search the appropriate table and member.
		/// Using this way you can bind the nested items.</description></item>
		/// </list>
        /// </remarks>
        [C1Description("DataMember", "Gets or sets the specific list in a DataSource object that the grid should display."), C1Category("Data")]
        [DefaultValue("")]
        [Editor("System.Windows.Forms.Design.DataMemberListEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
        public string DataMember
        {
            get
            {
                return engine.GetDataMember();
            }
            set
            {
                SetDataBinding(DataSource, value);
            }
        }

        /// <summary>
		/// Gets or sets the data source for the grid.
        /// </summary>
		/// <remarks>
		/// <para><b>DataSource</b> can be DataSet, DataTable, DataView, 
		/// DataViewManager, Array, IList, IListSource, IBindingList, IDataGetter.</para>
		/// <para>If DataSource is DataSet, DataTable, DataView </para>
		/// <para>If DataSource is Array, IList, IBindingList or IDataGetter,
		/// it must have all of its elements of the same data type. If the DataSource is an Array, IList or IBindingList
		/// the C1FlexGrid provides the columns for all public properties found in the first element of the array.
		/// With the IBindingList the binding child object can implement 
		/// the <see cref="ITypedList"/> for customizing the columns.</para>
		/// <para>If DataSource is a IDataGetter you have a full control on the how to populate the grid.
		/// Look at the description of the <see cref="IDataGetter"/>.</para>
        /// <para>If the data source is a data-view manager, and the <see cref='DataMember'/> property is not set,
        /// the grid displays all tables in the data set.</para>
		/// <para>If the <see cref="C1.Win.Binder.C1BindingContext"/> is present and the 
		/// <see cref="DataSource"/> property is set, the <see cref="DataSource"/> property overrides
		/// the current object.
        /// </para>
		/// <para>With the <see cref="C1.Win.Binder.C1BindingContext"/> present you have
		/// following options:</para>
		/// <list type="bullet">
		/// <item><description>Set the <b>DataSource</b> to "."</description></item>
		/// <item><description>Set the <b>DataSource</b> to the object, return by the current
		/// <b>CurrencyManager</b></description></item>
		/// <item><description>Set the <b>DataSource</b> to the DataSet, 
		/// DataTable, DataView, DataViewManager. 
		/// In this case you must set the appropriate <see cref="DataMember"/> </description></item>
		/// <item><description>Set the <b>DataSource</b> to the Array, IList, 
		/// IListSource, IBindingList, IDataGetter. 
		/// In this case you can set the <b>DataMember</b> to any string, or to "." </description></item>
		/// </list>
		/// </remarks>
		[C1Description("DataSource", "Gets or sets the data source for the grid."), C1Category("Data")]
        [DefaultValue(null)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [AttributeProvider(typeof(IListSource))]
        public object DataSource
        {
            get
            {
                return engine.GetDataSource();
            }
            set
            {
				// Unused styles are dropped before the new source may rebuild the columns.
				Styles.ClearUnused();

                // Giving another grid or a GridContext replaces the engine instead of binding to
                // data; the event handler moves from the old engine to the new one.
                if (value is C1FlexGridBase || value is GridContext)
                {
                    var newEngine = (value is C1FlexGridBase ? ((C1FlexGridBase)value).engine : (GridContext)value);
                    // A grid with no engine gets a new GridContext, so the engine is never left
                    // null.
                    if (newEngine == null)
                        newEngine = new GridContext(this, 50, 10, 1, 1);
                    if (engine != null)
                        engine.GridChanged -= OnGridChanged;
                    engine = newEngine;
                    if (engine != null)
                    {
                        engine.Grid = this;
                        engine.GridChanged += new GridChangedEventHandler(OnGridChanged);
                    }

                    UpdateScrollSize();
                    OnGridChanged(this, new GridChangedEventArgs(GridChangedTypeEnum.StyleChanged));
                }
                else
                    SetDataBinding(value, DataMember);
            }
        }
        #endregion
	    #endregion 
    }
}
