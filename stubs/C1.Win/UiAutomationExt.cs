// Stand-in for the maker's shared accessibility library (namespace C1.Win.Accessibility): raises
// UI Automation events for a provider, and only while a UI Automation client listens. It needs the
// UI Automation assemblies (stand-ins in stubs/UIAutomationProvider and stubs/UIAutomationTypes).
using System.Windows.Automation;
using System.Windows.Automation.Provider;

namespace C1.Win.Accessibility
{
	/// <summary>
	/// Helpers for raising UI Automation events.
	/// </summary>
	public static class UiAutomationExt
	{
		/// <summary>
		/// Raises an automation event for a provider when a client listens.
		/// </summary>
		/// <param name="provider">The element the event is about.</param>
		/// <param name="eventId">The event.</param>
		/// <param name="args">The event's arguments, or null for plain arguments of the event.</param>
		public static void RaiseUiaEvent(IRawElementProviderSimple provider, AutomationEvent eventId, AutomationEventArgs args)
		{
			if (provider == null || !AutomationInteropProvider.ClientsAreListening)
				return;
			AutomationInteropProvider.RaiseAutomationEvent(eventId, provider, args ?? new AutomationEventArgs(eventId));
		}

		/// <summary>
		/// Raises a property-changed event for a provider when a client listens.
		/// </summary>
		/// <param name="provider">The element whose property changed.</param>
		/// <param name="args">The property with its old and new values.</param>
		public static void RaiseUiaEvent(IRawElementProviderSimple provider, AutomationPropertyChangedEventArgs args)
		{
			if (provider == null || !AutomationInteropProvider.ClientsAreListening)
				return;
			AutomationInteropProvider.RaiseAutomationPropertyChangedEvent(provider, args);
		}
	}
}
