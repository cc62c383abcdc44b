/*
 * When dirty, sets scroll step sizes from the vertical maximum and fits the content width before
 * the base layout.
 */
using C1.Framework;

internal class ColumnPickerScrollPanel : ScrollBarPanel
{
  public override void Layout(System.Drawing.Graphics g)
  {
    if (IsDirty && ContentElement != null)
    {
      if (ContentElement.Height > 0) // No scroll befor we know content already.
      {
        // Steps are a twentieth and a tenth of Maximum, so 400 gives 20 and 40; integer division
        // makes both 0 when Maximum is below 10.
        this.ScrollBarVertical.SmallChange = this.ScrollBarVertical.Maximum / 20;
        this.ScrollBarVertical.LargeChange = this.ScrollBarVertical.Maximum / 10;
      }

      // Content width is the panel width minus the second child's width and the content padding.
      ContentElement.Width = Width - Children[1].Width - ContentElement.RenderStyle.Padding.Width;
    }

    base.Layout(g);
  }
}
