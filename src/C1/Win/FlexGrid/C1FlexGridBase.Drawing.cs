/*
 * Paints the grid one row at a time. Each row first draws its scrollable columns clipped to the
 * scrollable area, then its fixed and frozen columns unclipped on top, then an optional watermark
 * for the new row. Each cell is skipped when it is off screen or outside the invalidated area.
 * Otherwise it is reduced to the data, style, highlight ranges and sparkline it shows, then
 * rendered. Owner-draw handlers or a renderer may take over first, and the frozen edge, focus
 * rectangle, editor button and selection marquee are drawn over the content afterwards. The
 * marquee code shares the pens held by MarqueeStyle and resets their Width before each group of
 * lines, so the order of the width assignments and the DrawLine calls matters.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
    public abstract partial class C1FlexGridBase
    {
        #region ** drawing

        /// <summary>
        /// For internal use only.
        /// Draws the cells of a row.
        /// It is called internally by the C1FlexGrid control.
        /// </summary>
        /// <param name="e">A <see cref="PaintEventArgs"/> that contains the event data.</param>
        /// <param name="row">Row index.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected virtual void DrawRow(PaintEventArgs e, int row)
        {
            // Draws in full colour by passing DrawColorMode.Color to the overload that does the
            // work.
            DrawRow(e, row, DrawColorMode.Color);
        }

        /// <summary>
        /// For internal use only.
        /// Draws the cells of a row using the given color mode.
        /// It is called internally by the C1FlexGrid control.
        /// </summary>
        /// <param name="e">A <see cref="PaintEventArgs"/> that contains the event data.</param>
        /// <param name="row">Row index.</param>
        /// <param name="colorMode">Color mode used for drawing.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected virtual void DrawRow(PaintEventArgs e, int row, DrawColorMode colorMode)
        {
            // Out-of-range indices are ignored, so callers may pass any row number without
            // checking.
            if (row >= Rows.Count || row < 0)
                return;

            // A grid with no columns, or a row whose display height is zero (hidden or collapsed),
            // paints nothing.
            if (Cols.Count == 0 || Rows[row].HeightDisplay == 0)
                return;

            // The current clip is kept so it can be put back once the scrollable columns are
            // drawn; the saved region is disposed after it is assigned back.
            Region clip = e.Graphics.Clip;
            // Confines the scrollable columns to the scrollable rectangle so scrolled cells cannot
            // paint over the fixed or frozen area; the two arguments are swapped when Transposed
            // is set.
            e.Graphics.IntersectClip(BuildScrollableRectangle(Transposed ? 0 : 1, Transposed ? 1 : 0));

            // LeftCol and RightCol bound the scrollable columns in view; if either is -1, no
            // scrollable column is drawn.
            int rfMin = LeftCol, rfMax = RightCol;
            if (rfMin > -1 && rfMax > -1)
            {
                for (int col = rfMin; col <= rfMax; col++)
                    DrawCell(e, row, col, colorMode);
            }

            // The clip must be restored before the fixed and frozen columns are drawn, or they
            // would be clipped away by the scrollable rectangle.
            e.Graphics.Clip = clip;
            clip.Dispose();

            // The brush is set aside and DoubleBufferBrush is null while the fixed and frozen
            // cells and the watermark draw, then it is put back at the end of the method.
            Brush savedBrush = DoubleBufferBrush;
            if (savedBrush != null)
            {
                DoubleBufferBrush = null;
            }

            // Fixed and frozen columns sit at indices 0 to cMax-1; with 1 fixed and 2 frozen
            // columns, columns 0, 1 and 2 are drawn here, after the scrollable ones, so they end
            // up on top.
            int cMax = Cols.Fixed + Cols.Frozen;
            for (int col = 0; col < cMax; col++)
                DrawCell(e, row, col, colorMode);

            // draw a NewRowWatermark
            if (!string.IsNullOrEmpty(NewRowWatermark) && Rows[row].IsNew)
            {
                // The watermark is skipped while any part of the new row is selected.
                if (!Selection.ContainsRow(row))
                {
                    // The row's vertical position comes from column 0 and its horizontal extent
                    // from the scrollable rectangle, so the watermark spans the scrolling part of
                    // the row.
                    var rect = GetCellRectDisplay(row, 0);
                    var newRowRect = GetScrollableRectangle(false);
                    newRowRect.Y = rect.Y; newRowRect.Height = rect.Height;
                    Styles.NewRow.Render(e.Graphics, newRowRect, NewRowWatermark, colorMode);
                }
            }

            DoubleBufferBrush = savedBrush;
        }

        /// <summary>
        /// For internal use only.
        /// Draws a single cell.
        /// It is called internally by the C1FlexGrid control.
        /// </summary>
        /// <param name="e">A <see cref="PaintEventArgs"/> that contains the event data.</param>
        /// <param name="row">Row index.</param>
        /// <param name="col">Column index.</param>
        /// <param name="colorMode">Color mode used for drawing.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected virtual int DrawCell(PaintEventArgs e, int row, int col, DrawColorMode colorMode)
        {
            // Every exit from this method returns the column index it was given.
            var rc = GetCellRectDisplay(row, col);
            var client = ClientRectangle;

            // Zero-width cells and cells entirely left or right of the client area are skipped
            // before the clip test.
            if (rc.Width == 0 || rc.Left > client.Right || rc.Right < client.Left)
                return col;
            // Cells outside the current clip region are skipped.
            if (!e.Graphics.IsVisible(rc))
                return col;

            // Cells outside the invalidated area are skipped, except when the parent form is an
            // MDI child, where they are always drawn.
            bool isChildInMdi = _parent != null && _parent.IsMdiChild;
            if (!IntersectsInvalidatedRect(rc) && !isChildInMdi)
                return col;

            // A merged range is drawn once, by its first cell in view, with the data and style of
            // its first cell, into the part of it in view.
            int dataRow = row, dataCol = col;
            // Merging applies only when the grid is a C1FlexGrid: `all` is the whole merged range
            // and `shown` is its part in view. If rows 2 to 5 are merged and only rows 4 and 5 are
            // in view, only cell (4, left column) draws, using row 2's data, into the rectangle of
            // rows 4 and 5.
            var mg = this as C1FlexGrid;
            CellRange all = mg != null ? mg.GetMergedRange(row, col, false) : default(CellRange);
            if (mg != null && !all.IsSingleCell)
            {
                CellRange shown = mg.GetMergedRange(row, col, true);
                if (shown.TopRow != row || shown.LeftCol != col)
                    return col;
                dataRow = all.TopRow;
                dataCol = all.LeftCol;
                // The union of the display rectangles of the first and last shown cells gives the
                // area the merged range covers on screen.
                rc = Rectangle.Union(GetCellRectDisplay(shown.TopRow, shown.LeftCol, false, false), GetCellRectDisplay(shown.BottomRow, shown.RightCol, false, false));
            }

            var img = default(Image);
            var fl = default(CheckEnum);
            // GetDataDisplay returns the text to show and also outputs the cell's image and check
            // state.
            var data = GetDataDisplay(dataRow, dataCol, out img, out fl);
            var st = ResolveCellStyle(dataRow, dataCol);
            // Highlight ranges are found in the display text of the data cell.
            var mbList = FindHighlightRanges(data, dataRow, dataCol);
            var spk = default(Sparkline);
            // The column's single Sparkline object is reused for each of its cells, and its Data
            // is replaced with GetData(row, col) before every draw.
            if (Cols[col].ShowSparkline)
            {
                spk = Cols[col].Sparkline;
                spk.Data = GetData(row, col);
            }

            DrawCellContent(e.Graphics, row, col, st, rc, data, mbList, img, fl, spk, colorMode);
            return col;
        }

        internal void DrawCellContent(Graphics g, int row, int col, Style st, Rectangle rc,
            string str, IList<CharacterRange> mbList, Image img, CheckEnum chk, Sparkline spk, DrawColorMode colorMode = DrawColorMode.Color)
        {
            // The full path, with editor button, check glyph, focus and auto-edit, runs when there
            // is no sparkline, when the cell is being edited, or when the row is a total row;
            // otherwise the sparkline cell is rendered on its own.
            if (spk == null || IsEditingCell(row, col) || Rows.IsTotal(row))
            {
                // currCell is captured before the edit checks. If the cursor status has changed
                // after them, this draw is abandoned and the whole control is invalidated, so the
                // next paint uses the new state.
                var currCell = IsCellCursor(row, col);
                var btnRC = Rectangle.Empty;
                var cellRC = rc;
                var editState = CellEditState.None;
                if (ShowButtonsForCell(row, col) && CanBeginEdit(row, col) && TryGetEditState(row, col, out editState))
                {
                    if (currCell != IsCellCursor(row, col))
                    {
                        Invalidate();
                        return;
                    }
                    // The drop button takes space from the content rectangle, on the right, or on
                    // the left in right-to-left layout by moving X. cellRC keeps the full
                    // rectangle for DrawCellButton.
                    btnRC = cellEditor.GetDropButtonRect(rc, st);
                    rc.Width -= btnRC.Width;
                    if (base.IsRightToLeftLayout)
                        rc.X += btnRC.Width;
                }

                // When a check glyph exists, the cell image is dropped unless Tree.ShowCellLabels
                // is set, and the text is dropped for checkbox cells, leaving only the glyph.
                Image chkImg = GetCheckGlyph(chk, st);
                if (chkImg != null)
                {
                    if (!Tree.ShowCellLabels)
                        img = null;

                    if (IsCellCheckBox(row, col))
                        str = null;
                }

                // Content, then the frozen edge, focus rectangle and button are drawn in this
                // order, each over the previous one.
                RenderCell(g, row, col, st, rc, str, mbList, img, null, colorMode, chkImg);
                DrawFrozenEdges(g, row, col, rc, colorMode);
                DrawCellFocus(g, row, col, st, rc, img, colorMode, chkImg);
                DrawCellButton(g, row, col, st, cellRC, btnRC, editState, colorMode);

                // The focused cursor cell starts its editor as soon as it is painted when no
                // editor is open and EditOnRequest is not set; if an editor appears, the control
                // is invalidated so it repaints around it.
                if (currCell && Focused && cellEditor.EditorControl == null && !HasEditOption(EditFlags.EditOnRequest))
                {
                    cellEditor.TryStartEdit();
                    if (cellEditor.EditorControl != null)
                        Invalidate();
                }
            }
            else
            {
                RenderCell(g, row, col, st, rc, str, mbList, img, spk, colorMode, null);
            }

            // The marquee border is drawn last on both paths, so it sits over the content, focus
            // and button.
            DrawMarqueeBorder(g, row, col, rc, st, colorMode);
        }

        private void DrawMarqueeBorder(Graphics g, int row, int col, Rectangle rect, Style style, DrawColorMode colorMode)
        {
            // A selected cell draws its own marquee sides from selBorder; an unselected cell draws
            // the pieces next to the selection from border.
            var selCell = IsCellSelected(row, col);

            var ms = MarqueeStyle;
            // With Inside alignment, unselected cells never draw anything.
            if (ms.BorderMode == MarqueeBorderMode.None || (ms.BorderAlign == BorderAlign.Inside && !selCell))
                return;

            var border = BorderState.None;
            var selBorder = BorderState.None;
            // ComputeCellBorder fills both flag sets; nothing is drawn when the set that applies
            // to this cell is empty.
            ComputeCellBorder(row, col, ref border, ref selBorder);
            if ((selCell && selBorder == BorderState.None) || (!selCell && border == BorderState.None))
                return;

            // These pens belong to MarqueeStyle and are shared; their Width is overwritten below
            // before each group of lines.
            var borderPen = colorMode == DrawColorMode.Color ? ms.ColorPen : ms.GrayColorPen;
            var bgPen = colorMode == DrawColorMode.Color ? ms.BackgroundPaddingPen : ms.GrayBackgroundPaddingPen;

            // When the direction is BothDifferent, the cell border has separate vertical and
            // horizontal widths; otherwise a single Width serves both.
            var cs = new CellStyle(style);
            var r = rect;
            var vWidth = cs.Border.Direction != BorderDirEnum.BothDifferent ? cs.Border.Width : cs.Border.VerticalWidth;
            var hWidth = cs.Border.Direction != BorderDirEnum.BothDifferent ? cs.Border.Width : cs.Border.HorizontalWidth;
            // For Center alignment the marquee width is split around the grid line by integer
            // division. For ms.Width 3 and vWidth 1: dv = (3-1+1)/2 = 1 and bDv = (3+1+1)/2 = 2,
            // and the two add up to 3.
            var dv = (ms.Width - vWidth + 1) / 2;
            var dh = (ms.Width - hWidth + 1) / 2;
            var bDv = (ms.Width + vWidth + 1) / 2;
            var bDh = (ms.Width + hWidth + 1) / 2;
            var rtl = base.IsRightToLeftLayout;

            // rc bounds the marquee lines, rc2 bounds the background padding lines, and bkgRc is
            // rc2 also inset on sides that only have a corner flag, for the corner pieces.
            Rectangle rc, rc2, bkgRc;

            // In MultiRange mode only background padding is drawn; the method returns before any
            // marquee line.
            if (SelectionMode == SelectionModeEnum.MultiRange)
            {
                // Insets on the flagged sides exclude the cell's own grid lines: on the right and
                // bottom in left-to-right layout, and on the left and bottom in right-to-left
                // layout.
                rc = GetBorderRect(rect,
                   (rtl ? vWidth : 0), 0, (rtl ? 0 : vWidth), hWidth, selBorder, false);
                rc2 = rc;
                bkgRc = GetBorderRect(rect,
                    (rtl ? vWidth : 0), 0, (rtl ? 0 : vWidth), hWidth, selBorder, true);
            }
            else
            {
                if (ms.BorderAlign != BorderAlign.Center)
                {
                    rc = GetBorderRect(rect,
                       (rtl ? vWidth : 0), 0, (rtl ? 0 : vWidth), hWidth, selBorder, false);
                    if (ms.BorderAlign == BorderAlign.Inside)
                    {
                        // With Inside alignment the padding lines sit inside the marquee, inset by
                        // ms.Width on every flagged side.
                        rc2 = GetBorderRect(rc, ms.Width, ms.Width, ms.Width, ms.Width, selBorder, false);
                        bkgRc = GetBorderRect(rc, ms.Width, ms.Width, ms.Width, ms.Width, selBorder, true);
                    }
                    else
                    {
                        rc2 = rc;
                        bkgRc = GetBorderRect(rect,
                            (rtl ? vWidth : 0), 0, (rtl ? 0 : vWidth), hWidth, selBorder, true);
                    }
                }
                else
                {
                    // With Center alignment the marquee uses the full cell, and the padding is
                    // inset by the split widths, the larger part on the trailing side.
                    rc = rect;
                    rc2 = GetBorderRect(rect,
                        (rtl ? bDv : dv), dh, (rtl ? dv : bDv), bDh, selBorder, false);
                    bkgRc = GetBorderRect(rect,
                        (rtl ? bDv : dv), dh, (rtl ? dv : bDv), bDh, selBorder, true);
                }
            }

            var left = (float)rc.Left;
            var top = (float)rc.Top;
            var right = (float)rc.Right;
            var bottom = (float)rc.Bottom;

            var lft = (float)rc2.Left;
            var tp = (float)rc2.Top;
            var rgt = (float)rc2.Right;
            var btm = (float)rc2.Bottom;

            var bgLft = (float)bkgRc.Left;
            var bgTop = (float)bkgRc.Top;
            var bgRgt = (float)bkgRc.Right;
            var bgBtm = (float)bkgRc.Bottom;

            float half;

            // Draw background
            if (selCell && ms.BackgroundPadding != Padding.Empty)
            {
                int otherPadding;

                // left line
                bgPen.Width = (rtl ? ms.BackgroundPadding.Right : ms.BackgroundPadding.Left);
                half = bgPen.Width / 2f;
                if (BorderStateExtensions.HasLeft(selBorder))
                    g.DrawLine(bgPen, lft + half, tp, lft + half, btm);

                // When only the bottom-left corner flag is set, the cell is a corner cell with no left or
                // bottom edge of its own. Short pieces carry the padding out to the cell edge so
                // neighbouring lines join.
                if (BorderStateExtensions.IsBottomLeftOnly(selBorder))
                {
                    otherPadding = ms.BackgroundPadding.Bottom;
                    g.DrawLine(bgPen, bgLft + half, bgBtm - otherPadding, bgLft + half, r.Bottom);
                }

                // top line
                bgPen.Width = ms.BackgroundPadding.Top;
                half = bgPen.Width / 2f;
                if (BorderStateExtensions.HasTop(selBorder))
                    g.DrawLine(bgPen, lft, tp + half, rgt, tp + half);

                // Top corner-only cells get a horizontal stub that runs from the padded edge out
                // to the cell edge.
                if (BorderStateExtensions.IsTopRightOnly(selBorder))
                {
                    otherPadding = (rtl ? ms.BackgroundPadding.Left : ms.BackgroundPadding.Right);
                    g.DrawLine(bgPen, bgRgt - otherPadding, bgTop + half, r.Right, bgTop + half);
                }

                if (BorderStateExtensions.IsTopLeftOnly(selBorder))
                {
                    otherPadding = (rtl ? ms.BackgroundPadding.Right : ms.BackgroundPadding.Left);
                    g.DrawLine(bgPen, r.Left, bgTop + half, bgLft + otherPadding, bgTop + half);
                }

                // Right vertical
                bgPen.Width = (rtl ? ms.BackgroundPadding.Left : ms.BackgroundPadding.Right);
                half = bgPen.Width / 2f;
                if (BorderStateExtensions.HasRight(selBorder))
                    g.DrawLine(bgPen, rgt - half, tp, rgt - half, btm);

                // A bottom-right corner-only cell extends its right padding line down to the cell
                // bottom.
                if (BorderStateExtensions.IsBottomRightOnly(selBorder))
                {
                    otherPadding = ms.BackgroundPadding.Bottom;
                    g.DrawLine(bgPen, bgRgt - half, bgBtm - otherPadding, bgRgt - half, r.Bottom);
                }

                // bottom line
                bgPen.Width = ms.BackgroundPadding.Bottom;
                half = bgPen.Width / 2f;
                if (BorderStateExtensions.HasBottom(selBorder))
                    g.DrawLine(bgPen, lft, btm - half, rgt, btm - half);

                if (BorderStateExtensions.IsBottomLeftOnly(selBorder))
                {
                    otherPadding = (rtl ? ms.BackgroundPadding.Right : ms.BackgroundPadding.Left);
                    g.DrawLine(bgPen, r.Left, bgBtm - half, bgLft + otherPadding, bgBtm - half);
                }

                if (BorderStateExtensions.IsBottomRightOnly(selBorder))
                {
                    otherPadding = (rtl ? ms.BackgroundPadding.Left : ms.BackgroundPadding.Right);
                    g.DrawLine(bgPen, bgRgt - otherPadding, bgBtm - half, r.Right, bgBtm - half);
                }
            }

            // MultiRange draws padding only, and a marquee narrower than 1 pixel draws no lines.
            if (SelectionMode == SelectionModeEnum.MultiRange)
                return;

            if (ms.Width < 1)
                return;

            if (selCell)
            {
                // For a selected cell, Inside uses ms.Width on every side. Center uses bDv on the
                // trailing vertical side, dv on the leading one, dh on top and bDh on the bottom.
                // Outside draws nothing for selected cells and returns below.
                if (ms.BorderAlign == BorderAlign.Inside || ms.BorderAlign == BorderAlign.Center)
                {
                    if (ms.BorderAlign == BorderAlign.Inside)
                        borderPen.Width = ms.Width;

                    if (ms.BorderAlign == BorderAlign.Center)
                        borderPen.Width = bDv;

                    half = borderPen.Width / 2f;

                    // The trailing vertical side (right, or left in right-to-left layout) is drawn
                    // first, while the pen holds the trailing width.
                    if (!rtl && BorderStateExtensions.HasRight(selBorder))
                        g.DrawLine(borderPen, right - half, top, right - half, bottom);

                    if (rtl && BorderStateExtensions.HasLeft(selBorder))
                        g.DrawLine(borderPen, left + half, bottom, left + half, top);

                    if (ms.BorderAlign == BorderAlign.Center) { borderPen.Width = dv; half = borderPen.Width / 2f; }
                    if (!rtl && BorderStateExtensions.HasLeft(selBorder))
                        g.DrawLine(borderPen, left + half, top, left + half, bottom);

                    if (rtl && BorderStateExtensions.HasRight(selBorder))
                        g.DrawLine(borderPen, right - half, top, right - half, bottom);

                    if (ms.BorderAlign == BorderAlign.Center) { borderPen.Width = dh; half = borderPen.Width / 2f; }
                    if (BorderStateExtensions.HasTop(selBorder))
                        g.DrawLine(borderPen, left, top + half, right, top + half);

                    if (ms.BorderAlign == BorderAlign.Center) { borderPen.Width = bDh; half = borderPen.Width / 2f; }
                    if (BorderStateExtensions.HasBottom(selBorder))
                        g.DrawLine(borderPen, left, bottom - half, right, bottom - half);
                }
            }

            // The rest draws only for unselected cells that border the selection, with Outside or
            // Center alignment.
            if (selCell || ms.BorderAlign == BorderAlign.Inside)
                return;

            var leftVer = 0f; var topVer = 0f;
            var rightVer = 0f; var bottomVer = 0f;

            // With Outside alignment the grid-line insets are dropped for column 0 on the vertical
            // side and for row 0 on the bottom. Each corner stub extends ms.Width past the cell.
            if (ms.BorderAlign == BorderAlign.Outside)
            {
                rc = GetBorderRect(rect,
                   (rtl && col != 0 ? vWidth : 0), 0, (rtl || col == 0 ? 0 : vWidth), (row == 0 ? 0 : hWidth), border, false);
                bkgRc = GetBorderRect(rect,
                   (rtl && col != 0 ? vWidth : 0), 0, (rtl || col == 0 ? 0 : vWidth), (row == 0 ? 0 : hWidth), border, true);
                bottomVer = topVer = rightVer = leftVer = ms.Width;
            }

            // With Center alignment the full cell rectangle is used and the stub lengths come from
            // the split widths.
            if (ms.BorderAlign == BorderAlign.Center)
            {
                bkgRc = rc = rect;
                leftVer = (rtl ? bDv : dv);
                rightVer = (rtl ? dv : bDv);
                topVer = dh;
                bottomVer = bDv;
            }

            left = (float)rc.Left;
            top = (float)rc.Top;
            right = (float)rc.Right;
            bottom = (float)rc.Bottom;

            bgLft = (float)bkgRc.Left;
            bgTop = (float)bkgRc.Top;
            bgRgt = (float)bkgRc.Right;
            bgBtm = (float)bkgRc.Bottom;

            if (ms.BorderAlign == BorderAlign.Outside)
                borderPen.Width = ms.Width;

            if (ms.BorderAlign == BorderAlign.Center)
            {
                borderPen.Width = dh;
            }
            half = borderPen.Width / 2f;

            // Straight edges span the whole rectangle; corner-only flags add short horizontal
            // stubs that run from the cell edge outward by the stub length, mirrored in
            // right-to-left layout.
            if (BorderStateExtensions.HasTop(border))
                g.DrawLine(borderPen, left, top + half, right, top + half);

            if (rtl && BorderStateExtensions.IsTopLeftOnly(border))
                g.DrawLine(borderPen, rect.Left - leftVer, bgTop + half, bgLft, bgTop + half);

            if (!rtl && BorderStateExtensions.IsTopLeftOnly(border))
                g.DrawLine(borderPen, bgLft - leftVer, bgTop + half, rect.Left, bgTop + half);

            if (rtl && BorderStateExtensions.IsTopRightOnly(border))
                g.DrawLine(borderPen, rect.Right, bgTop + half, bgRgt + rightVer, bgTop + half);

            if (!rtl && BorderStateExtensions.IsTopRightOnly(border))
                g.DrawLine(borderPen, bgRgt - rightVer, bgTop + half, rect.Right, bgTop + half);

            if (ms.BorderAlign == BorderAlign.Center)
            {
                borderPen.Width = bDh;
                half = borderPen.Width / 2f;
            }

            if (BorderStateExtensions.HasBottom(border))
                g.DrawLine(borderPen, left, bottom - half, right, bottom - half);

            if (rtl && BorderStateExtensions.IsBottomLeftOnly(border))
                g.DrawLine(borderPen, rect.Left - leftVer, bgBtm - half, bgLft, bgBtm - half);

            if (!rtl && BorderStateExtensions.IsBottomLeftOnly(border))
                g.DrawLine(borderPen, bgLft - leftVer, bgBtm - half, rect.Left, bgBtm - half);

            if (rtl && BorderStateExtensions.IsBottomRightOnly(border))
                g.DrawLine(borderPen, rect.Right, bgBtm - half, bgRgt + rightVer, bgBtm - half);

            if (!rtl && BorderStateExtensions.IsBottomRightOnly(border))
                g.DrawLine(borderPen, bgRgt - rightVer, bgBtm - half, rect.Right, bgBtm - half);

            if (ms.BorderAlign == BorderAlign.Center)
            {
                borderPen.Width = rtl ? bDv : dv;
                half = borderPen.Width / 2f;
            }

            // Vertical edges and vertical corner stubs follow, the leading side then the trailing
            // side, with the sides swapped in right-to-left layout.
            if (rtl && BorderStateExtensions.HasRight(border))
                g.DrawLine(borderPen, right - half, top, right - half, bottom);

            if (!rtl && BorderStateExtensions.HasLeft(border))
                g.DrawLine(borderPen, left + half, top, left + half, bottom);

            if (rtl && BorderStateExtensions.IsBottomRightOnly(border))
                g.DrawLine(borderPen, bgRgt - half, bgBtm - bottomVer, bgRgt - half, rect.Bottom);

            if (rtl && BorderStateExtensions.IsTopRightOnly(border))
                g.DrawLine(borderPen, bgRgt - half, rect.Top - topVer, bgRgt - half, bgTop);

            if (!rtl && BorderStateExtensions.IsBottomLeftOnly(border))
                g.DrawLine(borderPen, bgLft + half, bgBtm - bottomVer, bgLft + half, rect.Bottom);

            if (!rtl && BorderStateExtensions.IsTopLeftOnly(border))
                g.DrawLine(borderPen, rect.Left + half, rect.Top - topVer, rect.Left + half, bgTop);

            if (ms.BorderAlign == BorderAlign.Center)
            {
                borderPen.Width = rtl ? bDv : dv;
                half = borderPen.Width / 2f;
            }

            if (rtl && BorderStateExtensions.HasLeft(border))
                g.DrawLine(borderPen, left + half, top, left + half, bottom);

            if (!rtl && BorderStateExtensions.HasRight(border))
                g.DrawLine(borderPen, right - half, top, right - half, bottom);

            if (rtl && BorderStateExtensions.IsBottomLeftOnly(border))
                g.DrawLine(borderPen, bgLft + half, bgBtm - bottomVer, bgLft + half, rect.Bottom);

            if (rtl && BorderStateExtensions.IsTopLeftOnly(border))
                g.DrawLine(borderPen, bgLft + half, rect.Top - topVer, bgLft + half, bgTop);

            if (!rtl && BorderStateExtensions.IsBottomRightOnly(border))
                g.DrawLine(borderPen, bgRgt - half, bgBtm - bottomVer, bgRgt - half, rect.Bottom);

            if (!rtl && BorderStateExtensions.IsTopRightOnly(border))
                g.DrawLine(borderPen, bgRgt - half, rect.Top - topVer, bgRgt - half, bgTop);
        }

        /// <summary>
        /// Insets rc on each side whose flag is set; with onBackground, corner flags count too.
        /// Width loses both insets because X already moved: for rc (0,0,100,20) with left 2 and
        /// right 3, X becomes 2 and Width becomes 95, so the right edge lands at 97.
        /// </summary>
        private Rectangle GetBorderRect(Rectangle rc, int left, int top, int right, int bottom, BorderState drawType, bool onBackground)
        {
            var rcResult = rc;
            bool leftChanged = false, topChanged = false;

            if (BorderStateExtensions.HasLeft(drawType) || (onBackground && BorderStateExtensions.HasLeftCorner(drawType)))
            {
                rcResult.X += left;
                leftChanged = true;
            }

            if (BorderStateExtensions.HasTop(drawType) || (onBackground && BorderStateExtensions.HasTopCorner(drawType)))
            {
                rcResult.Y += top;
                topChanged = true;
            }

            if (BorderStateExtensions.HasRight(drawType) || (onBackground && BorderStateExtensions.HasRightCorner(drawType)))
            {
                rcResult.Width -= right + (leftChanged ? left : 0);
            }

            if (BorderStateExtensions.HasBottom(drawType) || (onBackground && BorderStateExtensions.HasBottomCorner(drawType)))
            {
                rcResult.Height -= bottom + (topChanged ? top : 0);
            }

            return rcResult;
        }

        /// <summary>
        /// True only for edit states that come with a drop-down or button.
        /// </summary>
        private bool CanEditCell(int row, int col)
        {
            CellEditState state;
            return TryGetEditState(row, col, out state);
        }

        /// <summary>
        /// state is always assigned from the editor. The result is true only for DropDown, Button,
        /// ButtonFixed, Combo and Calendar.
        /// </summary>
        private bool TryGetEditState(int row, int col, out CellEditState state)
        {
            state = cellEditor.GetEditState(row, col);
            switch (state)
            {
                case CellEditState.DropDown:
                case CellEditState.Button:
                case CellEditState.ButtonFixed:
                case CellEditState.Combo:
                case CellEditState.Calendar:
                    return true;
                default:
                    return false;
            }
        }

        private void DrawCellFocus(Graphics g, int row, int col, Style st, Rectangle rc, Image img,
            DrawColorMode colorMode = DrawColorMode.Color, Image checkImg = null)
        {
            // The focus rectangle is drawn only for the cursor cell of a focused grid, when
            // FocusRectStyle is not None and the cell is not fixed.
            if (IsCellCursor(row, col) && Focused && FocusRectStyle != FocusRectEnum.None && !IsCellFixed(row, col))
            {
                rc = st.GetBounds(rc);
                // In tree cells with an indent, when the bounds are wider than 12 pixels, the
                // rectangle shrinks to the text bounds and excludes the indent. The shift of X
                // past the indent applies only in left-to-right layout.
                int indent = engine.Tree.GetIndentWidth(row, col);
                if (indent > 0 && rc.Width > 12)
                {
                    rc = st.GetTextBounds(rc, img, checkImg);
                    if (!base.IsRightToLeftLayout)
                        rc.X += indent;
                    rc.Width -= indent;
                }
                DrawFocusRectStyle(g, rc, FocusRectStyle, colorMode);
            }
        }

        private void DrawCellButton(Graphics g, int row, int col, Style st, Rectangle rc, Rectangle btnRect,
            CellEditState state, DrawColorMode colorMode = DrawColorMode.Color)
        {
            // An empty button rectangle means the cell has no button.
            if (btnRect.Width <= 0)
                return;

            var buttonState = IsCellPressed ? ButtonState.Flat : ButtonState.Normal;
            st.DrawWithStyle(g, rc, string.Empty, null, BorderDefaults.Background, colorMode, null);
            switch (state)
            {
                case CellEditState.DropDown:
                case CellEditState.Combo:
                case CellEditState.Calendar:
                    // Drop-down, combo and calendar faces are drawn only while the cell is not
                    // being edited.
                    if (!IsEditingCell(row, col))
                        DrawButtonFace(g, btnRect, buttonState);
                    return;
                case CellEditState.Button:
                case CellEditState.ButtonFixed:
                    // Button cells draw a border, then CellButtonImage if set, otherwise "..." in
                    // the grid's button style.
                    DrawButtonBorder(g, btnRect, buttonState);
                    Style btnStyle = GridContext.ButtonStyle;
                    if (CellButtonImage != null)
                        btnStyle.DrawImageOnly(g, btnRect, CellButtonImage, colorMode, null);
                    else
                        btnStyle.DrawString(g, btnRect, "...", colorMode, null);
                    return;
                default:
                    return;
            }
        }

        internal void DrawFrozenEdges(Graphics g, int row, int col, Rectangle rc, DrawColorMode colorMode = DrawColorMode.Color)
        {
            // Marks the bottom of the last visible frozen row with a 1-pixel line in the EmptyArea
            // brush. For 1 fixed and 3 frozen rows the search starts at row 3 and steps back over
            // hidden rows, never going below Rows.Fixed.
            if (Rows.Frozen > 0)
            {
                int lastRow = Rows.Fixed + Rows.Frozen - 1;
                for (; !Rows[lastRow].Visible && lastRow > Rows.Fixed; lastRow--)
                {
                }
                if (row == lastRow)
                {
                    CellStyle cs = Styles[CellStyleEnum.EmptyArea];
                    if (cs.BackgroundBrush != null)
                    {
                        if (colorMode == DrawColorMode.Grayscale)
                        {
                            // In grayscale mode a temporary grey brush is made from the EmptyArea
                            // brush and disposed after use.
                            using (Brush brush = ImagePainter.ToGrayscale(cs.BackgroundBrush))
                            {
                                g.FillRectangle(brush, rc.X, rc.Bottom - 1, rc.Width + 1, 1);
                            }
                        }
                        else
                        {
                            g.FillRectangle(cs.BackgroundBrush, rc.X, rc.Bottom - 1, rc.Width + 1, 1);
                        }
                    }
                }
            }

            // The last visible frozen column gets a 1-pixel vertical line on its right edge, or
            // its left edge in right-to-left layout.
            if (Cols.Frozen > 0)
            {
                int lastCol = Cols.Fixed + Cols.Frozen - 1;
                for (; !Cols[lastCol].Visible && lastCol > Cols.Fixed; lastCol--)
                {
                }
                if (col == lastCol)
                {
                    CellStyle cs = Styles[CellStyleEnum.EmptyArea];
                    if (cs.BackgroundBrush != null)
                    {
                        int x = base.IsRightToLeftLayout ? rc.X : rc.Right - 1;
                        if (colorMode == DrawColorMode.Grayscale)
                        {
                            using (Brush brush = ImagePainter.ToGrayscale(cs.BackgroundBrush))
                            {
                                g.FillRectangle(brush, x, rc.Y, 1, rc.Height);
                            }
                        }
                        else
                        {
                            g.FillRectangle(cs.BackgroundBrush, x, rc.Y, 1, rc.Height);
                        }
                    }
                }
            }
        }

        private void DrawFocusRectStyle(Graphics g, Rectangle rc, FocusRectEnum focusRect, DrawColorMode colorMode = DrawColorMode.Color)
        {
            switch (focusRect)
            {
                case FocusRectEnum.Light:
                    // Light draws one dotted focus rectangle; Heavy adds a second one 1 pixel
                    // inside it.
                    ControlPaint.DrawFocusRectangle(g, rc);
                    return;
                case FocusRectEnum.Heavy:
                    ControlPaint.DrawFocusRectangle(g, rc);
                    rc.Inflate(-1, -1);
                    ControlPaint.DrawFocusRectangle(g, rc);
                    return;
                case FocusRectEnum.Solid:
                    // DrawRectangle paints the right and bottom edges at X+Width and Y+Height, so
                    // both are reduced by 1 to keep the outline inside the cell.
                    rc.Width--;
                    rc.Height--;
                    Pen pen = new Pen(Styles.Highlight.BackColor);
                    if (colorMode == DrawColorMode.Grayscale)
                        pen = ImagePainter.ToGrayscalePen(pen);
                    g.DrawRectangle(pen, rc);
                    pen.Dispose();
                    return;
                case FocusRectEnum.Inset:
                    // Inset and Raised draw 3D borders through Win32.DrawBorder3D.
                    C1.Util.Win.Win32.DrawBorder3D(g, rc, Border3DStyle.SunkenInner);
                    return;
                case FocusRectEnum.Raised:
                    C1.Util.Win.Win32.DrawBorder3D(g, rc, Border3DStyle.RaisedOuter);
                    return;
                default:
                    return;
            }
        }

        internal void RenderCell(Graphics g, int row, int col, Style s, Rectangle rc, string str,
            IList<CharacterRange> mbList, Image img, Sparkline spk,
            DrawColorMode colorMode = DrawColorMode.Color, Image checkImg = null)
        {
            // Owner draw is raised when DrawMode is OwnerDraw or a renderer exists; registered
            // owner-draw handlers are invoked as well, unless an earlier step has already handled
            // the event.
            var raiseOwnerDraw = drawMode == DrawModeEnum.OwnerDraw || GetRenderer() != null;
            if (raiseOwnerDraw || HasOwnerDrawHandlers)
            {
                // Handlers receive a new CellStyle built from s and may change the text, image and
                // display style before default drawing.
                var cs = new CellStyle(s);
                var e = new OwnerDrawCellEventArgs(this, g, row, col, cs, rc, str, mbList, img, spk, colorMode, checkImg);

                if (raiseOwnerDraw)
                    RaiseOwnerDrawCell(e);
                if (HasOwnerDrawHandlers && !e.Handled)
                    InvokeOwnerDrawHandlers(e);
                // A handled event means the handler drew the cell, so nothing more is drawn.
                if (e.Handled) return;

                // Update only neccessary properties, dont allow change the others
                str = e.Text;
                img = e.Image;
                s = e.StyleDisplay;
            }

            // Default drawing covers all parts of the cell, DrawCellFlags.All.
            DrawCellCore(g, row, col, s, rc, str, mbList, img, DrawCellFlags.All, spk, colorMode, checkImg);
        }

        internal void RaiseOwnerDrawCell(OwnerDrawCellEventArgs e)
        {
            // IsOwnerDrawing is true only while the event and renderer run. The renderer is
            // skipped when the event was handled or is only measuring.
            IsOwnerDrawing = true;
            if (DrawMode == DrawModeEnum.OwnerDraw)
                OnOwnerDrawCell(e);
            if (!e.Handled && !e.Measuring)
            {
                var renderer = GetRenderer();
                if (renderer != null) renderer.OnDrawCell(this, e);
            }
            IsOwnerDrawing = false;
        }

        /// <summary>
        /// For internal use only.
        /// Draws the content of a cell.
        /// It is called internally by the C1FlexGrid control.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object used to draw.</param>
        /// <param name="row">Row index.</param>
        /// <param name="col">Column index.</param>
        /// <param name="s">Style used to draw the cell.</param>
        /// <param name="rc">Cell rectangle.</param>
        /// <param name="str">Text to draw.</param>
        /// <param name="img">Image to draw.</param>
        /// <param name="flags">Parts of the cell to draw.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal void DrawCellBase(Graphics g, int row, int col, Style s, Rectangle rc,
            string str, Image img, DrawCellFlags flags)
        {
            // Uses full colour by passing DrawColorMode.Color.
            DrawCellBase(g, row, col, s, rc, str, img, flags, DrawColorMode.Color);
        }

        /// <summary>
        /// For internal use only.
        /// Draws the content of a cell using the given color mode.
        /// It is called internally by the C1FlexGrid control.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object used to draw.</param>
        /// <param name="row">Row index.</param>
        /// <param name="col">Column index.</param>
        /// <param name="s">Style used to draw the cell.</param>
        /// <param name="rc">Cell rectangle.</param>
        /// <param name="str">Text to draw.</param>
        /// <param name="img">Image to draw.</param>
        /// <param name="flags">Parts of the cell to draw.</param>
        /// <param name="colorMode">Color mode used for drawing.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal void DrawCellBase(Graphics g, int row, int col, Style s, Rectangle rc,
            string str, Image img, DrawCellFlags flags, DrawColorMode colorMode = DrawColorMode.Color)
        {
            // Draws without highlight ranges, sparkline or check glyph, using only the parts
            // chosen by flags.
            DrawCellCore(g, row, col, s, rc, str, null, img, flags, null, colorMode, null);
        }

        #endregion
    }
}
