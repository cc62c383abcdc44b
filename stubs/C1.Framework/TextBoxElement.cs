// Stand-in for the maker's element UI library (C1.Framework): the text box element, which shows a
// real TextBox control of its view over its bounds, and the TextBox that gives Tab back to the view.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// An element that edits text with a <see cref="System.Windows.Forms.TextBox"/> control placed
    /// over it in the hosting view.
    /// </summary>
    public class TextBoxElement : Element
    {
        private TextBox _textBox;
        private bool _autoHeight;

        /// <summary>Gets the text box control (created on first use).</summary>
        public TextBox TextBox
        {
            get
            {
                if (_textBox == null)
                {
                    _textBox = CreateTextBoxControl();
                    _textBox.BorderStyle = BorderStyle.None;
                    if (_textBox is TextBoxWithTabHandling tabHandling)
                    {
                        tabHandling.OwnerElement = this;
                    }
                    _textBox.TextChanged += TextBox_TextChanged;
                    _textBox.GotFocus += TextBox_GotFocus;
                    if (HostControl != null)
                    {
                        HostControl.Controls.Add(_textBox);
                    }
                }
                return _textBox;
            }
        }

        /// <summary>Gets the text box control (the same as <see cref="TextBox"/>).</summary>
        public TextBox Control => TextBox;

        /// <summary>Gets or sets the text.</summary>
        public string Text
        {
            get { return TextBox.Text; }
            set { TextBox.Text = value; }
        }

        /// <summary>Gets or sets whether the element is as high as one line of its text box.</summary>
        public bool AutoHeight
        {
            get { return _autoHeight; }
            set
            {
                _autoHeight = value;
                SetDirty();
            }
        }

        /// <summary>Occurs when typing (or code) has changed the text.</summary>
        public event EventHandler TextKeyDown;

        /// <summary>Creates the text box control; by default a <see cref="TextBoxWithTabHandling"/>.</summary>
        protected virtual TextBox CreateTextBoxControl()
        {
            return new TextBoxWithTabHandling();
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            OnTextChanged(e);
        }

        private void TextBox_GotFocus(object sender, EventArgs e)
        {
            HostControl?.FocusElement(this);
        }

        /// <summary>Called when the text changes; raises <see cref="TextKeyDown"/>.</summary>
        public virtual void OnTextChanged(EventArgs args)
        {
            TextKeyDown?.Invoke(this, args);
        }

        /// <summary>Passes the focus on to the text box control.</summary>
        public override void OnGotFocus(EventArgs args)
        {
            base.OnGotFocus(args);
            if (_textBox != null && _textBox.CanFocus && !_textBox.Focused)
            {
                _textBox.Focus();
            }
        }

        internal override void OnHostChanged(XView oldHost)
        {
            if (_textBox == null)
            {
                return;
            }
            oldHost?.Controls.Remove(_textBox);
            HostControl?.Controls.Add(_textBox);
        }

        internal override Size MeasureContent(Graphics g, int availableWidth, Style renderStyle)
        {
            if (!_autoHeight)
            {
                return new Size(availableWidth, 0);
            }
            TextBox.Font = renderStyle.Font ?? System.Windows.Forms.Control.DefaultFont;
            return new Size(availableWidth, TextBox.PreferredHeight);
        }

        /// <summary>Places the text box control over the element's content area and gives it the element's look.</summary>
        internal void UpdateControlBounds()
        {
            if (_textBox == null || HostControl == null)
            {
                return;
            }
            bool shown = true;
            for (Element e = this; e != null; e = e.Parent)
            {
                shown &= e.Visible;
            }
            Style rs = RenderStyle;
            Rectangle r = rs.Chrome.Deflate(HostBounds);
            int h = Math.Min(r.Height, _textBox.PreferredHeight);
            _textBox.Bounds = new Rectangle(r.X, r.Y + (r.Height - h) / 2, r.Width, h);
            _textBox.Visible = shown && r.Width > 0 && r.Height > 0;
            _textBox.Font = rs.Font ?? System.Windows.Forms.Control.DefaultFont;
            _textBox.ForeColor = rs.ForeColor;
            _textBox.BackColor = GetBackground();
            _textBox.WordWrap = rs.WordWrap;
            _textBox.RightToLeft = IsRightToLeft ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
        }

        private Color GetBackground()
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                if (e.Style != null && !e.Style.BackColor.IsEmpty)
                {
                    return e.Style.BackColor;
                }
            }
            return HostControl.BackColor;
        }

        /// <summary>Takes the text box control out of the view and disposes it.</summary>
        protected override void FinalizeUI()
        {
            if (_textBox != null)
            {
                _textBox.Parent?.Controls.Remove(_textBox);
                _textBox.TextChanged -= TextBox_TextChanged;
                _textBox.GotFocus -= TextBox_GotFocus;
                _textBox.Dispose();
                _textBox = null;
            }
            base.FinalizeUI();
        }
    }

    /// <summary>
    /// A text box that, inside an <see cref="XView"/>, moves the focus to the view's next (Tab) or
    /// previous (Shift+Tab) element instead of leaving the view.
    /// </summary>
    public class TextBoxWithTabHandling : TextBox
    {
        internal TextBoxElement OwnerElement;

        /// <inheritdoc/>
        protected override bool IsInputKey(Keys keyData)
        {
            if ((keyData & ~Keys.Shift) == Keys.Tab && OwnerElement?.HostControl != null)
            {
                return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <inheritdoc/>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            XView view = OwnerElement?.HostControl;
            if (e.KeyCode == Keys.Tab && !e.Control && !e.Alt && view != null)
            {
                view.MoveFocus(!e.Shift);
                e.Handled = true;
                e.SuppressKeyPress = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
