/*
 * Paints rectangular borders either as filled strips along each side or as a pen outline. Each
 * painter keeps a Margins value with the thickness of each side, which sizes the border and gives
 * the inner rectangle left for content. Painters nest: a composite draws its first child over the
 * whole rectangle, then its second child inside the first child's inner rectangle, and reports the
 * summed margins. Bevelled and multi-line borders are built this way from plain strips and blank
 * spacers. Ownership flags decide which brushes, pens and child painters are disposed with a
 * painter.
 */
using C1.Win.FlexGrid;
using C1.Win.FlexGrid.Util;
using C1.Win.FlexGrid.Util.Styles;
using System;
using System.Drawing;
using System.Drawing.Printing;

/// <summary>
/// Fills each side with a brush, using Padding as that side's thickness; with AlternateColors, top
/// and bottom use LightBrush and left and right use DarkBrush when those are set.
/// </summary>
internal class BorderPainter : IDisposable
{
    private bool _disposed = false;
    /// <summary>
    /// Set to the larger of the right and bottom thickness by the plain constructors, and replaced
    /// by cornerWidth in the constructors that take corner colors.
    /// </summary>
    internal int MaxMargin;
    internal Brush Brush;
    internal Brush LightBrush;
    internal Brush DarkBrush;
    /// <summary>
    /// True only for the Color constructors and those chained to them; a brush passed in by the
    /// caller is never disposed here.
    /// </summary>
    private bool _ownBrushes;
    private bool _alternateColors;

    /// <summary>
    /// Margins takes left, right, top, bottom in that order; the parameterless constructor leaves
    /// every side at zero.
    /// </summary>
    internal Margins Padding = new Margins(0, 0, 0, 0);

    internal BorderPainter()
    {
    }
    internal BorderPainter(Brush background, int width)
    {
        Brush = background;
        Padding = new Margins(width, width, width, width);
        MaxMargin = Math.Max(Padding.Right, Padding.Bottom);
    }
    internal BorderPainter(Brush background, int left, int right, int top, int bottom)
    {
        Brush = background;
        Padding = new Margins(left, right, top, bottom);
        MaxMargin = Math.Max(Padding.Right, Padding.Bottom);
    }
    internal BorderPainter(Color color, int width)
    {
        Brush = new SolidBrush(color);
        _ownBrushes = true;
        Padding = new Margins(width, width, width, width);
        MaxMargin = Math.Max(Padding.Right, Padding.Bottom);
    }
    internal BorderPainter(Color color, int left, int right, int top, int bottom)
    {
        Brush = new SolidBrush(color);
        _ownBrushes = true;
        Padding = new Margins(left, right, top, bottom);
        MaxMargin = Math.Max(Padding.Right, Padding.Bottom);
    }
    /// <summary>
    /// Chains to the Color constructor, so _ownBrushes is true and the corner brushes are disposed
    /// along with the main brush.
    /// </summary>
    internal BorderPainter(Color color, Color cornerLight, Color cornerDark, int width, int cornerWidth) : this(color, width)
    {
        LightBrush = new SolidBrush(cornerLight);
        DarkBrush = new SolidBrush(cornerDark);
        MaxMargin = cornerWidth;
    }
    internal BorderPainter(Color color, Color cornerLight, Color cornerDark, int left, int right, int top, int bottom, int cornerWidth) : this(color, left, right, top, bottom)
    {
        LightBrush = new SolidBrush(cornerLight);
        DarkBrush = new SolidBrush(cornerDark);
        MaxMargin = cornerWidth;
    }

    ~BorderPainter()
    {
        Dispose(false);
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
            return;
        if (disposing && _ownBrushes)
        {
            Brush?.Dispose();
            LightBrush?.Dispose();
            DarkBrush?.Dispose();
        }
        _disposed = true;
    }

    internal virtual Rectangle GetInnerRect(Rectangle r, bool rtl)
    {
        return StyleContext.InnerRect(r, Padding, rtl);
    }

    public virtual Margins GetMargins()
    {
        return (Margins)Padding.Clone();
    }

