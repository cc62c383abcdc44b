// Stand-in for the framework's UIAutomationTypes assembly (Mono has none): the identifiers of the
// control patterns, and of the pattern properties and events the providers use, with UI
// Automation's numeric ids.
namespace System.Windows.Automation
{
    /// <summary>Identifiers of the Invoke pattern.</summary>
    public static class InvokePatternIdentifiers
    {
        /// <summary>Identifies the pattern.</summary>
        public static readonly AutomationPattern Pattern = new AutomationPattern(10000);
    }

    /// <summary>Identifiers of the Selection pattern.</summary>
    public static class SelectionPatternIdentifiers
    {
        /// <summary>Identifies the pattern.</summary>
        public static readonly AutomationPattern Pattern = new AutomationPattern(10001);
        /// <summary>Identifies the property that tells whether several items can be selected at once.</summary>
        public static readonly AutomationProperty CanSelectMultipleProperty = new AutomationProperty(30060);
        /// <summary>Identifies the property that tells whether at least one item must stay selected.</summary>
        public static readonly AutomationProperty IsSelectionRequiredProperty = new AutomationProperty(30061);
    }

    /// <summary>Identifiers of the Value pattern.</summary>
    public static class ValuePatternIdentifiers
    {
        /// <summary>Identifies the pattern.</summary>
        public static readonly AutomationPattern Pattern = new AutomationPattern(10002);
        /// <summary>Identifies the value property.</summary>
        public static readonly AutomationProperty ValueProperty = new AutomationProperty(30045);
    }

    /// <summary>Identifiers of the Scroll pattern.</summary>
    public static class ScrollPatternIdentifiers
    {
        /// <summary>Identifies the pattern.</summary>
        public static readonly AutomationPattern Pattern = new AutomationPattern(10004);
    }

    /// <summary>Identifiers of the Grid pattern.</summary>
    public static class GridPatternIdentifiers
    {
        /// <summary>Identifies the pattern.</summary>
        public static readonly AutomationPattern Pattern = new AutomationPattern(10006);
    }

    /// <summary>Identifiers of the GridItem pattern.</summary>
    public static class GridItemPatternIdentifiers
    {
        /// <summary>Identifies the pattern.</summary>
        public static readonly AutomationPattern Pattern = new AutomationPattern(10007);
    }

    /// <summary>Identifiers of the SelectionItem pattern.</summary>
    public static class SelectionItemPatternIdentifiers
    {
        /// <summary>Identifies the pattern.</summary>
        public static readonly AutomationPattern Pattern = new AutomationPattern(10010);
        /// <summary>Identifies the event raised when an item is added to the selection.</summary>
        public static readonly AutomationEvent ElementAddedToSelectionEvent = new AutomationEvent(20010);
        /// <summary>Identifies the event raised when an item is removed from the selection.</summary>
        public static readonly AutomationEvent ElementRemovedFromSelectionEvent = new AutomationEvent(20011);
        /// <summary>Identifies the event raised when an item becomes the only selected item.</summary>
        public static readonly AutomationEvent ElementSelectedEvent = new AutomationEvent(20012);
    }

    /// <summary>Identifiers of the Table pattern.</summary>
    public static class TablePatternIdentifiers
    {
        /// <summary>Identifies the pattern.</summary>
        public static readonly AutomationPattern Pattern = new AutomationPattern(10012);
    }

    /// <summary>Identifiers of the TableItem pattern.</summary>
    public static class TableItemPatternIdentifiers
    {
        /// <summary>Identifies the pattern.</summary>
        public static readonly AutomationPattern Pattern = new AutomationPattern(10013);
    }

    /// <summary>Identifiers of the Text pattern's events.</summary>
    public static class TextPatternIdentifiers
    {
        /// <summary>Identifies the event raised when the text selection changes.</summary>
        public static readonly AutomationEvent TextSelectionChangedEvent = new AutomationEvent(20014);
        /// <summary>Identifies the event raised when the text changes.</summary>
        public static readonly AutomationEvent TextChangedEvent = new AutomationEvent(20015);
    }

    /// <summary>Identifiers of the Toggle pattern.</summary>
    public static class TogglePatternIdentifiers
    {
        /// <summary>Identifies the pattern.</summary>
        public static readonly AutomationPattern Pattern = new AutomationPattern(10015);
    }

    /// <summary>Identifiers of the ScrollItem pattern.</summary>
    public static class ScrollItemPatternIdentifiers
    {
        /// <summary>Identifies the pattern.</summary>
        public static readonly AutomationPattern Pattern = new AutomationPattern(10017);
    }
}
