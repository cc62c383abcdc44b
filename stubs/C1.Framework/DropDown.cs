// Stand-in for the maker's element UI library (C1.Framework): the drop-down form that an owner
// opens under an anchor of its host control, and the interfaces between the two.
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.Themes;

namespace C1.Framework
{
    /// <summary>How a drop-down form lines up with its anchor.</summary>
    public enum DropDownAlignment
    {
        /// <summary>The form's left edge (its right edge under right-to-left) lines up with the anchor's.</summary>
        Left,
    }

    /// <summary>A form that drops down from an owner.</summary>
    public interface IDropDownForm
    {
        /// <summary>Shows the form under the owner's anchor.</summary>
        void OpenForm();
    }

    /// <summary>The owner of a drop-down form: it knows where the form drops down from and hears when it opens and closes.</summary>
    public interface IDropDownOwner
    {
        /// <summary>Gets the control the drop-down belongs to.</summary>
        Control HostControl { get; }

        /// <summary>Gets the gap between the anchor and the form, in pixels.</summary>
        int GapHeight { get; }

        /// <summary>Gets whether the form lines up from right to left.</summary>
        bool IsRightToLeft { get; }

        /// <summary>Gets or sets whether the drop-down is being closed.</summary>
        bool IsClosing { get; set; }

        /// <summary>Gets the control that gets the focus back when the form closes.</summary>
        Control GetFocusableControl();

        /// <summary>Called when the user confirms the drop-down with Enter.</summary>
        void OnPostChanges(Element e);

        /// <summary>Called after the form has opened.</summary>
        void HandleDropDownOpened();

        /// <summary>Called after the form has closed.</summary>
        void HandleDropDownClosed();
    }

    /// <summary>
    /// A borderless form that opens under its owner's anchor (<see cref="GetOwnerBounds"/>), with
    /// the size of its content (<see cref="GetContentSize"/>), and closes on Escape, on Enter (which
    /// also posts the changes, unless <see cref="NoPostOnEnter"/>) and when another window is activated.
    /// </summary>
    public abstract class DropDownFormBase : Form, IDropDownForm
    {
        private readonly IDropDownOwner _owner;
        private bool _closing;

        /// <summary>Initializes a drop-down form of <paramref name="owner"/>.</summary>
        protected DropDownFormBase(IDropDownOwner owner)
        {
            _owner = owner;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
        }

        /// <summary>Gets or sets whether Enter only closes the form, without posting the changes to the owner.</summary>
        public bool NoPostOnEnter { get; set; }

        /// <summary>Gets or sets whether the form takes the focus when it opens.</summary>
        public bool Focusable { get; set; }

        /// <summary>Returns the client size the form opens with; by default its current one.</summary>
        protected virtual Size GetContentSize()
        {
            return ClientSize;
        }

        /// <summary>Returns the anchor, in the client coordinates of the owner's host control; by default its whole client area.</summary>
        protected virtual Rectangle GetOwnerBounds()
        {
            return _owner.HostControl.ClientRectangle;
        }

        /// <summary>Applies a theme style to the form.</summary>
        public abstract void ApplyStyle(BaseStyle style, int resid);

        /// <summary>
        /// Shows the form below the anchor (above it when there is no room below), lined up with the
        /// anchor's left edge (right edge under right-to-left), kept on the screen.
        /// </summary>
        public void OpenForm()
        {
            Control host = _owner.HostControl;
            Size size = GetContentSize();
            if (!size.IsEmpty)
            {
                ClientSize = size;
            }
            Rectangle anchor = host.RectangleToScreen(GetOwnerBounds());
            Rectangle screen = Screen.FromRectangle(anchor).WorkingArea;
            int x = _owner.IsRightToLeft ? anchor.Right - Width : anchor.Left;
            int y = anchor.Bottom + _owner.GapHeight;
            if (y + Height > screen.Bottom && anchor.Top - _owner.GapHeight - Height >= screen.Top)
            {
                y = anchor.Top - _owner.GapHeight - Height;
            }
            x = Math.Max(screen.Left, Math.Min(x, screen.Right - Width));
            Location = new Point(x, y);
            _closing = false;
            Form hostForm = host.FindForm();
            if (hostForm != null && hostForm != this)
            {
                Owner = hostForm;
            }
            Show();
            if (Focusable)
            {
                Activate();
            }
            _owner.HandleDropDownOpened();
        }

        /// <summary>Hides the form, gives the focus back to the owner and tells the owner the form has closed.</summary>
        protected void CloseDropDown()
        {
            if (_closing)
            {
                return;
            }
            _closing = true;
            _owner.IsClosing = true;
            try
            {
                Hide();
                _owner.GetFocusableControl()?.Focus();
                _owner.HandleDropDownClosed();
            }
            finally
            {
                _owner.IsClosing = false;
            }
        }

        /// <inheritdoc/>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                CloseDropDown();
                return true;
            }
            if (keyData == Keys.Enter)
            {
                if (!NoPostOnEnter)
                {
                    Control active = ActiveControl;
                    while (active != null && !(active is XView))
                    {
                        active = active.Parent;
                    }
                    _owner.OnPostChanges((active as XView)?.FocusedElement);
                    CloseDropDown();
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <inheritdoc/>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            if (Visible && !_closing && IsHandleCreated)
            {
                // Closing is posted, so that the activation of the other window finishes first.
                BeginInvoke(new MethodInvoker(CloseDropDown));
            }
        }
    }
}
