using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Automation.Provider;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.FlexGrid;
using C1.Win.FlexGrid.ColumnPicker;
using C1.Win.Shared.Themes;
using C1.Win.Util;
using Keys = System.Windows.Forms.Keys;
using DpiHelper = C1.Win.Util.DpiHelper;
using Column = C1.Win.FlexGrid.Column;
using Orientation = System.Windows.Forms.Orientation;

/// <summary>
/// The view is the picker's host: ColumnPickerController drives it, and it renders the items as a
/// grid of four checkboxes per row.
/// </summary>
internal class ColumnPickerView : XView, ColumnPickerHost, IColumnPickerView
{
  /// <summary>
  /// Windows sends this message when a client such as UI Automation asks the window for an
  /// accessibility object.
  /// </summary>
  private const int WM_GETOBJECT = 0x003D;
  /// <summary>
  /// The object id that UI Automation sends in LParam when it asks for the window's root provider.
  /// </summary>
  private const int UiaRootObjectId = -25;

  private ColumnPickerController _core;
  private Point _location;
  private ColumnPickerPanel _ele;
  private C1FlexGridBase _owner;
  private bool _focusInitialized;

  /// <summary>
  /// The search mode the view is built with (set before <see cref="Initialize"/>).
  /// </summary>
  internal ColumnPickerSearchMode SearchMode;

  /// <summary>
  /// Occurs when view bounds change.
  /// </summary>
  internal delegate void BoundsChangedHandler(object sender, BoundsChangedEventArgs e);

  /// <summary>
  /// Gets or sets whether view intialized already.
  /// </summary>
  internal bool IsInitialized { get; private set; } = false;

  /// <summary>
  /// Gets or sets accessibility provider of <see cref="ColumnPickerView"/>.
  /// </summary>
  internal AccessibilityProvider Accessibility { get; private set; }

  /// <summary>
  /// Occurs when scroll position changes.
  /// </summary>
  internal event EventHandler ScrollValueChanged;

  /// <summary>
  /// Occurs when bounds changes.
  /// </summary>
  internal event BoundsChangedHandler ViewBoundsChanged;

  /// <summary>
  /// Occurs when column item is added.
  /// </summary>
  internal event EventHandler ItemAdded;

  /// <summary>
  /// Occurs when column item is removed.
  /// </summary>
  internal event EventHandler ItemRemoved;

  /// <summary>
  /// Gets or sets element of scrollable panel that hosts the column items.
  /// </summary>
  internal ColumnPickerScrollPanel ScrollPanel { get; private set; }

  /// <summary>
  /// Gets or sets element of search panel.
  /// </summary>
  internal ColumnPickerSearchPanel FilterPanel { get; private set; }

  /// <summary>
  /// Gets or sets element of panel contains items of checkbox with label.
  /// </summary>
  internal GridPanel GridPanel { get; private set; }


  /// <summary>
  /// Gets or sets column item in this view.
  /// </summary>
  internal Dictionary<Column, ColumnPickerItem> ItemsByColumn { get; private set; }

  /// <summary>
  /// Gets location of unitilized element in <see cref="GridPanel"/>.
  /// </summary>
  internal Point CellPosition
  {
    // This is the next free cell as (X = column, Y = row). AddItemToPanel advances it, and
    // LayoutItems resets it to the origin.
    get { return _location; }
  }

  #region IColumnView members

  /// <summary>
  /// Gets default size of column picker view.
  /// </summary>
  public Size ViewDefaultSize
  {
    // 446 x 214 logical pixels are scaled to the current DPI, so the picker keeps the same
    // physical size on high-DPI screens.
    get { return LogicalToDeviceUnits(new Size(446, 214)); }
  }

  /// <summary>
  /// Gets list contains items that view bind to.
  /// </summary>
  public IList<ColumnPickerItemBase> ColumnItems
  {
    get { return _core.PickerItems; }
  }

  #endregion

  /// <summary>
  /// Initizes an instance of <see cref="ColumnPickerView"/>.
  /// </summary>
  /// <param name="owner"><see cref="C1FlexGridBase"/> instance that displayer binds to.</param>
  internal ColumnPickerView(C1FlexGridBase owner)
  {
    _owner = owner;
    // The controller takes this view as its host, so the controller's later calls come back into
    // this view.
    _core = new ColumnPickerController(this, _owner);
  }

