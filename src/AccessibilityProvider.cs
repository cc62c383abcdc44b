/*
 * Exposes the column picker view to UI Automation as a fragment root that supports the Scroll
 * pattern. Connect subscribes to the owner's events and builds one item provider per column. It
 * also attaches the search box provider, either at once or when the search box raises
 * UiaProviderCreated. The search box is placed first in _fragments so it leads sibling navigation.
 * Child providers call back into this root for sibling lookup, screen-coordinate mapping,
 * visibility and scrolling. Disconnect undoes the subscriptions and empties both lists.
 */
using C1.Framework;
using C1.Win.Accessibility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

internal class AccessibilityProvider : IRawElementProviderFragmentRoot, IRawElementProviderFragment, IRawElementProviderSimple, IScrollProvider
{
    private SearchTextBoxProvider _searchBoxProvider;
    private ColumnPickerView _owner;
    private IRawElementProviderFragment _parent;
    /// <summary>
    /// Navigation order for children: the search box provider, once bound, at index 0, then item
    /// providers in ItemsByColumn order. _items holds only the item providers and is used for focus
    /// lookup and offscreen updates.
    /// </summary>
    private List<IRawElementProviderFragment> _fragments;
    private List<ColumnPickerItemProvider> _items;

    /// <summary>
    /// Lets Connect return early when called again, so owner events are not subscribed twice and
    /// items are not duplicated.
    /// </summary>
    internal bool IsConnected { get; private set; }

    public ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading;

    public IRawElementProviderSimple HostRawElementProvider
    {
        get
        {
            if (_owner.IsDisposed)
            {
                return null;
            }
            return AutomationInteropProvider.HostProviderFromHandle(_owner.Handle);
        }
    }

    /// <summary>
    /// Stays Empty while the root has no parent; otherwise it is the owner's bounds mapped to
    /// screen coordinates.
    /// </summary>
    public Rect BoundingRectangle => _parent == null ? Rect.Empty : ToScreenRectangle(_owner.Bounds).ToRect();
    public IRawElementProviderFragmentRoot FragmentRoot => this;

    public double HorizontalScrollPercent => -1;
    /// <summary>
    /// Scrollbar position as a percentage of its Maximum, e.g. Value 30 with Maximum 120 gives 25.
    /// </summary>
    public double VerticalScrollPercent => ((double)_owner.ScrollPanel.ScrollBarVertical.Value / (double)_owner.ScrollPanel.ScrollBarVertical.Maximum) * 100;
    public double HorizontalViewSize => 100;
    /// <summary>
    /// Share of the content that is visible, e.g. a 200-pixel scroll panel over an 800-pixel grid
    /// panel gives 25.
    /// </summary>
    public double VerticalViewSize => ((double)_owner.ScrollPanel.Height / (double)_owner.GridPanel.Height) * 100;
    public bool HorizontallyScrollable => false;
    public bool VerticallyScrollable => true;

    internal AccessibilityProvider(ColumnPickerView owner, IRawElementProviderFragment parent)
    {
        _parent = parent;
        _owner = owner;
        _items = new List<ColumnPickerItemProvider>();
        _fragments = new List<IRawElementProviderFragment>();
    }

