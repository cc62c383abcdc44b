/*
 * Sizes the scroll panel to the view height left after both borders and any filter panel, then
 * runs the base layout.
 */
using System.Drawing;
using C1.Framework;

internal class ColumnPickerPanel : ColumnPanel
{
  internal ScrollBarPanel ScrollPanel;
  internal ColumnPickerSearchPanel FilterPanel;
  internal Size ViewSize;
  internal int BorderWidth;


  public override void Layout(Graphics g)
  {
    if (IsDirty)
    {
      if (FilterPanel != null)
      {
        FilterPanel.Layout(g);
      }

      // The filter panel is laid out first so its height is current; e.g. 214 - 1*2 - 30 = 182.
      ScrollPanel.Height = ViewSize.Height
        - BorderWidth * 2
        - (FilterPanel != null ? FilterPanel.Height : 0);
    }

    base.Layout(g);
  }
}
