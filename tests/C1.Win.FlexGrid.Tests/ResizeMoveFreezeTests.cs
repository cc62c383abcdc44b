/*
 * Drives column and row resizing, column moving, freezing, pinning and auto-sizing with simulated
 * mouse input on a TestHost grid. It checks the resulting sizes, column order and frozen counts,
 * and the Before/After events each gesture raises. Host builds the shared fixture, whose columns 1
 * to 4 carry the names c1 to c4 so that Names can read the order back after a move. Spot scans a
 * cell with HitTest to locate a resize border, freeze edge or pin glyph, rather than computing it.
 * DoubleClick follows a click with a double-click message and a button-up message sent through
 * WndProc.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 17: columns and rows are resized, moved, frozen and pinned with the mouse, with their
    /// Before/After events; auto-size fits the content.
    /// </summary>
    public class ResizeMoveFreezeTests
    {
        /// <summary>
        /// Builds a 500×300 host with 6 rows and 5 columns; the loop starts at column 1 and writes
        /// each name both as the column's Name and as its header text in row 0.
        /// </summary>
        static TestHost Host()
        {
            var host = new TestHost(width: 500, height: 300);
            var grid = host.Grid;
            grid.Rows.Count = 6;
            grid.Cols.Count = 5;
            for (int c = 1; c < 5; c++)
            {
                grid.Cols[c].Name = "c" + c;
                grid[0, c] = "c" + c;
            }
            TestHost.Pump();
            return host;
        }

        /// <summary>A point of the cell (or its borders) where the grid's hit test gives <paramref name="type"/>.</summary>
        internal static Point Spot(C1FlexGridBase grid, int row, int col, HitTestTypeEnum type)
        {
            var rc = grid.GetCellRect(row, col);
            // Grows the scan area by 2 pixels on each side so it also covers borders just outside
            // the cell: a 60×20 rectangle at (100,0) becomes 64×24 at (98,-2).
            rc.Inflate(2, 2);
            for (int x = rc.Left; x < rc.Right; x++)
                for (int y = rc.Top; y < rc.Bottom; y++)
                {
                    // a border belongs to the cell it ends (the hit gives that row and column)
                    var ht = grid.HitTest(x, y);
                    // A ColumnFreeze hit matches at any row and column; every other type matches
                    // only where the hit reports the requested cell.
                    if (ht.Type == type && (type == HitTestTypeEnum.ColumnFreeze || ht.Row == row && ht.Column == col))
                        return new Point(x, y);
                }
            // Reached only if no pixel of the scanned area gives the requested type; the message
            // names the type and the cell.
            throw new InvalidOperationException(type + " not found in cell " + row + "," + col);
        }

        /// <summary>
        /// A double click as the window messages of one arrive (down, up, double-click, up), with
        /// the pointer and the X11 driver's button state where they would be.
        /// </summary>
        static void DoubleClick(Control c, Point p)
        {
            // The click supplies the first down and up; the pointer is then placed on the spot so
            // the following messages arrive where the cursor is.
            UserInput.Click(c, p);
            Cursor.Position = c.PointToScreen(p);
            var x11 = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            var state = x11.GetField("MouseState", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            var wndProc = typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // Packs the client point with Y in the high 16 bits and X in the low 16 bits: (30,10)
            // gives 0x000A001E.
            var lParam = (IntPtr)((p.Y << 16) | (p.X & 0xFFFF));
            // The driver's static MouseState reports Left during the double-click message and None
            // before the button-up, as a real press and release would.
            state.SetValue(null, MouseButtons.Left);
            wndProc.Invoke(c, new object[] { Message.Create(c.Handle, 0x203, (IntPtr)1, lParam) });   // WM_LBUTTONDBLCLK
            state.SetValue(null, MouseButtons.None);
            wndProc.Invoke(c, new object[] { Message.Create(c.Handle, 0x202, IntPtr.Zero, lParam) }); // WM_LBUTTONUP
            // Lets the grid handle what the messages started before the caller checks the column
            // width.
            TestHost.Pump();
        }

        static Point Center(C1FlexGridBase grid, int row, int col)
        {
            var rc = grid.GetCellRect(row, col);
            // Integer halves: a cell at X 40 with width 75 gives x = 77.
            return new Point(rc.X + rc.Width / 2, rc.Y + rc.Height / 2);
        }

        static List<string> Names(C1FlexGridBase grid)
        {
            var names = new List<string>();
            // Starts at 1 so column 0 is left out, giving the order of c1 to c4 only.
            for (int c = 1; c < grid.Cols.Count; c++)
                names.Add(grid.Cols[c].Name);
            return names;
        }

        [Fact]
        public void DraggingAHeaderBorder_ResizesTheColumn_WithItsEvents()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                var events = new List<string>();
                grid.BeforeResizeColumn += (s, e) => events.Add("before " + e.Col);
                grid.AfterResizeColumn += (s, e) => events.Add("after " + e.Col);
                // Width is read before the drag, so the expected result is this width plus the
                // 30-pixel drag distance.
                int width = grid.Cols[2].WidthDisplay;

                var p = Spot(grid, 0, 2, HitTestTypeEnum.ColumnResize);
                UserInput.Drag(grid, p, new Point(p.X + 30, p.Y));

                Assert.Equal(width + 30, grid.Cols[2].WidthDisplay);
                // One drag raises exactly one Before and one After event, both for column 2.
                Assert.Equal(new[] { "before 2", "after 2" }, events);

                // a row header border resizes the row
                grid.AllowResizing = AllowResizingEnum.Both;
                int height = grid.Rows[2].HeightDisplay;
                p = Spot(grid, 2, 0, HitTestTypeEnum.RowResize);
                UserInput.Drag(grid, p, new Point(p.X, p.Y + 12));
                Assert.Equal(height + 12, grid.Rows[2].HeightDisplay);
            }
        }

        [Fact]
        public void Resizing_FollowsTheRulesOfAllowResizing()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.AllowResizing = AllowResizingEnum.None;
                var rc = grid.GetCellRect(0, 2);
                // With resizing off, the pixel just inside the header's right edge must not report
                // ColumnResize.
                Assert.NotEqual(HitTestTypeEnum.ColumnResize, grid.HitTest(rc.Right - 1, rc.Y + 2).Type);

                // a cancelled BeforeResizeColumn keeps the width
                grid.AllowResizing = AllowResizingEnum.Columns;
                RowColEventHandler cancel = (s, e) => e.Cancel = true;
                grid.BeforeResizeColumn += cancel;
                int width = grid.Cols[2].WidthDisplay;
                var p = Spot(grid, 0, 2, HitTestTypeEnum.ColumnResize);
                UserInput.Drag(grid, p, new Point(p.X + 30, p.Y));
                Assert.Equal(width, grid.Cols[2].WidthDisplay);
                grid.BeforeResizeColumn -= cancel;

                // uniform resizing sets the default size of all columns
                grid.AllowResizing = AllowResizingEnum.ColumnsUniform;
                p = Spot(grid, 0, 2, HitTestTypeEnum.ColumnResize);
                UserInput.Drag(grid, p, new Point(p.X + 20, p.Y));
                // The 20-pixel drag on column 2 becomes the default size, and column 4, which was
                // never dragged, takes the same width.
                Assert.Equal(width + 20, grid.Cols.DefaultSize);
                Assert.Equal(width + 20, grid.Cols[4].WidthDisplay);
            }
        }

        [Fact]
        public void DraggingAColumnHeader_MovesTheColumn_WithItsEvents()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.AllowDragging = AllowDraggingEnum.Columns;
                var events = new List<string>();
                grid.BeforeDragColumn += (s, e) => events.Add("before " + e.Col + ">" + e.Position);
                grid.AfterDragColumn += (s, e) => events.Add("after " + e.Col + ">" + e.Position);

                var rc = grid.GetCellRect(0, 3);
                // Drags c1's header to near the right edge of column 3, giving the order c2 c3 c1
                // c4; the events report Col 1 and Position 3.
                UserInput.Drag(grid, Center(grid, 0, 1), new Point(rc.Right - 3, rc.Y + rc.Height / 2));

                Assert.Equal(new[] { "c2", "c3", "c1", "c4" }, Names(grid));
                Assert.Equal(new[] { "before 1>3", "after 1>3" }, events);

                // a cancelled BeforeDragColumn keeps the order
                grid.BeforeDragColumn += (s, e) => e.Cancel = true;
                // Column 1 now holds c2; because every drag is cancelled, the order stays the
                // same.
                UserInput.Drag(grid, Center(grid, 0, 1), new Point(rc.Right - 3, rc.Y + rc.Height / 2));
                Assert.Equal(new[] { "c2", "c3", "c1", "c4" }, Names(grid));
            }
        }

        [Fact]
        public void DraggingTheFrozenEdge_FreezesColumns_AndThePinGlyphPinsOne()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.AllowFreezing = AllowFreezingEnum.Columns;
                var events = new List<string>();
                grid.BeforeFreezeColumn += (s, e) => events.Add("before " + e.Col);
                grid.AfterFreezeColumn += (s, e) => events.Add("after " + e.Col);

                // Drags the freeze edge found in row 2 to near the right edge of column 2, which
                // freezes two columns.
                var p = Spot(grid, 2, 1, HitTestTypeEnum.ColumnFreeze);
                var rc = grid.GetCellRect(2, 2);
                UserInput.Drag(grid, p, new Point(rc.Right - 2, p.Y));

                Assert.Equal(2, grid.Cols.Frozen);
                // As asserted, the Before event reports Col 0 and the After event reports the new
                // count of 2.
                Assert.Equal(new[] { "before 0", "after 2" }, events);

                // pinning moves the clicked column to the end of the frozen ones
                grid.AllowFreezing = AllowFreezingEnum.None;
                grid.AllowPinning = AllowPinning.SingleColumn;
                // The pointer hovers over the header first, as in the glyph test below, before
                // Spot searches for a PinIcon hit.
                UserInput.Move(grid, Center(grid, 0, 4));
                UserInput.Click(grid, Spot(grid, 0, 4, HitTestTypeEnum.PinIcon));
                Assert.Equal(3, grid.Cols.Frozen);
                // Column c4 moves to index 3, right after the two frozen columns, and c3 shifts to
                // index 4.
                Assert.Equal(new[] { "c1", "c2", "c4", "c3" }, Names(grid));

                // clicking the glyph of a pinned column unpins it
                UserInput.Move(grid, Center(grid, 0, 3));
                // After the pin, index 3 holds c4, so this click on its glyph unpins it and the
                // count drops back to 2.
                UserInput.Click(grid, Spot(grid, 0, 3, HitTestTypeEnum.PinIcon));
                Assert.Equal(2, grid.Cols.Frozen);
            }
        }

        [Fact]
        public void PinGlyphs_ArePaintedInTheirOwnHeaders_WhereTheClickPins()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.AllowPinning = AllowPinning.SingleColumn;
                for (int c = 1; c < grid.Cols.Count; c++)
                {
                    UserInput.Move(grid, Center(grid, 0, c));
                    var header = grid.GetCellRect(0, c);

                    // what is on screen: the glyph's dark pixels in the part of the header that pins
                    using (var shot = new Bitmap(header.Width, header.Height))
                    {
                        using (var g = Graphics.FromImage(shot))
                            g.CopyFromScreen(grid.PointToScreen(header.Location), Point.Empty, shot.Size);
                        int dark = 0;
                        for (int x = 0; x < header.Width; x++)
                            for (int y = 0; y < header.Height; y++)
                                if (grid.HitTest(header.X + x, header.Y + y).Type == HitTestTypeEnum.PinIcon && shot.GetPixel(x, y).GetBrightness() < 0.3f)
                                    dark++;
                        // More than 10 such pixels are needed; the message names the column and
                        // its count.
                        Assert.True(dark > 10, "column " + c + ": " + dark);
                    }
                }
            }
        }

        [Fact]
        public void AutoSize_FitsTheContent()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid[1, 1] = "a much longer text than the column holds";
                grid[1, 2] = "short";
                grid.AutoSizeCols();
                int wide = grid.Cols[1].WidthDisplay;
                var size = TextRenderer.MeasureText(grid[1, 1].ToString(), grid.Font);
                // Allows the auto-sized width to be up to 4 pixels narrower than TextRenderer's
                // measurement.
                Assert.True(wide >= size.Width - 4, wide + " < " + size.Width);
                Assert.True(grid.Cols[2].WidthDisplay < wide);

                // word-wrapped text makes the row taller
                grid.Cols[1].Width = 60;
                grid.Styles.Normal.WordWrap = true;
                int height = grid.Rows[1].HeightDisplay;
                grid.AutoSizeRow(1);
                Assert.True(grid.Rows[1].HeightDisplay > height);
                // Only row 1 is auto-sized, so row 2 keeps the height the rows had before.
                Assert.Equal(height, grid.Rows[2].HeightDisplay);

                // a double click on a header border auto-sizes that column
                grid.Cols[1].Width = 30;
                var p = Spot(grid, 0, 1, HitTestTypeEnum.ColumnResize);
                DoubleClick(grid, p);
                Assert.Equal(wide, grid.Cols[1].WidthDisplay);
            }
        }

        [Fact]
        public void AutoSizeCol_FitsTheTreeColumnsNodes_WithTheirIndent()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.Tree.Column = 1;
                // Only header row 0 remains, so nodes at levels 0 to 3 become rows 1 to 4, and row
                // 4 is the deepest.
                grid.Rows.Count = 1;
                for (int level = 0; level < 4; level++)
                    grid[grid.Rows.AddNode(level).Row.Index, 1] = "Level " + level + " node";
                grid.AutoSizeCol(1);
                var size = TextRenderer.MeasureText(grid[4, 1].ToString(), grid.Font);
                // Four indents plus the text width, less 4 pixels of tolerance: an indent of 16
                // and text 90 wide give 64 + 90 − 4 = 150.
                int needed = grid.Tree.Indent * 4 + size.Width - 4;
                Assert.True(grid.Cols[1].WidthDisplay >= needed, grid.Cols[1].WidthDisplay + " < " + needed);
            }
        }
    }
}
