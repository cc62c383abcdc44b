using System.Collections;
using System.Drawing;
using C1.Framework;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 21: cells show the texts and images their column maps give for their values, and the
    /// images set on them; glyphs are drawn from the grid's glyph set.
    /// </summary>
    public class DataMapImageGlyphTests
    {
        static TestHost Host()
        {
            var host = new TestHost();
            host.Grid.Rows.Count = 5;
            host.Grid.Cols.Count = 4;
            host.Grid.Select(4, 1);
            TestHost.Pump();
            return host;
        }

        static Bitmap Solid(Color color)
        {
            var bmp = new Bitmap(10, 10);
            using (var g = Graphics.FromImage(bmp))
                g.Clear(color);
            return bmp;
        }

        /// <summary>Whether any pixel of the cell is painted in <paramref name="color"/>.</summary>
        internal static bool CellShows(Bitmap bmp, C1FlexGridBase grid, int row, int col, Color color)
        {
            var rc = Rectangle.Intersect(grid.GetCellRect(row, col), new Rectangle(Point.Empty, bmp.Size));
            for (int x = rc.Left; x < rc.Right; x++)
                for (int y = rc.Top; y < rc.Bottom; y++)
                    if (bmp.GetPixel(x, y).ToArgb() == color.ToArgb())
                        return true;
            return false;
        }

        [Fact]
        public void Cells_ShowTheirMappedTextsAndImages()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.Cols[1].DataMap = new Hashtable { { 1, "one" }, { 2, "two" } };
                grid.Cols[2].ImageMap = new Hashtable { { "b", Solid(Color.Blue) } };
                grid[1, 1] = 2;
                grid[2, 1] = 9;           // no entry: the value itself shows
                grid[1, 2] = "b";
                var red = Solid(Color.Red);
                grid.SetCellImage(2, 3, red);

                Assert.Equal("two", grid.GetDataDisplay(1, 1));
                Assert.Equal(2, grid[1, 1]);
                Assert.Equal("9", grid.GetDataDisplay(2, 1));
                Assert.Same(red, grid.GetCellImage(2, 3));
                using (var bmp = host.Snapshot())
                {
                    Assert.True(CellShows(bmp, grid, 1, 2, Color.Blue));
                    Assert.True(CellShows(bmp, grid, 2, 3, Color.Red));
                    Assert.False(CellShows(bmp, grid, 1, 3, Color.Red));
                }

                // a multi-column dictionary shows its display column
                grid.Cols[3].DataMap = new MultiColumnDictionary("Ann\tSmith|Bob\tJones", 1, true);
                grid[3, 3] = 1;
                Assert.Equal("Jones", grid.GetDataDisplay(3, 3));
                // an entry written again shows its new text
                ((MultiColumnDictionary)grid.Cols[3].DataMap)[1] = "Bob\tBrown";
                Assert.Equal("Brown", grid.GetDataDisplay(3, 3));
            }
        }

        [Fact]
        public void CheckBoxes_AreDrawnWithTheGridsGlyphs()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.Cols[2].DataType = typeof(bool);
                grid[1, 2] = true;
                grid[2, 2] = false;
                grid.Glyphs[GlyphEnum.Checked] = new C1PathIcon { Size = new Size(12, 12), Data = "M0,0 H12 V12 H0 Z", Color = Color.Magenta };
                TestHost.Pump();

                using (var bmp = host.Snapshot())
                {
                    Assert.True(CellShows(bmp, grid, 1, 2, Color.Magenta));
                    Assert.False(CellShows(bmp, grid, 2, 2, Color.Magenta));
                }
                Assert.Equal(CheckEnum.Checked, grid.GetCellCheck(1, 2));
                // once painted, the glyph's image is also had without a style
                Assert.NotNull(grid.Glyphs.GetIconImage(GlyphEnum.Checked, null));
            }
        }
    }
}
