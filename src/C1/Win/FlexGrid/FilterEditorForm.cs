using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Container class used by the grid to display IC1ColumnFilterEditor objects.
	/// </summary>
	internal class FilterEditorForm : Form
	{
		private const int MARGIN = 2;

		private IC1ColumnFilter _filter;
		private IC1ColumnFilterEditor _editor;
		private C1FlexGridBase _owner;
		private bool _closeOnDeactivation = true;

		/// <summary>
		/// True until the form is shown and again after it closes. The resolver opens a new editor
		/// only while this is true.
		/// </summary>
		internal bool IsClosed
		{
			get;
			private set;
		} = true;

		/// <summary>
		/// Constructor
		/// </summary>
		public FilterEditorForm()
		{
			InitializeComponent();
			// Lets Enter and Escape reach OnKeyDown while the editor control has focus, unless the
			// editor marks the key handled.
			KeyPreview = true;
            _toolStrip.Renderer = new FilterMenuRenderer();
		}

		/// <summary>
		/// Displays IC1ColumnFilterEditor object.
		/// </summary>
		/// <param name="grid">The C1FlexGrid owner.</param>
		/// <param name="columnIndex">The index of the column owner of the editor.</param>
		/// <param name="rc">The rectangle to use for dropping down the editor list</param>
		/// <param name="filter">The IC1ColumnFilter object that the editor needs to change</param>
		public DialogResult Show(C1FlexGridBase grid, int columnIndex, Rectangle rc, IC1ColumnFilter filter)
		{
            CellStyle style = grid.Styles.FilterEditor;

            Font = style.Font;
            // A Form rejects a non-opaque BackColor, so a translucent style color leaves the
            // default in place.
            if (style.BackColor.A == 255)
            {
                BackColor = style.BackColor;
            }
            ForeColor = style.ForeColor;
            RightToLeft = grid.RightToLeft;
            RightToLeftLayout = RightToLeft == RightToLeft.Yes;
            
            _btnApplyFilter.ForeColor = 
            _btnClearFilter.ForeColor = 
            _btnCancel.ForeColor = style.ForeColor;

            C1.Win.Localization.StringsManager.LocalizeControl(typeof(RuntimeStrings), this, 
                                                               typeof(FilterEditorForm),
                                                               RuntimeStrings.GetCultureForLanguage(grid));
            _owner = grid;
			_filter = filter;
			_editor = filter.GetEditor();

			// A filter without an editor shows nothing, and the caller gets Cancel.
			if (_editor == null)
				return DialogResult.Cancel;

			Control editorControl = _editor as Control;
			Controls.Add(editorControl);
			_toolStrip.Font = Font;

			_editor.Initialize(grid, columnIndex, filter);

			FormBorderStyle = FormBorderStyle.None;
			// Sized here to fit editor and toolbar (Mono's auto-sizing of a form leaves the docked toolbar out).
			AutoSize = false;
			// The form keeps at least its designer width and grows to fit the editor plus a margin
			// on each side. Its height is editor, toolbar and margins.
			Width = Math.Max(Width, editorControl.Width + MARGIN * 2);
			Height = editorControl.Height + _toolStrip.Height + MARGIN * 2;

			editorControl.Location = new Point(MARGIN, MARGIN);

			Rectangle workingArea = Screen.FromControl(grid).WorkingArea;
			// Right-aligns the drop-down with the cell without starting left of it, and overlaps
			// the cell's bottom edge by one pixel. With rc.X 100, rc.Right 180 and Width 322, X is
			// max(100, -142) = 100; with Width 60 it is 120.
			Point pt = new Point(Math.Max(rc.X, rc.Right - Width),
				rc.Bottom - 1);

			// If the form would run past the bottom of the screen, it opens upward so its bottom
			// sits on the cell's top.
			if (pt.Y + Height > workingArea.Bottom)
				pt.Y = rc.Y - Height;

			if (pt.X + Width > workingArea.Right)
				pt.X = workingArea.Right - Width;

			Location = pt;
			editorControl.Focus();
			IsClosed = false;
			base.Show(grid);

			return DialogResult.OK;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			C1FlexGrid flex = _owner as C1FlexGrid;
			if (flex != null && flex.Theme != null)
			{
				base.OnPaint(e);
			}
			else
			{
				Rectangle rc = ClientRectangle;
				// Inflating past the client area pushes the item's edges outside it, so only the
				// fill shows.
				rc.Inflate(10, 10);
				RenderHelper.DrawHeaderItem(e.Graphics, rc, SystemBrushes.Control, default(Border3DStyle), 1, false, false);
			}
		}

		protected override void OnFontChanged(EventArgs e)
		{
			_toolStrip.Font = Font;
			base.OnFontChanged(e);
		}

		/// <summary>
		/// Sets the style for activation of the FilterEditorForm.
		/// </summary>
		/// <remarks>
		/// Sets the ClassStyle to be suitable for a dropdown combobox.
		/// </remarks>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams createParams = base.CreateParams;
				createParams.ClassStyle |= 0x00020000; // CS_DROPSHADOW
				return createParams;
			}
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
            (_editor as Control).Focus();
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);

			// The editor can keep the form open, and so does holding the middle button. Closing is
			// posted so it runs after the deactivation finishes.
			if (!_editor.KeepFormOpen && _closeOnDeactivation && Control.MouseButtons != MouseButtons.Middle)
				BeginInvoke(new Action(Close));
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// Filters are applied only after Apply or Clear, which set OK, and only if the form
			// was shown, so Escape and Cancel apply nothing. The grid is redrawn either way so
			// the header glyph updates.
			if (!e.Cancel && DialogResult == DialogResult.OK && !IsClosed)
				_owner.ApplyFilters();

			_owner.Invalidate();
		}
	
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			IsClosed = true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (!e.Handled)
			{
				switch (e.KeyCode)
				{
					case Keys.Enter:
						_btnApplyFilter_Click(this, EventArgs.Empty);
						break;
					case Keys.Escape:
						Close();
						break;
				}
			}
		}

		// suppress closing on deactivation during RTL change
		protected override void OnRightToLeftLayoutChanged(EventArgs e)
		{
			// Changing RightToLeftLayout recreates the window handle, which deactivates the form;
			// without the flag the form would close itself.
			_closeOnDeactivation = false;
			base.OnRightToLeftLayoutChanged(e);
			_closeOnDeactivation = true;
		}

		#region event handlers

		private void _btnApplyFilter_Click(object sender, EventArgs e)
		{
			if (Validate())
			{
				_editor.ApplyChanges();
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void _btnClearFilter_Click(object sender, EventArgs e)
		{
			_filter.Reset();
			DialogResult = DialogResult.OK;
			Close();
		}

        private void _btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

		#endregion

		#region base class overrides

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region component designer generated code
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip _toolStrip;
		private System.Windows.Forms.ToolStripButton _btnClearFilter;
		private System.Windows.Forms.ToolStripButton _btnApplyFilter;
		private System.Windows.Forms.ToolStripButton _btnCancel;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FilterEditorForm));
            _toolStrip = new ToolStrip();
            _btnCancel = new ToolStripButton();
            _btnClearFilter = new ToolStripButton();
            _btnApplyFilter = new ToolStripButton();
            _toolStrip.SuspendLayout();
            SuspendLayout();
            // 
            // _toolStrip
            // 
            _toolStrip.Dock = DockStyle.Bottom;
            _toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            _toolStrip.Items.AddRange(new ToolStripItem[] { 
                _btnCancel,
                _btnClearFilter,
                _btnApplyFilter });
            _toolStrip.Location = new Point(0, 56);
            _toolStrip.Name = "_toolStrip";
            _toolStrip.Size = new Size(322, 27);
            _toolStrip.TabIndex = 2;
            _toolStrip.Text = "toolStrip1";
            // 
            // _btnCancel
            // 
            _btnCancel.Alignment = ToolStripItemAlignment.Right;
            _btnCancel.AutoToolTip = false;
            _btnCancel.Image = (Image)resources.GetObject("_btnCancel.Image");
            _btnCancel.ImageTransparentColor = Color.Magenta;
            _btnCancel.Name = "_btnCancel";
            _btnCancel.Size = new Size(73, 24);
            _btnCancel.Text = "&Cancel";
            _btnCancel.Click += new EventHandler(_btnCancel_Click);
            // 
            // _btnClearFilter
            // 
            _btnClearFilter.Alignment = ToolStripItemAlignment.Right;
            _btnClearFilter.AutoToolTip = false;
            _btnClearFilter.Image = (Image)resources.GetObject("_btnClearFilter.Image");
            _btnClearFilter.ImageTransparentColor = Color.Magenta;
            _btnClearFilter.Margin = new Padding(4, 1, 0, 2);
            _btnClearFilter.Name = "_btnClearFilter";
            _btnClearFilter.Size = new Size(63, 24);
            _btnClearFilter.Text = "C&lear";
            _btnClearFilter.Click += new EventHandler(_btnClearFilter_Click);
            // 
            // _btnApplyFilter
            // 
            _btnApplyFilter.Alignment = ToolStripItemAlignment.Right;
            _btnApplyFilter.AutoToolTip = false;
            _btnApplyFilter.Image = (Image)resources.GetObject("_btnApplyFilter.Image");
            _btnApplyFilter.ImageTransparentColor = Color.Magenta;
            _btnApplyFilter.Name = "_btnApplyFilter";
            _btnApplyFilter.Size = new Size(68, 24);
            _btnApplyFilter.Text = "&Apply";
            _btnApplyFilter.Click += new EventHandler(_btnApplyFilter_Click);
            // 
            // FilterEditorForm
            // 
            AutoScaleDimensions = new SizeF(120F, 120F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoSize = true;
            ClientSize = new Size(322, 83);
            Controls.Add(_toolStrip);
            FormBorderStyle = FormBorderStyle.None;
            Margin = new Padding(2);
            MaximumSize = new Size(550, 410);
            Name = "FilterEditorForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            _toolStrip.ResumeLayout(false);
            _toolStrip.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

		}
		#endregion
	}
}
