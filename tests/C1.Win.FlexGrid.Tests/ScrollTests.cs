/*
 * Drives a hosted C1FlexGrid with simulated key presses, clicks and drags on the scroll bar
 * outside the client area, and wheel notches. It then checks TopRow, BottomRow, LeftCol, RightCol
 * and ScrollPosition, and in places compares pixels grabbed from the screen. Host builds a 200 by
 * 30 grid by default with the cursor on cell (1, 1), and every test here disposes it through
 * using. InView is the shared check that a cell is fully shown. The pixel checks read the screen
 * with CopyFromScreen, so they depend on the form being shown and painted when the grab happens.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 6: with more rows and columns than fit, the grid's own scroll bars show and scroll the view,
    /// and the cursor's cell is brought into view.
    /// </summary>
    public class ScrollTests
    {
        /// <summary>
        /// The default 200 rows and 30 columns are far more than fit, which the scroll tests need.
        /// Select(1, 1) puts the cursor on the first data cell so each test starts at the top left,
        /// and Pump runs before the host is handed back, ahead of any reading of the layout.
        /// </summary>
        static TestHost Host(int rows = 200, int cols = 30)
        {
            var host = new TestHost();
            host.Grid.Rows.Count = rows;
            host.Grid.Cols.Count = cols;
            host.Grid.Select(1, 1);
            TestHost.Pump();
            return host;
        }

        /// <summary>
        /// True only when both parts hold: the cell rectangle lies wholly inside ClientRectangle,
        /// since Rectangle.Contains(Rectangle) needs full containment, and the indices fall within
        /// TopRow..BottomRow and LeftCol..RightCol. A bottom row cut off at the edge fails the
        /// first part.
        /// </summary>
        static bool InView(C1FlexGrid grid, int row, int col)
        {
            return grid.ClientRectangle.Contains(grid.GetCellRect(row, col))
                && row >= grid.TopRow && row <= grid.BottomRow && col >= grid.LeftCol && col <= grid.RightCol;
        }

        [Fact]
        public void MoreCellsThanFit_ShowScrollBars_AndTheCursorCellComesIntoView()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                Assert.Equal(ScrollBars.Both, grid.ScrollBarsVisible);
                // the bars take their room from the cells' area
                Assert.True(grid.ClientSize.Width <= grid.Width - SystemInformation.VerticalScrollBarWidth);
                Assert.True(grid.ClientSize.Height <= grid.Height - SystemInformation.HorizontalScrollBarHeight);

                // Ctrl+End then End move the cursor to the last row and column, 199 and 29 for 200
                // rows and 30 columns. ScrollPosition is expected to be negative on both axes once
                // the view has moved off the origin, and Point.Empty is the unscrolled view
                // checked at the end.
                UserInput.Press(host.Form, Keys.Control | Keys.End);
                UserInput.Press(host.Form, Keys.End);
                Assert.True(InView(grid, 199, 29));
                Assert.True(grid.ScrollPosition.X < 0 && grid.ScrollPosition.Y < 0);

                // ShowCell is called with the view at the bottom right, so bringing the middle
                // cell (100, 15) into view needs a scroll back on both axes.
                grid.ShowCell(100, 15);
                Assert.True(InView(grid, 100, 15));

                // Ctrl+Home and Home return to the first data cell. Row 1 and column 1 are the
                // first non-fixed ones, so the view ends at LeftCol 1 and TopRow 1 with no offset.
                UserInput.Press(host.Form, Keys.Control | Keys.Home);
                UserInput.Press(host.Form, Keys.Home);
                Assert.Equal(new Point(1, 1), new Point(grid.LeftCol, grid.TopRow));
                Assert.Equal(Point.Empty, grid.ScrollPosition);
            }
        }

        [Fact]
        public void ScrollBars_ShowOnScreen_AndTheirArrowsTrackAndThumbScroll()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                Size client = grid.ClientSize;
                // x is the horizontal middle of the vertical bar, which the test takes to lie just
                // right of the client area. For example, a client width of 300 and a bar width of
                // 17 give x = 308. Every later point with this x is a press outside the client
                // area, on the bar.
                int w = SystemInformation.VerticalScrollBarWidth, x = client.Width + w / 2;

                // the vertical bar is painted beside the cells: arrows, track and thumb
                Point origin = grid.PointToScreen(Point.Empty);
                // The shot is the client width plus the bar width, so column x falls on the bar.
                // More than two distinct colours down that column means arrows, track and thumb
                // are drawn, not a flat fill.
                using (var shot = new Bitmap(client.Width + w, client.Height))
                {
                    using (var g = Graphics.FromImage(shot))
                        g.CopyFromScreen(origin, Point.Empty, shot.Size);
                    var colors = new System.Collections.Generic.HashSet<int>();
                    for (int y = 0; y < client.Height; y++)
                        colors.Add(shot.GetPixel(x, y).ToArgb());
                    Assert.True(colors.Count > 2);
                }

                // the down arrow scrolls a little, the track below the thumb a page
                UserInput.NcDown(grid, new Point(x, client.Height - w / 2));
                // client.Height - w / 2 is the middle of the down arrow, taken as a w-high square
                // that ends at the client's bottom edge. NcDown followed by Up makes one click.
                UserInput.Up(grid, new Point(x, client.Height - w / 2));
                Assert.True(grid.ScrollPosition.Y < 0);
                // client.Height - w - 2 is two pixels above the down arrow: track below a thumb
                // that is still near the top after one arrow step. A page step must move TopRow by
                // at least 5 rows.
                int top = grid.TopRow;
                UserInput.NcDown(grid, new Point(x, client.Height - w - 2));
                UserInput.Up(grid, new Point(x, client.Height - w - 2));
                Assert.True(grid.TopRow >= top + 5);

                // the thumb dragged to the end shows the last row, dragged back the first
                grid.ScrollPosition = Point.Empty;
                // With the view reset, w + 2 is just under the up arrow, where the thumb now sits.
                // The true argument moves the pointer with the button held. Dragging 100 pixels
                // below the client must reach the end, so BottomRow is 199.
                UserInput.NcDown(grid, new Point(x, w + 2));
                UserInput.Move(grid, new Point(x, client.Height + 100), true);
                UserInput.Up(grid, new Point(x, client.Height + 100));
                Assert.Equal(199, grid.BottomRow);
                // At the end, the thumb sits at the bottom of the track, just above the down
                // arrow. Grabbing it there and dragging to -100 brings TopRow back to 1.
                UserInput.NcDown(grid, new Point(x, client.Height - w - 2));
                UserInput.Move(grid, new Point(x, -100), true);
                UserInput.Up(grid, new Point(x, -100));
                Assert.Equal(1, grid.TopRow);

                // scrolling by rows and columns: each click of the arrow shows the next row whole
                grid.ScrollOptions = ScrollFlags.ScrollByRowColumn;
                // bottom starts at the current BottomRow, which may be shown only in part. The
                // first click must make that row whole and each later click adds one row. Each
                // pass checks BottomRow and that the row's cell ends exactly at client.Height.
                // Example: with row 20 cut at the edge, click one shows row 20 whole and click two
                // shows row 21.
                for (int bottom = grid.BottomRow, i = 0; i < 2; i++, bottom++)
                {
                    UserInput.NcDown(grid, new Point(x, client.Height - w / 2));
                    UserInput.Up(grid, new Point(x, client.Height - w / 2));
                    Assert.Equal(bottom, grid.BottomRow);
                    Assert.Equal(client.Height, grid.GetCellRect(bottom, 1).Bottom);
                }
            }
        }

        [Fact]
        public void ADoubleClickOnAnArrow_ScrollsTwoSteps_AndTheReleaseEndsThePress()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.ScrollOptions = ScrollFlags.ScrollByRowColumn;
                // bottom is read before the double click, and ScrollByRowColumn makes each arrow
                // step exactly one row.
                int w = SystemInformation.VerticalScrollBarWidth, bottom = grid.BottomRow;
                // This double-clicks the middle of the down arrow. Capture being false afterwards
                // shows that the release ended the arrow press and did not leave the grid holding
                // the mouse.
                UserInput.NcDoubleClick(grid, new Point(grid.ClientSize.Width + w / 2, grid.ClientSize.Height - w / 2));
                // the first step shows the cut bottom row whole, the second the next row
                Assert.Equal(bottom + 1, grid.BottomRow);
                Assert.False(grid.Capture);
            }
        }

        [Fact]
        public void AGridThatFits_ShowsNoBars_UnlessAlwaysVisible()
        {
            // Three rows and three columns fit the form, so no bar shows until AlwaysVisible is
            // set. Pump runs after that option change, before the bars are read again.
            using (var host = Host(rows: 3, cols: 3))
            {
                var grid = host.Grid;
                Assert.Equal(ScrollBars.None, grid.ScrollBarsVisible);
                grid.ScrollOptions = ScrollFlags.AlwaysVisible;
                TestHost.Pump();
                Assert.Equal(ScrollBars.Both, grid.ScrollBarsVisible);
            }
        }

        [Fact]
        public void Wheel_ScrollsRows_OrColumnsWithCtrl()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                var at = Center(grid);
                // A wheel delta of -1 is one notch toward the end. TopRow must move past 1 while
                // Row stays 1, so the wheel scrolls without moving the cursor. One +1 notch
                // returns to the top, and a second is held there with ScrollPosition.Y at 0.
                UserInput.Wheel(grid, at, -1);
                int top = grid.TopRow;
                Assert.True(top > 1);
                Assert.Equal(1, grid.Row);            // the cursor stays
                UserInput.Wheel(grid, at, 1);
                Assert.Equal(1, grid.TopRow);
                UserInput.Wheel(grid, at, 1);          // nothing above the top
                Assert.Equal(1, grid.TopRow);
                Assert.Equal(0, grid.ScrollPosition.Y);

                // With Control held, the same notch scrolls sideways: X goes negative while Y
                // stays 0.
                UserInput.Wheel(grid, at, -1, Keys.Control);
                Assert.True(grid.ScrollPosition.X < 0);
                Assert.Equal(0, grid.ScrollPosition.Y);
            }
        }

        static Point Center(Control c)
        {
            return new Point(c.ClientSize.Width / 2, c.ClientSize.Height / 2);
        }

        // what is really on screen in a rectangle of the control
        static Bitmap OnScreen(Control c, Rectangle rc)
        {
            // The bitmap takes rc's size and is filled from rc's location converted to screen
            // coordinates. The caller owns and disposes the returned bitmap.
            var shot = new Bitmap(rc.Width, rc.Height);
            using (var g = Graphics.FromImage(shot))
                g.CopyFromScreen(c.PointToScreen(rc.Location), Point.Empty, rc.Size);
            return shot;
        }

        /// <summary>
        /// Grabs the same rectangle again and fails at the first pixel that differs. The new grab
        /// is disposed here, while before stays with the caller.
        /// </summary>
        static void AssertSameOnScreen(Bitmap before, Control c, Rectangle rc)
        {
            using (var after = OnScreen(c, rc))
                for (int x = 0; x < rc.Width; x++)
                    for (int y = 0; y < rc.Height; y++)
                        Assert.Equal(before.GetPixel(x, y), after.GetPixel(x, y));
        }

        [Fact]
        public void AWheelNotchOrAnArrowClick_LeavesTheHeadersAndFrozenRowsOnScreen()
        {
            // Runs once without frozen rows and once with 2, each on a new host. band spans the
            // client width from the top down to the bottom of row frozen. With 0, that is the
            // header row; with 2, it is the header plus rows 1 and 2.
            foreach (int frozen in new[] { 0, 2 })
                using (var host = Host())
                {
                    var grid = host.Grid;
                    grid.Rows.Frozen = grid.Cols.Frozen = frozen;   // the cursor cell lies in the frozen band
                    TestHost.Pump();
                    int w = SystemInformation.VerticalScrollBarWidth;
                    // arrow is the middle of the vertical bar's down arrow, placed as in the other
                    // tests.
                    var arrow = new Point(grid.ClientSize.Width + w / 2, grid.ClientSize.Height - w / 2);
                    var band = new Rectangle(0, 0, grid.ClientSize.Width, grid.Rows[frozen].Bottom);
                    // before is grabbed once. The wheel notch and then the arrow click must each
                    // leave the band as it was on screen. The view is reset and pumped between the
                    // two so the click starts from the unscrolled view.
                    using (var before = OnScreen(grid, band))
                    {
                        UserInput.Wheel(grid, Center(grid), -1);
                        Assert.True(grid.ScrollPosition.Y < 0);
                        AssertSameOnScreen(before, grid, band);

                        grid.ScrollPosition = Point.Empty;
                        TestHost.Pump();
                        UserInput.NcDown(grid, arrow);
                        UserInput.Up(grid, arrow);
                        Assert.True(grid.ScrollPosition.Y < 0);
                        AssertSameOnScreen(before, grid, band);
                    }
                }
        }

        [Fact]
        public void TopRowAndLeftCol_ScrollWithinTheScrollableRange()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                // ScrollPosition is expected to be the signed distance from the first scrollable
                // row or column to the new top one. For example, with rows 20 pixels high,
                // Rows[1].Top - Rows[50].Top is -(49 × 20) = -980.
                grid.TopRow = 50;
                grid.LeftCol = 10;
                Assert.Equal(50, grid.TopRow);
                Assert.Equal(10, grid.LeftCol);
                Assert.Equal(new Point(grid.Cols[1].Left - grid.Cols[10].Left, grid.Rows[1].Top - grid.Rows[50].Top), grid.ScrollPosition);

                // not into the fixed and frozen rows, nor past the end
                grid.Rows.Frozen = 2;
                // With 2 frozen rows after the fixed header, rows 1 and 2 never scroll, so asking
                // for TopRow 1 gives 3, the first scrollable row.
                grid.TopRow = 1;
                Assert.Equal(3, grid.TopRow);
                // Values past the end are clamped so that the last row 199 and the last column 29
                // end up wholly in view.
                grid.TopRow = 10000;
                grid.LeftCol = 10000;
                Assert.Equal(199, grid.BottomRow);
                Assert.Equal(29, grid.RightCol);
                Assert.True(InView(grid, 199, 29));

                // ScrollPosition moves the view too
                grid.ScrollPosition = Point.Empty;
                // Point.Empty is the unscrolled view, so LeftCol is 1 and TopRow is 3, the first
                // row after the frozen band.
                Assert.Equal(new Point(1, 3), new Point(grid.LeftCol, grid.TopRow));
            }
        }
    }
}
