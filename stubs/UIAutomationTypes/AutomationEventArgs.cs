// Stand-in for the framework's UIAutomationTypes assembly (Mono has none): the arguments of the
// events that providers raise, and the exception a disabled element throws.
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
            EventId = eventId;
        }

        /// <summary>
        /// Gets the event these arguments belong to.
        /// </summary>
        public AutomationEvent EventId { get; }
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
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>Gets the property that changed.</summary>
        public AutomationProperty Property { get; }

        /// <summary>Gets the value before the change.</summary>
        public object OldValue { get; }

        /// <summary>Gets the value after the change.</summary>
        public object NewValue { get; }
    }

    /// <summary>
    /// Arguments of the event raised when the element tree changes.
    /// </summary>
    public sealed class StructureChangedEventArgs : AutomationEventArgs
    {
        private readonly int[] _runtimeId;

        /// <summary>
        /// Creates the arguments for a change of kind <paramref name="structureChangeType"/> of the element whose runtime id is <paramref name="runtimeId"/>.
        /// </summary>
        public StructureChangedEventArgs(StructureChangeType structureChangeType, int[] runtimeId)
            : base(AutomationElementIdentifiers.StructureChangedEvent)
        {
            StructureChangeType = structureChangeType;
            _runtimeId = runtimeId;
        }

        /// <summary>Gets the kind of change.</summary>
        public StructureChangeType StructureChangeType { get; }

        /// <summary>Gets the runtime id of the element whose structure changed.</summary>
        public int[] GetRuntimeId()
        {
            return _runtimeId;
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
