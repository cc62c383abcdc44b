/*
 * Tests cell merging: free merging of equal adjacent cells, custom `MergedRanges`, clipping of a
 * merged range to the view, and drawing of a partly scrolled range's text. Checks pair
 * `GetMergedRange` with pixel tests on `TestHost` snapshots. `LineBelow` and `LineRight` compare a
 * pixel on a cell's edge with one just inside it, and `Ink` counts dark pixels to compare drawn
 * text. `Cut` pumps messages first, so a snapshot shows edits made just before it.
 */
using System;
using System.Drawing;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 16: AllowMerging (with the rows' and columns' AllowMerging), MergedRanges and
    /// GetMergedRange: adjacent equal cells and custom ranges paint as one cell.
    /// </summary>
    public class MergeTests
    {
        /// <summary>
        /// In rows 1 to 4, column 1 reads East, East, West, empty; row 3 reads West, West in
        /// columns 1 and 2; and row 4 is empty in those two columns.
        /// </summary>
        static C1FlexGrid NewGrid()
        {
            var grid = new C1FlexGrid();
            grid.Rows.Count = 5;
            grid.Cols.Count = 4;
            string[,] data =
            {
                { "East", "East", "x" },
                { "East", "West", "x" },
                { "West", "West", "y" },
                { "",     "",     "y" },
            };
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 3; c++)
                    grid[1 + r, 1 + c] = data[r, c];
            return grid;
        }

        // whether the line between two cells (below a cell, or right of it) is painted as a grid line
        static Rectangle Single(C1FlexGridBase grid, int row, int col)
        {
            // Builds one cell's rectangle from its row and column bounds, ignoring merging, unlike
            // `GetCellRect`, which returns the merged range's rectangle.
            return Rectangle.FromLTRB(grid.Cols[col].Left, grid.Rows[row].Top, grid.Cols[col].Right, grid.Rows[row].Bottom);
        }

        static bool LineBelow(Bitmap bmp, C1FlexGridBase grid, int row, int col)
        {
            var rc = Single(grid, row, col);
            // Compares the cell's bottom pixel with one two pixels higher; if the colours match,
            // no grid line was drawn there.
            Color line = bmp.GetPixel(rc.Right - 3, rc.Bottom - 1), inside = bmp.GetPixel(rc.Right - 3, rc.Bottom - 3);
            return line != inside;
        }

        static bool LineRight(Bitmap bmp, C1FlexGridBase grid, int row, int col)
        {
            var rc = Single(grid, row, col);
            // Same check on the right edge: the last pixel column against one two pixels in.
            Color line = bmp.GetPixel(rc.Right - 1, rc.Bottom - 3), inside = bmp.GetPixel(rc.Right - 3, rc.Bottom - 3);
            return line != inside;
        }

        static Bitmap Cut(TestHost host, Rectangle rc)
        {
            TestHost.Pump();
            using (var bmp = host.Snapshot())
                return bmp.Clone(rc, bmp.PixelFormat);
        }

        // the dark pixels of an image (text)
        static int Ink(Bitmap bmp)
        {
            int n = 0;
            for (int x = 0; x < bmp.Width; x++)
                for (int y = 0; y < bmp.Height; y++)
                    if (bmp.GetPixel(x, y).GetBrightness() < 0.5f)
                        n++;
            return n;
        }

        [Fact]
        public void EqualAdjacentCells_PaintAsOne_InColumnsAndRowsThatAllowMerging()
        {
            using (var host = new TestHost(NewGrid()))
            {
                var grid = host.Grid;
                grid.AllowMerging = AllowMergingEnum.Free;
                grid.Cols[1].AllowMerging = true;
                grid.Rows[3].AllowMerging = true;
                // Moves the cursor to a cell outside the ones inspected below.
                grid.Select(4, 3);
                TestHost.Pump();

                // Column 1 allows merging, so East in rows 1 and 2 merges down it; row 3 allows
                // merging, so West, West merges along it.
                Assert.Equal(grid.GetCellRange(1, 1, 2, 1), grid.GetMergedRange(2, 1));   // East, East down column 1
                Assert.Equal(grid.GetCellRange(3, 1, 3, 2), grid.GetMergedRange(3, 2));   // West, West along row 3
                Assert.True(grid.GetMergedRange(1, 2).IsSingleCell);                     // column 2 does not merge
                Assert.True(grid.GetMergedRange(4, 1).IsSingleCell);                     // empty cells do not merge
                using (var bmp = host.Snapshot())
                {
                    // Four edge checks follow: no line under (1,1), which merges down; a line
                    // under (1,2), since column 2 does not merge; no line right of (3,1), which
                    // merges along row 3; and a line right of (2,1), where East meets West.
                    Assert.False(LineBelow(bmp, grid, 1, 1));
                    Assert.True(LineBelow(bmp, grid, 1, 2));
                    Assert.False(LineRight(bmp, grid, 3, 1));
                    Assert.True(LineRight(bmp, grid, 2, 1));
                }
            }
        }

        [Fact]
        public void CustomRange_PaintsAsOne_ShowingItsFirstCell()
        {
            using (var host = new TestHost(NewGrid()))
            {
                var grid = host.Grid;
                // In Custom mode only ranges in `MergedRanges` merge, whatever the cell values.
                grid.AllowMerging = AllowMergingEnum.Custom;
                // The range covers rows 1 to 2 and columns 2 to 3.
                var range = grid.GetCellRange(1, 2, 2, 3);
                grid.MergedRanges.Add(range);
                grid.Select(4, 1);
                TestHost.Pump();

                Assert.Equal(range, grid.GetMergedRange(2, 3));
                Assert.True(grid.GetMergedRange(1, 1).IsSingleCell);   // equal cells do not merge in this mode
                using (var bmp = host.Snapshot())
                {
                    Assert.False(LineBelow(bmp, grid, 1, 2));
                    Assert.False(LineRight(bmp, grid, 1, 2));
                    Assert.True(LineBelow(bmp, grid, 1, 1));
                }

                // the range shows its first cell: the texts of the others are not drawn over it
                var rc = grid.GetCellRect(1, 2);
                // Asked for the range's first cell, `GetCellRect` returns the union of the range's
                // corner cells.
                Assert.Equal(Rectangle.Union(Single(grid, 1, 2), Single(grid, 2, 3)), rc);
                Bitmap withOthers = Cut(host, rc);
                // Clearing the other three cells must leave the ink count unchanged, so only the
                // first cell's text was drawn. The check above for more than 10 dark pixels makes
                // sure some text was there at all.
                grid[1, 3] = grid[2, 2] = grid[2, 3] = null;
                Bitmap alone = Cut(host, rc);
                Assert.True(Ink(alone) > 10);
                Assert.Equal(Ink(alone), Ink(withOthers));

                // With merging off, the custom range no longer applies.
                grid.AllowMerging = AllowMergingEnum.None;
                Assert.True(grid.GetMergedRange(2, 3).IsSingleCell);
            }
        }

        [Fact]
        public void ScrolledRange_IsClippedToTheView_UnlessAskedNotTo()
        {
            // A 120-pixel host shows only a few rows, so the range over rows 1 to 30 runs out of
            // view.
            using (var host = new TestHost(height: 120))
            {
                var grid = host.Grid;
                grid.Rows.Count = 40;
                grid.AllowMerging = AllowMergingEnum.Custom;
                grid.MergedRanges.Add(grid.GetCellRange(1, 1, 30, 1));
                grid.TopRow = 10;
                TestHost.Pump();
                // Scrolled to row 10, the clipped range starts at 10, while passing false returns
                // the full range starting at row 1.
                Assert.Equal(10, grid.GetMergedRange(12, 1).TopRow);
                Assert.Equal(1, grid.GetMergedRange(12, 1, false).TopRow);
            }
        }

        [Fact]
        public void RangePartlyScrolledOut_PaintsItsTextInThePartInView()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.Rows.Count = 40;
                grid.AllowMerging = AllowMergingEnum.Custom;
                grid[1, 1] = "Merged";
                grid.MergedRanges.Add(grid.GetCellRange(1, 1, 10, 1));
                // The cursor is moved out of the merged range before scrolling.
                grid.Select(1, 2);
                // At top row 7, rows 1 to 6 of the ten-row range are scrolled out, yet the text of
                // cell (1,1) must still show in the rectangle that row 8 gives.
                grid.TopRow = 7;
                Assert.True(Ink(Cut(host, grid.GetCellRect(8, 1))) > 10);
            }
        }
    }
}
