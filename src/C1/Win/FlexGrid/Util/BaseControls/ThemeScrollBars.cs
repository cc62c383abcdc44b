using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Util.Win;

namespace C1.Win.FlexGrid.Util.BaseControls
{
	/// <summary>
	/// The scroll bars of a <see cref="ScrollableControl"/>, drawn and handled by the control itself
	/// rather than by the window system: they take their strips from the control's client area
	/// (WM_NCCALCSIZE), paint there (WM_NCPAINT) and scroll the control with the mouse by sending
	/// it the usual WM_VSCROLL and WM_HSCROLL commands.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ThemeScrollBars
	{
		#region fields

		private const int WM_HSCROLL = 0x0114;
		private const int WM_VSCROLL = 0x0115;
		private const int SB_LINEUP = 0;
		private const int SB_LINEDOWN = 1;
		private const int SB_PAGEUP = 2;
		private const int SB_PAGEDOWN = 3;
		private const int SB_THUMBPOSITION = 4;
		private const int SB_THUMBTRACK = 5;
		private const int SB_ENDSCROLL = 8;
		private const int HTHSCROLL = 6;
		private const int HTVSCROLL = 7;
		private const int MinThumb = 8;

		// the parts of a bar the mouse can be on
		private enum Part
		{
			None,
			LineUp,
			PageUp,
			Thumb,
			PageDown,
			LineDown,
		}

		private readonly Control _owner;
		private readonly bool _use;
		private ScrollBars _scrollBars = ScrollBars.Both;
		private bool _forceVert;
		private bool _forceHorz;
		private Size _extent;
		private bool _vertVisible;
		private bool _horzVisible;
		private int _vertPos;
		private int _horzPos;

		// mouse state
		private bool _pressedVertical;
		private Part _pressed = Part.None;
		private bool _hotVertical;
		private Part _hot = Part.None;
		private bool _dragging;
		private int _dragOffset;
		private int _trackPos;
		private Timer _repeat;

		#endregion

		#region construction

		/// <summary>
		/// Creates the scroll bars of a control.
		/// </summary>
		/// <param name="owner">The control that scrolls.</param>
		/// <param name="use">Whether the control uses these bars (rather than the window system's).</param>
		internal ThemeScrollBars(Control owner, bool use)
		{
			_owner = owner;
			_use = use;
		}

		#endregion

		#region properties

		/// <summary>
		/// Gets whether the control uses these scroll bars.
		/// </summary>
		public bool Use
		{
			get { return _use; }
		}

		/// <summary>
		/// Gets or sets which bars may show.
		/// </summary>
		public ScrollBars ScrollBars
		{
			get { return _scrollBars; }
			set
			{
				if (_scrollBars != value)
				{
					_scrollBars = value;
					Layout();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the vertical bar shows even when everything fits (it is then
		/// disabled).
		/// </summary>
		public bool ForceVerticalScrollBar
		{
			get { return _forceVert; }
			set
			{
				if (_forceVert != value)
				{
					_forceVert = value;
					Layout();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the horizontal bar shows even when everything fits (it is then
		/// disabled).
		/// </summary>
		public bool ForceHorizontalScrollBar
		{
			get { return _forceHorz; }
			set
			{
				if (_forceHorz != value)
				{
					_forceHorz = value;
					Layout();
				}
			}
		}

		/// <summary>
		/// Gets whether the vertical bar shows.
		/// </summary>
		public bool VerticalScrollBarIsVisible
		{
			get { return _vertVisible; }
		}

		/// <summary>
		/// Gets whether the horizontal bar shows.
		/// </summary>
		public bool HorizontalScrollBarIsVisible
		{
			get { return _horzVisible; }
		}

		/// <summary>
		/// Gets the width of the vertical bar.
		/// </summary>
		public int VerticalScrollBarWidth
		{
			get { return SystemInformation.VerticalScrollBarWidth; }
		}

		private static int HorizontalScrollBarHeight
		{
			get { return SystemInformation.HorizontalScrollBarHeight; }
		}

		/// <summary>
		/// Gets or sets the position of the vertical bar (0 to the content height less the view
		/// height); values outside are brought within.
		/// </summary>
		public int VerticalPosition
		{
			get { return _vertPos; }
			set
			{
				value = Clamp(value, MaxPosition(true));
				if (value != _vertPos)
				{
					_vertPos = value;
					RedrawBars();
				}
			}
		}

		/// <summary>
		/// Gets or sets the position of the horizontal bar (0 to the content width less the view
		/// width); values outside are brought within.
		/// </summary>
		public int HorizontalPosition
		{
			get { return _horzPos; }
			set
			{
				value = Clamp(value, MaxPosition(false));
				if (value != _horzPos)
				{
					_horzPos = value;
					RedrawBars();
				}
			}
		}

		/// <summary>
		/// Gets the position of the vertical bar's thumb while it is dragged (otherwise the
		/// position).
		/// </summary>
		public int VerticalTrackPosition
		{
			get { return _dragging && _pressedVertical ? _trackPos : _vertPos; }
		}

		/// <summary>
		/// Gets the position of the horizontal bar's thumb while it is dragged (otherwise the
		/// position).
		/// </summary>
		public int HorizontalTrackPosition
		{
			get { return _dragging && !_pressedVertical ? _trackPos : _horzPos; }
		}

		#endregion

		#region layout

		/// <summary>
		/// Sets the size of the content: the bars show where it does not fit in the view, and the
		/// positions are kept within the new ranges.
		/// </summary>
		public void SetScrollSize(Size size)
		{
			_extent = size;
			Layout();
		}

		// The size of the view (client area) the bars would leave in an area of the given size.
		private Size ComputeVisibility(Size area, out bool vert, out bool horz)
		{
			bool allowVert = _scrollBars == ScrollBars.Vertical || _scrollBars == ScrollBars.Both;
			bool allowHorz = _scrollBars == ScrollBars.Horizontal || _scrollBars == ScrollBars.Both;
			int bw = VerticalScrollBarWidth;
			int bh = HorizontalScrollBarHeight;

			vert = allowVert && (_forceVert || _extent.Height > area.Height);
			horz = allowHorz && (_forceHorz || _extent.Width > area.Width - (vert ? bw : 0));
			// the horizontal bar takes height, which can make the vertical one necessary
			if (allowVert && !vert && horz && _extent.Height > area.Height - bh)
				vert = true;
			// no room for a bar: none shows
			if (vert && area.Width <= bw)
				vert = false;
			if (horz && area.Height <= bh)
				horz = false;
			return new Size(Math.Max(0, area.Width - (vert ? bw : 0)), Math.Max(0, area.Height - (horz ? bh : 0)));
		}

		// The area the control has for its view and bars (its client area with the bars shown
		// now put back).
		private Size AvailableArea
		{
			get
			{
				Size client = _owner.ClientSize;
				return new Size(client.Width + (_vertVisible ? VerticalScrollBarWidth : 0),
					client.Height + (_horzVisible ? HorizontalScrollBarHeight : 0));
			}
		}

		// The view the bars leave (the client area, once the frame has been computed again).
		private Size ViewSize
		{
			get
			{
				bool v, h;
				return ComputeVisibility(AvailableArea, out v, out h);
			}
		}

		private int MaxPosition(bool vertical)
		{
			Size view = ViewSize;
			return vertical ? Math.Max(0, _extent.Height - view.Height) : Math.Max(0, _extent.Width - view.Width);
		}

		private static int Clamp(int value, int max)
		{
			return Math.Max(0, Math.Min(value, max));
		}

		// Works out which bars show; when that changes, the frame of the control is computed again.
		// Positions are kept within their ranges, and the control follows them.
		private void Layout()
		{
			if (!_use)
				return;
			bool vert, horz;
			ComputeVisibility(AvailableArea, out vert, out horz);
			bool changed = vert != _vertVisible || horz != _horzVisible;
			_vertVisible = vert;
			_horzVisible = horz;
			if (changed && _owner.IsHandleCreated)
				Win32.FrameChanged(_owner.Handle);

			int v = Clamp(_vertPos, MaxPosition(true));
			int h = Clamp(_horzPos, MaxPosition(false));
			bool moved = v != _vertPos || h != _horzPos;
			_vertPos = v;
			_horzPos = h;

			ScrollableControl sc = _owner as ScrollableControl;
			if (moved && sc != null && sc.IsHandleCreated)
			{
				Point p = sc.ScrollPosition;
				if (p.X != -h || p.Y != -v)
					sc.ScrollPosition = new Point(-h, -v);
			}
			RedrawBars();
		}

		private void RedrawBars()
		{
			if (_owner.IsHandleCreated && (_vertVisible || _horzVisible))
				Win32.RedrawWindowNonClientArea(_owner.Handle);
		}

		#endregion

		#region geometry (client coordinates: the bars lie just outside the client area)

		private Rectangle BarBounds(bool vertical)
		{
			Size client = _owner.ClientSize;
			if (vertical)
				return _vertVisible ? new Rectangle(client.Width, 0, VerticalScrollBarWidth, client.Height) : Rectangle.Empty;
			return _horzVisible ? new Rectangle(0, client.Height, client.Width, HorizontalScrollBarHeight) : Rectangle.Empty;
		}

		// the length of the arrow buttons of a bar
		private static int ArrowLength(Rectangle bar, bool vertical)
		{
			int len = vertical ? bar.Height : bar.Width;
			int size = vertical ? bar.Width : bar.Height;
			return Math.Min(size, len / 2);
		}

		// the start and length of the track (between the arrows) and of the thumb in it
		private void GetThumb(bool vertical, int position, out int trackStart, out int trackLength, out int thumbStart, out int thumbLength)
		{
			Rectangle bar = BarBounds(vertical);
			int arrow = ArrowLength(bar, vertical);
			trackStart = (vertical ? bar.Y : bar.X) + arrow;
			trackLength = Math.Max(0, (vertical ? bar.Height : bar.Width) - 2 * arrow);
			int max = MaxPosition(vertical);
			int view = vertical ? ViewSize.Height : ViewSize.Width;
			int total = max + view;
			if (max <= 0 || total <= 0 || trackLength < MinThumb)
			{
				thumbStart = trackStart;
				thumbLength = 0;
				return;
			}
			thumbLength = Math.Max(MinThumb, (int)((long)trackLength * view / total));
			thumbLength = Math.Min(thumbLength, trackLength);
			thumbStart = trackStart + (int)((long)(trackLength - thumbLength) * Clamp(position, max) / max);
		}

		private Rectangle PartBounds(bool vertical, Part part)
		{
			Rectangle bar = BarBounds(vertical);
			if (bar.IsEmpty)
				return Rectangle.Empty;
			int arrow = ArrowLength(bar, vertical);
			int trackStart, trackLength, thumbStart, thumbLength;
			GetThumb(vertical, vertical ? VerticalTrackPosition : HorizontalTrackPosition, out trackStart, out trackLength, out thumbStart, out thumbLength);
			int start, length;
			switch (part)
			{
				case Part.LineUp:
					start = vertical ? bar.Y : bar.X;
					length = arrow;
					break;
				case Part.LineDown:
					start = (vertical ? bar.Bottom : bar.Right) - arrow;
					length = arrow;
					break;
				case Part.Thumb:
					start = thumbStart;
					length = thumbLength;
					break;
				case Part.PageUp:
					start = trackStart;
					length = thumbLength > 0 ? thumbStart - trackStart : 0;
					break;
				case Part.PageDown:
					start = thumbStart + thumbLength;
					length = thumbLength > 0 ? trackStart + trackLength - start : 0;
					break;
				default:
					return Rectangle.Empty;
			}
			return vertical ? new Rectangle(bar.X, start, bar.Width, length) : new Rectangle(start, bar.Y, length, bar.Height);
		}

		// which bar and part a point (client coordinates) is on
		private Part HitTest(Point pt, out bool vertical)
		{
			foreach (bool v in new[] { true, false })
			{
				vertical = v;
				if (!BarBounds(v).Contains(pt))
					continue;
				foreach (Part part in new[] { Part.LineUp, Part.LineDown, Part.Thumb, Part.PageUp, Part.PageDown })
				{
					if (PartBounds(v, part).Contains(pt))
						return part;
				}
				return Part.None;
			}
			vertical = false;
			return Part.None;
		}

		private Point ScreenToClient(IntPtr lParam)
		{
			return _owner.PointToClient(new Point(Win32.GET_X_LPARAM(lParam), Win32.GET_Y_LPARAM(lParam)));
		}

		#endregion

		#region non-client messages

		/// <summary>
		/// WM_NCCALCSIZE, after the default handling took the border off: the strips of the bars
		/// that show are taken off the client area too.
		/// </summary>
		internal void NcCalcSize(ref Message m)
		{
			if (!_use || m.LParam == IntPtr.Zero)
				return;
			Win32.RECT rc = (Win32.RECT)System.Runtime.InteropServices.Marshal.PtrToStructure(m.LParam, typeof(Win32.RECT));
			Size area = new Size(rc.right - rc.left, rc.bottom - rc.top);
			bool vert, horz;
			Size view = ComputeVisibility(area, out vert, out horz);
			_vertVisible = vert;
			_horzVisible = horz;
			rc.right = rc.left + view.Width;
			rc.bottom = rc.top + view.Height;
			// the first rectangle (of NCCALCSIZE_PARAMS too) is the client area
			System.Runtime.InteropServices.Marshal.StructureToPtr(rc, m.LParam, false);
		}

		/// <summary>
		/// WM_NCHITTEST: a point on a bar is reported as on the vertical or horizontal scroll bar.
		/// </summary>
		internal void NcHitTest(ref Message m)
		{
			if (!_use)
				return;
			Point pt = ScreenToClient(m.LParam);
			if (BarBounds(true).Contains(pt))
				m.Result = (IntPtr)HTVSCROLL;
			else if (BarBounds(false).Contains(pt))
				m.Result = (IntPtr)HTHSCROLL;
		}

		/// <summary>
		/// WM_NCPAINT: paints the bars on the device context of the whole window.
		/// </summary>
		internal void NcPaint(IntPtr dc)
		{
			if (!_use || dc == IntPtr.Zero || (!_vertVisible && !_horzVisible))
				return;
			using (Graphics g = Graphics.FromHdc(dc))
			{
				// the bars are laid out in client coordinates; the client area sits inside the
				// window's border
				Size client = _owner.ClientSize;
				int bw = _vertVisible ? VerticalScrollBarWidth : 0;
				int bh = _horzVisible ? HorizontalScrollBarHeight : 0;
				int left = Math.Max(0, (_owner.Width - client.Width - bw) / 2);
				int top = Math.Max(0, (_owner.Height - client.Height - bh) / 2);
				g.TranslateTransform(left, top);
				Paint(g);
			}
		}

		private void Paint(Graphics g)
		{
			if (_vertVisible)
				PaintBar(g, true);
			if (_horzVisible)
				PaintBar(g, false);
			if (_vertVisible && _horzVisible)
			{
				Size client = _owner.ClientSize;
				g.FillRectangle(SystemBrushes.Control, client.Width, client.Height, VerticalScrollBarWidth, HorizontalScrollBarHeight);
			}
		}

		private void PaintBar(Graphics g, bool vertical)
		{
			Rectangle bar = BarBounds(vertical);
			if (bar.Width <= 0 || bar.Height <= 0)
				return;
			bool enabled = _owner.Enabled && MaxPosition(vertical) > 0;

			using (Brush track = new SolidBrush(ControlPaint.Light(SystemColors.Control)))
				g.FillRectangle(track, bar);

			// the page part being pressed is darker
			if (_pressed == Part.PageUp || _pressed == Part.PageDown)
			{
				if (_pressedVertical == vertical)
				{
					Rectangle page = PartBounds(vertical, _pressed);
					if (page.Width > 0 && page.Height > 0)
						g.FillRectangle(SystemBrushes.ControlDark, page);
				}
			}

			foreach (Part arrow in new[] { Part.LineUp, Part.LineDown })
			{
				Rectangle rc = PartBounds(vertical, arrow);
				if (rc.Width <= 0 || rc.Height <= 0)
					continue;
				ButtonState state = ButtonState.Normal;
				if (!enabled)
					state = ButtonState.Inactive;
				else if (_pressed == arrow && _pressedVertical == vertical)
					state = ButtonState.Pushed | ButtonState.Flat;
				ScrollButton kind = vertical
					? (arrow == Part.LineUp ? ScrollButton.Up : ScrollButton.Down)
					: (arrow == Part.LineUp ? ScrollButton.Left : ScrollButton.Right);
				ControlPaint.DrawScrollButton(g, rc, kind, state);
			}

			if (enabled)
			{
				Rectangle thumb = PartBounds(vertical, Part.Thumb);
				if (thumb.Width > 0 && thumb.Height > 0)
				{
					bool hot = (_hot == Part.Thumb && _hotVertical == vertical) || (_dragging && _pressedVertical == vertical);
					using (Brush face = new SolidBrush(hot ? ControlPaint.Light(SystemColors.ControlDark) : SystemColors.Control))
						g.FillRectangle(face, thumb);
					ControlPaint.DrawBorder3D(g, thumb, Border3DStyle.Raised);
				}
			}
		}

		/// <summary>
		/// WM_NCMOUSEMOVE: follows the part under the mouse.
		/// </summary>
		internal void NcMouseMove(ref Message m)
		{
			if (_use)
				SetHot(ScreenToClient(m.LParam));
		}

		/// <summary>
		/// WM_NCMOUSEHOVER: follows the part under the mouse.
		/// </summary>
		internal void NcMouseHover(ref Message m)
		{
			if (_use)
				SetHot(ScreenToClient(m.LParam));
		}

		/// <summary>
		/// WM_NCMOUSELEAVE: no part is under the mouse any more.
		/// </summary>
		internal void NcMouseLeave(ref Message m)
		{
			if (_use && _hot != Part.None)
			{
				_hot = Part.None;
				RedrawBars();
			}
		}

		private void SetHot(Point pt)
		{
			bool vertical;
			Part part = HitTest(pt, out vertical);
			if (part != _hot || vertical != _hotVertical)
			{
				_hot = part;
				_hotVertical = vertical;
				RedrawBars();
			}
		}

		/// <summary>
		/// WM_NCLBUTTONDOWN: an arrow scrolls a line and a click beside the thumb a page (both
		/// repeat while the button is held); the thumb is dragged. The control captures the mouse
		/// until the button is released.
		/// </summary>
		internal void NcLButtonDown(ref Message m)
		{
			if (!_use || !_owner.Enabled)
				return;
			bool vertical;
			Point pt = ScreenToClient(m.LParam);
			Part part = HitTest(pt, out vertical);
			if (part == Part.None || MaxPosition(vertical) <= 0)
				return;

			_pressed = part;
			_pressedVertical = vertical;
			_owner.Capture = true;

			if (part == Part.Thumb)
			{
				Rectangle thumb = PartBounds(vertical, Part.Thumb);
				_dragging = true;
				_trackPos = vertical ? _vertPos : _horzPos;
				_dragOffset = vertical ? pt.Y - thumb.Y : pt.X - thumb.X;
				RedrawBars();
				return;
			}

			SendCommand(vertical, CommandOf(part));
			if (_repeat == null)
			{
				_repeat = new Timer();
				_repeat.Tick += Repeat_Tick;
			}
			_repeat.Interval = 400;
			_repeat.Start();
			RedrawBars();
		}

		private static int CommandOf(Part part)
		{
			switch (part)
			{
				case Part.LineUp: return SB_LINEUP;
				case Part.LineDown: return SB_LINEDOWN;
				case Part.PageUp: return SB_PAGEUP;
				default: return SB_PAGEDOWN;
			}
		}

		private void Repeat_Tick(object sender, EventArgs e)
		{
			_repeat.Interval = 50;
			if (_pressed == Part.None || _dragging || Control.MouseButtons != MouseButtons.Left)
			{
				StopPress();
				return;
			}
			// a page scroll goes on only while the mouse is still beside the thumb, on the side
			// the scroll goes
			bool vertical;
			Point pt = _owner.PointToClient(Control.MousePosition);
			Part part = HitTest(pt, out vertical);
			if (part != _pressed || vertical != _pressedVertical)
				return;
			SendCommand(_pressedVertical, CommandOf(_pressed));
		}

		/// <summary>
		/// WM_MOUSEMOVE: while the thumb is dragged, it follows the mouse and the control scrolls
		/// with it (SB_THUMBTRACK).
		/// </summary>
		internal void MouseMove(ref Message m)
		{
			if (!_use)
				return;
			if (!_dragging)
			{
				if (_hot != Part.None && _pressed == Part.None)
				{
					_hot = Part.None;
					RedrawBars();
				}
				return;
			}
			Point pt = new Point(Win32.GET_X_LPARAM(m.LParam), Win32.GET_Y_LPARAM(m.LParam));
			int trackStart, trackLength, thumbStart, thumbLength;
			GetThumb(_pressedVertical, _trackPos, out trackStart, out trackLength, out thumbStart, out thumbLength);
			int room = trackLength - thumbLength;
			int max = MaxPosition(_pressedVertical);
			if (room <= 0 || max <= 0)
				return;
			int offset = (_pressedVertical ? pt.Y : pt.X) - _dragOffset - trackStart;
			int pos = Clamp((int)Math.Round((double)offset * max / room), max);
			if (pos != _trackPos)
			{
				_trackPos = pos;
				SendCommand(_pressedVertical, SB_THUMBTRACK);
				RedrawBars();
			}
		}

		/// <summary>
		/// WM_LBUTTONUP: ends a drag (SB_THUMBPOSITION) or a held arrow or page, then SB_ENDSCROLL.
		/// </summary>
		internal void LButtonUp(ref Message m)
		{
			if (!_use || _pressed == Part.None)
				return;
			bool vertical = _pressedVertical;
			if (_dragging)
				SendCommand(vertical, SB_THUMBPOSITION);
			StopPress();
			SendCommand(vertical, SB_ENDSCROLL);
		}

		private void StopPress()
		{
			if (_repeat != null)
				_repeat.Stop();
			_dragging = false;
			_pressed = Part.None;
			if (_owner.Capture)
				_owner.Capture = false;
			RedrawBars();
		}

		// Sends a scroll command to the control, as its standard scroll bar would.
		private void SendCommand(bool vertical, int command)
		{
			if (!_owner.IsHandleCreated)
				return;
			Message msg = Message.Create(_owner.Handle, vertical ? WM_VSCROLL : WM_HSCROLL, (IntPtr)command, IntPtr.Zero);
			_owner.WindowTarget.OnMessage(ref msg);
		}

		#endregion
	}
}
