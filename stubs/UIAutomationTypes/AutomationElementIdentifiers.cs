// Stand-in for the framework's UIAutomationTypes assembly (Mono has none): the identifiers of the
// properties and events that every automation element has, with UI Automation's numeric ids.
namespace System.Windows.Automation
{
    /// <summary>
    /// Identifiers of the properties and events common to all automation elements.
    /// </summary>
    public static class AutomationElementIdentifiers
    {
        /// <summary>Identifies the bounding rectangle property.</summary>
        public static readonly AutomationProperty BoundingRectangleProperty = new AutomationProperty(30001);
        /// <summary>Identifies the control type property.</summary>
        public static readonly AutomationProperty ControlTypeProperty = new AutomationProperty(30003);
        /// <summary>Identifies the name property.</summary>
        public static readonly AutomationProperty NameProperty = new AutomationProperty(30005);
        /// <summary>Identifies the property that tells whether the element has keyboard focus.</summary>
        public static readonly AutomationProperty HasKeyboardFocusProperty = new AutomationProperty(30008);
        /// <summary>Identifies the property that tells whether the element can take keyboard focus.</summary>
        public static readonly AutomationProperty IsKeyboardFocusableProperty = new AutomationProperty(30009);
        /// <summary>Identifies the enabled property.</summary>
        public static readonly AutomationProperty IsEnabledProperty = new AutomationProperty(30010);
        /// <summary>Identifies the class name property.</summary>
        public static readonly AutomationProperty ClassNameProperty = new AutomationProperty(30012);
        /// <summary>Identifies the clickable point property.</summary>
        public static readonly AutomationProperty ClickablePointProperty = new AutomationProperty(30014);
        /// <summary>Identifies the property that tells whether the element is a control element.</summary>
        public static readonly AutomationProperty IsControlElementProperty = new AutomationProperty(30016);
        /// <summary>Identifies the property that tells whether the element is a content element.</summary>
        public static readonly AutomationProperty IsContentElementProperty = new AutomationProperty(30017);
        /// <summary>Identifies the property that tells whether the element holds protected content.</summary>
        public static readonly AutomationProperty IsPasswordProperty = new AutomationProperty(30019);
        /// <summary>Identifies the native window handle property.</summary>
        public static readonly AutomationProperty NativeWindowHandleProperty = new AutomationProperty(30020);
        /// <summary>Identifies the item type property.</summary>
        public static readonly AutomationProperty ItemTypeProperty = new AutomationProperty(30021);
        /// <summary>Identifies the property that tells whether the element is off screen.</summary>
        public static readonly AutomationProperty IsOffscreenProperty = new AutomationProperty(30022);
        /// <summary>Identifies the property that tells whether the Grid pattern is available.</summary>
        public static readonly AutomationProperty IsGridPatternAvailableProperty = new AutomationProperty(30030);
        /// <summary>Identifies the property that tells whether the Selection pattern is available.</summary>
        public static readonly AutomationProperty IsSelectionPatternAvailableProperty = new AutomationProperty(30037);
        /// <summary>Identifies the property that tells whether the Table pattern is available.</summary>
        public static readonly AutomationProperty IsTablePatternAvailableProperty = new AutomationProperty(30038);
        /// <summary>Identifies the property that tells whether the Toggle pattern is available.</summary>
        public static readonly AutomationProperty IsTogglePatternAvailableProperty = new AutomationProperty(30041);

        /// <summary>Identifies the event raised when the structure of the element tree changes.</summary>
        public static readonly AutomationEvent StructureChangedEvent = new AutomationEvent(20002);
        /// <summary>Identifies the event raised when a property value changes.</summary>
        public static readonly AutomationEvent AutomationPropertyChangedEvent = new AutomationEvent(20004);
        /// <summary>Identifies the event raised when the focus changes.</summary>
        public static readonly AutomationEvent AutomationFocusChangedEvent = new AutomationEvent(20005);
    }
}
