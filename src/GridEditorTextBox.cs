using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using C1.Util.Win;
using C1.Win;
using C1.Win.FlexGrid;

/// <summary>
/// The grid's built-in text editor: a multi-line <see cref="AlignedTextBox"/> placed over the cell,
/// with the cell's font, colors, margins, alignment and edit mask.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
internal class GridEditorTextBox : AlignedTextBox, IEmbeddedEditor, IC1EmbeddedEditor
{
	const int EM_SETRECT = 0xB3;
	const int EM_GETLINECOUNT = 0xBA;
	const int EM_LINEFROMCHAR = 0xC9;

	// Mono's text box ignores the edit control's messages for lines and the formatting rectangle;
	// they are answered from its own text layout instead, whose lines count from 1 (lines are
	// taken relative to that of the first character).
	static readonly bool s_onMono = Type.GetType("Mono.Runtime") != null;

	protected C1FlexGridBase _grid;

	/// <summary>
	/// Creates the text editor of a grid.
	/// </summary>
	public GridEditorTextBox(C1FlexGridBase grid)
	{
		_grid = grid;
		BorderStyle = BorderStyle.None;
		// multi-line, so the formatting rectangle (margins, vertical alignment) applies and long
		// text can wrap
		Multiline = true;
	}

	#region ** IEmbeddedEditor

	/// <summary>
	/// Takes the cell's value and the editor settings of its style.
	/// </summary>
	public virtual void Initialize(object value, IDictionary parameters)
	{
		ApplyStyle(this, parameters, _grid);
		WordWrap = (bool)ControlEditorAdapter.GetDictionaryValue(parameters, "WordWrap", false);
		Margins = ControlEditorAdapter.GetDictionaryValue(parameters, "Margins", null) as Margins ?? new Margins(0, 0, 0, 0);
		object align = ControlEditorAdapter.GetDictionaryValue(parameters, "ContentAlignment", ContentAlignment.MiddleLeft);
		TextAlignment = align is ContentAlignment ? (ContentAlignment)align : ContentAlignment.MiddleLeft;
		MaxLength = 32767;
		EditMask = ControlEditorAdapter.GetDictionaryValue(parameters, "EditMask", null) as string;

		string text = FormatValue(value, null);
		if (HasEditedText())
			DisplayText = text;
		else
			Text = text;
	}

	/// <summary>
	/// Gets the edited text (with an edit mask, the literals and the typed characters).
	/// </summary>
	public virtual object GetValue()
	{
		return GetEditedText();
	}

	/// <summary>
	/// Gets whether the text can be stored: with an edit mask, every required position is typed
	/// (or nothing is).
	/// </summary>
	public virtual bool IsValueValid()
	{
		return CanCommit();
	}

	/// <summary>
	/// Places the editor over the cell.
	/// </summary>
	public void UpdateBounds(Rectangle rect)
	{
		Bounds = rect;
	}

	/// <summary>
	/// Gets whether the key ends the edit.
	/// </summary>
	public bool HandleFinishEdit(KeyEventArgs e)
	{
		return KeyDownFinishEdit(this, e);
	}

	/// <summary>
	/// The text editor edits in place.
	/// </summary>
	public UITypeEditorEditStyle GetEditStyle()
	{
		return UITypeEditorEditStyle.None;
	}

	#endregion

	#region ** IC1EmbeddedEditor

	void IC1EmbeddedEditor.C1EditorInitialize(object value, IDictionary editorAttributes) { Initialize(value, editorAttributes); }
	object IC1EmbeddedEditor.C1EditorGetValue() { return GetValue(); }
	bool IC1EmbeddedEditor.C1EditorValueIsValid() { return IsValueValid(); }
	UITypeEditorEditStyle IC1EmbeddedEditor.C1EditorGetStyle() { return GetEditStyle(); }
	void IC1EmbeddedEditor.C1EditorUpdateBounds(Rectangle rc) { UpdateBounds(rc); }
	bool IC1EmbeddedEditor.C1EditorKeyDownFinishEdit(KeyEventArgs e) { return HandleFinishEdit(e); }
	string IC1EmbeddedEditor.C1EditorFormat(object value, string format) { return FormatValue(value, format); }

	#endregion

	#region ** key rules

