using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using C1.Win;
using C1.Win.FlexGrid;

/// <summary>
/// The grid's editor for date cells: a date picker placed over the cell. With its check box shown
/// (cells that take nulls), clearing the check box stores null.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
internal class GridEditorDatePicker : DateTimePicker, IEmbeddedEditor, IC1EmbeddedEditor
{
	C1FlexGridBase _grid;

	/// <summary>
	/// Creates the date editor of a grid.
	/// </summary>
	public GridEditorDatePicker(C1FlexGridBase grid)
	{
		_grid = grid;
		Format = DateTimePickerFormat.Short;
	}

	#region ** IEmbeddedEditor

	/// <summary>
	/// Takes the cell's value and the font, colors and date format of its style.
	/// </summary>
	public void Initialize(object value, IDictionary parameters)
	{
		GridEditorTextBox.ApplyStyle(this, parameters, _grid);
		SetFormat(ControlEditorAdapter.GetDictionaryValue(parameters, "Format", null) as string);

		DateTime date;
		bool hasValue = value is DateTime;
		if (hasValue)
			date = (DateTime)value;
		else if (value is string && DateTime.TryParse((string)value, out date))
			hasValue = true;
		else
			date = DateTime.Today;
		if (date < MinDate)
			date = MinDate;
		if (date > MaxDate)
			date = MaxDate;
		Value = date;
		// a null cell shows the check box cleared
		if (ShowCheckBox)
			Checked = hasValue;
	}

	/// <summary>
	/// Gets the date picked, or null when the check box is cleared.
	/// </summary>
	public object GetValue()
	{
		// Mono's picker keeps typed digits aside until another part of the date is selected
		if (s_endDateEdit != null)
			s_endDateEdit.Invoke(this, new object[] { true });
		if (ShowCheckBox && !Checked)
			return null;
		return Value;
	}

	/// <summary>
	/// Any date picked is valid.
	/// </summary>
	public bool IsValueValid()
	{
		return true;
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
	/// The date picker drops down its calendar.
	/// </summary>
	public UITypeEditorEditStyle GetEditStyle()
	{
		return UITypeEditorEditStyle.DropDown;
	}

	#endregion

	#region ** IC1EmbeddedEditor

	void IC1EmbeddedEditor.C1EditorInitialize(object value, IDictionary editorAttributes) { Initialize(value, editorAttributes); }
	object IC1EmbeddedEditor.C1EditorGetValue() { return GetValue(); }
	bool IC1EmbeddedEditor.C1EditorValueIsValid() { return IsValueValid(); }
	UITypeEditorEditStyle IC1EmbeddedEditor.C1EditorGetStyle() { return GetEditStyle(); }
	void IC1EmbeddedEditor.C1EditorUpdateBounds(Rectangle rc) { UpdateBounds(rc); }
	bool IC1EmbeddedEditor.C1EditorKeyDownFinishEdit(KeyEventArgs e) { return HandleFinishEdit(e); }
	string IC1EmbeddedEditor.C1EditorFormat(object value, string format) { return GridEditorTextBox.FormatValue(value, format); }

	#endregion

	#region ** implementation

	// Mono's picker selects no part of the date when it gets the focus (so typed digits are
	// ignored), and keeps typed digits aside until another part is selected; these are its own
	// methods for that (null elsewhere).
	static readonly bool s_onMono = Type.GetType("Mono.Runtime") != null;
	static readonly MethodInfo s_getSelectedPartIndex = s_onMono ? typeof(DateTimePicker).GetMethod("GetSelectedPartIndex", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null) : null;
	static readonly MethodInfo s_selectNextPart = s_onMono ? typeof(DateTimePicker).GetMethod("SelectNextPart", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null) : null;
	static readonly MethodInfo s_endDateEdit = s_onMono ? typeof(DateTimePicker).GetMethod("EndDateEdit", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(bool) }, null) : null;

	/// <summary>
	/// Selects the first part of the date when none is, so a typed digit edits it.
	/// </summary>
	protected override void OnGotFocus(EventArgs e)
	{
		base.OnGotFocus(e);
		if (s_getSelectedPartIndex != null && s_selectNextPart != null && (int)s_getSelectedPartIndex.Invoke(this, null) < 0)
			s_selectNextPart.Invoke(this, null);
	}

	/// <summary>
	/// Gets whether a key ends editing in a date picker: Enter, Tab, Escape (which also marks the
	/// key handled, so the edit is cancelled), PageUp and PageDown. The arrow keys change the date.
	/// </summary>
	internal static bool KeyDownFinishEdit(DateTimePicker dtp, KeyEventArgs e)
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
			case Keys.PageUp:
			case Keys.PageDown:
				return true;
		}
		return base.IsInputKey(keyData);
	}

	// the style's date format: "d", "D", "t" and "T" are the picker's own formats, any other
	// is shown as a custom format
	void SetFormat(string format)
	{
		switch (format)
		{
			case null:
			case "":
			case "d":
			case "g":
			case "G":
				Format = DateTimePickerFormat.Short;
				break;
			case "D":
				Format = DateTimePickerFormat.Long;
				break;
			case "t":
			case "T":
				Format = DateTimePickerFormat.Time;
				break;
			default:
				Format = DateTimePickerFormat.Custom;
				CustomFormat = format;
				break;
		}
	}

	#endregion
}
