using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 29: row details: with a RowDetailProvider, each record gets a row with details and a
    /// detail row; clicking the detail glyph opens the provider's control under the row, clicking
    /// again closes it; unless AreRowDetailsFrozen, the control scrolls sideways with the cells.
    /// </summary>
    public class RowDetailTests
    {
        // a detail control as a program writes one: it tells what the grid asked of it
        sealed class Detail : Label, IC1FlexGridRowDetail
        {
            public readonly List<string> Calls;

            public Detail(List<string> calls)
            {
                Calls = calls;
                Height = 50;
            }

            public void Setup(C1FlexGrid parentGrid, int rowIndex)
            {
                Calls.Add("Setup " + rowIndex);
            }

            public void UpdateSize(C1FlexGrid parentGrid, int rowIndex, Size proposedSize)
            {
                Size = proposedSize;
            }

            public void Removing(C1FlexGrid parentGrid, int rowIndex)
            {
                Calls.Add("Removing " + rowIndex);
            }
        }

        static DataTable Table()
        {
            var t = new DataTable();
            t.Columns.Add("Name", typeof(string));
            t.Columns.Add("Qty", typeof(int));
            t.Rows.Add("apple", 3);
            t.Rows.Add("pear", 5);
            t.Rows.Add("fig", 7);
            return t;
        }

        static void ClickGlyph(C1FlexGrid g, int row)
        {
            Rectangle r = g.GetCellRect(row, 0);
            UserInput.Click(g, new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
        }

        static Detail Shown(C1FlexGrid g)
        {
            return g.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<Detail>()).SingleOrDefault(d => d.Visible);
        }

        [Fact]
        public void ClickingTheDetailGlyph_OpensTheDetailControlUnderTheRow_AndClosesIt()
        {
            using (var host = new TestHost())
            {
                var g = host.Grid;
                var calls = new List<string>();
                g.RowDetailProvider = (grid, row) => new Detail(calls);
                g.DataSource = Table();

                // one row with details and one detail row per record
                Assert.Equal(1 + 2 * 3, g.Rows.Count);
                var pear = (RowWithDetails)g.Rows[3];
                Assert.Equal("pear", g[3, 1]);
                Assert.Same(g.Rows[4], pear.DetailRow);
                Assert.True(pear.Collapsed);
                Assert.Null(Shown(g));

                ClickGlyph(g, 3);
                Assert.False(pear.Collapsed);
                var detail = Shown(g);
                Assert.NotNull(detail);
                Assert.Equal(new[] { "Setup 4" }, calls);
                // it lies over the detail row, which is as high as the control
                Rectangle under = g.GetCellRect(4, 1);
                Assert.Equal(under.Top, detail.Parent.Top);
                Assert.Equal(detail.Height + 1, pear.DetailRow.HeightDisplay);

                // scrolled sideways, a detail that is not frozen scrolls with the cells
                g.Cols[2].Width = 600;
                g.ScrollPosition = new Point(-50, 0);
                g.AreRowDetailsFrozen = false;
                Assert.Equal(-50, detail.Left);
                g.AreRowDetailsFrozen = true;
                Assert.Equal(0, detail.Left);
                g.ScrollPosition = Point.Empty;

                ClickGlyph(g, 3);
                Assert.True(pear.Collapsed);
                Assert.Null(Shown(g));
                Assert.True(detail.IsDisposed);
                Assert.Equal(new[] { "Setup 4", "Removing 4" }, calls);
            }
        }

        // each row as it shows: a record's row and its value, or the row whose detail row it is
        static string Layout(C1FlexGrid g)
        {
            return string.Join(" | ", Enumerable.Range(0, g.Rows.Count).Select(r => g.Rows[r] is DetailRow d ? "detail of " + d.Parent.Index : g.Rows[r].GetType().Name + " " + g[r, 1]));
        }

        [Fact]
        public void RecordsAddedToOrDeletedFromTheTable_GetTheRowsABindingGives()
        {
            using (var host = new TestHost())
            {
                var g = host.Grid;
                g.RowDetailProvider = (grid, row) => new Detail(new List<string>());
                var t = Table();
                g.DataSource = t;
                t.Rows.Add("kiwi", 9);
                Assert.Equal(Layout(new C1FlexGrid { RowDetailProvider = g.RowDetailProvider, DataSource = t }), Layout(g));

                t.Rows[1].Delete();
                Assert.Equal(Layout(new C1FlexGrid { RowDetailProvider = g.RowDetailProvider, DataSource = t }), Layout(g));
            }
        }

        [Fact]
        public void AFilterThatHidesARecord_ClosesItsOpenDetail()
        {
            using (var host = new TestHost())
            {
                var g = host.Grid;
                g.RowDetailProvider = (grid, row) => new Detail(new List<string>());
                g.DataSource = Table();
                ClickGlyph(g, 1);
                Assert.NotNull(Shown(g));

                g.Cols[1].AllowFiltering = AllowFiltering.ByCondition;
                var filter = (ConditionFilter)g.Cols[1].Filter;
                filter.Condition1.Operator = ConditionOperator.Equals;
                filter.Condition1.Parameter = "fig";
                g.ApplyFilters();
                Assert.False(g.Rows[1].Visible);
                Assert.True(((RowWithDetails)g.Rows[1]).Collapsed);
                Assert.Null(Shown(g));
            }
        }

        // a grid as a program may derive one: an endless chain of layout changes is told and
        // stopped here (a data view swallows the exception), not left to overflow the stack
        sealed class ChainGrid : C1FlexGrid
        {
            int depth;
            public bool Endless;

            protected override void OnGridChanged(object sender, GridChangedEventArgs e)
            {
                if (++depth > 50)
                {
                    Endless = true;
                    throw new InvalidOperationException("endless grid changes");
                }
                try
                {
                    base.OnGridChanged(sender, e);
                }
                finally
                {
                    depth--;
                }
            }
        }

        [Fact]
        public void SortingAgain_SortsOnTheNewColumns_NotAgainOnTheOldOnes()
        {
            var g = new ChainGrid();
            using (new TestHost(g))
            {
                g.RowDetailProvider = (grid, row) => new Detail(new List<string>());
                var t = Table();
                t.Rows.Add("apple", 1);
                g.DataSource = t;
                Func<string> records = () => string.Join(" ", t.DefaultView.Cast<DataRowView>().Select(v => v[0] + ":" + v[1]));
                g.Sort(SortFlags.Descending, 2);
                g.Sort(SortFlags.Ascending, 1);
                Assert.False(g.Endless);
                Assert.Equal("apple:3 apple:1 fig:7 pear:5", records());
                g.Cols[2].Sort = SortFlags.Ascending;
                g.Sort(SortFlags.UseColSort, 1, 2);
                // the sort on two columns stays, not turned back to the one before
                Assert.Equal("apple:1 apple:3 fig:7 pear:5", records());

                // without details, on a column of the grid's own, and again when a record comes
                g.RowDetailProvider = null;
                g.Cols.Add();
                for (int r = 1; r < g.Rows.Count; r++)
                    g[r, 3] = 10 - r;
                g.Sort(SortFlags.Ascending, 3);
                t.Rows.Add("kiwi", 9);
                Assert.False(g.Endless);
                Assert.Equal(",6,7,8,9", string.Join(",", Enumerable.Range(1, g.Rows.Count - 1).Select(r => g[r, 3])));
            }
        }

        [Fact]
        public void RowDetailsApplying_CancelledForARecord_LeavesItAPlainRow()
        {
            using (var host = new TestHost())
            {
                var g = host.Grid;
                g.RowDetailsApplying += (s, e) => e.Cancel = ((DataRowView)e.DataObject)["Name"].Equals("pear");
                g.RowDetailProvider = (grid, row) => new Detail(new List<string>());
                g.DataSource = Table();

                Assert.Equal(new[] { "apple", "pear", "fig" }, Enumerable.Range(1, g.Rows.Count - 1).Where(r => !(g.Rows[r] is DetailRow)).Select(r => g[r, 1]));
                Assert.IsType<RowWithDetails>(g.Rows[1]);
                Assert.IsType<Row>(g.Rows[3]);
                Assert.IsType<RowWithDetails>(g.Rows[4]);

                // taking the provider away makes every record a plain row again
                g.RowDetailProvider = null;
                Assert.Equal(4, g.Rows.Count);
                Assert.All(Enumerable.Range(1, 3), r => Assert.IsType<Row>(g.Rows[r]));
            }
        }
    }
}
