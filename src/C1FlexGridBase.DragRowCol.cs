using C1.Win.FlexGrid;

/// <summary>
/// Handles drops onto the grid when DropMode is Automatic: picks the drag effect, scrolls the grid
/// while the pointer sits near an edge, and pastes dropped text or file names at the hit cell.
/// </summary>
internal class AutoScrollDropHandler
{
	private C1FlexGridBase _owner;
	private DropModeEnum _dropMode = DropModeEnum.None;
	/// <summary>
	/// Time of the last scroll step in milliseconds; zero means no edge scroll is in progress.
	/// </summary>
	private long lngLastTime;
	private int _dragStepCount;
	/// <summary>
	/// The first scroll waits 500 ms so a pointer that only passes over an edge does not scroll;
	/// later steps come every 50 ms.
	/// </summary>
	private const long lngInitialDelay = 500L;
	private const long lngStepDelay = 50L;
	private long lngDelay = lngInitialDelay;
	private System.Drawing.Point _scrollStep;


	internal AutoScrollDropHandler(C1FlexGridBase owner)
	{
		_owner = owner;
		_dropMode = DropModeEnum.None;
		_scrollStep = new System.Drawing.Point(0, 0);
	}

	public DropModeEnum DropMode
	{
		get
		{
			return _dropMode;
		}
		set
		{
			_dropMode = value;
			// Drop events reach the control only while AllowDrop is set, so any mode other than
			// None turns it on.
			_owner.AllowDrop = _dropMode != DropModeEnum.None;
		}
	}
	public void OnDragEnter(System.Windows.Forms.DragEventArgs e)
	{
		if (_dropMode != DropModeEnum.Automatic)
		{
			return;
		}
		// Start from None so a data object with no text and no file names is refused.
		e.Effect = System.Windows.Forms.DragDropEffects.None;
		if (GetDropText(e.Data).Length > 0)
		{
			e.Effect = FigureDragEffect(e);
		}
	}
	public void OnDragOver(System.Windows.Forms.DragEventArgs e)
	{
		if (_dropMode != DropModeEnum.Automatic)
		{
			return;
		}
		// Only recompute when DragEnter accepted the data; a refused drag stays refused for as
		// long as it is over the grid.
		if (e.Effect != System.Windows.Forms.DragDropEffects.None)
		{
			e.Effect = FigureDragEffect(e);
		}

		// At least one effect is possible and we're dragging over us
		if (e.Effect != System.Windows.Forms.DragDropEffects.None)
		{
			FindDragScroll(e);
		}
	}
	public void OnDragDrop(System.Windows.Forms.DragEventArgs e)
	{
		// A source that allows no effect cannot be dropped here.
		if (_dropMode != DropModeEnum.Automatic || e.AllowedEffect == System.Windows.Forms.DragDropEffects.None)
		{
			return;
		}

		// hittest per FG
		HitTestInfo ht = _owner.HitTest();
		CellRange rg = _owner.GetCellRange(ht.Row, ht.Column);

		// ok?
		if (rg.StartRow < _owner.Rows.Fixed || rg.StartCol < _owner.Cols.Fixed)
		{
			return;
		}

		// Open the range to the last row and column so PasteText is limited by the grid's size,
		// not by the hit cell.
		rg.EndRow = _owner.Rows.Count - 1;
		rg.EndCol = _owner.Cols.Count - 1;

		// same grid listbox
		if (
			object.Equals(e.Data.GetData(DragStarter.SourceDataFormat), _owner.Engine) &&
			_owner.SelectionMode == SelectionModeEnum.ListBox)
		{
			// insert instead of paste
			rg.StartCol = _owner.Cols.Fixed;
		}

		string szText = GetDropText(e.Data);

		// empty clipboard
		if (szText.Length == 0)
		{
			return;
		}

		// paste per FG
		System.Drawing.Size sz = _owner.PasteText(rg, szText, true , false, true, true);
		// Example: dropping at cell (5, 3) with a size of 2 wide and 4 high selects rows 5..8 and
		// columns 3..4.
		rg.EndCol = rg.StartCol + sz.Width - 1;
		rg.EndRow = rg.StartRow + sz.Height - 1;

		// select the result
		_owner.Select(rg, false);

		// The data object may refuse new data; a failure only means the source cannot tell that
		// this grid took a move.
		try
		{
			// mark the destination clipboard
			e.Data.SetData(DragStarter.DestinationDataFormat, _owner.Engine);
		}
		catch { }
	}
	private void FindDragScroll(System.Windows.Forms.DragEventArgs e)
	{
		System.Windows.Forms.Keys dwKey = FigureDragScroll(e);

		// set the delay/speed
		if (dwKey == System.Windows.Forms.Keys.None)
		{
			// clear the external scroll flag
			e.Effect = (System.Windows.Forms.DragDropEffects)((int)e.Effect & ~0x80000000);
			lngLastTime = 0L;

			return;
		}
		else
		{
			// flag the external scroll flag
			e.Effect = (System.Windows.Forms.DragDropEffects)((int)e.Effect | unchecked((int)0x80000000));
		}

		// figure if we need to jump or not. IOW, should we delay?
		long lngNow = System.DateTime.Now.Ticks / 10000L;

		// this is an initial drag, set the stepping amount and save the time
		if (lngLastTime == 0L)
		{
			// The first edge hit only arms the timer and scroll sizes; nothing scrolls until the
			// first delay has passed.
			_dragStepCount = 0;
			// With a default column size of 60 and row size of 20 a step is 20 pixels across and
			// 10 pixels down.
			_scrollStep.X = _owner.Cols.DefaultSizeDisplay / 3;
			_scrollStep.Y = _owner.Rows.DefaultSizeDisplay / 2;
			lngLastTime = lngNow;
			lngDelay = lngInitialDelay;
			return;
		}


		// no scroll needed
		if (
			lngNow - lngLastTime < lngDelay
		)
		{
			return;
		}

		// we're jumping, save the time
		lngLastTime = lngNow;

		// the next delay can be smaller
		lngDelay = lngStepDelay;

		// increment the jump count
		++_dragStepCount;

		// accelarate the drag
		if (_dragStepCount % 20 == 0)
		{
			// don't get very huge
			if (_scrollStep.Y < 10 * _owner.Rows.DefaultSizeDisplay)
			{
				// inc it
				_scrollStep.Y += _owner.Rows.DefaultSizeDisplay / 2;
			}
		}

		////////////////////////////////////////
		// do the scrolling
		////////////////////////////////////////
		System.Drawing.Point scroll = _owner.ScrollPosition;

		// determine scroll needed by setting to orig mouse move x/y and remouse
		switch (dwKey)
		{
			case System.Windows.Forms.Keys.Left:
				scroll.X += _scrollStep.X;
				break;
			case System.Windows.Forms.Keys.Right:
				scroll.X -= _scrollStep.X;
				break;
			case System.Windows.Forms.Keys.Up:
				scroll.Y += _scrollStep.Y;
				break;
			case System.Windows.Forms.Keys.Down:
				scroll.Y -= _scrollStep.Y;
				break;
		}
		_owner.ScrollPosition = scroll;
	}
	/// <summary>
	/// Returns the arrow direction for a pointer within 10 pixels of an edge of the scrollable
	/// area, or None when it is farther in or outside.
	/// </summary>
	private System.Windows.Forms.Keys FigureDragScroll(System.Windows.Forms.DragEventArgs e)
	{
		// get the borders of the control that will invoke the auto-scroll, 10px from the edge
		int nMargin = 10;
		System.Drawing.Rectangle rgBorders = _owner.ScrollableRectangle;
		// Inflate by one pixel so a pointer on the last row or column of pixels still counts as
		// inside.
		rgBorders.Inflate(1, 1);

		// point based on mouse position and convert the point's coordinates from screen to client
		System.Drawing.Point p = new System.Drawing.Point(e.X, e.Y);
		p = _owner.PointToClient(p);

		// is the mouse actually within the scrollable area?
		if (rgBorders.Contains(p))
		{
			// Left and right are tested before top and bottom, so a corner scrolls only sideways.
			if (p.X <= rgBorders.Left + nMargin)
			{
				return System.Windows.Forms.Keys.Left;
			}
			else if (p.X >= rgBorders.Right - nMargin)
			{
				return System.Windows.Forms.Keys.Right;
			}
			else if (p.Y <= rgBorders.Top + nMargin)
			{
				return System.Windows.Forms.Keys.Up;
			}
			else if (p.Y >= rgBorders.Bottom - nMargin)
			{
				return System.Windows.Forms.Keys.Down;
			}
		}

		return System.Windows.Forms.Keys.None;
	}
	// compute the effect based on the modifier keys. ctl key is copy, else move
	private System.Windows.Forms.DragDropEffects FigureDragEffect(System.Windows.Forms.DragEventArgs e)
	{
		// KeyState bit 8 is the Ctrl key: Ctrl gives Copy, otherwise Move.
		System.Windows.Forms.DragDropEffects dEffect = (e.KeyState & 8) != 0 ? System.Windows.Forms.DragDropEffects.Copy : System.Windows.Forms.DragDropEffects.Move;
		// Is Move allowed?
		if (dEffect == System.Windows.Forms.DragDropEffects.Move && ((int)dEffect & ((int)e.AllowedEffect)) == 0)
		{
			dEffect = System.Windows.Forms.DragDropEffects.Copy;
		}

		// No moving files
		if (dEffect == System.Windows.Forms.DragDropEffects.Move && e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
		{
			dEffect = System.Windows.Forms.DragDropEffects.Copy;
		}

		return dEffect;
	}
	/// <summary>
	/// Returns the dropped text, or the file names joined one per line, or an empty string when
	/// neither format is present.
	/// </summary>
	private string GetDropText(System.Windows.Forms.IDataObject o)
	{
		// return the text
		if (o.GetDataPresent(System.Windows.Forms.DataFormats.Text))
		{
			return (string)o.GetData(System.Windows.Forms.DataFormats.Text);
		}
		// handle filenames, preserve cr/lf
		else if (o.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
		{
			string[] rgNames = (string[])o.GetData(System.Windows.Forms.DataFormats.FileDrop);
			string szJoined = string.Empty;
			for (int j = 0; j < rgNames.Length; j++)
			{
				if (j > 0)
				{
					szJoined += "\r\n";
				}

				szJoined += rgNames[j];
			}
			return szJoined;
		}
		return string.Empty;
	}
}
/// <summary>
/// Starts a drag of the selected cells when the mouse is pressed near the edge of the selection
/// while DragMode is not Manual.
/// </summary>
internal class DragStarter
{
	// pixels to check for on a mouse click
	internal const int DragMargin = 3;

	/// <summary>
	/// Data formats used to tell whether the source and the target of a drag are the same grid
	/// engine.
	/// </summary>
	internal const string SourceDataFormat = "c1fg_src";
	internal const string DestinationDataFormat = "c1fg_dst";

	// per the owner
	private C1FlexGridBase _owner;

	// user setting
	private DragModeEnum _dragMode;

	internal DragStarter(C1FlexGridBase owner)
	{
		_owner = owner;

		// no drag to start
		_dragMode = DragModeEnum.Manual;
	}
	public DragModeEnum DragMode
	{
		get
		{
			return _dragMode;
		}
		set
		{
			_dragMode = value;
		}
	}
	public bool CanStartDrag(System.Windows.Forms.MouseEventArgs e)
	{
		// bail if off
		if (_dragMode == DragModeEnum.Manual)
		{
			return false;
		}

		// Only a focused grid starts a drag.
		if (!_owner.Focused)
		{
			return false;
		}

		// only if fixed are not interferring
		// hittest per FG
		System.Drawing.Point p = _owner.GetCellAt(e.X, e.Y);

		// ok?
		if (p.Y < _owner.Rows.Fixed || p.X < _owner.Cols.Fixed)
		{
			return false;
		}

		// A rectangle that cannot contain any point, so a ListBox press on an unselected row
		// starts no drag.
		System.Drawing.Rectangle rgSel = new System.Drawing.Rectangle(-100, -100, -100, -100);


		// the origin of the drag HAS TO BE A SELECTED CELL IN LISTBOX
		if (_owner.SelectionMode == SelectionModeEnum.ListBox)
		{
			if (_owner.Rows[p.Y].Selected)
			{
				rgSel = _owner.GetCellRect(p.Y, p.X, false);
			}
		}
		else
		{

			// the origin of the drag can be in any cell in the selection
			CellRange rgSlct = _owner.Selection;

			System.Drawing.Rectangle rcTopLeft = _owner.GetCellRect(rgSlct.StartRow, rgSlct.StartCol, false);
			System.Drawing.Rectangle rcBottomRight = _owner.GetCellRect(rgSlct.EndRow, rgSlct.EndCol, false);

			rgSel = System.Drawing.Rectangle.Union(rcTopLeft, rcBottomRight);
		}

		// not in the cell/selection
		if (!rgSel.Contains(e.X, e.Y))
		{
			return false;
		}

		// shrink by dragmargins
		rgSel.Inflate(-DragMargin, -DragMargin);

		if (rgSel.Contains(e.X, e.Y))
		{
			return false;
		}

		// we want the drag
		return true;
	}
	public void StartDrag(System.Windows.Forms.MouseEventArgs e)
	{
		// Stays None when DragMode holds a value the switch does not list, so no drag starts.
		System.Windows.Forms.DragDropEffects allowed = System.Windows.Forms.DragDropEffects.None;

		// do the appropriate drag stuff
		switch (_dragMode)
		{
			// manual has no initiation
			case DragModeEnum.Manual:
				return;
			case DragModeEnum.Automatic:
				allowed = System.Windows.Forms.DragDropEffects.Copy | System.Windows.Forms.DragDropEffects.Move;
				break;
			case DragModeEnum.AutomaticCopy:
				allowed = System.Windows.Forms.DragDropEffects.Copy;
				break;
			case DragModeEnum.AutomaticMove:
				allowed = System.Windows.Forms.DragDropEffects.Move;
				break;
		}

		// the cell range to return on a copy/move
		CellRange rgSelectSave = _owner.Selection;

		// setup a DataObject
		System.Windows.Forms.IDataObject iDataObject = new System.Windows.Forms.DataObject(
			
			
			// what to copy, there must be a selection per CanStartDrag
			// In listbox, we'll copy the whole rows, no selection

			  _owner.SelectionMode == SelectionModeEnum.ListBox
			? _owner.Engine.BuildListBoxClipString(C1.Win.FlexGrid.ClipboardCopyModeEnum.DataOnly, true)
			: _owner.Engine.BuildClipString(rgSelectSave, C1.Win.FlexGrid.ClipboardCopyModeEnum.DataOnly, true, true));

		// add us per FG to create the data object and to provide another point for oohms
		_owner.StartDragOperation(iDataObject, ref allowed);

		// don't initiate a drag if the application's oohms said no
		if (allowed == System.Windows.Forms.DragDropEffects.None)
		{
			return;
		}

		// also add a public reference to this grid

		iDataObject.SetData(SourceDataFormat, _owner.Engine);

		// drag! the resulting effect
		if ((_owner.DoDragDrop(iDataObject, allowed) & System.Windows.Forms.DragDropEffects.Move) != 0)
		{
			// get out on a move to a FG or not
			CellRange rgSelectOut = _owner.GetCellRange(-1, -1);


			// A move dropped onto this same grid is recognized by the destination marker that
			// OnDragDrop writes.
			if (object.Equals(iDataObject.GetData(DestinationDataFormat), _owner.Engine))
			{
				rgSelectOut = _owner.Selection;
			}

			// clear the moved cells, except those dropped onto
			rgSelectSave.ClearOutside(rgSelectOut);
		}
	}
}
