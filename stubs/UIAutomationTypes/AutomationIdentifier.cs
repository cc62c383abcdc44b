// Stand-in for the framework's UIAutomationTypes assembly (Mono has none): the identifier classes
// through which UI Automation names properties, events, patterns and control types. Each carries
// the numeric id that UI Automation gives it, which providers compare against the ids they are asked for.
namespace System.Windows.Automation
{
    /// <summary>
    /// Base of the UI Automation identifiers: a numeric id.
    /// </summary>
    public class AutomationIdentifier
    {
        internal AutomationIdentifier(int id)
        {
            Id = id;
        }

        /// <summary>
        /// Gets the numeric identifier that UI Automation uses for this item.
        /// </summary>
        public int Id { get; }
    }

    /// <summary>
    /// Identifies a property of an automation element.
    /// </summary>
    public sealed class AutomationProperty : AutomationIdentifier
    {
        internal AutomationProperty(int id) : base(id) { }
    }

    /// <summary>
    /// Identifies a UI Automation event.
    /// </summary>
    public sealed class AutomationEvent : AutomationIdentifier
    {
        internal AutomationEvent(int id) : base(id) { }
    }

    /// <summary>
    /// Identifies a control pattern.
    /// </summary>
    public sealed class AutomationPattern : AutomationIdentifier
    {
        internal AutomationPattern(int id) : base(id) { }
    }

    /// <summary>
    /// Identifies the type of a control.
    /// </summary>
    public sealed class ControlType : AutomationIdentifier
    {
        private ControlType(int id) : base(id) { }

        /// <summary>Identifies a check box control.</summary>
        public static readonly ControlType CheckBox = new ControlType(50002);
        /// <summary>Identifies an edit control.</summary>
        public static readonly ControlType Edit = new ControlType(50004);
        /// <summary>Identifies a list item control.</summary>
        public static readonly ControlType ListItem = new ControlType(50007);
        /// <summary>Identifies a custom control.</summary>
        public static readonly ControlType Custom = new ControlType(50025);
        /// <summary>Identifies a group control.</summary>
        public static readonly ControlType Group = new ControlType(50026);
        /// <summary>Identifies a data item control (an item of a table or grid).</summary>
        public static readonly ControlType DataItem = new ControlType(50029);
        /// <summary>Identifies a header item control (a row or column header).</summary>
        public static readonly ControlType HeaderItem = new ControlType(50035);
        /// <summary>Identifies a table control.</summary>
        public static readonly ControlType Table = new ControlType(50036);
    }
}
