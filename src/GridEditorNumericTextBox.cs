using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using C1.Win.FlexGrid;

/// <summary>
/// The grid's editor for numeric cells: a text box that takes only the characters of a number
/// of the cell's data type and gives back a value of that type.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
internal class GridEditorNumericTextBox : GridEditorTextBox
{
	Type _dataType;

	/// <summary>
	/// Creates the numeric editor of a grid.
	/// </summary>
	public GridEditorNumericTextBox(C1FlexGridBase grid) : base(grid)
	{
	}

	/// <summary>
	/// Gets or sets whether an empty editor is a valid (null) value.
	/// </summary>
	public bool AllowNulls { get; set; }

	/// <summary>
	/// Takes the cell's value, its data type and the editor settings of its style.
	/// </summary>
	public override void Initialize(object value, IDictionary parameters)
	{
		_dataType = ControlEditorAdapter.GetDictionaryValue(parameters, "DataType", typeof(double)) as Type ?? typeof(double);
		if (C1.Win.FlexGrid.Util.Types.IsNullable(_dataType))
			_dataType = Nullable.GetUnderlyingType(_dataType);
		base.Initialize(value, parameters);
	}

	/// <summary>
	/// Gets the number typed, as a value of the cell's data type (null when the editor is empty).
	/// </summary>
	public override object GetValue()
	{
		string text = Text.Trim();
		if (text.Length == 0)
			return null;
		return C1.Win.FlexGrid.Util.Types.Coerce(text, _dataType, false);
	}

	/// <summary>
	/// Gets whether the text is a number of the cell's data type, or empty where nulls are allowed.
	/// </summary>
	public override bool IsValueValid()
	{
		string text = Text.Trim();
		if (text.Length == 0)
			return AllowNulls;
		return C1.Win.FlexGrid.Util.Types.IsNumeric(text) && GetValue() != null;
	}

	/// <summary>
	/// Lets through digits, signs, the decimal separator (for types with fractions), the group
	/// separator and control keys.
	/// </summary>
	protected override void OnKeyPress(KeyPressEventArgs e)
	{
		char c = e.KeyChar;
		if (!char.IsControl(c) && !char.IsDigit(c))
		{
			NumberFormatInfo nf = CultureInfo.CurrentCulture.NumberFormat;
			string s = c.ToString();
			bool fraction = _dataType == typeof(double) || _dataType == typeof(float) || _dataType == typeof(decimal);
			bool ok = s == nf.NegativeSign || s == nf.PositiveSign || s == nf.NumberGroupSeparator
				|| (fraction && s == nf.NumberDecimalSeparator);
			if (!ok)
			{
				e.Handled = true;
				return;
			}
		}
		base.OnKeyPress(e);
	}
}
