using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Puts a grid on a shown form, as a program does, and lets its messages run.
    /// </summary>
    internal sealed class TestHost : IDisposable
    {
        public readonly Form Form;
        public readonly C1FlexGrid Grid;

        public TestHost(C1FlexGrid grid = null, int width = 400, int height = 300)
        {
            Grid = grid ?? new C1FlexGrid();
            Form = new Form { ClientSize = new Size(width, height), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
            Grid.Dock = DockStyle.Fill;
            Form.Controls.Add(Grid);
            Form.Show();
            Grid.Focus();
            Pump();
        }

        /// <summary>Runs the pending window messages (paint, focus, timers).</summary>
        public static void Pump()
        {
            for (int i = 0; i < 5; i++)
                Application.DoEvents();
        }

        /// <summary>Paints the grid into a bitmap the size of its client area.</summary>
        public Bitmap Snapshot()
        {
            var bmp = new Bitmap(Grid.ClientSize.Width, Grid.ClientSize.Height);
            Grid.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
            return bmp;
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
        }
    }
}