  /// <summary>
  /// Initializes appearance when create instance.
  /// </summary>
  /// <param name="parentControl"></param>
  public void Initialize(object parentControl = null)
  {
    // The dictionary must exist before _core.Refresh below, which adds items through
    // AddColumnItem.
    ItemsByColumn = new Dictionary<Column, ColumnPickerItem>();
    _location = new Point();
    BorderStyle = BorderStyle.FixedSingle;
    base.AutoSizeElement = AutoSizeElement.Height;
    base.ScrollBars = ScrollBars.None;
    base.Dock = DockStyle.Fill;
    HandleElementFocus = true;

    // Default initilize.
    _ele = new ColumnPickerPanel()
    {
      Style = new Style() { HorizontalAlignment = Alignment.Stretch },
      Orientation = Orientation.Vertical,
      BorderWidth = DpiHelper.GetBorderSize(GetDeviceDpi()).Width,
      ViewSize = ViewDefaultSize
    };
    // The root element must be assigned before the children are added, because ApplyTheme returns
    // early while Element is null.
    Element = _ele;

    // Init view area.
    ScrollPanel = new ColumnPickerScrollPanel()
    {
      Style = new Style() { HorizontalAlignment = Alignment.Stretch } // This makes the scroll panel occuppy whole horizontal area.
    };
    ScrollPanel.ScrollBarVertical.ValueChanged += ScrollBar_ValueChanged;
    _ele.Children.Add(ScrollPanel);
    // The panel reads this reference during Layout to size the scroll area. It must be set before
    // the first layout.
    _ele.ScrollPanel = ScrollPanel;

    // Refresh builds the filter panel, the item grid and the items, so the theme is applied
    // afterwards and reaches all of them.
    _core.Refresh(SearchMode);
    ApplyTheme(parentControl);

    // The provider exists here only if a screen reader has already sent WM_GETOBJECT before
    // initialization finished.
    if (Accessibility != null)
    {
      Accessibility.Connect();
    }

    // EnsureAccessibility checks this flag, so a provider created after this point is initialized
    // at once.
    IsInitialized = true;
  }

  /// <summary>
  /// Raises scroll changed when vertical scroll bar value changes.
  /// </summary>
  private void ScrollBar_ValueChanged(object sender, EventArgs e)
  {
    ScrollValueChanged?.Invoke(this, EventArgs.Empty);
  }

  /// <summary>
  /// Handles text changed when do search.
  /// </summary>
  private void SearchBox_TextKeyDown(object sender, EventArgs e)
  {
    Search(FilterPanel.SearchBox.Text);
  }

  /// <summary>
  /// Scrolls focused column item into view.
  /// </summary>
  private void ColumnItem_GotFocus(object sender, EventArgs e)
  {
    // Only CheckBoxButtonElement instances subscribe to this handler, so the cast holds.
    var item = (CheckBoxButtonElement)sender;

    // Passing false requires the whole item to be in view, so a partly clipped item still gets
    // scrolled.
    bool itemVisible = IsItemVisible(item, false);

    if (!itemVisible)
    {
      ScrollItemIntoView(item);
    }
  }

  /// <summary>
  /// Hanldles column visibility changed.
  /// </summary>
  private void ColumnItem_CheckBoxCheckedChanged(object sender, EventArgs e)
  {
    CheckBoxButtonElement columnItem = (CheckBoxButtonElement)sender;
    // This is a reverse lookup by value, so it costs O(n) per toggle. If no item matches, the
    // column is null.
    Column column = ItemsByColumn.FirstOrDefault(x => x.Value == columnItem).Key;
    _core.ToggleColumnVisibility(column);
  }

  /// <summary>
  /// Filters column items by specified text.
  /// </summary>
  /// <param name="text"></param>
  private void Search(string text)
  {
    _core.ApplySearchFilter(text);
  }

  /// <summary>
  /// Handles painting.
  /// </summary>
  protected override void OnPaint(PaintEventArgs e)
  {
    if (GridPanel.IsDirty)
    {
      // A relayout runs when at least one item is hidden, or a shown item is out of the grid since
      // an earlier layout, so a grid where every item is visible and placed keeps its cell order.
      int hiddenItemCount = ItemsByColumn.Values.Count(x => !x.Visible);

      if (hiddenItemCount > 0 || ItemsByColumn.Values.Any(x => x.Visible && x.Parent == null))
      {
        LayoutItems();
      }
    }

    // Focus is set after the base paint, so the elements have been laid out before one of them
    // receives focus.
    base.OnPaint(e);

    // Give initial focus to search box, or to first column item when there is no search box.
    if (!_focusInitialized)
    {
      if (FilterPanel != null)
      {
        FilterPanel.SearchBox.Focus();
      }
      else if (ItemsByColumn.Count > 0)
      {
        ItemsByColumn.First().Value.Focus();
      }

      // The flag is set even when there is nothing to focus, so the initial focus attempt happens
      // only once per initialization.
      _focusInitialized = true;
    }
  }

