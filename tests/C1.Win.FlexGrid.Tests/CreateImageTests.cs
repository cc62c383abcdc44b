/*
 * Tests that CreateImage paints a range of cells together with the fixed row and column, places
 * cells by the grid's layout rather than its scroll position, and paints a merged range once with
 * its top-left cell's style. ToBitmap draws the image onto a white bitmap so its pixels can be
 * read. Shows scans every pixel for an exact color, which is how cells styled Red and Lime are
 * found in the picture.
 */
using System.Drawing;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 25: CreateImage gives a picture of the given cells as painted (with the fixed headers).
    /// </summary>
    public class CreateImageTests
    {
        /// <summary>
        /// Copies any Image into a Bitmap of the same size on a white background, so GetPixel works
        /// whatever kind of image CreateImage returns.
        /// </summary>
        static Bitmap ToBitmap(Image image)
        {
            var bmp = new Bitmap(image.Width, image.Height);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.DrawImage(image, new Rectangle(Point.Empty, bmp.Size));
            }
            return bmp;
        }

        /// <summary>
        /// Compares ToArgb values, so a named color matches any pixel with the same components; the
        /// scan stops at the first hit.
        /// </summary>
        static bool Shows(Bitmap bmp, Color color)
        {
            for (int x = 0; x < bmp.Width; x++)
                for (int y = 0; y < bmp.Height; y++)
                    if (bmp.GetPixel(x, y).ToArgb() == color.ToArgb())
                        return true;
            return false;
        }

        [Fact]
        public void CreateImage_PaintsTheGivenCells()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.Rows.Count = 5;
                grid.Cols.Count = 4;
                grid.Select(4, 3);
                grid.Styles.Add("Red").BackColor = Color.Red;
                grid.Styles.Add("Lime").BackColor = Color.Lime;
                grid.SetCellStyle(2, 2, "Red");
                grid.SetCellStyle(1, 1, "Lime");
                grid.SetCellStyle(3, 3, "Lime");

                // CreateImage(2, 2, 2, 2) asks for the single cell (2,2). The picture holds column
                // 0 beside column 2 and row 0 above row 2, so the Lime cells (1,1) and (3,3) are
                // left out and only Red shows.
                using (var image = grid.CreateImage(2, 2, 2, 2))
                using (var bmp = ToBitmap(image))
                {
                    // the fixed row and column, then the one cell
                    Assert.Equal(grid.Cols[0].WidthDisplay + grid.Cols[2].WidthDisplay, image.Width);
                    Assert.Equal(grid.Rows[0].HeightDisplay + grid.Rows[2].HeightDisplay, image.Height);
                    Assert.True(Shows(bmp, Color.Red));
                    Assert.False(Shows(bmp, Color.Lime));
                }
                // the rows and columns hidden for the picture are shown again
                Assert.True(grid.Rows[1].Visible);
                Assert.True(grid.Cols[1].Visible);

                // With no arguments the whole grid is painted, so both colors appear.
                using (var image = grid.CreateImage())
                using (var bmp = ToBitmap(image))
                {
                    Assert.True(Shows(bmp, Color.Red));
                    Assert.True(Shows(bmp, Color.Lime));
                }
            }
        }

        [Fact]
        public void CreateImage_PaintsAMergedRangeOnce_WithItsFirstCell()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.Rows.Count = 20;
                grid.Cols.Count = 6;
                grid.AllowMerging = AllowMergingEnum.Custom;
                // The range covers rows 10–14 and columns 3–5. Its first cell (10,3) is Red and
                // its last cell (14,5) is Lime.
                grid.MergedRanges.Add(10, 3, 14, 5);
                grid.Styles.Add("Red").BackColor = Color.Red;
                grid.Styles.Add("Lime").BackColor = Color.Lime;
                grid.SetCellStyle(10, 3, "Red");
                grid.SetCellStyle(14, 5, "Lime");

                using (var image = grid.CreateImage())
                using (var bmp = ToBitmap(image))
                {
                    // A point in cell (12,4), in the middle of the range, must be Red, and Lime
                    // must never appear, so the whole range takes its first cell's style.
                    Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(grid.Cols[4].Left + 5, grid.Rows[12].Top + 5).ToArgb());
                    Assert.False(Shows(bmp, Color.Lime));
                }
                // a page that starts inside the range still shows it
                using (var image = grid.CreateImage(12, 3, 14, 5))
                using (var bmp = ToBitmap(image))
                    Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(image.Width - 5, image.Height - 5).ToArgb());
            }
        }

        [Fact]
        public void CreateImage_OfAScrolledGrid_PlacesTheCellsAsLaidOut_NotAsScrolled()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.Rows.Count = 100;
                grid.Cols.Count = 20;
                grid.Styles.Add("Red").BackColor = Color.Red;
                grid.SetCellStyle(50, 10, "Red");
                // Scrolling to row 40 and column 8 must not shift where CreateImage places cells.
                grid.TopRow = 40;
                grid.LeftCol = 8;

                // the one cell, after the fixed row and column
                using (var image = grid.CreateImage(50, 10, 50, 10))
                using (var bmp = ToBitmap(image))
                    Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(image.Width - 5, image.Height - 5).ToArgb());

                using (var image = grid.CreateImage())
                using (var bmp = ToBitmap(image))
                    Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(grid.Cols[10].Left + 5, grid.Rows[50].Top + 5).ToArgb());
            }
        }
    }
}
