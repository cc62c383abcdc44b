// Stand-in for the framework's UIAutomationProvider assembly (Mono has none): the interfaces that
// UI Automation providers implement, and the enumerations they take.
using System.Windows.Automation;

namespace System.Windows.Automation.Provider
{
    /// <summary>Characteristics of a provider.</summary>
    [Flags]
    public enum ProviderOptions
    {
        /// <summary>The provider is a server-side provider.</summary>
        ServerSideProvider = 0x2,
        /// <summary>Calls reach the provider on the thread of its window.</summary>
        UseComThreading = 0x20,
    }

    /// <summary>Direction of navigation in the element tree.</summary>
    public enum NavigateDirection
    {
        /// <summary>The parent element.</summary>
        Parent = 0,
        /// <summary>The next sibling.</summary>
        NextSibling = 1,
        /// <summary>The previous sibling.</summary>
        PreviousSibling = 2,
        /// <summary>The first child.</summary>
        FirstChild = 3,
        /// <summary>The last child.</summary>
        LastChild = 4,
    }

    /// <summary>Basic provider of an automation element.</summary>
    public interface IRawElementProviderSimple
    {
        /// <summary>Gets the characteristics of the provider.</summary>
        ProviderOptions ProviderOptions { get; }
        /// <summary>Gets the object that supports the pattern <paramref name="patternId"/>, or null.</summary>
        object GetPatternProvider(int patternId);
        /// <summary>Gets the value of the property <paramref name="propertyId"/>, or null to use the default.</summary>
        object GetPropertyValue(int propertyId);
        /// <summary>Gets the provider of the window that hosts this element, or null.</summary>
        IRawElementProviderSimple HostRawElementProvider { get; }
    }

    /// <summary>Provider of an element inside a fragment (a tree of elements within one window).</summary>
    public interface IRawElementProviderFragment : IRawElementProviderSimple
    {
        /// <summary>Gets the element in the given direction, or null.</summary>
        IRawElementProviderFragment Navigate(NavigateDirection direction);
        /// <summary>Gets the runtime id of the element.</summary>
        int[] GetRuntimeId();
        /// <summary>Gets the bounds of the element in screen coordinates.</summary>
        Rect BoundingRectangle { get; }
        /// <summary>Gets the roots of fragments embedded in this element.</summary>
        IRawElementProviderSimple[] GetEmbeddedFragmentRoots();
        /// <summary>Gives the element the focus.</summary>
        void SetFocus();
        /// <summary>Gets the root of the fragment this element belongs to.</summary>
        IRawElementProviderFragmentRoot FragmentRoot { get; }
    }

    /// <summary>Provider of the root element of a fragment.</summary>
    public interface IRawElementProviderFragmentRoot : IRawElementProviderFragment
    {
        /// <summary>Gets the element at the screen point (<paramref name="x"/>, <paramref name="y"/>), or null.</summary>
        IRawElementProviderFragment ElementProviderFromPoint(double x, double y);
        /// <summary>Gets the element that has the focus, or null.</summary>
        IRawElementProviderFragment GetFocus();
    }

    /// <summary>Grid pattern: a container of items addressed by row and column.</summary>
    public interface IGridProvider
    {
        /// <summary>Gets the item at <paramref name="row"/>, <paramref name="column"/>.</summary>
        IRawElementProviderSimple GetItem(int row, int column);
        /// <summary>Gets the number of rows.</summary>
        int RowCount { get; }
        /// <summary>Gets the number of columns.</summary>
        int ColumnCount { get; }
    }

    /// <summary>GridItem pattern: an item of a grid.</summary>
    public interface IGridItemProvider
    {
        /// <summary>Gets the row index of the item.</summary>
        int Row { get; }
        /// <summary>Gets the column index of the item.</summary>
        int Column { get; }
        /// <summary>Gets the number of rows the item spans.</summary>
        int RowSpan { get; }
        /// <summary>Gets the number of columns the item spans.</summary>
        int ColumnSpan { get; }
        /// <summary>Gets the grid that holds the item.</summary>
        IRawElementProviderSimple ContainingGrid { get; }
    }

