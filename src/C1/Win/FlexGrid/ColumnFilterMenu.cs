using System.Windows.Forms;
using System.Drawing;
using C1.Win.FlexGrid;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Provides special features for <see cref="ToolStripMenuItem"/>, such as highlighting etc.
    /// </summary>
    public class ColumnFilterMenuItem : ToolStripMenuItem
    {
        /// <summary>
        /// Denotes whether menu item is highlighted.
        /// </summary>
        public bool Highlighted { get; set; }
    }
}

/// <summary>
/// Provides default rendering for <see cref="C1FlexGridBase"/> FilterEditor.
/// </summary>
internal class FilterMenuRenderer : ToolStripProfessionalRenderer
{
    /// <summary>
    /// Denotes the color used to highlight menu items.
    /// </summary>
    internal Color AccentColor { get; set; } = SystemColors.MenuHighlight;

    /// <summary>
    ///  Fix for default highlight of ToolStripMenuItem on Mouse Over.
    /// </summary>
    protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
    {
        // The default background is drawn first; the highlight outline and the selection fill are
        // then painted over it, and the fill covers the outline on a highlighted item that is also
        // selected.
        base.OnRenderMenuItemBackground(e);

        ColumnFilterMenuItem mItem = e.Item as ColumnFilterMenuItem;
        if (mItem != null && mItem.Highlighted)
            e.Graphics.DrawRectangle(new Pen(AccentColor, 1.0f), e.Item.ContentRectangle);
        if (e.Item.Selected)
        {
            using (SolidBrush brush = new SolidBrush(AccentColor))
                e.Graphics.FillRectangle(brush, e.Item.ContentRectangle);
        }
    }

    /// <summary>
    /// Renders separators between menu items.
    /// </summary>
    protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
    {
        base.OnRenderSeparator(e);
        // Wipe the whole strip with the item's back color, then draw the separator as a fore-color
        // bar one pixel shorter than the content area, leaving a back-color line at the bottom.
        using (SolidBrush brush = new SolidBrush(e.Item.BackColor))
            e.Graphics.FillRectangle(brush, e.ToolStrip.ClientRectangle);
        using (SolidBrush brush = new SolidBrush(e.Item.ForeColor))
        {
            var r = e.Item.ContentRectangle;
            r.Height--;
            e.Graphics.FillRectangle(brush, r);
        }
    }

    protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
    {
        base.OnRenderDropDownButtonBackground(e);
        // Fills the whole strip client area, not just the item's bounds; a selected item repaints
        // that same area in the accent color.
        using (SolidBrush brush = new SolidBrush(e.Item.BackColor))
            e.Graphics.FillRectangle(brush, e.ToolStrip.ClientRectangle);
        if (e.Item.Selected)
        {
            using (SolidBrush brush = new SolidBrush(AccentColor))
                e.Graphics.FillRectangle(brush, e.ToolStrip.ClientRectangle);
        }
    }

    protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
    {
        base.OnRenderButtonBackground(e);
        if (e.Item.Selected)
        {
            using (SolidBrush brush = new SolidBrush(AccentColor))
                e.Graphics.FillRectangle(brush, e.ToolStrip.ClientRectangle);
        }
    }
}
