using System;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Keeps the text of an edit control (a text box, or the edit part of a combo box) under an edit
/// mask. The control shows the masked text: the mask's literals, the characters typed so far and
/// the placeholder character (<see cref="MaskChar"/>) in each position still to be typed. Without
/// a mask the control's text is used as it is.
/// </summary>
/// <remarks>
/// Mask characters: '0' digit (required), '9' digit or space (optional), '#' digit, space, '+' or
/// '-' (optional), 'L' letter (required), '?' letter (optional), 'A' letter or digit (required),
/// 'a' letter or digit (optional), '&amp;' any character (required), 'C' any character (optional),
/// '&gt;' upper case for what follows, '&lt;' lower case for what follows, '|' no case change,
/// '\' takes the next character literally. Every other character is a literal.
/// </remarks>
internal class ComboTextState
{
	/// <summary>
	/// One position of the mask: a literal character or a position the user types into.
	/// </summary>
	struct Slot
	{
		public bool Literal;
		public char Char;       // the literal, or the mask character of an input position
		public int Case;        // 1 upper, -1 lower, 0 as typed
	}

	Control _owner;
	string _mask;
	Slot[] _slots;
	char[] _values;             // typed character of each input position, '\0' while empty
	char _maskChar = '_';
	bool _updating;

	/// <summary>
	/// Creates the text state of an edit control.
	/// </summary>
	/// <param name="owner">The text box or combo box whose text is kept.</param>
	public ComboTextState(Control owner)
	{
		_owner = owner;
	}

	#region ** object model

	/// <summary>
	/// Gets or sets the edit mask (null or empty for none). Setting it fits the control's text into
	/// the new mask.
	/// </summary>
	public string Mask
	{
		get { return _mask; }
		set
		{
			string text = _owner.Text;
			_mask = string.IsNullOrEmpty(value) ? null : value;
			_slots = _mask == null ? null : ParseMask(_mask);
			_values = _slots == null ? null : new char[_slots.Length];
			if (_slots != null)
			{
				Fill(text);
				SetOwnerText(BuildDisplay(), 0);
			}
		}
	}

	/// <summary>
	/// Gets or sets the text as the control shows it: with a mask, the literals, the typed
	/// characters and placeholders. Setting it fits the value into the mask; a value that already
	/// holds the mask's literals (such as a formatted cell value) is taken position by position.
	/// </summary>
	public string TextMasked
	{
		get { return _slots == null ? _owner.Text : BuildDisplay(); }
		set
		{
			if (_slots == null)
			{
				SetOwnerText(value ?? string.Empty, -1);
				return;
			}
			Array.Clear(_values, 0, _values.Length);
			Fill(value ?? string.Empty);
			SetOwnerText(BuildDisplay(), -1);
		}
	}

	/// <summary>
	/// Gets or sets the placeholder shown in the input positions still to be typed.
	/// </summary>
	public char MaskChar
	{
		get { return _maskChar; }
		set
		{
			_maskChar = value;
			if (_slots != null)
				SetOwnerText(BuildDisplay(), -1);
		}
	}

