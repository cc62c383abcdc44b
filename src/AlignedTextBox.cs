using System;
using System.Windows.Forms;
using System.ComponentModel;
using C1.Util.Win;
using System.Drawing;
using System.Drawing.Printing;

/// <summary>
/// Text box that adds vertical alignment and inner margins by setting the edit control's formatting
/// rectangle. Masked and display text are kept in a ComboTextState.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
internal abstract class AlignedTextBox : TextBox
{
	const int EM_SETRECT = 0xB3;
	const int EM_GETLINECOUNT = 0xBA;
	const int EM_LINEFROMCHAR = 0xC9;

	ComboTextState _doc;
	ContentAlignment _vAlign;
	Margins _margin;
	int _lastLineCount;

	// ** ctor
	public AlignedTextBox()
	{
		_doc = new ComboTextState(this);
		_lastLineCount = 0;
		_margin = new Margins(0, 0, 0, 0);
		_vAlign = ContentAlignment.TopLeft;
	}

	// ** object model
	public Margins Margins
	{
		get { return _margin; }
		set
		{
			_margin = value;
			UpdateMargins();
		}
	}
	public ContentAlignment TextAlignment
	{
		get { return _vAlign; }
		set
		{
			_vAlign = value;
			UpdateMargins();
		}
	}
	public string DisplayText
	{
		get { return _doc.TextMasked; }
		set
		{
			_doc.TextMasked = value;
			OnTextChanged(null);
		}
	}
	public string RawText
	{
		get { return _doc.GetRawText(); }
	}
	public string GetEditedText()
	{
		string text = _doc.GetTextUnmasked();
		if (text != null)
		{
			return text;
		}
		return Text;
	}
	public bool HasEditedText()
	{
		return _doc.GetTextUnmasked() != null;
	}
	public char MaskChar
	{
		get { return _doc.MaskChar; }
		set
		{
			_doc.MaskChar = value;
			OnTextChanged(null);
		}
	}
	/// <summary>
	/// Gets or sets the edit mask the text is typed into (null or empty for none).
	/// </summary>
	public string EditMask
	{
		get { return _doc.Mask; }
		set
		{
			_doc.Mask = value;
			OnTextChanged(null);
		}
	}
	public int GetCharOffset(int pos)
	{
		return _doc.CharIndexFromPos(pos);
	}
	public int LineOfSelectionStart
	{
		get { return SendMessageWithValue(EM_LINEFROMCHAR, SelectionStart); }
	}
	public int LineCount
	{
		get { return SendSimpleMessage(EM_GETLINECOUNT); }
	}

	// ** overrides
	protected override void OnVisibleChanged(EventArgs e)
	{
		if (Visible)
		{
			UpdateMargins();
		}
		base.OnVisibleChanged(e);
	}

	protected override void OnKeyPress(KeyPressEventArgs e)
	{
		// Tab and vertical tab (11) are consumed so they never get into the text.
		if (e.KeyChar == '\t' || e.KeyChar == 11)
		{
			e.Handled = true;
			return;
		}
		if (_doc.OnKeyPress(e))
		{
			base.OnKeyPress(e);
		}
	}
	protected override void OnTextChanged(EventArgs e)
	{
		if (!_doc.OnTextChanged(e))
		{
			return;
		}
		// The formatting rectangle is recomputed only when the line count changes, because
		// vertical centering depends on it.
		if (_lastLineCount != LineCount)
		{
			UpdateMargins();
		}
		base.OnTextChanged(e);
	}

	/// <summary>
	/// Keeps the vertical part of _vAlign and takes the horizontal part from TextAlign, e.g.
	/// MiddleLeft with Right becomes MiddleRight.
	/// </summary>
	protected override void OnTextAlignChanged(EventArgs e)
	{
		switch(_vAlign)
		{
			case ContentAlignment.TopLeft:
			case ContentAlignment.TopCenter:
			case ContentAlignment.TopRight:
				switch(TextAlign)
				{
					case HorizontalAlignment.Left:
						_vAlign = ContentAlignment.TopLeft;
						break;
					case HorizontalAlignment.Right:
						_vAlign = ContentAlignment.TopRight;
						break;
					case HorizontalAlignment.Center:
						_vAlign = ContentAlignment.TopCenter;
						break;
				}
				break;
			case ContentAlignment.MiddleLeft:
			case ContentAlignment.MiddleCenter:
			case ContentAlignment.MiddleRight:
				switch(TextAlign)
				{
					case HorizontalAlignment.Left:
						_vAlign = ContentAlignment.MiddleLeft;
						break;
					case HorizontalAlignment.Right:
						_vAlign = ContentAlignment.MiddleRight;
						break;
					case HorizontalAlignment.Center:
						_vAlign = ContentAlignment.MiddleCenter;
						break;
				}
				break;
			case ContentAlignment.BottomLeft:
			case ContentAlignment.BottomCenter:
			case ContentAlignment.BottomRight:
				switch(TextAlign)
				{
					case HorizontalAlignment.Left:
						_vAlign = ContentAlignment.BottomLeft;
						break;
					case HorizontalAlignment.Right:
						_vAlign = ContentAlignment.BottomRight;
						break;
					case HorizontalAlignment.Center:
						_vAlign = ContentAlignment.BottomCenter;
						break;
				}
				break;
		}
	}
	
