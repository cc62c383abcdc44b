using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Provides user interface for the <see cref="ValueFilter"/>: a list of the distinct values
    /// of the column, each with a check box, and a "Select All" check box above it. The checked
    /// values are the ones the filter shows.
    /// </summary>
    [ToolboxItem(false)]
    public class ValueFilterEditor : UserControl, IC1ColumnFilterEditor
    {
        private System.ComponentModel.IContainer components;

        ValueFilter _filter;
        CheckBox _chkSelectAll;
        ValueListBox _list;
        // set while the editor itself changes check states, so those changes are not taken for
        // the user's
        bool _updating;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueFilterEditor"/> class.
        /// </summary>
        public ValueFilterEditor()
        {
            InitializeComponent();
        }

        #region IC1ColumnFilterEditor implementation

        void IC1ColumnFilterEditor.Initialize(C1FlexGridBase grid, int columnIndex, IC1ColumnFilter filter)
        {
            C1.Win.Localization.StringsManager.LocalizeControl(typeof(RuntimeStrings), this, typeof(ValueFilterEditor), RuntimeStrings.GetCultureForLanguage(grid));
            _filter = filter as ValueFilter;
            _filter.isModified = false;

            // the list names null cells "(null)" and empty ones "(empty)"
            _list.NullEmptyString = RuntimeStrings.NullString + ";" + RuntimeStrings.EmptyString;

            // gather the distinct values of the column (as the filter sees them) and the text
            // the grid shows for each, up to the filter's ValuesLimit
            Column col = grid.Cols[columnIndex];
            ValueSet values = new ValueSet();
            for (int r = grid.Rows.Fixed; r < grid.Rows.Count; r++)
            {
                if (grid.Rows[r].IsNode)
                    continue;
                object value = GetFilterValue(grid, r, columnIndex);
                if (values.Contains(value))
                    continue;
                if (_filter.ValuesLimit > 0 && values.Count >= _filter.ValuesLimit)
                    break;
                values.Add(value);
                _list.SetText(value, grid.GetDataDisplay(r, columnIndex));
            }
            values.SortItems(true);

            // an inactive filter shows every value
            _updating = true;
            _list.BeginUpdate();
            foreach (object value in values)
                _list.AddItem(value, !_filter.IsActive || _filter.Apply(value));
            _list.EndUpdate();
            _updating = false;
            UpdateSelectAll();
        }

        void IC1ColumnFilterEditor.ApplyChanges()
        {
            // values the user did not touch keep the filter as it is (it may hold values that are
            // not in the column now)
            if (!_filter.isModified)
                return;

            List<object> shown = new List<object>();
            for (int i = 0; i < _list.Items.Count; i++)
            {
                if (_list.IsIndexChecked(i))
                    shown.Add(_list.Items[i]);
            }
            // all values checked: the filter is not needed
            _filter.ShowValues = shown.Count == _list.Items.Count ? null : shown.ToArray();
            _filter.isModified = false;
        }

        bool IC1ColumnFilterEditor.KeepFormOpen
        {
            get { return false; }
        }

        #endregion

        #region implementation

        /// <summary>
        /// Gets the value of a cell that the column's filter is applied to: the cell's data,
        /// replaced by its entry in the column's DataMap when the column has one.
        /// </summary>
        internal static object GetFilterValue(C1FlexGridBase grid, int row, int col)
        {
            object value = grid.GetData(row, col);
            IDictionary map = grid.Cols[col].DataMap;
            if (map != null && value != null && map.Contains(value))
                value = map[value];
            return value;
        }

        // the Select All box is checked when all values are, cleared when none is, and grayed
        // in between
        void UpdateSelectAll()
        {
            int count = 0;
            for (int i = 0; i < _list.Items.Count; i++)
            {
                if (_list.IsIndexChecked(i))
                    count++;
            }
            _chkSelectAll.CheckState = count == 0 ? CheckState.Unchecked :
                count == _list.Items.Count ? CheckState.Checked : CheckState.Indeterminate;
        }

        void _list_ItemCheckStateChanged(object sender, CheckStateChangedEventArgs e)
        {
            if (_updating)
                return;
            _filter.isModified = true;
            UpdateSelectAll();
        }

        void _chkSelectAll_Click(object sender, EventArgs e)
        {
            // a click on a checked box clears all values, on a cleared or grayed one checks them
            bool check = _chkSelectAll.CheckState != CheckState.Checked;
            _updating = true;
            for (int i = 0; i < _list.Items.Count; i++)
                _list.SetChecked(i, check);
            _updating = false;
            _filter.isModified = true;
            UpdateSelectAll();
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
            this._chkSelectAll = new System.Windows.Forms.CheckBox();
            this._list = new ValueListBox();
            this.SuspendLayout();
            // 
            // _chkSelectAll
            // 
            this._chkSelectAll.AutoSize = true;
            this._chkSelectAll.Location = new System.Drawing.Point(6, 4);
            this._chkSelectAll.Margin = new System.Windows.Forms.Padding(2);
            this._chkSelectAll.Name = "_chkSelectAll";
            this._chkSelectAll.Size = new System.Drawing.Size(100, 21);
            this._chkSelectAll.TabIndex = 0;
            this._chkSelectAll.Text = "(&Select All)";
            this._chkSelectAll.AutoCheck = false;
            this._chkSelectAll.UseVisualStyleBackColor = true;
            this._chkSelectAll.Click += new System.EventHandler(this._chkSelectAll_Click);
            // 
            // _list
            // 
            this._list.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._list.CheckBoxes = true;
            this._list.Location = new System.Drawing.Point(4, 30);
            this._list.Margin = new System.Windows.Forms.Padding(2);
            this._list.Name = "_list";
            this._list.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this._list.Size = new System.Drawing.Size(296, 146);
            this._list.TabIndex = 1;
            this._list.ItemCheckStateChanged += new CheckStateChangedEventHandler(this._list_ItemCheckStateChanged);
            // 
            // ValueFilterEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this._chkSelectAll);
            this.Controls.Add(this._list);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "ValueFilterEditor";
            this.Size = new System.Drawing.Size(304, 180);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// The list of values: shows each value with the text the grid shows for it.
        /// </summary>
        class ValueListBox : TriStateListBox
        {
            Dictionary<object, string> _texts = new Dictionary<object, string>();

            internal void SetText(object value, string text)
            {
                _texts[value ?? DBNull.Value] = text;
            }

            protected override string GetItemText(object item)
            {
                string text;
                if (_texts.TryGetValue(item ?? DBNull.Value, out text) && text != null)
                    return text;
                return item == null || item is DBNull ? string.Empty : item.ToString();
            }
        }
    }
}
