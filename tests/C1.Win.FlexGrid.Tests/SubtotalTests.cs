/*
 * Builds a five-row grid of region/number pairs, runs Subtotal with different aggregates,
 * positions and event handlers, and checks the result by rendering every row to one string. Each
 * test starts from a fresh NewGrid, so no subtotal rows carry over between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 12: Subtotal(AggregateEnum, ...) puts subtotal rows with the aggregates of each group
    /// and a grand total into the grid, and Subtotal(AggregateEnum.Clear) takes them out.
    /// </summary>
    public class SubtotalTests
    {
        /// <summary>
        /// East sums to 8, West to 12 and all rows to 20; the West values 4, 6, 2 drive the
        /// aggregate expectations below.
        /// </summary>
        static readonly object[][] Data =
        {
            new object[] { "East", 3 },
            new object[] { "East", 5 },
            new object[] { "West", 4 },
            new object[] { "West", 6 },
            new object[] { "West", 2 },
        };

        static C1FlexGrid NewGrid()
        {
            var grid = new C1FlexGrid();
            // Row 0 is the header, so data starts at row 1; column 1 holds the group text and
            // column 2 the number.
            grid.Rows.Count = 1 + Data.Length;
            grid.Cols.Count = 3;
            for (int i = 0; i < Data.Length; i++)
            {
                grid[1 + i, 1] = Data[i][0];
                grid[1 + i, 2] = Data[i][1];
            }
            return grid;
        }

        // each row as "text/number", subtotal rows marked with their level
        static string Rows(C1FlexGridBase grid)
        {
            return string.Join(" ", Enumerable.Range(1, grid.Rows.Count - 1).Select(r =>
                (grid.Rows[r].IsNode ? "[" + grid.Rows[r].Node.Level + "]" : "") + grid[r, 1] + "/" + Convert.ToDouble(grid[r, 2])));
        }

        [Fact]
        public void Subtotals_ShowGroupTotalsAndAGrandTotal_AndClearTakesThemOut()
        {
            using (var host = new TestHost(NewGrid()))
            {
                var grid = host.Grid;
                // The grand total (group -1) is added before the per-region groups, and the
                // expected string puts it first at level 0 with the regions at level 1.
                grid.Subtotal(AggregateEnum.Sum, -1, 2, "Grand Total");
                grid.Subtotal(AggregateEnum.Sum, 1, 2, "Total {0}");
                Assert.Equal("[0]Grand Total/20 [1]Total East/8 East/3 East/5 [1]Total West/12 West/4 West/6 West/2", Rows(grid));
                Assert.Equal(CellStyleEnum.GrandTotal.ToString(), grid.Rows[1].Style.Name);
                Assert.Equal(CellStyleEnum.Subtotal1.ToString(), grid.Rows[2].Style.Name);

                // Clear leaves only the data rows, in their original order.
                grid.Subtotal(AggregateEnum.Clear);
                Assert.Equal("East/3 East/5 West/4 West/6 West/2", Rows(grid));
            }
        }

        /// <summary>
        /// For West (4, 6, 2) the mean is 4 and the squared deviations are 0, 4 and 4 (sum 8), so
        /// the sample variance is 8/2 = 4, the standard deviation is 2 and the population variance
        /// is 8/3.
        /// </summary>
        [Theory]
        [InlineData(AggregateEnum.Count, 3)]
        [InlineData(AggregateEnum.Average, 4)]
        [InlineData(AggregateEnum.Max, 6)]
        [InlineData(AggregateEnum.Min, 2)]
        [InlineData(AggregateEnum.Var, 4)]          // sample variance of 4, 6, 2
        [InlineData(AggregateEnum.Std, 2)]
        [InlineData(AggregateEnum.VarPop, 8.0 / 3)]
        public void EachAggregate_IsComputedOverItsGroup(AggregateEnum function, double west)
        {
            var grid = NewGrid();
            grid.Subtotal(function, 1, 2, null);
            // With a null caption the test expects the group text followed by the aggregate's
            // name, e.g. "West Max".
            int row = Enumerable.Range(1, grid.Rows.Count - 1).Single(r => grid.Rows[r].IsNode && (string)grid[r, 1] == "West " + function);
            Assert.Equal(west, Convert.ToDouble(grid[row, 2]), 6);
        }

        [Fact]
        public void BelowData_PutsTheTotalsAfterTheirGroups_AndCollapsingHidesTheGroup()
        {
            var grid = NewGrid();
            grid.SubtotalPosition = SubtotalPositionEnum.BelowData;
            grid.Subtotal(AggregateEnum.Sum, -1, 2, "Grand Total");
            grid.Subtotal(AggregateEnum.Sum, 1, 2, "Total {0}");
            Assert.Equal("East/3 East/5 [1]Total East/8 West/4 West/6 West/2 [1]Total West/12 [0]Grand Total/20", Rows(grid));

            // Row 3 is "Total East" below its data; collapsing it hides East rows 1 and 2, while
            // row 3 and row 4 (first West) stay visible.
            grid.Rows[3].Node.Collapsed = true;
            Assert.Equal(new[] { false, false, true, true }, new[] { 1, 2, 3, 4 }.Select(r => grid.Rows[r].IsVisible));
        }

        [Fact]
        public void ASecondCallOnTheSameGroups_FillsTheirExistingRows()
        {
            var grid = NewGrid();
            grid.Cols.Count = 4;
            for (int r = 1; r < grid.Rows.Count; r++)
                grid[r, 3] = 10 * r;
            grid.Subtotal(AggregateEnum.Sum, 1, 2, "Total {0}");
            var events = new List<string>();
            // Attached after the first call, so only the second call's events are recorded: no new
            // rows, and indices 1 and 4 are the existing subtotal rows, whose column 2 totals
            // stay.
            grid.BeforeSubtotal += (s, e) => events.Add(e.IsNewRow + " " + e.NewRowIndex);
            grid.Subtotal(AggregateEnum.Sum, 1, 3, "Total {0}");
            Assert.Equal(new[] { "False 1", "False 4" }, events);
            Assert.Equal("[1]Total East/8 East/3 East/5 [1]Total West/12 West/4 West/6 West/2", Rows(grid));
            Assert.Equal(new object[] { 30.0, 120.0 }, new[] { 1, 4 }.Select(r => (object)Convert.ToDouble(grid[r, 3])));
        }

        [Fact]
        public void BeforeSubtotal_CanChangeOrSkipARow()
        {
            var grid = NewGrid();
            grid.BeforeSubtotal += (s, e) =>
            {
                // e.Top is the group's first data row; cancelling East leaves it without a
                // subtotal row, and West's caption becomes its aggregate value, 12.
                if ((string)grid[e.Top, 1] == "East")
                    e.Cancel = true;
                else
                    e.Caption = "West: " + e.AggregateValue;
            };
            grid.Subtotal(AggregateEnum.Sum, 1, 2, "Total {0}");
            Assert.Equal("East/3 East/5 [1]West: 12/12 West/4 West/6 West/2", Rows(grid));
        }

        [Fact]
        public void BadArguments_AreRefused()
        {
            var grid = NewGrid();
            Assert.Throws<ArgumentException>(() => grid.Subtotal(AggregateEnum.Sum));
            Assert.Throws<ArgumentException>(() => grid.Subtotal(AggregateEnum.Sum, 1, 3, "x"));
            // Both refused calls leave the grid unchanged.
            Assert.Equal("East/3 East/5 West/4 West/6 West/2", Rows(grid));
        }
    }
}
