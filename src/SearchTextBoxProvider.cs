/*
 * Exposes the column picker's search text box to UI Automation as an Edit element with the Value
 * pattern. The constructor subscribes to the box's text, selection, bounds, enabled and focus
 * events and re-raises each one as a UIA event; Detach removes the same handlers. The parent root
 * is set later through SetParent. Until then, the bounding rectangle is Empty and sibling
 * navigation returns null. Focus, value and read-only state are read live from the wrapped
 * element.
 */
using C1.Framework;
using C1.Win.Accessibility;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

internal class SearchTextBoxProvider : IRawElementProviderFragment, IRawElementProviderSimple, IValueProvider
{
    private SearchTextBox _element;
    private AccessibilityProvider _columnPicker;
    /// <summary>
    /// The root's GetFocus checks this before any column item.
    /// </summary>
    internal bool HasFocus => _element.Focused;

    public Rect BoundingRectangle
    {
        get
        {
            if (_columnPicker == null)
            {
                return Rect.Empty;
            }
            return _columnPicker.ToScreenRectangle(_element.Bounds).ToRect();
        }
    }

    public IRawElementProviderFragmentRoot FragmentRoot => _columnPicker;

    public ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider | ProviderOptions.UseComThreading;

    /// <summary>
    /// Returns null because this element is a fragment inside the picker root, not a hosted window.
    /// </summary>
    public IRawElementProviderSimple HostRawElementProvider => null;

    public string Value => _element.Text;

    public bool IsReadOnly => _element.TextBox.ReadOnly;

    internal SearchTextBoxProvider(SearchTextBox element)
    {
        _element = element;
        // GotFocus is taken from the search box and LostFocus from its inner TextBox. Detach must
        // unhook exactly the same sources.
        _element.TextSelectionChanged += search_TextSelectionChanged;
        _element.SearchTextChanged += search_TextChanged;
        _element.BoundsChanged += search_BoundsChanged;
        _element.EnabledChanged += search_EnabledChanged;
        _element.GotFocus += search_GotFocus;
        _element.TextBox.LostFocus += search_LostFocus;
        // The announced name is the fixed value returned by GetPropertyValue.
        this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.NameProperty, null, GetPropertyValue(AutomationElementIdentifiers.NameProperty.Id)));
    }

    private void search_LostFocus(object sender, EventArgs e)
    {
        this.RaiseUiaEvent(AutomationElementIdentifiers.AutomationFocusChangedEvent);
    }

    private void search_GotFocus(object sender, EventArgs e)
    {
        this.RaiseUiaEvent(AutomationElementIdentifiers.AutomationFocusChangedEvent);
    }

    private void search_EnabledChanged(object sender, EventArgs e)
    {
        this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.IsEnabledProperty, !_element.Enabled, _element.Enabled));
    }

    private void search_BoundsChanged(object sender, C1.Win.Util.BoundsChangedEventArgs e)
    {
        // Maps the new bounds through the parent to screen coordinates, so it depends on SetParent
        // having been called.
        this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(AutomationElementIdentifiers.BoundingRectangleProperty, e.OldValue.ToDouble(), _columnPicker.ToScreenRectangle(e.NewValue).ToDouble()));
    }

    private void search_TextChanged(object sender, EventArgs e)
    {
        this.RaiseUiaEvent(System.Windows.Automation.TextPatternIdentifiers.TextChangedEvent);
    }

    private void search_TextSelectionChanged(object sender, EventArgs e)
    {
        this.RaiseUiaEvent(System.Windows.Automation.TextPatternIdentifiers.TextSelectionChangedEvent);
    }

    /// <summary>
    /// Called from AccessibilityProvider.Disconnect before the search box's provider reference is
    /// cleared.
    /// </summary>
    internal void Detach()
    {
        _element.TextSelectionChanged -= search_TextSelectionChanged;
        _element.SearchTextChanged -= search_TextChanged;
        _element.BoundsChanged -= search_BoundsChanged;
        _element.EnabledChanged -= search_EnabledChanged;
        _element.GotFocus -= search_GotFocus;
        _element.TextBox.LostFocus -= search_LostFocus;
    }

    /// <summary>
    /// Called by the root when it binds this provider. It enables sibling navigation and
    /// screen-space bounds.
    /// </summary>
    internal void SetParent(AccessibilityProvider provider)
    {
        _columnPicker = provider;
    }

    public IRawElementProviderSimple[] GetEmbeddedFragmentRoots() => null;

    public object GetPatternProvider(int patternId)
    {
        if (patternId == ValuePatternIdentifiers.Pattern.Id)
        {
            return this;
        }
        return null;
    }

    /// <summary>
    /// Returns fixed values except BoundingRectangle, which is computed on each call. Unlisted
    /// properties return null.
    /// </summary>
    public object GetPropertyValue(int propertyId)
    {
        if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
        {
            return "SearchBox";
        }
        if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
        {
            return ControlType.Edit.Id;
        }
        if (propertyId == AutomationElementIdentifiers.IsContentElementProperty.Id)
        {
            return true;
        }
        if (propertyId == AutomationElementIdentifiers.IsControlElementProperty.Id)
        {
            return true;
        }
        if (propertyId == AutomationElementIdentifiers.BoundingRectangleProperty.Id)
        {
            return BoundingRectangle;
        }
        if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
        {
            return true;
        }
        if (propertyId == AutomationElementIdentifiers.IsPasswordProperty.Id)
        {
            return false;
        }
        return null;
    }

    /// <summary>
    /// Returns the same fixed identifier on every call; the root reports it in its ChildAdded
    /// event.
    /// </summary>
    public int[] GetRuntimeId() => new int[] { 3, 0 };

    public IRawElementProviderFragment Navigate(NavigateDirection direction)
    {
        switch (direction)
        {
            case NavigateDirection.Parent:
                return FragmentRoot;
            case NavigateDirection.PreviousSibling:
                // Sibling lookups return null until a parent root has been set.
                return _columnPicker?.GetPreviousSibling(this);
            case NavigateDirection.NextSibling:
                return _columnPicker?.GetNextSibling(this);
            default:
                return null;
        }
    }

    public void SetFocus()
    {
        _element.Focus();
    }

    /// <summary>
    /// The new value in the event is re-read from the element rather than taken from the argument.
    /// </summary>
    public void SetValue(string value)
    {
        string oldValue = _element.Text;
        _element.Text = value;
        this.RaiseUiaEvent(new AutomationPropertyChangedEventArgs(ValuePatternIdentifiers.ValueProperty, oldValue, _element.Text));
    }
}
