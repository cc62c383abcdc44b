/*
 * Edits the two conditions of a ConditionFilter through a user control. Initialize must run first:
 * it localizes the control, fills both operator combos, asks the grid for optional custom value
 * controls, and wraps each value control in a ValueEditorHost before loading the filter's current
 * state. ApplyChanges writes each combo's selected index and its host's value back into the
 * filter. ValueEditorHost reads and writes a value control in one of three ways: through
 * IConditionValueEditor, through a public Value property whose type matches the column type, or
 * through Text converted to the column type. DateTimeValueEditor is the picker used for DateTime
 * columns when no custom control is supplied.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using C1.Win.FlexGrid;

namespace C1.Win.FlexGrid
{
  /// <summary>
  /// Provides user interface for the Condition filters.
  /// </summary>

 [ToolboxItem(false)]
 public class ConditionFilterEditor : UserControl, IC1ColumnFilterEditor
	{
		private System.ComponentModel.IContainer components;

		ConditionFilter _filter;
		Type _type;
		RadioButton _btnOr;
		RadioButton _btnAnd;
		ComboBox _cmbOp2;
    ValueEditorHost _valueEditor1;
    ValueEditorHost _valueEditor2;
    Label _label;
    ErrorProvider _error;
    TableLayoutPanel tableLayoutPanel1;
    ComboBox _cmbOp1;
    /// <summary>
    /// The selected index is cast straight to ConditionOperator, so the combo items must stay in
    /// the same order as the enum's values.
    /// </summary>
    internal ConditionOperator ConditionOperator1 { get { return (ConditionOperator)_cmbOp1.SelectedIndex; } }
    internal ConditionOperator ConditionOperator2 { get { return (ConditionOperator)_cmbOp2.SelectedIndex; } }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConditionFilterEditor"/> class.
    /// </summary>
    public ConditionFilterEditor()
    {
      InitializeComponent();
    }

    /// <summary>
    /// A negative operator selects a range preset: "greater than or equal" joined by And to "less
    /// than or equal". Any other operator goes into the first combo, and the second combo is reset
    /// to index 0.
    /// </summary>
    internal void ApplyOperator(ConditionOperator op)
    {
      if (op < 0)
      {
        _cmbOp1.SelectedIndex = (int)ConditionOperator.GreaterThanOrEqualTo;
        _cmbOp2.SelectedIndex = (int)ConditionOperator.LessThanOrEqualTo;
        _btnAnd.Checked = true;
      }
      else
      {
        _cmbOp1.SelectedIndex = (int)op;
        _cmbOp2.SelectedIndex = 0;
      }
    }

    #region IC1ColumnFilterEditor implementation
    void IC1ColumnFilterEditor.Initialize(C1FlexGridBase grid, int columnIndex, IC1ColumnFilter filter)
    {
      C1.Win.Localization.StringsManager.LocalizeControl(typeof(RuntimeStrings), this, typeof(ConditionFilterEditor), RuntimeStrings.GetCultureForLanguage(grid));
      RuntimeStrings.FillListItems(_cmbOp1, "ConditionFilterEditorCmbItems", grid);
      _type = GlyphResolver.GetColumnType(grid.Cols[columnIndex]);
      // The filter must be a ConditionFilter. Otherwise _filter is null and the calls below that
      // dereference it fail.
      _filter = filter as ConditionFilter;

      // use custom control for the filter edit field if the user has provided it,
      // or if the column's data type is DateTime (use our own DateTimePicker control)
      var ca = new CustomizeFilterEditorEventArgs(grid.Cols[columnIndex], _type);
      // The customize event is raised once per value editor, each time with fresh args, so a
      // handler can supply a separate control for each row.
      grid.OnCustomizeFilterEditor(ca);
      _valueEditor1 = CreateValueEditor(ca.Control, grid.Cols[columnIndex], _type, 1);

      ca = new CustomizeFilterEditorEventArgs(grid.Cols[columnIndex], _type);
      grid.OnCustomizeFilterEditor(ca);
      _valueEditor2 = CreateValueEditor(ca.Control, grid.Cols[columnIndex], _type, 2);

      // Each value editor goes into column 2, on the same row as its combo. The combos span
      // columns 0 and 1.
      tableLayoutPanel1.Controls.Add(_valueEditor1.EditorControl, 2, 1);
      tableLayoutPanel1.Controls.Add(_valueEditor2.EditorControl, 2, 3);

      // The second combo copies the first combo's already-localized items, so both lists stay
      // identical and index-aligned.
      foreach (object op in _cmbOp1.Items)
        _cmbOp2.Items.Add(op);

      // Setting SelectedIndex fires _cmbOp_SelectedIndexChanged, which uses _valueEditor1 and
      // _valueEditor2. This is why the editors are created and _cmbOp2 is filled before this call.
      InitializeCondition(_filter.Condition1, _cmbOp1, _valueEditor1);
      InitializeCondition(_filter.Condition2, _cmbOp2, _valueEditor2);

      _btnAnd.Checked = _filter.AndConditions;
      _btnOr.Checked = !_btnAnd.Checked;
    }

    void IC1ColumnFilterEditor.ApplyChanges()
    {
      ApplyCondition(_filter.Condition1, _cmbOp1, _valueEditor1);
      ApplyCondition(_filter.Condition2, _cmbOp2, _valueEditor2);
      _filter.AndConditions = _btnAnd.Checked;
    }

    bool IC1ColumnFilterEditor.KeepFormOpen
    {
      get 
      {
        // Only IConditionValueEditor controls can report a dropped-down state. Plain controls
        // always give false here.
        return (_valueEditor1.IsDroppedDown || _valueEditor2.IsDroppedDown);
      }
    }
    #endregion

    /// <summary>
    /// Focuses the operator combo while it is still "(Not Set)"; otherwise focuses the first value
    /// field.
    /// </summary>
    protected override void OnEnter(EventArgs e)
    {
      // start editing the condition as soon as the editor is shown,
      // this prevents users accidentally pressing the down arrow to edit the dropdown control
      if (_cmbOp1.SelectedIndex == 0)
        _cmbOp1.Focus();
      else
        _valueEditor1.EditorControl.Focus();
    }

    void _cmbOp_SelectedIndexChanged(object sender, EventArgs e)
    {
      ComboBox cmb = (ComboBox)sender;
      ConditionOperator op = (ConditionOperator)cmb.SelectedIndex;
      Control txt = cmb == _cmbOp1 ? _valueEditor1.EditorControl : _valueEditor2.EditorControl;
      // Operator None disables the value field. Any other operator enables the field and moves
      // focus into it.
      if (op == ConditionOperator.None)
      {
        txt.Enabled = false;
      }
      else
      {
        txt.Enabled = true;
        txt.Focus();
      }
    }

    /// <summary>
    /// Picks the host whose control raised the event. For IConditionValueEditor controls, the value
    /// comes from GetValue instead of Text. Empty input clears the error and is accepted. An
    /// exception escaping GetValue cancels the event, which keeps focus in the field, and shows the
    /// exception message beside it.
    /// </summary>
    void _txtParm_Validating(object sender, CancelEventArgs e)
    {
      Control ctl = (sender as Control);
      // highlight errors: try converting the entered value to the right data type
      var box = _valueEditor1;
      if (box.EditorControl != ctl)
        box = _valueEditor2;
      string value = ctl.Text;
      if (ctl is IConditionValueEditor)
        value = box.GetValue()?.ToString();

      if (string.IsNullOrEmpty(value))
      {
        _error.SetError(ctl, null);
        return;
      }
      try
      {
        box.GetValue();
      }
      catch (Exception ex)
      {
        e.Cancel = true;
        _error.SetError(ctl, ex.Message);
      }
    }

    void _txtParm_Enter(object sender, EventArgs e)
    {
      // Selecting all text on entry lets the user overtype the previous value.
      if (sender is TextBoxBase)
        ((TextBoxBase)sender).SelectAll();
    }

    void InitializeCondition(Condition cond, ComboBox cmb, ValueEditorHost valueControl)
    {
      cmb.SelectedIndex = (int)cond.Operator;
      // For a DateTime column with no stored parameter, the picker starts at the current time
      // instead of being given null.
      if (cond.Parameter == null && _type == typeof(DateTime))
        valueControl.SetValue(DateTime.Now);
      else
        valueControl.SetValue(cond.Parameter);
    }

    /// <summary>
    /// Precedence is custom control, then DateTime picker, then TextBox. The control starts
    /// disabled and is enabled by the combo handler. Index 1 gets TabIndex 2 and index 2 gets
    /// TabIndex 6, giving the tab order combo1, value1, And, Or, combo2, value2.
    /// </summary>
    ValueEditorHost CreateValueEditor(Control control, Column column, Type type, int index)
    {
      ValueEditorHost ret = null;
      // use custom control for the filter edit field if the user has provided it,
      // or if the column's data type is DateTime (use our own DateTimePicker control)
      if (control != null)
      {
        ret = new ValueEditorHost(control, type);
      }
      else if (type == typeof(DateTime))
      {
        // The picker's range is widened to the full DateTimePicker range so any stored date can be
        // shown.
        ret = new ValueEditorHost(new DateTimeValueEditor() { MinDate = DateTimePicker.MinimumDateTime, MaxDate = DateTimePicker.MaximumDateTime, Format = DateTimePickerFormat.Short }, type);
      }
      else
      {
        ret = new ValueEditorHost(new TextBox(), type);
      }
      Control textBox = ret.EditorControl;
      textBox.Enabled = false;

      // setup common properties
      if (index == 1)
        textBox.Location = new System.Drawing.Point(235, 28);
      else
        textBox.Location = new System.Drawing.Point(235, 89);

      textBox.Margin = new Padding(4, 4, 25, 4);
      textBox.Size = new System.Drawing.Size(131, 22);
      if (index == 1)
        textBox.TabIndex = 2;
      else
        textBox.TabIndex = 6;

      textBox.Enter += new EventHandler(_txtParm_Enter);
      textBox.Validating += new CancelEventHandler(_txtParm_Validating);

      return ret;
    }

    void ApplyCondition(Condition c, ComboBox cmb, ValueEditorHost valueControl)
    {
      // Operator None stores a null parameter, which makes Condition.IsActive false. Otherwise the
      // parameter may be DBNull.Value, for empty non-string text, or the raw text, when conversion
      // failed.
      c.Operator = (ConditionOperator)cmb.SelectedIndex;
      if (c.Operator == ConditionOperator.None)
      {
        c.Parameter = null;
      }
      else
      {
        c.Parameter = valueControl.GetValue();
      }
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this._btnOr = new System.Windows.Forms.RadioButton();
      this._btnAnd = new System.Windows.Forms.RadioButton();
      this._cmbOp2 = new System.Windows.Forms.ComboBox();
      this._label = new System.Windows.Forms.Label();
      this._error = new System.Windows.Forms.ErrorProvider(this.components);
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this._cmbOp1 = new System.Windows.Forms.ComboBox();
      ((System.ComponentModel.ISupportInitialize)(this._error)).BeginInit();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // _btnOr
      // 
      this._btnOr.AutoSize = true;
      this._btnOr.Dock = System.Windows.Forms.DockStyle.Fill;
      this._btnOr.Location = new System.Drawing.Point(90, 38);
      this._btnOr.Margin = new System.Windows.Forms.Padding(2);
      this._btnOr.Name = "_btnOr";
      this._btnOr.Size = new System.Drawing.Size(84, 16);
      this._btnOr.TabIndex = 4;
      this._btnOr.TabStop = true;
      this._btnOr.Text = "&Or";
      this._btnOr.UseVisualStyleBackColor = true;
      // 
      // _btnAnd
      // 
      this._btnAnd.AutoSize = true;
      this._btnAnd.Dock = System.Windows.Forms.DockStyle.Fill;
      this._btnAnd.Location = new System.Drawing.Point(2, 38);
      this._btnAnd.Margin = new System.Windows.Forms.Padding(2);
      this._btnAnd.Name = "_btnAnd";
      this._btnAnd.Size = new System.Drawing.Size(84, 16);
      this._btnAnd.TabIndex = 3;
      this._btnAnd.TabStop = true;
      this._btnAnd.Text = "A&nd";
      this._btnAnd.UseVisualStyleBackColor = true;
      // 
      // _cmbOp2
      // 
      this.tableLayoutPanel1.SetColumnSpan(this._cmbOp2, 2);
      this._cmbOp2.Dock = System.Windows.Forms.DockStyle.Fill;
      this._cmbOp2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._cmbOp2.FormattingEnabled = true;
      this._cmbOp2.Location = new System.Drawing.Point(2, 58);
      this._cmbOp2.Margin = new System.Windows.Forms.Padding(4);
      this._cmbOp2.Name = "_cmbOp2";
      this._cmbOp2.Size = new System.Drawing.Size(172, 21);
      this._cmbOp2.TabIndex = 5;
      this._cmbOp2.SelectedIndexChanged += new System.EventHandler(this._cmbOp_SelectedIndexChanged);
      // 
      // _label
      // 
      this._label.AutoSize = true;
      this.tableLayoutPanel1.SetColumnSpan(this._label, 3);
      this._label.Location = new System.Drawing.Point(1, 6);
      this._label.Margin = new System.Windows.Forms.Padding(2, 6, 2, 0);
      this._label.Name = "_label";
      this._label.Size = new System.Drawing.Size(179, 17);
      this._label.TabIndex = 0;
      this._label.Text = "Show rows where the value";
      // 
      // _error
      // 
      this._error.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
      this._error.ContainerControl = this;
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.AutoSize = true;
      this.tableLayoutPanel1.ColumnCount = 3;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 83F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 105F));
      this.tableLayoutPanel1.Controls.Add(this._cmbOp1, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this._label, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this._cmbOp2, 0, 3);
      this.tableLayoutPanel1.Controls.Add(this._btnAnd, 0, 2);
      this.tableLayoutPanel1.Controls.Add(this._btnOr, 1, 2);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 5;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.Size = new System.Drawing.Size(304, 76);
      this.tableLayoutPanel1.TabIndex = 6;
      // 
      // _cmbOp1
      // 
      this.tableLayoutPanel1.SetColumnSpan(this._cmbOp1, 2);
      this._cmbOp1.Dock = System.Windows.Forms.DockStyle.Fill;
      this._cmbOp1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._cmbOp1.FormattingEnabled = true;
      this._cmbOp1.Items.AddRange(new object[] {
            "(Not Set)",
            "Equals",
            "Does Not Equal",
            "Is Greater than",
            "Is Less than",
            "Is Greater than or Equal to",
            "Is Less than or Equal to",
            "Contains",
            "Does Not Contain",
            "Begins with",
            "Ends with"});
      this._cmbOp1.Location = new System.Drawing.Point(2, 18);
      this._cmbOp1.Margin = new System.Windows.Forms.Padding(4);
      this._cmbOp1.Name = "_cmbOp1";
      this._cmbOp1.Size = new System.Drawing.Size(172, 21);
      this._cmbOp1.TabIndex = 1;
      this._cmbOp1.SelectedIndexChanged += new System.EventHandler(this._cmbOp_SelectedIndexChanged);
      // 
      // ConditionFilterEditor
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Margin = new Padding(2);
      this.Name = "ConditionFilterEditor";
      this.Size = new System.Drawing.Size(304, 76);
      ((System.ComponentModel.ISupportInitialize)(this._error)).EndInit();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}

internal class ValueEditorHost : IConditionValueEditor
{
  IConditionValueEditor _cvEditor;
  Type _type;
  bool _valueProperty;
  PropertyInfo _valueProperyInfo;

	public ValueEditorHost(Control control, Type type)
	{
		if (control is IConditionValueEditor)
			_cvEditor = (IConditionValueEditor)control;

		EditorControl = control;
    _type = type;
    // The Value property is used only when its type equals the column type exactly. For example,
    // NumericUpDown's decimal Value on an int column falls back to Text.
    _valueProperyInfo = EditorControl.GetType().GetProperty("Value", BindingFlags.Public | BindingFlags.Instance);
    _valueProperty = _valueProperyInfo != null;
	}

  public void SetValue(object obj)
  {
    if (_cvEditor != null)
    {
      _cvEditor.SetValue(obj);
    }
    else if (_valueProperty && _valueProperyInfo.CanWrite && _valueProperyInfo.PropertyType == _type)
    {
      _valueProperyInfo.SetValue(EditorControl, obj, null);
    }
    else
    {
      // A null value is shown as empty text.
      EditorControl.Text = obj == null ? string.Empty : obj.ToString();
    }
  }

  /// <summary>
  /// Exceptions from an IConditionValueEditor propagate to the caller. Errors on the reflection and
  /// text paths are caught, and the raw Text is returned instead.
  /// </summary>
  public object GetValue()
  {
    if (_cvEditor != null)
      return _cvEditor.GetValue();

    try
    {
      if (_valueProperty && _valueProperyInfo.CanRead && _valueProperyInfo.PropertyType == _type)
        return _valueProperyInfo.GetValue(EditorControl, null);
      return GetValue(EditorControl.Text);
    }
    catch
    {
      return EditorControl.Text;
    }
  }

	#region ** object model

  public bool IsDroppedDown
  {
    get
    {
      return _cvEditor != null && _cvEditor.IsDroppedDown;
    }
  }

  public Control EditorControl { get; private set; }

	#endregion

	#region Helpers

	/// <summary>
	/// Converts text to the column type. For example, "42" on an int column returns 42, while "abc"
	/// fails Convert.ChangeType and is returned as the string "abc". Empty text on a non-string
	/// column returns DBNull.Value. Enum names are parsed case-insensitively, and a bad name throws
	/// to the catch in GetValue().
	/// </summary>
	object GetValue(string s)
	{
		if (_type == null || _type == typeof(object))
			return s;
		if (string.IsNullOrEmpty(s) && _type != typeof(string))
			return DBNull.Value;
		if (_type.IsEnum)
			return Enum.Parse(_type, s, true);
		try
		{
      return Convert.ChangeType(s, _type);
		}
		catch { }
		return s;
	}

	#endregion
}

// A simple DateTimePicker
internal class DateTimeValueEditor : DateTimePicker, IConditionValueEditor
{
  public bool IsDroppedDown
  {
    // A picker never asks the filter form to stay open.
    get { return false; }
  }

  public object GetValue()
  {
    // Only the date part is returned, so a picked time of 14:30 becomes 00:00 of the same day.
    return Value.Date;
  }

  public void SetValue(object o)
  {
    // Values that are not DateTime are assigned to Text, and null becomes empty text.
    if (o != null && o is DateTime)
    {
      Value = (DateTime)o;
    }
    else
    {
      this.Text = o == null ? string.Empty : o.ToString();
    }
  }
}
