/*
 * Abstract WinForms control base that maps a content extent (ScrollSize) and a content offset
 * (ScrollPosition) onto either native window scroll bars or a ThemeScrollBars helper that draws
 * bars in the non-client area. Scroll-bar, wheel and non-client messages pass through WndProc. Bar
 * positions are read back and negated into scrollPoint, and SetScrollPoint either shifts painted
 * pixels or repaints everything. While a shift is dispatched, OnInvalidated collects invalidated
 * rectangles so derived painting can call IntersectsInvalidatedRect, and the list is cleared after
 * each WM_PAINT. BeginUpdate/EndUpdate only store size and position until the count returns to
 * zero, and changes made before the handle exists are parked and replayed in OnHandleCreated.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using C1.Util.Win;
using C1.Util;
using C1.Win.Themes.Shared;
namespace C1.Win.FlexGrid.Util.BaseControls
{
	#region ScrollableControl

	/// <summary>
	/// Base class for scrollable controls.
	/// </summary>
	public abstract class ScrollableControl : Control
	{
        #region ** ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="ScrollableControl"/> class.
        /// </summary>
        protected ScrollableControl()
		{
            // The control paints itself in WM_PAINT into a double buffer, repaints fully on resize
            // and can take focus.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable |
                ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            this.scrollTrack = true;
            this.scrollPoint = Point.Empty;
            this.scrollSize = Size.Empty;
            // One small step is SCROLL_DELTA (10) pixels on each axis; line commands and the mouse
            // wheel multiply it.
            this.scrollSmallChange = new Size(SCROLL_DELTA, SCROLL_DELTA);
            // Pixel shifting is on by default, but SetScrollPoint can still turn it off for a
            // single scroll.
            this.UseScrollWindow = true;
            this.scrollBars = ScrollBars.Both;
            this.bHorz = this.bVert = true;
            this.borderStyle = BorderStyleEnum.FixedSingle;
            this.themeScrollBars = new ThemeScrollBars(this, true);
            this.themeScrollBars.ScrollBars = this.scrollBars;
        }

		#endregion ** ctor

		#region ** properties

		#region ** ThemeScrollBars
		/// <summary>
		/// Replacing the helper does not copy the current ScrollBars value or scroll size into the
		/// new object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public virtual ThemeScrollBars ThemeScrollBars
		{
			get { return this.themeScrollBars; }
			set { this.themeScrollBars = value; }
		}
		#endregion ** ThemeScrollBars
		#region ** ScrollBars
		/// <summary>
		/// Gets or sets which scroll bars should appear on the control.
		/// </summary>
		[C1Description("ScrollBars", "Gets or sets which scroll bars should appear on the control."), C1Category("Layout")]
		[DefaultValue(ScrollBars.Both)]
		public ScrollBars ScrollBars
		{
			get
			{
				return this.scrollBars;
			}
			set
			{
				// bHorz and bVert are derived from the enum here and decide which axes can scroll
				// at all, in UpdateScrollSize, SetScrollPoint and wheel handling.
				scrollBars = value;
				if (themeScrollBars != null)
				{
					themeScrollBars.ScrollBars = value;
					// Forced bars only make sense while themed scrolling is active, so they are
					// cleared otherwise.
					if (!ThemeScrollActive)
					{
						this.themeScrollBars.ForceVerticalScrollBar = false;
						this.themeScrollBars.ForceHorizontalScrollBar = false;
					}
				}
				bHorz = (this.scrollBars == ScrollBars.Horizontal ||
					this.scrollBars == ScrollBars.Both);
				bVert = (this.scrollBars == ScrollBars.Vertical ||
					this.scrollBars == ScrollBars.Both);

				// Clearing the recorded client size defeats the unchanged-size early exit in the
				// ScrollSize setter, so the bars are rebuilt for the new axes even though the
				// content size is the same.
				scrollClientSize = Size.Empty;
				ScrollSize = this.scrollSize;
				// update the UI
				this.Invalidate();
				// The ThemeScrollActive setter acts only on a change, so switching it off and on
				// again reapplies the forced-bar flags from the new bHorz and bVert.
				if (ThemeScrollActive)
				{
					//make sure scrollbars are being updated
					ThemeScrollActive = false;
					ThemeScrollActive = true;
				}
			}
		}
		#endregion ** ScrollBars
		#region ** ScrollPosition
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Point ScrollPosition
		{
			// Values are the negated bar positions, so they are zero or negative; content scrolled
			// 50 px down reads as Y = -50.
			get { return this.scrollPoint; }
			set { this.SetScrollPoint(value); }
		}
		/// <summary>
		/// Updated at the end of each scroll that SetScrollPoint actually carries out.
		/// </summary>
		internal Point LastScrollPosition
		{
			get { return scrollPositionAfterScroll; }
			private set { scrollPositionAfterScroll = value; }
		}
		#endregion ** ScrollPosition
		#region ** BorderStyle
		/// <summary>
		/// Gets or sets the type of border around the control.
		/// </summary>
		[C1Description("BorderStyle", "Gets or sets the type of border around the control.")]
		[DefaultValue(BorderStyleEnum.FixedSingle)]
		[C1Category("Appearance")]
		public virtual BorderStyleEnum BorderStyle
		{
			get
			{
				return this.borderStyle;
			}
			set
			{
				// UpdateStyles re-reads CreateParams, which turns the enum into border style bits,
				// and FrameChanged makes Windows recompute the non-client frame. Reading Handle
				// creates the window handle if it does not exist yet.
				if (this.borderStyle != value)
				{
					this.borderStyle = value;
					this.UpdateStyles();
					Win32.FrameChanged(this.Handle);
				}
			}
		}
		#endregion ** BorderStyle
		#region ** ScrollBarsVisible
		[Browsable(false)]
		public ScrollBars ScrollBarsVisible
		{
			get
			{
				// While themed scrolling is active, this reports the configured bars instead of
				// measuring which bars are shown.
				if (ThemeScrollActive)
				{
					if (!ThemeScrollBars.Use)
						return ScrollBars;

					return ThemeScrollBars.ScrollBars;
				}

				bool visibleHorz;
				bool visibleVert;
				// Otherwise the themed helper or the native window is asked which bars are
				// actually displayed.
				if (ThemeScrollBars.Use)
				{
					visibleHorz = ThemeScrollBars.HorizontalScrollBarIsVisible;
					visibleVert = ThemeScrollBars.VerticalScrollBarIsVisible;
				}
				else
				{
					visibleHorz = Win32.GetScrollVisible(Handle, SB_HORZ);
					visibleVert = Win32.GetScrollVisible(Handle, SB_VERT);
				}
				if (visibleHorz && visibleVert)
					return ScrollBars.Both;
				if (visibleHorz)
					return ScrollBars.Horizontal;
				if (visibleVert)
					return ScrollBars.Vertical;
				return ScrollBars.None;
			}
		}
		#endregion ** ScrollBarsVisible

		#endregion ** properties

		#region ** methods

		#region ** Begin/EndUpdate

		/// <summary>
		/// Locks scrollbars positions, and updates Size and Position when EndUpdate is called
		/// </summary>
		public virtual void BeginUpdate()
		{
			// Calls nest as a counter. While the counter is above zero, the ScrollSize setter and
			// SetScrollPoint only store their values.
			beginUpdateCount++;
		}

		public virtual void EndUpdate()
		{
			// Extra EndUpdate calls are clamped at zero. When the count reaches zero, the stored
			// size and position are passed back through their setters and the control is
			// repainted.
			beginUpdateCount--;

			if (beginUpdateCount <= 0)
			{
				beginUpdateCount = 0;
				ScrollSize = this.scrollSize;
				ScrollPosition = this.scrollPoint;
				Invalidate();
			}
		}

		/// <summary>
		/// Meant for a using block: BeginUpdate runs now and EndUpdate runs on Dispose.
		/// </summary>
		public IDisposable DeferUpdate()
		{
			return new DeferredUpdate(this);
		}

		#endregion ** Begin/EndUpdate

		#region ** OnInvalidate helpers
		/// <summary>
		/// Runs after every WM_PAINT, so the dirty list only describes what is still unpainted
		/// since the last paint.
		/// </summary>
		private void ResetScrollDirty()
		{
			if (UseScrollWindow)
			{
				scrollDirty = false;
				if (scrollDirtyRects.Count > 0)
					scrollDirtyRects.Clear();
			}
		}

		/// <summary>
		/// Returns false when more than SCROLL_DELTA (10) rectangles are pending, or when any one
		/// of them is as wide or as tall as the scroll window. For a 300x200 window, a pending
		/// 300x20 strip gives false, and SetScrollPoint then repaints everything instead of
		/// shifting.
		/// </summary>
		private bool IsValidScrollDirtyRects(Rectangle scrollWindowRect)
		{
			if (scrollDirtyRects.Count > SCROLL_DELTA)
				return false;
			foreach (Rectangle r in scrollDirtyRects)
			{
				if (r.Width >= scrollWindowRect.Width || r.Height >= scrollWindowRect.Height)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Painting helper. Outside a pixel-shift paint every rectangle counts as needing paint.
		/// After a shift, only rectangles that overlap a recorded dirty rectangle do, and with an
		/// empty list nothing does.
		/// </summary>
		internal bool IntersectsInvalidatedRect(Rectangle rc)
		{
			if (!UseScrollWindow || !scrollDirty)
				return true;
			foreach (Rectangle r in scrollDirtyRects)
			{
				if (r.IntersectsWith(rc))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Filled by OnInvalidated and by SetScrollPoint with rectangles moved along with the
		/// shifted pixels.
		/// </summary>
		internal void AddInvalidatedRect(Rectangle rc)
		{
			scrollDirtyRects.Add(rc);
		}

		/// <summary>
		/// Holds rectangles invalidated while OnScroll runs, so SetScrollPoint can offset them by
		/// the same amount the pixels move.
		/// </summary>
		internal void AddScrollingRect(Rectangle rc)
		{
			paintedRectangles.Add(rc);
		}
		internal bool ContainsScrollingRect(Rectangle rc)
		{
			return paintedRectangles.Contains(rc);
		}
		#endregion ** OnInvalidate helpers

		#region ** internal properties helpers
		/// <summary>
		/// True only while SetScrollPoint is dispatching OnScroll with pixel shifting enabled for
		/// that scroll.
		/// </summary>
		internal bool IsScrollWindowing
		{
			get
			{
				return UseScrollWindow && scrollingByUser;
			}
		}

		/// <summary>
		/// When no scroll is running and nothing is dirty, this is the whole scrollable area.
		/// Otherwise the rectangle is clipped to ancestors and the screen, computed on demand and
		/// cached until SetScrollPoint clears it at its end.
		/// </summary>
		internal Rectangle ScrollableVisibleRect
		{
			get
			{
				if (!scrollingByUser && !scrollDirty)
					return this.ScrollableRectangle;

				if (!scrollWindowRect.HasValue)
					scrollWindowRect = CalculateScrollWindow(this, this.ScrollableRectangle);
				return scrollWindowRect.Value;
			}
			private set
			{
				scrollWindowRect = value;
			}
		}

		internal bool IsRightToLeftLayout
		{
			get
			{
				return this.RightToLeft == RightToLeft.Yes;
			}
		}

		/// <summary>
		/// The setter writes the counter directly, so lowering it here does not reapply the stored
		/// size and position the way EndUpdate does.
		/// </summary>
		internal int UpdateDepth
		{
			get { return beginUpdateCount; }
			set { beginUpdateCount = value; }
		}

		internal bool ScrollTrackEnabled
		{
			get
			{
				return scrollTrack;
			}
			set
			{
				scrollTrack = value;
			}
		}

		/// <summary>
		/// The tip window is created on the first enable. Disabling also hides it, and if creation
		/// failed the property keeps reading false.
		/// </summary>
		internal bool ScrollTipsEnabled
		{
			get
			{
				return scrollTip != null && scrollTip.Enabled;
			}
			set
			{
				if (value != ScrollTipsEnabled)
				{
					if (scrollTip == null && value)
						LoadScrollTip();
					if (scrollTip != null)
					{
						scrollTip.Enabled = value;
						if (!value)
							scrollTip.Visible = false;
					}
				}
			}
		}

		internal string ScrollTipTextInternal
		{
			get
			{
				return scrollTipText;
			}
			set
			{
				scrollTipText = value;
			}
		}
		#endregion  ** internal properties helpers

		#region ** [obsolete] scrollbar related
		/// <summary>
		/// Acts only when the value changes. Switching on forces the configured bars visible
		/// through the helper, or, without a helper, gives both native bars a fixed large range and
		/// a SCROLL_DELTA page. In both directions the recorded client size is cleared and
		/// ScrollSize reapplied, so the bars are rebuilt, then the frame is recalculated.
		/// </summary>
		internal bool ThemeScrollActive
		{
			get { return themeScrollActive; }
			set
			{
				if (value != themeScrollActive)
				{
					themeScrollActive = value;
					if (value)
					{
						if (this.themeScrollBars != null)
						{
							this.themeScrollBars.ForceVerticalScrollBar = bVert;
							this.themeScrollBars.ForceHorizontalScrollBar = bHorz;
						}
						else
						{
							UpdateScrollSize(false, 32767, SCROLL_DELTA);
							UpdateScrollSize(true, 32767, SCROLL_DELTA);
						}
					}
					else
					{
						if (this.themeScrollBars != null)
						{
							this.themeScrollBars.ForceVerticalScrollBar = false;
							this.themeScrollBars.ForceHorizontalScrollBar = false;
						}
					}

					scrollClientSize = Size.Empty;
					ScrollSize = this.scrollSize;
					Win32.FrameChanged(Handle);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Size ScrollSize
		{
			get
			{
				return this.scrollSize;
			}
			set
			{
				// Native bar path. When the themed helper is in use, the size is only stored and
				// forwarded below.
				if (this.themeScrollBars == null || !this.themeScrollBars.Use)
				{
					if (IsHandleCreated)
					{
						// Inside BeginUpdate the size is only stored; EndUpdate reapplies it.
						if (this.beginUpdateCount > 0)
						{
							this.scrollSize = value;
							return;
						}

						// Nothing is done when both the size and the client area match the last
						// pass, unless a size was parked before the handle existed.
						if (!sizeChangeWaiting && value == this.scrollSize && ClientSize == this.scrollClientSize)
							return;

						// Updating the bars changes the client size, which re-enters this setter
						// through OnSizeChanged; the inScrollSizeUpdate flag cuts that loop.
						if (inScrollSizeUpdate)
						{
							return;
						}
						inScrollSizeUpdate = true;
						//one last thing to check: does the mouse remain pressed over the scroll thumb ?
						//in that case, don't change it or the thumb will swap to another position on the scrollbar
						//even though it is still below the mouse cursor.
						if (!scrollingByUser || !Capture || Control.MouseButtons == MouseButtons.None)
						{
							if (!vertThumbTracking)
								UpdateScrollSize(true, 0, 0);
							if (!horzThumbTracking)
								UpdateScrollSize(false, 0, 0);
						}
						// adjust scrollbar size until the client size settles
						Size sizeBefore = ClientSize;

						// Showing or hiding one bar shrinks the client area along the other axis,
						// which may bring in the other bar, so the bars are refitted up to five
						// times until ClientSize stops changing. For example, 500x300 content in a
						// 400x300 client brings in the horizontal bar. The shorter client then
						// needs the vertical bar too, and the next pass settles.
						for (int i = 0; i < 5; ++i)
						{
							UpdateScrollSize(true, value.Height, sizeBefore.Height + 1);
							UpdateScrollSize(false, value.Width, sizeBefore.Width + 1);
							if (sizeBefore == ClientSize)
								break;
							sizeBefore = ClientSize;
						}
						// A bar skipped during tracking is not reset above, so its non-client area
						// is redrawn explicitly.
						if (vertThumbTracking)
						{
							Win32.RedrawWindowNonClientArea(Handle);
						}
						if (horzThumbTracking)
						{
							Win32.RedrawWindowNonClientArea(Handle);
						}

						// ClientSizeChanged is raised once here, after the bars have settled,
						// instead of for each intermediate size.
						this.scrollSize = value;
						if (this.scrollClientSize != ClientSize)
						{
							this.scrollClientSize = ClientSize;
							// base is called directly because this class's own OnClientSizeChanged
							// suppresses the event while inScrollSizeUpdate is set.
							base.OnClientSizeChanged(EventArgs.Empty);
						}

						// Reapplying the stored position clamps it to the new bar ranges.
						UpdateScrollPosition();
						Win32.FrameChanged(Handle);
						inScrollSizeUpdate = false;
					}
					else
					{
						// Without a handle there are no bars to size, so the value is parked and
						// OnHandleCreated applies it.
						sizeChangeWaiting = true;
						this.scrollSize = value;
					}

					return;

				}

				this.scrollSize = value;
				themeScrollBars.SetScrollSize(this.scrollSize);
			}
		}
		/// <summary>
		/// Small step per axis, used by the mouse wheel and by line-up/line-down commands.
		/// </summary>
		internal Size WheelStep
		{
			get
			{
				return scrollSmallChange;
			}
			set
			{
				scrollSmallChange = value;
			}
		}

		/// <summary>
		/// When true, OnInvalidated records dirty rectangles and SetScrollPoint may shift pixels.
		/// SetScrollPoint overwrites it temporarily while dispatching OnScroll.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected internal bool UseScrollWindow
		{
			get;
			set;
		}

		/// <summary>
		/// SetScrollPoint reads positions back from the bars, so reapplying the current point
		/// clamps it to the present ranges.
		/// </summary>
		protected void UpdateScrollPosition()
		{
			this.SetScrollPoint(this.scrollPoint);

		}

		/// <summary>
		/// The last position requested of SetScrollPoint, recorded before any veto in
		/// OnBeforeScroll and before clamping.
		/// </summary>
		internal Point PendingScrollPosition
		{
			get
			{
				return posAfterScroll;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected internal bool VerticalScrollBarIsVisible
		{
			get
			{
				if (this.themeScrollBars.Use)
					return this.themeScrollBars.VerticalScrollBarIsVisible;
				// Native path: reads the WS_VSCROLL style bit, and reports false before the handle
				// exists.
				return IsHandleCreated && (Win32.GetWindowLong(Handle, Win32.GWL_STYLE) & Win32.WS_VSCROLL) != 0;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int VerticalScrollBarWidth
		{
			get
			{
				if (this.themeScrollBars.Use)
					return this.themeScrollBars.VerticalScrollBarWidth;
				return SystemInformation.VerticalScrollBarWidth;
			}
		}
		#endregion ** [obsolete] scrollbar related

		#region ** protected helper methods [obsolete]

		internal void DrawButtonFace(Graphics g, Rectangle r, ButtonState rawState)
		{
			RenderHelper.DrawComboButton(g, r, rawState);
		}

		internal void DrawButtonBorder(Graphics g, Rectangle r, ButtonState rawState)
		{
			RenderHelper.DrawPushButton(g, r, rawState);
		}

		internal void DrawHeaderItem(Graphics g, Rectangle r,
			int state, bool intersectRootPanel = false)
		{
			RenderHelper.DrawHeaderItem(g, r, SystemBrushes.Control,
				Border3DStyle.Flat, state,
				IsRightToLeftLayout, intersectRootPanel);
		}

		/// <summary>
		/// Adds the thickness of any bar the content will need, so the requested area stays free of
		/// bars. Example: asking for 200x100 with content 300x80 adds the bar height to y because
		/// 300 &gt; 200; 80 is not greater than the new height, so x is unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void SetClientSizeCore(int x, int y)
		{
			if (this.scrollSize.Width > x)
			{
				y += SystemInformation.HorizontalScrollBarHeight;
			}

			if (this.scrollSize.Height > y)
			{
				x += SystemInformation.VerticalScrollBarWidth;
			}

			base.SetClientSizeCore(x, y);
		}
		#endregion ** protected helper methods

		#region ** overrides
		/// <summary>
		/// Theme has changed
		/// </summary>
		protected virtual void OnThemeChanged()
		{

		}

		/// <summary>
		/// Ime composition
		/// </summary>
		protected virtual void OnImeStartComposition()
		{

		}

		/// <summary>
		/// During OnScroll dispatch a rectangle goes into both lists, so after the pixel shift it
		/// can be offset and recorded again at its new place.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnInvalidated(InvalidateEventArgs e)
		{
			if (UseScrollWindow)
			{
				if (scrollingByUser)
					AddScrollingRect(e.InvalidRect);
				AddInvalidatedRect(e.InvalidRect);
			}
			base.OnInvalidated(e);
		}

		/// <summary>
		/// The default repaints everything. SetScrollPoint calls this once per scroll with the axes
		/// that moved.
		/// </summary>
		protected virtual void OnScroll(ScrollBars sb)
		{
			Invalidate();
		}

		/// <summary>
		/// A resize refits the bars. During the ScrollSize loop itself, both the refit and the
		/// SizeChanged event are skipped to avoid re-entry.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			if (!inScrollSizeUpdate)
			{
				ScrollSize = this.scrollSize;
				base.OnSizeChanged(e);
			}

		}

		protected virtual void OnScrollTip(int newValue)
		{
		}

		/// <summary>
		/// A parked size wins and returns here. On the native path its ScrollSize pass ends by
		/// reapplying the stored position through UpdateScrollPosition.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			if (sizeChangeWaiting)
			{
				ScrollSize = scrollSize;
				sizeChangeWaiting = false;
				return;
			}

			if (positionChangeWaiting)
			{
				UpdateScrollPosition();
				positionChangeWaiting = false;
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// lines = delta × wheel lines ÷ WHEEL_DELTA. A notch of 120 with 3 lines per notch
			// gives 3; Shift multiplies by 10 to 30, and with the default step that moves 300 px.
			// A delta of -120 gives negative lines, which scroll toward the content end.
			int lines = e.Delta * SystemInformation.MouseWheelScrollLines
				/ Win32.WHEEL_DELTA;

			// Small deltas such as those from touchpads round to zero, so at least one line in the
			// wheel direction is used.
			if (lines == 0)
				lines = Math.Sign(e.Delta);

			if ((Control.ModifierKeys & Keys.Shift) != 0)
				lines *= SCROLL_DELTA;

			Point pos = ScrollPosition;
			bool changed = false;
			Point oldPos = ScrollPosition;
			// Ctrl scrolls horizontally instead of vertically.
			if ((Control.ModifierKeys & Keys.Control) != 0)
			{
				pos.X += lines * scrollSmallChange.Width;
				changed = true;
			}
			else
			{
				pos.Y += lines * scrollSmallChange.Height;
			}

			ScrollPosition = pos;
			// The event is marked handled only if the position actually moved, so at a scroll
			// limit the wheel can still reach other handlers.
			if (changed ? oldPos.X != ScrollPosition.X : oldPos.Y != ScrollPosition.Y)
			{
				HandledMouseEventArgs he = e as HandledMouseEventArgs;
				if (he != null)
					he.Handled = true;
			}
			base.OnMouseWheel(e);
		}

		/// <summary>
		/// Suppressed during the ScrollSize refit; the setter raises the event once through base
		/// afterwards.
		/// </summary>
		protected override void OnClientSizeChanged(EventArgs e)
		{
			if (!inScrollSizeUpdate)
			{
				base.OnClientSizeChanged(e);
			}
		}

		/// <summary>
		/// Derived controls can narrow the area whose pixels are shifted for a given dx and dy. The
		/// default uses the whole scrollable area.
		/// </summary>
		protected virtual Rectangle BuildScrollableRectangle(int dx, int dy)
		{
			return ScrollableRectangle;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Rectangle ScrollableRectangle
		{
			get
			{
				return base.ClientRectangle;
			}
		}

		/// <summary>
		/// Turns a scroll command into a new bar position, which may be outside the range
		/// (int.MaxValue, negative values). The caller reads the accepted position back from the
		/// bar. Example: vertical SB_LINEUP at 40 with a step of 10 gives 30. On horizontal bars
		/// with RightToLeft, line and page steps change sign.
		/// </summary>
		protected virtual int OnChangeScrollBarPosition(int cmd, bool verticalBar, int curPos, int trackPos)
		{
			switch (cmd)
			{
				case SB_TOP:
					return 0;
				case SB_BOTTOM:
					return int.MaxValue;
				case SB_THUMBPOSITION:
					return trackPos;
				case SB_THUMBTRACK:
					// With tracking off, dragging the thumb leaves the content where it is until
					// SB_THUMBPOSITION arrives on release.
					if (!scrollTrack)
						return curPos;
					return trackPos;
				case SB_LINEUP:
					if (verticalBar)
						return curPos - scrollSmallChange.Height;
					else
					{
						int w = scrollSmallChange.Width;
						return curPos - (RightToLeft == RightToLeft.Yes ? -w : w);
					}
				case SB_LINEDOWN:
					if (verticalBar)
						return curPos + scrollSmallChange.Height;
					else
					{
						int w = scrollSmallChange.Width;
						return curPos + (RightToLeft == RightToLeft.Yes ? -w : w);
					}
				case SB_PAGEUP:
					if (verticalBar)
						return curPos - ScrollableRectangle.Height;
					else
					{
						int w = ScrollableRectangle.Width;
						return curPos - (RightToLeft == RightToLeft.Yes ? -w : w);
					}
				case SB_PAGEDOWN:
					if (verticalBar)
						return curPos + ScrollableRectangle.Height;
					else
					{
						int w = ScrollableRectangle.Width;
						return curPos + (RightToLeft == RightToLeft.Yes ? -w : w);
					}
				case SB_ENDSCROLL:
					return curPos;
				default:
					return curPos;
			}
		}

		#endregion ** overrides

		#region ** private stuff
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams baseParams = base.CreateParams;
				// XpThemes also uses WS_BORDER to reserve the frame, and WmPaint then draws its
				// own border over it.
				baseParams.Style |= Win32.WS_CLIPSIBLINGS | Win32.WS_CLIPCHILDREN;
				switch (this.borderStyle)
				{
					case BorderStyleEnum.FixedSingle:
					case BorderStyleEnum.XpThemes:
						baseParams.Style |= Win32.WS_BORDER;
						break;
					case BorderStyleEnum.Light3D:
						baseParams.ExStyle |= Win32.WS_EX_STATICEDGE;
						break;
					case BorderStyleEnum.Fixed3D:
						baseParams.ExStyle |= Win32.WS_EX_CLIENTEDGE;
						break;
				}

				return baseParams;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				// For these non-client and mouse messages, default processing runs first and the
				// themed helper adjusts the result or reacts afterwards.
				case Win32.WM_NCCALCSIZE:
					base.WndProc(ref m);
					if (themeScrollBars != null)
						this.themeScrollBars.NcCalcSize(ref m);
					return;
				case Win32.WM_NCHITTEST:
					base.WndProc(ref m);
					if (themeScrollBars != null)
						this.themeScrollBars.NcHitTest(ref m);
					return;
				case Win32.WM_NCPAINT:
					// Non-client painting is handled entirely in WmPaint.
					WmPaint(ref m);
					return;
				case Win32.WM_NCMOUSEHOVER:
					base.WndProc(ref m);
					if (themeScrollBars != null)
						themeScrollBars.NcMouseHover(ref m);
					return;
				case Win32.WM_MOUSEMOVE:
					base.WndProc(ref m);
					if (themeScrollBars != null)
						themeScrollBars.MouseMove(ref m);
					return;
				case Win32.WM_NCMOUSEMOVE:
					base.WndProc(ref m);
					if (themeScrollBars != null)
						themeScrollBars.NcMouseMove(ref m);
					return;
				case Win32.WM_NCMOUSELEAVE:
					base.WndProc(ref m);
					if (themeScrollBars != null)
						themeScrollBars.NcMouseLeave(ref m);
					return;
				// do not use default processing
				case Win32.WM_NCLBUTTONDOWN:
				case Win32.WM_NCLBUTTONDBLCLK:
					// Themed bars handle non-client clicks themselves and skip default processing,
					// so the native bar logic does not act on them.
					if (themeScrollBars != null && this.themeScrollBars.Use)
					{
						this.themeScrollBars.NcLButtonDown(ref m);
						return;
					}
					break;
				case Win32.WM_LBUTTONUP:
				case Win32.WM_NCLBUTTONUP:
					base.WndProc(ref m);
					this.themeScrollBars.LButtonUp(ref m);
					return;
				case Win32.WM_THEMECHANGED:
					OnThemeChanged();
					break;
				case Win32.WM_IME_STARTCOMPOSITION:
					OnImeStartComposition();

					break;
				case WM_HSCROLL:
				case WM_VSCROLL:
					// Scroll messages are never passed to the base class, and are ignored while
					// SetScrollPoint is dispatching a scroll, so a scroll cannot start inside
					// another.
					if (!scrollingByUser)
						HandleScrollBarMessage(m);
					return;
				case Win32.WM_MOUSEWHEEL:
					{
						// Ctrl selects the horizontal axis. When that axis cannot scroll, the
						// message falls through to default processing.
						bool horz = (Control.ModifierKeys & Keys.Control) != 0;
						if ((!horz && bVert) || (horz && bHorz))
						{
							int x = Win32.GET_X_LPARAM(m.LParam);
							int y = Win32.GET_Y_LPARAM(m.LParam);
							int delta = Win32.GET_WHEEL_DELTA_WPARAM(m.WParam);
							// MouseEventArgs is built from the raw message, whose coordinates are
							// screen coordinates.
							OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, x, y, delta));
							return;
						}
					}
					break;
				case WM_GETDLGCODE:
					// Requests arrow keys and characters, so dialog keyboard navigation does not
					// consume them.
					m.Result = new IntPtr(DLGC_WANTARROWS | DLGC_WANTCHARS);
					return;
			}

			base.WndProc(ref m);
			// Once a paint has run, the dirty rectangles it served are discarded.
			if (m.Msg == Win32.WM_PAINT)
			{
				ResetScrollDirty();
			}

		}

		private void WmPaint(ref Message m)
		{
			IntPtr dc = IntPtr.Zero;
			// With XpThemes, either the helper paints the bars or default painting draws the
			// native bars. In both cases the custom border is then drawn on the window DC.
			if (BorderStyle == BorderStyleEnum.XpThemes)
			{
				if (themeScrollBars != null && this.themeScrollBars.Use)
				{
					dc = GetWindowDC(ref m);
					this.themeScrollBars.NcPaint(dc);
				}
				else
				{
					if (bHorz || bVert)
						base.WndProc(ref m);
					dc = GetWindowDC(ref m);
				}

				DrawBorders(dc);
				ReleaseWindowDC(ref m, dc);
			}
			else
			{
				// Other border styles keep the default frame, and the helper paints on top of it.
				base.WndProc(ref m);
				dc = GetWindowDC(ref m);
				if (themeScrollBars != null)
					this.themeScrollBars.NcPaint(dc);

				ReleaseWindowDC(ref m, dc);
			}

			// Reports the non-client paint as handled.
			m.Result = new IntPtr(1);

		}

		private IntPtr GetWindowDC(ref Message m)
		{
			// For WM_NCPAINT, WParam is the update region, and the value 1 means the whole window,
			// so a plain window DC is used then.
			var region = m.WParam;
			uint flags = DCX_WINDOW | DCX_CLIPSIBLINGS | DCX_PARENTCLIP | DCX_INTERSECTRGN;

			IntPtr dc = Win32.GetDCEx(m.HWnd, region, flags);
			if (m.WParam == (IntPtr)1)
				dc = Win32.GetWindowDC(m.HWnd);

			return dc;
		}

		private void ReleaseWindowDC(ref Message m, IntPtr dc)
		{
			if (dc != IntPtr.Zero)
				Win32.ReleaseDC(m.HWnd, dc);
		}

		private void DrawBorders(IntPtr dc)
		{
			// The border is drawn over the full window extent from the window origin, after
			// refreshing the cached bounds.
			if (dc != IntPtr.Zero)
				using (Graphics g = Graphics.FromHdc(dc))
				{
					UpdateBounds();
					Rectangle exten = new Rectangle(Point.Empty, Size);
					RenderHelper.DrawTextBoxBorder(g, exten, Enabled);

				}
		}

		private void HandleScrollBarMessage(Message m)
		{
			bool horizontal = (m.Msg == WM_HSCROLL);

			// The scroll command is in the low word of WParam.
			int cmd = (int)(m.WParam.ToInt64() & 0xFFFF);

			uint sbidx = horizontal ? SB_HORZ : SB_VERT;
			int curpos = GetScrollBarPos(sbidx);
			int trackpos = GetScrollBarTrackPos(sbidx);

			int newValue = OnChangeScrollBarPosition(cmd, !horizontal, curpos, trackpos);

			switch (cmd)
			{
				case SB_ENDSCROLL:
					if (scrollTip != null && scrollTip.Visible)
						scrollTip.Visible = false;
					break;
				case SB_THUMBTRACK:
					// While the thumb is dragged, the tracking flags stop ScrollSize from resetting
					// that bar, so the thumb stays under the cursor; SB_THUMBPOSITION clears them.
					if (sbidx == SB_VERT)
					{
						this.vertThumbTracking = true;
						if (ScrollTipsEnabled)
							ShowScrollTip(trackpos);
					}
					else if (sbidx == SB_HORZ)
						this.horzThumbTracking = true;
					else if (sbidx == SB_BOTH)
					{
						this.vertThumbTracking = true;
						this.horzThumbTracking = true;
					}
					break;
				case SB_THUMBPOSITION:
					if (sbidx == SB_VERT)
						this.vertThumbTracking = false;
					else if (sbidx == SB_HORZ)
						this.horzThumbTracking = false;
					else if (sbidx == SB_BOTH)
					{
						this.vertThumbTracking = false;
						this.horzThumbTracking = false;
					}
					break;
			}

			// The view moves only when the command changes the bar. The new point comes from the
			// positions the bars accepted, and a disabled axis keeps its previous offset.
			if (newValue != curpos)
			{
				SetScrollBarPos(sbidx, newValue);

				Point p = this.scrollPoint;
				if (bHorz)
					p.X = -GetScrollBarPos(SB_HORZ);
				if (bVert)
					p.Y = -GetScrollBarPos(SB_VERT);
				ScrollPosition = p;
			}
		}

		/// <summary>
		/// Finds the part of the candidate area whose pixels are really on screen: clipped to the
		/// client area, to every ancestor's client area and then to the screen working area. If the
		/// area is partly off screen and there are several monitors, empty is returned so no shift
		/// happens. With one monitor the area is cut to the working area.
		/// </summary>
		private Rectangle CalculateScrollWindow(Control ctl, Rectangle scrollWindowCand)
		{
			var screen = Screen.FromControl(this);
			if (screen == null)
				return Rectangle.Empty;
			Rectangle overLap = Rectangle.Intersect(ctl.ClientRectangle, scrollWindowCand);
			overLap = ClipToParents(ctl, overLap);

			Rectangle scrnRect = RectangleToScreen(overLap);
			if (!screen.WorkingArea.Contains(scrnRect))
			{
				if (Screen.AllScreens.Length > 1)
					return Rectangle.Empty;

				scrnRect = Rectangle.Intersect(screen.WorkingArea, scrnRect);

				return RectangleToClient(scrnRect);
			}

			return overLap;
		}

		/// <summary>
		/// Recurses up the parent chain. The rectangle is moved into parent coordinates,
		/// intersected with the parent client area, clipped further up and then moved back.
		/// </summary>
		private Rectangle ClipToParents(Control ctl, Rectangle scrollWindowCand)
		{
			Control parent = ctl.Parent;
			if (parent != null)
			{
				int x = ctl.Bounds.X;
				int y = ctl.Bounds.Y;
				// For a maximized form inside an MDI client, negative location values are treated
				// as zero.
				if (parent is MdiClient)
				{
					Form c = ctl as Form;
					if (c != null && c.WindowState == FormWindowState.Maximized)
					{
						x = Math.Max(0, x);
						y = Math.Max(0, y);
					}
				}

				scrollWindowCand.Offset(+x, +y);
				scrollWindowCand = ClipToParents(parent, Rectangle.Intersect(parent.ClientRectangle, scrollWindowCand));

				scrollWindowCand.Offset(-x, -y);
			}

			return scrollWindowCand;
		}

		private void SetScrollPoint(Point pos)
		{
			if (IsHandleCreated)
			{
				// Recorded before OnBeforeScroll can cancel the move.
				posAfterScroll = pos;
				CancelEventArgs ce = new CancelEventArgs();
				// OnBeforeScroll and OnAfterScroll run only for a real change; cancelling drops
				// the request without touching the bars.
				bool posChanged = this.scrollPoint != pos;
				if (posChanged)
					OnBeforeScroll(ce);

				if (ce.Cancel)
					return;

				// Inside BeginUpdate only the point is stored; EndUpdate applies it.
				if (beginUpdateCount > 0)
				{
					this.scrollPoint = pos;
					return;
				}

				SetScrollBarPos(SB_HORZ, -pos.X);
				SetScrollBarPos(SB_VERT, -pos.Y);

				// These read back the positions the bars actually accepted, so a value past the
				// range comes back clamped.
				int horzPos = GetScrollBarPos(SB_HORZ);
				int vertPos = GetScrollBarPos(SB_VERT);

				// For an axis whose bar is disabled, the offset is computed from content minus
				// client and clamped at zero. Example: pos.X = -500, content 800, client 600 gives
				// min(500, 200) = 200, so X becomes -200.
				if (!bHorz)
				{
					horzPos = Math.Min(-pos.X, this.scrollSize.Width - ClientSize.Width);
					if (horzPos < 0)
						horzPos = 0;
				}
				if (!bVert)
				{

					vertPos = Math.Min(-pos.Y, this.scrollSize.Height - ClientSize.Height);
					if (vertPos < 0)
						vertPos = 0;
				}
				Point newPos = new Point(-horzPos, -vertPos);

				if (newPos == this.scrollPoint)
				{
					// No need to shift anything
					return;
				}

				// dx and dy are positive when the content moves right or down, that is, toward its
				// start.
				int dx = newPos.X - this.scrollPoint.X;

				int dy = newPos.Y - this.scrollPoint.Y;

				Win32.RECT scrollWindow = (Win32.RECT)Rectangle.Empty;

				// Pixel shifting also moves any background image with the content, and is not used
				// in RightToLeft layout.
				bool shouldScroll = UseScrollWindow && BackgroundImage == null && !IsRightToLeftLayout;
				if (shouldScroll)
				{
					scrollWindow = (Win32.RECT)(ScrollableVisibleRect = CalculateScrollWindow(this, BuildScrollableRectangle(dx, dy)));
					if (scrollWindow.Width <= 0)
						shouldScroll = false;
				}

				if (shouldScroll)
				{
					// If the shift is as large as the window, no pixels can be reused. Too many or
					// too large pending dirty areas also make a full repaint preferable.
					if (Math.Abs(dx) >= scrollWindow.Width || Math.Abs(dy) >= scrollWindow.Height)
						shouldScroll = false;
					else
						shouldScroll = IsValidScrollDirtyRects((Rectangle)scrollWindow);
				}

				// Flushes pending painting first, so the pixels that are copied are current.
				if (shouldScroll && Controls.Count > 0)
					Update();

				// scrollingByUser marks the OnScroll dispatch: OnInvalidated also records into
				// paintedRectangles, IsScrollWindowing turns true, and scroll messages are
				// ignored.
				scrollingByUser = true;
				this.scrollPoint = newPos;
				paintedRectangles.Clear();

				// During OnScroll, UseScrollWindow reflects whether this scroll will shift pixels,
				// so invalidations are recorded only when needed. Afterwards it is restored,
				// unless OnScroll has set it to something else itself.
				bool useScrollWindow = UseScrollWindow;
				UseScrollWindow = shouldScroll;
				if (dx != 0 && dy != 0)
					OnScroll(ScrollBars.Both);
				else if (dx != 0)
					OnScroll(ScrollBars.Horizontal);
				else if (dy != 0)
					OnScroll(ScrollBars.Vertical);

				scrollingByUser = false;
				if (shouldScroll == UseScrollWindow)
					UseScrollWindow = useScrollWindow;

				// OnScroll may have invalidated a lot, so the dirty-area check is repeated before
				// shifting.
				if (shouldScroll)
					shouldScroll = IsValidScrollDirtyRects((Rectangle)scrollWindow);

				if (Visible)
				{
					if (shouldScroll)
					{
						if (RightToLeft == System.Windows.Forms.RightToLeft.Yes)
							dx = -dx;
						Win32.ScrollWindow(Handle, ref scrollWindow, dx, dy);

						// Rectangles invalidated during OnScroll are moved with the pixels and
						// recorded at their new place.
						for (int i = 0; i < paintedRectangles.Count; ++i)
						{
							Rectangle rc = paintedRectangles[i];
							rc.Offset(dx, dy);
							AddInvalidatedRect(rc);
						}

						scrollDirty = true;

						// This reduces the window to the strip uncovered by the shift. For
						// example, dy = 20 gives a strip of the top 20 px, while dy = -20 gives
						// the bottom 20 px, with top = bottom - 20.
						if (dx > 0)
							scrollWindow.right = scrollWindow.left + dx;
						if (dy > 0)
							scrollWindow.bottom = scrollWindow.top + dy;

						if (dx < 0)
							scrollWindow.left = scrollWindow.right + dx;
						if (dy < 0)
							scrollWindow.top = scrollWindow.bottom + dy;

						// OnInvalidated is called directly instead of Invalidate, so the uncovered
						// strip is recorded in the dirty list and the Invalidated event is raised.
						OnInvalidated(new InvalidateEventArgs((Rectangle)scrollWindow));
					}
					else
					{
						Invalidate();
					}

				}
				if (posChanged)
					OnAfterScroll(ce);

				// Drops the cached visible rectangle so the next scroll computes it again.
				scrollWindowRect = default(System.Nullable<Rectangle>);
				LastScrollPosition = ScrollPosition;
			}
			else
			{
				// Without a handle the point is only stored, and OnHandleCreated applies it later.
				positionChangeWaiting = true;
				this.scrollPoint = pos;
			}
		}

		internal virtual void OnBeforeScroll(CancelEventArgs a)
		{

		}

		internal virtual void OnAfterScroll(CancelEventArgs a)
		{

		}

		/// <summary>
		/// If construction throws, the exception is swallowed and tips stay unavailable.
		/// </summary>
		private void LoadScrollTip()
		{
			try
			{
				scrollTip = new ScrollTipWindow();
				scrollTip.Enabled = false;
				scrollTip.Visible = false;
				scrollTip.BackColor = SystemColors.Info;
				scrollTip.ForeColor = SystemColors.InfoText;
				scrollTip.Font = SystemInformation.MenuFont;
			}
			catch
			{
			}
		}

		private void ShowScrollTip(int value)
		{
			if (scrollTip == null)
				return;
			// The OnScrollTip override may set scrollTipText for this value. An empty or null text
			// hides the tip.
			OnScrollTip(value);
			if (this.scrollTipText == null || this.scrollTipText.Length == 0)
			{
				scrollTip.Visible = false;
				return;
			}
			// Tabs become four spaces, and the window is resized to the label only when the text
			// changes.
			if (scrollTip.label.Text != this.scrollTipText)
			{
				scrollTip.Visible = false;
				scrollTip.label.Text = this.scrollTipText.Replace("\t", new string(' ', 4));
				scrollTip.label.AutoSize = true;
				scrollTip.ClientSize = scrollTip.label.Size;
			}
			Point popPt = Control.MousePosition;
			// The tip is vertically centered on the cursor next to the client's right edge. It
			// goes to the left of that edge when the cursor is past it (over the bar), otherwise
			// to the right of the bar, with a 5 px gap. In RightToLeft the placement is mirrored
			// around the control's left edge.
			Point pos = PointToScreen(new Point(ClientSize.Width, 0));
			pos.Y = popPt.Y - scrollTip.Height / 2;
			int vscrollWidth = SystemInformation.VerticalScrollBarWidth;
			if (popPt.X > pos.X) // cursor is near scroll bar
				pos.X -= scrollTip.Width + 5;
			else
				pos.X += vscrollWidth + 5;

			if (RightToLeft == System.Windows.Forms.RightToLeft.Yes)
			{
				int left = PointToScreen(Point.Empty).X;
				pos.X = popPt.X > left
					? left - scrollTip.Width - 5 - vscrollWidth
					: left + 5;
			}

			// move scroll tip window only when it gets farther than SCROLL_DELTA pixels from its current position
			if (Math.Abs(pos.X - ptPopupPos.X) + Math.Abs(pos.Y - ptPopupPos.Y) > SCROLL_DELTA)
			{
				scrollTip.Location = pos;
				ptPopupPos = pos;
			}
			// Making the top-level form the tip's owner keeps the tip above that form.
			Form top = TopLevelControl as Form;
			if (top != null && top.IsHandleCreated)
				Win32.SetWindowLong(scrollTip.Handle, Win32.GWL_HWNDPARENT, top.Handle);

			scrollTip.ShowTip();
		}
		private int GetScrollRange(uint bar)
		{
			return Win32.GetScrollRange(Handle, bar);
		}

		private int GetScrollBarPos(uint sc)
		{
			int ret = 0;
			if (this.themeScrollBars == null || !this.themeScrollBars.Use)
			{
				ret = Win32.GetScrollPos(Handle, sc);
				// Native RightToLeft horizontal positions are mirrored: with range 400, a raw
				// position of 100 reads as 300.
				if (sc == SB_HORZ && RightToLeft == System.Windows.Forms.RightToLeft.Yes)
					//in right to left in non right to left layout we do have to show scrollbar the other way
					ret = Win32.GetScrollRange(Handle, sc) - ret;
			}
			else if (sc == SB_VERT)
				ret = this.themeScrollBars.VerticalPosition;
			else if (sc == SB_HORZ)
				ret = this.themeScrollBars.HorizontalPosition;

			// Negative positions are reported as zero.
			if (ret < 0)
				ret = 0;
			return ret;
		}

		/// <summary>
		/// Returns the previous position on both paths. On the native path, RightToLeft mirrors the
		/// value the same way GetScrollBarPos does.
		/// </summary>
		private int SetScrollBarPos(uint sc, int value)
		{
			if (this.themeScrollBars == null || !this.themeScrollBars.Use)
			{
				if (sc == SB_HORZ && RightToLeft == System.Windows.Forms.RightToLeft.Yes)
					value = Win32.GetScrollRange(Handle, sc) - value;

				return Win32.SetScrollPos(Handle, sc, value);
			}

			int ret = 0;
			if (sc == SB_VERT)
			{
				ret = this.themeScrollBars.VerticalPosition;
				this.themeScrollBars.VerticalPosition = value;
			}
			else if (sc == SB_HORZ)
			{
				ret = this.themeScrollBars.HorizontalPosition;
				this.themeScrollBars.HorizontalPosition = value;
			}
			return ret;
		}

		private int GetScrollBarTrackPos(uint sc)
		{
			int ret = 0;
			if (this.themeScrollBars == null || !this.themeScrollBars.Use)
			{
				ret = Win32.GetTrackPos(Handle, sc);
				// Thumb drag positions are mirrored the same way as positions, so both are in the
				// same unmirrored scale.
				if (sc == SB_HORZ && RightToLeft == System.Windows.Forms.RightToLeft.Yes)
					//in right to left non right to left layout, the user will have always the feeling the draging is from left to right
					//the way the thumb moves on the scrollbar. So the track position is mirrored to conform to that feeling
					ret = Win32.GetScrollRange(Handle, sc) - ret;
			}
			else if (sc == SB_VERT)
				ret = this.themeScrollBars.VerticalTrackPosition;
			else if (sc == SB_HORZ)
				ret = this.themeScrollBars.HorizontalTrackPosition;

			return ret;
		}

		/// <summary>
		/// A disabled axis always gets range 0 and is marked not scrollable. When themed scrolling
		/// is active and both value and page are 0, both are replaced by SCROLL_DELTA.
		/// </summary>
		private int UpdateScrollSize(bool verticalBar, int value, int csize)
		{
			bool scrollable = themeScrollActive;
			if ((!bHorz && !verticalBar) || (!bVert && verticalBar))
			{
				value = 0;
				scrollable = false;
			}
			if (scrollable && value == 0 && csize == 0)
				value = csize = SCROLL_DELTA;

			return Win32.UpdateScrollSize(Handle, verticalBar ? SB_VERT : SB_HORZ,
				value, csize, scrollable);
		}
		#endregion ** private stuff

		#region ** scrolltips [obsolete]

		/// <summary>
		/// Whether to enable scroll tips.
		/// </summary>
		[C1Description("ScrollTips", "Gets or sets whether the control should display tooltips as the user scrolls vertically."), C1Category("Behavior")]
		[DefaultValue(false)]
		[Obsolete("Use the ScrollOptions property instead."), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool ScrollTips
		{
			get
			{
				// Obsolete public wrapper over ScrollTipsEnabled.
				return ScrollTipsEnabled;
			}
			set
			{
				ScrollTipsEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the control should scroll as the user drags the scrollbar thumb.
		/// </summary>
		[C1Description("ScrollTrack", "Gets or sets whether the control should scroll as the user drags the scrollbar thumb."), C1Category("Behavior")]
		[DefaultValue(true)]
		[Obsolete("Use the ScrollOptions property instead."), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool ScrollTrack
		{
			get { return ScrollTrackEnabled; }

			set { ScrollTrackEnabled = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Obsolete("Use the ShowScrollTip event instead."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ScrollTipText
		{
			get
			{
				return scrollTipText;
			}
			set
			{
				scrollTipText = value;
			}
		}
		#endregion

		#endregion


		#region field declaration

		/// <summary>
		/// Reused as the default small step, as the limit on pending dirty rectangles and as the
		/// tip movement threshold.
		/// </summary>
		const int SCROLL_DELTA = 10;
		/// <summary>
		/// Win32 bar identifiers and scroll commands as carried in WPARAM of WM_HSCROLL and
		/// WM_VSCROLL.
		/// </summary>
		private const uint SB_HORZ = 0;
		private const uint SB_VERT = 1;
		private const uint SB_BOTH = 3;
		private const int SB_LINEUP = 0;
		private const int SB_LINEDOWN = 1;
		private const int SB_PAGEUP = 2;
		private const int SB_PAGEDOWN = 3;
		private const int SB_THUMBPOSITION = 4;
		private const int SB_THUMBTRACK = 5;
		private const int SB_TOP = 6;
		private const int SB_BOTTOM = 7;
		private const int SB_ENDSCROLL = 8;
		private const int WM_HSCROLL = 0x0114;
		private const int WM_VSCROLL = 0x0115;
		private const int WM_GETDLGCODE = 0x0087;
		private const int DLGC_WANTARROWS = 0x0001;
		private const int DLGC_WANTCHARS = 0x0080;
		/// <summary>
		/// Flags for GetDCEx in GetWindowDC: window DC, clipped to siblings and parent, intersected
		/// with the update region.
		/// </summary>
		private const uint DCX_WINDOW = 0x0001;
		private const uint DCX_CLIPSIBLINGS = 0x0010;
		private const uint DCX_PARENTCLIP = 0x0020;
		private const uint DCX_INTERSECTRGN = 0x0080;
		private BorderStyleEnum borderStyle;
		private ScrollBars scrollBars;
		/// <summary>
		/// Content offset: the negated bar positions, so never positive once applied.
		/// </summary>
		private Point scrollPoint;
		private Size scrollSize;
		/// <summary>
		/// Client size at the last completed ScrollSize pass, used for its unchanged-state early
		/// exit.
		/// </summary>
		private Size scrollClientSize;
		private Size scrollSmallChange;
		private bool scrollTrack;
		private bool scrollDirty;
		/// <summary>
		/// Dirty areas since the last WM_PAINT, and the areas invalidated during the current
		/// OnScroll dispatch.
		/// </summary>
		private List<Rectangle> scrollDirtyRects = new List<Rectangle>();
		private List<Rectangle> paintedRectangles = new List<Rectangle>();
		private bool scrollingByUser;
		string scrollTipText;
		private Point ptPopupPos;
		private Rectangle? scrollWindowRect;
		private bool inScrollSizeUpdate;
		private int beginUpdateCount;
		/// <summary>
		/// Set while a thumb is dragged, so ScrollSize does not reset that bar under the cursor.
		/// </summary>
		private bool horzThumbTracking;
		private bool vertThumbTracking;
		private Point posAfterScroll;
		/// <summary>
		/// Set when size or position changed before the handle existed; OnHandleCreated replays
		/// them.
		/// </summary>
		private bool sizeChangeWaiting, positionChangeWaiting;
		private ScrollTipWindow scrollTip;
		private ThemeScrollBars themeScrollBars;
		private bool bVert;
		private bool bHorz;
		private bool themeScrollActive;
		private Point scrollPositionAfterScroll;
		#endregion

		/// <summary>
		/// Ties BeginUpdate to construction and EndUpdate to Dispose, for use with a using block.
		/// </summary>
		private class DeferredUpdate : IDisposable
		{
			public DeferredUpdate(ScrollableControl control)
			{
				this.control = control;
				control.BeginUpdate();
			}
			public void Dispose()
			{
				this.control.EndUpdate();
			}
			ScrollableControl control;
		}
	}
	#endregion ScrollableControl
}
