using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using C1.Win;
using C1.Win.FlexGrid;

/// <summary>
/// The grid's drop-down editor: a combo box over the cell that lists the cell's data map, its
/// combo list ("a|b|c"; a list that starts with '|' can't be typed into) or the values of its
/// enumeration type. A data map with several columns (<see cref="IC1MultiColumnDictionary"/>)
/// lists every column of its items.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
internal class GridEditorComboBox : EditableComboBox, IEmbeddedEditor, IC1EmbeddedEditor
{
	/// <summary>
	/// An item of a multi-column data map, as listed in the drop-down.
	/// </summary>
	internal class MultiColumnItem
	{
		internal MultiColumnItem(object key, string[] items, string display)
		{
			Key = key;
			Items = items;
			_display = display;
		}

		string _display;

		/// <summary>
		/// Gets the key of the item in the data map (the value stored in the cell).
		/// </summary>
		public object Key { get; private set; }

		/// <summary>
		/// Gets the text of each column of the item.
		/// </summary>
		public string[] Items { get; private set; }

		/// <summary>
		/// Returns the displayed column of the item.
		/// </summary>
		public override string ToString()
		{
			return _display;
		}
	}

	const int ColumnPadding = 6;

	C1FlexGridBase _grid;
	IDictionary _map;
	Type _enumType;
	object _value;
	int[] _columnWidths;

	/// <summary>
	/// Creates the drop-down editor of a grid.
	/// </summary>
	public GridEditorComboBox(C1FlexGridBase grid)
	{
		_grid = grid;
	}

	#region ** IEmbeddedEditor

	/// <summary>
	/// Fills the list of the cell being edited and selects the cell's value in it.
	/// </summary>
	public void Initialize(object value, IDictionary parameters)
	{
		GridEditorTextBox.ApplyStyle(this, parameters, _grid);
		_value = value;
		_map = null;
		_enumType = null;
		_columnWidths = null;

		int row = _grid.cellEditor.EditRow;
		int col = _grid.cellEditor.EditCol;
		CellStyle cs = _grid.GetCellStyleDisplay(row, col);
		IDictionary map = cs == null ? null : cs.DataMap;
		string list = _grid.Engine.GetComboList(row, col);
		Type type = _grid.Engine.GetCellType(row, col);
		if (type != null && Nullable.GetUnderlyingType(type) != null)
			type = Nullable.GetUnderlyingType(type);

		bool editable = false;
		BeginUpdate();
		Items.Clear();
		if (map != null)
		{
			_map = map;
			FillFromMap(map);
		}
		else if (list != null)
		{
			editable = !list.StartsWith("|");
			foreach (string item in list.Split('|'))
			{
				if (item.Length > 0)
					Items.Add(item);
			}
		}
		else if (type != null && type.IsEnum)
		{
			_enumType = type;
			foreach (object item in Enum.GetValues(type))
				Items.Add(item);
		}
		EndUpdate();
		DrawMode = _columnWidths != null ? DrawMode.OwnerDrawFixed : DrawMode.Normal;
		DropDownStyle = editable ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;

		// select the cell's value
		int index = -1;
		string text = GridEditorTextBox.FormatValue(value, null);
		if (_map != null)
		{
			for (int i = 0; i < Items.Count && index < 0; i++)
			{
				MultiColumnItem mci = Items[i] as MultiColumnItem;
				if (mci != null ? object.Equals(mci.Key, value) : value != null && _map.Contains(value) && object.Equals(_map[value], Items[i]))
					index = i;
			}
		}
		else if (_enumType != null)
		{
			if (value != null && !(value is DBNull))
			{
				try
				{
					index = Items.IndexOf(Enum.ToObject(_enumType, value is string ? Enum.Parse(_enumType, (string)value, true) : value));
				}
				catch (ArgumentException)
				{
				}
			}
		}
		else
		{
			index = FindStringExact(text);
		}
		SelectedIndex = index;
		if (editable && index < 0)
			EditableText = text;
	}

