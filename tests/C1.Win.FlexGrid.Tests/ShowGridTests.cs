using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 1: a grid on a form shows its header and data cells with the values given.
    /// </summary>
    public class ShowGridTests : IDisposable
    {
        // the texts below are of the invariant culture; the culture is given back after each test
        readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;

        public ShowGridTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>Pixels of a cell (its inside, without the grid lines) that differ from its background.</summary>
        internal static int Ink(Bitmap bmp, Rectangle cell)
        {
            cell.Inflate(-2, -2);
            Color back = bmp.GetPixel(cell.Right - 1, cell.Bottom - 1);
            int ink = 0;
            for (int x = cell.Left; x < cell.Right; x++)
                for (int y = cell.Top; y < cell.Bottom; y++)
                    if (bmp.GetPixel(x, y).ToArgb() != back.ToArgb())
                        ink++;
            return ink;
        }

        [Fact]
        public void GridOnForm_PaintsHeaderAndCellTexts_AndGivesValuesBack()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.Rows.Count = 4;
                grid.Cols.Count = 3;
                grid[0, 1] = "Fruit";
                grid[1, 1] = "Apple";
                grid.SetData(1, 2, 1234.5);
                grid.Cols[2].Format = "N1";

                Assert.Equal("Apple", grid[1, 1]);
                Assert.Equal(1234.5, grid.GetData(1, 2));
                Assert.Equal("1,234.5", grid.GetDataDisplay(1, 2));

                using (var bmp = host.Snapshot())
                {
                    // the texts are drawn in their cells; an empty cell stays blank
                    Assert.True(Ink(bmp, grid.GetCellRect(0, 1)) > 10);
                    Assert.True(Ink(bmp, grid.GetCellRect(1, 1)) > 10);
                    Assert.True(Ink(bmp, grid.GetCellRect(1, 2)) > Ink(bmp, grid.GetCellRect(1, 1)));
                    Assert.Equal(0, Ink(bmp, grid.GetCellRect(2, 1)));
                    // the header cell wears the Fixed style, the data cells the Normal one
                    Rectangle h = grid.GetCellRect(0, 2), d = grid.GetCellRect(3, 2);
                    Assert.Equal(grid.Styles.Fixed.BackColor.ToArgb(), bmp.GetPixel(h.Right - 3, h.Bottom - 3).ToArgb());
                    Assert.Equal(grid.Styles.Normal.BackColor.ToArgb(), bmp.GetPixel(d.Right - 3, d.Bottom - 3).ToArgb());
                }
            }
        }

        [Fact]
        public void SetData_CoercesToTheColumnType_AndRefusesWhatWontConvert()
        {
            var grid = new C1FlexGrid();
            grid.Cols[1].DataType = typeof(int);

            Assert.True(grid.SetData(1, 1, "12"));
            Assert.Equal(12, grid[1, 1]);

            // a value that doesn't convert is refused (reported through GridError, handled by default)
            int errors = 0;
            grid.GridError += (s, e) => errors++;
            Assert.False(grid.SetData(1, 1, "twelve"));
            Assert.Equal(12, grid[1, 1]);
            Assert.Equal(1, errors);

            // ... and thrown when the handler says it is not handled
            grid.GridError += (s, e) => e.Handled = false;
            Assert.Throws<ArgumentException>(() => grid[1, 1] = "twelve");

            // without coercion, and in fixed cells, the value is kept as given
            Assert.True(grid.SetData(2, 1, "12", false));
            Assert.Equal("12", grid[2, 1]);
            grid[0, 1] = "Count";
            Assert.Equal("Count", grid[0, 1]);
        }

        [Fact]
        public void GetDataDisplay_FormatsTheValue_OrFallsBackToItsText()
        {
            var grid = new C1FlexGrid();
            grid.Cols[1].Format = "yyyy-MM-dd";
            grid.Cols[2].Format = "Q";     // not a format for numbers
            grid.Cols[3].DataType = typeof(bool);

            grid[1, 1] = new DateTime(2024, 3, 5);
            grid[1, 2] = 7;
            grid[1, 3] = true;

            Assert.Equal("2024-03-05", grid.GetDataDisplay(1, 1));
            Assert.Equal("7", grid.GetDataDisplay(1, 2));
            Assert.Equal("", grid.GetDataDisplay(2, 1));          // empty cell
            // a boolean shows as a check box, not as text
            Image img;
            CheckEnum chk;
            Assert.Equal("", grid.GetDataDisplay(1, 3, out img, out chk));
            Assert.Equal(CheckEnum.Checked, chk);
        }
    }
}