	protected bool HasPlaceholder()
	{
		return _doc.HasPlaceholder();
	}

	/// <summary>
	/// Gets whether the text can be stored: there is no edit mask, nothing was typed, or every
	/// required position is typed.
	/// </summary>
	protected bool CanCommit()
	{
		return _doc.CanCommit();
	}

	// ** implementation
	void UpdateMargins()
	{
		switch (_vAlign)
		{
			case ContentAlignment.TopLeft:
			case ContentAlignment.MiddleLeft:
			case ContentAlignment.BottomLeft:
				TextAlign = HorizontalAlignment.Left;
				break;

			case ContentAlignment.TopRight:
			case ContentAlignment.MiddleRight:
			case ContentAlignment.BottomRight:
				TextAlign = HorizontalAlignment.Right;
				break;

			default:
				TextAlign = HorizontalAlignment.Center;
				break;
		}

		// update line count
		_lastLineCount = LineCount;

		// calculate margins
		Win32.RECT rc = new Win32.RECT();
		// The extra pixel on the left and right keeps the caret off the edges.
		rc.left = _margin.Left + 1;
		rc.top = _margin.Top;
		rc.right = ClientRectangle.Right - _margin.Right - 1;
		rc.bottom = ClientRectangle.Bottom - _margin.Bottom;

		// The rectangle never gets shorter than the default height, so one line of text always
		// fits.
		if (rc.Height < DefaultSize.Height)
		{
			rc.top = 0;
			rc.bottom = DefaultSize.Height;
		}

		// Example: 2 lines at a font height of 15 gives 32; with a rectangle height of 60 the
		// margin is 28, so middle alignment moves it down 14 and bottom alignment 28.
		int textHeight = _lastLineCount * Font.Height + 2;
		int marginHeight = rc.Height - textHeight;
		switch (_vAlign)
		{
			case ContentAlignment.TopCenter:
			case ContentAlignment.TopRight:
			case ContentAlignment.TopLeft:
				break;
			case ContentAlignment.MiddleLeft:
			case ContentAlignment.MiddleCenter:
			case ContentAlignment.MiddleRight:
				if (marginHeight > 0)
				{
					rc.Offset(0, marginHeight / 2);
				}
				break;
			default:
				if (marginHeight > 0)
				{
					rc.Offset(0, marginHeight);
				}
				break;
		}
		Win32.SendMessage(Handle, EM_SETRECT, IntPtr.Zero, ref rc);
	}
	// Summary:
	//     Sends a Windows message with no parameters to the control and returns
	//     the result.
	//
	// Parameters:
	//   msg:
	//     Message to send.
	//
	// Returns:
	//     The result of the message processing as an integer.
	internal int SendSimpleMessage(int msg)
	{
		// Calls WndProc directly and does not go through the message queue, so the result is read
		// synchronously from m.Result.
		Message m = Message.Create(Handle, msg, (IntPtr)0, (IntPtr)0);
		WndProc(ref m);
		return (int)m.Result;
	}
	// Summary:
	//     Sends a Windows message with a single int parameter to the control and
	//     then returns the result.
	//
	// Parameters:
	//   msg:
	//     Message to send.
	//
	//   param1:
	//     Argument to pass.
	//
	// Returns:
	//     The result of the message processing as an integer.
	internal int SendMessageWithValue(int msg, int param1)
	{
		Message m = Message.Create(Handle, msg, (IntPtr)param1, (IntPtr)0);
		WndProc(ref m);
		return (int)m.Result;
	}
	// Summary:
	//     Sends a Windows message with a single Point parameter to the control and
	//     returns the result.
	//
	// Parameters:
	//   msg:
	//     The message to send.
	//
	//   pt:
	//     Point to pass.
	//
	// Returns:
	//     The result of the message processing as an integer.
	internal int SendMessageAtPoint(int msg, Point pt)
	{
		Message m = Message.Create(Handle, msg, (IntPtr)0, Win32.IntPtrFromPoint(pt));
		WndProc(ref m);
		return (int)m.Result;
	}

}
