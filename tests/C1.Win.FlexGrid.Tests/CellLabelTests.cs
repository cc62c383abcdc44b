/*
 * Tests the pop-up label that shows the whole text of a cell cut by a narrow column, and the tip
 * shown while the vertical scroll thumb is dragged. Hover puts both the real cursor and a
 * simulated mouse move at a cell's centre. Label looks for any other visible form holding a Label
 * control, which is how each test tells whether a label or tip is open.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 28: with ShowCellLabels on, resting the mouse on a cell whose text is cut shows a label
    /// with the whole text over the cell (after CellLabelDelay); a cell whose text fits gets none.
    /// The tool tip event ShowScrollTip gives the text of the tip shown while the thumb is dragged.
    /// </summary>
    public class CellLabelTests
    {
        const string Long = "a text much too long for its narrow column";

        /// <summary>
        /// Row 1 puts the long text in the 40-pixel column 1 and a short text in the 200-pixel
        /// column 2. Row 2 puts a short text in the narrow column. This gives one cell that needs a
        /// label and two that do not.
        /// </summary>
        static C1FlexGrid Grid(TestHost host)
        {
            var g = host.Grid;
            g.Rows.Count = 4;
            g.Cols.Count = 3;
            g.Cols[1].Width = 40;
            g.Cols[2].Width = 200;
            g[1, 1] = Long;
            g[1, 2] = "fits";
            g[2, 1] = "ok";
            return g;
        }

        // the pointer rests on a cell: it is put there (the label asks where the mouse is) and
        // the grid hears it move there
        static void Hover(C1FlexGrid g, int row, int col)
        {
            Rectangle r = g.GetCellRect(row, col);
            // The centre of the cell in client coordinates. PointToScreen converts it for
            // Cursor.Position, while UserInput.Move takes the client point.
            var p = new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
            Cursor.Position = g.PointToScreen(p);
            UserInput.Move(g, p);
        }

        static Form Label(TestHost host)
        {
            TestHost.Pump();
            // Any visible open form other than the host's that contains a Label counts as the
            // label or scroll tip, and null means none is shown. Pumping comes first so that a
            // label shown or hidden by the last input is counted.
            return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != host.Form && f.Visible && f.Controls.OfType<Label>().Any());
        }

        [Fact]
        public void ShowCellLabels_ACutTextShowsWholeInALabelOverTheCell_AFittingTextShowsNone()
        {
            using (var host = new TestHost())
            {
                var g = Grid(host);
                g.ShowCellLabels = true;

                Hover(g, 1, 1);
                var label = Label(host);
                Assert.NotNull(label);
                Assert.Equal(Long, label.Controls.OfType<Label>().Single().Text);
                Rectangle cell = g.RectangleToScreen(g.GetCellRect(1, 1));
                Assert.True(label.Bounds.Width > cell.Width, "the label is wider than the cell");
                Assert.True(label.Bounds.IntersectsWith(cell), "the label lies over the cell");

                Hover(g, 1, 2);
                // Moving to a cell whose text fits, whether wide or narrow, must leave no label up
                // from the earlier cell.
                Assert.Null(Label(host));
                Hover(g, 2, 1);
                Assert.Null(Label(host));

                // off: no label over the cut text
                g.ShowCellLabels = false;
                Hover(g, 1, 1);
                Assert.Null(Label(host));
            }
        }

        [Fact]
        public void CellLabelDelay_TheLabelWaitsForTheDelay_AndAClickHidesIt()
        {
            using (var host = new TestHost())
            {
                var g = Grid(host);
                g.CellLabelDelay = 300;
                g.ShowCellLabels = true;

                Hover(g, 1, 1);
                // Right after hovering with a 300 ms delay no label is up. After sleeping 400 ms,
                // past the delay, one is.
                Assert.Null(Label(host));
                Thread.Sleep(400);
                Assert.NotNull(Label(host));

                Rectangle r = g.GetCellRect(1, 1);
                UserInput.Click(g, new Point(r.X + 5, r.Y + 5));
                Assert.Null(Label(host));
            }
        }

        [Fact]
        public void CellLabelDelay_Negative_ShowsTheLabelAtOnce()
        {
            using (var host = new TestHost())
            {
                var g = Grid(host);
                // A negative delay must show the label as soon as the mouse rests, with no sleep
                // needed.
                g.CellLabelDelay = -1;
                g.ShowCellLabels = true;

                Hover(g, 1, 1);
                Assert.NotNull(Label(host));
            }
        }

        [Fact]
        public void ShowScrollTip_TheTipBesideTheDraggedThumbShowsTheHandlersText_ACancelShowsNone()
        {
            using (var host = new TestHost())
            {
                var g = host.Grid;
                g.Rows.Count = 200;
                g.ScrollOptions = ScrollFlags.ShowScrollTips;
                var rows = new List<int>();
                bool cancel = false;
                g.ShowScrollTip += (s, e) => { rows.Add(e.Row); e.ToolTipText = "row " + e.Row; e.Cancel = cancel; };
                // x is the middle of the vertical scroll bar just right of the client area, and y
                // is half the client height. Pressing at w + 2 from the top aims just below the
                // top arrow, whose height is taken as the bar's width.
                int w = SystemInformation.VerticalScrollBarWidth, x = g.ClientSize.Width + w / 2, y = g.ClientSize.Height / 2;

                UserInput.NcDown(g, new Point(x, w + 2));
                UserInput.Move(g, new Point(x, y), true);
                var tip = Label(host);
                Assert.NotNull(tip);
                // The handler logs each row it is asked about. Dragging the thumb halfway down 200
                // rows must reach a row past 1, and the tip must show the handler's text for the
                // last row asked.
                Assert.True(rows.Last() > 1);
                Assert.Equal("row " + rows.Last(), tip.Controls.OfType<Label>().Single().Text);
                UserInput.Up(g, new Point(x, y));
                Assert.Null(Label(host));
                // Releasing the thumb closes the tip and leaves TopRow at the row last reported to
                // the handler.
                Assert.Equal(rows.Last(), g.TopRow);

                // With Cancel set the handler is still called, so rows grows, but no tip may
                // appear.
                cancel = true;
                int asked = rows.Count;
                UserInput.NcDown(g, new Point(x, y));
                UserInput.Move(g, new Point(x, y + 20), true);
                Assert.True(rows.Count > asked);
                Assert.Null(Label(host));
                UserInput.Up(g, new Point(x, y + 20));
            }
        }
    }
}
