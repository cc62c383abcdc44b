/*
 * Tests that footer descriptions added to `grid.Footers` append footer rows holding aggregates of
 * the data rows. They also check that those rows keep up with filtering, edits, sorting,
 * subtotals, binding and the new-row template. Most tests start from `NewGrid`, whose four amounts
 * 4, 3, 6 and 5 sum to 18. Each test adds one or more descriptions built by `Footer`, then reads
 * footer cells by counting back from the last row. Tests that need painting, scrolling or
 * simulated keys and clicks run the grid inside a `TestHost`.
 */
using System;
using System.Drawing;
using System.Linq;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 14: Footers with FooterDescription and AggregateDefinition give footer rows with the
    /// asked aggregates of the visible data rows.
    /// </summary>
    public class FooterTests
    {
        /// <summary>
        /// Row 0 is the fixed header row, so the four records fill rows 1 to 4. Naming columns 1
        /// and 2 lets an aggregate find a column by `PropertyName`. The amounts give sum 18,
        /// average 4.5, max 6 and count 4.
        /// </summary>
        static C1FlexGrid NewGrid()
        {
            var grid = new C1FlexGrid();
            grid.Rows.Count = 5;
            grid.Cols.Count = 3;
            grid.Cols[1].Name = "Name";
            grid.Cols[2].Name = "Amount";
            string[] names = { "a", "b", "c", "d" };
            int[] amounts = { 4, 3, 6, 5 };
            for (int i = 0; i < 4; i++)
            {
                grid[1 + i, 1] = names[i];
                grid[1 + i, 2] = amounts[i];
            }
            return grid;
        }

        /// <summary>
        /// Copies each given aggregate into the description in the order passed; with none, the
        /// description carries only its caption.
        /// </summary>
        static FooterDescription Footer(string caption, params AggregateDefinition[] aggregates)
        {
            var fd = new FooterDescription { Caption = caption };
            foreach (var ad in aggregates)
                fd.Aggregates.Add(ad);
            return fd;
        }

        [Fact]
        public void FooterRow_ShowsTheAggregateOfTheVisibleRows_AndFollowsTheirChanges()
        {
            using (var host = new TestHost(NewGrid()))
            {
                var grid = host.Grid;
                grid.Footers.Descriptions.Add(Footer("Total", new AggregateDefinition { Column = 2, Aggregate = AggregateEnum.Sum }));
                // The footer row is appended after the four data rows, so the row count goes from
                // 5 to 6 and the footer sits at index 5.
                int footer = grid.Rows.Count - 1;
                Assert.Equal(6, grid.Rows.Count);
                // The caption lands in column 1 and the sum 4+3+6+5=18 in column 2.
                Assert.Equal("Total", grid[footer, 1]);
                Assert.Equal(18, Convert.ToDouble(grid[footer, 2]));

                ((ColumnFilter)grid.Cols[1].Filter).ValueFilter.ShowValues = new object[] { "a", "c", "d" };
                // The filter hides "b" (amount 3), and the footer then sums only visible rows:
                // 4+6+5=15.
                grid.ApplyFilters();
                Assert.Equal(15, Convert.ToDouble(grid[footer, 2]));

                // Changing row 1 from 4 to 10 updates the footer with no further call: 10+6+5=21,
                // with "b" still hidden.
                grid[1, 2] = 10;
                Assert.Equal(21, Convert.ToDouble(grid[footer, 2]));
            }
        }

        [Fact]
        public void AggregateFoundByName_WithAFormattedCaption_InTheFooterStyle()
        {
            var grid = NewGrid();
            grid.Styles.Footer.BackColor = Color.Gold;
            // The column is found by `PropertyName` rather than index, and the aggregate's caption
            // is formatted with the value. Max 6 gives the string "top 6", not a number.
            grid.Footers.Descriptions.Add(Footer("Max", new AggregateDefinition { PropertyName = "Amount", Aggregate = AggregateEnum.Max, Caption = "top {0}" }));
            Assert.Equal("top 6", grid[grid.Rows.Count - 1, 2]);
            // The footer row takes its display style from `Styles.Footer`.
            Assert.Equal(Color.Gold, grid.GetCellStyleDisplay(grid.Rows.Count - 1, 2).BackColor);
        }

        [Fact]
        public void EachDescription_HasItsRow_AndRemovingOneTakesItsRowAway()
        {
            var grid = NewGrid();
            var count = Footer("Count", new AggregateDefinition { Column = 2, Aggregate = AggregateEnum.Count });
            // Each description gets its own row in the order added: Avg at row 5 (18/4=4.5), then
            // Count at row 6 (4).
            grid.Footers.Descriptions.Add(Footer("Avg", new AggregateDefinition { Column = 2, Aggregate = AggregateEnum.Average }));
            grid.Footers.Descriptions.Add(count);
            Assert.Equal(7, grid.Rows.Count);
            Assert.Equal(4.5, Convert.ToDouble(grid[5, 2]));
            Assert.Equal(4, Convert.ToDouble(grid[6, 2]));

            // Removing the first description takes its row out, so the Count row moves up to index
            // 5.
            grid.Footers.Descriptions.RemoveAt(0);
            Assert.Equal(6, grid.Rows.Count);
            Assert.Equal("Count", grid[5, 1]);
        }

        [Fact]
        public void AFooterAddedWithAllowAddNewOn_LeavesTheNewRowAddingRecords()
        {
            // The loop runs the same steps on a grid bound to a one-record table and on an unbound
            // `NewGrid`.
            var table = new System.Data.DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add("ann");
            foreach (var grid in new[] { new C1FlexGrid { DataSource = table }, NewGrid() })
                using (var host = new TestHost(grid))
                {
                    grid.AllowAddNew = true;
                    // This index is taken before the footer is added; the next assertion checks
                    // that adding a footer leaves the new-row template at the same index.
                    int template = grid.Rows.Count - 1;
                    grid.Footers.Descriptions.Add(Footer("Count", new AggregateDefinition { Column = 1, Aggregate = AggregateEnum.Count }));
                    Assert.True(grid.Rows[template].IsNew);

                    grid.Select(template, 1);
                    // Typing into the template and pressing Enter commits a record, and a fresh
                    // template then follows at the next index.
                    UserInput.Type(host.Form, "Zed");
                    UserInput.Press(host.Form, System.Windows.Forms.Keys.Enter);
                    Assert.Equal("Zed", grid[template, 1]);
                    Assert.True(grid.Rows[template + 1].IsNew);
                }
            // After the loop, the bound table holds "Zed" as its second record, after "ann".
            Assert.Equal("Zed", table.Rows[1]["Name"]);
        }

        [Fact]
        public void FooterRows_StayLast_AndLeaveSubtotalRowsOut()
        {
            var grid = NewGrid();
            grid.Footers.Descriptions.Add(Footer("Total", new AggregateDefinition { Column = 2, Aggregate = AggregateEnum.Sum }));
            // Sorting twice moves only the data rows: the footer stays last, and the amounts end
            // up 6, 5, 4, 3.
            grid.Sort(SortFlags.Ascending, 1);
            grid.Sort(SortFlags.Descending, 2);
            Assert.Equal("Total", grid[grid.Rows.Count - 1, 1]);
            Assert.Equal("6,5,4,3", string.Join(",", Enumerable.Range(1, 4).Select(r => grid[r, 2])));

            // A column of -1 asks for a grand total row. The footer stays last and still reads 18,
            // so the subtotal row (also 18) is not counted; counting it would give 36.
            grid.Subtotal(AggregateEnum.Sum, -1, 2, "Grand Total");
            Assert.Equal("Total", grid[grid.Rows.Count - 1, 1]);
            Assert.Equal(18, Convert.ToDouble(grid[grid.Rows.Count - 1, 2]));
        }

        [Fact]
        public void FixedFooter_PaintsInItsBandAtTheBottom_WhileTheRowsScroll()
        {
            var grid = NewGrid();
            // With 40 rows only the first four hold amounts, but the grid is now tall enough to
            // scroll; the footer is appended after them.
            grid.Rows.Count = 40;
            grid.Footers.Descriptions.Add(Footer("Total", new AggregateDefinition { Column = 2, Aggregate = AggregateEnum.Sum }));
            grid.Footers.Fixed = true;
            // The gold back colour marks the footer row, so a pixel test can find it on screen.
            grid.Rows[grid.Rows.Count - 1].StyleNew.BackColor = Color.Gold;
            using (var host = new TestHost(grid))
            {
                foreach (int top in new[] { 1, 10, 20 })
                {
                    // At each scroll position, a pixel three above the bottom of the snapshot in
                    // column 1 must be gold, showing the footer painted in the bottom band.
                    grid.TopRow = top;
                    using (var shot = host.Snapshot())
                    {
                        Assert.Equal(Color.Gold.ToArgb(), shot.GetPixel(grid.Cols[1].Left + 5, shot.Height - 3).ToArgb());
                        // a click in the band finds the footer row, not the scrolled row under it
                        Assert.Equal(grid.Rows.Count - 1, grid.HitTest(new Point(grid.Cols[1].Left + 5, shot.Height - 3)).Row);
                    }
                }
            }
        }

        [Fact]
        public void FixedFooter_KeysKeepTheCursorInView_OnRowsThatMerge_AndClicksOnTheFooterDoNotScroll()
        {
            var grid = NewGrid();
            grid.Rows.Count = 40;
            // Free merging on every row lets the many empty cells merge, so key navigation is
            // tested over merged rows.
            grid.AllowMerging = AllowMergingEnum.Free;
            for (int r = 0; r < grid.Rows.Count; r++)
                grid.Rows[r].AllowMerging = true;
            grid.Footers.Descriptions.Add(Footer("Total", new AggregateDefinition { Column = 2, Aggregate = AggregateEnum.Sum }));
            grid.Footers.Fixed = true;
            using (var host = new TestHost(grid))
            {
                grid.Select(1, 2);
                // Twenty Down presses from row 1 reach row 21, and a `BottomRow` of at least 21
                // means the view scrolled far enough to show it.
                for (int i = 0; i < 20; i++)
                    UserInput.Press(host.Form, System.Windows.Forms.Keys.Down);
                Assert.Equal(21, grid.Row);
                Assert.True(grid.BottomRow >= 21);

                int top = grid.TopRow;
                // This point, three pixels above the client bottom, lies in the fixed footer band;
                // two clicks there must leave `TopRow` where it was.
                var footer = new Point(grid.Cols[1].Left + 5, grid.ClientSize.Height - 3);
                UserInput.Click(grid, footer);
                UserInput.Click(grid, footer);
                Assert.Equal(top, grid.TopRow);
            }
        }

        [Fact]
        public void BoundGrid_FooterFollowsAChangeOfARecordInTheSource()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Amount", typeof(int));
            table.Rows.Add("a", 4);
            table.Rows.Add("b", 3);
            var grid = new C1FlexGrid();
            grid.DataSource = table;
            // The bound grid's fixed column 0 puts Name and Amount in columns 1 and 2, so the
            // footer sums 4+3=7.
            grid.Footers.Descriptions.Add(Footer("Total", new AggregateDefinition { Column = 2, Aggregate = AggregateEnum.Sum }));
            Assert.Equal(7, Convert.ToDouble(grid[grid.Rows.Count - 1, 2]));

            // Editing the record in the table, not the grid, still updates the footer: 100+3=103.
            table.Rows[0]["Amount"] = 100;
            Assert.Equal(103, Convert.ToDouble(grid[grid.Rows.Count - 1, 2]));
        }

        [Fact]
        public void MoreRows_ComeBeforeTheFooter_AndLeaveTheSourceRecordsAsTheyAre()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Amount", typeof(int));
            table.Rows.Add("a", 10);
            table.Rows.Add("b", 7);
            // The view's filter first shows only "a" (10), so the footer is added with one data
            // row. Clearing the filter brings "b" back as a row before the footer, giving 10+7=17
            // and leaving the table's record order unchanged.
            var view = new System.Data.DataView(table) { RowFilter = "Amount > 8" };
            var bound = new C1FlexGrid { DataSource = view };
            bound.Footers.Descriptions.Add(Footer("Total", new AggregateDefinition { Column = 2, Aggregate = AggregateEnum.Sum }));
            view.RowFilter = "";
            Assert.Equal("b", table.Rows[1]["Name"]);
            Assert.Equal(17, Convert.ToDouble(bound[bound.Rows.Count - 1, 2]));

            var grid = NewGrid();
            grid.Footers.Descriptions.Add(Footer("Total", new AggregateDefinition { Column = 2, Aggregate = AggregateEnum.Sum }));
            // Raising the count from 6 to 9 inserts the new rows ahead of the footer, which ends
            // at index 8.
            grid.Rows.Count = 9;
            Assert.Equal("Total", grid[8, 1]);
        }
    }
}
