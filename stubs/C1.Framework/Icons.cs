// Stand-in for the maker's icon library (part of C1.Framework): icons made of path data, of a
// font glyph, or of other icons, the templates that create them, and the named shapes. No art
// ships with this stand-in: each named shape is plain path data drawn from its name.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;

namespace C1.Framework
{
    /// <summary>
    /// An icon: a picture of a given logical (96 DPI) size that a renderer (<see cref="IconRenderer"/>)
    /// draws at the device's DPI.
    /// </summary>
    public abstract class C1Icon
    {
        /// <summary>Initializes an icon with no key.</summary>
        protected C1Icon()
        {
        }

        /// <summary>Initializes an icon with the given key.</summary>
        protected C1Icon(string key)
        {
            Key = key;
        }

        /// <summary>Gets or sets the name that identifies the icon.</summary>
        public string Key { get; set; }

        /// <summary>Gets or sets the size in logical (96 DPI) pixels.</summary>
        public Size Size { get; set; }

        /// <summary>Gets or sets the color of the icon; empty draws it in the renderer's color.</summary>
        public Color Color { get; set; } = Color.Empty;

        /// <summary>Changes the size of the icon, scaling its drawing with it.</summary>
        internal virtual void ScaleTo(Size size)
        {
            Size = size;
        }
    }

    /// <summary>
    /// An icon drawn by filling path data (SVG path syntax: M, L, H, V, C and Z, absolute or
    /// relative); the coordinates are logical pixels of the icon's <see cref="C1Icon.Size"/>.
    /// </summary>
    public class C1PathIcon : C1Icon
    {
        /// <summary>Initializes a path icon with no key.</summary>
        public C1PathIcon()
        {
        }

        /// <summary>Initializes a path icon with the given key.</summary>
        public C1PathIcon(string key) : base(key)
        {
        }

        /// <summary>Gets or sets the path data.</summary>
        public string Data { get; set; }

        /// <summary>Gets or sets whether the edges are anti-aliased.</summary>
        public bool AllowSmoothing { get; set; } = true;

        /// <summary>
        /// Gets the size the path data was made for, when the icon has been scaled to another size;
        /// empty while the data is in the icon's own size.
        /// </summary>
        internal Size ViewBox { get; private set; }

        internal override void ScaleTo(Size size)
        {
            if (ViewBox.IsEmpty)
            {
                ViewBox = Size;
            }
            base.ScaleTo(size);
        }
    }

    /// <summary>An icon that shows a text (usually one glyph of a symbol font) in the renderer's font.</summary>
    public class C1FontIcon : C1Icon
    {
        /// <summary>Gets or sets the text shown.</summary>
        public string Text { get; set; }
    }

    /// <summary>An icon made of other icons, drawn one over the other from the top-left corner, in list order.</summary>
    public class C1CompositeIcon : C1Icon
    {
        /// <summary>Initializes an empty composite icon.</summary>
        public C1CompositeIcon()
        {
        }

        /// <summary>Gets the icons, the first drawn first.</summary>
        public Collection<C1Icon> Icons { get; } = new Collection<C1Icon>();

        internal override void ScaleTo(Size size)
        {
            if (Size.Width > 0 && Size.Height > 0)
            {
                foreach (C1Icon icon in Icons)
                {
                    icon.ScaleTo(new Size(icon.Size.Width * size.Width / Size.Width, icon.Size.Height * size.Height / Size.Height));
                }
            }
            base.ScaleTo(size);
        }
    }

    /// <summary>
    /// Creates icons of one kind on demand, and holds the path data of the named shapes.
    /// </summary>
    public class C1IconTemplate
    {
        private readonly Func<C1Icon> _factory;

        /// <summary>Initializes a template that creates its icons with <paramref name="factory"/>.</summary>
        public C1IconTemplate(Func<C1Icon> factory)
        {
            _factory = factory;
        }

        /// <summary>Creates an icon.</summary>
        public C1Icon CreateIcon()
        {
            return _factory();
        }

