/*
 * Works out how grid cells look and how big they are, and routes the control's focus, keyboard,
 * mouse and scroll events to the engine, the behavior object and the hit tester. ResolveCellStyle
 * layers a state style over each cell's display style, and both measuring helpers use it, so
 * auto-size results follow the cell's current hover, focus or edit state. Auto-sizing works in two
 * passes: a cheap pass over the range picks the widest or tallest cell, then a full measurement of
 * only that cell sets the column width or row height. Single-line text heights are cached per
 * style name in textHeightCache, which AutoSizeRows and MeasureCellSize clear after each run. The
 * mouse handlers keep hoverCell, lastMouseArgs and pressedButtons between calls, and
 * OnBeforeScroll stores the range arguments that OnAfterScroll raises later.
 */
namespace C1.Win.FlexGrid
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using C1.Win.CoditionalFormatting;
    using System.Drawing.Printing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;
    using C1.Win.FlexGrid.Util;
    using C1.Win.FlexGrid.Util.Styles;

    /// <summary>
    /// Part of the <see cref="C1FlexGrid"/> hierarchy that adds behavior related to <see cref="C1FlexGrid"/> cells.
    /// </summary>
    public abstract partial class C1FlexGridBase : 
        Util.BaseControls.ScrollableControl, 
        MultiRow.IFlexGridMultiRow,
        global::IGridHost,
        IFormattableView,        
        IFlexDataGrid,
        ISupportInitialize
    {
        #region cells

        /// <summary>
        /// Checks cell states in a fixed priority and returns the first match, layered over the
        /// display style: hover, then search on the cursor cell, then highlight, then selected
        /// column or row header, then focus, then editor. Reordering the checks changes which look
        /// wins. For example, a hovered cursor cell shows the Hover style rather than Focus. A cell
        /// in none of these states gets its plain display style.
        /// </summary>
        internal Style ResolveCellStyle(int row, int col)
        {
            Style baseStyle = engine.GetStyleDisplay(row, col);
            if (IsCellHovered(row, col))
            {
                return new Style(engine.GetBuiltInStyle(CellStyleEnum.Hover), baseStyle);
            }
            // The Search style only marks the cursor cell, and only while the behavior object
            // holds incremental search text.
            if (behavior.HasSearchText() && IsCellCursor(row, col))
            {
                return new Style(engine.GetBuiltInStyle(CellStyleEnum.Search), baseStyle);
            }            
            if (IsCellHighlighted(row, col))
            {
                return new Style(engine.GetBuiltInStyle(CellStyleEnum.Highlight), baseStyle);
            }
            // Selected-header styles apply only when highlighting is Always, or is WithFocus and
            // focus is inside the control. Without this, headers keep their normal style.
            if (HighLight == HighLightEnum.Always || (HighLight == HighLightEnum.WithFocus && ContainsFocus))
            {
                if (IsCellSelectedColumnHeader(row, col))
                {
                    return new Style(engine.GetBuiltInStyle(CellStyleEnum.SelectedColumnHeader), baseStyle);
                }
                if (IsCellSelectedRowHeader(row, col))
                {
                    return new Style(engine.GetBuiltInStyle(CellStyleEnum.SelectedRowHeader), baseStyle);
                }                               
            }
            // The Focus style needs keyboard focus on the grid itself and no active editor. Once
            // an editor exists, the Editor style below is used for the cursor cell instead.
            if (IsCellCursor(row, col) && Focused && Editor == null)
            {
                return new Style(engine.GetBuiltInStyle(CellStyleEnum.Focus), baseStyle);
            }
            if (IsCellCursor(row, col) && Editor != null)
            {
                return new Style(engine.GetBuiltInStyle(CellStyleEnum.Editor), baseStyle);
            }
           
            return baseStyle;
        }

        /// <summary>
        /// Returns null, not an empty list, for fixed cells and when no search highlight is set or
        /// its mode is None, so callers must handle both results. Partial-word matches are tried
        /// first, and whole words are searched only when no partial word matched anywhere.
        /// </summary>
        internal IList<CharacterRange> FindHighlightRanges(string fullText, int row, int col)
        {
            IList<CharacterRange> charRanges = null;
            if (col >= Cols.Fixed && row >= Rows.Fixed)
            {
                if (_highlightSearch != null && _highlightSearch.Mode != SearchHighlightMode.None)
                {
                    charRanges = FindMatchRanges(fullText, _highlightSearch.PartWords);
                    if (charRanges.Count == 0)
                        charRanges = FindMatchRanges(fullText, _highlightSearch.Words);
                }
            }
            return charRanges;
        }

        /// <summary>
        /// Searches case-insensitively with the invariant culture and returns character ranges to
        /// highlight. Words are handled in list order, so matches of earlier words win a conflict.
        /// A new match is dropped when its first or last character falls inside a range already
        /// taken. Example: value "abcabc" with words "bc" then "abc" gives (1,2) and (4,2), because
        /// "abc" at 0 ends at 2 inside (1,2) and "abc" at 3 ends at 5 inside (4,2).
        /// </summary>
        private IList<CharacterRange> FindMatchRanges(string value, IList<string> strs)
        {
            List<CharacterRange> ranges = new List<CharacterRange>();
            if (strs.Count == 0)
            {
                return ranges;
            }
            // Distinct compares strings case-sensitively, so "Abc" and "abc" both stay. The second
            // one's matches are then found again and dropped by the overlap test.
            strs = strs.Distinct().ToList();
            foreach (string str in strs)
            {
                // An empty word would match at every position, so it is skipped.
                if (str.Length == 0)
                    continue;
                int index = value.IndexOf(str, 0, StringComparison.InvariantCultureIgnoreCase);
                // In OnlyFirst mode the first word with any match ends the search, giving a single
                // range. Later words are not looked at.
                if (index >= 0 && _highlightSearch.Mode == SearchHighlightMode.OnlyFirst)
                {
                    ranges.Add(new CharacterRange(index, str.Length));
                    return ranges;
                }
                while (index >= 0)
                {
                    bool overlaps = false;
                    // Only the start and end characters of the candidate are tested against the
                    // ranges collected so far.
                    foreach (CharacterRange charRange in ranges)
                    {
                        int end = index + str.Length - 1;
                        if (index >= charRange.First && index < charRange.First + charRange.Length ||
                            end >= charRange.First && end < charRange.First + charRange.Length)
                        {
                            overlaps = true;
                            break;
                        }
                    }
                    if (!overlaps)
                    {
                        ranges.Add(new CharacterRange(index, str.Length));
                    }
                    // The next search starts after the end of the current match, so one word never
                    // overlaps itself. For example, "aa" in "aaaa" is found at 0 and 2, not at 1.
                    index = value.IndexOf(str, index + str.Length, StringComparison.InvariantCultureIgnoreCase);
                }
            }
            return ranges;
        }

        /// <summary>
        /// Writes a value through the engine with paintLock held for both the write and any error
        /// report. A rejected value is not thrown. It is wrapped in an ArgumentException, passed to
        /// HandleGridError with the flag set to true, and the method returns false.
        /// </summary>
        internal bool TrySetCellData(int row, int col, object value, bool validate)
        {
            lock (paintLock)
            {
                bool set = engine.SetData(row, col, value, validate, true);
                if (!set)
                {
                    Exception ex = new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Cannot assign value '{0}' to column {1}.", value, col));
                    HandleGridError(row, col, ex, true);
                }
                return set;
            }
        }

        #endregion

        #region check boxes

        /// <summary>
        /// Gets the check state of the specified cell.
        /// </summary>
        /// <param name="row">Row index.</param>
        /// <param name="col">Column index.</param>
        /// <returns>CheckState value.</returns>
        public virtual CheckEnum GetCellCheck(int row, int col)
        {
            // Reads the check state straight from the engine. Cells without a check box report
            // whatever the engine holds, and GetNextCheckState maps None to None.
            return engine.GetCheck(row, col);
        }

        /// <summary>
        /// Sets the check state of the specified cell.
        /// </summary>
        /// <param name="row">Row index.</param>
        /// <param name="col">Column index.</param>
        /// <param name="check">CheckState value.</param>
        public virtual void SetCellCheck(int row, int col, CheckEnum check)
        {
            // Stores the state through the engine. ToggleCellCheck and SetCellCheckEdit both come
            // through this virtual method, so an override sees every toggle and edit.
            engine.SetCheck(row, col, check);
        }

        /// <summary>
        /// Sets the check state of the specified cell on editing
        /// </summary>
        /// <param name="row">Row index.</param>
        /// <param name="col">Column index.</param>
        /// <param name="check">CheckState value.</param>        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected internal virtual void SetCellCheckEdit(int row, int col, CheckEnum check)
        {
            // Edit-time changes go through the virtual SetCellCheck, so subclasses can treat
            // editing differently by overriding either method.
            SetCellCheck(row, col, check);
        }

        /// <summary>
        /// Writes only when a next state exists. A cell whose current state maps to None, such as
        /// one with no check box, is left untouched.
        /// </summary>
        internal void ToggleCellCheck(int row, int col)
        {
            CheckEnum check = GetToggledCheck(row, col);
            if (check != CheckEnum.None)
            {
                SetCellCheck(row, col, check);
            }
        }

        /// <summary>
        /// Two separate cycles. Two-state values go Checked to Unchecked to Checked, and Grayed
        /// leaves to Checked and is never reached again. The TS values cycle Checked, Unchecked,
        /// Grayed, then back to Checked. Any other value, including None, returns None.
        /// </summary>
        internal CheckEnum GetNextCheckState(CheckEnum state)
        {
            switch (state)
            {
                case CheckEnum.Checked:
                    return CheckEnum.Unchecked;
                case CheckEnum.Unchecked:
                    return CheckEnum.Checked;
                case CheckEnum.Grayed:
                    return CheckEnum.Checked;

                case CheckEnum.TSChecked:
                    return CheckEnum.TSUnchecked;
                case CheckEnum.TSUnchecked:
                    return CheckEnum.TSGrayed;
                case CheckEnum.TSGrayed:
                    return CheckEnum.TSChecked;
            }
            return CheckEnum.None;
        }

        internal CheckEnum GetToggledCheck(int row, int col)
        {
            // Computes the state a toggle would produce without writing it. ToggleCellCheck uses
            // this to decide whether to write.
            return GetNextCheckState(GetCellCheck(row, col));
        }

        /// <summary>
        /// Both the two-state and TS values map to the same glyph for checked, unchecked and
        /// grayed. Any other state returns null before any image work. The icon comes from a
        /// CellStyle wrapper around the given style and is then scaled for that style.
        /// </summary>
        internal Image GetCheckGlyph(CheckEnum check, Style style)
        {
            // This initial value is overwritten by every case that does not return, so it never
            // reaches GetIconImage on its own.
            GlyphEnum glyph = GlyphEnum.Checked;
            switch (check)
            {
                case CheckEnum.Checked:
                case CheckEnum.TSChecked:
                    glyph = GlyphEnum.Checked;
                    break;
                case CheckEnum.Unchecked:
                case CheckEnum.TSUnchecked:
                    glyph = GlyphEnum.Unchecked;
                    break;
                case CheckEnum.Grayed:
                case CheckEnum.TSGrayed:
                    glyph = GlyphEnum.Grayed;
                    break;
                default:
                    return null;
            }
            CellStyle cstyle = new CellStyle(style);
            Image img = Glyphs.GetIconImage(glyph, cstyle, IconsStyle);
            return ScaleImageForStyle(img, style);
        }

        #endregion

        #region drawing and rendering

        /// <summary>
        /// Narrows the cell rectangle in a fixed order: tree indent, glyph images, outline buttons,
        /// the border's inner rectangle, padding, and finally the style's content bounds against a
        /// check glyph. The tree indent is applied only when the rectangle is wider than 12 pixels.
        /// In right-to-left layout the indent comes off the right side, so only Width shrinks.
        /// Example, left-to-right: X 10, width 100, indent 16 gives X 26, width 84.
        /// </summary>
        internal Rectangle GetCellContentRect(int row, int col, Style style, Rectangle rc)
        {
            int indent = engine.Tree.GetIndentWidth(row, col);
            if (indent > 0 && rc.Width > 12)
            {
                if (!IsRightToLeftLayout)
                {
                    rc.X += indent;
                }
                rc.Width -= indent;
            }
            Image imageGlyph = null;
            Image imageGlyph2 = null;
            Image imageSort = null;
            Image imageFilter = null;
            Image imageText1 = null;
            Image imageText2 = null;
            // The leading glyph moves X and reduces width. The trailing glyph and the filter image
            // only reduce width.
            if (GetCellGlyphs(row, col, rc, out imageGlyph, out imageGlyph2, out imageSort, out imageFilter, out imageText1, out imageText2))
            {
                if (imageGlyph != null)
                {
                    rc.X += imageGlyph.Width;
                    rc.Width -= imageGlyph.Width;
                }
                if (imageGlyph2 != null)
                {
                    rc.Width -= imageGlyph2.Width;
                }
                if (imageFilter != null)
                {
                    rc.Width -= imageFilter.Width;
                }
                // The sort icon counts as inline when ShowSortPosition is Top, or is Auto with
                // filtering or pinning enabled. An inline icon takes no width from the content
                // here.
                bool sortIconInline = ShowSortPosition == ShowSortPositionEnum.Top ||
                                      (ShowSortPosition == ShowSortPositionEnum.Auto && (AllowFiltering || pinMode != AllowPinning.None));
                bool hasSortIcon = imageSort != null && !sortIconInline;
                if (hasSortIcon)
                {
                    rc.Width -= imageSort.Width;
                }
                // In right-to-left layout the sort icon sits on the left, so X also moves past it.
                if (hasSortIcon && IsRightToLeftLayout)
                {
                    rc.X += imageSort.Width;
                }
                // The first text image reduces width only in left-to-right layout.
                if (imageText1 != null && !IsRightToLeftLayout)
                {
                    rc.Width -= imageText1.Width;
                }
            }
            // Space for outline buttons is removed the same way as the tree indent: X moves only
            // in left-to-right layout, and width shrinks either way.
            int outlineButtonsWidth = GetRowIndentTop(row, col, rc);
            if (outlineButtonsWidth != 0)
            {
                if (!IsRightToLeftLayout)
                {
                    rc.X += outlineButtonsWidth;
                }
                rc.Width -= outlineButtonsWidth;
            }
            rc = ((BorderPainter)style.GetAttribute("Border")).GetInnerRect(rc, IsRightToLeftLayout);
            // calc the check box area so it wouldn't overlap it
            GlyphEnum glyph = GlyphEnum.Checked;
            CellStyle cstyle = new CellStyle(style);
            Image checkImage = Glyphs.GetIconImage(glyph, cstyle, IconsStyle);
            Image img = ScaleImageForStyle(checkImage, style);
            var padding = (Margins)style.GetAttribute("Padding");
            // Padding is removed after the border's inner rectangle, so it is measured inside the
            // border.
            rc = StyleContext.InnerRect(rc, padding, IsRightToLeftLayout);
            return style.GetContentBounds(rc, img, null);
        }

        /// <summary>
        /// Does auto size of columns.
        /// </summary>        
        public virtual void AutoSizeCols(int topRow, int leftCol, int bottomRow, int rightCol, int extraSpace, AutoSizeFlags flags)
        {
            // Measurement runs between BeginUpdate and EndUpdate. EndUpdate sits in finally, so
            // updates are resumed even if measuring throws. The Graphics is created for this call
            // and disposed afterwards.
            try
            {
                BeginUpdate();
                using (var graphics = CreateGraphics())
                {
                    AutoSizeCols(graphics, topRow, leftCol, bottomRow, rightCol, extraSpace, flags);
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Does auto size of columns not taking hidden rows and merged cells into account.
        /// </summary>
        public virtual void AutoSizeCols()
        {
            // Uses 4 pixels of extra space over every row and column, with only the IgnoreHidden
            // flag.
            AutoSizeCols(4);
        }

        /// <summary>
        /// Does auto size of columns, not taking hidden rows and merged cells into account.
        /// </summary>
        /// <param name="leftCol">The starting column.</param>
        /// <param name="rightCol">The ending column.</param>
        /// <param name="extraSpace">The extra space.</param>
        public virtual void AutoSizeCols(int leftCol, int rightCol, int extraSpace)
        {
            // Covers every row from 0 to the last, with IgnoreHidden as the only flag.
            AutoSizeCols(0, leftCol, Rows.Count - 1, rightCol, extraSpace, AutoSizeFlags.IgnoreHidden);
        }

        /// <summary>
        /// Does auto size of columns, not taking hidden rows and merged cells into account.
        /// </summary>
        /// <param name="extraSpace">The extra space.</param>
        public virtual void AutoSizeCols(int extraSpace)
        {
            // Covers every row and column with the given extra space and IgnoreHidden.
            AutoSizeCols(0, 0, Rows.Count - 1, Cols.Count - 1, extraSpace, AutoSizeFlags.IgnoreHidden);
        }

        /// <summary>
        /// Does auto size of a column.
        /// </summary>
        /// <param name="col">The column to adjust.</param>
        public virtual void AutoSizeCol(int col)
        {
            // Uses the same 4 extra pixels as the parameterless AutoSizeCols.
            AutoSizeCol(col, 4);
        }

        /// <summary>
        /// Does auto size of a column, not taking hidden rows and merged cells into account.
        /// </summary>
        /// <param name="col">The column to adjust.</param>
        /// <param name="extraSpace">The extra space.</param>
        public virtual void AutoSizeCol(int col, int extraSpace)
        {
            // Measures every row of the single column col.
            AutoSizeCols(0, col, Rows.Count - 1, col, extraSpace, AutoSizeFlags.IgnoreHidden);
        }

        /// <summary>
        /// Does auto size of rows.
        /// </summary>        
        public virtual void AutoSizeRows(int topRow, int leftCol, int bottomRow, int rightCol, int extraSpace, AutoSizeFlags flags)
        {
            // When the last visible column is filled out to the right and has no star width, and
            // it ends before the scrollable area's right edge, it is widened for the measurement
            // only. Wrapped text is then measured at the width it is shown with, and the old width
            // is put back before returning.
            try
            {
                BeginUpdate();
                using (var graphics = CreateGraphics())
                {
                    int rightVisCol = RightCol;
                    if (rightVisCol > -1 && IsLastColumnFilled(rightVisCol) && Cols[rightVisCol].StarWidth == null)
                    {
                        if (Cols[rightVisCol].Right < ScrollableRectangle.Right && Rows.Count > 0)
                        {
                            int oldWidth = Cols[rightVisCol].Width;
                            int newWidth = ClientRectangle.Right - Cols[rightVisCol].Left;
                            // Columns past the fixed and frozen ones scroll, so ScrollPosition.X
                            // is added to turn the client edge into their coordinates. Fixed and
                            // frozen columns use the client edge as it is.
                            if (rightVisCol >= Cols.Fixed + Cols.Frozen)
                            {
                                newWidth += ScrollPosition.X;
                            }
                            // With the vertical bar hidden, the bar's width is still taken off
                            // when the client height plus one exceeds ScrollSize.Height. Example:
                            // client height 400 and scroll height 380 means 401 > 380, so the
                            // column is measured narrower by the bar width.
                            if (!VerticalScrollBarIsVisible)
                            {
                                if (ClientSize.Height + 1 > ScrollSize.Height)
                                {
                                    newWidth -= VerticalScrollBarWidth;
                                }
                            }
                            Cols[rightVisCol].Width = newWidth;
                            AutoSizeRows(graphics, topRow, leftCol, bottomRow, rightCol, extraSpace, flags);
                            // The original width is restored right after measuring. The return
                            // skips the second AutoSizeRows call below, so rows are measured only
                            // once.
                            Cols[rightVisCol].Width = oldWidth;
                            return;
                        }
                    }
                    AutoSizeRows(graphics, topRow, leftCol, bottomRow, rightCol, extraSpace, flags);
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Does auto size of rows, not taking hidden columns and merged cells into account.
        /// </summary>
        public virtual void AutoSizeRows()
        {
            // Covers every row and column with no extra space.
            AutoSizeRows(0, 0, Rows.Count - 1, Cols.Count - 1, 0, AutoSizeFlags.IgnoreHidden);
        }



        /// <summary>
        /// Does auto size of a row, not taking hidden columns and merged cells into account.
        /// </summary>
        /// <param name="row">The row to adjust.</param>

        public virtual void AutoSizeRow(int row)
        {
            // Measures a single row across every column, with no extra space.
            AutoSizeRows(row, 0, row, Cols.Count - 1, 0, AutoSizeFlags.IgnoreHidden);
        }

        /// <summary>
        /// Does auto size of columns from col 1 to col 2, not taking hidden rows and merged cells into account.
        /// </summary>
        /// <param name="row1">The starting row.</param>
        /// <param name="col1">The starting column.</param>
        /// <param name="row2">The ending row.</param>
        /// <param name="col2">The ending column.</param>
        /// <param name="extra"> The extra space.</param>
        /// <param name="flags">The <see cref="AutoSizeFlags"/>.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected internal virtual void AutoSizeCols(Graphics g, int row1, int col1, int row2, int col2, int extra, AutoSizeFlags flags)
        {
            if (row2 > Rows.Count - 1)
                row2 = Rows.Count - 1;
            if (col2 > Cols.Count - 1)
                col2 = Cols.Count - 1;

            bool skipHidden = (flags & AutoSizeFlags.IgnoreHidden) != 0;
            bool skipMerged = (flags & AutoSizeFlags.IgnoreMerged) != 0;
            bool sameSize = (flags & AutoSizeFlags.SameSize) != 0;
            int width = -1;
            int bestHeight = 0;
            int bestSymbolRight = 0;
            for (int c = col1; c <= col2; c++)
            {
                // A column is skipped only when it is hidden and its data type is byte[] or an
                // IList. Hidden columns of any other type are still measured and resized.
                if (!(Cols[c].DataType == typeof(byte[]) || typeof(IList).IsAssignableFrom(Cols[c].DataType)) || Cols[c].Visible)
                {
                    int treeIndent = Tree.GetTreeWidth(c);
                    // A column-level Always wins. Inherit falls back to the grid-level setting.
                    bool showButton = Cols[c].ShowButtons == ShowButtonsEnum.Always ||
                        Cols[c].ShowButtons == ShowButtonsEnum.Inherit &&
                        ShowButtons == ShowButtonsEnum.Always;

                    int r1 = -1;
                    int c1 = -1;
                    int symbolRight = 0;
                    // Without SameSize the transposed bests reset for each column. With SameSize
                    // they persist, so only a cell beating every earlier column becomes the
                    // candidate.
                    if (!sameSize)
                    {
                        bestHeight = 0;
                        bestSymbolRight = 0;
                    }
                    
                    for (int r = row1; r <= row2; r++)
                    {
                        // Editable cells showing buttons always get room for a button, sized as
                        // the system vertical scroll-bar width.
                        int scrollWidth = showButton && CanEditCell(r, c) ?
                            SystemInformation.VerticalScrollBarWidth : 0;
                        int symRight = 0;


                        // Node rows are passed no tree indent because MeasureCellExtent adds the
                        // node's own indent for them.
                        int w = Transposed
                                    ? CalculateCellHeight(g, r, c, skipHidden, skipMerged, true, out symRight)
                                    : MeasureCellExtent(g, true, r, c,
                                                       !Rows[r].IsNode ? treeIndent : 0,
                                                       scrollWidth, skipHidden);

                        // Strict comparison means the first row with the widest value wins a tie.
                        // Its button room is kept for the full measurement.
                        if (!Transposed && w > width)
                        {
                            width = w;
                            symbolRight = scrollWidth;
                            r1 = r;
                            c1 = c;
                        }
                        else if (Transposed && w > 0)
                        {
                            // In transposed mode a taller cell wins. At equal height, the one with
                            // the larger symbolRight wins, and continue skips the tie update
                            // below.
                            if(w >  bestHeight || (w ==  bestHeight && symRight > bestSymbolRight))
                            {
                                bestHeight = w;
                                bestSymbolRight = symRight;
                                r1 = r;
                                c1 = c;
                                continue;
                            }
                        }
                        // An exact tie in height and symbolRight moves the candidate to the later
                        // row, so the last such row is the one measured in full.
                        if(Transposed && w > 0)
                            if (w == bestHeight && symRight == bestSymbolRight)
                            {
                                r1 = r;
                                c1 = c;
                            }
                    }
                    // A candidate exists only if some row produced a usable value. Otherwise the
                    // column is left as it is.
                    if (r1 > -1 && c1 > -1)
                    {
                        int dummy = -1;
                        // The second pass passes false in place of true for the winning cell only,
                        // so the full measurement runs once per column.
                        width = Transposed
                                    ? CalculateCellHeight(g, r1, c1, skipHidden, skipMerged, false, out dummy)
                                    : MeasureCellExtent(g, false, r1, c1,
                                                       !Rows[r1].IsNode ? treeIndent : 0, symbolRight,
                                                       skipHidden);
                    }
                    // Stores the width plus extra, then resets the running width so the next
                    // column starts fresh. For example, a measured width 80 with extra 4 sets the
                    // width to 84.
                    if (!sameSize && width > -1)
                    {
                        Cols[c].Width = width + extra;
                        width = -1;
                    }
                }

            }
            // One width goes to every column in the range, including columns skipped by the type
            // test above.
            if (sameSize && width > -1)
            {
                for (int c = col1; c <= col2; c++)
                {
                    Cols[c].Width = width + extra;
                }
            }
        }

        /// <summary>
        /// Returns -1 when there are no rows, when the row is out of range, when a hidden row is
        /// skipped, or when the cell has no image and no text. Otherwise the result is the style's
        /// measured size plus the indents. Example: a text width of 60 on a node row with indent 16
        /// gives 76. A non-node scrollable row with leftIndent 20 and rightIndent 17 gives 97.
        /// </summary>
        private int MeasureCellExtent(Graphics g, bool self, int row, int col, int leftIndent, int rightIndent, bool skipHidden)
        {
            int rcount = Rows.Count;
            if (rcount == 0 || row >= rcount)
                return -1;

            if (skipHidden && (Rows[row].HeightDisplay == 0))
                return -1;

            Image img;
            CheckEnum check;
            string s = GetDataDisplay(row, col, out img, out check);
            var style = ResolveCellStyle(row, col);

            // Owner-draw mode or a renderer makes measurement raise the owner-draw event with an
            // empty rectangle. Handlers can then swap the text, image or style that gets measured.
            bool hasOwnerDraw = (drawMode == DrawModeEnum.OwnerDraw) || GetRenderer() != null;

            if (hasOwnerDraw || HasOwnerDrawHandlers)
            {
                var imageCs = new CellStyle(style);
                var ea = new OwnerDrawCellEventArgs(this, g, row, col, imageCs, System.Drawing.Rectangle.Empty, s, img, DrawColorMode.Color);
                if (hasOwnerDraw)
                {
                    // The grid's own event is raised first. The extra handlers run only when it
                    // was not marked Handled.
                    RaiseOwnerDrawCell(ea);
                }
                if (HasOwnerDrawHandlers && !ea.Handled)
                {
                    InvokeOwnerDrawHandlers(ea);
                }
                s = ea.Text;
                img = ea.Image;
                style = ea.StyleDisplay;
            }

            // check for checkboxes
            if (img == null && check != CheckEnum.None)
            {
                // Unlike CalculateCellHeight, there is no check-box test here and the text is
                // kept. The measured width therefore covers both the glyph and the text.
                img = GetCheckGlyph(check, style);
            }

            if (img == null)
            {
                if (s == null || s.Length == 0)
                {
                    return -1;
                }
            }

            // The self argument selects between the cheap measuring pass and the full one that the
            // callers make.
            int size = style.MeasureCell(g, self, s, img);

            // Node rows are painted indented by their own level; other rows take the indent given.
            size += Rows[row].IsNode ? Tree.GetIndentWidth(row, col) : leftIndent;

            if (row >= Rows.Fixed)
            {
                // Fixed rows, such as headers, never get the right indent, so button room is added
                // only to scrollable rows.
                size += rightIndent;
            }

            return size;
        }

        /// <summary>
        /// Does auto size of rows not taking hidden columns and merged cells into account.
        /// </summary>
        /// <param name="row1">The starting row.</param>
        /// <param name="col1">The starting column.</param>
        /// <param name="row2">The ending row.</param>
        /// <param name="col2">The ending column.</param>
        /// <param name="extra"> The extra space.</param>
        /// <param name="flags">The <see cref="AutoSizeFlags"/>.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected internal virtual void AutoSizeRows(Graphics g, int row1, int col1, int row2, int col2, int extra, AutoSizeFlags flags)
        {
            if (row2 > Rows.Count - 1)
                row2 = Rows.Count - 1;
            if (col2 > Cols.Count - 1)
                col2 = Cols.Count - 1;

            bool skipHidden = (flags & AutoSizeFlags.IgnoreHidden) != 0;
            bool skipMerged = (flags & AutoSizeFlags.IgnoreMerged) != 0;
            bool sameSize = (flags & AutoSizeFlags.SameSize) != 0;
            int height = -1;
            int bestHeight = 0;
            int bestSymbolRight = 0;
            for (int r = row1; r <= row2; r++)
            {
                int r1 = -1;
                int c1 = -1;
                if (!sameSize)
                {
                    bestHeight = 0;
                    bestSymbolRight = 0;
                }
                for (int c = col1; c <= col2; c++)
                {
                    int symbolRight = 0;
                    // In transposed mode symbolRight stays 0 because MeasureCellExtent does not
                    // report it.
                    int h = Transposed ? MeasureCellExtent(g, true, r, c, 0, 0, skipHidden) : CalculateCellHeight(g, r, c, skipHidden, skipMerged, true, out symbolRight);
                    if (!Transposed && h > 0)
                    {
                        if (h > bestHeight || (h == bestHeight && symbolRight > bestSymbolRight))
                        {
                            bestHeight = h;
                            bestSymbolRight = symbolRight;
                            r1 = r;
                            c1 = c;
                            continue;
                        }
                    }
                    // An exact tie in height and symbolRight moves the candidate to the later
                    // column.
                    if (!Transposed && h > 0 && h == bestHeight && symbolRight == bestSymbolRight)
                    {
                        r1 = r;
                        c1 = c;
                    }
                    else if (Transposed && h > height)
                    {
                        height = h;
                        r1 = r;
                        c1 = c;
                    }
                }
                if (r1 > -1 && c1 > -1)
                {
                    int dummy = -1;
                    height = Transposed ? MeasureCellExtent(g, false, r1, c1, 0, 0, skipHidden) : CalculateCellHeight(g, r1, c1, skipHidden, skipMerged, false, out dummy);
                }
                // Rows with no measurable cell keep their height.
                if (!sameSize && height > -1)
                {
                    // Heights that do not exceed Rows.DefaultSizeDisplay are stored as -1 instead.
                    // Example: with a default of 20, a measured 18 plus extra 0 stores -1, while
                    // 34 stores 34.
                    int newHeight = height + extra;
                    if (newHeight <= Rows.DefaultSizeDisplay)
                    {
                        newHeight = -1;
                    }
                    Rows[r].Height = newHeight;
                    height = -1;
                }
            }
            if (sameSize && height > -1)
            {
                int newHeight = height + extra;
                if (newHeight <= Rows.DefaultSizeDisplay)
                {
                    newHeight = -1;
                }
                // With SameSize, every row in the range gets the same stored value, whether a
                // height or -1.
                for (int r = row1; r <= row2; r++)
                {
                    Rows[r].Height = newHeight;
                }
            }
            // Cleared after every run, so cached per-style heights are reused within one auto-size
            // call and never carried into the next.
            textHeightCache.Clear();
        }

        /// <summary>
        /// Measures the size of <see cref="C1FlexGrid"/> cell, not taking hidden columns and merged cells into account.
        /// </summary>
        /// <param name="row">The row index.</param>
        /// <param name="col">The column index.</param>
        public Size MeasureCellSize(int row, int col)
        {
            // Creates a Graphics for this one measurement and disposes it afterwards.
            using (Graphics g = CreateGraphics())
            {
                return MeasureCellSize(g, row, col);
            }
        }

        /// <summary>
        /// Measures the size of <see cref="C1FlexGrid"/> cell, not taking hidden columns and merged cells into account.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> for the control, as returned by a CreateGraphics.</param>
        /// <param name="row">The row index.</param>
        /// <param name="col">The column index.</param>
        /// <returns> The size of <see cref="C1FlexGrid"/> control.</returns>
        public Size MeasureCellSize(Graphics g, int row, int col)
        {
            // Only the height is measured, with hidden columns skipped and a full measurement. The
            // width is the column's current display width. The height is -1 for a hidden column or
            // an empty cell.
            int height = CalculateCellHeight(g, row, col, true, false, false, out var symbolRight);
            textHeightCache.Clear();
            return new Size(Cols[col].WidthDisplay, height);
        }

        /// <summary>
        /// Caches only single-line text that does not wrap and has no image. The cached value is
        /// the height of "A" in that style, keyed by style name, so every such cell with the same
        /// style gets the same height whatever its text. Returns -1 when the cache does not apply.
        /// </summary>
        internal int GetCachedTextHeight(string s, Image img, Style cs, Graphics g)
        {
            bool canUseCache = !string.IsNullOrEmpty(s) &&
                !s.Contains('\r') && !s.Contains('\n') &&
                (!(bool)cs.GetAttribute("Wrap")) &&
                img == null;
            if (canUseCache && !textHeightCache.ContainsKey(cs.GetName()))
            {
                textHeightCache.Add(cs.GetName(), cs.MeasureRowText(g, 0, "A"));
            }
            if (canUseCache)
            {
                return textHeightCache[cs.GetName()];
            }
            return -1;
        }

        /// <summary>
        /// Calculates the height of <see cref="C1FlexGrid"/> cell.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> for the control, as returned by a CreateGraphics.</param>
        /// <param name="row">The row index.</param>
        /// <param name="col">The column index.</param>
        /// <param name="skipHidden">True to skip the hidden columns; false otherwise.</param>
        /// <param name="skipMerged">True to skip the merged cells; false otherwise.</param>
        /// <returns> The height of <see cref="C1FlexGrid"/> cell.</returns>
        protected virtual int CalculateCellHeight(Graphics g, int row, int col, bool skipHidden, bool skipMerged, bool measureSymbol, out int symbolRight)
        {
            symbolRight = 0;

            int ccount = Cols.Count;
            if (ccount == 0 || col >= ccount)
                return -1;

            if (skipHidden && (Cols[col].WidthDisplay == 0))
                return -1;

            Image img;
            CheckEnum check;
            string s = GetDataDisplay(row, col, out img, out check);
            var style = ResolveCellStyle(row, col);

            // Owner-draw handlers can replace the measured text, image and style, as they do in
            // MeasureCellExtent.
            bool hasOwnerDraw = (drawMode == DrawModeEnum.OwnerDraw) || GetRenderer() != null;

            if (hasOwnerDraw || HasOwnerDrawHandlers)
            {
                var imageCs = new CellStyle(style);
                var ea = new OwnerDrawCellEventArgs(this, g, row, col, imageCs, System.Drawing.Rectangle.Empty, s, img, DrawColorMode.Color);
                if (hasOwnerDraw)
                {
                    RaiseOwnerDrawCell(ea);
                }
                if (HasOwnerDrawHandlers && !ea.Handled)
                {
                    InvokeOwnerDrawHandlers(ea);
                }
                s = ea.Text;
                img = ea.Image;
                style = ea.StyleDisplay;
            }

            // check for checkboxes
            if (img == null && check != CheckEnum.None && IsCellCheckBox(row, col))
            {
                img = GetCheckGlyph(check, style);
                // The text is dropped, so the height follows the glyph alone and
                // GetCachedTextHeight returns -1 for this cell.
                s = null;
            }

            if (img == null)
            {
                if (s == null || s.Length == 0)
                {
                    return -1;
                }
            }

            int cachedHeight = GetCachedTextHeight(s, img, style, g);
            if (cachedHeight >= 0)
            {
                return cachedHeight;
            }
            // Node rows draw their own indent, so only non-node rows lose the tree width.
            int leftIdent = Rows[row].IsNode ? 0 : Tree.GetTreeWidth(col);
            int width = (Transposed ? Rows[row].LayoutWidth : Cols[col].WidthDisplay) - leftIdent;
            // In transposed mode the row's layout width bounds the text, because rows are laid out
            // as columns.
            return style.MeasureHeightWithLimit(g, width, s, img, measureSymbol, out symbolRight);
        }

        #endregion

        #region Sorting
        /// <summary>
        /// Gets current sorted column.
        /// </summary>
        [Browsable(false)]
        public Column SortColumn
        {
            get
            {
                // Returns the first entry of the engine's sorted-column list. It is null when the
                // engine, the list or its first entry is missing.
                if (engine != null && engine.SortedColumns != null && engine.SortedColumns.Count != 0)
                    return engine.SortedColumns[0];
                else
                    return null;
            }
        }
        #endregion

        #region Xp themes

        /// <summary>
        /// Gets or sets whether the control should use Xp themes for displaying row or column headers.
        /// </summary>
        [C1Description("ShowThemedHeaders", "Gets or sets whether the control should use Xp themes for displaying row or column headers.")]
        [DefaultValue(ShowThemedHeadersEnum.Auto)]
        [C1Category("Appearance")]
        public ShowThemedHeadersEnum ShowThemedHeaders
        {
            get { return showThemedHeaders; }
            set
            {
                // Repaints only when the value actually changes.
                if (showThemedHeaders != value)
                {
                    showThemedHeaders = value;
                    Invalidate();
                }
            }
        }

        #endregion

        #region events raising

        /// <summary>
        /// Raises the OnHandleDestroyed event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnHandleDestroyed(System.EventArgs e)
        {
            // Ends any edit before the base handling. The result of FinishEditing is not checked
            // here.
            FinishEditing();
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Raises the OnGotFocus event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnGotFocus(System.EventArgs e)
        {
            // With WithFocus highlighting, gaining focus changes the look of the whole selection,
            // so everything is repainted. Otherwise only the focus cell is repainted, unless
            // scroll-windowing is active.
            if (HighLight == HighLightEnum.WithFocus)
            {
                Invalidate();
            }
            else if (!IsScrollWindowing)
            {
                InvalidatePoint(SelectionManager.GetFocusPoint());
            }            
            base.OnGotFocus(e);
        }
        /// <summary>
        /// Raises the OnLeave event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
        }

        /// <summary>
        /// Raises the OnLostFocus event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnLostFocus(System.EventArgs e)
        {
            // In design mode the grid's own handling runs only when the engine's _forceLostFocus
            // flag is set.
            if (DesignMode && !engine._forceLostFocus)
            {
                base.OnLostFocus(e);
                return;
            }
            if (Capture) Capture = false;
            ResetView();
            // When focus moved to the grid's own editor, the rest is skipped, so the selection's
            // look and the search text stay as they are.
            if (Editor != null && Editor.Focused)
                return;
            if (HighLight == HighLightEnum.WithFocus)
            {
                Invalidate();
            }
            else if (!IsScrollWindowing)
            {
                InvalidatePoint(SelectionManager.GetFocusPoint());
            }
            // Losing focus ends any incremental search.
            if (behavior.HasSearchText())
            {
                behavior.ResetSearch();
            }
            base.OnLostFocus(e);
        }

        #endregion

        #region Keys

        /// <summary>
        /// Gets a value indicating whether the specified key is a regular input key or a special key that requires preprocessing, such as RETURN, which dismisses a forms default dialog box button.
        /// </summary>
        /// <param name="keyData">A <see cref="Keys"/> value that represents the key to test.</param> 
        /// <returns>
        /// If true the specified key is a regular input key; otherwise false.
        /// </returns>
        protected override bool IsInputKey(Keys keyData)
        {
            // Navigation keys the behavior object recognizes are treated as input keys, so they
            // reach OnKeyDown instead of being taken by dialog processing.
            return behavior.IsNavigationKey(keyData) || base.IsInputKey(keyData);
        }

        /// <summary>
        /// Determines whether the specified character is an input character that the control recognizes.
        /// </summary>
        /// <param name="charCode">The character to test.</param>
        /// <returns>
        /// true if the character should be sent directly to the control and not preprocessed; otherwise, false.
        /// </returns>
        protected override bool IsInputChar(char charCode)
        {
            // Every character is treated as input, so all typed characters reach OnKeyPress.
            return true;
        }

        /// <summary>
        /// Raises the OnKeyDown event.
        /// </summary>
        /// <param name="e">An <see cref="KeyEventArgs"/> that contains the event data.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Any key except Ctrl cancels a mouse interaction in progress.
            if (hitTester != null && e.KeyCode != Keys.ControlKey) hitTester.CancelInteraction();

            base.OnKeyDown(e);
            // The KeyDown event runs first, and handlers can set Handled to stop the new-row
            // controller and the behavior object from acting.
            if (e.Handled)
                return;
            if (NewRowController.HandleKeyDown(this, e)) return;
            if (behavior != null)
                behavior.HandleKeyDown(e);
        }

        /// <summary>
        /// Raises the OnKeyPress  event.
        /// </summary>
        /// <param name="e">A <see cref="KeyPressEventArgs"/> that contains the event data.</param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // The public KeyPress event is raised only when no editor is active. The behavior
            // object still gets any key press that was not handled.
            if (Editor == null)
                base.OnKeyPress(e);
            if (!e.Handled && behavior != null)
                if (behavior.HandleKeyPress(e))
                    e.Handled = true;
        }

        #endregion

        #region Mouse

        /// <summary>
        /// X holds the column and Y the row, with -1 meaning no cell. The setter repaints the old
        /// cell, hides the label's tooltip and raises leave for the old cell. It then raises hover
        /// and enter for the new cell, stores it, repaints it and shows the tooltip. The hover
        /// event fires on every change, including a move to no cell.
        /// </summary>
        internal Point HoverCell
        {
            get
            {
                return hoverCell;
            }
            set
            {
                if (value == hoverCell)
                    return;

                // UpdateHoverState reads the hoverCell field, so calling it before and after the
                // assignment repaints both the old and the new cell.
                UpdateHoverState();
                if (hoverCell.X > -1 && hoverCell.Y > -1)
                {
                    if (cellLabel != null)
                        cellLabel.HideTooltip();

                    OnMouseLeaveCell(new RowColEventArgs(hoverCell.Y, hoverCell.X));
                }
                OnMouseHoverCell(EventArgs.Empty);
                if (value.X > -1 && value.Y > -1)
                {
                    OnMouseEnterCell(new RowColEventArgs(value.Y, value.X));
                }
                hoverCell = value;
                UpdateHoverState();
                if (cellLabel != null)
                {
                    if (hoverCell.X > -1 && hoverCell.Y > -1)
                    {
                        cellLabel.ShowTooltip();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing in the Default appearance. Otherwise it repaints the hovered cell only when
        /// its look can depend on hovering: the renderer tracks the mouse, a themed header is
        /// hovered, a header cell has a column filter, or the top-left cell shows the column-picker
        /// button.
        /// </summary>
        private void UpdateHoverState()
        {
            if (View.Appearance == ViewAppearance.Default)
                return;
            
            C1FlexGridRenderer renderer = GetRenderer();
            bool need = renderer != null && renderer.TracksMouse;

            if (!need)
            {
                if (hoverCell.X < Cols.Fixed || hoverCell.Y < Rows.Fixed)
                {
                    if ((drawColumnHeadersThemed && hoverCell.Y < Rows.Fixed) ||
                        (drawRowHeadersThemed && hoverCell.X < Cols.Fixed))
                    {
                        need = true;
                    }
                }
            }
            if (!need)
            {
                if (hoverCell.Y < Rows.Fixed && columnHeaderInfo.GetColumnFilter(hoverCell.X) != null)
                {
                    need = true;
                }
                else
                    if (ColumnPickerInfo.ShowToolButton && hoverCell.Y == 0 && hoverCell.X == 0)
                    {
                        need = true;                        
                    }
            }
            if (need)
                InvalidatePoint(hoverCell);
        }

        /// <summary>
        /// Raises the OnMouseEnter event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnMouseEnter(EventArgs e)
        {
            hitTester.HandleMouseEnter(e);
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Raises the OnMouseLeave event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            // a leave reported while the pointer is still over the grid (Mono's X11 driver sends
            // them, and so does moving onto the cell label) keeps the hover cell and the label
            if (ClientRectangle.Contains(PointToClient(MousePosition)))
            {
                base.OnMouseLeave(e);
                return;
            }
            // Setting no hover cell raises the leave events. Clearing lastMouseArgs makes the next
            // move always count as new.
            HoverCell = new Point(-1, -1);
            if (cellLabel != null)
            {
                if (cellLabel.Visible)
                {
                    cellLabel.HideTooltip();
                }
            }
            lastMouseArgs = null;
            hitTester.HandleMouseLeave(e);
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Raises the OnMouseMove event.
        /// </summary>
        /// <param name="e">An <see cref="MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            // A move counts as new when the click count, wheel delta or position differs from the
            // last handled one. Identical repeats are dropped entirely.
            bool b = null == lastMouseArgs ||
              lastMouseArgs.Clicks != e.Clicks ||
              lastMouseArgs.Delta != e.Delta ||
              lastMouseArgs.Location != e.Location ||
              lastMouseArgs.X != e.X ||
              lastMouseArgs.Y != e.Y;

            if (b || lastMouseArgs.Button != e.Button)
            {
                // A change of button alone still raises MouseMove. It reaches the hit tester only
                // when the previous button was not None, so going from no button to pressed does
                // not reach the hit tester here.
                if (b || lastMouseArgs.Button != MouseButtons.None)
                {
                    hitTester.HandleMouseMove(e);
                }
                base.OnMouseMove(e);
                lastMouseArgs = e;
            }
        }

        /// <summary>
        /// Raises the OnMouseDown event.
        /// </summary>
        /// <param name="e">An <see cref="MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            // All buttons held at this moment are stored for OnDoubleClick. If BeforeMouseDown
            // cancels the press, they are cleared and nothing else runs.
            pressedButtons = Control.MouseButtons;
            var args = new BeforeMouseDownEventArgs(e);
            OnBeforeMouseDown(args);
            if (args.Cancel)
            {
                pressedButtons = MouseButtons.None;
                return;
            }

            if (cellLabel != null)
            {
                cellLabel.HideTooltip();
            }
            
            // A click is ignored when the current edit cannot be committed, such as a value that
            // fails validation; the editor keeps (or takes back) the keyboard.
            if (!FinishEditing()) { Editor?.Focus(); return; }

            if (behavior != null && behavior.HasSearchText())
            {
                behavior.ResetSearch();
            }
            // A single left click first takes focus. If the grid still lacks focus afterwards, the
            // click stops before hit testing and the base MouseDown.
            if (e.Clicks == 1 && ((e.Button & MouseButtons.Left) == MouseButtons.Left))
            {
                if (!Focused) Focus();
                if (!Focused) return;
            }
            if (hitTester != null)
                hitTester.HandleMouseDown(e);
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Raises the OnMouseUp event.
        /// </summary>
        /// <param name="e">An <see cref="MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            // The pressed-cell flag is cleared on every mouse up while a cell editor exists.
            if (cellEditor != null) IsCellPressed = false;
            if (hitTester != null)
                hitTester.HandleMouseUp(e);
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Raises the OnDoubleClick event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnDoubleClick(EventArgs e)
        {
            // BeforeDoubleClick is raised only when exactly the left or exactly the right button
            // was pressed. A combination of buttons skips it.
            if (pressedButtons == MouseButtons.Left || pressedButtons == MouseButtons.Right)
            {
                var args = new BeforeMouseDownEventArgs(this, pressedButtons, 2);
                OnBeforeDoubleClick(args);
                if (args.Cancel)
                {
                    pressedButtons = MouseButtons.None;
                    return;
                }
            }
            // A left double-click asks the hit tester to auto-size at the current pointer
            // position. It passes a new argument object with a click count of 1.
            if (pressedButtons == MouseButtons.Left)
            {
                var local = PointToClient(MousePosition);
                var args = new MouseEventArgs(pressedButtons, 1, local.X, local.Y, 0);
                hitTester.AutoSizeOnDoubleClick(args);
            }
            base.OnDoubleClick(e);
        }

        #endregion Mouse

        #region other events

        /// <summary>
        /// Raises the OnHandleCreated event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            // The scroll size is recomputed once a window handle exists.
            this.UpdateScrollSize();
        }

        #region scroll

        /// <summary>
        /// suppressScrollEvent cancels exactly one scroll and then resets itself. Otherwise the
        /// range visible at the pending position is computed, and the arguments are stored in
        /// scrollRangeArgs for OnAfterScroll to raise. A handler that cancels them cancels the
        /// scroll.
        /// </summary>
        internal override void OnBeforeScroll(System.ComponentModel.CancelEventArgs a)
        {
            if (suppressScrollEvent)
            {
                a.Cancel = true;
                suppressScrollEvent = false;
                return;
            }
            CellRange oldRange = lastScrollRange;
            CellRange newRange = ComputeVisibleRange(PendingScrollPosition);
            scrollRangeArgs = new RangeEventArgs(oldRange, newRange);
            OnBeforeScroll(scrollRangeArgs);
            a.Cancel = scrollRangeArgs.Cancel;
        }

        /// <summary>
        /// Raises the OnScroll event.
        /// </summary>
        /// <param name="sb">A<see cref="ScrollBars"/> that contains the scroll bar = that needs to scroll.</param>        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void OnScroll(ScrollBars sb)
        {
            // With focus, the hover cell is taken again from a hit test, because the content moved
            // under the pointer.
            UpdateVisibleRange();            
            if (Focused)
            {
                var ht = HitTest();
                HoverCell = new Point(ht.Column, ht.Row);
            }
            // With scroll-windowing, the focus cell is repainted. During an edit, the union of the
            // cell and the editor bounds, grown by one pixel, is invalidated, along with copies
            // shifted by the scroll delta in both directions. On a vertical scroll the area also
            // grows by the editor's height above and below.
            if (UseScrollWindow)
            {
                Point curCell = SelectionManager.GetFocusPoint();
                if (Editor == null)
                {
                    InvalidatePoint(curCell);
                }
                else
                {
                    int deltaX = LastScrollPosition.X - ScrollPosition.X;
                    int deltaY = LastScrollPosition.Y - ScrollPosition.Y;
                    
                    var rcRow = GetCellRectDisplay(curCell.Y, curCell.X);
                    //extend cell by 1px for edit state outline
                    var rcEdit = Editor.Bounds;
                    rcEdit.X -= 1;
                    rcEdit.Y -= 1;
                    rcEdit.Width += 1;
                    rcEdit.Height += 1;
                    rcRow = Rectangle.Union(rcRow, rcEdit);
                    if (deltaY != 0)
                    {
                        rcRow.Inflate(0, Editor.Bounds.Height);
                    }
                    Invalidate(rcRow);
                    Rectangle rc = rcRow;
                    rc.Offset(deltaX, deltaY);
                    AddInvalidatedRect(rc);
                    rc = rcRow;
                    rc.Offset(-deltaX, -deltaY);
                    AddInvalidatedRect(rc);
                }
            }
            // On horizontal scrolls, a new or node bottom row that is in view is repainted across
            // the whole row when a new-row watermark is set.
            if (sb == ScrollBars.Horizontal || sb == ScrollBars.Both)
            {
                if (UseScrollWindow && !string.IsNullOrEmpty(NewRowWatermark))
                {
                    int bottomRowIdx = Rows.Count - 1;
                    if (bottomRowIdx >= 0 && BottomRow == bottomRowIdx)
                    {
                        if (Rows[bottomRowIdx].IsNew || Rows[bottomRowIdx].IsNode)
                        {
                            Invalidate(bottomRowIdx, -1);
                        }
                    }
                }
            }
            // Hover ranges are rebuilt from the current hover cell after every scroll.
            ClearHoverRanges();
            UpdateHover(HoverCell.Y, HoverCell.X);
        }

        internal override void OnAfterScroll(CancelEventArgs a)
        {
            // Raises the argument object built by the most recent OnBeforeScroll call.
            OnAfterScroll(scrollRangeArgs);
        }

        /// <summary>
        /// Raises the OnScrollTip event.
        /// </summary>
        /// <param name="newValue">A scroll <see cref="Int32"/> value.</param>
        protected override void OnScrollTip(int newValue)
        {
            // The tip row is found by adding newValue to the midpoint of the first scrollable row.
            // Example: a row spanning 20 to 40 and a newValue of 200 give y 230, and the row at
            // 230 is used. Rows of zero height after it are skipped, but never past the last row.
            // A cancelled tip sets the text to null.
            if (Rows.Count > Rows.Fixed)
            {
                // When fixed and frozen rows use up all rows, there is nothing to scroll to and no
                // tip is shown.
                int newTopRow = (Rows.Fixed + Rows.Frozen);
                if(newTopRow >= Rows.Count)
                {
                    return;
                }
                var y = (Rows[newTopRow].Top + Rows[newTopRow].Bottom)/2 + newValue;
                newTopRow = Rows.GetItemAt(y);
                while (newTopRow < Rows.Count - 1 && Rows[newTopRow].HeightDisplay == 0)
                    newTopRow++;

                ToolTipEventArgs args = new ToolTipEventArgs(newTopRow, LeftCol, ScrollTipTextInternal);
                OnShowScrollTip(args);
                ScrollTipTextInternal = args.Cancel ? null : args.ToolTipText;
            }
        }
        #endregion scroll
        #region GroupDescriptions
        internal GroupDescription GetColumnGroup(int idx)
        {
            // Looks up the group whose property name equals the column's name. A missing column or
            // an empty name yields null.
            return FindGroupByProperty(this.Cols[idx]?.Name);
        }
        internal GroupDescription FindGroupByProperty(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            IEnumerable<GroupDescription> gds = GroupDescriptions;
            if (gds == null || gds.Count() == 0)
                return null;

            // Returns the first description whose PropertyName is equal to the name, compared
            // case-sensitively, or null if none matches.
            return gds.FirstOrDefault(g => g.PropertyName == name);
        }
        #endregion GroupDescriptions
        #endregion Events
    }
}
