/*
 * Drives a grid with simulated keys, clicks and drags and checks where the cursor (Row, Col) and
 * the selection end up under the key actions, selection modes and selection events. Host puts the
 * cursor on the first scrollable cell and pumps messages so input reaches a laid-out control,
 * Center turns a cell into the pixel point the mouse helpers need, and Press sends keys one by one
 * to the form. Several tests read pixels from a snapshot or the screen to confirm that the painted
 * highlight matches the selection, skipping the cursor cell.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 5: the keys and the mouse move the cursor and the selection within the rules of the selection mode.
    /// </summary>
    public class NavigationTests
    {
        /// <summary>
        /// With row 0 and column 0 fixed, the default 8 by 5 grid has scrollable cells from (1,1)
        /// to (7,4), which the edge, End and header assertions rely on.
        /// </summary>
        static TestHost Host(int rows = 8, int cols = 5)
        {
            var host = new TestHost();
            host.Grid.Rows.Count = rows;
            host.Grid.Cols.Count = cols;
            host.Grid.Select(1, 1);
            TestHost.Pump();
            return host;
        }

        static Point Center(C1FlexGrid grid, int row, int col)
        {
            var rc = grid.GetCellRect(row, col);
            return new Point(rc.X + rc.Width / 2, rc.Y + rc.Height / 2);
        }

        static void Press(TestHost host, params Keys[] keys)
        {
            foreach (var k in keys)
                UserInput.Press(host.Form, k);
        }

        [Fact]
        public void Keys_MoveTheCursor()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                Press(host, Keys.Down, Keys.Right);
                // Points are built as (column, row): Down then Right from (1,1) reach column 2,
                // row 2.
                Assert.Equal(new Point(2, 2), new Point(grid.Col, grid.Row));
                // End and Home jump to the last and first scrollable column, 4 and 1; with Ctrl
                // they act on rows, 7 and 1.
                Press(host, Keys.End);
                Assert.Equal(4, grid.Col);
                Press(host, Keys.Home);
                Assert.Equal(1, grid.Col);
                Press(host, Keys.Control | Keys.End);
                Assert.Equal(7, grid.Row);
                Press(host, Keys.Control | Keys.Home);
                Assert.Equal(1, grid.Row);
                // the cursor stays on the scrollable cells at the edges
                Press(host, Keys.Up, Keys.Left);
                Assert.Equal(new Point(1, 1), new Point(grid.Col, grid.Row));
                // Enter edits an editable cell; in a read-only grid it moves down (KeyActionEnter's default)
                Press(host, Keys.Enter);
                Assert.NotNull(grid.Editor);
                // The editor is closed before editing is switched off, so the next Enter takes the
                // read-only path.
                grid.FinishEditing(true);
                grid.AllowEditing = false;
                Press(host, Keys.Enter);
                Assert.Equal(2, grid.Row);
                // The selection collapses to the single new cursor cell.
                Assert.Equal(grid.Selection, grid.GetCellRange(2, 1));
            }
        }

        [Fact]
        public void EnterAndTabActions_ChooseWhereTheCursorGoes()
        {
            using (var host = Host(rows: 4, cols: 3))
            {
                var grid = host.Grid;
                grid.AllowEditing = false;
                // With 3 columns only columns 1 and 2 are scrollable, so one move across from
                // column 1 already reaches the last one.
                grid.KeyActionEnter = KeyActionEnum.MoveAcross;
                grid.KeyActionTab = KeyActionEnum.MoveAcross;
                Press(host, Keys.Enter);
                Assert.Equal(new Point(2, 1), new Point(grid.Col, grid.Row));
                // past the last column the cursor wraps to the next row; Shift+Tab goes back
                Press(host, Keys.Tab);
                Assert.Equal(new Point(1, 2), new Point(grid.Col, grid.Row));
                Press(host, Keys.Shift | Keys.Tab);
                Assert.Equal(new Point(2, 1), new Point(grid.Col, grid.Row));

                grid.KeyActionEnter = KeyActionEnum.None;
                // With no Enter action the cursor stays on (2,1).
                Press(host, Keys.Enter);
                Assert.Equal(new Point(2, 1), new Point(grid.Col, grid.Row));

                // with no Tab action, Tab leaves the grid for the next control of the form
                var next = new TextBox();
                host.Form.Controls.Add(next);
                grid.KeyActionTab = KeyActionEnum.None;
                Press(host, Keys.Tab);
                Assert.True(next.Focused);
                // Focus leaves the grid but the cursor stays where it was.
                Assert.Equal(new Point(2, 1), new Point(grid.Col, grid.Row));
            }
        }

        [Fact]
        public void PageKeys_MoveByTheRowsInView()
        {
            using (var host = Host(rows: 60))
            {
                var grid = host.Grid;
                // The rows a page moves, measured before any key: TopRow 1 and BottomRow 15 give
                // 14, so PageDown from row 1 lands on row 15. More than 2 keeps a page apart from
                // a single step.
                int page = grid.BottomRow - grid.TopRow;
                Assert.True(page > 2);
                Press(host, Keys.PageDown);
                Assert.Equal(1 + page, grid.Row);
                Press(host, Keys.PageUp);
                Assert.Equal(1, grid.Row);
            }
        }

        [Fact]
        public void PageKeys_WithHiddenRows_MoveByTheRowsShown()
        {
            using (var host = Host(rows: 60))
            {
                var grid = host.Grid;
                // Measured while every row is visible, so it counts rows on screen rather than row
                // indexes.
                int shown = grid.BottomRow - grid.TopRow;
                // Only every third row stays visible (3, 6, 9 and so on); the header row 0 is left
                // alone.
                for (int r = 1; r < grid.Rows.Count; r++)
                    grid.Rows[r].Visible = r % 3 == 0;
                grid.Select(3, 1);
                // From row 3, moving shown visible rows that lie 3 indexes apart lands on 3 + 3 *
                // shown; with shown 14 that is row 45.
                Press(host, Keys.PageDown);
                Assert.Equal(3 + 3 * shown, grid.Row);  // as many rows as shown, not to the last row
                Press(host, Keys.PageUp);
                Assert.Equal(3, grid.Row);
            }
        }

        [Fact]
        public void ShiftArrows_ExtendTheSelection_OnlyInRangeModes()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                Press(host, Keys.Shift | Keys.Down, Keys.Shift | Keys.Right);
                // Shift extends in the default mode: Row and Col stay on the anchor (1,1) while
                // RowSel and ColSel follow to (2,2).
                Assert.Equal(grid.GetCellRange(1, 1, 2, 2), grid.Selection);
                Assert.Equal(new[] { 1, 1, 2, 2 }, new[] { grid.Row, grid.Col, grid.RowSel, grid.ColSel });
                // an arrow alone collapses the selection onto the moved cursor
                Press(host, Keys.Down);
                Assert.Equal(grid.GetCellRange(2, 1), grid.Selection);

                grid.SelectionMode = SelectionModeEnum.Cell;
                Press(host, Keys.Shift | Keys.Down);
                // In Cell mode Shift is ignored: the cursor moves from row 2 to 3 and the
                // selection is that one cell.
                Assert.Equal(grid.GetCellRange(3, 1), grid.Selection);
            }
        }

        [Fact]
        public void MouseClickAndDrag_MoveTheCursorAndSelect()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                UserInput.Click(grid, Center(grid, 3, 2));
                Assert.Equal(new Point(2, 3), new Point(grid.Col, grid.Row));

                // A drag selects the box between the two cells and leaves the cursor on the cell
                // where it started, column 1, row 2.
                UserInput.Drag(grid, Center(grid, 2, 1), Center(grid, 4, 3));
                Assert.Equal(grid.GetCellRange(2, 1, 4, 3), grid.Selection);
                Assert.Equal(new Point(1, 2), new Point(grid.Col, grid.Row));

                // Shift+click extends from the cursor
                UserInput.Click(grid, Center(grid, 5, 2), Keys.Shift);
                // The box runs from the cursor (2,1) to the clicked cell (5,2).
                Assert.Equal(grid.GetCellRange(2, 1, 5, 2), grid.Selection);

                // without sorting, a column header selects its column; a row header selects its row
                grid.AllowSorting = AllowSortingEnum.None;
                UserInput.Click(grid, Center(grid, 0, 3));
                // Column 3 is selected over scrollable rows 1 to 7; below, row 4 over scrollable
                // columns 1 to 4.
                Assert.Equal(grid.GetCellRange(1, 3, 7, 3), grid.Selection);
                UserInput.Click(grid, Center(grid, 4, 0));
                Assert.Equal(grid.GetCellRange(4, 1, 4, 4), grid.Selection);
            }
        }

        /// <summary>
        /// Row and Column modes keep only the row or column where the drag ended (row 3, column 2),
        /// the Range modes and ListBox span both, and Cell mode paints no highlight at all, hence
        /// null.
        /// </summary>
        public static IEnumerable<object[]> Modes()
        {
            // mode, then the cells painted as selected (top, left, bottom, right) after a drag from (2,1) to (3,2)
            yield return new object[] { SelectionModeEnum.Cell, null };
            yield return new object[] { SelectionModeEnum.CellRange, new[] { 2, 1, 3, 2 } };
            yield return new object[] { SelectionModeEnum.Row, new[] { 3, 1, 3, 4 } };
            yield return new object[] { SelectionModeEnum.RowRange, new[] { 2, 1, 3, 4 } };
            yield return new object[] { SelectionModeEnum.Column, new[] { 1, 2, 7, 2 } };
            yield return new object[] { SelectionModeEnum.ColumnRange, new[] { 1, 1, 7, 2 } };
            yield return new object[] { SelectionModeEnum.ListBox, new[] { 2, 1, 3, 4 } };
        }

        [Theory]
        [MemberData(nameof(Modes))]
        public void SelectionModes_PaintTheirShapeOfSelection(SelectionModeEnum mode, int[] box)
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.SelectionMode = mode;
                UserInput.Drag(grid, Center(grid, 2, 1), Center(grid, 3, 2));

                // Each cell is sampled 3 pixels inside its top-left corner, clear of gridlines.
                int highlight = grid.Styles.Highlight.BackColor.ToArgb();
                using (var bmp = host.Snapshot())
                {
                    for (int r = 1; r < grid.Rows.Count; r++)
                        for (int c = 1; c < grid.Cols.Count; c++)
                        {
                            if (r == grid.Row && c == grid.Col)
                                continue;   // the cursor cell wears the Focus style
                            var rc = grid.GetCellRect(r, c);
                            // Every scrollable cell must be highlighted exactly when it lies in
                            // the expected box.
                            bool inBox = box != null && r >= box[0] && r <= box[2] && c >= box[1] && c <= box[3];
                            Assert.True(inBox == (bmp.GetPixel(rc.X + 3, rc.Y + 3).ToArgb() == highlight), mode + ": cell " + r + "," + c);
                        }
                }
                // ListBox also marks whole rows as selected, rows 2 and 3.
                if (mode == SelectionModeEnum.ListBox)
                    Assert.Equal(2, grid.Rows.Selected.Count);
            }
        }

        [Fact]
        public void DraggedSelection_IsHighlightedOnScreen_CursorStaysOnTheAnchor()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                // Dragged up and left, so the anchor (4,3) is the bottom-right corner of the box
                // from (2,1).
                UserInput.Drag(grid, Center(grid, 4, 3), Center(grid, 2, 1));
                Assert.Equal(new Point(3, 4), new Point(grid.Col, grid.Row));

                // what is really on screen, not a repaint of the whole grid
                int highlight = grid.Styles.Highlight.BackColor.ToArgb();
                using (var shot = new Bitmap(grid.ClientSize.Width, grid.ClientSize.Height))
                {
                    using (var g = Graphics.FromImage(shot))
                        g.CopyFromScreen(grid.PointToScreen(Point.Empty), Point.Empty, shot.Size);
                    for (int r = 2; r <= 4; r++)
                        for (int c = 1; c <= 3; c++)
                        {
                            var rc = grid.GetCellRect(r, c);
                            // The anchor cell wears the Focus style; the other eight cells of the
                            // 3 by 3 box must show the highlight.
                            if (r != 4 || c != 3)
                                Assert.True(highlight == shot.GetPixel(rc.X + 3, rc.Y + 3).ToArgb(), "cell " + r + "," + c);
                        }
                }
            }
        }

        [Fact]
        public void MultiRange_CtrlClickAddsRanges_SelectOfManyNeedsThatMode()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                var two = new[] { grid.GetCellRange(1, 1), grid.GetCellRange(3, 3) };
                // Outside MultiRange mode, selecting several ranges at once throws.
                Assert.Throws<InvalidOperationException>(() => grid.Select(two));

                grid.SelectionMode = SelectionModeEnum.MultiRange;
                UserInput.Click(grid, Center(grid, 2, 1));
                UserInput.Click(grid, Center(grid, 4, 3), Keys.Control);
                int highlight = grid.Styles.Highlight.BackColor.ToArgb();
                using (var bmp = host.Snapshot())
                {
                    var rc = grid.GetCellRect(2, 1);
                    Assert.Equal(highlight, bmp.GetPixel(rc.X + 3, rc.Y + 3).ToArgb());
                    // (3,2) lies inside the bounding box of both ranges but in neither, so an
                    // unhighlighted pixel shows Ctrl+click added a separate range instead of
                    // extending one.
                    rc = grid.GetCellRect(3, 2);
                    Assert.NotEqual(highlight, bmp.GetPixel(rc.X + 3, rc.Y + 3).ToArgb());
                }
            }
        }

        [Fact]
        public void BeforeSelChange_CanRefuseAMove_AfterSelChangeReportsIt()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                var after = new List<CellRange>();
                // Refuses any move whose new range starts on row 3.
                grid.BeforeSelChange += (s, e) => e.Cancel = e.NewRange.TopRow == 3;
                grid.AfterSelChange += (s, e) => after.Add(e.NewRange);

                Press(host, Keys.Down, Keys.Down);

                // The first Down reached row 2 and was reported; the second was refused, so the
                // cursor stayed and no AfterSelChange followed.
                Assert.Equal(2, grid.Row);
                Assert.Equal(new[] { grid.GetCellRange(2, 1) }, after);
            }
        }

        [Fact]
        public void RemovedRowsAndColumns_PutTheCursorBackOnALiveCell()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                var table = new System.Data.DataTable();
                table.Columns.Add("Name");
                table.Columns.Add("Note");
                for (int i = 0; i < 7; i++)
                    table.Rows.Add("item" + i, "note" + i);
                // The seven records fill rows 1 to 7 with Name and Note in columns 1 and 2, so
                // (7,2) is the last record's note.
                grid.DataSource = table;
                grid.Select(7, 2);

                // the last record goes: the cursor moves up to the new last row, and keys work there
                table.Rows.RemoveAt(6);
                Assert.Equal(new Point(2, 6), new Point(grid.Col, grid.Row));
                // An editor opening on F2 shows the cursor sits on a live cell that still takes
                // input.
                Press(host, Keys.F2);
                Assert.NotNull(grid.Editor);
                grid.FinishEditing(true);

                // the cursor's column goes
                grid.Cols.Remove(2);
                Assert.Equal(new Point(1, 6), new Point(grid.Col, grid.Row));
                // Row 6 holds the sixth record, item5, and column 1 is Name.
                Assert.Equal("item5", grid[grid.Row, grid.Col]);
            }
        }
    }
}