  /// <summary>
  /// Handles reset mirroring when control's RightToLeft property changed.
  /// </summary>
  protected override void OnRightToLeftChanged(EventArgs e)
  {
    base.OnRightToLeftChanged(e);

    // The element tree does its own mirroring, so the control's RightToLeft setting has to be
    // copied into it.
    Element.RightToLeft = RightToLeft == RightToLeft.Yes;
  }

  /// <summary>
  /// Returns accessibility provider on requesting UI Automation object.
  /// </summary>
  protected override void WndProc(ref Message m)
  {
    // Only the root UIA request is answered here. Every other object id falls through to the
    // default handling.
    if (m.Msg == WM_GETOBJECT && m.LParam == (IntPtr)UiaRootObjectId && !DesignMode)
    {
      // The provider is created lazily on the first request, which can come before Initialize
      // completes.
      EnsureAccessibility();
      m.Result = AutomationInteropProvider.ReturnRawElementProvider(Handle, m.WParam, m.LParam, (IRawElementProviderSimple)Accessibility);
      return;
    }

    base.WndProc(ref m);
  }

  /// <summary>
  /// Handles control bounds changed.
  /// </summary>
  protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
  {
    // The old bounds are captured before the base call changes them, so listeners receive both the
    // old and the new rectangle.
    var oldBounds = this.Bounds;

    base.SetBoundsCore(x, y, width, height, specified);

    ViewBoundsChanged?.Invoke(this, new BoundsChangedEventArgs(oldBounds, this.Bounds));
  }

  /// <summary>
  /// Gets next element of current focus element in current BoxView context.
  /// </summary>
  protected override Element GetNextElement(Element startElement, bool prev, bool includeSelf, bool skipHit, bool skipDisabled)
  {
    Element target = null;

    // Keep focus in current picker by always return first/last element if current focus element is on search box.
    if (FilterPanel != null && startElement == FilterPanel.SearchBox)
    {
      if (prev)
      {
        target = GridPanel.Children[0].Children[0];
      }
      else
      {
        var tmpRow = GridPanel.Children[GridPanel.Children.Count - 1];
        target = tmpRow.Children[tmpRow.Children.Count - 1];
      }
    }
    else
    {
      if (startElement != null && startElement.Parent != null)
      {
        // Only column items have a GridRow parent. Elements such as the search box or scroll bar
        // parts fall to the base logic.
        var ownerRow = (startElement.Parent as GridRow);

        if (ownerRow != null)
        {
          if (prev)
          {
            // If focus at end of a row & no following row available, return textbox of search panel directly & not give focus moving to any column item.
            if (ownerRow.Children.IndexOf(startElement) == ownerRow.Children.Count - 1)
            {
              Element nextRow = null;
              // Leaving the last row either returns to the search box or, when there is none,
              // wraps to the first row.
              if (ownerRow.Parent.Children.IndexOf(ownerRow) == ownerRow.Parent.Children.Count - 1)
              {
                if (FilterPanel != null)
                {
                  return FilterPanel.SearchBox;
                }
                else
                {
                  nextRow = ownerRow.Parent.Children[0];
                }
              }
              else
              {
                nextRow = ownerRow.Parent.Children[ownerRow.Parent.Children.IndexOf(ownerRow) + 1];
              }

              target = nextRow.Children[0];
            }
            else
            {
              target = base.GetNextElement(startElement, prev, includeSelf, skipHit, skipDisabled);
            }
          }
          else
          {
            // If focus at start of a row & no previous row available, return textbox of search panel directly & not give focus moving to any column item.
            if (ownerRow.Children.IndexOf(startElement) == 0)
            {
              Element previousRow = null;

              // Leaving the first row either returns to the search box or, when there is none,
              // wraps to the last cell of the last row.
              if (ownerRow.Parent.Children.IndexOf(ownerRow) == 0)
              {
                if (FilterPanel != null)
                {
                  return FilterPanel.SearchBox;
                }
                else
                {
                  previousRow = ownerRow.Parent.Children[ownerRow.Parent.Children.Count - 1];
                }

              }
              else
              {
                previousRow = ownerRow.Parent.Children[ownerRow.Parent.Children.IndexOf(ownerRow) - 1];
              }

              target = previousRow.Children[previousRow.Children.Count - 1];
            }
            else
            {
              target = base.GetNextElement(startElement, prev, includeSelf, skipHit, skipDisabled);
            }
          }
        }
        else
        {
          target = base.GetNextElement(startElement, prev, includeSelf, skipHit, skipDisabled);
        }
      }
      else
      {
        target = base.GetNextElement(startElement, prev, includeSelf, skipHit, skipDisabled);
      }
    }

    return target;
  }

