using System.Drawing;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 31: a column with ShowSparkline draws the number series of its cells as a line, as
    /// columns or as win/loss bars.
    /// </summary>
    public class SparklineTests
    {
        static readonly Color Series = Color.FromArgb(255, 0, 0);

        static C1FlexGrid Grid(TestHost host, SparklineKind kind, params double[] values)
        {
            var g = host.Grid;
            g.Rows.Count = 2;
            g.Cols.Count = 2;
            g.Cols[1].Width = 120;
            g.Rows[1].Height = 40;
            g[1, 1] = values;
            g.Cols[1].ShowSparkline = true;
            g.Cols[1].Sparkline.SparklineType = kind;
            g.Cols[1].Sparkline.Styles.SeriesColor = Series;
            return g;
        }

        // the series-coloured pixels of the cell, counted in its left and right halves and in its
        // upper and lower halves
        static int[] Paint(TestHost host)
        {
            Rectangle cell = host.Grid.GetCellRect(1, 1);
            int left = 0, right = 0, upper = 0, lower = 0;
            using (var bmp = host.Snapshot())
            {
                for (int x = cell.Left; x < cell.Right; x++)
                    for (int y = cell.Top; y < cell.Bottom; y++)
                    {
                        if (!Red(bmp.GetPixel(x, y)))
                            continue;
                        if (x < cell.Left + cell.Width / 2) left++; else right++;
                        if (y < cell.Top + cell.Height / 2) upper++; else lower++;
                    }
            }
            return new[] { left, right, upper, lower };
        }

        // the series colour, or a blend of it drawn by anti-aliasing
        static bool Red(Color c)
        {
            return c.R > 180 && c.G < 100 && c.B < 100;
        }

        [Fact]
        public void SparklineColumn_DrawsTheCellsSeries_AsLineColumnsOrWinLoss()
        {
            // columns: the bars grow with the values, so the right half holds more colour
            using (var host = new TestHost())
            {
                Grid(host, SparklineKind.Column, 1, 2, 9, 10);
                int[] p = Paint(host);
                Assert.True(p[0] > 0 && p[1] > 2 * p[0], "small values left, big ones right");

                // without ShowSparkline the cell paints no chart
                host.Grid.Cols[1].ShowSparkline = false;
                Assert.Equal(0, Paint(host)[1]);
            }

            // win/loss: wins above the middle, losses under it, whatever their size
            using (var host = new TestHost())
            {
                Grid(host, SparklineKind.WinLoss, 5, 1, -1, -5);
                int[] p = Paint(host);
                Assert.True(p[0] > 0 && p[1] > 0);
                Assert.True(p[2] > 0 && p[3] > 0);
                host.Grid[1, 1] = new double[] { 5, 1, 2, 5 };
                Assert.Equal(0, Paint(host)[3]);
            }

            // line: a rising line lies low on the left and high on the right
            using (var host = new TestHost())
            {
                Grid(host, SparklineKind.Line, 0, 10);
                Rectangle cell = host.Grid.GetCellRect(1, 1);
                int firstY = -1, lastY = -1;
                using (var bmp = host.Snapshot())
                {
                    for (int y = cell.Top; y < cell.Bottom; y++)
                    {
                        if (firstY < 0 && Red(bmp.GetPixel(cell.Left + 8, y))) firstY = y;
                        if (lastY < 0 && Red(bmp.GetPixel(cell.Right - 8, y))) lastY = y;
                    }
                }
                Assert.True(firstY > 0 && lastY > 0, "the line crosses both ends");
                Assert.True(lastY < firstY, "the line rises");
            }
        }
    }
}
