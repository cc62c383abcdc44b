using System;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Combo box whose editable text is managed by a <see cref="ComboTextState"/>.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
internal abstract class EditableComboBox : ComboBox
{
	private ComboTextState _textState;

	/// <summary>
	/// Initializes a new instance of the <see cref="EditableComboBox"/> class.
	/// </summary>
	public EditableComboBox()
	{
		_textState = new ComboTextState(this);
	}

	/// <summary>
	/// Gets or sets the text being edited.
	/// </summary>
	public string EditableText
	{
		get { return _textState.TextMasked; }
		set
		{
			if (_textState.TextMasked != value)
			{
				_textState.TextMasked = value;
				// Passes null event args; overrides of OnTextChanged and handlers of TextChanged
				// must accept a null argument.
				OnTextChanged(null);
			}
		}
	}

	/// <summary>
	/// Gets the text as it is displayed.
	/// </summary>
	public string DisplayText
	{
		get { return _textState.GetRawText(); }
	}

	/// <summary>
	/// Returns the committed text, or the control's text if there is none.
	/// </summary>
	public string GetCommittedText()
	{
		string committed = _textState.GetTextUnmasked();
		if (committed != null)
		{
			return committed;
		}
		// Falls back to Text when GetTextUnmasked() returns null.
		return this.Text;
	}

	/// <summary>
	/// Returns true if there is committed text.
	/// </summary>
	public bool HasCommittedText()
	{
		return _textState.GetTextUnmasked() != null;
	}

	/// <summary>
	/// Gets or sets the placeholder character.
	/// </summary>
	public char MaskChar
	{
		get { return _textState.MaskChar; }
		set
		{
			_textState.MaskChar = value;
			OnTextChanged(null);
		}
	}

	/// <summary>
	/// Maps a position in the text to an offset.
	/// </summary>
	public int ResolveOffset(int position)
	{
		return _textState.CharIndexFromPos(position);
	}

	/// <summary>
	/// Gets whether the text portion of the combo can be edited.
	/// </summary>
	protected bool IsEditable
	{
		get { return base.DropDownStyle != ComboBoxStyle.DropDownList; }
	}

	protected override void OnKeyPress(KeyPressEventArgs e)
	{
		// In a DropDownList style every key press passes through; otherwise _textState.OnKeyPress decides
		// whether the key reaches the base handler and KeyPress subscribers.
		if (!IsEditable || _textState.OnKeyPress(e))
		{
			base.OnKeyPress(e);
		}
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		base.OnKeyDown(e);
	}

	protected override void OnTextChanged(EventArgs e)
	{
		// When editable, TextChanged is raised only if _textState.OnTextChanged allows it.
		if (!IsEditable || _textState.OnTextChanged(e))
		{
			base.OnTextChanged(e);
		}
	}

	/// <summary>
	/// Returns true if the current text can be committed.
	/// </summary>
	protected bool CanCommit()
	{
		return _textState.CanCommit();
	}

	/// <summary>
	/// Sends a window message directly to this control's window procedure.
	/// </summary>
	internal int SendWindowMessage(int msg, int wParam)
	{
		// base.Handle creates the window handle if it does not exist yet, so calling this before
		// the control is shown forces handle creation.
		Message m = Message.Create(base.Handle, msg, (IntPtr)wParam, IntPtr.Zero);
		// The message goes straight to WndProc rather than through the message queue, so it is
		// handled synchronously and m.Result is read back on return.
		WndProc(ref m);
		return (int)m.Result;
	}
}