    /// <summary>
    /// Nothing is drawn without a brush or for an empty rectangle; this is how SpacerBorder, whose
    /// Brush stays null, takes up space without painting.
    /// </summary>
    public virtual void DrawBorder(Graphics g, Rectangle rect, bool rtl, bool flipSides, bool onlyShowSides = false, DrawColorMode drawColorMode = DrawColorMode.Color)
    {
        var w = rect.Width;
        var h = rect.Height;
        if (Brush == null || w <= 0 || h <= 0)
            return;

        // Each thickness is clamped to the rectangle. E.g. a 10x4 rect with padding left 2, right
        // 3, top 5, bottom 1 gives lw 2, rw 3, th 4, bh 1.
        int lw = Math.Min(w, Padding.Left);
        int th = Math.Min(h, Padding.Top);
        int rw = Math.Min(w, Padding.Right);
        int bh = Math.Min(h, Padding.Bottom);

        // flipSides swaps horizontal and vertical thicknesses: left takes the top value, right the
        // bottom value. The brushes are swapped further down to match.
        if (flipSides)
        {
            int tmp = th;
            th = lw;
            lw = tmp;
            tmp = bh;
            bh = rw;
            rw = tmp;
        }
        // Runs after the flip, so the top strip copies the already swapped bottom value.
        if (onlyShowSides)
            th = bh;

        if (rtl)
        {
            int tmp = lw;
            lw = rw;
            rw = tmp;
        }

        var topBkg = (AlternateColors && LightBrush != null) ? LightBrush : Brush;
        var lrBkg = (AlternateColors && DarkBrush != null) ? DarkBrush : Brush;
        if (flipSides)
        {
            var tmp = topBkg;
            topBkg = lrBkg;
            lrBkg = tmp;
        }
        // Only the local references are replaced. The converted brushes are disposed once the
        // fills are done, and the painter's own brushes stay unchanged.
        if(drawColorMode == DrawColorMode.Grayscale)
        {
            topBkg = ImagePainter.ToGrayscale(topBkg);
            lrBkg = ImagePainter.ToGrayscale(lrBkg);
        }
        // Strips overlap at the corners and the later fill wins: top-left gets the top brush,
        // top-right the right brush, both bottom corners the bottom brush. In the 10x4 example the
        // right strip starts at X+7 and the bottom strip at Y+3.
        if (lw > 0)
            g.FillRectangle(lrBkg, rect.X, rect.Y, lw, h);
        if (th > 0)
            g.FillRectangle(topBkg, rect.X, rect.Y, w, th);
        if (rw > 0)
            g.FillRectangle(lrBkg, rect.X + w - rw, rect.Y, rw, h);
        if (bh > 0)
            g.FillRectangle(topBkg, rect.X, rect.Y + h - bh, w, bh);

        if (drawColorMode == DrawColorMode.Grayscale)
        {
            topBkg.Dispose();
            lrBkg.Dispose();
        }
    }

    internal bool AlternateColors 
    {
        get => _alternateColors;
        set => _alternateColors = value;
    }
}
/// <summary>
/// Adds padding only: Brush stays null, so the inherited DrawBorder returns at once and leaves a
/// gap between neighbouring layers.
/// </summary>
internal class SpacerBorder : BorderPainter
{
    internal SpacerBorder()
    {
    }
    internal SpacerBorder(int width)
    {
        Padding = new Margins(width, width, width, width);
    }
    internal SpacerBorder(int left, int right, int top, int bottom)
    {
        Padding = new Margins(left, right, top, bottom);
    }
}
/// <summary>
/// Its own Padding stays zero. Margins, the inner rectangle and drawing all come from the two
/// children, so both must be set before any of these is called; neither is checked for null.
/// </summary>
internal class CompositeBorder : BorderPainter
{
    private bool _disposed = false;
    internal BorderPainter FirstBorder;
    private bool _firstOwned;
    internal BorderPainter SecondBorder;
    private bool _secondOwned;