	/// <summary>
	/// Gets the value picked: the key of a data map item, the enumeration value, or the text of a
	/// combo list. When nothing was picked from a fixed list, the cell keeps its value.
	/// </summary>
	public object GetValue()
	{
		if (DropDownStyle == ComboBoxStyle.DropDown)
			return GetCommittedText();
		object item = SelectedItem;
		if (item == null)
			return _value;
		if (_map != null)
		{
			MultiColumnItem mci = item as MultiColumnItem;
			if (mci != null)
				return mci.Key;
			foreach (DictionaryEntry de in _map)
			{
				if (object.Equals(de.Value, item))
					return de.Key;
			}
			return _value;
		}
		if (_enumType != null)
			return item;
		return item.ToString();
	}

	/// <summary>
	/// Gets whether the text can be stored.
	/// </summary>
	public bool IsValueValid()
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
	/// The combo box drops down its list.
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

	#region ** key rules

	/// <summary>
	/// Gets whether a key ends editing in a combo box: Enter, Tab and Escape (which also marks the
	/// key handled, so the edit is cancelled); Left and Right when the text can't be typed into or
	/// the caret is at its start or end. Up, Down, PageUp and PageDown move in the list.
	/// </summary>
	internal static bool KeyDownFinishEdit(ComboBox cb, KeyEventArgs e)
	{
		switch (e.KeyCode)
		{
			case Keys.Escape:
				e.Handled = true;
				return true;
			case Keys.Enter:
			case Keys.Tab:
				return true;
			case Keys.Left:
				return cb.DropDownStyle == ComboBoxStyle.DropDownList || (cb.SelectionLength == 0 && cb.SelectionStart == 0);
			case Keys.Right:
				return cb.DropDownStyle == ComboBoxStyle.DropDownList || (cb.SelectionLength == 0 && cb.SelectionStart >= cb.Text.Length);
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
			case Keys.Left:
			case Keys.Right:
				return true;
		}
		return base.IsInputKey(keyData);
	}

	#endregion

	#region ** multi-column lists

	// lists the values of a data map; the items of a multi-column map keep every column
	void FillFromMap(IDictionary map)
	{
		IC1MultiColumnDictionary mcd = map as IC1MultiColumnDictionary;
		if (mcd == null)
		{
			foreach (DictionaryEntry de in map)
				Items.Add(de.Value);
			return;
		}
		int[] widths = new int[0];
		foreach (DictionaryEntry de in map)
		{
			string raw = de.Value == null ? string.Empty : de.Value.ToString();
			string[] columns = raw.Split('\x00', '\t');
			Items.Add(new MultiColumnItem(de.Key, columns, mcd.GetDisplayValue(de.Key)));
			if (columns.Length > widths.Length)
				Array.Resize(ref widths, columns.Length);
			for (int i = 0; i < columns.Length; i++)
				widths[i] = Math.Max(widths[i], TextRenderer.MeasureText(columns[i], Font).Width + ColumnPadding);
		}
		_columnWidths = widths;
	}

	/// <summary>
	/// Widens the drop-down of a multi-column list so every column shows.
	/// </summary>
	protected override void OnDropDown(EventArgs e)
	{
		if (_columnWidths != null)
		{
			int width = SystemInformation.VerticalScrollBarWidth;
			foreach (int w in _columnWidths)
				width += w;
			DropDownWidth = Math.Max(Width, width);
		}
		base.OnDropDown(e);
	}

	/// <summary>
	/// Draws the items of a multi-column list in columns (the edit part shows the displayed column).
	/// </summary>
	protected override void OnDrawItem(DrawItemEventArgs e)
	{
		e.DrawBackground();
		if (e.Index >= 0 && e.Index < Items.Count)
		{
			object item = Items[e.Index];
			MultiColumnItem mci = item as MultiColumnItem;
			Color fore = (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : ForeColor;
			TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
			if (mci == null || _columnWidths == null || (e.State & DrawItemState.ComboBoxEdit) != 0)
			{
				TextRenderer.DrawText(e.Graphics, GetItemText(item), e.Font, e.Bounds, fore, flags);
			}
			else
			{
				Rectangle rc = e.Bounds;
				for (int i = 0; i < mci.Items.Length && i < _columnWidths.Length; i++)
				{
					rc.Width = i == mci.Items.Length - 1 ? e.Bounds.Right - rc.X : _columnWidths[i];
					TextRenderer.DrawText(e.Graphics, mci.Items[i], e.Font, rc, fore, flags);
					rc.X += _columnWidths[i];
				}
			}
		}
		e.DrawFocusRectangle();
		base.OnDrawItem(e);
	}

	#endregion
}
