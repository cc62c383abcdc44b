// Stand-in for the maker's element UI library (C1.Framework): the element, a light-weight visual
// item that an XView hosts in a tree, lays out, paints and routes input to.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using C1.Win.Util;

namespace C1.Framework
{
    /// <summary>
    /// A visual item in the element tree of an <see cref="XView"/>. Its <see cref="Bounds"/> are
    /// relative to its parent's top-left corner. By default it overlays its children in its content
    /// area (inside margins, border and padding) and takes the size they need.
    /// </summary>
    public class Element
    {
        private readonly ElementCollection _children;
        private Rectangle _bounds;
        private bool _fixedWidth;
        private bool _fixedHeight;
        private bool _arranging;
        private bool _dirty = true;
        private Element _parent;
        private XView _host;
        private Style _style;
        private bool _visible = true;
        private bool _enabled = true;
        private bool _rightToLeft;

        /// <summary>Initializes an element with no children.</summary>
        public Element()
        {
            _children = new ElementCollection(this);
            HitTestable = true;
        }

        #region tree

        /// <summary>Gets the child elements.</summary>
        public ElementCollection Children => _children;

        /// <summary>Gets the parent element, or null.</summary>
        public Element Parent => _parent;

        /// <summary>Gets the view that hosts the element tree, or null while the element is not in one.</summary>
        public XView HostControl => _host;

        internal void SetParent(Element parent)
        {
            _parent = parent;
            SetHost(parent?._host);
        }

        internal void SetHost(XView host)
        {
            if (_host == host)
            {
                return;
            }
            XView old = _host;
            _host = host;
            old?.OnElementRemoved(this);
            OnHostChanged(old);
            if (host != null && host.GetDeviceDpi() != 96)
            {
                RescaleConstantsForDpi(96, host.GetDeviceDpi());
            }
            foreach (Element child in _children)
            {
                child.SetHost(host);
            }
        }

        /// <summary>Called after the element has been put into a view or taken out of one.</summary>
        internal virtual void OnHostChanged(XView oldHost)
        {
        }

        /// <summary>Called when a child has been taken out of <see cref="Children"/>.</summary>
        internal virtual void OnChildRemoved(Element child)
        {
        }

        #endregion

        #region appearance and state

        /// <summary>Gets or sets the element's own style, or null to use the defaults.</summary>
        public Style Style
        {
            get { return _style; }
            set
            {
                if (_style == value)
                {
                    return;
                }
                if (_style != null)
                {
                    _style.StyleChanged -= Style_StyleChanged;
                }
                _style = value;
                if (_style != null)
                {
                    _style.StyleChanged += Style_StyleChanged;
                }
                SetDirty();
            }
        }

        private void Style_StyleChanged(object sender, EventArgs e)
        {
            SetDirty();
        }

        /// <summary>
        /// Gets the style the element is drawn with: its own values, with the empty inherited ones
        /// (fore color, font) taken from the parent and in the end from the hosting view.
        /// </summary>
        public Style RenderStyle
        {
            get
            {
                Style parent;
                if (_parent != null)
                {
                    parent = _parent.RenderStyle;
                }
                else
                {
                    parent = new Style();
                    parent.ForeColor = _host != null ? _host.ForeColor : SystemColors.ControlText;
                    parent.Font = _host != null ? _host.Font : Control.DefaultFont;
                }
                return Style.Resolve(_style, parent);
            }
        }

