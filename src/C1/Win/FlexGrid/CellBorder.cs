/*
 * Exposes a cell style's "Border" attribute as editable properties and keeps the two in step. The
 * constructor reads the attribute once through LoadFromAttribute, which maps the stored painter
 * type back to a style kind and recovers colours, widths and direction from it. Every property
 * setter that changes a value calls ApplyToAttribute, which builds a whole new painter from all
 * cached fields and stores it on the owning style, so the painter is replaced rather than edited.
 * The nested DottedBorder and DoubleBorder painters are two of the painter types this round trip
 * produces and reads back.
 */
using C1.Framework; using Style = C1.Win.FlexGrid.Util.Styles.Style;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Collections.Generic;
using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Represents the cell border style and color.
    /// <seealso cref="CellStyle.Border"/>
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CellBorder
    {
        // internal members
        internal Style OwnerStyle;
        /// <summary>
        /// Cached copies of the border settings; ApplyToAttribute builds from all of them at once,
        /// so together they must hold the full state, not just the last property changed.
        /// </summary>
        internal BorderStyleEnum StyleKind;
        internal BorderDirEnum DirectionKind;
        internal Color BorderColor;
        internal Color HorizontalEdgeColor;
        internal Color VerticalEdgeColor;
        internal int WidthValue;
        internal int HorizontalEdgeWidth;
        internal int VerticalEdgeWidth;

        /// <summary>
        /// Fills every cached field from the style's current border painter, so a new instance
        /// starts out describing what the style already draws.
        /// </summary>
        internal CellBorder(Style style)
        {
            OwnerStyle = style;
            LoadFromAttribute();
        }

        [C1DescriptionAttribute("Bdr.Style", "Gets or sets the border style.")]
        [DefaultValue(BorderStyleEnum.Flat)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public BorderStyleEnum Style
        {
            get
            {
                return StyleKind;
            }
            set
            {
                // Assigning the current value does nothing; any real change rebuilds the painter
                // from all fields, so the other properties carry into the new painter too. Every
                // setter below follows the same pattern.
                if (StyleKind != value)
                {
                    StyleKind = value;
                    ApplyToAttribute();
                }
            }
        }

        [C1DescriptionAttribute("Bdr.Direction", "Gets or sets the border direction.")]
        [DefaultValue(BorderDirEnum.Both)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public BorderDirEnum Direction
        {
            get
            {
                return DirectionKind;
            }
            set
            {
                if (DirectionKind != value)
                {
                    DirectionKind = value;
                    ApplyToAttribute();
                }
            }
        }

        [C1DescriptionAttribute("Bdr.Color", "Gets or sets the border color (except for 3D borders).")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color Color
        {
            get
            {
                return BorderColor;
            }
            set
            {
                if (BorderColor != value)
                {
                    BorderColor = value;
                    ApplyToAttribute();
                }
            }
        }

        [C1DescriptionAttribute("Bdr.HorizontalColor", "The horizontal border edges color (except for 3D borders) when Direction property is set to BorderDirEnum.BothDifferent.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color HorizontalColor
        {
            get
            {
                return HorizontalEdgeColor;
            }
            set
            {
                if (HorizontalEdgeColor != value)
                {
                    HorizontalEdgeColor = value;
                    ApplyToAttribute();
                }
            }
        }

        [C1DescriptionAttribute("Bdr.VerticalColor", "The vertical border edges color (except for 3D borders) when Direction property is set to BorderDirEnum.BothDifferent.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color VerticalColor
        {
            get
            {
                return VerticalEdgeColor;
            }
            set
            {
                if (VerticalEdgeColor != value)
                {
                    VerticalEdgeColor = value;
                    ApplyToAttribute();
                }
            }
        }

        [C1DescriptionAttribute("Bdr.Width", "Gets or sets the border width (except for 3D borders).")]
        [DefaultValue(1)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int Width
        {
            get
            {
                return WidthValue;
            }
            set
            {
                if (WidthValue != value)
                {
                    WidthValue = value;
                    ApplyToAttribute();
                }
            }
        }

        [C1DescriptionAttribute("Bdr.HorizontalWidth", "The horizontal border edges width (except for 3D borders)in case when Direction property is set to BorderDirEnum.BothDifferent.")]
        [DefaultValue(1)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int HorizontalWidth
        {
            get
            {
                return HorizontalEdgeWidth;
            }
            set
            {
                if (HorizontalEdgeWidth != value)
                {
                    HorizontalEdgeWidth = value;
                    ApplyToAttribute();
                }
            }
        }

        [C1DescriptionAttribute("Bdr.VerticalWidth", "The vertical border edges width (except for 3D borders) in case when Direction property is set to BorderDirEnum.BothDifferent.")]
        [DefaultValue(1)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int VerticalWidth
        {
            get
            {
                return VerticalEdgeWidth;
            }
            set
            {
                if (VerticalEdgeWidth != value)
                {
                    VerticalEdgeWidth = value;
                    ApplyToAttribute();
                }
            }
        }

        #region Internal
        /// <summary>
        /// Reverses ApplyToAttribute: the first type test that matches the stored painter decides
        /// the style kind, and the painter's margins and flags then decide the direction.
        /// </summary>
        internal void LoadFromAttribute()
        {
            BorderPainter b = (BorderPainter)OwnerStyle.GetAttribute("Border");

            // These defaults remain in place for the spacer and 3D kinds, which carry no colour or
            // width, and Dotted keeps the widths of 1.
            BorderColor = Color.Black;
            WidthValue = HorizontalEdgeWidth = VerticalEdgeWidth = 1;
            HorizontalEdgeColor = VerticalEdgeColor = Color.Black;
            // The pairing of painter types to style kinds here (SunkenBorder to Raised,
            // RaisedBorder to Inset and so on) is the same one ApplyToAttribute uses, so a style
            // survives a load and apply round trip unchanged.
            if (b is SpacerBorder)
                StyleKind = BorderStyleEnum.None;
            else if (b is SunkenBorder)
                StyleKind = BorderStyleEnum.Raised;
            else if (b is RaisedBorder)
                StyleKind = BorderStyleEnum.Inset;
            else if (b is RaisedSunkenBorder)
                StyleKind = BorderStyleEnum.Groove;
            else if (b is SunkenRaisedBorder)
                StyleKind = BorderStyleEnum.Fillet;
            else if (b is DottedBorder)
            {
                StyleKind = BorderStyleEnum.Dotted;
                HorizontalEdgeColor = ((DottedBorder)b).HorizontalEdgeColor;
                VerticalEdgeColor = ((DottedBorder)b).VerticalEdgeColor;
                BorderColor = ((DottedBorder)b).PrimaryColor;
            }
            else if (b is DoubleBorder)
            {
                StyleKind = BorderStyleEnum.Double;
                // From here on b is the inner painter, so the colour and width reads and the
                // direction checks below all use that painter rather than the composite.
                b = ((DoubleBorder)b).SecondBorder;
                BorderColor = (b.Brush as SolidBrush)?.Color ?? Color.Black;
                WidthValue = b.MaxMargin;
                HorizontalEdgeWidth = b.Padding.Bottom;
                VerticalEdgeWidth = b.Padding.Right;
                HorizontalEdgeColor = (b.LightBrush as SolidBrush)?.Color ?? Color.Black;
                VerticalEdgeColor = (b.DarkBrush as SolidBrush)?.Color ?? Color.Black;
            }
            else
            {
                    StyleKind = BorderStyleEnum.Flat;
                BorderColor = ((SolidBrush)b.Brush).Color;
                WidthValue = b.MaxMargin;
                HorizontalEdgeWidth = b.Padding.Bottom;
                VerticalEdgeWidth = b.Padding.Right;
                HorizontalEdgeColor = (b.LightBrush as SolidBrush)?.Color ?? Color.Black;
                VerticalEdgeColor = (b.DarkBrush as SolidBrush)?.Color ?? Color.Black;
            }
            // An alternate-colour flag on the painter is what marks BothDifferent; otherwise the
            // direction starts as Both and may be narrowed by the margins below.
            DirectionKind = (b.AlternateColors) ? BorderDirEnum.BothDifferent : BorderDirEnum.Both;

            // fix direction
            Margins m = b.GetMargins();
            // A painter with only a right margin draws only vertical edges, and one with only a
            // bottom margin only horizontal ones; for example right 2 and bottom 0 give Vertical.
            // Both zero or both positive leave the direction as set above.
            if (m.Right > 0 && m.Bottom == 0)
                DirectionKind = BorderDirEnum.Vertical;
            if (m.Right == 0 && m.Bottom > 0)
                DirectionKind = BorderDirEnum.Horizontal;
            // Once the margins have narrowed the direction, a leftover alternate-colour flag is
            // cleared on the painter itself so it agrees with the loaded direction.
            if (b.AlternateColors && DirectionKind != BorderDirEnum.BothDifferent)
                b.AlternateColors = false;
        }

        /// <summary>
        /// Builds a new painter from the cached fields and replaces the style's "Border" attribute
        /// with it; every setter calls this after changing a field.
        /// </summary>
        internal void ApplyToAttribute()
        {
            // set up directional flags
            bool multiw = DirectionKind == BorderDirEnum.BothDifferent;
            // hcoef and vcoef are the widths of the horizontal (bottom) and vertical (right)
            // edges: zero for an edge the direction leaves out, the per-edge width under
            // BothDifferent, otherwise Width. For example Horizontal with Width 2 gives hcoef 2
            // and vcoef 0; BothDifferent with HorizontalWidth 3 and VerticalWidth 1 gives 3 and 1.
            int hcoef = (DirectionKind == BorderDirEnum.Vertical) ? 0 : ((multiw) ? HorizontalEdgeWidth : WidthValue);
            int vcoef = (DirectionKind == BorderDirEnum.Horizontal) ? 0 : ((multiw) ? VerticalEdgeWidth : WidthValue);
            // hdir and vdir are 0 or 1 on/off flags for the same two edges, used by the painter
            // kinds that take no width.
            int hdir = (DirectionKind == BorderDirEnum.Vertical) ? 0 : 1;
            int vdir = (DirectionKind == BorderDirEnum.Horizontal) ? 0 : 1;

            BorderPainter b = null;
            switch (StyleKind)
            {
                case BorderStyleEnum.None:
                    b = new SpacerBorder();
                    break;
                case BorderStyleEnum.Flat:
                    b = new BorderPainter(BorderColor, HorizontalEdgeColor, VerticalEdgeColor, 0, vcoef, 0, hcoef, WidthValue);
                    break;
                // The 3D kinds receive only the on/off flags, so Color and the widths have no
                // effect on them.
                case BorderStyleEnum.Raised:
                    b = new SunkenBorder(hdir, vdir);
                    break;
                case BorderStyleEnum.Inset:
                    b = new RaisedBorder(hdir, vdir);
                    break;
                case BorderStyleEnum.Groove:
                    b = new RaisedSunkenBorder(hdir, vdir);
                    break;
                case BorderStyleEnum.Fillet:
                    b = new SunkenRaisedBorder(hdir, vdir);
                    break;
                case BorderStyleEnum.Double:
                    // Double receives the edge widths, Width and the BothDifferent flag, so all
                    // width settings reach it.
                    b = new DoubleBorder(BorderColor, HorizontalEdgeColor, VerticalEdgeColor, hcoef, vcoef, WidthValue, multiw);
                    break;
                case BorderStyleEnum.Dotted:
                    // Dotted receives on/off flags in place of edge widths, so which of its edges
                    // are drawn depends only on Direction, while Width goes into its MaxMargin.
                    b = new DottedBorder(BorderColor, HorizontalEdgeColor, VerticalEdgeColor, hdir, vdir, WidthValue);
                    break;
            }
            // The flag is set after construction on every kind, so BothDifferent also puts the 3D
            // and spacer painters into alternate-colour mode, and LoadFromAttribute reads this
            // flag back as the direction.
            b.AlternateColors = multiw;

            OwnerStyle.SetAttribute("Border", b, true);
        }
        #endregion

        #region helper classes
        /// <summary>
        /// Painter that draws the bottom and right edges as dotted lines, with a separate pen for
        /// each edge when AlternateColors is set.
        /// </summary>
        internal class DottedBorder : PenBorder
        {
            private bool m_disposed;
            internal Color PrimaryColor, HorizontalEdgeColor, VerticalEdgeColor;
            // the pen of the horizontal edges
            internal Pen HorizontalEdgePen;

            /// <summary>
            /// Single-colour form: all three colours are the same, the widths go into Padding
            /// (right for vertical, bottom for horizontal) and MaxMargin is the larger of the two;
            /// the per-edge pens are not created here.
            /// </summary>
            public DottedBorder(Color color, int horz, int vert)
            {
                PrimaryColor = HorizontalEdgeColor = VerticalEdgeColor = color;
                OutlinePen = new Pen(color) { DashStyle = DashStyle.Dot };
                Padding = new Margins(0, vert, 0, horz);
                MaxMargin = Math.Max(Padding.Right, Padding.Bottom);
            }

            /// <summary>
            /// Three-colour form used by ApplyToAttribute: horizontal edges get HorizontalEdgePen
            /// and vertical edges reuse DarkPen, both dotted at OutlinePen's width, and MaxMargin
            /// comes from width rather than from the padding.
            /// </summary>
            public DottedBorder(Color color, Color horizontal, Color vertical, int horz, int vert, int width)
            {
                PrimaryColor = color;
                OutlinePen = new Pen(color) { DashStyle = DashStyle.Dot };
                HorizontalEdgeColor = horizontal;
                HorizontalEdgePen = new Pen(horizontal, OutlinePen.Width) { DashStyle = DashStyle.Dot };
                VerticalEdgeColor = vertical;
                DarkPen = new Pen(vertical, OutlinePen.Width) { DashStyle = DashStyle.Dot };
                Padding = new Margins(0, vert, 0, horz);
                MaxMargin = width;
            }

            /// <summary>
            /// Draws only the edges whose padding is positive, each along the last pixel row or
            /// column inside rb.
            /// </summary>
            public override void DrawBorder(Graphics g, Rectangle rb, bool applyBeginning, bool applyEnding, bool isTopLeftCornerCell = false, DrawColorMode drawColorMode = DrawColorMode.Color)
            {
                List<Point> p = null;
                bool horiz = false, vert = false;
                if (Padding.Bottom > 0)
                { // horiz
                    // The bottom edge runs from one pixel left of rb to its bottom-right pixel;
                    // for rb at (10,20) sized 30x15 that is (9,34) to (39,34), and the right edge
                    // then goes up to (39,19).
                    p = new List<Point>() { new Point(rb.X - 1, rb.Bottom - 1), new Point(rb.Right - 1, rb.Bottom - 1) };
                    horiz = true;
                }

                if (Padding.Right > 0)
                { // vert
                    // When the bottom edge exists the right edge continues from its end point,
                    // giving one three-point polyline; otherwise the right edge alone starts at
                    // the bottom-right corner.
                    if (p != null)
                        p.Add(new Point(rb.Right - 1, rb.Y - 1));
                    else 
                        p = new List<Point>() { new Point(rb.Right - 1, rb.Bottom - 1), new Point(rb.Right - 1, rb.Y - 1) };
                    vert = true;
                }

                // Without alternate colours the whole polyline is drawn in one call with the
                // outline pen; the grayscale pen is a temporary and is disposed right after use.
                if (AlternateColors == false)
                {
                    if (drawColorMode == DrawColorMode.Grayscale)
                    {
                        using (Pen pen = ImagePainter.ToGrayscalePen(OutlinePen))
                        {
                            g.DrawLines(pen, p.ToArray());
                        }
                    }
                    else
                    {
                        g.DrawLines(OutlinePen, p.ToArray());
                    }
                    return;
                }

                // With alternate colours each edge is drawn as its own segment so it can take its
                // own pen, and which pen goes to which edge flips with applyEnding.
                if (drawColorMode == DrawColorMode.Grayscale)
                {
                    using (Pen penH = ImagePainter.ToGrayscalePen(HorizontalEdgePen), penV = ImagePainter.ToGrayscalePen(DarkPen))
                    {
                        if (horiz && vert)
                        {
                            g.DrawLine(applyEnding ? penH : penV, p[1], p[2]);
                            g.DrawLine(applyEnding ? penV : penH, p[0], p[1]);
                        }
                        else if (vert)
                        {
                            g.DrawLine(applyEnding ? penH : penV, p[0], p[1]);
                        }
                        else if (horiz)
                        {
                            g.DrawLine(applyEnding ? penV : penH, p[0], p[1]);
                        }
                        return;
                    }
                }

                // Same selection as the grayscale branch: when applyEnding is true the vertical
                // segment takes HorizontalEdgePen and the horizontal segment takes DarkPen, and
                // the reverse when it is false.
                if (horiz && vert)
                {
                    g.DrawLine(applyEnding ? HorizontalEdgePen : DarkPen, p[1], p[2]);
                    g.DrawLine(applyEnding ? DarkPen : HorizontalEdgePen, p[0], p[1]);
                }
                else if (vert)
                {
                    g.DrawLine(applyEnding ? HorizontalEdgePen : DarkPen, p[0], p[1]);
                }
                else if (horiz)
                {
                    g.DrawLine(applyEnding ? DarkPen : HorizontalEdgePen, p[0], p[1]);
                }
            }

            /// <summary>
            /// m_disposed makes repeated calls do nothing; the outline pen is released only on an
            /// explicit dispose, and the base class then runs its own disposal.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (m_disposed)
                    return;
                if (disposing && OutlinePen != null)
                    OutlinePen.Dispose();
                m_disposed = true;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Composite of a leading spacer and a painted border, built for the Double style;
        /// LoadFromAttribute reads colours and widths back from its SecondBorder.
        /// </summary>
        internal class DoubleBorder : CompositeBorder
        {
            public DoubleBorder(Color color, int horz, int vert, bool bidirectional = false)
            {
                // expandHorz and expandVert are 1 for an edge with positive width and 0 otherwise,
                // so the spacer only adds room on edges that are drawn; horz 2 and vert 0 give 1
                // and 0.
                int expandHorz = (horz > 0) ? 1 : 0,
                    expandVert = (vert > 0) ? 1 : 0;
                FirstBorder = new SpacerBorder(0, expandVert, 0, expandHorz);
                AppendBorder(new BorderPainter(color, vert, vert, horz, horz) { AlternateColors = bidirectional });
            }

            public DoubleBorder(Color color, Color horizontal, Color vertical, int horz, int vert, int width, bool bidirectional = false)
            {
                int expandHorz = (horz > 0) ? 1 : 0,
                    expandVert = (vert > 0) ? 1 : 0;
                FirstBorder = new SpacerBorder(0, expandVert, 0, expandHorz);
                AppendBorder(new BorderPainter(color, horizontal, vertical, vert, vert, horz, horz, width) { AlternateColors = bidirectional });
            }
        }
        #endregion
    }
}