	/// <summary>
	/// Returns only the typed characters, without literals and placeholders (the control's text
	/// when there is no mask).
	/// </summary>
	public string GetRawText()
	{
		if (_slots == null)
			return _owner.Text;
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < _slots.Length; i++)
		{
			if (!_slots[i].Literal && _values[i] != '\0')
				sb.Append(_values[i]);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Returns the text to store: the literals and the typed characters, with a space in each
	/// position not typed. An empty string when nothing was typed; null when there is no mask.
	/// </summary>
	public string GetTextUnmasked()
	{
		if (_slots == null)
			return null;
		if (GetRawText().Length == 0)
			return string.Empty;
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < _slots.Length; i++)
		{
			if (_slots[i].Literal)
				sb.Append(_slots[i].Char);
			else
				sb.Append(_values[i] == '\0' ? ' ' : _values[i]);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Returns the position in the control's text of the typed character with the given index
	/// (literals are skipped). Without a mask the index is returned as it is.
	/// </summary>
	public int CharIndexFromPos(int pos)
	{
		if (_slots == null)
			return pos;
		int n = 0;
		for (int i = 0; i < _slots.Length; i++)
		{
			if (_slots[i].Literal)
				continue;
			if (n == pos)
				return i;
			n++;
		}
		return _slots.Length;
	}

	/// <summary>
	/// Returns true when a required input position still shows its placeholder.
	/// </summary>
	public bool HasPlaceholder()
	{
		if (_slots == null)
			return false;
		for (int i = 0; i < _slots.Length; i++)
		{
			if (!_slots[i].Literal && _values[i] == '\0' && IsRequired(_slots[i].Char))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true when the text can be stored: there is no mask, nothing was typed, or every
	/// required position is typed.
	/// </summary>
	public bool CanCommit()
	{
		return _slots == null || GetRawText().Length == 0 || !HasPlaceholder();
	}

	#endregion

	#region ** events of the owner

	/// <summary>
	/// Types a character into the mask. Returns true when the owner should handle the key itself
	/// (there is no mask, or the key is a control key other than backspace).
	/// </summary>
	public bool OnKeyPress(KeyPressEventArgs e)
	{
		if (_slots == null || e.Handled)
			return true;
		char c = e.KeyChar;
		if (c != '\b' && char.IsControl(c))
			return true;
		e.Handled = true;

		int start, length;
		GetSelection(out start, out length);
		if (c == '\b')
		{
			if (length > 0)
			{
				ClearRange(start, length);
			}
			else
			{
				// the input position left of the caret
				int i = start - 1;
				while (i >= 0 && _slots[i].Literal)
					i--;
				if (i < 0)
					return false;
				_values[i] = '\0';
				start = i;
			}
			SetOwnerText(BuildDisplay(), start, true);
			return false;
		}

		if (length > 0)
			ClearRange(start, length);
		int pos = start;
		// typing the next literal just moves over it
		if (pos < _slots.Length && _slots[pos].Literal && _slots[pos].Char == c)
		{
			SetOwnerText(BuildDisplay(), pos + 1, true);
			return false;
		}
		while (pos < _slots.Length && _slots[pos].Literal)
			pos++;
		if (pos >= _slots.Length || !Accepts(_slots[pos], ref c))
		{
			if (length > 0)
				SetOwnerText(BuildDisplay(), start, true);
			return false;
		}
		_values[pos] = c;
		pos++;
		while (pos < _slots.Length && _slots[pos].Literal)
			pos++;
		SetOwnerText(BuildDisplay(), pos, true);
		return false;
	}

	/// <summary>
	/// Called when the owner's text changed. Returns false while the text is being set here, so
	/// the owner raises no change for it; a change made elsewhere (pasting, deleting) is fitted
	/// into the mask again and returns true.
	/// </summary>
	public bool OnTextChanged(EventArgs e)
	{
		if (_updating)
			return false;
		if (_slots != null)
		{
			string text = _owner.Text;
			string display = BuildDisplay();
			if (text != display)
			{
				int start, length;
				GetSelection(out start, out length);
				Array.Clear(_values, 0, _values.Length);
				Fill(text);
				SetOwnerText(BuildDisplay(), start);
			}
		}
		return true;
	}

	#endregion

	#region ** implementation

	static Slot[] ParseMask(string mask)
	{
		System.Collections.Generic.List<Slot> slots = new System.Collections.Generic.List<Slot>();
		int caseMode = 0;
		for (int i = 0; i < mask.Length; i++)
		{
			char c = mask[i];
			switch (c)
			{
				case '>':
					caseMode = 1;
					continue;
				case '<':
					caseMode = -1;
					continue;
				case '|':
					caseMode = 0;
					continue;
				case '\\':
					if (i + 1 < mask.Length)
						slots.Add(new Slot { Literal = true, Char = mask[++i] });
					continue;
				case '0':
				case '9':
				case '#':
				case 'L':
				case '?':
				case 'A':
				case 'a':
				case '&':
				case 'C':
					slots.Add(new Slot { Literal = false, Char = c, Case = caseMode });
					continue;
				default:
					slots.Add(new Slot { Literal = true, Char = c });
					continue;
			}
		}
		return slots.ToArray();
	}

	static bool IsRequired(char maskChar)
	{
		return maskChar == '0' || maskChar == 'L' || maskChar == 'A' || maskChar == '&';
	}

	// whether the input position takes the character (after its case change)
	static bool Accepts(Slot slot, ref char c)
	{
		if (slot.Case > 0)
			c = char.ToUpper(c);
		else if (slot.Case < 0)
			c = char.ToLower(c);
		switch (slot.Char)
		{
			case '0':
				return char.IsDigit(c);
			case '9':
				return char.IsDigit(c) || c == ' ';
			case '#':
				return char.IsDigit(c) || c == ' ' || c == '+' || c == '-';
			case 'L':
			case '?':
				return char.IsLetter(c);
			case 'A':
			case 'a':
				return char.IsLetterOrDigit(c);
			default:
				return !char.IsControl(c);
		}
	}

	// fits a text into the input positions, from the first one on
	void Fill(string text)
	{
		// a text that already holds the literals in their places is taken position by position
		if (text.Length == _slots.Length)
		{
			bool same = true;
			for (int i = 0; i < _slots.Length && same; i++)
				same = !_slots[i].Literal || _slots[i].Char == text[i];
			if (same)
			{
				for (int i = 0; i < _slots.Length; i++)
				{
					if (_slots[i].Literal)
						continue;
					char c = text[i];
					_values[i] = c != _maskChar && Accepts(_slots[i], ref c) ? c : '\0';
				}
				return;
			}
		}
		int pos = 0;
		foreach (char ch in text)
		{
			char c = ch;
			if (pos >= _slots.Length)
				break;
			if (_slots[pos].Literal && _slots[pos].Char == c)
			{
				pos++;
				continue;
			}
			while (pos < _slots.Length && _slots[pos].Literal)
				pos++;
			if (pos >= _slots.Length)
				break;
			if (c == _maskChar)
			{
				pos++;
				continue;
			}
			if (Accepts(_slots[pos], ref c))
				_values[pos++] = c;
		}
	}

	void ClearRange(int start, int length)
	{
		for (int i = start; i < start + length && i < _slots.Length; i++)
			_values[i] = '\0';
	}

	string BuildDisplay()
	{
		StringBuilder sb = new StringBuilder(_slots.Length);
		for (int i = 0; i < _slots.Length; i++)
		{
			if (_slots[i].Literal)
				sb.Append(_slots[i].Char);
			else
				sb.Append(_values[i] == '\0' ? _maskChar : _values[i]);
		}
		return sb.ToString();
	}

	void GetSelection(out int start, out int length)
	{
		TextBoxBase tb = _owner as TextBoxBase;
		if (tb != null)
		{
			start = tb.SelectionStart;
			length = tb.SelectionLength;
			return;
		}
		ComboBox cb = _owner as ComboBox;
		if (cb != null)
		{
			start = cb.SelectionStart;
			length = cb.SelectionLength;
			return;
		}
		start = length = 0;
	}

	// sets the owner's text (without reporting it as a change) and places the caret; a caret of
	// -1 leaves it as it is
	void SetOwnerText(string text, int caret)
	{
		SetOwnerText(text, caret, false);
	}

	// report: the change is the user's typing, so the owner raises it as a change of its text
	void SetOwnerText(string text, int caret, bool report)
	{
		if (_owner.Text != text)
		{
			_updating = !report;
			try
			{
				_owner.Text = text;
			}
			finally
			{
				_updating = false;
			}
		}
		if (caret < 0)
			return;
		caret = Math.Min(caret, text.Length);
		TextBoxBase tb = _owner as TextBoxBase;
		if (tb != null)
		{
			tb.Select(caret, 0);
			return;
		}
		ComboBox cb = _owner as ComboBox;
		if (cb != null)
			cb.Select(caret, 0);
	}

	#endregion
}