        /// <summary>Creates an icon of the given size, its drawing scaled to it.</summary>
        public C1Icon CreateIcon(Size size)
        {
            C1Icon icon = _factory();
            if (!size.IsEmpty && icon.Size != size)
            {
                icon.ScaleTo(size);
            }
            return icon;
        }

        #region named shapes

        /// <summary>An upward triangle, 9 x 5.</summary>
        public static C1IconTemplate TriangleNorth { get; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_TriangleNorth") { Data = "M0,5 L4.5,0 L9,5 Z", Size = new Size(9, 5) });

        /// <summary>A downward triangle, 9 x 5.</summary>
        public static C1IconTemplate TriangleSouth { get; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_TriangleSouth") { Data = "M0,0 H9 L4.5,5 Z", Size = new Size(9, 5) });

        private const string Box13 = "M0,0 H13 V13 H0 Z M1,1 V12 H12 V1 Z ";
        private const string Box9 = "M0,0 H9 V9 H0 Z M1,1 V8 H8 V1 Z ";

        /// <summary>A checked check box, 13 x 13: a frame with a check mark.</summary>
        public static readonly string Checked = Box13 + "M2.5,6 L5,8.5 L10.5,3 V5.5 L5,11 L2.5,8.5 Z";

        /// <summary>An unchecked check box, 13 x 13: an empty frame.</summary>
        public static readonly string Unchecked = Box13.TrimEnd();

        /// <summary>An indeterminate check box, 13 x 13: a frame with a filled square.</summary>
        public static readonly string Grayed = Box13 + "M3,3 H10 V10 H3 Z";

        /// <summary>A collapsed tree node, 9 x 9: a box with a plus.</summary>
        public static readonly string Collapsed = Box9 + "M2,4 H4 V2 H5 V4 H7 V5 H5 V7 H4 V5 H2 Z";

        /// <summary>An expanded tree node, 9 x 9: a box with a minus.</summary>
        public static readonly string Expanded = Box9 + "M2,4 H7 V5 H2 Z";

        /// <summary>The current-row cursor, 10 x 9: a triangle pointing right.</summary>
        public static readonly string DBCursor = "M3,0 L8,4.5 L3,9 Z";

        /// <summary>The new-row mark, 11 x 9: a plus.</summary>
        public static readonly string DBAdd = "M4.5,0.5 H6.5 V3.5 H9.5 V5.5 H6.5 V8.5 H4.5 V5.5 H1.5 V3.5 H4.5 Z";

        /// <summary>The disc of the error mark, 12 x 12.</summary>
        public static readonly string ErrorInfoCircle = Circle(6, 6, 6);

        /// <summary>The exclamation sign of the error mark, 12 x 11.</summary>
        public static readonly string ErrorInfoMark = "M5,2 H7 V7 H5 Z M5,8 H7 V10 H5 Z";

        /// <summary>The filter button of a column, 19 x 13: a funnel outline and a drop-down arrow.</summary>
        public static readonly string FilterEditor = "M1,2 H12 L8,6 V12 L5,10 V6 Z M3,3 L6,6 V9.5 L7,10.2 V6 L10,3 Z M14,6 H19 L16.5,8.5 Z";

        /// <summary>The filter button of a filtered column, 19 x 13: a filled funnel and a drop-down arrow.</summary>
        public static readonly string FilteredColumn = "M1,2 H12 L8,6 V12 L5,10 V6 Z M14,6 H19 L16.5,8.5 Z";

        /// <summary>The expression editor button, 19 x 12: a sum sign and a drop-down arrow.</summary>
        public static readonly string ExpressionEditor = "M2,1 H10 V3 H5.5 L8,6 L5.5,9 H10 V11 H2 V9.8 L5.2,6 L2,2.2 Z M13,5 H18 L15.5,7.5 Z";

        /// <summary>A collapsed row detail, 9 x 9: a triangle pointing right.</summary>
        public static readonly string DetailCollapsed = "M2,0 L7,4.5 L2,9 Z";

        /// <summary>An expanded row detail, 9 x 9: a triangle pointing down.</summary>
        public static readonly string DetailExpanded = "M0,2 H9 L4.5,7 Z";

        /// <summary>The pin button, 17 x 14: a pin lying on its side.</summary>
        public static readonly string Pin = "M1,6.5 H6 V3 H11 V1 H13 V13 H11 V11 H6 V7.5 H1 Z";

        /// <summary>The unpin button, 17 x 15: a pin standing upright.</summary>
        public static readonly string Unpin = "M3,1 H14 V3 H12 V9 H9 V15 H8 V9 H5 V3 H3 Z";

        /// <summary>The column picker button, 24 x 16: a table of three columns and a drop-down arrow.</summary>
        public static readonly string ColumnPickerToolIcon = "M1,2 H16 V14 H1 Z M2,3 V13 H6 V3 Z M7,3 V13 H10 V3 Z M11,3 V13 H15 V3 Z M18,7 H23 L20.5,9.5 Z";

        /// <summary>The search sign of the column picker, 16 x 16: a magnifying glass.</summary>
        public static readonly string ColumnPickerSearchIcon = Circle(6.5, 6.5, 5) + " " + Circle(6.5, 6.5, 3.5) + " M9.33,10.75 L10.75,9.33 L15.2,13.8 L13.8,15.2 Z";

        /// <summary>The clear sign of the column picker search box, 16 x 16: a cross.</summary>
        public static readonly string ColumnPickerClearIcon = "M3,4.4 L4.4,3 L8,6.6 L11.6,3 L13,4.4 L9.4,8 L13,11.6 L11.6,13 L8,9.4 L4.4,13 L3,11.6 L6.6,8 Z";

        /// <summary>Returns the path data of a circle made of four cubic curves.</summary>
        internal static string Circle(double cx, double cy, double r)
        {
            double k = r * 0.5523;
            return string.Format(CultureInfo.InvariantCulture,
                "M{0},{1} C{2},{1} {3},{4} {3},{5} C{3},{6} {2},{7} {0},{7} C{8},{7} {9},{6} {9},{5} C{9},{4} {8},{1} {0},{1} Z",
                cx, cy - r, cx + k, cx + r, cy - k, cy, cy + k, cy + r, cx - k, cx - r);
        }

        #endregion
    }

    /// <summary>
    /// The glyphs that look different in the Office 365 icon style: flat chevrons for the sort
    /// and tree glyphs. The other glyphs fall back to the default ones.
    /// </summary>
    public static class Office365IconTemplate
    {
        /// <summary>Ascending sort: an upward chevron, 9 x 5.</summary>
        public static C1IconTemplate Ascending { get; } = new C1IconTemplate(() => new C1PathIcon("Office365IconTemplate_Ascending") { Data = "M0,4 L4.5,0 L9,4 L8,5 L4.5,1.8 L1,5 Z", Size = new Size(9, 5) });

        /// <summary>Descending sort: a downward chevron, 9 x 5.</summary>
        public static C1IconTemplate Descending { get; } = new C1IconTemplate(() => new C1PathIcon("Office365IconTemplate_Descending") { Data = "M0,1 L1,0 L4.5,3.2 L8,0 L9,1 L4.5,5 Z", Size = new Size(9, 5) });

        /// <summary>Collapsed tree node: a chevron pointing right, 9 x 9.</summary>
        public static C1IconTemplate Collapsed { get; } = new C1IconTemplate(() => new C1PathIcon("Office365IconTemplate_Collapsed") { Data = "M2,1 L3,0 L7.5,4.5 L3,9 L2,8 L5.5,4.5 Z", Size = new Size(9, 9) });

        /// <summary>Expanded tree node: a chevron pointing down, 9 x 9.</summary>
        public static C1IconTemplate Expanded { get; } = new C1IconTemplate(() => new C1PathIcon("Office365IconTemplate_Expanded") { Data = "M0,3 L1,2 L4.5,5.5 L8,2 L9,3 L4.5,7.5 Z", Size = new Size(9, 9) });
    }
}