  /// <summary>
  /// Creates accessibility provider if needed and initializes it when view is initialized.
  /// </summary>
  internal void EnsureAccessibility()
  {
    if (Accessibility == null)
    {
      Accessibility = new AccessibilityProvider(this, _owner.AccessibilityProvider);
    }

    if (IsInitialized)
    {
      Accessibility.Connect();
    }
  }

  /// <summary>
  /// Determines whether element exsits in viewport of current column picker view.
  /// </summary>
  public bool IsItemVisible(Element testElement, bool anyPartUnClipped = false)
  {
    Rectangle elementBounds = testElement.Bounds;
    // The grid panel's top and the parent row's top are added to move the item's row-relative
    // bounds into scroll-content coordinates.
    elementBounds.Offset(0, GridPanel.Top); // We only have to calculate the space before element, so ignore element height.
    elementBounds.Offset(0, testElement.Parent.Top);

    bool fullyUnClipped = ScrollPanel.ContentBounds.Contains(elementBounds);

    if (anyPartUnClipped)
    {
      bool anyPartUnClipped2 = ScrollPanel.ContentBounds.IntersectsWith(elementBounds);
      return fullyUnClipped || anyPartUnClipped2;
    }
    else
    {
      return fullyUnClipped;
    }
  }

  /// <summary>
  /// Sets visibility of element is visible in view.
  /// </summary>
  public void ScrollItemIntoView(CheckBoxButtonElement item)
  {
    this.ScrollPanel.ScrollablePanel.ScrollIntoView(item);
  }

  /// <summary>
  /// Sets visibility of element is visible in view.
  /// </summary>
  public void ScrollItemIntoView(Column column)
  {
    // This throws KeyNotFoundException if the column has no item in the picker.
    ColumnPickerItem item = this.ItemsByColumn[column];
    ScrollItemIntoView(item);
  }

  /// <summary>
  /// Scrolls to the specified percentage along the scroll bar.
  /// </summary>
  /// <param name="percentage">The percentage to scroll.</param>
  public void SetScrollPercent(double percentage)
  {
    // Values outside 0..100 are ignored instead of clamped. For example, 50 with Maximum 200 sets
    // Value to 100.
    if (percentage < 0 || percentage > 100)
    {
      return;
    }

    ScrollPanel.ScrollBarVertical.Value = (int)(ScrollPanel.ScrollBarVertical.Maximum * percentage / 100);
  }

  /// <summary>
  /// Adds element of search border panel and set style.
  /// </summary>
  public void AddFilterPanel()
  {
    FilterPanel = new ColumnPickerSearchPanel();
    FilterPanel.InitializeChildren();

    // The panel is inserted at index 0 so the search panel sits above the scroll panel in the
    // vertical stack.
    _ele.Children.Insert(0, FilterPanel);
    _ele.FilterPanel = FilterPanel;

    FilterPanel.SearchBox.TextKeyDown += new EventHandler(this.SearchBox_TextKeyDown);
  }

  /// <summary>
  /// Init panel which items will be put.
  /// </summary>
  public void BuildItemGrid(int initItemSize)
  {
    // The grid always has four columns, with enough rows to hold every item. For example, 10 items
    // give ceil(10/4) = 3 rows.
    GridPanel = new GridPanel((int)Math.Ceiling(initItemSize / (double)4), 4)
    {
      HitTestable = true
    };

    // Replacing the content element drops the previous grid. LayoutItems relies on this to
    // rebuild.
    ScrollPanel.ContentElement = GridPanel;
  }

