// Stand-in for the maker's element UI library (C1.Framework): the button, check box, text and
// path-icon elements.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// An element that raises <see cref="Click"/> when it is clicked with the left mouse button, or
    /// when the space key is pressed while it has the focus. Its children are its content.
    /// </summary>
    public class ButtonElement : Element
    {
        private bool _pressed;

        /// <summary>Occurs when the button is clicked.</summary>
        public event EventHandler Click;

        /// <summary>Raises <see cref="Click"/>.</summary>
        protected virtual void OnClick(EventArgs e)
        {
            Click?.Invoke(this, e);
        }

        internal override bool HandlesMouse => true;

        internal override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _pressed = true;
                Invalidate();
            }
        }

        internal override void OnMouseUp(MouseEventArgs e)
        {
            if (!_pressed)
            {
                return;
            }
            _pressed = false;
            Invalidate();
            if (Enabled && new Rectangle(Point.Empty, Bounds.Size).Contains(e.Location))
            {
                OnClick(EventArgs.Empty);
            }
        }

        internal override bool ProcessKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && !e.Control && !e.Alt)
            {
                OnClick(EventArgs.Empty);
                return true;
            }
            return false;
        }

        internal override void OnPaintContent(Graphics g, Rectangle content, Style renderStyle)
        {
            if (_pressed)
            {
                using (var brush = new SolidBrush(Color.FromArgb(64, SystemColors.Highlight)))
                {
                    g.FillRectangle(brush, content);
                }
            }
        }
    }

    /// <summary>
    /// A check box with a text beside it; a click toggles <see cref="Checked"/>.
    /// </summary>
    public class CheckBoxButtonElement : ButtonElement
    {
        private readonly CheckGlyphElement _box;
        private readonly TextElement _text;
        private bool _checked;

        /// <summary>Initializes an unchecked check box with no text.</summary>
        public CheckBoxButtonElement()
        {
            _box = new CheckGlyphElement();
            _text = new TextElement();
            Children.Add(_box);
            Children.Add(_text);
        }

        /// <summary>Gets or sets whether the box is checked.</summary>
        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    _box.Invalidate();
                    OnCheckedChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>Occurs when <see cref="Checked"/> changes.</summary>
        public event EventHandler CheckedChanged;

        /// <summary>Raises <see cref="CheckedChanged"/>.</summary>
        protected virtual void OnCheckedChanged(EventArgs e)
        {
            CheckedChanged?.Invoke(this, e);
        }

        /// <summary>Gets or sets the text beside the box.</summary>
        public string Text
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }

        /// <summary>Gets the element that shows the text, so that it can be styled on its own.</summary>
        public Element GetTextElement()
        {
            return _text;
        }

        /// <summary>Toggles <see cref="Checked"/>, then raises <see cref="ButtonElement.Click"/>.</summary>
        protected override void OnClick(EventArgs e)
        {
            Checked = !Checked;
            base.OnClick(e);
        }

        private int BoxSize => ScaleToDeviceDPI(13);

        private int Gap => ScaleToDeviceDPI(3);

        internal override Size MeasureContent(Graphics g, int availableWidth, Style renderStyle)
        {
            Size text = _text.Measure(g, Math.Max(0, availableWidth - BoxSize - Gap));
            return new Size(BoxSize + Gap + text.Width, Math.Max(BoxSize, text.Height));
        }

        internal override void ArrangeContent(Graphics g, Rectangle content, Style renderStyle)
        {
            int box = Math.Min(BoxSize, content.Width);
            _box.Arrange(g, MirrorSlot(new Rectangle(content.X, content.Y + (content.Height - box) / 2, box, box), content));
            int textX = content.X + box + Gap;
            _text.Arrange(g, MirrorSlot(new Rectangle(textX, content.Y, Math.Max(0, content.Right - textX), content.Height), content));
        }

        /// <summary>The box of a check box element.</summary>
        private sealed class CheckGlyphElement : Element
        {
            internal override Size MeasureContent(Graphics g, int availableWidth, Style renderStyle)
            {
                return Size.Empty;
            }

            internal override void OnPaintContent(Graphics g, Rectangle content, Style renderStyle)
            {
                var owner = (CheckBoxButtonElement)Parent;
                ButtonState state = ButtonState.Flat | (owner.Checked ? ButtonState.Checked : ButtonState.Normal);
                if (!owner.Enabled)
                {
                    state |= ButtonState.Inactive;
                }
                ControlPaint.DrawCheckBox(g, content, state);
            }
        }
    }

    /// <summary>
    /// A text, broken into lines when its style wraps words. It draws the focus cue when its parent
    /// has the focus.
    /// </summary>
    internal sealed class TextElement : Element
    {
        private string _text = string.Empty;

        internal string Text
        {
            get { return _text; }
            set
            {
                value = value ?? string.Empty;
                if (_text != value)
                {
                    _text = value;
                    SetDirty();
                }
            }
        }

        private TextFormatFlags GetFlags(Style renderStyle)
        {
            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter;
            flags |= renderStyle.WordWrap ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis;
            if (IsRightToLeft)
            {
                flags |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;
            }
            return flags;
        }

        internal override Size MeasureContent(Graphics g, int availableWidth, Style renderStyle)
        {
            Font font = renderStyle.Font ?? Control.DefaultFont;
            if (_text.Length == 0)
            {
                return new Size(0, font.Height);
            }
            Size proposed = new Size(availableWidth > 0 && renderStyle.WordWrap ? availableWidth : int.MaxValue, int.MaxValue);
            Size size = TextRenderer.MeasureText(g, _text, font, proposed, GetFlags(renderStyle));
            return new Size(size.Width, Math.Max(size.Height, font.Height));
        }

        internal override void OnPaintContent(Graphics g, Rectangle content, Style renderStyle)
        {
            Font font = renderStyle.Font ?? Control.DefaultFont;
            Color color = Parent != null && !Parent.Enabled ? SystemColors.GrayText : renderStyle.ForeColor;
            TextRenderer.DrawText(g, _text, font, content, color, GetFlags(renderStyle));
            if (Parent != null && Parent.Focused && HostControl != null && HostControl.ContainsFocus)
            {
                ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(content, 1, 1));
            }
        }
    }

    /// <summary>
    /// Shows a <see cref="C1PathIcon"/> in its content area, drawn in the element's fore color.
    /// </summary>
    public class PathIconElement : Element
    {
        private readonly C1PathIcon _icon;
        private PathIconRenderer _renderer;

        /// <summary>Initializes an element that shows <paramref name="icon"/>.</summary>
        public PathIconElement(C1PathIcon icon)
        {
            _icon = icon;
        }

        internal override Size MeasureContent(Graphics g, int availableWidth, Style renderStyle)
        {
            return new Size(ScaleToDeviceDPI(_icon.Size.Width), ScaleToDeviceDPI(_icon.Size.Height));
        }

        internal override void OnPaintContent(Graphics g, Rectangle content, Style renderStyle)
        {
            int dpi = HostControl != null ? HostControl.GetDeviceDpi() : 96;
            if (_renderer == null)
            {
                _renderer = new PathIconRenderer(_icon, dpi);
            }
            _renderer.DeviceDpi = dpi;
            _renderer.Color = Enabled ? renderStyle.ForeColor : SystemColors.GrayText;
            Image image = _renderer.GetImage();
            g.DrawImage(image, content.X + (content.Width - image.Width) / 2, content.Y + (content.Height - image.Height) / 2, image.Width, image.Height);
        }

        /// <summary>Drops the cached image of the icon.</summary>
        protected override void FinalizeUI()
        {
            _renderer = null;
            base.FinalizeUI();
        }
    }
}
