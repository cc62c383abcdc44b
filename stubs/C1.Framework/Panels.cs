// Stand-in for the maker's element UI library (C1.Framework): the layout panels (a stack, a dock
// panel and a grid of rows and columns).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// Stacks its children one below the other (or side by side when the orientation is horizontal).
    /// </summary>
    public class ColumnPanel : Element
    {
        /// <summary>Gets or sets the stacking direction.</summary>
        public Orientation Orientation { get; set; } = Orientation.Vertical;

        internal override Size MeasureContent(Graphics g, int availableWidth, Style renderStyle)
        {
            int w = 0, h = 0;
            foreach (Element child in Children)
            {
                if (Orientation == Orientation.Vertical)
                {
                    Size s = child.Measure(g, availableWidth);
                    w = Math.Max(w, s.Width);
                    h += s.Height;
                }
                else
                {
                    Size s = child.Measure(g, Math.Max(0, availableWidth - w));
                    w += s.Width;
                    h = Math.Max(h, s.Height);
                }
            }
            return new Size(w, h);
        }

        internal override void ArrangeContent(Graphics g, Rectangle content, Style renderStyle)
        {
            int x = content.X, y = content.Y;
            foreach (Element child in Children)
            {
                if (Orientation == Orientation.Vertical)
                {
                    Size s = child.Measure(g, content.Width);
                    child.Arrange(g, new Rectangle(content.X, y, content.Width, s.Height));
                    y += s.Height;
                }
                else
                {
                    Size s = child.Measure(g, Math.Max(0, content.Right - x));
                    child.Arrange(g, MirrorSlot(new Rectangle(x, content.Y, s.Width, content.Height), content));
                    x += s.Width;
                }
            }
        }
    }

    /// <summary>
    /// Docks its children to its sides in the order they were added; a child docked with
    /// <see cref="DockStyle.Fill"/> takes the room that is left.
    /// </summary>
    public class DockPanel : Element
    {
        private readonly Dictionary<Element, DockStyle> _docks = new Dictionary<Element, DockStyle>();

        /// <summary>Adds a child docked to the given side.</summary>
        public void AddChild(Element child, DockStyle dock)
        {
            Children.Add(child);
            _docks[child] = dock;
            SetDirty();
        }

        internal override void OnChildRemoved(Element child)
        {
            _docks.Remove(child);
        }

        private DockStyle GetDock(Element child)
        {
            DockStyle dock;
            if (!_docks.TryGetValue(child, out dock) || dock == DockStyle.None)
            {
                dock = DockStyle.Fill;
            }
            if (IsRightToLeft && (dock == DockStyle.Left || dock == DockStyle.Right))
            {
                dock = dock == DockStyle.Left ? DockStyle.Right : DockStyle.Left;
            }
            return dock;
        }

        internal override Size MeasureContent(Graphics g, int availableWidth, Style renderStyle)
        {
            int usedW = 0, usedH = 0, w = 0, h = 0;
            foreach (Element child in Children)
            {
                Size s = child.Measure(g, Math.Max(0, availableWidth - usedW));
                switch (GetDock(child))
                {
                    case DockStyle.Left:
                    case DockStyle.Right:
                        h = Math.Max(h, usedH + s.Height);
                        usedW += s.Width;
                        break;
                    case DockStyle.Top:
                    case DockStyle.Bottom:
                        w = Math.Max(w, usedW + s.Width);
                        usedH += s.Height;
                        break;
                    default:
                        w = Math.Max(w, usedW + s.Width);
                        h = Math.Max(h, usedH + s.Height);
                        break;
                }
            }
            return new Size(Math.Max(w, usedW), Math.Max(h, usedH));
        }

        internal override void ArrangeContent(Graphics g, Rectangle content, Style renderStyle)
        {
            Rectangle rest = content;
            foreach (Element child in Children)
            {
                Size s = child.Measure(g, rest.Width);
                Rectangle slot;
                switch (GetDock(child))
                {
                    case DockStyle.Left:
                        slot = new Rectangle(rest.X, rest.Y, Math.Min(s.Width, rest.Width), rest.Height);
                        rest = new Rectangle(slot.Right, rest.Y, rest.Width - slot.Width, rest.Height);
                        break;
                    case DockStyle.Right:
                        slot = new Rectangle(rest.Right - Math.Min(s.Width, rest.Width), rest.Y, Math.Min(s.Width, rest.Width), rest.Height);
                        rest = new Rectangle(rest.X, rest.Y, rest.Width - slot.Width, rest.Height);
                        break;
                    case DockStyle.Top:
                        slot = new Rectangle(rest.X, rest.Y, rest.Width, Math.Min(s.Height, rest.Height));
                        rest = new Rectangle(rest.X, slot.Bottom, rest.Width, rest.Height - slot.Height);
                        break;
                    case DockStyle.Bottom:
                        slot = new Rectangle(rest.X, rest.Bottom - Math.Min(s.Height, rest.Height), rest.Width, Math.Min(s.Height, rest.Height));
                        rest = new Rectangle(rest.X, rest.Y, rest.Width, rest.Height - slot.Height);
                        break;
                    default:
                        slot = rest;
                        break;
                }
                child.Arrange(g, slot);
            }
        }
    }

    /// <summary>
    /// A grid of rows (<see cref="GridRow"/>, its children) and columns of equal width; each cell
    /// holds at most one element, placed in the cell by its alignments.
    /// </summary>
    public class GridPanel : Element
    {
        private readonly ReadOnlyCollection<GridColumn> _columns;

        /// <summary>Initializes a grid with the given numbers of rows and columns.</summary>
        public GridPanel(int rows, int columns)
        {
            var list = new List<GridColumn>();
            for (int c = 0; c < columns; c++)
            {
                list.Add(new GridColumn());
            }
            _columns = list.AsReadOnly();
            for (int r = 0; r < rows; r++)
            {
                Children.Add(new GridRow(columns));
            }
        }

        /// <summary>Gets the columns.</summary>
        public ReadOnlyCollection<GridColumn> Columns => _columns;

        /// <summary>Gets the cell at the given row and column.</summary>
        public GridCell this[int row, int column] => ((GridRow)Children[row]).Cells[column];

        /// <summary>Splits a width into the columns: equal widths, the last one taking the rest.</summary>
        internal static void SplitColumns(int width, int[] lefts, int[] widths)
        {
            int n = lefts.Length;
            int each = n > 0 ? width / n : 0;
            for (int c = 0; c < n; c++)
            {
                lefts[c] = c * each;
                widths[c] = c == n - 1 ? width - c * each : each;
            }
        }

        internal override Size MeasureContent(Graphics g, int availableWidth, Style renderStyle)
        {
            int h = 0;
            foreach (Element row in Children)
            {
                h += row.Measure(g, availableWidth).Height;
            }
            return new Size(availableWidth, h);
        }

        internal override void ArrangeContent(Graphics g, Rectangle content, Style renderStyle)
        {
            int y = content.Y;
            foreach (Element row in Children)
            {
                int h = row.Measure(g, content.Width).Height;
                row.Arrange(g, new Rectangle(content.X, y, content.Width, h));
                y += h;
            }
        }
    }

    /// <summary>A column of a <see cref="GridPanel"/>; the columns share the grid's width equally.</summary>
    public class GridColumn
    {
        internal GridColumn()
        {
        }
    }

    /// <summary>A cell of a <see cref="GridPanel"/>.</summary>
    public class GridCell
    {
        private readonly GridRow _row;
        private readonly int _column;

        internal GridCell(GridRow row, int column)
        {
            _row = row;
            _column = column;
        }

        /// <summary>Gets or sets the element shown in the cell; it becomes a child of the row.</summary>
        public Element Element
        {
            get { return _row.GetCellElement(_column); }
            set { _row.SetCellElement(_column, value); }
        }
    }

    /// <summary>
    /// A row of a <see cref="GridPanel"/>; its children are the elements of its cells, in column order.
    /// </summary>
    public class GridRow : Element
    {
        private readonly Element[] _elements;
        private readonly GridCell[] _cells;

        internal GridRow(int columns)
        {
            _elements = new Element[columns];
            _cells = new GridCell[columns];
            for (int c = 0; c < columns; c++)
            {
                _cells[c] = new GridCell(this, c);
            }
        }

        internal GridCell[] Cells => _cells;

        internal Element GetCellElement(int column)
        {
            return _elements[column];
        }

        internal void SetCellElement(int column, Element element)
        {
            Element old = _elements[column];
            if (old == element)
            {
                return;
            }
            if (old != null)
            {
                Children.Remove(old);
            }
            if (element == null)
            {
                return;
            }
            if (element.Parent == this)
            {
                Children.Remove(element);
            }
            int index = 0;
            for (int c = 0; c < column; c++)
            {
                if (_elements[c] != null)
                {
                    index++;
                }
            }
            Children.Insert(index, element);
            _elements[column] = element;
        }

        internal override void OnChildRemoved(Element child)
        {
            for (int c = 0; c < _elements.Length; c++)
            {
                if (_elements[c] == child)
                {
                    _elements[c] = null;
                }
            }
        }

        internal override Size MeasureContent(Graphics g, int availableWidth, Style renderStyle)
        {
            var lefts = new int[_elements.Length];
            var widths = new int[_elements.Length];
            GridPanel.SplitColumns(availableWidth, lefts, widths);
            int h = 0;
            for (int c = 0; c < _elements.Length; c++)
            {
                if (_elements[c] != null)
                {
                    h = Math.Max(h, _elements[c].Measure(g, widths[c]).Height);
                }
            }
            return new Size(availableWidth, h);
        }

        internal override void ArrangeContent(Graphics g, Rectangle content, Style renderStyle)
        {
            var lefts = new int[_elements.Length];
            var widths = new int[_elements.Length];
            GridPanel.SplitColumns(content.Width, lefts, widths);
            for (int c = 0; c < _elements.Length; c++)
            {
                if (_elements[c] != null)
                {
                    Rectangle slot = new Rectangle(content.X + lefts[c], content.Y, widths[c], content.Height);
                    _elements[c].Arrange(g, MirrorSlot(slot, content));
                }
            }
        }
    }
}
