/*
 * Tests grouping of a grid bound to a five-record table through `GroupDescriptions` and
 * `GroupDefinition`. `Layout` flattens every row below the fixed rows into one string, so each
 * test checks the whole arrangement in a single assertion. Header rows appear as their outline
 * level plus the tree-column caption, optionally followed by "=" and a value column. Data rows
 * appear as their Name. `ClickCell` clicks the centre of a cell, so header clicks go through the
 * grid's own mouse handling inside a `TestHost`.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 13: GroupDescriptions (and GroupDefinition) group the rows under group header rows by
    /// the values of a column; group expressions fill the header rows.
    /// </summary>
    public class GroupTests
    {
        /// <summary>
        /// West holds a, c, e (4+6+1=11) and East holds b, d (3+5=8). Kind fruit holds a, d, e and
        /// veg holds b, c.
        /// </summary>
        static DataTable Table()
        {
            var table = new DataTable();
            table.Columns.Add("Region", typeof(string));
            table.Columns.Add("Kind", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Amount", typeof(int));
            table.Rows.Add("West", "fruit", "a", 4);
            table.Rows.Add("East", "veg", "b", 3);
            table.Rows.Add("West", "veg", "c", 6);
            table.Rows.Add("East", "fruit", "d", 5);
            table.Rows.Add("West", "fruit", "e", 1);
            return table;
        }

        static C1FlexGrid Bound()
        {
            var grid = new C1FlexGrid();
            grid.DataSource = Table();
            return grid;
        }

        // group rows as "[level]caption", data rows as their Name
        static string Layout(C1FlexGridBase grid, string valueColumn = null)
        {
            // Header captions are read from the tree column and data rows from the Name column.
            int tree = grid.Tree.Column, name = grid.Cols["Name"].Index;
            // The range starts at the first non-fixed row and runs to the end. A data row with a
            // null Name gives an empty entry, which yields the trailing space in the last test.
            return string.Join(" ", Enumerable.Range(grid.Rows.Fixed, grid.Rows.Count - grid.Rows.Fixed).Select(r =>
                grid.Rows[r].IsNode
                    ? "[" + grid.Rows[r].Node.Level + "]" + grid[r, tree] + (valueColumn == null ? "" : "=" + grid[r, valueColumn])
                    : (string)grid[r, name]));
        }

        static void ClickCell(C1FlexGridBase grid, int row, int col)
        {
            // The centre of the cell's rectangle is used so the click lands inside the cell and
            // not on a border.
            var rc = grid.GetCellRect(row, col);
            UserInput.Click(grid, new Point(rc.X + rc.Width / 2, rc.Y + rc.Height / 2));
        }

        [Fact]
        public void GroupingByAColumn_PutsAHeaderRowAboveEachGroup_AndUngroupingTakesThemOut()
        {
            using (var host = new TestHost(Bound()))
            {
                var grid = host.Grid;
                // Ascending puts East first, and records inside each group keep table order: b d,
                // then a c e.
                grid.GroupDescriptions = new[] { new GroupDescription("Region", ListSortDirection.Ascending) };
                Assert.Equal("[0]Region: East b d [0]Region: West a c e", Layout(grid));

                // the header rows are outline nodes: collapsing one hides its group
                grid.Rows[1].Node.Collapsed = true;
                // After grouping, row 1 is the East header, row 2 is "b" and row 4 is the West
                // header. Collapsing row 1 hides its member row 2 but not the next group's header.
                Assert.False(grid.Rows[2].IsVisible);
                Assert.True(grid.Rows[4].IsVisible);

                // Setting null removes every header row and leaves the five data rows.
                grid.GroupDescriptions = null;
                Assert.Equal(5, grid.Rows.Count - grid.Rows.Fixed);
                Assert.DoesNotContain(Enumerable.Range(0, grid.Rows.Count), r => grid.Rows[r].IsNode);
            }
        }

        [Fact]
        public void TwoDescriptions_NestTheGroups_AndASortOnlyDescriptionAddsNoHeaders()
        {
            var grid = Bound();
            // The third description passes false, so it only sorts by Amount descending inside the
            // innermost groups. West fruit therefore lists a (4) before e (1).
            grid.GroupDescriptions = new[]
            {
                new GroupDescription("Region", ListSortDirection.Descending),
                new GroupDescription("Kind", ListSortDirection.Ascending),
                new GroupDescription("Amount", ListSortDirection.Descending, false),
            };
            Assert.Equal("[0]Region: West [1]Kind: fruit a e [1]Kind: veg c [0]Region: East [1]Kind: fruit d [1]Kind: veg b", Layout(grid));
        }

        [Fact]
        public void GroupExpression_FillsTheHeaderRows()
        {
            var grid = Bound();
            // The expression fills each header row's Amount cell with its group's sum: East 3+5=8,
            // West 4+6+1=11.
            grid.Cols["Amount"].GroupExpression = "Sum(Amount)";
            grid.GroupDescriptions = new[] { new GroupDescription("Region", ListSortDirection.Ascending) };
            Assert.Equal("[0]Region: East=8 b d [0]Region: West=11 a c e", Layout(grid, "Amount"));
        }

        [Fact]
        public void GroupDefinition_GroupsAnotherGridTheSameWay()
        {
            var grid = Bound();
            // Copying the string from one grid to another reproduces the grouping by Kind
            // descending (veg b c, then fruit a d e), and reads back equal.
            grid.GroupDescriptions = new[] { new GroupDescription("Kind", ListSortDirection.Descending) };
            var other = Bound();
            other.GroupDefinition = grid.GroupDefinition;
            Assert.Equal("[0]Kind: veg b c [0]Kind: fruit a d e", Layout(other));
            Assert.Equal(grid.GroupDefinition, other.GroupDefinition);

            // An empty definition clears the grouping, leaving `GroupDescriptions` null.
            other.GroupDefinition = "";
            Assert.Null(other.GroupDescriptions);
        }

        [Fact]
        public void HeaderClicks_WhileGrouped_FlipTheGroupOrFollowTheGroupsOrder()
        {
            using (var host = new TestHost(Bound()))
            {
                var grid = host.Grid;
                grid.GroupDescriptions = new[] { new GroupDescription("Region", ListSortDirection.Ascending) };
                // Clicking the grouped column's header flips it from ascending to descending, so
                // West comes first.
                ClickCell(grid, 0, grid.Cols["Region"].Index);
                Assert.Equal("[0]Region: West a c e [0]Region: East b d", Layout(grid));

                // another column sorts the rows inside the groups
                ClickCell(grid, 0, grid.Cols["Amount"].Index);
                // The Amount click sorts rows inside each group ascending (West e 1, a 4, c 6;
                // East b 3, d 5) while the group order stays descending.
                Assert.Equal("[0]Region: West e a c [0]Region: East b d", Layout(grid));

                // a group without a direction turns ascending
                grid.GroupDescriptions = new[] { new GroupDescription("Region") };
                ClickCell(grid, 0, grid.Cols["Region"].Index);
                Assert.Equal(ListSortDirection.Ascending, grid.GroupDescriptions[0].SortDirection);
            }
        }

        [Fact]
        public void ARecordMovingToAnotherGroup_KeepsEveryRecord()
        {
            var table = Table();
            var grid = new C1FlexGrid();
            grid.DataSource = table;
            grid.GroupDescriptions = new[] { new GroupDescription("Region", ListSortDirection.Ascending) };
            // Moving "b" from East to West regroups it: East keeps only d, West gets a b c e, and
            // all five records remain.
            table.Rows[1]["Region"] = "West";
            Assert.Equal("[0]Region: East d [0]Region: West a b c e", Layout(grid));
        }

        [Fact]
        public void TypingInTheTemplate_AddsTheRecord_AndLeavesTheGroupHeaders()
        {
            var table = Table();
            using (var host = new TestHost(new C1FlexGrid { DataSource = table, AllowAddNew = true }))
            {
                var grid = host.Grid;
                grid.GroupDescriptions = new[] { new GroupDescription("Region", ListSortDirection.Ascending) };
                // The last row is the new-row template; clicking its Name cell starts typing
                // there.
                ClickCell(grid, grid.Rows.Count - 1, grid.Cols["Name"].Index);
                UserInput.Type(host.Form, "xyz");
                UserInput.Press(host.Form, System.Windows.Forms.Keys.Enter);
                // The typed record becomes the table's sixth record, at index 5.
                Assert.Equal("xyz", table.Rows[5]["Name"]);
                // the record joins its group (no region); the template stays last
                Assert.Equal("[0]Region:  xyz [0]Region: East b d [0]Region: West a c e ", Layout(grid));
            }
        }
    }
}