    /// <summary>Table pattern: a grid with headers.</summary>
    public interface ITableProvider : IGridProvider
    {
        /// <summary>Gets the row header items.</summary>
        IRawElementProviderSimple[] GetRowHeaders();
        /// <summary>Gets the column header items.</summary>
        IRawElementProviderSimple[] GetColumnHeaders();
        /// <summary>Gets the primary direction of traversal.</summary>
        RowOrColumnMajor RowOrColumnMajor { get; }
    }

    /// <summary>TableItem pattern: an item of a table.</summary>
    public interface ITableItemProvider : IGridItemProvider
    {
        /// <summary>Gets the row header items of the item.</summary>
        IRawElementProviderSimple[] GetRowHeaderItems();
        /// <summary>Gets the column header items of the item.</summary>
        IRawElementProviderSimple[] GetColumnHeaderItems();
    }

    /// <summary>Selection pattern: a container of selectable items.</summary>
    public interface ISelectionProvider
    {
        /// <summary>Gets the selected items.</summary>
        IRawElementProviderSimple[] GetSelection();
        /// <summary>Gets whether several items can be selected at once.</summary>
        bool CanSelectMultiple { get; }
        /// <summary>Gets whether at least one item must stay selected.</summary>
        bool IsSelectionRequired { get; }
    }

    /// <summary>SelectionItem pattern: an item that can be selected.</summary>
    public interface ISelectionItemProvider
    {
        /// <summary>Selects this item only.</summary>
        void Select();
        /// <summary>Adds this item to the selection.</summary>
        void AddToSelection();
        /// <summary>Removes this item from the selection.</summary>
        void RemoveFromSelection();
        /// <summary>Gets whether the item is selected.</summary>
        bool IsSelected { get; }
        /// <summary>Gets the container of the selection.</summary>
        IRawElementProviderSimple SelectionContainer { get; }
    }

    /// <summary>Invoke pattern: an element that performs one action.</summary>
    public interface IInvokeProvider
    {
        /// <summary>Performs the action.</summary>
        void Invoke();
    }

    /// <summary>Value pattern: an element with a string value.</summary>
    public interface IValueProvider
    {
        /// <summary>Sets the value.</summary>
        void SetValue(string value);
        /// <summary>Gets the value.</summary>
        string Value { get; }
        /// <summary>Gets whether the value is read-only.</summary>
        bool IsReadOnly { get; }
    }

    /// <summary>Toggle pattern: an element that cycles through states.</summary>
    public interface IToggleProvider
    {
        /// <summary>Moves to the next state.</summary>
        void Toggle();
        /// <summary>Gets the state.</summary>
        ToggleState ToggleState { get; }
    }

    /// <summary>Scroll pattern: a scrollable container.</summary>
    public interface IScrollProvider
    {
        /// <summary>Scrolls by the given amounts.</summary>
        void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount);
        /// <summary>Scrolls to the given percentages.</summary>
        void SetScrollPercent(double horizontalPercent, double verticalPercent);
        /// <summary>Gets the horizontal scroll position as a percentage.</summary>
        double HorizontalScrollPercent { get; }
        /// <summary>Gets the vertical scroll position as a percentage.</summary>
        double VerticalScrollPercent { get; }
        /// <summary>Gets the visible width as a percentage of the whole.</summary>
        double HorizontalViewSize { get; }
        /// <summary>Gets the visible height as a percentage of the whole.</summary>
        double VerticalViewSize { get; }
        /// <summary>Gets whether the container scrolls horizontally.</summary>
        bool HorizontallyScrollable { get; }
        /// <summary>Gets whether the container scrolls vertically.</summary>
        bool VerticallyScrollable { get; }
    }

    /// <summary>ScrollItem pattern: an item that can be scrolled into view.</summary>
    public interface IScrollItemProvider
    {
        /// <summary>Scrolls the container so the item is visible.</summary>
        void ScrollIntoView();
    }
}