    protected CompositeBorder()
    {
    }
    internal CompositeBorder(BorderPainter first, BorderPainter second)
    {
        FirstBorder = first;
        SecondBorder = second;
    }
    protected override void Dispose(bool disposing)
    {
        if (_disposed)
            return;
        if (disposing)
        {
            if (FirstBorder != null && _firstOwned)
                FirstBorder.Dispose();
            if (SecondBorder != null && _secondOwned)
                SecondBorder.Dispose();
        }
        _disposed = true;
        base.Dispose(disposing);
    }
    protected bool FirstOwned
    {
        get { return _firstOwned; }
        set { _firstOwned = value; }
    }
    protected bool SecondOwned
    {
        get { return _secondOwned; }
        set { _secondOwned = value; }
    }
    /// <summary>
    /// An empty slot takes the border as is, not owned. Otherwise the border and the current first
    /// child are wrapped in a new composite, with the border outermost. That wrapper is owned here
    /// but owns neither painter it holds.
    /// </summary>
    internal void PrependBorder(BorderPainter border)
    {
        if (FirstBorder == null)
        {
            FirstBorder = border;
            _firstOwned = false;
        }
        else
        {
            FirstBorder = new CompositeBorder(border, FirstBorder);
            _firstOwned = true;
        }
    }
    /// <summary>
    /// Mirrors PrependBorder on the inner side, so repeated calls add layers working inwards.
    /// </summary>
    internal void AppendBorder(BorderPainter border)
    {
        if (SecondBorder == null)
        {
            SecondBorder = border;
            _secondOwned = false;
        }
        else
        {
            SecondBorder = new CompositeBorder(SecondBorder, border);
            _secondOwned = true;
        }
    }
    /// <summary>
    /// Sums side by side; e.g. an outer 2 and an inner 1 on every side reports 3 on every side.
    /// </summary>
    public override Margins GetMargins()
    {
        Margins first = FirstBorder.GetMargins();
        Margins second = SecondBorder.GetMargins();
        return new Margins(first.Left + second.Left, first.Right + second.Right, first.Top + second.Top, first.Bottom + second.Bottom);
    }
    /// <summary>
    /// A composite's own padding stays zero: its inner rectangle is the second child's inside the
    /// first child's.
    /// </summary>
    internal override Rectangle GetInnerRect(Rectangle r, bool rtl)
    {
        return SecondBorder.GetInnerRect(FirstBorder.GetInnerRect(r, rtl), rtl);
    }
    /// <summary>
    /// The children are always called with onlyShowSides false. The second child draws inside the
    /// rectangle the first child leaves.
    /// </summary>
    public override void DrawBorder(Graphics g, Rectangle rect, bool rtl, bool flipSides, bool onlyShowSides = false, DrawColorMode drawColorMode = DrawColorMode.Color)
    {
        FirstBorder.DrawBorder(g, rect, rtl, flipSides, false, drawColorMode);
        rect = FirstBorder.GetInnerRect(rect, rtl);
        SecondBorder.DrawBorder(g, rect, rtl, flipSides, false, drawColorMode);
    }
}
/// <summary>
/// Dark strips on the right and bottom come first, then light strips on the left and top are drawn
/// inside them; each is one pixel in this form.
/// </summary>
internal class SunkenBorder : CompositeBorder
{
    internal SunkenBorder()
    {
        FirstBorder = new BorderPainter(SystemColors.ControlDark, 0, 1, 0, 1);
        FirstOwned = true;
        SecondBorder = new BorderPainter(SystemColors.ControlLightLight, 1, 0, 1, 0);
        SecondOwned = true;
    }
    /// <summary>
    /// contentWidth sets the right and left strips and width the bottom and top ones.
    /// </summary>
    internal SunkenBorder(int width, int contentWidth)
    {
        FirstBorder = new BorderPainter(SystemColors.ControlDark, 0, contentWidth, 0, width);
        FirstOwned = true;
        SecondBorder = new BorderPainter(SystemColors.ControlLightLight, contentWidth, 0, width, 0);
        SecondOwned = true;
    }
}
internal class RaisedBorder : CompositeBorder
{
    internal RaisedBorder()
    {
        FirstBorder = new BorderPainter(SystemColors.ControlLightLight, 0, 1, 0, 1);
        FirstOwned = true;
        SecondBorder = new BorderPainter(SystemColors.ControlDark, 1, 0, 1, 0);
        SecondOwned = true;
    }
    internal RaisedBorder(int width, int contentWidth)
    {
        FirstBorder = new BorderPainter(SystemColors.ControlLightLight, 0, contentWidth, 0, width);
        FirstOwned = true;
        SecondBorder = new BorderPainter(SystemColors.ControlDark, contentWidth, 0, width, 0);
        SecondOwned = true;
    }
}
/// <summary>
/// The sunken pair is the outer layer and the raised pair sits inside it.
/// </summary>
internal class SunkenRaisedBorder : CompositeBorder
{
    internal SunkenRaisedBorder()
    {
        FirstBorder = new SunkenBorder();
        FirstOwned = true;
        SecondBorder = new RaisedBorder();
        SecondOwned = true;
    }
    internal SunkenRaisedBorder(int width, int contentWidth)
    {
        FirstBorder = new SunkenBorder(width, contentWidth);
        FirstOwned = true;
        SecondBorder = new RaisedBorder(width, contentWidth);
        SecondOwned = true;
    }
}
internal class RaisedSunkenBorder : CompositeBorder
{
    internal RaisedSunkenBorder()
    {
        FirstBorder = new RaisedBorder();
        FirstOwned = true;
        SecondBorder = new SunkenBorder();
        SecondOwned = true;
    }
    internal RaisedSunkenBorder(int width, int contentWidth)
    {
        FirstBorder = new RaisedBorder(width, contentWidth);
        FirstOwned = true;
        SecondBorder = new SunkenBorder(width, contentWidth);
        SecondOwned = true;
    }
}
internal class MultiLevelBorder : CompositeBorder
{
    protected MultiLevelBorder()
    {
    }

