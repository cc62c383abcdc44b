/*
 * Presents one ColumnPickerItem to UI Automation as a list-item fragment that also offers the
 * toggle and scroll-item patterns. The constructor subscribes to the item's focus and enabled
 * events, and Detach removes those handlers. The AccessibilityProvider passed in serves as the
 * fragment root and handles sibling navigation, visibility checks and scrolling. Property queries,
 * toggling and focus requests read or change the wrapped item directly.
 */
using C1.Win.Accessibility;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

internal class ColumnPickerItemProvider : IRawElementProviderFragment, IRawElementProviderSimple, IToggleProvider, IScrollItemProvider
{
    private AccessibilityProvider _colListProvider;
    private ColumnPickerItem _item;
    private int _idNumber;
    /// <summary>
    /// Remembers the offscreen state last reported. It starts as false, so the first
    /// UpdateOffscreenState call for a hidden item raises a change event.
    /// </summary>
    private bool _currentIsOffscreen;

    internal bool HasFocus => _item.Focused;

    public ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading;

    public IRawElementProviderSimple HostRawElementProvider => null;

    public ToggleState ToggleState => _item.Checked ? ToggleState.On : ToggleState.Off;

    public Rect BoundingRectangle
    {
        get
        {
            if (_item.HostControl == null)
            {
                return Rect.Empty;
            }
            // The item's Bounds are in the host control's client coordinates, and UI Automation
            // expects screen coordinates.
            System.Drawing.Rectangle rect = _item.HostControl.RectangleToScreen(_item.Bounds);
            return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }

    public IRawElementProviderFragmentRoot FragmentRoot => _colListProvider;

    public ColumnPickerItemProvider(ColumnPickerItem item, AccessibilityProvider provider, int id)
    {
        _item = item;
        _item.FocusStateChanged += _item_FocusStateChanged;
        _item.EnabledChanged += _item_EnabledChanged;
        _idNumber = id;
        _colListProvider = provider;
    }

    /// <summary>
    /// The event carries no previous value, so the old value is taken to be the opposite of the
    /// current Enabled state.
    /// </summary>
    private void _item_EnabledChanged(object sender, EventArgs e)
    {
        UiAutomationExt.RaiseUiaEvent(this,
             new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsEnabledProperty,
             !_item.Enabled,
             _item.Enabled));
    }

    private void _item_FocusStateChanged(object sender, EventArgs e)
    {
        // A focus-changed event is raised only when the item gains focus. Losing focus is left to
        // whichever element receives it.
        if (!HasFocus)
        {
            return;
        }
        UiAutomationExt.RaiseUiaEvent(this,
                                        AutomationElementIdentifiers.AutomationFocusChangedEvent,
                                        null);
    }

    /// <summary>
    /// Unhooks the handlers added in the constructor, so the item no longer raises events through
    /// this provider.
    /// </summary>
    internal void Detach()
    {
        _item.FocusStateChanged -= _item_FocusStateChanged;
        _item.EnabledChanged -= _item_EnabledChanged;
    }

    /// <summary>
    /// Raises IsOffscreen only when the visibility reported by the list provider differs from the
    /// last reported state. It then stores the new state, so repeated calls with no change stay
    /// silent.
    /// </summary>
    internal void UpdateOffscreenState()
    {
        bool isOffscreen = !_colListProvider.IsItemVisible(_item);
        if (isOffscreen != _currentIsOffscreen)
        {
            UiAutomationExt.RaiseUiaEvent(this,
                new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsOffscreenProperty, _currentIsOffscreen, isOffscreen));
            _currentIsOffscreen = isOffscreen;
        }
    }

    public object GetPatternProvider(int patternId)
    {
        // Both patterns are implemented by this object itself. Any other pattern id gets null.
        if (patternId == TogglePatternIdentifiers.Pattern.Id || patternId == ScrollItemPatternIdentifiers.Pattern.Id)
        {
            return this;
        }
        return null;
    }

    public object GetPropertyValue(int propertyId)
    {
        if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
            return _item.Text;
        // The item is reported as a list item whose item type is check box, which matches the
        // toggle pattern it offers.
        if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
            return ControlType.ListItem.Id;
        if (propertyId == AutomationElementIdentifiers.ItemTypeProperty.Id)
            return ControlType.CheckBox.Id;
        if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
            return _item.Enabled;
        if(propertyId == AutomationElementIdentifiers.IsContentElementProperty.Id)
           return true;
        if(propertyId == AutomationElementIdentifiers.IsControlElementProperty.Id)
            return true;    
        if (propertyId == AutomationElementIdentifiers.BoundingRectangleProperty.Id)
            return BoundingRectangle;
        if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
            return true;
        if(propertyId == AutomationElementIdentifiers.IsTogglePatternAvailableProperty.Id)
            return true;
        // Returning null for any other property lets UI Automation fall back to its default value.
        return null;
    }

    public void Toggle()
    {
        _item.Checked = !_item.Checked;
    }

    public IRawElementProviderFragment Navigate(NavigateDirection direction)
    {
        switch (direction)
        {
            case NavigateDirection.Parent:
                return FragmentRoot;
            case NavigateDirection.NextSibling:
                return _colListProvider?.GetNextSibling(this);
            case NavigateDirection.PreviousSibling:
                return _colListProvider?.GetPreviousSibling(this);
            default:
                return null;
        }
    }

    public int[] GetRuntimeId()
    {
        // The second element is the id passed to the constructor, so items built with different
        // ids get different runtime ids.
        return new int[] { 3, _idNumber };
    }

    public IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
    {
        return null;
    }

    public void SetFocus()
    {
        _item.Focus();
    }

    public void ScrollIntoView()
    {
        _colListProvider.ScrollItemIntoView(_item);
    }
}
