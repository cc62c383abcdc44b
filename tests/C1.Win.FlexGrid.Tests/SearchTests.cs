/*
 * Fills a grid with four texts in column 1 and their indices in column 2, runs ApplySearch with
 * varied options and checks the result in three ways. Those are the yellow pixels inside a cell's
 * rectangle on a snapshot, the list of visible data rows, and where F3 or Shift+F3 moves the
 * cursor. NewHost puts the cursor on (1, 2), away from the texts, so F3 starts from a known cell.
 * ApplySearch's three booleans act, in order, as filter, only visible columns and only visible
 * rows. The SearchApplied arguments and the row and column tests bear this out.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 10: the grid's search (ApplySearch, SearchApplying, SearchApplied) highlights the
    /// matching text in the cells and, with its filter on, hides the other rows.
    /// </summary>
    public class SearchTests
    {
        /// <summary>
        /// Row 1 + i holds Texts[i], so "red" is in rows 1 and 3, twice in row 3, while "pear" is
        /// in row 2 and "fig" in row 4.
        /// </summary>
        static readonly string[] Texts = { "red apple", "green pear", "red plum red", "blue fig" };

        static TestHost NewHost()
        {
            // One header row plus one row per text. Column 1 is widened to 200 so each text and
            // its highlight can be drawn in full.
            var host = new TestHost(width: 500);
            var grid = host.Grid;
            grid.Rows.Count = 1 + Texts.Length;
            grid.Cols.Count = 3;
            grid.Cols[1].Width = 200;
            for (int i = 0; i < Texts.Length; i++)
            {
                grid[1 + i, 1] = Texts[i];
                grid[1 + i, 2] = i;
            }
            grid.Select(1, 2);   // the cursor away from the searched texts
            TestHost.Pump();
            return host;
        }

        // the pixels of a cell painted in the highlight color (yellow)
        static int Highlighted(TestHost host, int row, int col)
        {
            // Counts only pixels exactly equal to Color.Yellow. The loops are clipped to the
            // snapshot's bounds, so a cell lying partly outside the picture is read only where it
            // is inside. A result of 0 means no highlight is drawn there.
            using (var bmp = host.Snapshot())
            {
                var rc = host.Grid.GetCellRect(row, col);
                int n = 0;
                for (int x = Math.Max(rc.Left, 0); x < rc.Right && x < bmp.Width; x++)
                    for (int y = Math.Max(rc.Top, 0); y < rc.Bottom && y < bmp.Height; y++)
                        if (bmp.GetPixel(x, y).ToArgb() == Color.Yellow.ToArgb())
                            n++;
                return n;
            }
        }

        static string VisibleRows(C1FlexGridBase grid)
        {
            // Joins the indices of the visible data rows 1 to 4, for example "1,3" when only the
            // rows holding "red" remain.
            return string.Join(",", Enumerable.Range(1, Texts.Length).Where(r => grid.Rows[r].Visible));
        }

        [Fact]
        public void Search_HighlightsMatches_AndItsFilterHidesTheOtherRows()
        {
            using (var host = NewHost())
            {
                var grid = host.Grid;
                // With filter false, row 1's match is highlighted and row 2 gets no highlight, yet
                // all four rows stay visible. The same search with filter true keeps only rows 1
                // and 3.
                grid.ApplySearch("red", SearchHighlightMode.Search, false, true, true);
                Assert.True(Highlighted(host, 1, 1) > 0);
                Assert.Equal(0, Highlighted(host, 2, 1));
                Assert.Equal("1,2,3,4", VisibleRows(grid));

                grid.ApplySearch("red", SearchHighlightMode.Search, true, true, true);
                Assert.Equal("1,3", VisibleRows(grid));

                // an empty text ends the search: no highlight, every row back
                grid.ApplySearch("", SearchHighlightMode.Search, true, true, true);
                Assert.Equal("1,2,3,4", VisibleRows(grid));
                Assert.Equal(0, Highlighted(host, 1, 1));
            }
        }

        [Fact]
        public void OnlyFirst_HighlightsOneMatchPerCell()
        {
            using (var host = NewHost())
            {
                host.Grid.ApplySearch("red", SearchHighlightMode.Search, false, true, true);
                int all = Highlighted(host, 3, 1);    // "red plum red": two matches
                int single = Highlighted(host, 1, 1); // "red apple": one
                host.Grid.ApplySearch("red", SearchHighlightMode.OnlyFirst, false, true, true);
                // Two matches must draw more than one and a half times the yellow of one. With
                // OnlyFirst, the two-match cell drops to exactly the one-match count.
                Assert.True(all > single * 3 / 2);
                Assert.Equal(single, Highlighted(host, 3, 1));
            }
        }

        [Fact]
        public void WordsOfTheText_MatchSeparately_WhenTheWholeTextIsNotFound()
        {
            using (var host = NewHost())
            {
                // No cell holds "fig pear" whole, so each word is matched on its own: "pear" in
                // row 2 and "fig" in row 4.
                host.Grid.ApplySearch("fig pear", SearchHighlightMode.Search, true, true, true);
                Assert.Equal("2,4", VisibleRows(host.Grid));
                Assert.True(Highlighted(host, 4, 1) > 0);
            }
        }

        [Theory]
        [InlineData(true, "1,3")]        // the hidden column is not searched
        [InlineData(false, "1,2,3,4")]   // it is, and every row holds "red" there
        public void OnlyVisibleColumns_LeavesHiddenColumnsOut(bool onlyVisibleColumns, string expected)
        {
            using (var host = NewHost())
            {
                var grid = host.Grid;
                // A hidden fourth column holds "red" in every data row. Whether hidden columns are
                // searched therefore decides whether rows 2 and 4 pass the filter.
                grid.Cols.Count = 4;
                grid.Cols[3].Visible = false;
                for (int r = 1; r < grid.Rows.Count; r++)
                    grid[r, 3] = "red";
                grid.ApplySearch("red", SearchHighlightMode.None, true, onlyVisibleColumns, true);
                Assert.Equal(expected, VisibleRows(grid));
            }
        }

        [Theory]
        [InlineData(true, 1)]    // F3 passes the hidden "red plum red" by and wraps to "red apple"
        [InlineData(false, 3)]   // the hidden row is searched too
        public void OnlyVisibleRows_LeavesHiddenRowsOut(bool onlyVisibleRows, int expected)
        {
            using (var host = NewHost())
            {
                var grid = host.Grid;
                // Row 3 is hidden before the search. From (1, 2), F3 would next reach row 3, so
                // stopping there or wrapping to row 1 shows whether hidden rows are searched.
                grid.Rows[3].Visible = false;
                grid.ApplySearch("red", SearchHighlightMode.Search, false, true, onlyVisibleRows);
                UserInput.Press(grid, Keys.F3);
                Assert.Equal(expected, grid.Row);
            }
        }

        [Fact]
        public void OnlyVisibleColumns_F3PassesHiddenColumnsBy()
        {
            using (var host = NewHost())
            {
                var grid = host.Grid;
                grid.Cols.Count = 4;
                grid.Cols[3].Visible = false;
                // This hidden match is the next cell after the cursor along row 1. Skipping it has
                // to land F3 on row 3, column 1.
                grid[1, 3] = "red";    // beside the cursor, hidden
                grid.ApplySearch("red", SearchHighlightMode.Search, false, true, true);
                UserInput.Press(grid, Keys.F3);
                Assert.Equal(new Point(1, 3), new Point(grid.Col, grid.Row));   // "red plum red"
            }
        }

        [Fact]
        public void SearchApplying_CanCancel_AndSearchApplied_TellsWhatWasApplied()
        {
            using (var host = NewHost())
            {
                var grid = host.Grid;
                SearchAppliedEventArgs applied = null;
                // The handler cancels only the text "pear". That search must raise no
                // SearchApplied and hide no rows. The "plum" search goes through, and its event
                // args echo the text, mode, filter and column option passed in.
                grid.SearchApplying += (s, e) => e.Cancel = e.Text == "pear";
                grid.SearchApplied += (s, e) => applied = e;

                grid.ApplySearch("pear", SearchHighlightMode.Search, true, true, true);
                Assert.Null(applied);
                Assert.Equal("1,2,3,4", VisibleRows(grid));

                grid.ApplySearch("plum", SearchHighlightMode.OnlyFirst, true, false, true);
                Assert.Equal("plum", applied.Text);
                Assert.Equal(SearchHighlightMode.OnlyFirst, applied.HighlightMode);
                Assert.True(applied.Filter);
                Assert.False(applied.OnlyVisibleColumns);
                Assert.Equal("3", VisibleRows(grid));
            }
        }

        [Fact]
        public void F3_MovesTheCursorToTheNextHighlightedCell()
        {
            using (var host = NewHost())
            {
                var grid = host.Grid;
                // From the cursor at (1, 2), the next match is row 3, column 1. A second F3 runs
                // past the last match and wraps to row 1.
                grid.ApplySearch("red", SearchHighlightMode.Search, false, true, true);
                UserInput.Press(grid, Keys.F3);
                Assert.Equal(3, grid.Row);       // from (1, 2) on: "red plum red"
                Assert.Equal(1, grid.Col);
                UserInput.Press(grid, Keys.F3);
                Assert.Equal(1, grid.Row);       // wraps to "red apple"

                // with no cursor, Shift+F3 starts from the first cell and wraps back to the last match
                grid.Select(-1, -1);
                UserInput.Press(grid, Keys.Shift | Keys.F3);
                Assert.Equal(3, grid.Row);
            }
        }
    }
}