    internal MultiLevelBorder(Color color, int levels, int width)
    {
        SetLevels(color, levels, width, width);
    }
    internal MultiLevelBorder(Color color, int levels, int width, int contentWidth)
    {
        SetLevels(color, levels, width, contentWidth);
    }

    /// <summary>
    /// sizes alternates line and gap thicknesses, starting with a line; {2, 1, 2, 1, 2} gives line,
    /// gap, line, gap, line. After the first value, entries are taken in pairs, so with an even
    /// length the last one is not used.
    /// </summary>
    internal MultiLevelBorder(Color color, int[] sizes)
    {
        if (sizes.Length < 3)
            throw new ArgumentException("BorderMulti needs an array with at least three values.");

        FirstBorder = new BorderPainter(color, sizes[0]);
        FirstOwned = true;
        for (int i = 1; i < sizes.Length - 1; i += 2)
        {
            AppendBorder(new SpacerBorder(sizes[i]));
            AppendBorder(new BorderPainter(color, sizes[i + 1]));
        }
    }

    /// <summary>
    /// Builds an outer line, then levels - 1 gap-and-line pairs. E.g. levels 3, width 2,
    /// contentWidth 1 gives 2,1,2,1,2, which is 8 on each side.
    /// </summary>
    protected void SetLevels(Color color, int levels, int width, int contentWidth)
    {
        if (levels < 2)
            throw new ArgumentException("BorderMulti needs at least two levels");
        FirstBorder = new BorderPainter(color, width);
        FirstOwned = true;
        while (levels > 1)
        {
            AppendBorder(new SpacerBorder(contentWidth));
            AppendBorder(new BorderPainter(color, width));
            --levels;
        }
    }
}
internal class TwoLevelBorder : MultiLevelBorder
{
    internal TwoLevelBorder(Color color, int width)
    {
        SetLevels(color, 2, width, width);
    }
    internal TwoLevelBorder(Color color, int width, int contentWidth)
    {
        SetLevels(color, 2, width, contentWidth);
    }
}
/// <summary>
/// Draws a pen outline instead of filled strips. Padding follows the pen width, so composites leave
/// room for the stroke.
/// </summary>
internal class PenBorder : BorderPainter
{
    internal Pen MainPen;
    private Pen _lightcornerPencil;
    private Pen _darkcornerPencil;

