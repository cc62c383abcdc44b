using C1.Framework;
using System;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

/// <summary>
/// Represents a TextBox element which can be hosted in a C1FlexGrid.
/// </summary>
internal class SearchTextBox : TextBoxElement
{

    private class UiaTextBox : TextBoxWithTabHandling
    {
        private const int WM_GETOBJECT = 0x003D;

        SearchTextBox _owner;

        internal UiaTextBox(SearchTextBox owner)
        {
            _owner = owner;
        }

        protected override void Select(bool directed, bool forward)
        {
            base.Select(directed, forward);
            // Raised after the base select so listeners see the new selection state.
            _owner.TextSelectionChanged?.Invoke(_owner, EventArgs.Empty);
        }

        #region ** Native apis

        /// <summary>
        /// Uiautomation related events.
        /// </summary>
        /// <param name="m">Message.</param>
        protected override void WndProc(ref Message m)
        {
            // Only the root-object request from UI Automation is answered here; every other
            // message, and all of them at design time, goes to the normal handler.
            if (m.Msg == WM_GETOBJECT && m.LParam == (IntPtr)AutomationInteropProvider.RootObjectId
                && !DesignMode)
            {
                // The provider is made lazily on the first request and then reused, so
                // UiaProviderCreated fires at most once per outer element.
                if (_owner.provider == null)
                {
                    _owner.provider = new SearchTextBoxProvider(_owner);
                    _owner.UiaProviderCreated?.Invoke(_owner, EventArgs.Empty);
                }
                m.Result = AutomationInteropProvider.ReturnRawElementProvider(Handle, m.WParam, m.LParam, _owner.provider);
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        #endregion
    }

    /// <summary>
    /// Gets or sets the UI Automation provider of the inner text box.
    /// </summary>
    internal SearchTextBoxProvider provider;

    internal event System.EventHandler SearchTextChanged;

    internal event System.EventHandler UiaProviderCreated;

    internal event System.EventHandler TextSelectionChanged;

    protected override TextBox CreateTextBoxControl()
    {
        return new UiaTextBox(this);
    }

    /// <summary>
    /// Called when text of the TextBox is changed.
    /// </summary>
    /// <param name="args">EventArgs.</param>
    public override void OnTextChanged(EventArgs args)
    {
        base.OnTextChanged(args);
        SearchTextChanged?.Invoke(this, args);
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Forms.Control.GotFocus"></see> event.
    /// </summary>
    /// <param name="args">EventArgs.</param>
    public override void OnGotFocus(EventArgs args)
    {
        base.OnGotFocus(args);
        // Focus on the element is passed on to the hosted text box so keyboard input reaches it;
        // the handle check avoids forcing handle creation.
        if (Control.IsHandleCreated && !Control.Focused)
        {
            Control?.Focus();
        }
    }
}
