using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Keys and mouse as a user gives them: the window messages go to the focused control (keys) or
    /// the control under the pointer (mouse) through the path Mono's message loop takes
    /// (PreProcessControlMessage, then WndProc), while the X11 driver's keyboard and button state
    /// says which modifiers and buttons are held, so Control.ModifierKeys and Control.MouseButtons
    /// answer as they would for real input.
    /// </summary>
    internal static class UserInput
    {
        const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_CHAR = 0x102;
        const int WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202, WM_LBUTTONDBLCLK = 0x203, WM_MOUSEWHEEL = 0x20A;
        const int MK_LBUTTON = 1, WM_NCLBUTTONDOWN = 0xA1, WM_NCLBUTTONUP = 0xA2, WM_NCLBUTTONDBLCLK = 0xA3;

        static readonly Type X11 = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
        static readonly MethodInfo WndProcMethod = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

        static byte[] KeyStates
        {
            get
            {
                object keyboard = X11.GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                return (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
            }
        }

        static void SetMouseState(MouseButtons buttons)
        {
            X11.GetField("MouseState", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, buttons);
        }

        /// <summary>The control that has the keyboard focus within <paramref name="root"/>.</summary>
        public static Control Focused(Control root)
        {
            if (root.Focused)
                return root;
            foreach (Control child in root.Controls)
                if (child.ContainsFocus)
                    return Focused(child);
            return root;
        }

        static void Send(Control target, int msg, IntPtr wParam, IntPtr lParam)
        {
            // a key that closed its window (Escape on a drop-down) leaves no one for the rest of the keystroke
            if (target.IsDisposed)
                return;
            var m = Message.Create(target.Handle, msg, wParam, lParam);
            if (msg >= WM_KEYDOWN && msg <= WM_CHAR && target.PreProcessControlMessage(ref m) == PreProcessControlState.MessageProcessed)
                return;
            try
            {
                WndProcMethod.Invoke(target, new object[] { m });
            }
            catch (TargetInvocationException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        /// <summary>
        /// Presses and releases a key (with the modifiers in <paramref name="keyData"/> held) on the
        /// control that has the focus within <paramref name="root"/>; keys that type a character
        /// (letters, digits, Enter, Escape, Space, Tab) send it too.
        /// </summary>
        public static void Press(Control root, Keys keyData, char? typed = null)
        {
            byte[] states = KeyStates;
            Keys mods = keyData & Keys.Modifiers;
            states[0x10] = (byte)((mods & Keys.Shift) != 0 ? 0x80 : 0);
            states[0x11] = (byte)((mods & Keys.Control) != 0 ? 0x80 : 0);
            states[0x12] = (byte)((mods & Keys.Alt) != 0 ? 0x80 : 0);
            try
            {
                Keys key = keyData & Keys.KeyCode;
                // the character goes where the key went down (as the message loop translates it),
                // the key's release to whatever has the focus then
                Control target = Focused(root);
                Send(target, WM_KEYDOWN, (IntPtr)(int)key, IntPtr.Zero);
                TestHost.Pump();
                char? ch = typed ?? CharOf(key, mods);
                if (ch.HasValue)
                {
                    Send(target, WM_CHAR, (IntPtr)ch.Value, IntPtr.Zero);
                    TestHost.Pump();
                }
                Send(Focused(root), WM_KEYUP, (IntPtr)(int)key, IntPtr.Zero);
                TestHost.Pump();
            }
            finally
            {
                states[0x10] = states[0x11] = states[0x12] = 0;
            }
        }

        /// <summary>Types text into the focused control, one key per character.</summary>
        public static void Type(Control root, string text)
        {
            foreach (char c in text)
            {
                Keys key = char.IsLetter(c) ? (Keys)char.ToUpperInvariant(c) : char.IsDigit(c) ? Keys.D0 + (c - '0') : Keys.None;
                if (key == Keys.None)
                    Send(Focused(root), WM_CHAR, (IntPtr)c, IntPtr.Zero);
                else
                    Press(root, key | (char.IsUpper(c) ? Keys.Shift : Keys.None), c);
            }
            TestHost.Pump();
        }

        static char? CharOf(Keys key, Keys mods)
        {
            if ((mods & (Keys.Control | Keys.Alt)) != 0)
                return null;
            switch (key)
            {
                case Keys.Enter: return '\r';
                case Keys.Escape: return (char)27;
                case Keys.Space: return ' ';
                case Keys.Tab: return '\t';
                case Keys.Back: return '\b';
            }
            if (key >= Keys.A && key <= Keys.Z)
                return (char)((mods & Keys.Shift) != 0 ? key : key + 32);
            if (key >= Keys.D0 && key <= Keys.D9)
                return (char)('0' + (key - Keys.D0));
            return null;
        }

        static IntPtr Point(Point p)
        {
            return (IntPtr)((p.Y << 16) | (p.X & 0xFFFF));
        }

        /// <summary>Moves the pointer to a point of the control, with the left button held or not.</summary>
        public static void Move(Control c, Point p, bool leftHeld = false)
        {
            SetMouseState(leftHeld ? MouseButtons.Left : MouseButtons.None);
            Send(c, WM_MOUSEMOVE, (IntPtr)(leftHeld ? MK_LBUTTON : 0), Point(p));
            TestHost.Pump();
        }

        /// <summary>Presses the left button at a point of the control (Shift/Ctrl held as given).</summary>
        public static void Down(Control c, Point p, Keys mods = Keys.None)
        {
            Modifiers(mods);
            Move(c, p);
            SetMouseState(MouseButtons.Left);
            Send(c, WM_LBUTTONDOWN, (IntPtr)MK_LBUTTON, Point(p));
            TestHost.Pump();
        }

        /// <summary>Releases the left button at a point of the control.</summary>
        public static void Up(Control c, Point p)
        {
            SetMouseState(MouseButtons.None);
            Send(c, WM_LBUTTONUP, IntPtr.Zero, Point(p));
            TestHost.Pump();
            Modifiers(Keys.None);
        }

        /// <summary>Clicks the left button at a point of the control.</summary>
        public static void Click(Control c, Point p, Keys mods = Keys.None)
        {
            Down(c, p, mods);
            Up(c, p);
        }

        /// <summary>Presses at one point, drags to another and releases there.</summary>
        public static void Drag(Control c, Point from, Point to)
        {
            Down(c, from);
            Move(c, new Point((from.X + to.X) / 2, (from.Y + to.Y) / 2), true);
            Move(c, to, true);
            Up(c, to);
        }

        /// <summary>
        /// Presses the left button on the control's frame (its non-client area: the scroll bars), at
        /// a point given in client coordinates; <see cref="Up"/> releases it.
        /// </summary>
        public static void NcDown(Control c, Point p)
        {
            Point screen = c.PointToScreen(p);
            SetMouseState(MouseButtons.Left);
            Send(c, WM_NCLBUTTONDOWN, IntPtr.Zero, Point(screen));
            TestHost.Pump();
        }

        /// <summary>
        /// Clicks twice quickly on the control's frame, at a point given in client coordinates, as
        /// Mono's X11 driver sends it: press, release, then the second press as a double click.
        /// </summary>
        public static void NcDoubleClick(Control c, Point p)
        {
            Point screen = c.PointToScreen(p);
            foreach (int msg in new[] { WM_NCLBUTTONDOWN, WM_NCLBUTTONUP, WM_NCLBUTTONDBLCLK, WM_NCLBUTTONUP })
            {
                SetMouseState(msg == WM_NCLBUTTONUP ? MouseButtons.None : MouseButtons.Left);
                Send(c, msg, IntPtr.Zero, Point(screen));
                TestHost.Pump();
            }
        }

        /// <summary>Turns the wheel by whole notches (positive: away from the user, up), Shift/Ctrl held as given.</summary>
        public static void Wheel(Control c, Point p, int notches, Keys mods = Keys.None)
        {
            Point screen = c.PointToScreen(p);
            Modifiers(mods);
            Send(c, WM_MOUSEWHEEL, (IntPtr)((notches * 120) << 16), Point(screen));
            TestHost.Pump();
            Modifiers(Keys.None);
        }

        static void Modifiers(Keys mods)
        {
            byte[] states = KeyStates;
            states[0x10] = (byte)((mods & Keys.Shift) != 0 ? 0x80 : 0);
            states[0x11] = (byte)((mods & Keys.Control) != 0 ? 0x80 : 0);
        }
    }
}
