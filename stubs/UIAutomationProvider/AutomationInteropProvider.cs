// Stand-in for the framework's UIAutomationProvider assembly (Mono has none): the static helper
// through which providers reach UI Automation. No UI Automation client exists on this platform, so
// none is ever listening, events reach no one, and a window's provider is handed to no client.
using System.Windows.Automation;

namespace System.Windows.Automation.Provider
{
    /// <summary>
    /// Links providers to UI Automation: host providers, WM_GETOBJECT answers and events.
    /// </summary>
    public static class AutomationInteropProvider
    {
        /// <summary>
        /// The object id that UI Automation sends in the LParam of WM_GETOBJECT when it asks a window for its provider.
        /// </summary>
        public const int RootObjectId = -25;

        /// <summary>
        /// Gets whether any UI Automation client listens for events. Always false here: the platform has no client.
        /// </summary>
        public static bool ClientsAreListening => false;

        /// <summary>
        /// Gets the provider of the window <paramref name="hwnd"/>, which UI Automation uses as host of a fragment root.
        /// </summary>
        public static IRawElementProviderSimple HostProviderFromHandle(IntPtr hwnd)
        {
            return new WindowHostProvider(hwnd);
        }

        /// <summary>
        /// Answers a WM_GETOBJECT request of the window <paramref name="hwnd"/> with the provider <paramref name="el"/>.
        /// With no client to hand the provider to, the answer is zero, the result of a request that was not served.
        /// </summary>
        public static IntPtr ReturnRawElementProvider(IntPtr hwnd, IntPtr wParam, IntPtr lParam, IRawElementProviderSimple el)
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// Raises the event <paramref name="eventId"/> for <paramref name="provider"/>. Reaches no one while no client listens.
        /// </summary>
        public static void RaiseAutomationEvent(AutomationEvent eventId, IRawElementProviderSimple provider, AutomationEventArgs e)
        {
            // No client on this platform: nothing to deliver to.
        }

        /// <summary>
        /// Raises a property-changed event for <paramref name="element"/>. Reaches no one while no client listens.
        /// </summary>
        public static void RaiseAutomationPropertyChangedEvent(IRawElementProviderSimple element, AutomationPropertyChangedEventArgs e)
        {
            // No client on this platform: nothing to deliver to.
        }

        /// <summary>
        /// Raises a structure-changed event for <paramref name="provider"/>. Reaches no one while no client listens.
        /// </summary>
        public static void RaiseStructureChangedEvent(IRawElementProviderSimple provider, StructureChangedEventArgs e)
        {
            // No client on this platform: nothing to deliver to.
        }

        /// <summary>
        /// Provider of a window as host of a fragment root: it tells the window's handle.
        /// </summary>
        private sealed class WindowHostProvider : IRawElementProviderSimple
        {
            private readonly IntPtr _hwnd;

            internal WindowHostProvider(IntPtr hwnd)
            {
                _hwnd = hwnd;
            }

            public ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider;

            public object GetPatternProvider(int patternId) => null;

            public object GetPropertyValue(int propertyId)
            {
                if (propertyId == AutomationElementIdentifiers.NativeWindowHandleProperty.Id)
                    return _hwnd.ToInt32();
                return null;
            }

            public IRawElementProviderSimple HostRawElementProvider => null;
        }
    }
}
