// Stand-in for the maker's element UI library (C1.Framework): the style of an element (colors,
// font, margins, border, padding, alignments and word wrap).
using System;
using System.Drawing;

namespace C1.Framework
{
    /// <summary>
    /// How an element is placed in the room its parent gives it, along one axis.
    /// </summary>
    public enum Alignment
    {
        /// <summary>The element fills the room.</summary>
        Stretch,
        /// <summary>The element takes its own size at the start (left or top; right under right-to-left).</summary>
        Near,
        /// <summary>The element takes its own size in the middle.</summary>
        Center,
        /// <summary>The element takes its own size at the end (right or bottom).</summary>
        Far,
    }

    /// <summary>
    /// The look of an element. Colors left empty and a font left null are taken from the parent
    /// element (and in the end from the hosting control); the other values belong to the element.
    /// Margins, border and padding all lie inside the element's bounds, in that order from the edge.
    /// </summary>
    public class Style : IDisposable
    {
        private Color _backColor = Color.Empty;
        private Color _foreColor = Color.Empty;
        private Color _borderColor = Color.Empty;
        private Font _font;
        private Thickness _margins;
        private Thickness _padding;
        private Thickness _border;
        private Alignment _horizontalAlignment = Alignment.Stretch;
        private Alignment _verticalAlignment = Alignment.Stretch;
        private bool _wordWrap = true;

        /// <summary>Initializes a style with no values set.</summary>
        public Style()
        {
        }

        /// <summary>Occurs when a value of the style changes.</summary>
        internal event EventHandler StyleChanged;

        /// <summary>Gets or sets the background color; empty paints no background.</summary>
        public Color BackColor
        {
            get { return _backColor; }
            set { if (_backColor != value) { _backColor = value; OnStyleChanged(EventArgs.Empty); } }
        }

        /// <summary>Gets or sets the text and glyph color; empty takes the parent's.</summary>
        public Color ForeColor
        {
            get { return _foreColor; }
            set { if (_foreColor != value) { _foreColor = value; OnStyleChanged(EventArgs.Empty); } }
        }

        /// <summary>Gets or sets the border color; empty draws the border in <see cref="SystemColors.ControlDark"/>.</summary>
        public Color BorderColor
        {
            get { return _borderColor; }
            set { if (_borderColor != value) { _borderColor = value; OnStyleChanged(EventArgs.Empty); } }
        }

        /// <summary>Gets or sets the font; null takes the parent's.</summary>
        public Font Font
        {
            get { return _font; }
            set { if (!Equals(_font, value)) { _font = value; OnStyleChanged(EventArgs.Empty); } }
        }

        /// <summary>Gets or sets the empty space along the edges of the element.</summary>
        public Thickness Margins
        {
            get { return _margins; }
            set { if (!_margins.Equals(value)) { _margins = value; OnStyleChanged(EventArgs.Empty); } }
        }

        /// <summary>Gets or sets the widths of the border drawn inside the margins.</summary>
        public Thickness Border
        {
            get { return _border; }
            set { if (!_border.Equals(value)) { _border = value; OnStyleChanged(EventArgs.Empty); } }
        }

        /// <summary>Gets or sets the space between the border and the content.</summary>
        public Thickness Padding
        {
            get { return _padding; }
            set { if (!_padding.Equals(value)) { _padding = value; OnStyleChanged(EventArgs.Empty); } }
        }

        /// <summary>Gets or sets how the element is placed horizontally in its room.</summary>
        public Alignment HorizontalAlignment
        {
            get { return _horizontalAlignment; }
            set { if (_horizontalAlignment != value) { _horizontalAlignment = value; OnStyleChanged(EventArgs.Empty); } }
        }

        /// <summary>Gets or sets how the element is placed vertically in its room.</summary>
        public Alignment VerticalAlignment
        {
            get { return _verticalAlignment; }
            set { if (_verticalAlignment != value) { _verticalAlignment = value; OnStyleChanged(EventArgs.Empty); } }
        }

        /// <summary>Gets or sets whether text breaks into lines to fit the element's width.</summary>
        public bool WordWrap
        {
            get { return _wordWrap; }
            set { if (_wordWrap != value) { _wordWrap = value; OnStyleChanged(EventArgs.Empty); } }
        }

        /// <summary>Gets the margins, border and padding together.</summary>
        internal Thickness Chrome => _margins + _border + _padding;

        /// <summary>
        /// Called when a value of the style changes; raises <see cref="StyleChanged"/>.
        /// </summary>
        protected virtual void OnStyleChanged(EventArgs e)
        {
            StyleChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Builds the style an element renders with: the values of <paramref name="own"/> (which may be
        /// null) with the empty inherited values taken from <paramref name="parent"/>.
        /// </summary>
        internal static Style Resolve(Style own, Style parent)
        {
            var r = new Style();
            if (own != null)
            {
                r._backColor = own._backColor;
                r._foreColor = own._foreColor;
                r._borderColor = own._borderColor;
                r._font = own._font;
                r._margins = own._margins;
                r._border = own._border;
                r._padding = own._padding;
                r._horizontalAlignment = own._horizontalAlignment;
                r._verticalAlignment = own._verticalAlignment;
                r._wordWrap = own._wordWrap;
            }
            if (r._foreColor.IsEmpty)
            {
                r._foreColor = parent._foreColor;
            }
            if (r._font == null)
            {
                r._font = parent._font;
            }
            return r;
        }

        /// <summary>
        /// Releases the style: it stops reporting changes to the elements that use it.
        /// </summary>
        public void Dispose()
        {
            StyleChanged = null;
        }
    }
}
