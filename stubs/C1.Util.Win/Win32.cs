// Stand-in for the maker's Windows helper library (C1.Util.Win): the Win32 constants, structures
// and functions the grid calls. Mono has no user32, gdi32 or uxtheme, so each function does its
// work with managed WinForms and GDI+: messages are handed to the target control's window
// procedure, the state of the standard scroll bars is kept here for each control that sets it,
// and non-client drawing and frame changes go through Mono's own window layer (XplatUI), which
// is what Mono's WinForms itself uses for them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace C1.Util.Win
{
    /// <summary>
    /// Win32 constants, structures and functions, done with managed WinForms and GDI+.
    /// </summary>
    public static class Win32
    {
        #region constants

        public const int WM_PAINT = 0x000F;
        public const int WM_THEMECHANGED = 0x031A;
        public const int WM_NCCALCSIZE = 0x0083;
        public const int WM_NCHITTEST = 0x0084;
        public const int WM_NCPAINT = 0x0085;
        public const int WM_NCMOUSEMOVE = 0x00A0;
        public const int WM_NCLBUTTONDOWN = 0x00A1;
        public const int WM_NCLBUTTONUP = 0x00A2;
        public const int WM_NCLBUTTONDBLCLK = 0x00A3;
        public const int WM_NCMOUSEHOVER = 0x02A0;
        public const int WM_NCMOUSELEAVE = 0x02A2;
        public const int WM_IME_STARTCOMPOSITION = 0x010D;
        public const int WM_MOUSEMOVE = 0x0200;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_MOUSEWHEEL = 0x020A;

        public const int WHEEL_DELTA = 120;

        public const int GWL_HWNDPARENT = -8;
        public const int GWL_STYLE = -16;

        public const int WS_BORDER = 0x00800000;
        public const int WS_VSCROLL = 0x00200000;
        public const int WS_CLIPSIBLINGS = 0x04000000;
        public const int WS_CLIPCHILDREN = 0x02000000;
        public const int WS_EX_STATICEDGE = 0x00020000;
        public const int WS_EX_CLIENTEDGE = 0x00000200;

        private const int WS_HSCROLL = 0x00100000;
        private const int WS_VISIBLE = 0x10000000;
        private const int WS_DISABLED = 0x08000000;
        private const int WS_CHILD = 0x40000000;

        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_CHAR = 0x0102;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int MK_LBUTTON = 0x0001;
        private const int MK_RBUTTON = 0x0002;
        private const int MK_MBUTTON = 0x0010;

        private const uint SB_HORZ = 0;
        private const uint SB_VERT = 1;

        #endregion

        #region structures and delegates

        /// <summary>
        /// A rectangle given by its edges, as Win32 keeps it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public int Width
            {
                get { return right - left; }
            }

            public int Height
            {
                get { return bottom - top; }
            }

            public void Offset(int dx, int dy)
            {
                left += dx;
                right += dx;
                top += dy;
                bottom += dy;
            }

            public static explicit operator RECT(Rectangle r)
            {
                RECT rc;
                rc.left = r.Left;
                rc.top = r.Top;
                rc.right = r.Right;
                rc.bottom = r.Bottom;
                return rc;
            }

            public static explicit operator Rectangle(RECT rc)
            {
                return Rectangle.FromLTRB(rc.left, rc.top, rc.right, rc.bottom);
            }
        }

        /// <summary>
        /// The range, page and positions of a scroll bar.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SCROLLINFO
        {
            public int cbSize;
            public int fMask;
            public int nMin;
            public int nMax;
            public int nPage;
            public int nPos;
            public int nTrackPos;
        }

        /// <summary>
        /// Called for each child window by <see cref="EnumChildWindows"/>; returning false stops.
        /// </summary>
        public delegate bool EnumWindowProc(IntPtr hwnd, IntPtr lParam);

        #endregion

        #region messages

        /// <summary>
        /// Packs a point into the lParam of a mouse message (x in the low word, y in the high one).
        /// </summary>
        public static IntPtr IntPtrFromPoint(Point pt)
        {
            return (IntPtr)((pt.Y << 16) | (pt.X & 0xFFFF));
        }

        /// <summary>
        /// The signed x coordinate of a mouse message's lParam.
        /// </summary>
        public static int GET_X_LPARAM(IntPtr lParam)
        {
            return (short)(lParam.ToInt64() & 0xFFFF);
        }

        /// <summary>
        /// The signed y coordinate of a mouse message's lParam.
        /// </summary>
        public static int GET_Y_LPARAM(IntPtr lParam)
        {
            return (short)((lParam.ToInt64() >> 16) & 0xFFFF);
        }

        /// <summary>
        /// The signed wheel distance of a WM_MOUSEWHEEL message's wParam (multiples of WHEEL_DELTA).
        /// </summary>
        public static int GET_WHEEL_DELTA_WPARAM(IntPtr wParam)
        {
            return (short)((wParam.ToInt64() >> 16) & 0xFFFF);
        }

        /// <summary>
        /// Sends a message whose lParam points to a rectangle to the window's procedure and waits
        /// for it; the rectangle comes back as the procedure left it.
        /// </summary>
        public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref RECT lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return IntPtr.Zero;
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RECT)));
            try
            {
                Marshal.StructureToPtr(lParam, ptr, false);
                Message m = Message.Create(hWnd, msg, wParam, ptr);
                CallWndProc(control, ref m);
                lParam = (RECT)Marshal.PtrToStructure(ptr, typeof(RECT));
                return m.Result;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Posts a mouse message with the point as lParam to the window: the window's procedure gets
        /// it once the messages being handled now are done. A button-down message carries the state
        /// of that button in wParam, as one from the mouse does.
        /// </summary>
        public static bool PostMessage(IntPtr hWnd, int msg, int wParam, Point lParam)
        {
            switch (msg)
            {
                case WM_LBUTTONDOWN:
                    wParam |= MK_LBUTTON;
                    break;
                case WM_RBUTTONDOWN:
                    wParam |= MK_RBUTTON;
                    break;
                case WM_MBUTTONDOWN:
                    wParam |= MK_MBUTTON;
                    break;
            }
            return Post(Control.FromHandle(hWnd), msg, (IntPtr)wParam, IntPtrFromPoint(lParam));
        }

        /// <summary>
        /// Posts a message with a wParam (a character for WM_CHAR) to the control's window procedure.
        /// </summary>
        public static bool PostMessageW(Control control, int msg, int wParam)
        {
            return Post(control, msg, (IntPtr)wParam, IntPtr.Zero);
        }

        /// <summary>
        /// Types the character into the control that has the focus, as the keyboard would: with
        /// Caps Lock on, a letter comes out in the other case.
        /// </summary>
        public static void SendKeyAsInput(char key)
        {
            if (GetCapsLock() && char.IsLetter(key))
                key = char.IsUpper(key) ? char.ToLower(key) : char.ToUpper(key);
            Post(GetFocusedControl(), WM_CHAR, (IntPtr)key, IntPtr.Zero);
        }

        private static bool Post(Control control, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (control == null || !control.IsHandleCreated)
                return false;
            control.BeginInvoke((MethodInvoker)delegate
            {
                if (control.IsDisposed || !control.IsHandleCreated)
                    return;
                Message m = Message.Create(control.Handle, msg, wParam, lParam);
                CallWndProc(control, ref m);
            });
            return true;
        }

        private static readonly MethodInfo s_wndProc = typeof(Control).GetMethod("WndProc",
            BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(Message).MakeByRefType() }, null);

        // Control.WndProc is virtual, so the control's own override handles the message.
        private static void CallWndProc(Control control, ref Message m)
        {
            object[] args = new object[] { m };
            s_wndProc.Invoke(control, args);
            m = (Message)args[0];
        }

        #endregion

        #region windows

        /// <summary>
        /// Calls proc for each child window of parent and their children in turn, top of the
        /// z-order first, until proc returns false. Returns false if it was stopped.
        /// </summary>
        public static bool EnumChildWindows(Control parent, EnumWindowProc proc, IntPtr lParam)
        {
            foreach (Control child in parent.Controls)
            {
                if (!child.IsHandleCreated)
                    continue;
                if (!proc(child.Handle, lParam))
                    return false;
                if (!EnumChildWindows(child, proc, lParam))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the control that has the keyboard focus, or null when no window of the
        /// application has it.
        /// </summary>
        public static Control GetFocusedControl()
        {
            foreach (Form form in Application.OpenForms)
            {
                if (!form.ContainsFocus)
                    continue;
                Control c = form;
                bool deeper = true;
                while (deeper)
                {
                    deeper = false;
                    foreach (Control child in c.Controls)
                    {
                        if (child.ContainsFocus)
                        {
                            c = child;
                            deeper = true;
                            break;
                        }
                    }
                }
                return c;
            }
            return null;
        }

        /// <summary>
        /// Reads a window value: GWL_STYLE gives the visible, disabled and child bits of the control
        /// and the bits of its standard scroll bars shown (see UpdateScrollSize).
        /// </summary>
        public static int GetWindowLong(IntPtr hWnd, int index)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return 0;
            switch (index)
            {
                case GWL_STYLE:
                    int style = 0;
                    if (control.Visible)
                        style |= WS_VISIBLE;
                    if (!control.Enabled)
                        style |= WS_DISABLED;
                    if (control.Parent != null)
                        style |= WS_CHILD;
                    if (GetScrollVisible(hWnd, SB_VERT))
                        style |= WS_VSCROLL;
                    if (GetScrollVisible(hWnd, SB_HORZ))
                        style |= WS_HSCROLL;
                    return style;
            }
            return 0;
        }

        /// <summary>
        /// Sets a window value. GWL_HWNDPARENT makes the form given by value the owner of the form
        /// hWnd, so that it stays above its owner. Returns the previous value.
        /// </summary>
        public static IntPtr SetWindowLong(IntPtr hWnd, int index, IntPtr value)
        {
            Form form = Control.FromHandle(hWnd) as Form;
            if (index != GWL_HWNDPARENT || form == null)
                return IntPtr.Zero;
            IntPtr previous = form.Owner != null ? form.Owner.Handle : IntPtr.Zero;
            Form owner = Control.FromHandle(value) as Form;
            if (form.Owner != owner)
                form.Owner = owner;
            return previous;
        }

        #endregion

        #region non-client area

        // Mono's window layer; absent elsewhere, where the plain WinForms fallbacks below are used.
        private static readonly Type s_xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");

        private static object CallXplatUI(string name, params object[] args)
        {
            MethodInfo mi = s_xplatUI.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public,
                null, Array.ConvertAll(args, a => a.GetType()), null);
            return mi.Invoke(null, args);
        }

        /// <summary>
        /// Makes the window compute its frame again (WM_NCCALCSIZE) and repaint it, as after a change
        /// of its border or scroll bars.
        /// </summary>
        public static void FrameChanged(IntPtr hWnd)
        {
            if (s_xplatUI != null)
            {
                CallXplatUI("RequestNCRecalc", hWnd);
                return;
            }
            Control control = Control.FromHandle(hWnd);
            if (control != null)
                control.Invalidate(true);
        }

        /// <summary>
        /// Repaints the non-client area (borders, scroll bars) of the window.
        /// </summary>
        public static void RedrawWindowNonClientArea(IntPtr hWnd)
        {
            if (s_xplatUI != null)
            {
                CallXplatUI("InvalidateNC", hWnd);
                return;
            }
            Control control = Control.FromHandle(hWnd);
            if (control != null)
                control.Invalidate();
        }

        // A device context handed out for the whole window, until ReleaseDC.
        private class WindowDC
        {
            public IntPtr HWnd;
            public Graphics Graphics;
            public PaintEventArgs Paint;
            public Message Message;
            public IntPtr Hdc;
        }

        private static readonly List<WindowDC> s_windowDCs = new List<WindowDC>();

        /// <summary>
        /// Gets a device context for the whole window, non-client area included, to paint the frame
        /// with (Graphics.FromHdc). The region and flags of the native call are not needed here: the
        /// context covers the window. Release it with ReleaseDC.
        /// </summary>
        public static IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, uint flags)
        {
            return GetWindowDC(hWnd);
        }

        /// <summary>
        /// Gets a device context for the whole window, non-client area included, to paint the frame
        /// with (Graphics.FromHdc). A window has one such context at a time: asking again before
        /// ReleaseDC gives the same one. Release it with ReleaseDC.
        /// </summary>
        public static IntPtr GetWindowDC(IntPtr hWnd)
        {
            foreach (WindowDC dc in s_windowDCs)
            {
                if (dc.HWnd == hWnd)
                    return dc.Hdc;
            }
            WindowDC wdc = new WindowDC();
            wdc.HWnd = hWnd;
            if (s_xplatUI != null)
            {
                // Mono paints the frame of its own windows this way (client = false).
                object[] args = new object[] { Message.Create(hWnd, WM_NCPAINT, (IntPtr)1, IntPtr.Zero), hWnd, false };
                MethodInfo start = s_xplatUI.GetMethod("PaintEventStart", BindingFlags.Static | BindingFlags.NonPublic);
                wdc.Paint = (PaintEventArgs)start.Invoke(null, args);
                wdc.Message = (Message)args[0];
                wdc.Graphics = wdc.Paint.Graphics;
            }
            else
            {
                wdc.Graphics = Graphics.FromHwnd(hWnd);
            }
            wdc.Hdc = wdc.Graphics.GetHdc();
            s_windowDCs.Add(wdc);
            return wdc.Hdc;
        }

        /// <summary>
        /// Releases a device context got from GetWindowDC or GetDCEx. Returns 1 if it was released.
        /// </summary>
        public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
        {
            WindowDC wdc = s_windowDCs.Find(dc => dc.HWnd == hWnd && dc.Hdc == hDC);
            if (wdc == null)
                return 0;
            s_windowDCs.Remove(wdc);
            wdc.Graphics.ReleaseHdc(hDC);
            if (wdc.Paint != null)
            {
                MethodInfo end = s_xplatUI.GetMethod("PaintEventEnd", BindingFlags.Static | BindingFlags.NonPublic);
                end.Invoke(null, new object[] { wdc.Message, hWnd, false, wdc.Paint });
            }
            else
            {
                wdc.Graphics.Dispose();
            }
            return 1;
        }

        #endregion

        #region scroll bars

        // The standard scroll bars of a control, which Mono does not have: their range, page and
        // position are kept here for the control that sets them.
        private class ScrollBarState
        {
            public int Min;
            public int Max;
            public int Page;
            public int Pos;
            public bool Visible;

            // The largest position the bar takes: the last page ends at Max.
            public int MaxPos
            {
                get { return Math.Max(Min, Max - Math.Max(Page - 1, 0)); }
            }
        }

        private class ScrollBarPair
        {
            public readonly ScrollBarState Horz = new ScrollBarState();
            public readonly ScrollBarState Vert = new ScrollBarState();
        }

        private static readonly ConditionalWeakTable<Control, ScrollBarPair> s_scrollBars = new ConditionalWeakTable<Control, ScrollBarPair>();

        private static ScrollBarState GetScrollBar(IntPtr hWnd, uint bar)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return new ScrollBarState();
            ScrollBarPair bars = s_scrollBars.GetOrCreateValue(control);
            return bar == SB_VERT ? bars.Vert : bars.Horz;
        }

        /// <summary>
        /// Sets a standard scroll bar of the window to the range 0..max with the given page size
        /// (the size of the view), keeping its position within the new range. The bar shows when the
        /// range is larger than the page, and always when scrollable is set (then it only shows,
        /// without scrolling, while everything fits). A change in what shows changes the window's
        /// frame. Returns the position.
        /// </summary>
        public static int UpdateScrollSize(IntPtr hWnd, uint bar, int max, int page, bool scrollable)
        {
            ScrollBarState sb = GetScrollBar(hWnd, bar);
            sb.Min = 0;
            sb.Max = max;
            sb.Page = page;
            sb.Pos = Math.Max(sb.Min, Math.Min(sb.Pos, sb.MaxPos));
            bool visible = scrollable || (sb.Max > sb.Min && sb.Page <= sb.Max - sb.Min);
            if (visible != sb.Visible)
            {
                sb.Visible = visible;
                FrameChanged(hWnd);
            }
            return sb.Pos;
        }

        /// <summary>
        /// Whether the standard scroll bar shows.
        /// </summary>
        public static bool GetScrollVisible(IntPtr hWnd, uint bar)
        {
            return GetScrollBar(hWnd, bar).Visible;
        }

        /// <summary>
        /// The largest position of the scroll bar (the range less the last page).
        /// </summary>
        public static int GetScrollRange(IntPtr hWnd, uint bar)
        {
            return GetScrollBar(hWnd, bar).MaxPos;
        }

        /// <summary>
        /// The position of the scroll bar.
        /// </summary>
        public static int GetScrollPos(IntPtr hWnd, uint bar)
        {
            return GetScrollBar(hWnd, bar).Pos;
        }

        /// <summary>
        /// Moves the scroll bar to the position, kept within its range. Returns the previous position.
        /// </summary>
        public static int SetScrollPos(IntPtr hWnd, uint bar, int pos)
        {
            ScrollBarState sb = GetScrollBar(hWnd, bar);
            int previous = sb.Pos;
            sb.Pos = Math.Max(sb.Min, Math.Min(pos, sb.MaxPos));
            return previous;
        }

        /// <summary>
        /// The position of the scroll box while it is dragged. No box is dragged on these bars, so it
        /// is the position.
        /// </summary>
        public static int GetTrackPos(IntPtr hWnd, uint bar)
        {
            return GetScrollBar(hWnd, bar).Pos;
        }

        /// <summary>
        /// The range, page and position of the scroll bar.
        /// </summary>
        public static SCROLLINFO GetScrollPositionMinimumMaximum(IntPtr hWnd, uint bar)
        {
            ScrollBarState sb = GetScrollBar(hWnd, bar);
            SCROLLINFO si = new SCROLLINFO();
            si.cbSize = Marshal.SizeOf(typeof(SCROLLINFO));
            si.fMask = 0x17; // SIF_ALL
            si.nMin = sb.Min;
            si.nMax = sb.Max;
            si.nPage = sb.Page;
            si.nPos = sb.Pos;
            si.nTrackPos = sb.Pos;
            return si;
        }

        /// <summary>
        /// Scrolls the contents of the rectangle of the window by dx, dy. Here nothing is shifted on
        /// the screen: the whole window is invalidated and repainted, since Mono paints one
        /// rectangle around all invalid areas, which may take in cells outside the given rectangle.
        /// </summary>
        public static bool ScrollWindow(IntPtr hWnd, ref RECT rect, int dx, int dy)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            control.Invalidate();
            return true;
        }

        #endregion

        #region keyboard

        /// <summary>
        /// Whether Caps Lock is on.
        /// </summary>
        public static bool GetCapsLock()
        {
            return Control.IsKeyLocked(Keys.CapsLock);
        }

        /// <summary>
        /// The state of a virtual key: negative while it is down, and the low bit set while a lock
        /// key (Caps, Num, Scroll Lock) is on. Mouse buttons and Shift, Ctrl and Alt are read from
        /// WinForms; other keys from the key messages the application's message loop has seen.
        /// </summary>
        public static short GetKeyState(int virtualKey)
        {
            Keys key = (Keys)virtualKey;
            bool down;
            switch (key)
            {
                case Keys.LButton:
                    down = (Control.MouseButtons & MouseButtons.Left) != 0;
                    break;
                case Keys.RButton:
                    down = (Control.MouseButtons & MouseButtons.Right) != 0;
                    break;
                case Keys.MButton:
                    down = (Control.MouseButtons & MouseButtons.Middle) != 0;
                    break;
                case Keys.ShiftKey:
                    down = (Control.ModifierKeys & Keys.Shift) != 0;
                    break;
                case Keys.ControlKey:
                    down = (Control.ModifierKeys & Keys.Control) != 0;
                    break;
                case Keys.Menu:
                    down = (Control.ModifierKeys & Keys.Alt) != 0;
                    break;
                default:
                    lock (s_keysDown)
                        down = s_keysDown.Contains(virtualKey);
                    break;
            }
            short state = down ? unchecked((short)0x8000) : (short)0;
            if (key == Keys.CapsLock || key == Keys.NumLock || key == Keys.Scroll)
            {
                if (Control.IsKeyLocked(key))
                    state |= 1;
            }
            return state;
        }

        private static readonly HashSet<int> s_keysDown = new HashSet<int>();

        static Win32()
        {
            Application.AddMessageFilter(new KeyStateFilter());
        }

        // Notes the keys that go down and up in the application's message loop.
        private class KeyStateFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                switch (m.Msg)
                {
                    case WM_KEYDOWN:
                    case WM_SYSKEYDOWN:
                        lock (s_keysDown)
                            s_keysDown.Add((int)m.WParam.ToInt64() & 0xFF);
                        break;
                    case WM_KEYUP:
                    case WM_SYSKEYUP:
                        lock (s_keysDown)
                            s_keysDown.Remove((int)m.WParam.ToInt64() & 0xFF);
                        break;
                }
                return false;
            }
        }

        #endregion

        #region drawing

        /// <summary>
        /// Draws a three-dimensional border of the given style around the rectangle.
        /// </summary>
        public static void DrawBorder3D(Graphics g, Rectangle rc, Border3DStyle style)
        {
            ControlPaint.DrawBorder3D(g, rc, style);
        }

        /// <summary>
        /// The scaling of the control's screen against the standard 96 dpi (1 at 96 dpi, 1.5 at 144).
        /// </summary>
        public static float GetScreenScalingFactor(Control control)
        {
            using (Graphics g = control.CreateGraphics())
                return g.DpiY / 96f;
        }

        /// <summary>
        /// Turns a rectangle in the screen coordinates the control sees into physical screen
        /// coordinates. Mono does not scale windows for DPI, so the two are the same here and the
        /// rectangle is returned as it is.
        /// </summary>
        public static Rectangle GetDPIDependentRectangle(Rectangle rc, Control control)
        {
            return rc;
        }

        /// <summary>
        /// Gets the bytes of an enhanced metafile: the metafile is played into a new one recorded to
        /// memory. Where GDI+ cannot write metafiles (libgdiplus), the bytes are those of an empty
        /// metafile of the same size.
        /// </summary>
        public static byte[] GetMetafileData(Metafile emf)
        {
            Rectangle bounds = new Rectangle(0, 0, emf.Width, emf.Height);
            float dpiX, dpiY;
            using (MemoryStream ms = new MemoryStream())
            {
                using (Bitmap bmp = new Bitmap(1, 1))
                using (Graphics refGraphics = Graphics.FromImage(bmp))
                {
                    dpiX = refGraphics.DpiX;
                    dpiY = refGraphics.DpiY;
                    IntPtr hdc = refGraphics.GetHdc();
                    try
                    {
                        using (Metafile copy = new Metafile(ms, hdc, bounds, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual))
                        using (Graphics g = Graphics.FromImage(copy))
                            g.DrawImage(emf, bounds);
                    }
                    finally
                    {
                        refGraphics.ReleaseHdc(hdc);
                    }
                }
                if (ms.Length > 0)
                    return ms.ToArray();
            }
            return EmptyEnhancedMetafile(bounds.Size, dpiX, dpiY);
        }

        /// <summary>
        /// Reads an enhanced metafile from its bytes.
        /// </summary>
        public static Metafile ReadMetafileFromMemory(byte[] data)
        {
            return new Metafile(new MemoryStream(data));
        }

        // An enhanced metafile holding only its header and end record: a blank picture of the size.
        // The reference device is a 20-inch (508 mm) square at the given resolution.
        private static byte[] EmptyEnhancedMetafile(Size size, float dpiX, float dpiY)
        {
            const int headerSize = 88;
            const int eofSize = 20;
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                w.Write(1);                         // EMR_HEADER
                w.Write(headerSize);
                w.Write(0); w.Write(0);             // bounds, inclusive pixels
                w.Write(size.Width - 1); w.Write(size.Height - 1);
                w.Write(0); w.Write(0);             // frame, inclusive 0.01 mm
                w.Write((int)Math.Round((size.Width - 1) * 2540 / dpiX));
                w.Write((int)Math.Round((size.Height - 1) * 2540 / dpiY));
                w.Write(0x464D4520);                // " EMF"
                w.Write(0x10000);                   // version
                w.Write(headerSize + eofSize);      // bytes
                w.Write(2);                         // records
                w.Write((short)1);                  // handles
                w.Write((short)0);                  // reserved
                w.Write(0); w.Write(0);             // description
                w.Write(0);                         // palette entries
                w.Write((int)Math.Round(dpiX * 20)); w.Write((int)Math.Round(dpiY * 20));  // reference device, pixels
                w.Write(508); w.Write(508);                                                 // reference device, mm
                w.Write(14);                        // EMR_EOF
                w.Write(eofSize);
                w.Write(0);
                w.Write(16);
                w.Write(eofSize);
                w.Flush();
                return ms.ToArray();
            }
        }

        #endregion
    }
}