        /// <summary>Gets or sets whether the element is shown and takes room.</summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    (_parent ?? this).SetDirty();
                }
            }
        }

        /// <summary>Gets or sets whether the element reacts to the mouse and keyboard.</summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    Invalidate();
                    EnabledChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Occurs when <see cref="Enabled"/> changes.</summary>
        public event EventHandler EnabledChanged;

        /// <summary>Gets or sets whether the element lays out mirrored, from right to left, with its children.</summary>
        public bool RightToLeft
        {
            get { return _rightToLeft; }
            set
            {
                if (_rightToLeft != value)
                {
                    _rightToLeft = value;
                    SetDirty();
                }
            }
        }

        /// <summary>Gets whether this element or one of its parents lays out from right to left.</summary>
        internal bool IsRightToLeft => _rightToLeft || (_parent != null && _parent.IsRightToLeft);

        /// <summary>Gets or sets whether a mouse hit on the element lands on it (otherwise only on its children).</summary>
        public bool HitTestable { get; set; }

        #endregion

        #region focus

        /// <summary>Gets or sets whether the element can take the keyboard focus.</summary>
        public bool Focusable { get; set; }

        /// <summary>Gets whether the element has the focus in its view.</summary>
        public bool Focused => _host != null && _host.FocusedElement == this;

        /// <summary>Occurs when the element gets the focus.</summary>
        public event EventHandler GotFocus;

        /// <summary>Gives the element the keyboard focus; returns whether it took it.</summary>
        public bool Focus()
        {
            return _host != null && _host.FocusElement(this);
        }

        /// <summary>Raises <see cref="GotFocus"/>.</summary>
        public virtual void OnGotFocus(EventArgs e)
        {
            Invalidate();
            GotFocus?.Invoke(this, e);
        }

        /// <summary>Called when the element loses the focus.</summary>
        public virtual void OnLostFocus(EventArgs e)
        {
            Invalidate();
        }

        #endregion

        #region bounds

        /// <summary>Gets the bounds of the element, relative to the top-left corner of its parent.</summary>
        public Rectangle Bounds => _bounds;

        /// <summary>Gets the distance of the element from the top of its parent.</summary>
        public int Top => _bounds.Y;

        /// <summary>Gets or sets the width; a width that is set is kept by later layouts.</summary>
        public int Width
        {
            get { return _bounds.Width; }
            set
            {
                _fixedWidth = true;
                if (_bounds.Width != value)
                {
                    SetBoundsCore(new Rectangle(_bounds.X, _bounds.Y, value, _bounds.Height));
                    SetDirty();
                }
            }
        }

        /// <summary>Gets or sets the height; a height that is set is kept by later layouts.</summary>
        public int Height
        {
            get { return _bounds.Height; }
            set
            {
                _fixedHeight = true;
                if (_bounds.Height != value)
                {
                    SetBoundsCore(new Rectangle(_bounds.X, _bounds.Y, _bounds.Width, value));
                    SetDirty();
                }
            }
        }

        /// <summary>Occurs when <see cref="Bounds"/> change.</summary>
        public event EventHandler<BoundsChangedEventArgs> BoundsChanged;

        internal void SetBoundsCore(Rectangle bounds)
        {
            if (bounds == _bounds)
            {
                return;
            }
            Rectangle old = _bounds;
            _bounds = bounds;
            if (old.Size != bounds.Size)
            {
                _dirty = true;
            }
            BoundsChanged?.Invoke(this, new BoundsChangedEventArgs(old, bounds));
        }

        /// <summary>
        /// Gets the offset added to the positions of the children when they are drawn and hit; a
        /// scrolling element returns the negated scroll position.
        /// </summary>
        internal virtual Point ChildOffset => Point.Empty;

        /// <summary>Gets the bounds of the element in the client coordinates of its view.</summary>
        internal Rectangle HostBounds
        {
            get
            {
                Point p = _bounds.Location;
                for (Element e = _parent; e != null; e = e._parent)
                {
                    Point o = e.ChildOffset;
                    p.Offset(e._bounds.X + o.X, e._bounds.Y + o.Y);
                }
                return new Rectangle(p, _bounds.Size);
            }
        }

        #endregion

        #region layout

        /// <summary>Gets whether the element needs to be laid out again.</summary>
        public bool IsDirty => _dirty;

        /// <summary>Marks the element and its parents for a new layout, and repaints the view.</summary>
        public void SetDirty()
        {
            for (Element e = this; e != null; e = e._parent)
            {
                e._dirty = true;
            }
            _host?.Invalidate();
        }

        /// <summary>
        /// Lays out the element within its current width: unless its height was set or its parent
        /// is placing it, it takes the height its content needs; then it places its children.
        /// </summary>
        public virtual void Layout(Graphics g)
        {
            if (!_arranging && !_fixedHeight)
            {
                Size size = Measure(g, _bounds.Width);
                SetBoundsCore(new Rectangle(_bounds.X, _bounds.Y, _bounds.Width, size.Height));
            }
            Style rs = RenderStyle;
            ArrangeContent(g, rs.Chrome.Deflate(new Rectangle(Point.Empty, _bounds.Size)), rs);
            _dirty = false;
        }

        /// <summary>
        /// Returns the size the element needs (margins, border and padding included) when it may be
        /// at most <paramref name="availableWidth"/> wide.
        /// </summary>
        internal Size Measure(Graphics g, int availableWidth)
        {
            if (!_visible)
            {
                return Size.Empty;
            }
            Style rs = RenderStyle;
            Thickness chrome = rs.Chrome;
            int width = _fixedWidth ? _bounds.Width : availableWidth;
            Size content = MeasureContent(g, Math.Max(0, width - chrome.Width), rs);
            int w = _fixedWidth ? _bounds.Width : Math.Min(availableWidth, content.Width + chrome.Width);
            int h = _fixedHeight ? _bounds.Height : content.Height + chrome.Height;
            return new Size(Math.Max(0, w), Math.Max(0, h));
        }

        /// <summary>Returns the size of the content, inside margins, border and padding.</summary>
        internal virtual Size MeasureContent(Graphics g, int availableWidth, Style renderStyle)
        {
            Size size = Size.Empty;
            foreach (Element child in _children)
            {
                Size s = child.Measure(g, availableWidth);
                size = new Size(Math.Max(size.Width, s.Width), Math.Max(size.Height, s.Height));
            }
            return size;
        }

        /// <summary>Places the children in the content rectangle (in the element's own coordinates).</summary>
        internal virtual void ArrangeContent(Graphics g, Rectangle content, Style renderStyle)
        {
            foreach (Element child in _children)
            {
                child.Arrange(g, content);
            }
        }

        /// <summary>
        /// Places the element in <paramref name="slot"/> (in its parent's coordinates) by its
        /// alignments, and lays it out.
        /// </summary>
        internal void Arrange(Graphics g, Rectangle slot)
        {
            if (!_visible)
            {
                SetBoundsCore(new Rectangle(slot.Location, Size.Empty));
                _dirty = false;
                return;
            }
            Style rs = RenderStyle;
            Size desired = Measure(g, slot.Width);
            int w = _fixedWidth ? _bounds.Width : rs.HorizontalAlignment == Alignment.Stretch ? slot.Width : Math.Min(desired.Width, slot.Width);
            int h = _fixedHeight ? _bounds.Height : rs.VerticalAlignment == Alignment.Stretch ? slot.Height : Math.Min(desired.Height, slot.Height);
            Alignment ha = rs.HorizontalAlignment;
            if (IsRightToLeft && (ha == Alignment.Near || ha == Alignment.Far || ha == Alignment.Stretch))
            {
                ha = ha == Alignment.Far ? Alignment.Near : Alignment.Far;
            }
            int x = ha == Alignment.Center ? slot.X + (slot.Width - w) / 2 : ha == Alignment.Far ? slot.Right - w : slot.X;
            Alignment va = rs.VerticalAlignment;
            int y = va == Alignment.Center ? slot.Y + (slot.Height - h) / 2 : va == Alignment.Far ? slot.Bottom - h : slot.Y;
            SetBoundsCore(new Rectangle(x, y, w, h));
            _arranging = true;
            try
            {
                Layout(g);
            }
            finally
            {
                _arranging = false;
            }
        }

        /// <summary>
        /// Returns <paramref name="slot"/> mirrored inside <paramref name="content"/> when the element
        /// lays out from right to left.
        /// </summary>
        internal Rectangle MirrorSlot(Rectangle slot, Rectangle content)
        {
            if (!IsRightToLeft)
            {
                return slot;
            }
            return new Rectangle(content.Right - (slot.X - content.X) - slot.Width, slot.Y, slot.Width, slot.Height);
        }

        #endregion

        #region painting

        /// <summary>Repaints the element.</summary>
        public void Invalidate()
        {
            _host?.Invalidate(HostBounds);
        }

        /// <summary>
        /// Paints the element and its children; <paramref name="origin"/> is the client position of
        /// the parent's top-left corner, scroll offset included.
        /// </summary>
        internal void Paint(Graphics g, Point origin)
        {
            if (!_visible || _bounds.Width <= 0 || _bounds.Height <= 0)
            {
                return;
            }
            Rectangle rect = new Rectangle(origin.X + _bounds.X, origin.Y + _bounds.Y, _bounds.Width, _bounds.Height);
            if (!g.IsVisible(rect))
            {
                return;
            }
            GraphicsState state = g.Save();
            g.SetClip(rect, CombineMode.Intersect);
            Style rs = RenderStyle;
            if (!rs.BackColor.IsEmpty)
            {
                using (var brush = new SolidBrush(rs.BackColor))
                {
                    g.FillRectangle(brush, rect);
                }
            }
            PaintBorder(g, rs.Margins.Deflate(rect), rs);
            OnPaintContent(g, rs.Chrome.Deflate(rect), rs);
            Point o = ChildOffset;
            Point childOrigin = new Point(rect.X + o.X, rect.Y + o.Y);
            foreach (Element child in _children)
            {
                child.Paint(g, childOrigin);
            }
            g.Restore(state);
        }

        private static void PaintBorder(Graphics g, Rectangle r, Style rs)
        {
            Thickness b = rs.Border;
            if (b.Width == 0 && b.Height == 0)
            {
                return;
            }
            using (var brush = new SolidBrush(rs.BorderColor.IsEmpty ? SystemColors.ControlDark : rs.BorderColor))
            {
                g.FillRectangle(brush, r.X, r.Y, r.Width, b.Top);
                g.FillRectangle(brush, r.X, r.Bottom - b.Bottom, r.Width, b.Bottom);
                g.FillRectangle(brush, r.X, r.Y, b.Left, r.Height);
                g.FillRectangle(brush, r.Right - b.Right, r.Y, b.Right, r.Height);
            }
        }

        /// <summary>Paints the element's own content (before its children) in the content rectangle.</summary>
        internal virtual void OnPaintContent(Graphics g, Rectangle content, Style renderStyle)
        {
        }

        #endregion

        #region input

        /// <summary>
        /// Returns the deepest visible element at <paramref name="p"/> (in the parent's coordinates,
        /// scroll offset taken off) that is hit-testable, or null.
        /// </summary>
        internal Element HitTest(Point p)
        {
            if (!_visible || !_bounds.Contains(p))
            {
                return null;
            }
            Point o = ChildOffset;
            Point local = new Point(p.X - _bounds.X - o.X, p.Y - _bounds.Y - o.Y);
            for (int i = _children.Count - 1; i >= 0; i--)
            {
                Element hit = _children[i].HitTest(local);
                if (hit != null)
                {
                    return hit;
                }
            }
            return HitTestable ? this : null;
        }

        /// <summary>Gets whether the element takes mouse presses itself (the view sends them to the nearest such element).</summary>
        internal virtual bool HandlesMouse => false;

        /// <summary>Called on a mouse press; the coordinates are relative to the element.</summary>
        internal virtual void OnMouseDown(MouseEventArgs e)
        {
        }

        /// <summary>Called when the mouse moves while the element holds the press.</summary>
        internal virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        /// <summary>Called when the press the element holds is released.</summary>
        internal virtual void OnMouseUp(MouseEventArgs e)
        {
        }

        /// <summary>Called on a key press while the element has the focus; returns whether it used the key.</summary>
        internal virtual bool ProcessKeyDown(KeyEventArgs e)
        {
            return false;
        }

        #endregion

        #region dpi and resources

        /// <summary>
        /// Called when the element comes into a view whose DPI differs from the one its constants
        /// were made for, so that it rescales them.
        /// </summary>
        protected virtual void RescaleConstantsForDpi(int deviceDpiOld, int deviceDpiNew)
        {
        }

        /// <summary>Scales a length in logical (96 DPI) pixels to the device pixels of the hosting view.</summary>
        protected int ScaleToDeviceDPI(int value)
        {
            return _host != null ? _host.LogicalToDeviceUnits(value) : value;
        }

        /// <summary>
        /// Releases the UI resources of the element and its children; it is called when the element
        /// is taken out of its parent or its view drops it.
        /// </summary>
        protected virtual void FinalizeUI()
        {
            foreach (Element child in _children)
            {
                child.FinalizeUI();
            }
        }

        internal void ReleaseUI()
        {
            FinalizeUI();
        }

        #endregion
    }

    /// <summary>
    /// The children of an element. Adding an element sets its parent (taking it from its old one);
    /// removing it clears its parent and releases its UI resources.
    /// </summary>
    public class ElementCollection : Collection<Element>
    {
        private readonly Element _owner;

        internal ElementCollection(Element owner)
        {
            _owner = owner;
        }

        /// <inheritdoc/>
        protected override void InsertItem(int index, Element item)
        {
            if (item.Parent != null)
            {
                item.Parent.Children.Remove(item);
            }
            base.InsertItem(index, item);
            item.SetParent(_owner);
            _owner.SetDirty();
        }

        /// <inheritdoc/>
        protected override void SetItem(int index, Element item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        /// <inheritdoc/>
        protected override void RemoveItem(int index)
        {
            Element item = this[index];
            base.RemoveItem(index);
            Detach(item);
            _owner.SetDirty();
        }

        /// <inheritdoc/>
        protected override void ClearItems()
        {
            var items = new Element[Count];
            CopyTo(items, 0);
            base.ClearItems();
            foreach (Element item in items)
            {
                Detach(item);
            }
            _owner.SetDirty();
        }

        private void Detach(Element item)
        {
            item.SetParent(null);
            _owner.OnChildRemoved(item);
            item.ReleaseUI();
        }
    }
}
