/*
 * Builds a small outline tree and checks how node rows collapse, expand, move and report their
 * place, through clicks on the tree button, the arrow keys and the Node and Tree APIs. NewTree
 * fills column 1 with three node rows and three data rows; Shown lists the visible texts so each
 * state compares as one string; Find scans a cell pixel by pixel with HitTest to locate the
 * button. The collapse tests also record BeforeCollapse and AfterCollapse, which fire for API
 * changes as well as clicks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 11: an outline tree of node rows (Rows.AddNode, Node, Tree.Show), collapsed and
    /// expanded with the +/- button or the API, with BeforeCollapse and AfterCollapse.
    /// </summary>
    public class OutlineTests
    {
        // row 1 Fruit (0), 2 apple, 3 Citrus (1), 4 lemon, 5 Veg (0), 6 leek
        static C1FlexGrid NewTree()
        {
            var grid = new C1FlexGrid();
            grid.Cols.Count = 3;
            grid.Tree.Column = 1;
            grid.Tree.Style = TreeStyleFlags.Simple;
            // Keeps only the header row, so the tree starts at row 1.
            grid.Rows.Count = 1;
            Add(grid, 0, "Fruit");
            Add(grid, -1, "apple");
            Add(grid, 1, "Citrus");
            Add(grid, -1, "lemon");
            Add(grid, 0, "Veg");
            Add(grid, -1, "leek");
            return grid;
        }

        static void Add(C1FlexGrid grid, int level, string text)
        {
            // A negative level adds a plain data row, which sits under the node above it; any
            // other level adds a node row.
            Row row = level < 0 ? grid.Rows.Add() : grid.Rows.AddNode(level).Row;
            grid[row.Index, 1] = text;
        }

        static string Shown(C1FlexGridBase grid)
        {
            // Rows hidden by a collapsed node drop out, giving Fruit,Veg,leek once Fruit is
            // collapsed.
            return string.Join(",", Enumerable.Range(1, grid.Rows.Count - 1).Where(r => grid.Rows[r].IsVisible).Select(r => grid[r, 1]));
        }

        // a point of a cell where the hit test finds the given part, or null
        static Point? Find(C1FlexGridBase grid, int row, int col, HitTestTypeEnum type)
        {
            var rc = grid.GetCellRect(row, col);
            // Scanning column by column, the first match is on the leftmost column of the button's
            // hit area.
            for (int x = rc.Left; x < rc.Right; x++)
                for (int y = rc.Top; y < rc.Bottom; y++)
                    if (grid.HitTest(x, y).Type == type)
                        return new Point(x, y);
            return null;
        }

        [Fact]
        public void ClickingTheButton_CollapsesAndExpandsTheNode()
        {
            using (var host = new TestHost(NewTree()))
            {
                var grid = host.Grid;
                var events = new List<string>();
                // Each entry records the row and its Collapsed state at the moment the event
                // fires.
                grid.BeforeCollapse += (s, e) => events.Add("before " + e.Row + " " + grid.Rows[e.Row].Node.Collapsed);
                grid.AfterCollapse += (s, e) => events.Add("after " + e.Row + " " + grid.Rows[e.Row].Node.Collapsed);

                Point? button = Find(grid, 1, 1, HitTestTypeEnum.OutlineTree);
                Assert.NotNull(button);
                UserInput.Click(grid, button.Value);
                Assert.True(grid.Rows[1].Node.Collapsed);
                Assert.Equal("Fruit,Veg,leek", Shown(grid));
                // BeforeCollapse still sees the node open; AfterCollapse sees it closed.
                Assert.Equal(new[] { "before 1 False", "after 1 True" }, events);

                UserInput.Click(grid, button.Value);
                Assert.Equal("Fruit,apple,Citrus,lemon,Veg,leek", Shown(grid));
            }
        }

        [Fact]
        public void Levels_IndentTheButtons_WhichArePainted()
        {
            using (var host = new TestHost(NewTree()))
            {
                var grid = host.Grid;
                Point top = Find(grid, 1, 1, HitTestTypeEnum.OutlineTree).Value;
                Point nested = Find(grid, 3, 1, HitTestTypeEnum.OutlineTree).Value;
                // Both offsets are taken from their own cell's left edge, so the difference is the
                // extra indent of the level 1 node Citrus over the level 0 node Fruit.
                Assert.Equal(grid.Tree.Indent, (nested.X - grid.GetCellRect(3, 1).X) - (top.X - grid.GetCellRect(1, 1).X));
                Assert.Null(Find(grid, 2, 1, HitTestTypeEnum.OutlineTree));   // a data row has no button

                // the button and the lines are drawn in the tree column's indent
                using (var bmp = host.Snapshot())
                {
                    var rc = grid.GetCellRect(3, 1);
                    // The background colour is read near the cell's bottom-right corner, away from
                    // the tree drawing.
                    var back = bmp.GetPixel(rc.Right - 2, rc.Bottom - 3);
                    int ink = 0;
                    // Counts pixels that differ from it within the first two indents of Citrus's
                    // cell, where its button and lines are drawn.
                    for (int x = rc.X; x < rc.X + grid.Tree.Indent * 2; x++)
                        for (int y = rc.Y; y < rc.Bottom - 1; y++)
                            if (bmp.GetPixel(x, y) != back)
                                ink++;
                    Assert.True(ink > 10);
                }
            }
        }

        [Fact]
        public void LeftAndRight_OnANodeInTheTreeColumn_CollapseExpandAndWalkTheTree()
        {
            using (var host = new TestHost(NewTree()))
            {
                var grid = host.Grid;
                grid.Select(3, 1);
                grid.Focus();
                UserInput.Press(host.Form, Keys.Left);      // collapses Citrus
                Assert.Equal("Fruit,apple,Citrus,Veg,leek", Shown(grid));
                UserInput.Press(host.Form, Keys.Left);      // goes to its parent
                Assert.Equal(new[] { 1, 1 }, new[] { grid.Row, grid.Col });
                UserInput.Press(host.Form, Keys.Right);     // Fruit is open: its first child node
                Assert.Equal(new[] { 3, 1 }, new[] { grid.Row, grid.Col });
                UserInput.Press(host.Form, Keys.Right);     // expands Citrus
                Assert.Equal("Fruit,apple,Citrus,lemon,Veg,leek", Shown(grid));
                UserInput.Press(host.Form, Keys.Down);
                UserInput.Press(host.Form, Keys.Right);     // a data row moves as before
                // From lemon, a data row, Right moves the cursor to column 2.
                Assert.Equal(new[] { 4, 2 }, new[] { grid.Row, grid.Col });
            }
        }

        [Fact]
        public void CancelledBeforeCollapse_KeepsTheNodeOpen()
        {
            var grid = NewTree();
            bool afterFired = false;
            grid.BeforeCollapse += (s, e) => e.Cancel = true;
            grid.AfterCollapse += (s, e) => afterFired = true;
            // Setting Collapsed through the API raises BeforeCollapse too, so the cancel applies
            // here.
            grid.Rows[1].Node.Collapsed = true;
            Assert.False(grid.Rows[1].Node.Collapsed);
            Assert.False(afterFired);
            Assert.Equal("Fruit,apple,Citrus,lemon,Veg,leek", Shown(grid));
        }

        [Fact]
        public void ExpandingAParent_KeepsACollapsedChildCollapsed()
        {
            var grid = NewTree();
            // Citrus is collapsed first; reopening Fruit leaves lemon hidden.
            grid.Rows[3].Node.Collapsed = true;
            grid.Rows[1].Node.Collapsed = true;
            Assert.Equal("Fruit,Veg,leek", Shown(grid));
            grid.Rows[1].Node.Expanded = true;
            Assert.Equal("Fruit,apple,Citrus,Veg,leek", Shown(grid));
        }

        [Theory]
        [InlineData(0, "Fruit,Veg")]
        [InlineData(1, "Fruit,apple,Citrus,Veg,leek")]
        [InlineData(-1, "Fruit,apple,Citrus,lemon,Veg,leek")]
        public void TreeShow_ExpandsTheLevelsAboveAndCollapsesTheLevel(int level, string shown)
        {
            var grid = NewTree();
            // Collapsing Citrus first shows that Show(-1) reopens it; Show(1) collapses Citrus but
            // leaves Veg open, so leek stays visible.
            grid.Rows[3].Node.Collapsed = true;
            grid.Tree.Show(level);
            Assert.Equal(shown, Shown(grid));
        }

        [Fact]
        public void Nodes_KnowTheirPlaceInTheTree()
        {
            var grid = NewTree();
            Node fruit = grid.Rows[1].Node, citrus = grid.Rows[3].Node, veg = grid.Rows[5].Node;
            Assert.Equal(1, citrus.Level);
            // Children is 1 though apple also sits under Fruit.
            Assert.Equal(1, fruit.Children);
            Assert.Same(fruit.Row, citrus.GetNode(NodeTypeEnum.Parent).Row);
            Assert.Same(veg.Row, fruit.GetNode(NodeTypeEnum.NextSibling).Row);
            Assert.Null(veg.GetNode(NodeTypeEnum.NextSibling));
            // Fruit's range runs from its own row 1 down to lemon on row 4.
            Assert.Equal(4, fruit.GetCellRange().BottomRow);   // the node and its rows
        }

        [Fact]
        public void AddNodeAsLastChild_GoesAfterTheRowsOfTheNodesAbove()
        {
            var grid = NewTree();
            // Berries goes after lemon on row 5, pushing Veg to row 6, which is why Veg is
            // addressed as row 6.
            grid.Rows[1].Node.AddNode(NodeTypeEnum.LastChild, "Berries");   // Fruit
            grid.Rows[6].Node.AddNode(NodeTypeEnum.LastChild, "Roots");     // Veg
            Assert.Equal("Fruit,apple,Citrus,lemon,Berries,Veg,leek,Roots", Shown(grid));
            // Collapsing Citrus hides only lemon; Berries belongs to Fruit.
            grid.Rows[3].Node.Collapsed = true;
            Assert.Equal("Fruit,apple,Citrus,Berries,Veg,leek,Roots", Shown(grid));
        }

        [Fact]
        public void MovingANode_TakesItsRowsAlong()
        {
            var grid = NewTree();
            // Veg moves above Fruit along with leek: 1 Veg, 2 leek, 3 Fruit, 4 apple, 5 Citrus, 6
            // lemon.
            Assert.True(grid.Rows[5].Node.Move(NodeMoveEnum.Up));
            Assert.Equal("Veg,leek,Fruit,apple,Citrus,lemon", Shown(grid));

            // Citrus (now row 5) under Veg: one level down, moved with its child
            Node citrus = grid.Rows[5].Node;
            // Citrus lands straight after Veg with lemon, ahead of leek.
            Assert.True(citrus.Move(NodeMoveEnum.ChildOf, grid.Rows[1].Node));
            Assert.Equal("Veg,Citrus,lemon,leek,Fruit,apple", Shown(grid));
            Assert.Equal(1, citrus.Level);
            Assert.Same(grid.Rows[1], citrus.GetNode(NodeTypeEnum.Parent).Row);

            Assert.False(grid.Rows[1].Node.Move(NodeMoveEnum.Up));   // already first
        }

        [Fact]
        public void TheLastNode_LeavesTheFooterRowOut_AndMovesWithoutIt()
        {
            var grid = NewTree();
            // The footer shows as a row captioned Total below the tree.
            grid.Footers.Descriptions.Add(new FooterDescription { Caption = "Total" });
            Node veg = grid.Rows[5].Node;
            // Veg's range ends at leek on row 6, leaving the footer row out.
            Assert.Equal(6, veg.GetCellRange().BottomRow);
            // Veg and leek move to the top while Total stays last.
            Assert.True(veg.Move(NodeMoveEnum.First, null));
            Assert.Equal("Veg,leek,Fruit,apple,Citrus,lemon,Total", Shown(grid));
        }
    }
}
