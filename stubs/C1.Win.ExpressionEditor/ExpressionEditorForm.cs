// Stand-in for the maker's optional expression plug-in (assembly C1.Win.ExpressionEditor): the
// dialog in which the user edits one expression, with the fields of the data offered for insertion.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.ExpressionEditor
{
    /// <summary>
    /// Dialog that edits one expression. OK is refused while the expression does not parse.
    /// </summary>
    internal class ExpressionEditorForm : Form
    {
        private readonly TextBox _text;
        private readonly ListBox _fields;
        private readonly Label _error;

        internal ExpressionEditorForm(string title, string expression, IEnumerable<string> fields, bool readOnly, object theme)
        {
            Text = title;
            ClientSize = new Size(480, 300);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;

            _text = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Text = expression, ReadOnly = readOnly, Dock = DockStyle.Fill };
            _fields = new ListBox { Dock = DockStyle.Right, Width = 160, Enabled = !readOnly };
            foreach (var f in fields)
                _fields.Items.Add(f);
            // a double-clicked field is inserted at the caret as [name]
            _fields.DoubleClick += (s, e) =>
            {
                if (_fields.SelectedItem != null)
                    _text.SelectedText = "[" + _fields.SelectedItem + "]";
                _text.Focus();
            };

            _error = new Label { Dock = DockStyle.Fill, ForeColor = Color.Firebrick, AutoEllipsis = true };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right, Width = 80 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right, Width = 80 };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30, Padding = new Padding(4) };
            buttons.Controls.Add(_error);
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);

            Controls.Add(_text);
            Controls.Add(_fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            ApplyTheme(theme);
        }

        /// <summary>
        /// Gets the expression as edited.
        /// </summary>
        internal string Expression
        {
            get { return _text.Text; }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            string error;
            if (DialogResult == DialogResult.OK && !_text.ReadOnly && _text.Text.Trim().Length > 0
                && !ExpressionEditorCollection.TryParse(_text.Text, out error))
            {
                _error.Text = error;
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        // The host's theme is applied the way the host themes its own forms: through the theme
        // reader that lives beside the theme's type, when there is one.
        private void ApplyTheme(object theme)
        {
            if (theme == null)
                return;
            var readerType = theme.GetType().Assembly.GetType("C1.Win.Themes.ThemeReader");
            var apply = readerType?.GetMethod("ApplyThemeToControlTree", new[] { typeof(Control) });
            var ctor = readerType?.GetConstructor(new[] { typeof(object) });
            if (apply != null && ctor != null)
                apply.Invoke(ctor.Invoke(new[] { theme }), new object[] { this });
        }
    }
}