    internal void Connect()
    {
        if (IsConnected)
        {
            return;
        }
        _owner.ViewBoundsChanged += Columns_BoundsChanged;
        _owner.EnabledChanged += Columns_EnabledChanged;
        _owner.LostFocus += Columns_LostFocus;
        _owner.GotFocus += Columns_GotFocus;
        _owner.ScrollValueChanged += Columns_ScrollValueChanged;
        // The search box provider may not exist yet, so the code either binds it now or waits for
        // the search box's one-shot creation event.
        if (_owner.FilterPanel != null)
        {
            SearchTextBox searchTextBox = _owner.FilterPanel.SearchBox;
            _searchBoxProvider = searchTextBox.provider;
            if (_searchBoxProvider != null)
            {
                BindSearchBoxProvider(_searchBoxProvider);
            }
            else
            {
                searchTextBox.UiaProviderCreated += SearchBox_UiaProviderCreated;
            }
        }
        // Item indices are 1-based and follow the ItemsByColumn enumeration order.
        int targetIndex = 1;
        foreach (KeyValuePair<C1.Win.FlexGrid.Column, ColumnPickerItem> pair in _owner.ItemsByColumn)
        {
            ColumnPickerItemProvider item = new ColumnPickerItemProvider(pair.Value, this, targetIndex++);
            _items.Add(item);
            _fragments.Add(item);
            this.RaiseUiaEvent(new StructureChangedEventArgs(StructureChangeType.ChildAdded, item.GetRuntimeId()));
            this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.NameProperty, null, pair.Value.Text));
        }
        // Announces the root as on-screen once all of its children have been announced.
        this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsOffscreenProperty, true, false));
        IsConnected = true;
    }

    private void Columns_GotFocus(object sender, EventArgs e)
    {
        this.RaiseUiaEvent(AutomationElementIdentifiers.AutomationFocusChangedEvent);
    }

    private void Columns_LostFocus(object sender, EventArgs e)
    {
        this.RaiseUiaEvent(AutomationElementIdentifiers.AutomationFocusChangedEvent);
    }

    private void Columns_EnabledChanged(object sender, EventArgs e)
    {
        this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsEnabledProperty, !_owner.Enabled, _owner.Enabled));
    }

    private void Columns_BoundsChanged(object sender, C1.Win.Util.BoundsChangedEventArgs e)
    {
        // The old value comes from the event, but the new value is re-read from the owner's
        // current bounds and converted to screen coordinates.
        this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.BoundingRectangleProperty, e.OldValue.ToDouble(), _owner.RectangleToScreen(_owner.Bounds).ToDouble()));
    }

    private void SearchBox_UiaProviderCreated(object sender, EventArgs e)
    {
        SearchTextBox searchTextBox = (SearchTextBox)sender;
        // Unsubscribes first so binding happens only once, even if the search box raises the event
        // again.
        searchTextBox.UiaProviderCreated -= SearchBox_UiaProviderCreated;
        BindSearchBoxProvider(searchTextBox.provider);
    }

    private void BindSearchBoxProvider(SearchTextBoxProvider searchBoxProvider)
    {
        _searchBoxProvider = searchBoxProvider;
        // Inserting at 0 keeps the search box ahead of the items even when it is bound after
        // Connect has already added them.
        _fragments.Insert(0, _searchBoxProvider);
        this.RaiseUiaEvent(new StructureChangedEventArgs(StructureChangeType.ChildAdded, _searchBoxProvider.GetRuntimeId()));
        // Until this runs, the search box reports an Empty bounding rectangle and null siblings.
        _searchBoxProvider.SetParent(this);
    }

    private void Columns_ScrollValueChanged(object sender, EventArgs e)
    {
        _items.ForEach(x =>
        {
            // Scrolling changes which items are visible, so each item recomputes its own offscreen
            // state.
            x.UpdateOffscreenState();
        });
    }

    internal IRawElementProviderFragment GetNextSibling(IRawElementProviderFragment fragment)
    {
        IRawElementProviderFragment current = fragment;
        // Uses reference comparison. With [search, A, B], the next sibling of A is B and the next
        // sibling of B is null. A fragment that is not in the list also gives null.
        return _fragments.SkipWhile(x => x != current).Skip(1).FirstOrDefault();
    }

    internal IRawElementProviderFragment GetPreviousSibling(IRawElementProviderFragment fragment)
    {
        IRawElementProviderFragment current = fragment;
        // Returns the last fragment before the given one, so the first fragment gets null.
        return _fragments.TakeWhile(x => x != current).LastOrDefault();
    }

    internal IRawElementProviderFragment GetFirstChild()
    {
        return _fragments?.FirstOrDefault();
    }

    internal IRawElementProviderFragment GetLastChild()
    {
        return _fragments?.LastOrDefault();
    }

    internal Rectangle ToScreenRectangle(Rectangle rectangle)
    {
        return _owner.RectangleToScreen(rectangle);
    }

    /// <summary>
    /// Always passes true as the owner's second argument.
    /// </summary>
    internal bool IsItemVisible(Element element)
    {
        return _owner.IsItemVisible(element, true);
    }

    internal void ScrollItemIntoView(CheckBoxButtonElement element)
    {
        _owner.ScrollItemIntoView(element);
    }

    /// <summary>
    /// Owner events are unhooked only while the owner is alive. Item providers are detached and
    /// dropped either way, so a later Connect lists each child once.
    /// </summary>
    internal void Disconnect()
    {
        if (_owner != null && !_owner.IsDisposed)
        {
            _owner.ViewBoundsChanged -= Columns_BoundsChanged;
            _owner.EnabledChanged -= Columns_EnabledChanged;
            _owner.LostFocus -= Columns_LostFocus;
            _owner.GotFocus -= Columns_GotFocus;
            _owner.ScrollValueChanged -= Columns_ScrollValueChanged;
            if (_owner.FilterPanel != null)
            {
                // Clearing the search box's provider reference means a later Connect finds it null
                // and waits for UiaProviderCreated again.
                _owner.FilterPanel.SearchBox.provider?.Detach();
                _owner.FilterPanel.SearchBox.provider = null;
            }

        }
        _items.ForEach(x =>
        {
            x.Detach();
        });
        _items.Clear();
        _fragments.Clear();
        IsConnected = false;
    }

    public IRawElementProviderFragment ElementProviderFromPoint(double x, double y)
    {
        // Expects screen coordinates, because child rectangles are screen-based. The search box is
        // tested first, so it wins any overlap. A point that hits no child returns null.
        return _fragments.FirstOrDefault(z => z.BoundingRectangle.Contains(x, y));
    }

    public IRawElementProviderFragment GetFocus()
    {
        // The search box is checked before the column items.
        if (_searchBoxProvider != null && _searchBoxProvider.HasFocus)
        {
            return _searchBoxProvider;
        }
        return _items.FirstOrDefault(x => x.HasFocus);
    }

    /// <summary>
    /// The root answers only Parent and the two child directions; it has no siblings of its own.
    /// </summary>
    public IRawElementProviderFragment Navigate(NavigateDirection direction)
    {
        switch (direction)
        {
            case NavigateDirection.Parent:
                return _parent;
            case NavigateDirection.FirstChild:
                return GetFirstChild();
            case NavigateDirection.LastChild:
                return GetLastChild();
            default:
                return null;
        }
    }

    public int[] GetRuntimeId() => null;

    public IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
    {
        // Reports every current child, search box included, as an embedded fragment root.
        IRawElementProviderSimple[] arr = _fragments.ToArray();
        return arr;
    }

    public void SetFocus()
    {
        _owner.Focus();
    }

    /// <summary>
    /// The Scroll pattern is the only pattern exposed; this object itself is the provider.
    /// </summary>
    public object GetPatternProvider(int patternId)
    {
        if (patternId == ScrollPatternIdentifiers.Pattern.Id)
        {
            return this;
        }
        return null;
    }

    /// <summary>
    /// Returns fixed values except IsEnabled, which follows the owner. Unlisted properties return
    /// null.
    /// </summary>
    public object GetPropertyValue(int propertyId)
    {
        if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
        {
            return "ColumnPicker";
        }
        if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
        {
            return ControlType.Group.Id;
        }
        if (propertyId == AutomationElementIdentifiers.IsControlElementProperty.Id)
        {
            return true;
        }
        if (propertyId == AutomationElementIdentifiers.IsContentElementProperty.Id)
        {
            return true;
        }
        if (propertyId == AutomationElementIdentifiers.ClickablePointProperty.Id)
        {
            return new System.Drawing.Point(0, 0);
        }
        if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
        {
            return _owner.Enabled;
        }
        if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
        {
            return true;
        }
        return null;
    }

    /// <summary>
    /// Only the vertical scrollbar moves; horizontalAmount is ignored, and NoAmount falls through
    /// to the default case.
    /// </summary>
    public void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
    {
        switch (verticalAmount)
        {
            case ScrollAmount.LargeIncrement:
                _owner.ScrollPanel.ScrollBarVertical.Value += _owner.ScrollPanel.ScrollBarVertical.LargeChange;
                break;
            case ScrollAmount.SmallIncrement:
                _owner.ScrollPanel.ScrollBarVertical.Value += _owner.ScrollPanel.ScrollBarVertical.SmallChange;
                break;
            case ScrollAmount.SmallDecrement:
                _owner.ScrollPanel.ScrollBarVertical.Value -= _owner.ScrollPanel.ScrollBarVertical.SmallChange;
                break;
            case ScrollAmount.LargeDecrement:
                _owner.ScrollPanel.ScrollBarVertical.Value -= _owner.ScrollPanel.ScrollBarVertical.LargeChange;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// horizontalPercent is ignored, because the view only scrolls vertically.
    /// </summary>
    public void SetScrollPercent(double horizontalPercent, double verticalPercent)
    {
        _owner.SetScrollPercent(verticalPercent);
    }
}