  /// <summary>
  /// Adds column item to view.
  /// </summary>
  public void AddColumnItem(Column column)
  {
    var item = new ColumnPickerItem
    {
      Style = new Style() { HorizontalAlignment = Alignment.Near, VerticalAlignment = Alignment.Center, Margins = (Thickness)LogicalToDeviceUnits(5) },
      Checked = column.Visible,
      Text = column.Caption,
      Focusable = true
    };
    item.GotFocus += ColumnItem_GotFocus;
    item.GetTextElement().Style = new SelectionStyle() { Margins = (Thickness)LogicalToDeviceUnits(2) };
    item.CheckedChanged += ColumnItem_CheckBoxCheckedChanged;

    // Adding the same column twice throws, because each column maps to exactly one item.
    ItemsByColumn.Add(column, item);
    // The item fills the cell at _location, which only moves forward. Items therefore appear in
    // the order they are added.
    AddItemToPanel(item);

    ItemAdded?.Invoke(item, EventArgs.Empty);
  }

  /// <summary>
  /// Updates items visible when data source changed.
  /// </summary>
  public void UpdateItemsVisible()
  {
    if (!IsInitialized)
    {
      return;
    }

    // The list is copied once so the loop does not re-evaluate the controller's sequence for every
    // item.
    List<Column> hiddenColumns = _core.HiddenColumns.ToList();
    bool changed = false;
    foreach (var item in ItemsByColumn)
    {
      bool show = !hiddenColumns.Contains(item.Key);

      if (!show && item.Value.Visible)
      {
        item.Value.Visible = false;
        ItemRemoved?.Invoke(item.Value, EventArgs.Empty);
        changed = true;
      }
      else if (show && !item.Value.Visible)
      {
        item.Value.Visible = true;
        ItemAdded?.Invoke(item.Value, EventArgs.Empty);
        changed = true;
      }
    }

    if (changed)
    {
      // Marking the grid dirty makes the next OnPaint call LayoutItems, which rebuilds the grid
      // without the hidden items.
      GridPanel.SetDirty();
    }
  }

  /// <summary>
  /// Layouts column items in column picker view.
  /// </summary>
  private void LayoutItems()
  {
    // Clear all items in panel for deciding new layout.
    List<ColumnPickerItem> allItems = ItemsByColumn.Values.ToList();
    // ReleaseUIOnFinalize is cleared while the items are detached from their rows, then set again
    // before they are reattached.
    allItems.ForEach(x => x.ReleaseUIOnFinalize = false);

    foreach (Element row in GridPanel.Children)
    {
      row.Children.Clear();
    }

    allItems.ForEach(x => x.ReleaseUIOnFinalize = true);

    var visibleColumns = ItemsByColumn.Values.Where(x => x.Visible);

    // Rebuild the grid to fit the visible items.
    BuildItemGrid(visibleColumns.Count());

    // The cursor is reset because the new grid starts filling from row 0, column 0.
    _location = new Point();
    foreach (var item in visibleColumns)
    {
      AddItemToPanel(item);
    }
  }

  /// <summary>
  /// Adds column item to panel in list order.
  /// </summary>
  /// <param name="item"></param>
  private void AddItemToPanel(ColumnPickerItem item)
  {
    GridPanel[_location.Y, _location.X].Element = item;

    // On each column complete, navigate to next row.
    if (_location.X == GridPanel.Columns.Count - 1)
    {
      _location.X = 0;
      _location.Y++;
    }
    else
    {
      _location.X++;
    }
  }

  /// <summary>
  /// Sets selection state style of the <see cref="ColumnPickerItem"/> associated with the column.
  /// </summary>
  public void SetItemSelected(Column column, bool selected)
  {
    // This cast assumes the text element's style is the SelectionStyle that AddColumnItem
    // assigned.
    Element textElement = ItemsByColumn[column].GetTextElement();
    ((SelectionStyle)textElement.Style).ApplyColors(selected);
    textElement.Invalidate();
  }

