/*
 * Checks, through snapshots of a TestHost, that owner-draw hooks reach the painted grid. The three
 * hooks are an OwnerDrawCell handler that fills one cell and swaps the style of another, a
 * renderer subclass that paints each cell by its type until it is removed, and an
 * OwnerDrawOutlineButton handler that paints the level-0 button of a tree's button bar. Each test
 * sets up the grid, subscribes, takes a bitmap and samples pixels at points found with
 * GetCellRect.
 */
using System.Drawing;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 22: with DrawMode OwnerDraw, the handlers' drawing and style changes appear in the
    /// cells and in the outline buttons.
    /// </summary>
    public class OwnerDrawTests
    {
        [Fact]
        public void OwnerDrawCell_DrawsAndRestylesCells()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.Rows.Count = 5;
                grid.Cols.Count = 4;
                // Puts the cursor on row 4, away from the cells sampled in rows 2 and 3.
                grid.Select(4, 1);
                var orange = grid.Styles.Add("Orange");
                orange.BackColor = Color.Orange;
                int raised = 0;
                grid.OwnerDrawCell += (s, e) =>
                {
                    raised++;
                    if (e.Row == 2 && e.Col == 2)
                    {
                        e.Graphics.FillRectangle(Brushes.Lime, e.Bounds);
                        // Handled tells the grid to skip its own painting of this cell, so the
                        // lime fill stays.
                        e.Handled = true;
                    }
                    if (e.Row == 3 && e.Col == 2)
                        e.Style = orange;
                };

                // Normal mode raises nothing
                host.Snapshot().Dispose();
                // The handler is subscribed but DrawMode is still normal, so the snapshot must not
                // raise it.
                Assert.Equal(0, raised);

                grid.DrawMode = DrawModeEnum.OwnerDraw;
                using (var bmp = host.Snapshot())
                {
                    Assert.True(raised > 0);
                    var rc = grid.GetCellRect(2, 2);
                    // Samples the cell's centre: a cell at X 100 with width 80 gives x = 140.
                    Assert.Equal(Color.Lime.ToArgb(), bmp.GetPixel(rc.X + rc.Width / 2, rc.Y + rc.Height / 2).ToArgb());
                    rc = grid.GetCellRect(3, 2);
                    // Samples just inside the lower-left corner, clear of the grid line on the
                    // cell's bottom edge.
                    Assert.Equal(Color.Orange.ToArgb(), bmp.GetPixel(rc.X + 2, rc.Bottom - 3).ToArgb());
                    rc = grid.GetCellRect(3, 1);
                    // The neighbouring cell keeps the Normal background, so the style swap touched
                    // only the cell the handler picked.
                    Assert.Equal(grid.Styles.Normal.BackColor.ToArgb(), bmp.GetPixel(rc.X + 2, rc.Bottom - 3).ToArgb());
                }
            }
        }

        class CellTypeRenderer : C1FlexGridRenderer
        {
            public override void OnDrawCell(C1FlexGridBase flex, OwnerDrawCellEventArgs e, CellType cellType)
            {
                // Headers get yellow and other cells lime, so one snapshot shows which CellType
                // each cell was given.
                e.Graphics.FillRectangle(cellType == CellType.ColumnHeader ? Brushes.Yellow : Brushes.Lime, e.Bounds);
                e.Handled = true;
            }
        }

        [Fact]
        public void Renderer_PaintsTheCellsByType_UntilSetToNull()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.Rows.Count = 5;
                grid.Cols.Count = 4;
                // DrawMode is left unchanged here, so the renderer is applied without OwnerDraw
                // mode.
                grid.Renderer = new CellTypeRenderer();
                using (var bmp = host.Snapshot())
                {
                    Assert.True(DataMapImageGlyphTests.CellShows(bmp, grid, 0, 2, Color.Yellow));
                    Assert.True(DataMapImageGlyphTests.CellShows(bmp, grid, 3, 2, Color.Lime));
                }

                // Clearing the renderer returns the cells to the grid's default painting.
                grid.Renderer = null;
                using (var bmp = host.Snapshot())
                {
                    Assert.False(DataMapImageGlyphTests.CellShows(bmp, grid, 0, 2, Color.Yellow));
                    var rc = grid.GetCellRect(3, 2);
                    Assert.Equal(grid.Styles.Normal.BackColor.ToArgb(), bmp.GetPixel(rc.X + 2, rc.Bottom - 3).ToArgb());
                }
            }
        }

        [Fact]
        public void OwnerDrawOutlineButton_DrawsTheOutlineButtons()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.Rows.Count = 1;
                grid.Cols.Count = 3;
                grid.Tree.Column = 1;
                grid.Tree.Style = TreeStyleFlags.Simple | TreeStyleFlags.ButtonBar;
                // The grid holds only header row 0, so these nodes become rows 1 to 3 at levels 0,
                // 1 and 2.
                grid.Rows.AddNode(0);
                grid.Rows.AddNode(1);
                grid.Rows.AddNode(2);
                var levels = new System.Collections.Generic.List<int>();
                grid.OwnerDrawOutlineButton += (s, e) =>
                {
                    levels.Add(e.Level);
                    if (e.Level == 0)
                    {
                        e.Graphics.FillRectangle(Brushes.Purple, e.Bounds);
                        e.Handled = true;
                    }
                };
                grid.DrawMode = DrawModeEnum.OwnerDraw;

                using (var bmp = host.Snapshot())
                {
                    // one button per level (0, 1, 2) and the last one for all levels
                    Assert.Equal(new[] { 0, 1, 2, 3 }, levels.GetRange(0, 4));
                    // Header cell (0,1) of the tree column holds the button bar, where the level-0
                    // button was filled purple.
                    Assert.True(DataMapImageGlyphTests.CellShows(bmp, grid, 0, 1, Color.Purple));
                }
            }
        }
    }
}
