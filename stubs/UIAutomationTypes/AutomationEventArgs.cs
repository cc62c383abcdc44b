// Stand-in for the framework's UIAutomationTypes assembly (Mono has none): the arguments of the
// events that providers raise (they keep nothing: with no UI Automation client, no one reads them),
// and the exception a disabled element throws.
namespace System.Windows.Automation
{
    /// <summary>
    /// Arguments of a UI Automation event.
    /// </summary>
    public class AutomationEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments of the event <paramref name="eventId"/>.
        /// </summary>
        public AutomationEventArgs(AutomationEvent eventId)
        {
        }
    }

    /// <summary>
    /// Arguments of the event raised when a property of an element changes.
    /// </summary>
    public sealed class AutomationPropertyChangedEventArgs : AutomationEventArgs
    {
        /// <summary>
        /// Creates the arguments for a change of <paramref name="property"/> from <paramref name="oldValue"/> to <paramref name="newValue"/>.
        /// </summary>
        public AutomationPropertyChangedEventArgs(AutomationProperty property, object oldValue, object newValue)
            : base(AutomationElementIdentifiers.AutomationPropertyChangedEvent)
        {
        }
    }

    /// <summary>
    /// Arguments of the event raised when the element tree changes.
    /// </summary>
    public sealed class StructureChangedEventArgs : AutomationEventArgs
    {
        /// <summary>
        /// Creates the arguments for a change of kind <paramref name="structureChangeType"/> of the element whose runtime id is <paramref name="runtimeId"/>.
        /// </summary>
        public StructureChangedEventArgs(StructureChangeType structureChangeType, int[] runtimeId)
            : base(AutomationElementIdentifiers.StructureChangedEvent)
        {
        }
    }

    /// <summary>
    /// Thrown when a client acts on an element that is not enabled.
    /// </summary>
    public class ElementNotEnabledException : InvalidOperationException
    {
        /// <summary>Creates the exception with the default message.</summary>
        public ElementNotEnabledException() : base("The target element is not enabled.") { }
    }
}
