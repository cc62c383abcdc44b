/*
 * Paints a black-and-white hatch straight onto a control's surface and erases the previous one by
 * invalidating its area and repainting at once. Clear routes through Update with an empty
 * rectangle, so only the erase runs.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

// Draws a hatched rectangle over a control and erases the previous one
internal class HatchOverlay
{
    private Rectangle _rect;
    private Control _control;
    /// <summary>
    /// Shared by every instance; the first constructor creates it.
    /// </summary>
    private static Brush _brush;

    internal HatchOverlay(Control control)
    {
        _control = control;
        _rect = Rectangle.Empty;
        if (_brush == null)
            _brush = new HatchBrush(HatchStyle.Percent50, Color.Black, Color.White);
    }

    internal void Clear()
    {
        Update(Rectangle.Empty);
    }

    internal void Update(Rectangle rc)
    {
        if (!_rect.Equals(rc))
        {
            // erase old rectangle
            if (_rect.Width > 0 && _rect.Height > 0)
            {
                _control.Invalidate(_rect);
                // Repaints now, so the pending erase cannot later paint over an overlapping new
                // hatch.
                _control.Update();
            }

            // draw new rectangle
            if (rc.Width > 0 && rc.Height > 0)
            {
                using (Graphics g = _control.CreateGraphics())
                {
                    g.FillRectangle(_brush, rc);
                }
            }
            _rect = rc;
        }
    }
}