	/// <summary>
	/// Gets whether a key ends editing in a text box: Enter, Tab, Escape (which also marks the key
	/// handled, so the edit is cancelled), PageUp and PageDown always; Up on the first line, Down on
	/// the last line; Left with the caret at the start and Right with the caret at the end.
	/// </summary>
	internal static bool KeyDownFinishEdit(TextBoxBase tb, KeyEventArgs e)
	{
		switch (e.KeyCode)
		{
			case Keys.Escape:
				e.Handled = true;
				return true;
			case Keys.Enter:
			case Keys.Tab:
			case Keys.PageUp:
			case Keys.PageDown:
				return true;
			case Keys.Up:
				return !tb.Multiline || tb.GetLineFromCharIndex(tb.SelectionStart) == tb.GetLineFromCharIndex(0);
			case Keys.Down:
				return !tb.Multiline || tb.GetLineFromCharIndex(tb.SelectionStart) >= tb.GetLineFromCharIndex(tb.TextLength);
			case Keys.Left:
				return tb.SelectionLength == 0 && tb.SelectionStart == 0;
			case Keys.Right:
				return tb.SelectionLength == 0 && tb.SelectionStart >= tb.TextLength;
		}
		return false;
	}

	/// <summary>
	/// The keys that may end the edit reach the KeyDown handlers instead of moving the focus or
	/// pressing the form's buttons.
	/// </summary>
	protected override bool IsInputKey(Keys keyData)
	{
		switch (keyData & Keys.KeyCode)
		{
			case Keys.Enter:
			case Keys.Escape:
			case Keys.Tab:
			case Keys.Up:
			case Keys.Down:
			case Keys.Left:
			case Keys.Right:
			case Keys.PageUp:
			case Keys.PageDown:
				return true;
		}
		return base.IsInputKey(keyData);
	}

	#endregion

	#region ** Mono

	protected override void WndProc(ref Message m)
	{
		if (s_onMono)
		{
			switch (m.Msg)
			{
				case EM_GETLINECOUNT:
					m.Result = (IntPtr)(GetLineFromCharIndex(TextLength) - GetLineFromCharIndex(0) + 1);
					return;
				case EM_LINEFROMCHAR:
					m.Result = (IntPtr)(GetLineFromCharIndex(m.WParam.ToInt32()) - GetLineFromCharIndex(0));
					return;
				case EM_SETRECT:
					SetFormattingRect((Win32.RECT)Marshal.PtrToStructure(m.LParam, typeof(Win32.RECT)));
					return;
			}
		}
		base.WndProc(ref m);
	}

	static readonly FieldInfo s_document = typeof(TextBoxBase).GetField("document", BindingFlags.Instance | BindingFlags.NonPublic);

	// Mono's text layout keeps left, top and right margins of its text: the formatting rectangle
	// is set through them.
	void SetFormattingRect(Win32.RECT rc)
	{
		object doc = s_document == null ? null : s_document.GetValue(this);
		if (doc == null)
			return;
		SetMargin(doc, "left_margin", rc.left);
		SetMargin(doc, "top_margin", rc.top);
		SetMargin(doc, "right_margin", ClientSize.Width - rc.right);
		Invalidate();
	}

	static void SetMargin(object doc, string name, int value)
	{
		FieldInfo fi = doc.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
		if (fi != null && fi.FieldType == typeof(int))
			fi.SetValue(doc, Math.Max(0, value));
	}

	#endregion

	#region ** helpers shared by the grid's editors

	/// <summary>
	/// Gives an editor the font and colors of the cell's style (the grid's font and window colors
	/// where the style sets none).
	/// </summary>
	internal static void ApplyStyle(Control editor, IDictionary parameters, Control grid)
	{
		editor.Font = ControlEditorAdapter.GetDictionaryValue(parameters, "Font", grid.Font) as Font ?? grid.Font;
		object back = ControlEditorAdapter.GetDictionaryValue(parameters, "BackColor", SystemColors.Window);
		editor.BackColor = back is Color ? (Color)back : SystemColors.Window;
		object fore = ControlEditorAdapter.GetDictionaryValue(parameters, "ForeColor", SystemColors.WindowText);
		editor.ForeColor = fore is Color ? (Color)fore : SystemColors.WindowText;
	}

	/// <summary>
	/// Returns the text of a value: empty for null, with the format for formattable values.
	/// </summary>
	internal static string FormatValue(object value, string format)
	{
		if (value == null || value is DBNull)
			return string.Empty;
		IFormattable f = value as IFormattable;
		if (f != null)
		{
			try
			{
				return f.ToString(string.IsNullOrEmpty(format) ? null : format, System.Globalization.CultureInfo.CurrentCulture);
			}
			catch (FormatException)
			{
				return f.ToString(null, System.Globalization.CultureInfo.CurrentCulture);
			}
		}
		return value.ToString();
	}

	#endregion
}
