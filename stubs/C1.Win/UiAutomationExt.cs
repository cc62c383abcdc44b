// Stand-in for the maker's shared accessibility library (namespace C1.Win.Accessibility): raises
// UI Automation events for a provider, and only while a UI Automation client listens, and turns
// rectangles into the shapes UI Automation takes. It needs the UI Automation assemblies (stand-ins
// in stubs/UIAutomationProvider and stubs/UIAutomationTypes).
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;

namespace C1.Win.Accessibility
{
	/// <summary>
	/// Helpers for raising UI Automation events and converting rectangles for UI Automation.
	/// </summary>
	public static class UiAutomationExt
	{
		/// <summary>
		/// Raises an automation event for a provider when a client listens.
		/// </summary>
		/// <param name="provider">The element the event is about.</param>
		/// <param name="eventId">The event.</param>
		/// <param name="args">The event's arguments, or null for plain arguments of the event.</param>
		public static void RaiseUiaEvent(this IRawElementProviderSimple provider, AutomationEvent eventId, AutomationEventArgs args = null)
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
		public static void RaiseUiaEvent(this IRawElementProviderSimple provider, AutomationPropertyChangedEventArgs args)
		{
			if (provider == null || !AutomationInteropProvider.ClientsAreListening)
				return;
			AutomationInteropProvider.RaiseAutomationPropertyChangedEvent(provider, args);
		}

		/// <summary>
		/// Raises a structure-changed event (a child added, removed, ...) for a provider when a client listens.
		/// </summary>
		/// <param name="provider">The element whose children changed.</param>
		/// <param name="args">The kind of change and the runtime id of the element it is about.</param>
		public static void RaiseUiaEvent(this IRawElementProviderSimple provider, StructureChangedEventArgs args)
		{
			if (provider == null || !AutomationInteropProvider.ClientsAreListening)
				return;
			AutomationInteropProvider.RaiseStructureChangedEvent(provider, args);
		}

		/// <summary>
		/// Converts a rectangle to the <see cref="Rect"/> that UI Automation providers report as bounds.
		/// </summary>
		/// <param name="rect">The rectangle, in screen coordinates.</param>
		/// <returns>The same rectangle, or <see cref="Rect.Empty"/> for an empty one.</returns>
		public static Rect ToRect(this System.Drawing.Rectangle rect)
		{
			if (rect.IsEmpty)
				return Rect.Empty;
			return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
		}

		/// <summary>
		/// Converts a rectangle to the value UI Automation gives a bounding-rectangle property:
		/// an array of left, top, width and height.
		/// </summary>
		/// <param name="rect">The rectangle, in screen coordinates.</param>
		/// <returns>The four numbers left, top, width, height.</returns>
		public static double[] ToDouble(this System.Drawing.Rectangle rect)
		{
			return new double[] { rect.X, rect.Y, rect.Width, rect.Height };
		}
	}
}
