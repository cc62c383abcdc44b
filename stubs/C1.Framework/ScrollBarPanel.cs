// Stand-in for the maker's element UI library (C1.Framework): the scroll panel, which shows a
// content element in a viewport with a vertical scroll bar beside it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// Shows <see cref="ContentElement"/> in a viewport (<see cref="ScrollablePanel"/>, the first
    /// child) with a vertical scroll bar (<see cref="ScrollBarVertical"/>, the second child) at its
    /// side; the scroll bar's value is the number of pixels the content is scrolled up.
    /// </summary>
    public class ScrollBarPanel : Element
    {
        private readonly ScrollablePanel _viewport;
        private readonly ScrollBarElement _vertical;

        /// <summary>Initializes an empty scroll panel.</summary>
        public ScrollBarPanel()
        {
            _viewport = new ScrollablePanel(this);
            _vertical = new ScrollBarElement();
            Children.Add(_viewport);
            Children.Add(_vertical);
            _vertical.ValueChanged += Vertical_ValueChanged;
        }

        private void Vertical_ValueChanged(object sender, EventArgs e)
        {
            HostControl?.UpdateHostedControls(_viewport);
            _viewport.Invalidate();
        }

        /// <summary>Gets or sets the element that is scrolled.</summary>
        public Element ContentElement
        {
            get { return _viewport.Content; }
            set { _viewport.Content = value; }
        }

        /// <summary>Gets the vertical scroll bar.</summary>
        public ScrollBarElement ScrollBarVertical => _vertical;

        /// <summary>Gets the viewport that shows the content.</summary>
        public ScrollablePanel ScrollablePanel => _viewport;

        /// <summary>
        /// Gets the part of the content that is in view, in the content's coordinates: it starts at
        /// the scroll position and is as large as the viewport.
        /// </summary>
        public Rectangle ContentBounds => new Rectangle(0, _vertical.Value, _viewport.Width, _viewport.Height);

        internal override Size MeasureContent(Graphics g, int availableWidth, Style renderStyle)
        {
            int barWidth = _vertical.Width;
            Size content = _viewport.Measure(g, Math.Max(0, availableWidth - barWidth));
            return new Size(availableWidth, content.Height);
        }

        internal override void ArrangeContent(Graphics g, Rectangle content, Style renderStyle)
        {
            int barWidth = Math.Min(_vertical.Width, content.Width);
            _viewport.Arrange(g, MirrorSlot(new Rectangle(content.X, content.Y, content.Width - barWidth, content.Height), content));
            _vertical.Arrange(g, MirrorSlot(new Rectangle(content.Right - barWidth, content.Y, barWidth, content.Height), content));
        }
    }

    /// <summary>
    /// The viewport of a <see cref="ScrollBarPanel"/>: it clips its content and shows it moved up
    /// by the scroll position.
    /// </summary>
    public class ScrollablePanel : Element
    {
        private readonly ScrollBarPanel _owner;
        private Element _content;

        internal ScrollablePanel(ScrollBarPanel owner)
        {
            _owner = owner;
        }

        internal Element Content
        {
            get { return _content; }
            set
            {
                if (_content == value)
                {
                    return;
                }
                if (_content != null && _content.Parent == this)
                {
                    Children.Remove(_content);
                }
                _content = value;
                if (value != null)
                {
                    Children.Add(value);
                }
                _owner.ScrollBarVertical.Value = 0;
                SetDirty();
            }
        }

        internal override Point ChildOffset => new Point(0, -_owner.ScrollBarVertical.Value);

        internal override void ArrangeContent(Graphics g, Rectangle content, Style renderStyle)
        {
            int contentHeight = 0;
            if (_content != null)
            {
                contentHeight = _content.Measure(g, content.Width).Height;
                _content.Arrange(g, new Rectangle(content.X, content.Y, content.Width, contentHeight));
            }
            _owner.ScrollBarVertical.SetRange(Math.Max(0, contentHeight - content.Height), content.Height);
        }

        /// <summary>Scrolls as little as needed to bring the whole of <paramref name="element"/> (a descendant of the content) into view.</summary>
        public void ScrollIntoView(Element element)
        {
            int top = 0;
            Element e = element;
            while (e != null && e != this)
            {
                top += e.Top;
                e = e.Parent;
            }
            if (e != this)
            {
                return;
            }
            ScrollBarElement bar = _owner.ScrollBarVertical;
            int bottom = top + element.Height;
            if (top < bar.Value)
            {
                bar.Value = top;
            }
            else if (bottom > bar.Value + Height)
            {
                bar.Value = Math.Min(top, bottom - Height);
            }
        }
    }

    /// <summary>
    /// A vertical scroll bar element: an up arrow, a thumb and a down arrow (its children, which
    /// themes may style) over a track. Clicking the arrows moves by <see cref="SmallChange"/>,
    /// clicking the track by <see cref="LargeChange"/>, and the thumb can be dragged.
    /// </summary>
    public class ScrollBarElement : Element
    {
        private readonly ScrollBarPart _up;
        private readonly ScrollBarPart _thumb;
        private readonly ScrollBarPart _down;
        private int _value;
        private int _maximum;
        private int? _smallChange;
        private int? _largeChange;
        private int _viewportSize;
        private Rectangle _track;
        private int _dragOffset = -1;

        /// <summary>Initializes a scroll bar as wide as the system's.</summary>
        public ScrollBarElement()
        {
            _up = new ScrollBarPart(ScrollBarPart.Kind.Up);
            _thumb = new ScrollBarPart(ScrollBarPart.Kind.Thumb);
            _down = new ScrollBarPart(ScrollBarPart.Kind.Down);
            Children.Add(_up);
            Children.Add(_thumb);
            Children.Add(_down);
            Width = SystemInformation.VerticalScrollBarWidth;
        }

        /// <summary>Occurs when <see cref="Value"/> changes.</summary>
        public event EventHandler ValueChanged;

        /// <summary>Gets or sets the scroll position, from 0 to <see cref="Maximum"/>.</summary>
        public int Value
        {
            get { return _value; }
            set
            {
                int v = Math.Max(0, Math.Min(_maximum, value));
                if (v != _value)
                {
                    _value = v;
                    PlaceThumb();
                    Invalidate();
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Gets or sets the largest scroll position (the content height that does not fit).</summary>
        public int Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = Math.Max(0, value);
                PlaceThumb();
                Value = _value;
                Invalidate();
            }
        }

        /// <summary>Gets or sets the step of the arrows and the wheel; by default a tenth of the view.</summary>
        public int SmallChange
        {
            get { return _smallChange ?? Math.Max(1, _viewportSize / 10); }
            set { _smallChange = value; }
        }

        /// <summary>Gets or sets the step of a click on the track; by default the height of the view.</summary>
        public int LargeChange
        {
            get { return _largeChange ?? Math.Max(1, _viewportSize); }
            set { _largeChange = value; }
        }

        internal void SetRange(int maximum, int viewportSize)
        {
            _viewportSize = viewportSize;
            Maximum = maximum;
        }

        internal void ScrollByWheel(int delta)
        {
            Value -= delta * SystemInformation.MouseWheelScrollLines * Math.Max(1, SmallChange) / 120;
        }

        internal override Size MeasureContent(Graphics g, int availableWidth, Style renderStyle)
        {
            return new Size(availableWidth, 0);
        }

        internal override void ArrangeContent(Graphics g, Rectangle content, Style renderStyle)
        {
            int arrow = Math.Min(content.Width, content.Height / 2);
            _up.Arrange(g, new Rectangle(content.X, content.Y, content.Width, arrow));
            _down.Arrange(g, new Rectangle(content.X, content.Bottom - arrow, content.Width, arrow));
            _track = new Rectangle(content.X, content.Y + arrow, content.Width, content.Height - 2 * arrow);
            PlaceThumb();
        }

        private int ThumbLength => Math.Min(_track.Height, Math.Max(Math.Min(8, _track.Height), _track.Height * _viewportSize / Math.Max(1, _viewportSize + _maximum)));

        private void PlaceThumb()
        {
            if (_maximum <= 0 || _track.Height <= 0)
            {
                _thumb.SetBoundsCore(new Rectangle(_track.X, _track.Y, 0, 0));
                return;
            }
            int length = ThumbLength;
            int top = _track.Y + (int)((long)(_track.Height - length) * _value / _maximum);
            _thumb.SetBoundsCore(new Rectangle(_track.X, top, _track.Width, length));
        }

        internal override void OnPaintContent(Graphics g, Rectangle content, Style renderStyle)
        {
            if (renderStyle.BackColor.IsEmpty)
            {
                using (var brush = new SolidBrush(SystemColors.ScrollBar))
                {
                    g.FillRectangle(brush, content);
                }
            }
        }

        internal override bool HandlesMouse => true;

        internal override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || _maximum <= 0)
            {
                return;
            }
            if (_up.Bounds.Contains(e.Location))
            {
                Value -= Math.Max(1, SmallChange);
            }
            else if (_down.Bounds.Contains(e.Location))
            {
                Value += Math.Max(1, SmallChange);
            }
            else if (_thumb.Bounds.Contains(e.Location))
            {
                _dragOffset = e.Y - _thumb.Top;
            }
            else if (_track.Contains(e.Location))
            {
                Value += e.Y < _thumb.Top ? -Math.Max(1, LargeChange) : Math.Max(1, LargeChange);
            }
        }

        internal override void OnMouseMove(MouseEventArgs e)
        {
            int room = _track.Height - ThumbLength;
            if (_dragOffset >= 0 && room > 0)
            {
                Value = (int)((long)(e.Y - _dragOffset - _track.Y) * _maximum / room);
            }
        }

        internal override void OnMouseUp(MouseEventArgs e)
        {
            _dragOffset = -1;
        }
    }

    /// <summary>An arrow or the thumb of a <see cref="ScrollBarElement"/>.</summary>
    internal class ScrollBarPart : Element
    {
        internal enum Kind
        {
            Up,
            Thumb,
            Down,
        }

        private readonly Kind _kind;

        internal ScrollBarPart(Kind kind)
        {
            _kind = kind;
            HitTestable = false;
        }

        internal override Size MeasureContent(Graphics g, int availableWidth, Style renderStyle)
        {
            return Size.Empty;
        }

        internal override void OnPaintContent(Graphics g, Rectangle content, Style renderStyle)
        {
            if (_kind == Kind.Thumb)
            {
                if (renderStyle.BackColor.IsEmpty)
                {
                    using (var brush = new SolidBrush(SystemColors.ControlDark))
                    {
                        g.FillRectangle(brush, Rectangle.Inflate(content, -2, 0));
                    }
                }
                return;
            }
            int size = Math.Max(2, Math.Min(content.Width, content.Height) / 4);
            int cx = content.X + content.Width / 2;
            int cy = content.Y + content.Height / 2;
            Point[] triangle = _kind == Kind.Up
                ? new[] { new Point(cx - size, cy + size / 2), new Point(cx + size, cy + size / 2), new Point(cx, cy - size / 2 - 1) }
                : new[] { new Point(cx - size, cy - size / 2), new Point(cx + size, cy - size / 2), new Point(cx, cy + size / 2 + 1) };
            bool enabled = Parent is ScrollBarElement bar && bar.Maximum > 0;
            using (var brush = new SolidBrush(enabled ? renderStyle.ForeColor : SystemColors.GrayText))
            {
                g.FillPolygon(brush, triangle);
            }
        }
    }
}
