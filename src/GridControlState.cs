/*
 * Drives mouse interaction for a grid control: it classifies points by hit test, then runs a state
 * machine in _state through press, move and release to select cells, resize, freeze or drag rows
 * and columns, sort from headers, toggle outlines and details, and start editing. Idle moves with
 * no button arm pending resize, freeze or drag-drop states. HandleMouseDown stores a full hit test
 * in _eDown and either promotes a pending state or begins a selection or header press. Left-button
 * moves go through HandleLeftButtonDrag, HandleMouseUp commits the change, and ResetInteraction
 * clears the shared fields. Marker lines are drawn through a hatch overlay, and a timer replays
 * the pointer to autoscroll selection drags. Error text is shown through the error provider's
 * tooltip, found by reflection, or through a private ToolTip.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Util.Win;
using C1.Win.FlexGrid;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Style = C1.Win.FlexGrid.Util.Styles.Style;

internal class GridControlState : IDisposable
{
	#region --- constants ---

	/// <summary>
	/// Width in pixels of every marker line the overlay draws; each line is placed one pixel before
	/// the pointer or edge, so it straddles that position.
	/// </summary>
	internal const int LineThickness = 3;
	/// <summary>
	/// A pressed header becomes a row or column drag only once the pointer has moved more than this
	/// many pixels from the press along the drag axis.
	/// </summary>
	internal const int DragStartDistance = 10;
	/// <summary>
	/// Pixel band next to a cell edge that counts as a border hit for resizing, and the distance
	/// from the scrollable area's edge that scrolls the grid during a header drag.
	/// </summary>
	internal const int EdgeTolerance = 3;
	internal const int AutoScrollIntervalMs = 100;

	#endregion

	#region --- fields ---

	private bool _isDisposed;

	private C1FlexGridBase _g;
	/// <summary>
	/// Current step of the mouse gesture. HandleMouseMove sets the pending states while no button
	/// is down, HandleMouseDown promotes them, and HandleMouseUp or ResetInteraction return it to
	/// None.
	/// </summary>
	private MouseOperation _state;
	/// <summary>
	/// Full hit test taken at the last single left press. Mouse up, double click, editing and icon
	/// handling all read it, so a double click still sees the first click's target.
	/// </summary>
	private HitTestInfo _eDown;
	/// <summary>
	/// Header or border the gesture works on: X holds a column, Y holds a row, and -1 means unused.
	/// The resize, freeze and drag branches test which coordinate is set.
	/// </summary>
	private Point _pressedCell;
	/// <summary>
	/// Scrollable area captured when a header drag starts; drag autoscroll measures the pointer's
	/// distance to its edges.
	/// </summary>
	private Rectangle _scrollableRect;
	/// <summary>
	/// Insertion index from the last marker update: a moved row or column goes before this index,
	/// and a freeze puts the fixed-plus-frozen boundary here.
	/// </summary>
	private int _dropIndex;
	/// <summary>
	/// Inclusive limits for drop indexes; the drop-index methods clamp their result into _dropMin
	/// to _dropMax + 1.
	/// </summary>
	private int _dropMin;
	private int _dropMax;
	private System.Windows.Forms.Timer _timer;
	/// <summary>
	/// Rows that were selected when a Ctrl list-box toggle began. Each later move passes them to
	/// ApplyTreeSelection, and they are dropped when the gesture ends.
	/// </summary>
	private RowCollection _selectedRowsAtPress;
	/// <summary>
	/// Value applied to every row a Ctrl list-box drag reaches: the inverse of the pressed row's
	/// selection at press time.
	/// </summary>
	private bool _listBoxSelectValue;
	private HatchOverlay _overlay;
	/// <summary>
	/// Set when the selection began inside frozen cells, so drag targets are looked up with
	/// frozen-area hit testing until the pointer leaves that area.
	/// </summary>
	private bool _selectFrozenRows;
	private bool _selectFrozenCols;
	private ToolTip _toolTip;
	private Component _errorProvider;
	/// <summary>
	/// Footer flag taken from the last idle hover. Row resizing reads it to reverse the drag
	/// direction and the marker clamp.
	/// </summary>
	private bool _isDownFooter;
	private bool _isMouseOver;
	/// <summary>
	/// Clamp bounds for the resize marker, fixed when resizing starts. They bound the pointer along
	/// whichever axis is being resized.
	/// </summary>
	private int _minX;
	private int _maxX;

	#endregion

	#region --- ctor/dtor ---

	/// <summary>
	/// Creates the autoscroll timer, disabled until a selection drag needs it, and the overlay that
	/// draws every marker line.
	/// </summary>
	internal GridControlState(C1FlexGridBase grid)
	{
		_g = grid;

		_timer = new System.Windows.Forms.Timer();
		_timer.Interval = AutoScrollIntervalMs;
		_timer.Tick += new EventHandler(OnAutoScrollTick);

		_overlay = new HatchOverlay(grid);
	}

	~GridControlState()
	{
		Dispose(false);
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Only a disposing call releases the timer and any tooltip. The finalizer path just marks the
	/// instance disposed, and repeated calls do nothing.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (_isDisposed)
			return;

		if (disposing)
		{
			if (_timer != null)
				_timer.Dispose();

			_StopToolTipping();
		}

		_isDisposed = true;
	}

	/// <summary>
	/// The field keeps its reference here; HandleToolTip sets it to null itself after calling this.
	/// </summary>
	private void _StopToolTipping()
	{
		if (_toolTip != null)
		{
			_toolTip.RemoveAll();
			_toolTip.Dispose();
		}
	}

	#endregion

	#region --- HitTest ---

	/// <summary>
	/// Classifies a client point in three levels. Simple stops once a cell is found (Cell) or not
	/// (None). Standard adds header, resize and freeze borders. Full adds checkboxes, edit buttons,
	/// outline bar and tree, the header filter, expression and pin icons, and the column picker. A
	/// point outside ClientRectangle returns None with row and column -1. For resize hits, the row
	/// or column becomes the border's own index rather than the cell under the pointer.
	/// </summary>
	internal HitTestInfo HitTest(int x, int y, HitTestOptions mode = HitTestOptions.Full)
	{
		int r = -1;
		int c = -1;
		bool isFooter = false;
		HitTestTypeEnum htt;
		if (_g.ClientRectangle.Contains(x, y))
		{
			// get the cell
			Point pt = _g.GetCellAtPoint(x, y, true, false);
			if (pt.Y == 1)
				pt = _g.GetCellAtPoint(x, y, true, false);

			r = pt.Y;
			c = pt.X;
		}
		htt = HitTestTypeEnum.None;
		if (r > -1 && c > -1)
		{
			htt = HitTestTypeEnum.Cell;
			if (mode == HitTestOptions.Simple)
			{
				// we need cheap information
				return new HitTestInfo(x, y, r, c, htt, isFooter);
			}
			// From here on, r or c may become a border index. A freeze border overrides every type
			// except its matching resize type, so resizing wins where both apply.
			Rectangle cellRect;
			// look for headers and borders
			if (r < _g.Rows.Fixed)
			{
				htt = HitTestTypeEnum.ColumnHeader;
				int b = GetColumnBorderToResize(x, y);
				if (b >= 0)
				{
					htt = HitTestTypeEnum.ColumnResize;
					c = b;
				}
				else if (c < _g.Cols.Fixed)
				{
					b = GetRowBorderToResize(x, y);
					if (b >= 0)
					{
						htt = HitTestTypeEnum.RowResize;
						r = b;
					}
				}
			}
			else if (c < _g.Cols.Fixed)
			{
				htt = HitTestTypeEnum.RowHeader;
				int b = GetRowBorderToResize(x, y);
				if (b >= 0)
				{
					// A merged row at a resizable border counts as a footer when footers are
					// fixed; mouse handling then resizes it in the reverse direction.
					if (_g.Footers.Fixed && _g.Rows[b].IsMerged)
						isFooter = true;
					htt = HitTestTypeEnum.RowResize;
					r = b;
				}
			}

			// freeze cursors
			if (htt != HitTestTypeEnum.ColumnResize
				&& GetColBorderToFreeze(x, y) > -1)
				htt = HitTestTypeEnum.ColumnFreeze;
			else if (htt != HitTestTypeEnum.RowResize
					 && GetRowBorderToFreeze(x, y) > -1)
				htt = HitTestTypeEnum.RowFreeze;

			// more to do?
			if (mode == HitTestOptions.Standard)
				return new HitTestInfo(x, y, r, c, htt, isFooter);

			// are we over an 'active' element? like a checkbox, button or outline?
			if (htt == HitTestTypeEnum.Cell || htt == HitTestTypeEnum.ColumnHeader || htt == HitTestTypeEnum.RowHeader)
			{
				// Data cells and headers are checked for an active element. A checkbox counts only
				// inside its content rectangle, and an edit button only in a data cell whose
				// buttons are shown. An outline bar or tree symbol hit then overrides both.
				CellEditState allow = _g.cellEditor.GetAllowEditing(r, c);
				switch (allow)
				{
					case CellEditState.CheckBox:
						Style cs = _g.ResolveCellStyle(r, c);
						cellRect = _g.GetCellRectDisplay(r, c);
						if (cellRect.Height > _g.Rows[r].HeightDisplay)
							cellRect = _g.GetCellRectDisplay(r, c, false, true);
						cellRect = _g.GetCellContentRect(r, c, cs, cellRect);
						if (cellRect.Contains(x, y))
							htt = HitTestTypeEnum.Checkbox;
						break;
					case CellEditState.TextBox:
					case CellEditState.ComboBox:
					case CellEditState.ListBox:
					case CellEditState.TextBoxEx:
					case CellEditState.EditButton:
						if (htt == HitTestTypeEnum.Cell && _g.ShouldShowEditButtons(r, c, allow))
						{
							cellRect = _g.GetCellRectDisplay(r, c);
							cellRect = _g.cellEditor.GetNormalDropButtonRect(cellRect);
							if (cellRect.Contains(x, y))
								htt = HitTestTypeEnum.EditButton;
						}
						break;
				}
				if (GetOutlineBarLevel(x, y, r, c) > -1)
					htt = HitTestTypeEnum.OutlineBar;
				else if (IsOutlineTreeHit(x, y, r, c))
					htt = HitTestTypeEnum.OutlineTree;
			}
			if (htt == HitTestTypeEnum.ColumnHeader)
			{
				// look for filter icon and editor button
				cellRect = _g.GetCellRectDisplay(r, c);
				// Header icons fill a strip running inward from the far edge: filter first, then
				// expression editor, then pin. Left to right, with the edge at 200 and three
				// 16-pixel icons, filter covers x 184 and up, expression 168 to 183, and pin 152
				// to 167. An absent icon keeps width 0, so its band is empty.
				var flt = _g.columnHeaderInfo.GetColumnFilter(c);
				bool hasEditor = _g.Engine.Expression.IsExpressionEditable(c);
				bool hasPinning = _g.AllowPinning != AllowPinning.None;
				if (flt != null || hasEditor || hasPinning)
				{
					CellRange rg = (_g as C1FlexGrid).GetMergedRange(r, c);
					// Icons are tested only when glyphs are visible and both the hover cell and
					// the glyph row fall inside this header's merged range. HandleMouseMove keeps
					// HoverCell current.
					if (rg.Contains(_g.HoverCell.Y, _g.HoverCell.X) && rg.Contains(_g.Rows.GetGlyphRowIndex(), c) && _g.Rows.GlyphVisible)
					{
						int filterWidth = 0;
						int rowMapRow;
						if (flt != null)
						{
							// GlyphRow -1 means the last fixed row holds the glyphs. With no fixed
							// row, the width stays 0.
							rowMapRow = _g.Rows.GlyphRow == -1 ? _g.Rows.Fixed - 1 : _g.Rows.GlyphRow;
							if (rowMapRow >= 0)
							{
								CellStyle style = _g.GetCellStyleDisplay(rowMapRow, c);
								filterWidth = _g.Glyphs.GetIconWidth(GlyphEnum.FilterEditor, style, _g.IconsStyle);
							}

							bool isInFilterArea = _g.IsRightToLeftLayout ? x <= cellRect.X + filterWidth : x >= cellRect.Right - filterWidth;
							if (isInFilterArea)
							{
								htt = HitTestTypeEnum.FilterIcon;
								return new HitTestInfo(x, y, r, c, htt, false);
							}
						}

						int expressionWidth = 0;
						if (hasEditor)
						{
							rowMapRow = _g.Rows.GlyphRow == -1 ? _g.Rows.Fixed - 1 : _g.Rows.GlyphRow;
							if (rowMapRow >= 0)
							{
								CellStyle style = _g.GetCellStyleDisplay(rowMapRow, c);
								expressionWidth = _g.Glyphs.GetIconWidth(GlyphEnum.ExpressionEditor, style, _g.IconsStyle);
							}

							bool isInExpressionArea = _g.IsRightToLeftLayout ? x > cellRect.X + filterWidth && !(x > cellRect.X + filterWidth + expressionWidth) : x < cellRect.Right - filterWidth && !(x < cellRect.Right - filterWidth - expressionWidth);
							if (isInExpressionArea)
							{
								htt = HitTestTypeEnum.ExpressionIcon;
								return new HitTestInfo(x, y, r, c, htt, false);
							}
						}
						if (hasPinning)
						{
							int pinWidth = 0;
							rowMapRow = _g.Rows.GlyphRow == -1 ? _g.Rows.Fixed - 1 : _g.Rows.GlyphRow;
							if (rowMapRow >= 0)
							{
								CellStyle style = _g.GetCellStyleDisplay(rowMapRow, c);
								// Fixed columns get no pin glyph, which leaves pinWidth at 0 and
								// the pin band empty.
								if (!_g.Cols.IsFixed(c))
								{
									if (_g.Cols.IsFrozen(c))
									{
										pinWidth = _g.Glyphs.GetIconWidth(GlyphEnum.Unpin, style, _g.IconsStyle);
									}
									else
									{
										pinWidth = _g.Glyphs.GetIconWidth(GlyphEnum.Pin, style, _g.IconsStyle);
									}
								}
							}
							bool isInPinArea = _g.IsRightToLeftLayout ? x > cellRect.X + filterWidth + expressionWidth && !(x > cellRect.X + filterWidth + expressionWidth + pinWidth) : x < cellRect.Right - filterWidth - expressionWidth && !(x < cellRect.Right - filterWidth - expressionWidth - pinWidth);
							if (isInPinArea)
							{
								htt = HitTestTypeEnum.PinIcon;
								return new HitTestInfo(x, y, r, c, htt, false);
							}
						}
					}
				}
				// column picker icon
				if (r == 0 && c == 0 && _g.ColumnPickerInfo.ShowToolButton)
				{
					// An empty caption centres the picker icon in the top-left cell; otherwise the
					// icon sits at the far edge. It is always centred vertically: with top 0,
					// height 30 and a 16-pixel icon, y 7 to 23 hits.
					bool isEmpty = _g.GetDataDisplay(r, c).Length == 0;
					int iconWidth = _g.ColumnPickerIcon.Width;
					int iconHeight = _g.ColumnPickerIcon.Height;
					bool isInY = y <= cellRect.Top + (cellRect.Height + iconHeight) / 2 && y >= cellRect.Top + (cellRect.Height - iconHeight) / 2;
					if (
						(isEmpty && x <= cellRect.Left + (cellRect.Width + iconWidth) / 2 && x >= cellRect.Left + (cellRect.Width - iconWidth) / 2
						 || !isEmpty && (!_g.IsRightToLeftLayout && x >= cellRect.Right - iconWidth && x < cellRect.Right
										  || _g.IsRightToLeftLayout && x > cellRect.Left && x <= cellRect.Left + iconWidth)) && isInY)
					{
						htt = HitTestTypeEnum.ColumnPickerIcon;
						return new HitTestInfo(x, y, r, c, htt, false);
					}
				}
			}
		}
		return new HitTestInfo(x, y, r, c, htt, isFooter);
	}

	#endregion

	#region --- properties ---

	internal MouseOperation DragState
	{
		get
		{
			return _state;
		}
		set
		{
			if (_state != value)
			{
				_state = value;
			}
		}
	}

	internal Component ErrorProvider
	{
		get { return _errorProvider; }
		set { _SetErrorProvider(value); }
	}

	/// <summary>
	/// Null clears the provider with no check; any other component must pass the shape check first.
	/// </summary>
	private void _SetErrorProvider(Component value)
	{
		if (value != null)
		{
			_VerifyC1ErrorProvider(value);
		}

		_errorProvider = value;
	}

	/// <summary>
	/// Accepts any component whose type has, by reflection, a SetError(Control, string) method and
	/// a ContainerControl property of type ContainerControl. Anything else throws
	/// ArgumentException.
	/// </summary>
	private void _VerifyC1ErrorProvider(Component value)
	{
		Type type = value.GetType();
		System.Reflection.MethodInfo mi = type.GetMethod("SetError", new Type[] { typeof(Control), typeof(string) });

		if (type.GetProperty("ContainerControl", typeof(ContainerControl)) == null
			|| mi == null)
		{
			throw new ArgumentException(RuntimeStrings.Errors.NotC1SuperErrorProvider);
		}
	}

	internal void OnAutoScrollTick(object sender, EventArgs e)
	{
		if (_state == MouseOperation.None || !_g.Focused || !_g.Capture)
		{
			_timer.Enabled = false;
			return;
		}

		// Cursor.Position is in screen coordinates. HandleMouseMove turns the timer off and
		// UpdateDragTarget turns it back on, so ticks continue only while a selection state keeps
		// accepting targets.
		Point pt = _g.PointToClient(System.Windows.Forms.Cursor.Position);
		if (_g.ScrollableRectangle.Contains(pt))
		{
			_timer.Enabled = false;
			return;
		}

		// This replays the pointer as a mouse move at its current spot, so selection keeps
		// extending while the pointer rests outside the scrollable area. It stops once the state
		// is None, focus or capture is lost, or the pointer is back inside.
		HandleMouseMove(new MouseEventArgs(Control.MouseButtons, 0, pt.X, pt.Y, 0));
	}

	internal bool IsMouseOver
	{
		get { return _isMouseOver; }
		private set { _isMouseOver = value; }
	}

	/// <summary>
	/// Hover ranges are cleared on both enter and leave, so no highlight remains after the pointer
	/// crosses the control's edge.
	/// </summary>
	internal void HandleMouseEnter(EventArgs e)
	{
		IsMouseOver = true;
		_g.ClearHoverRanges();
	}

	internal void HandleMouseLeave(EventArgs e)
	{
		IsMouseOver = false;
		_g.ClearHoverRanges();
	}

	#endregion

	#region --- mouse handling ---

	/// <summary>
	/// Runs a Standard hit test on every move. With any button held it always returns false, after
	/// updating hover or selection and passing left-button moves to HandleLeftButtonDrag. With no
	/// button it resets the gesture and arms the next press. Over a resize or freeze border, or
	/// where a drag-drop may start, it sets a pending state and cursor and returns true; otherwise
	/// it may update the error tooltip and returns false.
	/// </summary>
	internal bool HandleMouseMove(MouseEventArgs e)
	{
		HitTestInfo ht = HitTest(e.X, e.Y, HitTestOptions.Standard);
		bool left = (e.Button & MouseButtons.Left) != 0;

		if (left && _state == MouseOperation.Dragging)
		{
			_g.HoverCell = new Point(ht.Column, ht.Row);
		}
		// The first move after a press marks the selection as moved. Hover highlights stay
		// suppressed while any left-button operation runs.
		if (left && _state == MouseOperation.Selecting)
		{
			_state = MouseOperation.SelectingMoved;
			_g.ClearHoverRanges();
		}
		else if (left && _state != MouseOperation.None)
		{
			_g.ClearHoverRanges();
		}
		else if (!left)
		{
			_g.UpdateHover(ht.Row, ht.Column);
		}

		if (left && !HandleLeftButtonDrag(e))
			return false;

		if (e.Button != MouseButtons.None)
			return false;

		// finish pending operations
		if (_state != MouseOperation.None)
		{
			_overlay.Clear();
			_timer.Enabled = false;
			_selectedRowsAtPress = null;
		}

		// clear data
		_pressedCell = new Point(-1, -1);
		// _pressedCell is reset on each idle move; the switch then stores only the border index.
		_isDownFooter = ht.IsFooter;
		_g.HoverCell = new Point(ht.Column, ht.Row);
		switch (ht.Type)
		{
			case HitTestTypeEnum.ColumnResize:
				_pressedCell.X = ht.Column;
				_state = MouseOperation.ResizePending;
				// A transposed grid lays columns out vertically, so the two resize cursors swap.
				_g.SetCursor(_g.Transposed ? InteractionCursor.RowResize : InteractionCursor.ColResize);
				return true;
			case HitTestTypeEnum.RowResize:
				_pressedCell.Y = ht.Row;
				_state = MouseOperation.ResizePending;
				_g.SetCursor(_g.Transposed ? InteractionCursor.ColResize : InteractionCursor.RowResize);
				return true;
			case HitTestTypeEnum.ColumnFreeze:
				_pressedCell.X = ht.Column;
				_state = MouseOperation.FreezePending;
				_g.SetCursor(InteractionCursor.ColFreeze);
				return true;
			case HitTestTypeEnum.RowFreeze:
				_pressedCell.Y = ht.Row;
				_state = MouseOperation.FreezePending;
				_g.SetCursor(InteractionCursor.RowFreeze);
				return true;
			default:
				_state = MouseOperation.None;
				_g.SetCursor(InteractionCursor.Default);
				// Once armed, the next single left press starts the drag in HandleMouseDown, ahead
				// of any other handling.
				if (_g.dragSettings.CanStartDrag(e))
				{
					_state = MouseOperation.DragDrop;
					_g.SetCursor(InteractionCursor.Grab);
					return true;
				}
				if (_g.showErrorGlyph)
					HandleToolTip(e, ht.Row, ht.Column);
				return false;
		}
	}

	#endregion

	#region --- tooltips ---

	/// <summary>
	/// Shows a cell's error text only while the pointer is over the error icon. In left-to-right
	/// layout the text is dropped once x passes the cell's left edge plus the icon width plus 4;
	/// with the edge at 100 and a 16-pixel icon, the text stays up to x 120. The provider's tooltip
	/// is used when it has GetToolTip and SetToolTip, otherwise a private ToolTip. With no text,
	/// the provider is cleared or the private tooltip disposed. The result is the provider call's
	/// outcome when a provider exists, otherwise whether a private tooltip is active.
	/// </summary>
	internal bool HandleToolTip(MouseEventArgs e, int row, int col)
	{
		// check for error icon
		string sTooltip = _g.GetErrorText(row, col);
		Component uc;
		Type t;
		bool res;
		if (sTooltip != null)
		{
			Rectangle rgn = _g.GetCellRectDisplay(row, col);
			int errWidth = 0;
			int rowMapRow = _g.Rows.GlyphRow == -1 ? _g.Rows.Fixed - 1 : _g.Rows.GlyphRow;
			if (rowMapRow >= 0)
			{
				CellStyle style = _g.GetCellStyleDisplay(rowMapRow, col);
				errWidth = _g.Glyphs.GetIconWidth(GlyphEnum.ErrorInfo, style, _g.IconsStyle);
			}
			if (!_g.IsRightToLeftLayout && e.X > rgn.X + errWidth + 4)
				sTooltip = null;
		}

		// check for provider tooltip
		uc = GetToolTipProvider();
		t = null;
		if (uc != null)
			t = uc.GetType();

		// apply either tooltip
		res = false;
		if (sTooltip != null)
		{
			res = SetProviderToolTip(sTooltip, uc, t);
			if (!res)
				_SetToolTip(sTooltip);
		}
		else if (!ClearProviderToolTips(uc, t))
		{
			_StopToolTipping();
			_toolTip = null;
		}

		if (uc != null)
			return res;
		return _toolTip != null;
	}

	/// <summary>
	/// Reads a ToolTip property from the error provider by reflection. Returns null when there is
	/// no provider, no such property, or a value that is not a Component.
	/// </summary>
	internal Component GetToolTipProvider()
	{
		if (_errorProvider != null)
		{
			System.Reflection.PropertyInfo pi = _errorProvider.GetType().GetProperty("ToolTip");
			if (pi != null)
			{
				return pi.GetValue(_errorProvider, null) as Component;
			}
		}

		return null;
	}

	/// <summary>
	/// The tooltip is created on first use with a 1 ms initial delay. Its text is set only when it
	/// differs, so repeated moves with the same text make no call.
	/// </summary>
	private void _SetToolTip(string s)
	{
		if (_toolTip == null)
		{
			_toolTip = new ToolTip();
			_toolTip.InitialDelay = 1;
		}

		if (_toolTip != null && s != _toolTip.GetToolTip(_g))
		{
			_toolTip.SetToolTip(_g, s);
		}
	}

	/// <summary>
	/// Works with any tooltip component through reflection; it needs GetToolTip(Control) and
	/// SetToolTip(Control, string). Once both methods are found it reports true, and it writes the
	/// text only when it differs from the current text.
	/// </summary>
	internal bool SetProviderToolTip(string s, Component ob, Type t)
	{
		if (ob != null && t != null)
		{
			System.Reflection.MethodInfo getMi = t.GetMethod("GetToolTip", new Type[] { typeof(Control) });
			System.Reflection.MethodInfo setMi = t.GetMethod("SetToolTip", new Type[] { typeof(Control), typeof(string) });

			if (getMi != null && setMi != null)
			{
				object res = getMi.Invoke(ob, new object[] { _g });

				if (res != null && s != res.ToString())
					setMi.Invoke(ob, new object[] { _g, s });

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true once the component's RemoveAll method has been called. False tells
	/// HandleToolTip to fall back to the private tooltip.
	/// </summary>
	internal bool ClearProviderToolTips(Component ob, Type t)
	{
		if (ob != null && t != null)
		{
			System.Reflection.MethodInfo removeAllMi = t.GetMethod("RemoveAll");

			if (removeAllMi != null)
			{
				removeAllMi.Invoke(ob, null);
				return true;
			}
		}
		return false;
	}

	#endregion

	#region --- clicks ---

	/// <summary>
	/// Handles only single left presses; any other button ends the current interaction. A press
	/// with Clicks other than 1 returns false and leaves _eDown holding the earlier single press,
	/// which AutoSizeOnDoubleClick reads.
	/// </summary>
	internal bool HandleMouseDown(MouseEventArgs e)
	{
		if ((e.Button & MouseButtons.Left) == 0)
		{
			EndInteraction();
			return false;
		}

		if (e.Clicks != 1)
			return false;

		if (_state == MouseOperation.DragDrop)
		{
			EndInteraction();
			_g.dragSettings.StartDrag(e);
			return true;
		}

		// The full hit test is stored first because every handler below reads _eDown. Their order
		// sets priority: pending resize or freeze, then editing, outline, the detail glyph, header
		// icons, and finally selection.
		_eDown = HitTest(e.X, e.Y, HitTestOptions.Full);

		if (_state == MouseOperation.ResizePending)
			return TryBeginResize(e);
		if (_state == MouseOperation.FreezePending)
			return TryBeginFreeze(e);

		// Editing is tried only while no header or border is recorded in _pressedCell.
		if (_pressedCell.X < 0 && _pressedCell.Y < 0 && TryStartEditing(false))
			return true;

		if (HandleOutlineClick(e))
			return true;

		if (_OnStripSplitterMouseUp(e))
			return true;

		if (HandleHitIcon(e))
			return true;

		// A handled selection counts as consumed only when the selection manager is not locked.
		return HandleCellSelection(e) && !_g.SelectionManager.IsLocked;
	}

	/// <summary>
	/// The column border takes precedence over the row border. If both BeforeResize events are
	/// cancelled, the method returns false and the state stays ResizePending. Otherwise the first
	/// marker call, with cursorOnly true, also fixes the clamp bounds used by later moves.
	/// </summary>
	internal bool TryBeginResize(MouseEventArgs e)
	{
		if (_pressedCell.X > -1)
		{
			RowColEventArgs ev = new RowColEventArgs(-1, _pressedCell.X);
			_g.OnBeforeResizeColumn(ev);
			if (!ev.Cancel)
			{
				_state = MouseOperation.Resizing;
				_MouseResizeColumn(e, true);
				return true;
			}
		}
		if (_pressedCell.Y > -1)
		{
			RowColEventArgs ev = new RowColEventArgs(_pressedCell.Y, -1);
			_g.OnBeforeResizeRow(ev);
			if (!ev.Cancel)
			{
				_state = MouseOperation.Resizing;
				_MouseResizeRow(e, true);
				return true;
			}
		}
		return false;
	}

	internal bool TryBeginFreeze(MouseEventArgs e)
	{
		if (_pressedCell.X > -1)
		{
			// The event carries the current frozen count, not the pressed border.
			RowColEventArgs ev = new RowColEventArgs(-1, _g.Cols.Frozen);
			_g.OnBeforeFreezeColumn(ev);
			if (!ev.Cancel)
			{
				_state = MouseOperation.Freezing;
				_MouseFreezeColumn(e, true);
				return true;
			}
		}
		if (_pressedCell.Y > -1)
		{
			RowColEventArgs ev = new RowColEventArgs(_g.Rows.Frozen, -1);
			_g.OnBeforeFreezeRow(ev);
			if (!ev.Cancel)
			{
				_state = MouseOperation.Freezing;
				_MouseFreezeRow(e, true);
				return true;
			}
		}
		return false;
	}

	internal bool HandleHitIcon(MouseEventArgs e)
	{
		// Both indexes must be valid. Pin clicks under any other AllowPinning value, and
		// expression clicks, fall through to false.
		if (_eDown.Column < 0 || _eDown.Row < 0)
			return false;

		switch (_eDown.Type)
		{
			// filter actions
			case HitTestTypeEnum.FilterIcon:
				EndInteraction();
				_g.columnHeaderInfo.ShowEditor(_eDown);
				return true;
			case HitTestTypeEnum.PinIcon:
				EndInteraction();
				int cIndex = _eDown.Column;
				switch (_g.AllowPinning)
				{
					// Pinning moves the column to the first slot after the frozen block and then
					// grows the block; unpinning shrinks the block first and then moves the column
					// to that same slot. With 1 fixed and 2 frozen columns, pinning column 7 moves
					// it to index 3 and Frozen becomes 3. Unpinning column 2 sets Frozen to 1 and
					// leaves the column at index 2, the first scrollable one.
					case AllowPinning.SingleColumn:
						if (_g.Cols.IsFrozen(cIndex))
						{
							_g.Cols.Frozen--;
							_g.Cols.Move(cIndex, _g.Cols.Fixed + _g.Cols.Frozen);
						}
						else
						{
							_g.Cols.Move(cIndex, _g.Cols.Fixed + _g.Cols.Frozen);
							_g.Cols.Frozen++;
						}
						return true;
					// Freezes every data column up to the clicked one: with 1 fixed column,
					// clicking column 4 sets Frozen to 4, and clicking it again while Frozen is 4
					// unfreezes them all.
					case AllowPinning.ColumnRange:
						int newFreezing = cIndex + 1 - _g.Cols.Fixed;
						if (_g.Cols.Frozen != newFreezing)
						{
							_g.Cols.Frozen = newFreezing;
						}
						else
						{
							_g.Cols.Frozen = 0;
						}
						return true;
				}
				break;
			case HitTestTypeEnum.ExpressionIcon:
				EndInteraction();
				if (e.Button == MouseButtons.Left)
					_g.Engine.Expression.OpenExpressionEditorForm(_eDown.Column);
				break;
			// Records HeaderDown only when the column can be sorted or dragged and no modifier
			// other than Ctrl alone is held. Later moves and the mouse up decide whether this
			// becomes a sort or a drag.
			case HitTestTypeEnum.ColumnHeader:
				if (_eDown.Column >= _g.Cols.Fixed && (_ColumnAllowDragging(_eDown.Column) || _ColumnAllowSorting(_eDown.Column)))
				{
					if (Control.ModifierKeys == Keys.None || Control.ModifierKeys == Keys.Control)
					{
						_state = MouseOperation.HeaderDown;
						_pressedCell = new Point(_eDown.Column, -1);
						_g.ShowCell(-1, _pressedCell.X);
						return true;
					}
				}
				break;
			case HitTestTypeEnum.RowHeader:
				if (_RowAllowDragging(_eDown.Row) && Control.ModifierKeys == Keys.None)
				{
					_state = MouseOperation.HeaderDown;
					_pressedCell = new Point(-1, _eDown.Row);
					_g.ShowCell(_pressedCell.Y, -1);
					return true;
				}
				break;
			case HitTestTypeEnum.ColumnPickerIcon:
				_g.ShowColumnPicker(null);
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns the outline level whose button-bar rectangle holds the point, trying levels 0 to
	/// MaxLevel + 1, or -1. It requires a tree column, a valid non-merged row, ButtonBar or Columns
	/// style with at least one fixed row, a cell whose top is at or above y 0, and a pointer no
	/// lower than the last row's bottom.
	/// </summary>
	internal int GetOutlineBarLevel(int mouseX, int mouseY, int row, int col)
	{
		GridTree tree = _g.Engine.Tree;

		if (tree.GetTreeWidth(col) == 0)
			return -1;

		RowCollection rows = _g.Rows;
		if (rows == null)
			return -1;

		if (row < 0 || rows.Count <= row)
			return -1;

		Row row0 = rows[row];
		if (row0 == null || row0.IsMerged)
			return -1;

		if (!tree.HasStyle(TreeStyleFlags.ButtonBar) && !tree.HasStyle(TreeStyleFlags.Columns) || rows.Fixed == 0)
			return -1;

		Rectangle rect = _g.GetCellRectDisplay(row, col);
		int count = rows.MaxLevel;
		if (rect.Y > 0)
			return -1;
		Rectangle last = _g.GetCellRectDisplay(rows.Count - 1, col);
		if (last.Y + last.Height < mouseY)
			return -1;

		for (int lev = 0; lev <= count + 1; lev++)
			if (tree.GetLevelRect(rect, lev, _g.IsRightToLeftLayout).Contains(mouseX, mouseY))
				return lev;

		return -1;
	}

	internal bool IsOutlineTreeHit(int mouseX, int mouseY, int row, int col)
	{
		return _g.Tree.GetSymbolCellRect(row, col).Contains(mouseX, mouseY);
	}

	/// <summary>
	/// Works on the merged range's top-left cell, so a click anywhere in a merged tree cell reaches
	/// its node.
	/// </summary>
	internal bool HandleOutlineClick(MouseEventArgs e)
	{
		int r = _eDown.Row;
		int c = _eDown.Column;

		C1FlexGrid gg = _g as C1FlexGrid;
		int i;
		if (gg != null && r > -1 && c > -1)
		{
			CellRange merged = gg.GetMergedRange(r, c);
			r = merged.StartRow;
			c = merged.StartCol;
		}

		// outline bar?
		i = GetOutlineBarLevel(e.X, e.Y, r, c);
		if (i > -1)
		{
			// With Columns style the bar click is consumed without changing the outline.
			if ((_g.Engine.Tree.Style & TreeStyleFlags.Columns) != 0)
				return true;

			_g.Engine.Tree.Show(i);
			return true;
		}

		// outline node
		if (IsOutlineTreeHit(e.X, e.Y, r, c))
		{
			Node nn = _g.Rows[r].Node;

			// Shift or Ctrl shows the whole outline down to this node's level, one level deeper
			// when the node is collapsed: a collapsed level-2 node gives Show(3). A plain click
			// toggles only this node.
			if ((Control.ModifierKeys & (Keys.Shift | Keys.Control)) != 0)
			{
				i = nn.Level;
				if (nn.Collapsed)
					i++;
				_g.Engine.Tree.Show(i);
			}
			else
				nn.Collapsed = !nn.Collapsed;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Toggles a details row when the press lands on its expand glyph, which is centred in column 0
	/// of a grid with fixed columns. For a 20 by 20 cell at y 40 and a 12-pixel glyph in
	/// left-to-right layout, the hit box is x 4 to 15 and y 44 to 55.
	/// </summary>
	private bool _OnStripSplitterMouseUp(MouseEventArgs e)
	{
		int r = _eDown.Row;
		int c = _eDown.Column;

		if (r < 0 || c < 0)
			return false;

		C1FlexGrid gg = _g as C1FlexGrid;
		Row row = gg.Rows[r];
		if (gg != null && c == 0 && gg.Cols.Fixed > 0)
		{
			Rectangle rect = _g.GetCellRectDisplay(r, c);
			RowWithDetails rd = row as RowWithDetails;
			if (rd != null)
			{
				GlyphEnum glyph = rd.Collapsed ? GlyphEnum.DetailCollapsed : GlyphEnum.DetailExpanded;
				CellStyle cs = _g.GetCellStyleDisplay(r, c);
				Size size = _g.Glyphs.GetIconSize(glyph, cs, _g.IconsStyle);

				Rectangle pCell = Rectangle.Empty;
				if (_g.IsRightToLeftLayout)
				{
					pCell = new Rectangle(rect.Right - size.Width - (rect.Width - size.Width) / 2, rect.Y + (rect.Height - size.Height) / 2, size.Width, size.Height);
				}
				else
				{
					pCell = new Rectangle((rect.Width - size.Width) / 2, rect.Y + (rect.Height - size.Height) / 2, size.Width, size.Height);
				}
				if (pCell.Contains(e.Location))
				{
					rd.Collapsed = !rd.Collapsed;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Turns the press into the start of a selection and returns true when it handled it. Outside
	/// design mode, unless ReadOnlyValueChange is set, the grid must have focus and mouse capture.
	/// A header press first widens the range to all data rows or columns (-1 when there are none);
	/// the selection mode then narrows or rejects it.
	/// </summary>
	internal bool HandleCellSelection(MouseEventArgs e)
	{
		if (!_g.IsDesignMode() && !_g.Engine.ReadOnlyValueChange)
		{
			if (!_g.Focused)
				return false;
			if (!_g.Capture)
				return false;
		}

		CellRange rgnMouse = new CellRange(_g.Engine, _eDown.Row, _eDown.Column);

		// sanity?
		if (rgnMouse.StartRow < 0 || rgnMouse.StartCol < 0)
			return false;

		bool shiftDown = (Control.ModifierKeys & Keys.Shift) != 0;
		bool ctrlDown = (Control.ModifierKeys & Keys.Control) != 0;

		// expand the selection to full rows or columns when a header was clicked
		bool fixedRow = _g.Rows.IsFixed(rgnMouse.StartRow);
		bool fixedCol = _g.Cols.IsFixed(rgnMouse.StartCol);
		if (fixedRow)
		{
			rgnMouse.StartRow = _g.Rows.Fixed;
			rgnMouse.EndRow = _g.Rows.Count - 1;
			if (rgnMouse.StartRow > rgnMouse.EndRow)
				rgnMouse.StartRow = rgnMouse.EndRow = -1;
		}
		if (fixedCol)
		{
			rgnMouse.StartCol = _g.Cols.Fixed;
			rgnMouse.EndCol = _g.Cols.Count - 1;
			if (rgnMouse.StartCol > rgnMouse.EndCol)
				rgnMouse.StartCol = rgnMouse.EndCol = -1;
		}

		// Records whether the press began in frozen cells, so UpdateDragTarget keeps frozen-area
		// lookup while the drag stays there.
		_selectFrozenCols = !fixedCol && _g.Cols.IsFrozen(_eDown.Column);
		_selectFrozenRows = !fixedRow && _g.Rows.IsFrozen(_eDown.Row);

		// expand the selection depending on the selection mode
		switch (_g.SelectionMode)
		{
			case SelectionModeEnum.Cell:
			case SelectionModeEnum.CellRange:
			case SelectionModeEnum.MultiRange:
				// Cell modes pin a header press to the current row or column, so the range becomes
				// one cell. Shift replaces the last range, no modifier drops the extra ranges, and
				// Ctrl keeps them.
				if (fixedRow)
					rgnMouse.StartRow = rgnMouse.EndRow = _g.Row;
				if (fixedCol)
					rgnMouse.StartCol = rgnMouse.EndCol = _g.Col;
				if (shiftDown)
					_g.SelectionManager.ReplaceLastRange(rgnMouse);
				else if (!ctrlDown)
					_g.SelectionManager.ClearMultiRanges();
				break;
			case SelectionModeEnum.Row:
			case SelectionModeEnum.RowRange:
			case SelectionModeEnum.ListBox:
				// Row modes ignore column-header presses; a row-header press keeps the current
				// column.
				if (fixedRow)
					return false;
				if (fixedCol)
					rgnMouse.StartCol = rgnMouse.EndCol = _g.Col;
				break;
			case SelectionModeEnum.Column:
			case SelectionModeEnum.ColumnRange:
				if (fixedCol)
					return false;
				if (fixedRow)
					rgnMouse.StartRow = rgnMouse.EndRow = _g.Row;
				break;
			case SelectionModeEnum.Default:
				// In Default mode a press on the top-left corner selects the whole data area at
				// once and enters no drag state.
				if (fixedRow && fixedCol)
				{
					if (rgnMouse.IsValid)
					{
						_g.Select(rgnMouse, false);
						if (!object.Equals(_g.Selection, rgnMouse))
							_g.Select(rgnMouse, false);
					}

					return true;
				}
				break;
		}

		// list box toggling with Ctrl
		if (ctrlDown && _g.SelectionMode == SelectionModeEnum.ListBox && !_g.SelectionManager.IsLocked)
		{
			// Ctrl in list-box mode toggles rows instead of selecting; later moves apply the same
			// value to each row reached, measured against the rows captured here.
			_state = MouseOperation.ListBox;
			_selectedRowsAtPress = _g.Rows.Selected;
			_listBoxSelectValue = !_g.Rows[_eDown.Row].Selected;
			_g.ApplyTreeSelection(_eDown.Row, _g.Col, _listBoxSelectValue, null);
			return true;
		}

		// Header presses drive row- or column-wide drags; a press on the fixed corner leaves no
		// drag state.
		_state = MouseOperation.Selecting;
		if (fixedRow) _state = MouseOperation.SelectingColumns;
		if (fixedCol) _state = MouseOperation.SelectingRows;
		if (fixedRow && fixedCol)
			_state = MouseOperation.None;

		// cheap check
		if (_g.Rows.Count == _g.Rows.Fixed)
			rgnMouse.StartRow = rgnMouse.EndRow = -1;
		// With no data rows or columns the range is invalid, so no Select call is made below.
		if (_g.Cols.Count == _g.Cols.Fixed)
			rgnMouse.StartCol = rgnMouse.EndCol = -1;

		// Shift with range support extends from the existing anchor to the pointer, using the drag
		// path rather than starting a new selection.
		if (shiftDown && _g.SelectionManager.SupportsRangeSelection())
		{
			UpdateDragTarget(e);
		}
		else if (rgnMouse.IsValid)
		{
			_g.Select(rgnMouse, false);

			if (!object.Equals(_g.Selection, rgnMouse) && rgnMouse.IsValid && !_g.SelectionManager.IsLocked
				&& !_g.inRowChange && !_g.inColChange && !_g.inSelChange && !_g.inScrollChange && !_g.inRangeChange)
			{
				_g.Select(rgnMouse, false);
			}
		}
		return true;
	}

	/// <summary>
	/// Runs for each left-button move. The timer goes off first and only UpdateDragTarget's success
	/// turns it back on, so autoscroll runs only while a selection is being extended. Resizing and
	/// freezing just move their markers. Header drags scroll near the edges and move the drop
	/// marker, and a pressed header turns into a drag past DragStartDistance.
	/// </summary>
	internal bool HandleLeftButtonDrag(MouseEventArgs e)
	{
		_timer.Enabled = false;

		if ((e.Button & MouseButtons.Left) == 0)
			return false;

		// check for resizing
		if (_state == MouseOperation.Resizing)
		{
			if (_pressedCell.X > -1)
				_MouseResizeColumn(e, false);
			if (_pressedCell.Y > -1)
				_MouseResizeRow(e, false);
			return true;
		}

		// check for freezing
		if (_state == MouseOperation.Freezing)
		{
			if (_pressedCell.X > -1)
				_MouseFreezeColumn(e, false);
			if (_pressedCell.Y > -1)
				_MouseFreezeRow(e, false);
			return true;
		}

		// dragging a column: scroll near the edges
		if (_state == MouseOperation.Dragging && _pressedCell.X >= 0)
		{
			// A pointer within EdgeTolerance of an edge scrolls one step. A scroll resets the
			// state to HeaderDown, so the recursive call, with the pointer still past
			// DragStartDistance, rebuilds the drop range and marker for the new layout.
			int dir = 0;
			if (_scrollableRect.Right - e.X < EdgeTolerance)
				dir = 1;
			if (e.X - _scrollableRect.Left < EdgeTolerance)
				dir = -1;
			if (dir != 0 && _ScrollByWidthHeight(dir, 0))
				return HandleLeftButtonDrag(e);
			DragColumnMarker(e, false);
			return true;
		}

		// dragging a row: scroll near the edges
		if (_state == MouseOperation.Dragging && _pressedCell.Y >= 0)
		{
			int dir = 0;
			if (_scrollableRect.Bottom - e.Y < EdgeTolerance)
				dir = 1;
			if (e.Y - _scrollableRect.Top < EdgeTolerance)
				dir = -1;
			if (dir != 0 && _ScrollByWidthHeight(0, dir))
				return HandleLeftButtonDrag(e);
			DragRowMarker(e, false);
			return true;
		}

		// start dragging a header once the mouse moved far enough
		if (_state == MouseOperation.HeaderDown)
		{
			// A column drag needs a draggable data column and more than DragStartDistance of
			// horizontal travel from the press. Rows are tested vertically only when the column
			// test fails.
			if (_pressedCell.X >= _g.Cols.Fixed && _ColumnAllowDragging(_pressedCell.X) && Math.Abs(e.X - _eDown.X) > DragStartDistance)
			{
				_scrollableRect = _g.GetScrollableRectangle(false);
				DragColumnMarker(e, true);
				return true;
			}
			if (_pressedCell.Y >= _g.Rows.Fixed && _RowAllowDragging(_pressedCell.Y) && Math.Abs(e.Y - _eDown.Y) > DragStartDistance)
			{
				_scrollableRect = _g.GetScrollableRectangle(false);
				DragRowMarker(e, true);
				return true;
			}
		}

		if (UpdateDragTarget(e))
		{
			_timer.Enabled = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Maps the pointer to the cell a selection drag should reach and applies it according to
	/// _state; it returns false for non-selection states. Frozen-area lookup is used only while the
	/// drag began and stays in frozen cells. An index below -1 becomes the last visible row or
	/// column. A pointer over headers snaps to the first visible data row or column: with one fixed
	/// row and row 1 hidden, it snaps to row 2.
	/// </summary>
	internal bool UpdateDragTarget(MouseEventArgs e)
	{
		RowCollection rows = _g.Rows;
		ColumnCollection cols = _g.Cols;
		Point ptFrozen = _g.GetCellAtPoint(e.X, e.Y, true, true);
		Point ptScroll = _g.GetCellAtPoint(e.X, e.Y, false, true);
		Point cell = new Point(0, 0);
		cell.X = _selectFrozenCols ? ptFrozen.X : ptScroll.X;
		cell.Y = _selectFrozenRows ? ptFrozen.Y : ptScroll.Y;

		if (_selectFrozenCols && !cols.IsFrozen(cell.X))
			_selectFrozenCols = false;
		if (_selectFrozenRows && !rows.IsFrozen(cell.Y))
			_selectFrozenRows = false;

		if (cell.X < -1)
			cell.X = cols.GetLastVisibleIndex();
		if (cell.Y < -1)
			cell.Y = rows.GetLastVisibleIndex();

		if (cell.Y < rows.Fixed && rows.Count > rows.Fixed)
		{
			cell.Y = rows.Fixed;
			while (cell.Y < rows.Count - 1 && !rows[cell.Y].IsVisible)
				cell.Y++;
		}
		if (cell.X < cols.Fixed && cols.Count > cols.Fixed)
		{
			cell.X = cols.Fixed;
			while (cell.X < cols.Count - 1 && !cols[cell.X].IsVisible)
				cell.X++;
		}

		bool extending = _g.SelectionManager.SupportsRangeSelection();
		switch (_state)
		{
			case MouseOperation.Selecting:
			case MouseOperation.SelectingMoved:
				// In MultiRange mode, Shift extends the latest range, no modifier drops the other
				// ranges, and Ctrl keeps them while this one grows.
				if (_g.SelectionMode == SelectionModeEnum.MultiRange)
				{
					if ((Control.ModifierKeys & Keys.Shift) != 0)
						_g.SelectionManager.ExtendMultiRange(cell.Y, cell.X);
					else if ((Control.ModifierKeys & Keys.Control) == 0)
						_g.SelectionManager.ClearMultiRanges();
				}
				if (extending)
					_g.ExtendSelectionTo(cell, true);
				else
					_g.SelectPoint(cell, true);
				return true;
			case MouseOperation.ListBox:
				_g.ApplyTreeSelection(cell.Y, cell.X, _listBoxSelectValue, _selectedRowsAtPress);
				return true;
			case MouseOperation.SelectingRows:
				// Row drags keep the selection's column end (ColSel) and scroll the moving end row
				// into view; column drags mirror this.
				if (extending)
					_g.ExtendSelection(cell.Y, _g.ColSel, false);
				else
					_g.Select(cell.Y, _g.Col, true);
				_g.ShowCell(_g.RowSel, -1);
				return true;
			case MouseOperation.SelectingColumns:
				if (extending)
					_g.ExtendSelection(_g.RowSel, cell.X, false);
				else
					_g.Select(_g.Row, cell.X, true);
				_g.ShowCell(-1, _g.ColSel);
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Completes the gesture recorded in _state and returns true when it completed one. The first
	/// matching branch wins; any other state just ends the interaction without a repaint.
	/// </summary>
	internal bool HandleMouseUp(MouseEventArgs e)
	{
		if ((e.Button & MouseButtons.Left) == 0)
			return false;

		// finish column resizing
		if (_state == MouseOperation.Resizing && _pressedCell.X > -1 && e.X != _eDown.X)
		{
			// A release at the press x skips the resize. The delta follows the visual axis and is
			// reversed in right-to-left layout, and the new width is clamped at 1. For an 80-pixel
			// column pressed at x 300, a release at 270 gives 50 and a release at 200 gives 1.
			RowColEventArgs ev = new RowColEventArgs(-1, _pressedCell.X);
			int delta;
			if (_g.Transposed)
				delta = e.Y - _eDown.Y;
			else
				delta = _g.IsRightToLeftLayout ? _eDown.X - e.X : e.X - _eDown.X;
			int newWidth = _g.Cols[_pressedCell.X].WidthDisplay + delta;
			if (newWidth < 1)
				newWidth = 1;
			// Uniform resizing changes the shared default instead, and the column is then set to
			// -1.
			if (_IsUniformResizing(_g.AllowResizing))
			{
				_g.Cols.DefaultSize = newWidth;
				SetColumnWidthInternal(_pressedCell.X, -1);
			}
			else
				SetColumnWidthInternal(_pressedCell.X, newWidth);
			ResetInteraction(true);
			_g.OnAfterResizeColumn(ev);
			return true;
		}

		// finish row resizing
		if (_state == MouseOperation.Resizing && _pressedCell.Y > -1 && e.Y != _eDown.Y)
		{
			RowColEventArgs ev = new RowColEventArgs(_pressedCell.Y, -1);
			// Footer rows are dragged from their top edge, so moving the pointer up makes them
			// taller.
			int delta;
			if (_g.Transposed)
				delta = _g.IsRightToLeftLayout ? _eDown.X - e.X : e.X - _eDown.X;
			else
				delta = _isDownFooter ? _eDown.Y - e.Y : e.Y - _eDown.Y;
			int newHeight = _g.Rows[_pressedCell.Y].HeightDisplay + delta;
			if (newHeight < 1)
				newHeight = 1;
			if (_IsUniformResizing(_g.AllowResizing))
			{
				_g.Rows.DefaultSize = newHeight;
				SetRowHeightInternal(_pressedCell.Y, -1);
			}
			else
				SetRowHeightInternal(_pressedCell.Y, newHeight);
			ResetInteraction(true);
			_g.OnAfterResizeRow(ev);
			return true;
		}

		// finish freezing
		if (_state == MouseOperation.Freezing && _pressedCell.X > -1)
		{
			// The drop index becomes the new boundary: with 1 fixed column, a drop at index 4
			// freezes three columns.
			_g.Cols.Frozen = _dropIndex - _g.Cols.Fixed;
			RowColEventArgs ev = new RowColEventArgs(-1, _g.Cols.Frozen);
			ResetInteraction(true);
			_g.OnAfterFreezeColumn(ev);
			return true;
		}

		if (_state == MouseOperation.Freezing && _pressedCell.Y > -1)
		{
			_g.Rows.Frozen = _dropIndex - _g.Rows.Fixed;
			RowColEventArgs ev = new RowColEventArgs(_g.Rows.Frozen, -1);
			ResetInteraction(true);
			_g.OnAfterFreezeRow(ev);
			return true;
		}

		// finish column dragging
		if (_state == MouseOperation.Dragging && _pressedCell.X > -1)
		{
			int old = _pressedCell.X;
			int target = _dropIndex;
			// A drop at the column's own index or the next one leaves the order unchanged. When
			// moving right, the target drops by one because removing the column shifts later
			// indexes down, so column 2 dropped at index 6 ends up at 5.
			if (target != old && target != old + 1)
			{
				// fix drag position when we move it to the right
				if (target > old)
					target--;
				int rowIndex = -1;
				// In a grid layout, header field cells also pass their row, so handlers can tell
				// which field moved.
				if (_g.gridLayout.Enabled && _g.gridLayout.IsHeaderFieldCell(_eDown.Row, old))
				{
					rowIndex = _eDown.Row;
				}
				DragRowColEventArgs ev = new DragRowColEventArgs(rowIndex, old, target);
				_g.OnBeforeDragColumn(ev);
				if (!ev.Cancel)
				{
					_g.Cols.Move(ev.Col, ev.Position);
					_g.OnAfterDragColumn(ev);
				}
			}

			ResetInteraction(true);
			return true;
		}

		// finish row dragging
		if (_state == MouseOperation.Dragging && _pressedCell.Y > -1)
		{
			int old = _pressedCell.Y;
			int target = _dropIndex;
			if (target != old && target != old + 1)
			{
				// fix drag position when we move it down
				if (target > old)
					target--;
				DragRowColEventArgs ev = new DragRowColEventArgs(old, -1, target);
				_g.OnBeforeDragRow(ev);
				if (!ev.Cancel)
				{
					_g.Rows.Move(ev.Row, ev.Position);
					if (_g.Row != target)
						_g.Row = target;
					_g.OnAfterDragRow(ev);
				}
			}
			ResetInteraction(true);
			return true;
		}

		// sort on header click
		if (_state == MouseOperation.HeaderDown && !_g.IsDesignMode())
		{
			Point cell = _g.GetCellAt(e.X, e.Y);
			int row = cell.Y;
			int col = cell.X;
			// A sort needs the release over the same column as the press, mapped through the
			// layout to its field column. Layout header rows swallow the click, and only a release
			// over a fixed cell sorts, passing whether Ctrl alone is held.
			if (_pressedCell.X == col)
			{
				col = _g.gridLayout.GetFieldColumnIndex(row, col);
				if (_ColumnAllowSorting(col))
				{
					if (_g.gridLayout.Enabled && row < _g.gridLayout.HeaderRowCount)
						return true;
					if (_g.Engine.IsFixed(row, col))
					{
						_g.SortColumnFromHeader(col, Control.ModifierKeys == Keys.Control);
						EndInteraction();
						return true;
					}
				}
			}
		}

		// finish selecting
		if (_state == MouseOperation.Selecting || _state == MouseOperation.SelectingMoved)
		{
			if (!_g.SelectionManager.IsLocked)
			{
				// Scrolls the end of the current range into view; in MultiRange mode the range is
				// committed unless Shift is held.
				CellRange rg = _g.SelectionManager.GetCurrentRange();
				_g.ShowCell(rg.EndRow, rg.EndCol);
			}
			if (_g.SelectionManager.SelectionMode == SelectionModeEnum.MultiRange && (Control.ModifierKeys & Keys.Shift) == 0)
				_g.SelectionManager.CommitCurrentRange();
			EndInteraction();
			return true;
		}

		// A header press that neither sorted nor dragged falls back to selecting that header's row
		// or column.
		if (_state == MouseOperation.HeaderDown)
		{
			HandleCellSelection(e);
			EndInteraction();
			return true;
		}

		EndInteraction();
		return false;
	}

	#endregion

	#region --- resizing ---

	/// <summary>
	/// When the selection spans every data column and contains row r, every selected row gets the
	/// height; otherwise only r does. In row selection modes _HandleZeroRowColStart widens the
	/// range to all columns, so any selected row qualifies.
	/// </summary>
	internal void SetRowHeightInternal(int r, int height)
	{
		CellRange rng = _HandleZeroRowColStart(false);
		if (rng.StartCol == _g.Cols.Fixed &&
			rng.EndCol == _g.Cols.Count - 1 &&
			rng.ContainsRow(r))
		{
			for (r = rng.StartRow; r <= rng.EndRow; r++)
				_g.Rows[r].Height = height;
		}
		else
			_g.Rows[r].Height = height;
	}

	/// <summary>
	/// Column counterpart: the width goes to all selected columns when the selection spans every
	/// data row and contains c; column modes widen the range to all rows.
	/// </summary>
	internal void SetColumnWidthInternal(int c, int width)
	{
		CellRange rng = _HandleZeroRowColStart(true);
		if (rng.StartRow == _g.Rows.Fixed &&
			rng.EndRow == _g.Rows.Count - 1 &&
			rng.ContainsCol(c))
		{
			for (c = rng.StartCol; c <= rng.EndCol; c++)
				_g.Cols[c].Width = width;
		}
		else
			_g.Cols[c].Width = width;
	}

	/// <summary>
	/// Handles a double click using the _eDown of its first press. On a resize border it autosizes
	/// that row or column, or every selected one when the border lies inside a full-span selection.
	/// On a cell or edit button it tries editing in double-click mode. Returns true when a border
	/// was hit or editing began.
	/// </summary>
	internal bool AutoSizeOnDoubleClick(MouseEventArgs e)
	{
		if (_eDown.Type == HitTestTypeEnum.ColumnResize)
		{
			EndInteraction();
			int autosizeHit = GetColumnBorderToResize(e.X, e.Y);
			if (autosizeHit > -1)
			{
				CellRange rng = _HandleZeroRowColStart(true);
				if (rng.ContainsCol(autosizeHit) &&
					rng.StartRow == _g.Rows.Fixed && rng.EndRow == _g.Rows.Count - 1)
				{
					// AutoSize all columns in selection
					CellRange rngdbl = _g.Selection;
					_DoubleclickColumns(rngdbl.LeftCol, rngdbl.RightCol);
				}
				else
					_DoubleclickColumns(autosizeHit, autosizeHit);
			}
			return true;
		}

		if (_eDown.Type == HitTestTypeEnum.RowResize)
		{
			EndInteraction();
			int autosizeHit = GetRowBorderToResize(e.X, e.Y);
			if (autosizeHit > -1)
			{
				CellRange rng = _HandleZeroRowColStart(false);
				SelectionModeEnum mode = _g.SelectionMode;
				if (mode == SelectionModeEnum.Row || mode == SelectionModeEnum.RowRange || mode == SelectionModeEnum.ListBox)
				{
					rng.StartCol = _g.Cols.Fixed;
					rng.EndCol = _g.Cols.Count - 1;
				}
				if (rng.ContainsRow(autosizeHit) &&
					rng.StartCol == _g.Cols.Fixed && rng.EndCol == _g.Cols.Count - 1)
				{
					// AutoSize all rows in selection
					if (_g.SelectionMode == SelectionModeEnum.ListBox)
					{
						// A list-box selection can be scattered, so each selected row is autosized
						// separately inside one BeginUpdate/EndUpdate pair.
						_g.BeginUpdate();
						for (int r2 = 0; r2 < _g.Rows.Count; r2++)
						{
							if (_g.Rows[r2].Selected)
								_DoubleclickRows(r2, r2);
						}
						_g.EndUpdate();
					}
					else
					{
						CellRange rngdbl = _g.Selection;
						_DoubleclickRows(rngdbl.TopRow, rngdbl.BottomRow);
					}
				}
				else
					_DoubleclickRows(autosizeHit, autosizeHit);
			}
			return true;
		}

		// edit on doubleclick?
		if (_eDown.Type == HitTestTypeEnum.Cell
			|| _eDown.Type == HitTestTypeEnum.EditButton)
		{
			if (TryStartEditing(true))
				return true;
		}

		EndInteraction();
		return false;
	}

	/// <summary>
	/// Returns the selection widened to full columns in row modes when bRow is false, or to full
	/// rows in column modes when bRow is true, so the callers' full-span checks accept row or
	/// column selections.
	/// </summary>
	private CellRange _HandleZeroRowColStart(bool bRow)
	{
		CellRange rng = _g.Selection;
		switch (_g.SelectionMode)
		{
			case SelectionModeEnum.Row:
			case SelectionModeEnum.RowRange:
			case SelectionModeEnum.ListBox:
				if (!bRow)
				{
					rng.StartCol = _g.Cols.Fixed;
					rng.EndCol = _g.Cols.Count - 1;
				}
				break;
			case SelectionModeEnum.Column:
			case SelectionModeEnum.ColumnRange:
				if (bRow)
				{
					rng.StartRow = _g.Rows.Fixed;
					rng.EndRow = _g.Rows.Count - 1;
				}
				break;
		}

		return rng;
	}

	/// <summary>
	/// Each column gets its own cancellable BeforeAutosizeColumn event and an AfterResizeColumn
	/// event. Under uniform resizing the autosized width becomes the default and the column is set
	/// to -1, so the last column in the range decides the shared default.
	/// </summary>
	private void _DoubleclickColumns(int fromCol, int toCol)
	{
		for (int cc = fromCol; cc <= toCol; cc++)
		{
			RowColEventArgs ev = new RowColEventArgs(-1, cc);
			_g.OnBeforeAutosizeColumn(ev);
			if (!ev.Cancel)
			{
				// do column autosize
				_g.AutoSizeCol(cc);
				if (_IsUniformResizing(_g.AllowResizing))
				{
					// set grid default to the new width
					_g.Cols.DefaultSize = _g.Cols[cc].WidthDisplay;
					SetColumnWidthInternal(cc, -1);
				}
				_g.OnAfterResizeColumn(ev);
			}
		}
	}

	/// <summary>
	/// Row counterpart of _DoubleclickColumns; under uniform resizing the last row autosized
	/// decides the shared default height.
	/// </summary>
	private void _DoubleclickRows(int fromRow, int toRow)
	{
		for (int rr = fromRow; rr <= toRow; rr++)
		{
			RowColEventArgs ev = new RowColEventArgs(rr, -1);
			_g.OnBeforeAutosizeRow(ev);
			if (!ev.Cancel)
			{
				// do row autosize
				_g.AutoSizeRow(rr);
				if (_IsUniformResizing(_g.AllowResizing))
				{
					// set grid default to the new height
					_g.Rows.DefaultSize = _g.Rows[rr].HeightDisplay;
					SetRowHeightInternal(rr, -1);
				}
				_g.OnAfterResizeRow(ev);
			}
		}
	}

	#endregion

	#region --- state ---

	internal void EndInteraction()
	{
		ResetInteraction(false);
	}

	/// <summary>
	/// Clears every trace of the gesture: overlay markers, cursor, state, timer, pressed header and
	/// list-box snapshot. Pass true to repaint after a committed change; EndInteraction skips the
	/// repaint.
	/// </summary>
	internal void ResetInteraction(bool refresh)
	{
		_overlay.Clear();
		_g.SetCursor(InteractionCursor.Default);
		_state = MouseOperation.None;
		_timer.Enabled = false;
		_pressedCell.X = _pressedCell.Y = -1;
		_selectedRowsAtPress = null;
		if (refresh)
			_g.Invalidate();
	}

	/// <summary>
	/// Cancels only resize, freeze, header-press and drag operations; selection and pending states
	/// are left as they are.
	/// </summary>
	internal void CancelInteraction()
	{
		switch (_state)
		{
			case MouseOperation.Resizing:
			case MouseOperation.Freezing:
			case MouseOperation.HeaderDown:
			case MouseOperation.Dragging:
				EndInteraction();
				return;
		}
	}

	/// <summary>
	/// Starts editing the cell under the stored press, using the merged range's anchor cell (its
	/// last column when anchored Far). It fails when the cell is already being edited or can't
	/// begin editing, when a non-checkbox cell is fixed, when a single click hits a cell without
	/// edit buttons, or when a checkbox cell was pressed outside the box. Success ends the mouse
	/// interaction.
	/// </summary>
	internal bool TryStartEditing(bool doubleClick)
	{
		int r = _eDown.Row;
		int c = _eDown.Column;

		C1FlexGrid gg = _g as C1FlexGrid;
		CellEditState su;
		if (gg != null && r > -1 && c > -1)
		{
			CellRange merged = gg.GetMergedRange(r, c);
			r = merged.StartRow;
			c = merged.Anchor == MergedRangeAnchor.Far ? merged.EndCol : merged.StartCol;
		}

		if (_g.IsEditingCell(r, c) || !_g.CanBeginEdit(r, c))
			return false;

		su = _g.cellEditor.GetAllowEditing(r, c);
		if (su != CellEditState.CheckBox)
		{
			if (_g.Engine.IsFixed(r, c))
				return false;
			// if single click, check the cell shows its edit buttons
			if (!doubleClick && !_g.ShouldShowEditButtons(r, c, su))
				return false;
		}

		// check boxes only toggle when the box itself was hit
		if (su == CellEditState.CheckBox && _eDown.Type != HitTestTypeEnum.Checkbox)
			return false;

		// begin editing
		if (!_g.StartEditing(r, c, _eDown.Point, doubleClick))
			return false;

		EndInteraction();
		return true;
	}

	/// <summary>
	/// bRow true asks about rows. Each uniform variant allows the same axes as its plain
	/// counterpart.
	/// </summary>
	private bool AllowsResizing(AllowResizingEnum alw, bool bRow)
	{
		switch (alw)
		{
			case AllowResizingEnum.Both:
			case AllowResizingEnum.BothUniform:
				return true;
			case AllowResizingEnum.Rows:
			case AllowResizingEnum.RowsUniform:
				return bRow;
			case AllowResizingEnum.Columns:
			case AllowResizingEnum.ColumnsUniform:
				return !bRow;
			default:
				return false;
		}
	}

	private bool _IsUniformResizing(AllowResizingEnum alw)
	{
		switch (alw)
		{
			case AllowResizingEnum.BothUniform:
			case AllowResizingEnum.RowsUniform:
			case AllowResizingEnum.ColumnsUniform:
				return true;
			default:
				return false;
		}
	}

	private bool _HasFixedMargin()
	{
		RowColCollection rows = _g.Rows;
		if (rows.Count > rows.Fixed + rows.Frozen)
			return true;
		RowColCollection cols = _g.Cols;
		if (cols.Count > cols.Fixed + cols.Frozen)
			return true;
		return false;
	}

	#endregion

	#region --- borders ---

	/// <summary>
	/// Returns the column whose border lies within EdgeTolerance of the point in a fixed row, or
	/// -1. Near the cell's right edge it is this column, and near the left edge the previous one;
	/// right-to-left layout swaps these, and a transposed grid tests the bottom and top. With a
	/// cell spanning x 100 to 180, x 178 picks this column and x 101 the previous one. Hidden
	/// columns pass the border to the nearest visible column on the left.
	/// </summary>
	private int GetColumnBorderToResize(int xActual, int yActual)
	{
		AllowResizingEnum alw = _g.AllowResizing;
		if (!AllowsResizing(alw, false))
			return -1;

		Point g2 = _g.GetCellAt(xActual, yActual);
		if (g2.X < 0 || g2.Y < 0 || g2.Y >= _g.Rows.Fixed)
			return -1;

		int bordToRes = -1;
		Rectangle hitRectangle = _g.GetCellRectDisplay(g2.Y, g2.X);
		if (_g.Transposed && hitRectangle.Bottom - yActual < EdgeTolerance)
		{
			bordToRes = g2.X;
		}
		else if (_g.Transposed && yActual - hitRectangle.Y < EdgeTolerance)
		{
			bordToRes = g2.X - 1;
		}
		else if (!_g.Transposed && hitRectangle.Right - xActual < EdgeTolerance)
		{
			bordToRes = g2.X - (_g.IsRightToLeftLayout ? 1 : 0);
		}
		else if (!_g.Transposed && (xActual - hitRectangle.X) < EdgeTolerance)
		{
			bordToRes = g2.X - (_g.IsRightToLeftLayout ? 0 : 1);
		}
		// skip hidden columns
		while (bordToRes > 0 && _g.Cols[bordToRes].SizeDisplay == 0)
		{
			bordToRes--;
		}

		if (bordToRes < 0 || !_g.Cols[bordToRes].AllowResizing || _g.Cols[bordToRes].SizeDisplay == 0)
			return -1;

		if (_g.IsLastColumnFilled(bordToRes))
			return -1;

		return bordToRes;
	}

	/// <summary>
	/// Row version for fixed columns. For a footer row, the bottom edge points to the next row if
	/// one exists and the top edge to the row itself, and the top test wins where both apply. Other
	/// rows follow the column rules vertically, or horizontally when the grid is transposed.
	/// </summary>
	private int GetRowBorderToResize(int xActual, int yActual)
	{
		AllowResizingEnum alw = _g.AllowResizing;
		if (!AllowsResizing(alw, true))
			return -1;

		Point g2 = _g.GetCellAt(xActual, yActual);
		if (g2.X < 0 || g2.Y < 0 || g2.X >= _g.Cols.Fixed)
			return -1;

		// find border
		int bordToRes = -1;
		Rectangle rc2 = _g.GetCellRectDisplay(g2.Y, g2.X);
		bool isFooter = _g.Footers.Fixed && _g.Rows[g2.Y].IsMerged;

		if (isFooter)
		{
			if (rc2.Bottom - yActual < EdgeTolerance)
			{
				bordToRes = g2.Y + 1;
				if (bordToRes > _g.Rows.Count - 1) bordToRes = -1;
			}
			if (yActual - rc2.Y < EdgeTolerance)
				bordToRes = g2.Y;
		}
		else if (!isFooter && _g.Transposed && rc2.Right - xActual < EdgeTolerance)
		{
			bordToRes = g2.Y - (_g.IsRightToLeftLayout ? 1 : 0);
		}
		else if (!isFooter && _g.Transposed && (xActual - rc2.X) < EdgeTolerance)
		{
			bordToRes = g2.Y - (_g.IsRightToLeftLayout ? 0 : 1);
		}
		else if (!isFooter && !_g.Transposed && rc2.Bottom - yActual < EdgeTolerance)
		{
			bordToRes = g2.Y;
		}
		else if (!isFooter && !_g.Transposed && (yActual - rc2.Y) < EdgeTolerance)
		{
			bordToRes = g2.Y - 1;
		}

		// skip hidden rows
		while (bordToRes > 0 && _g.Rows[bordToRes].SizeDisplay == 0)
			bordToRes--;

		if (bordToRes < 0 ||
			!_g.Rows[bordToRes].AllowResizing ||
			_g.Rows[bordToRes].SizeDisplay == 0)
		{
			return -1;
		}

		return bordToRes;
	}

	/// <summary>
	/// Probes one pixel on each side of the point, mirrored in right-to-left layout. When the
	/// probes straddle the boundary i = Fixed + Frozen, it returns the column before the right
	/// probe: with 1 fixed and 2 frozen columns, a point between columns 2 and 3 returns 2. It also
	/// returns i when the probes differ and the left one lies past RightCol.
	/// </summary>
	private int GetColBorderToFreeze(int xActual, int yActual)
	{
		AllowFreezingEnum alw = _g.AllowFreezing;
		switch (alw)
		{
			case AllowFreezingEnum.Columns:
			case AllowFreezingEnum.Both:
				int inc = _g.IsRightToLeftLayout ? -1 : 1;
				Point ht1 = _g.GetCellAt(xActual - inc, yActual);
				Point ht2 = _g.GetCellAt(xActual + inc, yActual);
				int i = _g.Cols.Fixed + _g.Cols.Frozen;
				if (ht1.X < i && ht2.X >= i)
				{
					int col = Math.Max(0, ht2.X - 1);
					if (col < 0 && i == 0 && _g.Cols.Count > 0)
						col = 0;

					if (!_g.IsLastColumnFilled(col))
						return col;
				}
				if (ht1.X != ht2.X && i > 0 && ht1.X > _g.RightCol)
					return i;
				return -1;
		}
		return -1;
	}

	/// <summary>
	/// Row version: it probes one pixel above and below the point, and returns the row before the
	/// lower probe at the frozen boundary, or i past BottomRow.
	/// </summary>
	private int GetRowBorderToFreeze(int xActual, int yActual)
	{
		AllowFreezingEnum alw = _g.AllowFreezing;
		if (alw != AllowFreezingEnum.Rows && alw != AllowFreezingEnum.Both)
			return -1;

		int inc = 1;
		int i = _g.Rows.Fixed + _g.Rows.Frozen;
		Point ht1 = _g.GetCellAt(xActual, yActual - inc);
		Point ht2 = _g.GetCellAt(xActual, yActual + inc);
		if (ht1.Y < i && ht2.Y >= i)
		{
			int row = ht2.Y - 1;
			if (row < 0 && i == 0 && _g.Rows.Count > 0)
				row = 0;

			return row;
		}
		else if (ht1.Y != ht2.Y && i > 0 && ht1.Y > _g.BottomRow)
			return i;
		return -1;
	}

	#endregion

	#region --- markers ---

	/// <summary>
	/// Draws the column resize marker at the pointer. The cursorOnly call at the start fixes the
	/// bounds: left to right, the line can't pass left of the column's left edge, and right to left
	/// it can't pass right of the right edge. Each call then draws a LineThickness-wide line one
	/// pixel before the clamped pointer: for a column starting at x 100, a pointer at 60 draws at x
	/// 99.
	/// </summary>
	private void _MouseResizeColumn(MouseEventArgs e, bool cursorOnly)
	{
		Rectangle rAux;
		if (cursorOnly)
		{
			rAux = _g.GetCellRectDisplay(_g.Transposed ? _pressedCell.X : 0, _g.Transposed ? 0 : _pressedCell.X);
			rAux.Y = 0;
			rAux.Height = _g.Transposed ? _g.Cols[_g.Cols.Fixed - 1].Right : _g.Rows[_g.Rows.Fixed - 1].Bottom;
			if (_g.IsRightToLeftLayout)
			{
				_minX = int.MinValue;
				_maxX = rAux.Right;
				rAux.Width = rAux.Right;
				rAux.X = 0;
			}
			else if (!_g.IsRightToLeftLayout && _g.Transposed)
			{
				_maxX = int.MaxValue;
				rAux.Height = _g.ClientRectangle.Bottom - rAux.Y;
				_minX = rAux.Y;
			}
			else if (!_g.IsRightToLeftLayout && !_g.Transposed)
			{
				_maxX = int.MaxValue;
				_minX = rAux.X;
				rAux.Width = _g.ClientRectangle.Right - rAux.X;
			}
		}
		rAux = _g.ClientRectangle;
		if (_g.Transposed)
		{
			rAux.Y = Math.Max(_minX, e.Y) - 1;
			rAux.Height = LineThickness;
		}
		else
		{
			rAux.X = Math.Min(_maxX, Math.Max(_minX, e.X)) - 1;
			rAux.Width = LineThickness;
		}
		_overlay.Update(rAux);
	}

	/// <summary>
	/// Row resize marker. Bounds are set only when fixed rows exist. A footer row's marker can't go
	/// below the row's bottom, because footers grow upward, and a normal row's marker can't go
	/// above its top. Transposed grids draw a vertical line instead.
	/// </summary>
	private void _MouseResizeRow(MouseEventArgs e, bool cursorOnly)
	{
		Rectangle rAux;
		if (cursorOnly && _g.Rows.Fixed > 0)
		{
			rAux = _g.GetCellRectDisplay(_g.Transposed ? _pressedCell.X : _pressedCell.Y, 0);
			rAux.X = 0;
			rAux.Width = _g.Transposed ? _g.Rows[_g.Rows.Fixed - 1].Bottom : _g.Cols[_g.Cols.Fixed - 1].Right;
			if (_isDownFooter)
			{
				_minX = int.MinValue;
				_maxX = rAux.Bottom;
			}
			else if (_g.Transposed)
			{
				_maxX = int.MaxValue;
				_minX = rAux.X;
				rAux.Width = _g.ClientRectangle.Right - rAux.X;
			}
			else if (!_isDownFooter && !_g.Transposed)
			{
				_maxX = int.MaxValue;
				rAux.Height = _g.ClientRectangle.Bottom - rAux.Y;
				_minX = rAux.Y;
			}
		}

		rAux = _g.ClientRectangle;
		if (_g.Transposed)
		{
			rAux.X = Math.Min(_maxX, Math.Max(_minX, e.X)) - 1;
			rAux.Width = LineThickness;
		}
		else
		{
			rAux.Y = (_isDownFooter ? Math.Min(_maxX, e.Y) : Math.Max(_minX, e.Y)) - 1;
			rAux.Height = LineThickness;
		}
		_overlay.Update(rAux);
	}

	/// <summary>
	/// On the first call (cursorOnly) it takes the contiguous run of draggable columns around the
	/// pressed one as the drop range; a lone column returns without starting and leaves HeaderDown.
	/// Otherwise it enters Dragging and marks the pressed header with a reversible fill in
	/// DPI-adjusted screen coordinates. Every call then moves a vertical line to the edge of the
	/// column before _dropIndex and raises DraggingColumn; cancelling that event ends the
	/// interaction.
	/// </summary>
	internal void DragColumnMarker(MouseEventArgs e, bool cursorOnly)
	{
		Rectangle rgn;
		DragRowColEventArgs ev;
		if (cursorOnly && _g.Rows.Fixed > 0)
		{
			_dropMin = _dropMax = _pressedCell.X;

			while (_dropMin > _g.Cols.Fixed && _ColumnAllowDragging(_dropMin - 1)) { _dropMin--; }
			while (_dropMax < _g.Cols.Count - 1 && _ColumnAllowDragging(_dropMax + 1)) { _dropMax++; }
			if (_dropMax == _dropMin) return;

			_state = MouseOperation.Dragging;
			_g.SetCursor(InteractionCursor.DragColumn);
			rgn = _g.GetCellRectDisplay(_pressedCell.Y, _pressedCell.X);
			rgn.Intersect(_g.ClientRectangle);
			rgn = _g.RectangleToScreen(rgn);
			Control sourceControl = _FindTopLevelControl(_g);
			rgn = Win32.GetDPIDependentRectangle(rgn, sourceControl);
			ControlPaint.FillReversibleRectangle(rgn, SystemColors.ControlLightLight);
		}

		_dropIndex = GetColumnDropIndex(e, true);
		rgn = _g.ClientRectangle;
		rgn.Width = LineThickness;
		if (_dropIndex > 0)
		{
			Rectangle rr = _g.GetCellRectDisplay(-1, _dropIndex - 1);
			rgn.X = _g.IsRightToLeftLayout ? rr.X - 1 : rr.Right - 1;
		}
		_overlay.Update(rgn);
		ev = new DragRowColEventArgs(-1, _pressedCell.X, _dropIndex);
		_g.OnDraggingColumn(ev);

		// cancel dragging
		if (ev.Cancel)
			EndInteraction();
	}

	/// <summary>
	/// Row counterpart: the new-row placeholder is removed from the drop range, and a range of a
	/// single row stops here.
	/// </summary>
	internal void DragRowMarker(MouseEventArgs e, bool cursorOnly)
	{
		Rectangle rgn;
		DragRowColEventArgs ev;
		if (cursorOnly)
		{
			_state = MouseOperation.Dragging;
			_g.SetCursor(InteractionCursor.DragRow);
			_dropMin = _dropMax = _pressedCell.Y;
			while (_dropMin > _g.Rows.Fixed && _RowAllowDragging(_dropMin - 1)) { _dropMin--; }
			while (_dropMax < _g.Rows.Count - 1 && _RowAllowDragging(_dropMax + 1)) { _dropMax++; }

			// the new-row placeholder can't be a drop target
			if (_g.Rows[_dropMax].IsNew)
			{
				_dropMax--;
			}

			if (_dropMax <= _dropMin) return;

			rgn = _g.GetCellRectDisplay(_pressedCell.Y, 0);
			rgn.Width = _g.Cols[_g.Cols.Fixed - 1].Right;
			rgn.Intersect(_g.ClientRectangle);
			rgn = _g.RectangleToScreen(rgn);
			Control sourceControl = _FindTopLevelControl(_g);
			rgn = Win32.GetDPIDependentRectangle(rgn, sourceControl);
			ControlPaint.FillReversibleRectangle(rgn, SystemColors.Window);
		}
		_dropIndex = GetRowDropIndex(e, true);
		rgn = _g.ClientRectangle;
		rgn.Height = LineThickness;
		if (_dropIndex > 0)
			rgn.Y = _g.GetCellRectDisplay(_dropIndex - 1, -1).Bottom - 1;
		_overlay.Update(rgn);
		ev = new DragRowColEventArgs(_pressedCell.Y, -1, _dropIndex);
		_g.OnDraggingRow(ev);

		// cancel dragging
		if (ev.Cancel)
			EndInteraction();
	}

	/// <summary>
	/// Finds the top level control for a control.
	/// </summary>
	/// <param name="control">Control whose top level control is requested.</param>
	/// <returns>The top level control.</returns>
	private Control _FindTopLevelControl(Control control)
	{
		// If the control is null then nothing to find.
		if (control == null)
		{
			return null;
		}

		// If TopLevelControl is not null then return.
		Control topLevelControl = control.TopLevelControl;
		if (topLevelControl != null)
		{
			return topLevelControl;
		}

		// Otherwise walk up the parents.
		topLevelControl = control;
		while (topLevelControl.Parent != null)
		{
			topLevelControl = topLevelControl.Parent;
		}

		return topLevelControl;
	}

	/// <summary>
	/// A freeze drag may put the boundary at any data column, so the drop range covers all of them
	/// and LeftCol is reset to 0.
	/// </summary>
	private void _MouseFreezeColumn(MouseEventArgs e, bool cursorOnly)
	{
		if (cursorOnly)
		{
			_dropMin = _g.Cols.Fixed;
			_dropMax = _g.Cols.Count - 1;
			_g.LeftCol = 0;
		}
		_dropIndex = GetColumnDropIndex(e, false);
		Rectangle rgn = _g.ClientRectangle;
		rgn.Width = LineThickness;
		if (_dropIndex > 0)
		{
			Rectangle rr = _g.GetCellRectDisplay(-1, _dropIndex - 1);
			rgn.X = (_g.IsRightToLeftLayout ? rr.X : rr.Right) - 1;
		}
		_overlay.Update(rgn);
	}

	private void _MouseFreezeRow(MouseEventArgs e, bool cursorOnly)
	{
		if (cursorOnly)
		{
			_dropMin = _g.Rows.Fixed;
			_dropMax = _g.Rows.Count - 1;
			_g.TopRow = 0;
		}
		_dropIndex = GetRowDropIndex(e, false);
		Rectangle rgn = _g.ClientRectangle;
		rgn.Height = LineThickness;
		if (_dropIndex > 0)
			rgn.Y = _g.GetCellRectDisplay(_dropIndex - 1, -1).Bottom - 1;
		_overlay.Update(rgn);
	}

	/// <summary>
	/// Returns an insertion index: the column under the pointer, or the next one once the pointer
	/// passes the column's midpoint (mirrored in right-to-left layout); past the last column it
	/// becomes Count. The result is clamped to _dropMin through _dropMax + 1. For column 3 spanning
	/// x 120 to 180, x 140 gives 3 and x 160 gives 4.
	/// </summary>
	internal int GetColumnDropIndex(MouseEventArgs e, bool bFixedOnly)
	{
		// Lower bound: the first scrolled column when bFixedOnly is set and nothing is frozen,
		// otherwise the first data column.
		int leftcol = (bFixedOnly && _g.Cols.Frozen == 0) ? _g.LeftCol : _g.Cols.Fixed;
		Point g2 = _g.GetCellAt(e.X, e.Y);
		int index = g2.X;
		if (index < 0) index = _g.Cols.Count - 1;
		if (index < leftcol && _g.Cols.Fixed < _g.Cols.Count) index = leftcol;

		// check if the mouse pointer is past half of the column width
		Rectangle rr = _g.GetCellRectDisplay(g2.Y, index);
		if (e.X > rr.X + rr.Width / 2 && !_g.IsRightToLeftLayout)
		{
			index = _g.GetCellAt(rr.Right + 1, g2.Y).X;
			if (index < 0) index = _g.Cols.Count;
		}
		else if (e.X < rr.X + rr.Width / 2 && _g.IsRightToLeftLayout)
		{
			index = _g.GetCellAt(rr.Left - 1, g2.Y).X;
			if (index < 0) index = _g.Cols.Count;
		}

		// limit to the allowed range
		if (index > _dropMax) index = _dropMax + 1;
		if (index < _dropMin) index = _dropMin;

		return index;
	}

	/// <summary>
	/// Row version of GetColumnDropIndex; rows always run top to bottom, so there is no mirrored
	/// case.
	/// </summary>
	internal int GetRowDropIndex(MouseEventArgs e, bool cursorOnly)
	{
		int top = (cursorOnly && _g.Rows.Frozen == 0) ? _g.TopRow : _g.Rows.Fixed;
		int index = _g.GetCellAt(0, e.Y).Y;
		if (index < 0) index = _g.Rows.Count - 1;
		if (index < top && _g.Rows.Fixed < _g.Rows.Count) index = top;

		// check if the mouse pointer is past half of the row height
		Rectangle rr = _g.GetCellRectDisplay(index, 0);
		if (e.Y > rr.Y + rr.Height / 2)
		{
			index = _g.GetCellAt(0, rr.Bottom + 1).Y;
			if (index < 0) index = _g.Rows.Count;
		}

		// limit to the allowed range
		if (index > _dropMax) index = _dropMax + 1;
		if (index < _dropMin) index = _dropMin;

		return index;
	}

	/// <summary>
	/// Dragging needs the grid-level setting to include this axis and the column's own
	/// AllowDragging flag.
	/// </summary>
	private bool _ColumnAllowDragging(int index)
	{
		switch (_g.AllowDragging)
		{
			case AllowDraggingEnum.Columns:
			case AllowDraggingEnum.Both:
				return _g.Cols[index].AllowDragging;
		}
		return false;
	}

	private bool _RowAllowDragging(int index)
	{
		AllowDraggingEnum ad = _g.AllowDragging;
		if (ad != AllowDraggingEnum.Rows && ad != AllowDraggingEnum.Both)
			return false;
		return _g.Rows[index].AllowDragging;
	}

	private bool _ColumnAllowSorting(int index)
	{
		if (_g.AllowSorting == AllowSortingEnum.None)
			return false;
		return _g.Cols[index].AllowSorting;
	}

	/// <summary>
	/// Scrolls in up to ten small steps in the direction of h or v, repainting after each step, and
	/// stops early once the grid clamps the position. For |h| = 1 the offsets are 1, 13, and so on
	/// up to 109 pixels; for |v| = 1 they are 1, 9, and so on up to 73. Returns false when the
	/// position didn't change; otherwise it sets HeaderDown so the caller's retry restarts the
	/// drag.
	/// </summary>
	private bool _ScrollByWidthHeight(int h, int v)
	{
		Point pt = _g.ScrollPosition;
		int i, cnt;

		cnt = Math.Abs(h) * 120;
		for (i = 1; i < cnt; i += 12)
		{
			int n = pt.X - i * h;
			_g.ScrollPosition = new Point(n, pt.Y);
			if (_g.ScrollPosition.X != n) break;
			_g.Update();
		}

		cnt = Math.Abs(v) * 80;
		for (i = 1; i < cnt; i += 8)
		{
			int n = pt.Y - i * v;
			_g.ScrollPosition = new Point(pt.X, n);
			if (_g.ScrollPosition.Y != n) break;
			_g.Update();
		}

		if (_g.ScrollPosition == pt)
			return false;
		_state = MouseOperation.HeaderDown;
		return true;
	}

	#endregion
}
