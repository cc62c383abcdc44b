/*
 * Sorts a four-row grid in code, with Sort and SortDefinition, and by clicking headers. Each
 * result is read back as a comma-joined column of display texts. Fill gives every grid the same
 * names and numbers with column 2 typed as int, so numeric and text order differ. ClickCell clicks
 * the middle of a cell, and HeaderImage with SameImage compares header pixels to detect the sort
 * glyph. Tests without a TestHost sort a grid that is never shown. The click and glyph tests host
 * the grid on a form.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 8: Sort(SortFlags, col), Sort(SortFlags, col1, col2), clicking a header with
    /// AllowSorting, the sort glyph, SortDefinition and SortColumn.
    /// </summary>
    public class SortTests
    {
        // name, number; two rows share a name so a second key decides their order
        static readonly object[][] Data =
        {
            new object[] { "pear", 10 },
            new object[] { "Apple", 2 },
            new object[] { "fig", 7 },
            new object[] { "pear", 1 },
        };

        /// <summary>
        /// Column 2 typed as int makes numbers compare as numbers unless AsDisplayed is set. Before
        /// any sort, column 2 reads "10,2,7,1".
        /// </summary>
        static C1FlexGrid Fill(C1FlexGrid grid)
        {
            grid.Rows.Count = 1 + Data.Length;
            grid.Cols.Count = 3;
            grid.Cols[1].Name = "Name";
            grid.Cols[2].Name = "Number";
            grid.Cols[2].DataType = typeof(int);
            for (int i = 0; i < Data.Length; i++)
            {
                grid[1 + i, 1] = Data[i][0];
                grid[1 + i, 2] = Data[i][1];
            }
            return grid;
        }

        static string Column(C1FlexGridBase grid, int col)
        {
            // Walks every row after the fixed ones and joins their display texts. For example, it
            // gives "10,2,7,1" for the numbers before sorting.
            return string.Join(",", Enumerable.Range(grid.Rows.Fixed, grid.Rows.Count - grid.Rows.Fixed).Select(r => grid.GetDataDisplay(r, col)));
        }

        static Bitmap HeaderImage(TestHost host, int col)
        {
            // Clones the header cell's rectangle out of a full snapshot. The snapshot is disposed
            // here, and the clone goes to the caller.
            using (var all = host.Snapshot())
                return all.Clone(host.Grid.GetCellRect(0, col), all.PixelFormat);
        }

        static bool SameImage(Bitmap a, Bitmap b)
        {
            // Walks only a's size, so b must be at least as large. Clones of the same header cell
            // meet that.
            for (int x = 0; x < a.Width; x++)
                for (int y = 0; y < a.Height; y++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                        return false;
            return true;
        }

        static void ClickCell(C1FlexGridBase grid, int row, int col)
        {
            var rc = grid.GetCellRect(row, col);
            UserInput.Click(grid, new Point(rc.X + rc.Width / 2, rc.Y + rc.Height / 2));
        }

        [Fact]
        public void ClickingAHeader_SortsAscending_ThenDescending_AndShowsTheGlyph()
        {
            using (var host = new TestHost(Fill(new C1FlexGrid())))
            {
                var grid = host.Grid;
                // The header is captured before any sort, so later pictures are compared against
                // one without a glyph.
                var unsorted = HeaderImage(host, 2);

                // The first click sorts ascending and the second descending, and each direction
                // must draw a different header.
                ClickCell(grid, 0, 2);
                Assert.Equal("1,2,7,10", Column(grid, 2));
                Assert.Equal(SortFlags.Ascending, grid.Cols[2].Sort);
                Assert.Same(grid.Cols[2], grid.SortColumn);
                var ascending = HeaderImage(host, 2);

                ClickCell(grid, 0, 2);
                Assert.Equal("10,7,2,1", Column(grid, 2));
                Assert.Equal(SortFlags.Descending, grid.Cols[2].Sort);
                var descending = HeaderImage(host, 2);

                Assert.False(SameImage(unsorted, ascending));
                Assert.False(SameImage(ascending, descending));

                // sorting another column takes the sort (and its glyph) off this one
                ClickCell(grid, 0, 1);
                Assert.Equal(SortFlags.None, grid.Cols[2].Sort);
                Assert.True(SameImage(unsorted, HeaderImage(host, 2)));
            }
        }

        [Theory]
        [InlineData(AllowSortingEnum.None, true)]    // the grid refuses
        [InlineData(AllowSortingEnum.Auto, false)]   // the column refuses
        public void HeaderClick_DoesNotSort_WhenSortingIsNotAllowed(AllowSortingEnum gridSetting, bool columnAllows)
        {
            // AllowSorting None on the grid, or AllowSorting false on the column, each blocks the
            // click and leaves the order 10,2,7,1.
            using (var host = new TestHost(Fill(new C1FlexGrid())))
            {
                host.Grid.AllowSorting = gridSetting;
                host.Grid.Cols[2].AllowSorting = columnAllows;
                ClickCell(host.Grid, 0, 2);
                Assert.Equal("10,2,7,1", Column(host.Grid, 2));
            }
        }

        [Fact]
        public void BeforeSort_CanCancel_OrChangeTheOrder()
        {
            using (var host = new TestHost(Fill(new C1FlexGrid())))
            {
                var grid = host.Grid;
                bool cancel = true;
                // While cancel is true, the handler cancels, so the first click changes nothing.
                // After that it rewrites the order to Descending, so the second click must give
                // 10,7,2,1.
                grid.BeforeSort += (s, e) => { if (cancel) e.Cancel = true; else e.Order = SortFlags.Descending; };
                ClickCell(grid, 0, 2);
                Assert.Equal("10,2,7,1", Column(grid, 2));
                cancel = false;
                ClickCell(grid, 0, 2);
                Assert.Equal("10,7,2,1", Column(grid, 2));
            }
        }

        [Theory]
        [InlineData(SortFlags.Ascending, "Apple,fig,pear,pear", "2,7,10,1")]       // upper case first in the culture's order
        [InlineData(SortFlags.Descending, "pear,pear,fig,Apple", "10,1,7,2")]      // equal keys keep their order
        public void SortOnOneColumn_IsStableInBothDirections(SortFlags order, string names, string numbers)
        {
            var grid = Fill(new C1FlexGrid());
            // The two "pear" rows, with numbers 10 and 1, keep their original order in both
            // directions, which is what shows the sort is stable.
            grid.Sort(order, 1);
            Assert.Equal(names, Column(grid, 1));
            Assert.Equal(numbers, Column(grid, 2));
        }

        [Fact]
        public void SortOnTwoColumns_BreaksTiesWithTheSecond()
        {
            var grid = Fill(new C1FlexGrid());
            // Name decides first. The tie between the two "pear" rows goes to Number ascending, 1
            // before 10.
            grid.Sort(SortFlags.Ascending, 1, 2);
            Assert.Equal("Apple,fig,pear,pear", Column(grid, 1));
            Assert.Equal("2,7,1,10", Column(grid, 2));
        }

        [Fact]
        public void AsDisplayed_ComparesTheShownTexts_NotTheNumbers()
        {
            var grid = Fill(new C1FlexGrid());
            // AsDisplayed compares the texts "10", "2", "7", "1" as strings, so "10" falls between
            // "1" and "2".
            grid.Sort(SortFlags.Ascending | SortFlags.AsDisplayed, 2);
            Assert.Equal("1,10,2,7", Column(grid, 2));
        }

        [Fact]
        public void SortDefinition_SortsAnotherGridTheSameWay()
        {
            var grid = Fill(new C1FlexGrid());
            grid.Sort(SortFlags.Descending, 2);
            // The definition string read from one grid sorts another grid with the same column
            // names, and reads back equal. An empty string then clears SortColumn.
            string definition = grid.SortDefinition;

            var other = Fill(new C1FlexGrid());
            other.SortDefinition = definition;
            Assert.Equal("10,7,2,1", Column(other, 2));
            Assert.Equal(SortFlags.Descending, other.Cols[2].Sort);
            Assert.Equal(definition, other.SortDefinition);

            other.SortDefinition = "";
            Assert.Null(other.SortColumn);
        }

        [Fact]
        public void BoundGrid_SortsItsSource_AndEditsStillReachTheRightRecord()
        {
            // The table holds Data in the same order, so table row 3 is the record "pear", 1.
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Number", typeof(int));
            foreach (var d in Data)
                table.Rows.Add(d);
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.DataSource = table;
                // The bound columns come from the table, so the Number column's index is looked up
                // by name. The click sorts it ascending.
                ClickCell(grid, 0, grid.Cols["Number"].Index);
                int c = grid.Cols["Number"].Index;
                Assert.Equal("1,2,7,10", Column(grid, c));

                grid[1, c] = 100;   // the first row shown is the record "pear", 1
                // The edit reaches table row 3, the record's own place in the table, so grid rows
                // still map to the right records after the sort.
                Assert.Equal(100, table.Rows[3]["Number"]);
            }
        }
    }
}
