/*
 * Checks that cells paint with the back colours of their cell, row, column and Alternate styles,
 * that a style's Format shapes the shown text, and that the style collection survives BuildString
 * and ParseString into a second grid. It also checks that removing a style stops its colour from
 * painting. Each test builds its grid through Host, takes a TestHost snapshot and reads one pixel
 * per cell through Painted.
 */
using System.Drawing;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 20: cells paint with the styles given (cell, row, column and built-in styles), and the
    /// styles round-trip as strings.
    /// </summary>
    public class StyleTests
    {
        /// <summary>
        /// Eight rows by four columns; the cursor goes to the far corner cell 7,3, away from every
        /// cell the tests sample, and pending messages are pumped before the host is handed back.
        /// </summary>
        static TestHost Host()
        {
            var host = new TestHost();
            host.Grid.Rows.Count = 8;
            host.Grid.Cols.Count = 4;
            host.Grid.Select(7, 3);
            TestHost.Pump();
            return host;
        }

        /// <summary>The painted color of an empty part of a cell (its lower left corner, inside the borders).</summary>
        static Color Painted(Bitmap bmp, C1FlexGrid grid, int row, int col)
        {
            var rc = grid.GetCellRect(row, col);
            // The pixel sits 2 right of the cell's left edge and 3 above its bottom, clear of the
            // grid lines; a cell with X 50 and Bottom 60 is read at (52, 57).
            return bmp.GetPixel(rc.X + 2, rc.Bottom - 3);
        }

        [Fact]
        public void CellsPaint_WithTheirCellRowAndColumnStyles()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                var red = grid.Styles.Add("Red");
                red.BackColor = Color.Red;
                // The cell style is set by name, so "Red" must already be in the collection.
                grid.SetCellStyle(3, 2, "Red");
                grid.Rows[5].Style = grid.Styles.Add("Green");
                grid.Rows[5].Style.BackColor = Color.Lime;
                grid.Cols[3].Style = grid.Styles.Add("Blue");
                grid.Cols[3].Style.BackColor = Color.Blue;
                // With Alternate set, rows 1, 3, 5 and 7 would paint yellow unless a stronger
                // style covers them, as the assertions below show.
                grid.Styles.Alternate.BackColor = Color.Yellow;

                using (var bmp = host.Snapshot())
                {
                    Assert.Equal(Color.Red.ToArgb(), Painted(bmp, grid, 3, 2).ToArgb());
                    // Row 5 is an alternate row, yet its row style paints Lime.
                    Assert.Equal(Color.Lime.ToArgb(), Painted(bmp, grid, 5, 1).ToArgb());
                    // Row 3 is also an alternate row, so Blue here shows that the column style
                    // outranks Alternate.
                    Assert.Equal(Color.Blue.ToArgb(), Painted(bmp, grid, 3, 3).ToArgb());
                    // every other data row, from the first, takes the Alternate style; the rest keep Normal
                    Assert.Equal(Color.Yellow.ToArgb(), Painted(bmp, grid, 1, 1).ToArgb());
                    Assert.Equal(grid.Styles.Normal.BackColor.ToArgb(), Painted(bmp, grid, 2, 1).ToArgb());
                }
                // The cell's style is the same CellStyle object that Add returned.
                Assert.Equal(red, grid.GetCellStyle(3, 2));
                // cells of different styles give a range no one style, and reading it changes none
                Assert.Null(grid.GetCellRange(3, 2, 4, 2).Style);
                // Cell 4,2 has no style of its own, and column 2 has none either.
                Assert.Null(grid.GetCellStyle(4, 2));

                // a style's Format applies to the text shown
                grid.Styles["Red"].Format = "0.00";
                grid[3, 2] = 1.5;
                // The expected text is built with the current culture, so the decimal separator
                // matches what the grid shows ("1.50" under an invariant culture).
                Assert.Equal(1.5.ToString("0.00"), grid.GetDataDisplay(3, 2));
            }
        }

        [Fact]
        public void Styles_RoundTripAsStrings()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                // Every kind of property gets a value other than its default, so a lost field
                // shows up as a mismatch.
                var s = grid.Styles.Add("Mine");
                s.BackColor = Color.Teal;
                s.ForeColor = Color.Maroon;
                s.Font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
                s.TextAlign = TextAlignEnum.RightBottom;
                s.Format = "0.0";
                s.WordWrap = true;
                s.Margins = new System.Drawing.Printing.Margins(3, 4, 5, 6);
                grid.Styles.Normal.BackColor = Color.Ivory;

                // The second grid is never hosted; parsing alone must rebuild the styles.
                var other = new C1FlexGrid();
                // ParseString returns true when the whole string was read.
                Assert.True(other.Styles.ParseString(grid.Styles.BuildString(false)));

                var t = other.Styles["Mine"];
                Assert.NotNull(t);
                Assert.Equal(Color.Teal.ToArgb(), t.BackColor.ToArgb());
                Assert.Equal(Color.Maroon.ToArgb(), t.ForeColor.ToArgb());
                Assert.True(t.Font.Bold);
                Assert.Equal(12f, t.Font.Size);
                Assert.Equal(TextAlignEnum.RightBottom, t.TextAlign);
                Assert.Equal("0.0", t.Format);
                Assert.True(t.WordWrap);
                Assert.Equal(new System.Drawing.Printing.Margins(3, 4, 5, 6), t.Margins);
                // The built-in Normal style travels in the string too, not only the added ones.
                Assert.Equal(Color.Ivory.ToArgb(), other.Styles.Normal.BackColor.ToArgb());
                // the one style's own string round-trips too
                Assert.Equal(s.BuildString(), t.BuildString());
            }
        }

        [Fact]
        public void Styles_RemoveAStyle()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.Styles.Add("Gone").BackColor = Color.Red;
                // The cell points at "Gone" by name before the style is removed.
                grid.SetCellStyle(3, 2, "Gone");
                grid.Styles.Remove("Gone");
                Assert.Null(grid.Styles["Gone"]);
                // After removal the cell must not keep the red that the removed style gave it.
                using (var bmp = host.Snapshot())
                    Assert.NotEqual(Color.Red.ToArgb(), Painted(bmp, grid, 3, 2).ToArgb());
            }
        }
    }
}