  /// <summary>
  /// Releases the UI-related resources.
  /// </summary>
  public void ReleaseResources()
  {
    // Element is set to null after its style is disposed. A later ApplyTheme or ResetStyles call
    // will then stop at its null check.
    Element.Style?.Dispose();
    Element = null;
    ScrollPanel.Style?.Dispose();
    FilterPanel?.Style?.Dispose();
    FilterPanel?.SearchBox.Style?.Dispose();
    FilterPanel?.Children.Clear();
    foreach (var item in ItemsByColumn.Values)
    {
      // Only GotFocus is detached here. The items and the dictionary stay in place.
      item.GotFocus -= ColumnItem_GotFocus;
      item.GetTextElement().Style?.Dispose();
      item.Style?.Dispose();
    }
    ScrollPanel.ScrollBarVertical.Children.Cast<Element>().ToList().ForEach(x => x.Style?.Dispose());
    this.Accessibility?.Disconnect();
    this.Accessibility = null;

    // Clearing both flags means a later Initialize restores focus and accessibility setup.
    IsInitialized = false;
    _focusInitialized = false;
  }
  #region ** ColumnPickerHost members

  /// <summary>
  /// Applies theme.
  /// </summary>
  /// <param name="parentControl">Theme control.</param>
  public void ApplyTheme(object parentControl)
  {
    if (parentControl == null)
    {
      return;
    }

    ThemeReader theme = new ThemeReader(parentControl);

    // ThemeReader is created with new, so it is not null here.
    if (theme == null)
    {
      return;
    }

    // Check for nulls before setting styles.
    if (this.Element == null)
    {
      return;
    }

    // Each theme key has a system-color fallback for when the theme does not define it.
    this.BorderColor = theme.GetColor("BaseThemeProperties\\Styles\\Content\\BorderColor", SystemColors.ActiveBorder);
    this.Element.Style.BackColor = theme.GetColor("WinForms\\Containers\\BackColor", SystemColors.Control);
    this.Element.Style.ForeColor = theme.GetColor("WinForms\\Containers\\ForeColor", SystemColors.ControlText);
    _ele.Style.Font = theme.GetFont("WinForms\\Containers\\Font", DefaultFont);

    if (this.FilterPanel != null)
    {
      this.FilterPanel.Style.BackColor = this.Element.Style.BackColor;
      this.FilterPanel.Style.ForeColor = this.Element.Style.ForeColor;
      this.FilterPanel.Style.BorderColor = this.BorderColor;
    }

    // After new theme applied, reset styles of scroll bar items first.
    this.ScrollPanel.ScrollBarVertical.Children.Cast<Element>().ToList().ForEach(x => x.Style?.Dispose());
    ScrollBarElementStyles styles = new ScrollBarElementStyles();
    styles.StoreScrollBarElementStyles(parentControl, "BaseThemeProperties\\ScrollBars");
    styles.ApplyScrollBarElementStyles(this.ScrollPanel.ScrollBarVertical, false);

    // Apply theme for column items.
    foreach (var item in ItemsByColumn.Values)
    {
      ((SelectionStyle)item.GetTextElement().Style).SetSelectionColors(
        theme.GetColor("C1FlexGrid\\ColumnContextMenu\\MenuItem\\SelectedBackColor", SystemColors.Highlight),
        theme.GetColor("BaseThemeProperties\\Styles\\Highlight\\ForeColor", SystemColors.HighlightText));
    }
  }

  /// <summary>
  /// Resets all styles of column picker view.
  /// </summary>
  public void ResetStyles()
  {
    // The border color is reset even when Element is null, because it belongs to the control
    // rather than the element tree.
    this.BorderColor = SystemColors.ActiveBorder;

    if (this.Element == null)
    {
      return;
    }

    this.Element.Style.BackColor = SystemColors.Control;
    this.Element.Style.ForeColor = SystemColors.ControlText;

    if (this.FilterPanel != null)
    {
      this.FilterPanel.Style.BackColor = this.Element.Style.BackColor;
      this.FilterPanel.Style.ForeColor = this.Element.Style.ForeColor;
      this.FilterPanel.Style.Font = DefaultFont;
    }

    // After new theme applied, reset styles of scroll bar items first.
    this.ScrollPanel.ScrollBarVertical.Children.Cast<Element>().ToList().ForEach(x => x.Style?.Dispose());
    new ScrollBarElementStyles().ApplyScrollBarElementStyles(this.ScrollPanel.ScrollBarVertical, false);

    // Reset styles for column items.
    foreach (var item in ItemsByColumn.Values)
    {
      var templateStyle = (SelectionStyle)item.GetTextElement().Style;
      templateStyle.Font = DefaultFont;
      templateStyle.SetSelectionColors(SystemColors.Highlight, SystemColors.HighlightText);
    }
  }

  #endregion
}