    protected PenBorder()
    {
    }
    /// <summary>
    /// One pen serves as outline, light and dark pen. This class never disposes it.
    /// </summary>
    public PenBorder(Pen pencil)
    {
        OutlinePen = pencil;
        LightPen = pencil;
        DarkPen = pencil;
    }
    /// <summary>
    /// Also resets every side of Padding to the pen width truncated to an integer; a 1.5 pen
    /// reserves 1.
    /// </summary>
    public Pen OutlinePen
    {
        get { return MainPen; }
        set
        {
            MainPen = value;
            int w = (int)MainPen.Width;
            Padding = new Margins(w, w, w, w);
        }
    }
    public Pen LightPen
    {
        get { return _lightcornerPencil; }
        set { _lightcornerPencil = value; }
    }
    public Pen DarkPen
    {
        get { return _darkcornerPencil; }
        set { _darkcornerPencil = value; }
    }
    /// <summary>
    /// Pulls the rectangle in by half the stroke; an odd width also trims one from width and
    /// height. Pen width 3 on (0,0,20,10): inflating by -1 gives (1,1,18,8), then (1,1,17,7).
    /// </summary>
    public override void DrawBorder(Graphics g, Rectangle rect, bool rtl, bool flipSides, bool onlyShowSides = false, DrawColorMode drawColorMode = DrawColorMode.Color)
    {
        bool odd = (Padding.Left % 2) != 0;
        int width = Padding.Left / 2;
        rect.Inflate(-width, -width);
        if (odd)
        {
            --rect.Height;
            --rect.Width;
        }
        if (rect.Width <= 0 || rect.Height <= 0)
            return;

        if (!AlternateColors)
        {
            if (drawColorMode == DrawColorMode.Grayscale)
            {
                using (Pen npen = ImagePainter.ToGrayscalePen(MainPen))
                {
                    g.DrawRectangle(npen, rect);
                }
            }
            else
            {
                g.DrawRectangle(MainPen, rect);
            }
        }
        else
        {
            // Vertical sides use the dark pen and horizontal ones the light pen, swapped by
            // flipSides. The horizontal lines are drawn last, so they cover the corners.
            if (drawColorMode == DrawColorMode.Grayscale)
            {
                using (Pen grayDarkPen = ImagePainter.ToGrayscalePen(_darkcornerPencil))
                using (Pen grayLightPen = ImagePainter.ToGrayscalePen(_lightcornerPencil)) 
                {
                    g.DrawLine(flipSides ? grayLightPen : grayDarkPen, new Point(rect.Left, rect.Top), new Point(rect.Left, rect.Bottom));
                    g.DrawLine(flipSides ? grayLightPen : grayDarkPen, new Point(rect.Right, rect.Top), new Point(rect.Right, rect.Bottom));
                    g.DrawLine(flipSides ? grayDarkPen : grayLightPen, new Point(rect.Left, rect.Top), new Point(rect.Right, rect.Top));
                    g.DrawLine(flipSides ? grayDarkPen : grayLightPen, new Point(rect.Left, rect.Bottom), new Point(rect.Right, rect.Bottom));
                }
            }
            else
            {
                g.DrawLine(flipSides ? _lightcornerPencil : _darkcornerPencil, new Point(rect.Left, rect.Top), new Point(rect.Left, rect.Bottom));
                g.DrawLine(flipSides ? _lightcornerPencil : _darkcornerPencil, new Point(rect.Right, rect.Top), new Point(rect.Right, rect.Bottom));
                g.DrawLine(flipSides ? _darkcornerPencil : _lightcornerPencil, new Point(rect.Left, rect.Top), new Point(rect.Right, rect.Top));
                g.DrawLine(flipSides ? _darkcornerPencil : _lightcornerPencil, new Point(rect.Left, rect.Bottom), new Point(rect.Right, rect.Bottom));
            }
        }
    }
}
/// <summary>
/// Creates its own pen, so unlike PenBorder it disposes MainPen.
/// </summary>
internal class DashedPenBorder : PenBorder
{
    private bool _disposed = false;
    public DashedPenBorder(Color lineCol, float width)
    {
        OutlinePen = new Pen(lineCol, width);
    }
    /// <summary>
    /// GDI+ counts dash pattern entries in multiples of the pen width. Styles not listed keep the
    /// pattern that DashStyle gives.
    /// </summary>
    public DashedPenBorder(Color lineCol, float width, System.Drawing.Drawing2D.DashStyle dashStyle)
    {
        OutlinePen = new Pen(lineCol, width);
        OutlinePen.DashStyle = dashStyle;
        switch (dashStyle)
        {
            case System.Drawing.Drawing2D.DashStyle.Dash:
                OutlinePen.DashPattern = new float[] { 8, 8 };
                break;
            case System.Drawing.Drawing2D.DashStyle.DashDot:
                OutlinePen.DashPattern = new float[] { 8, 8, 1, 8 };
                break;
            case System.Drawing.Drawing2D.DashStyle.DashDotDot:
                OutlinePen.DashPattern = new float[] { 8, 8, 1, 8, 1, 8 };
                break;
            case System.Drawing.Drawing2D.DashStyle.Dot:
                OutlinePen.DashPattern = new float[] { 1, 6 };
                break;
        }
    }
    protected override void Dispose(bool disposing)
    {
        if (_disposed)
            return;
        if (disposing && MainPen != null)
        {
            MainPen.Dispose();
        }
        _disposed = true;
        base.Dispose(disposing);
    }
}
