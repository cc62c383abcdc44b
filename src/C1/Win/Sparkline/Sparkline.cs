/*
 * Draws a small line, column or win/loss chart of a series of values into a given rectangle, and
 * keeps the settings and theme colors that control the drawing. SparklineEngine owns the data
 * tracker, the marker flags, the theme provider and one renderer chosen by SparklineType. Its
 * Paint passes the Graphics and bounds to that renderer, which reads the values, minimum and
 * maximum back from the engine's tracker and its colors from CurrentTheme. ColumnRenderer and
 * WinLossRenderer first lay out bars into a BarLayout grouped by marker category and then fill
 * each group in its own color, while LineRenderer maps values to points, joins them and adds
 * diamond markers. Setters and theme changes do no drawing themselves; most of them raise
 * Refreshed so the host can repaint. The localization classes supply designer text, and
 * SparklineTheme stores colors, line weight and bar spacing by name in its base style.
 */
using System;
using C1.Win;
using C1.Win.Themes;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections.Generic;
/// <summary>
/// Draws one vertical bar per value inside a 3-pixel inset of the bounds, measured from a baseline
/// at the data's zero level. Draw gets a BarLayout from ComputeBars and fills each of its groups in
/// a theme color. WinLossRenderer reuses Draw and ComputeBarWidth and overrides only the bar and
/// baseline geometry.
/// </summary>
internal class ColumnRenderer : SparklineRenderer {
    /// <summary>
    /// Pixels trimmed from each side by InsetBounds, so a 106x40 area becomes a 100x34 drawing area
    /// starting at (3,3).
    /// </summary>
    private const int InsetSize = 3;
    /// <summary>
    /// Height given to a bar that would otherwise have no height when all data lie on one side of
    /// zero; see ComputeBars.
    /// </summary>
    private const int MinimumBarHeight = 1;
    /// <summary>
    /// Engine that supplies the data tracker, marker flags, right-to-left mode and current theme;
    /// it is read on every draw, so a change shows at the next paint.
    /// </summary>
    private SparklineEngine owner;
    public ColumnRenderer(SparklineEngine engine) {
        owner = engine;
    }
    /// <summary>
    /// Does nothing when the Graphics or the engine's tracker is null or there are no values. The
    /// axis is drawn first so the bars paint over it. ComputeBars puts each bar in only one group,
    /// so the order of the fills does not change which color a bar gets.
    /// </summary>
    public void Draw(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds) {
        if (graphics!=null) {
            DataRangeTracker data= owner.Data;
            if (data!=null) {
                System.Collections.Generic.List<double> values= data.Values;
                if (values.Count>0) {
                    double min= data.Minimum;
                    double max= data.Maximum;
                    BarLayout layout;
                    if (owner.ShowAxis) {
                        // ComputeBaseline is virtual, so a WinLossRenderer draws its axis at the
                        // vertical middle instead of the zero level; the list holds the left and
                        // right end points.
                        System.Collections.Generic.List<Point> axis= ComputeBaseline(bounds, min, max);
                        using (Pen pen= new Pen(owner.CurrentTheme.AxisColor)) {
                            graphics.DrawLine(pen, axis[0], axis[1]);
                        }
                    }
                    // Right-to-left layout is used only when RightToLeftMode is exactly Yes; any
                    // other value lays the bars out left to right.
                    layout= ComputeBars(bounds, values, min, max, owner.RightToLeftMode==RightToLeft.Yes);
                    // FirstBar and LastBar stay Rectangle.Empty unless their marker flag is on and
                    // the bar fit inside the bounds, so an empty rectangle means there is nothing
                    // to fill.
                    if (!(layout.FirstBar.IsEmpty)) {
                        using (SolidBrush brush= new SolidBrush(owner.CurrentTheme.FirstMarkerColor)) {
                            graphics.FillRectangle(brush, layout.FirstBar);
                        }
                    }
                    if (!(layout.LastBar.IsEmpty)) {
                        using (SolidBrush brush= new SolidBrush(owner.CurrentTheme.LastMarkerColor)) {
                            graphics.FillRectangle(brush, layout.LastBar);
                        }
                    }
                    if (layout.HighBars.Count>0) {
                        using (SolidBrush brush= new SolidBrush(owner.CurrentTheme.HighMarkerColor)) {
                            graphics.FillRectangles(brush, layout.HighBars.ToArray());
                        }
                    }
                    if (layout.LowBars.Count>0) {
                        using (SolidBrush brush= new SolidBrush(owner.CurrentTheme.LowMarkerColor)) {
                            graphics.FillRectangles(brush, layout.LowBars.ToArray());
                        }
                    }
                    if (layout.NegativeBars.Count>0) {
                        using (SolidBrush brush= new SolidBrush(owner.CurrentTheme.NegativeColor)) {
                            graphics.FillRectangles(brush, layout.NegativeBars.ToArray());
                        }
                    }
                    if (layout.NormalBars.Count>0) {
                        using (SolidBrush brush= new SolidBrush(owner.CurrentTheme.SeriesColor)) {
                            graphics.FillRectangles(brush, layout.NormalBars.ToArray());
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Gives subclasses access to the private engine field; WinLossRenderer reads the theme and the
    /// marker flags through it.
    /// </summary>
    internal SparklineEngine Owner {
        get {
            return owner;
        }
    }
    /// <summary>
    /// Splits the width evenly into one slot per value and leaves BarDistance pixels of gap, with a
    /// floor of 1. Example: width 100, 5 values and distance 4 give a slot of 20 and a width of 16.
    /// With 50 values the slot is 2 and the width is clamped to 1, so later bars run past the edge
    /// and ComputeBars drops them. The list must not be empty; Draw checks this.
    /// </summary>
    internal double ComputeBarWidth(System.Int32 width, System.Collections.Generic.List<double> values) {
        double slot= System.Convert.ToDouble(width)/values.Count;
        return Math.Max(1d, slot-owner.CurrentTheme.BarDistance);
    }
    /// <summary>
    /// Maps each value to a rectangle between the zero baseline and the value's height, then sorts
    /// it into one BarLayout group by the first rule that matches: first, last, high, low,
    /// negative, otherwise normal. Example with inner (3,3,100,34), min -2 and max 15: the scale is
    /// 2 and the baseline is 33. Value 15 gives y 3 and a bar 30 tall above the baseline, and value
    /// -2 gives y 37 and a bar 4 tall below it.
    /// </summary>
    internal virtual BarLayout ComputeBars(System.Drawing.Rectangle bounds, System.Collections.Generic.List<double> values, double min, double max, System.Boolean rightToLeft) {
        BarLayout layout= new BarLayout();
        Rectangle inner= InsetBounds(bounds);
        double scale= ComputeScale(inner.Height, min, max);
        // Pixel row of the value 0. When all data are positive this row falls below the inner
        // area, and when all are negative it falls above it, so it is clamped to the inner edge
        // and the bars then grow from the bottom or the top.
        System.Int32 baseline= System.Convert.ToInt32(inner.Y+inner.Height-((0d-min)*scale));
        if (baseline<inner.Y) {
            baseline = inner.Y;
        } else if (baseline>inner.Y+inner.Height) {
            baseline = inner.Y+inner.Height;
        }
        double barWidth= ComputeBarWidth(inner.Width, values);
        // Integer distance, so barDistance/2 below truncates: a distance of 5 puts 2 pixels before
        // the first bar.
        System.Int32 barDistance= owner.CurrentTheme.BarDistance;
        for (int index= 0; index<values.Count; index++) {
            int x= 0;
            // Mirrors the left-to-right layout. With X 3, width 100, bar width 16 and distance 4,
            // index 0 starts at 85 right-to-left and at 5 left-to-right, and index 4 swaps the
            // two.
            if (rightToLeft) {
                x = System.Convert.ToInt32(inner.X+inner.Width-((index*(barWidth+barDistance))+barWidth+(barDistance/2)));
            } else {
                x = System.Convert.ToInt32(inner.X+(index*(barWidth+barDistance))+(barDistance/2));
            }
            int y= 0;
            // In a flat series the scale is 0 and the baseline ends up at the bottom edge, so each
            // bar reaches from the vertical middle down to the bottom, half the inner height.
            if (min!=max) {
                y = System.Convert.ToInt32(inner.Y+inner.Height-(values[index]-min)*scale);
            } else {
                y = inner.Y+(inner.Height/2);
            }
            // Convert.ToInt32 rounds to the nearest integer with ties to even, so a width of 16.5
            // becomes 16 and a width of 17.5 becomes 18.
            Rectangle bar= new Rectangle(x, Math.Min(baseline, y), System.Convert.ToInt32(barWidth), Math.Abs(baseline-y));
            // A value that lands on the clamped baseline gives no height. When all values are
            // negative that value is the maximum at the top edge, so it becomes 1 pixel tall going
            // down. When all are positive it is the minimum at the bottom edge, so it moves up 1
            // pixel and becomes 1 pixel tall. When the data touch or span zero, a bar on the
            // baseline keeps height 0 and fills nothing.
            if (bar.Height==0) {
                if (min<0d && max<0d) {
                    bar = new Rectangle(x, Math.Min(baseline, y), System.Convert.ToInt32(barWidth), MinimumBarHeight);
                } else if (0d<min && 0d<max) {
                    bar = new Rectangle(x, Math.Min(baseline, y)-1, System.Convert.ToInt32(barWidth), MinimumBarHeight);
                }
            }
            // Tested against the original bounds, not the inset area, so bars may use the margin,
            // but a bar that does not fit is dropped as a whole rather than clipped.
            if (bounds.Contains(bar)) {
                // Because of the else-if chain a first bar that is also the maximum gets the first
                // color, and high is tested before low, so in a flat series, where each value
                // equals both, high wins.
                if (owner.ShowFirstMarker && index==0) {
                    layout.FirstBar = bar;
                } else if (owner.ShowLastMarker && index==values.Count-1) {
                    layout.LastBar = bar;
                } else if (owner.ShowHighMarker && values[index]==max) {
                    layout.HighBars.Add(bar);
                } else if (owner.ShowLowMarker && values[index]==min) {
                    layout.LowBars.Add(bar);
                } else if (owner.ShowNegativeMarkers && values[index]<0d) {
                    layout.NegativeBars.Add(bar);
                } else {
                    layout.NormalBars.Add(bar);
                }
            }
        }
        return layout;
    }
    /// <summary>
    /// Pixels per data unit: height 34 over the range -2 to 15 gives 2. For an empty range it
    /// returns 0, and callers then use the vertical middle instead of dividing by zero.
    /// </summary>
    internal static double ComputeScale(System.Int32 height, double min, double max) {
        if (min!=max) {
            return height/(max-min);
        } else {
            return 0d;
        }
    }
    /// <summary>
    /// Returns the two end points of a horizontal line across the inner area at the zero row, or at
    /// the middle for a flat series. Unlike the baseline in ComputeBars, this row is not clamped to
    /// the inner area.
    /// </summary>
    internal virtual System.Collections.Generic.List<Point> ComputeBaseline(System.Drawing.Rectangle bounds, double min, double max) {
        System.Collections.Generic.List<Point> points= new System.Collections.Generic.List<Point>();
        Rectangle inner= InsetBounds(bounds);
        double scale= ComputeScale(inner.Height, min, max);
        int y= 0;
        if (min!=max) {
            y = System.Convert.ToInt32(inner.Y+inner.Height-((0d-min)*scale));
        } else {
            y = inner.Y+(inner.Height/2);
        }
        points.Add(new Point(inner.X, y));
        points.Add(new Point(inner.X+inner.Width, y));
        return points;
    }
    /// <summary>
    /// Copies the bounds and shrinks them by InsetSize on each side. Inflate with a negative amount
    /// moves the location in by 3 and takes 6 from the width and the height, so bounds under 6
    /// pixels give a negative size.
    /// </summary>
    internal static Rectangle InsetBounds(System.Drawing.Rectangle bounds) {
        Rectangle inner= new Rectangle(bounds.Location, bounds.Size);
        inner.Inflate(-InsetSize, -InsetSize);
        return inner;
    }
}
/// <summary>
/// Draws the values as a polyline across the inset area, with diamond markers on selected points.
/// Draw turns on antialiasing, draws the optional axis and joins the points from ComputePoints. It
/// then asks IsPointVisible and GetPointColor for each point before calling DrawMarker, and finally
/// restores the previous smoothing mode.
/// </summary>
internal class LineRenderer : SparklineRenderer {
    private const int InsetSize = 3;
    /// <summary>
    /// Distance from a point to each corner of its diamond marker.
    /// </summary>
    private const int MarkerSize = 3;
    private SparklineEngine owner;
    public LineRenderer(SparklineEngine engine) {
        owner = engine;
    }
    public void Draw(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds) {
        if (graphics!=null) {
            // Saved so the caller's Graphics gets its old smoothing mode back once the sparkline
            // is drawn.
            SmoothingMode oldMode= graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            DataRangeTracker data= owner.Data;
            if (data!=null) {
                System.Collections.Generic.List<double> values= data.Values;
                if (values.Count>0) {
                    double min= data.Minimum;
                    double max= data.Maximum;
                    Point[] points;
                    if (owner.ShowAxis) {
                        System.Collections.Generic.List<Point> axis= ComputeBaseline(bounds, min, max);
                        using (Pen pen= new Pen(owner.CurrentTheme.AxisColor)) {
                            graphics.DrawLine(pen, axis[0], axis[1]);
                        }
                    }
                    points= ComputePoints(bounds, values, min, max, owner.RightToLeftMode==RightToLeft.Yes).ToArray();
                    // DrawLines needs at least two points, so a single value shows only its
                    // marker, if that point is visible.
                    if (points.Length>1) {
                        using (Pen pen= new Pen(owner.CurrentTheme.SeriesColor)) {
                            // The theme stores LineWeight as a double and Pen.Width is a float,
                            // hence the conversion.
                            pen.Width = System.Convert.ToSingle(owner.CurrentTheme.LineWeight);
                            graphics.DrawLines(pen, points);
                        }
                    }
                    for (int index= 0; index<points.Length; index++) {
                        // Markers are drawn after the line so they sit on top of it. A new brush
                        // is made for each marker because the color can differ from point to
                        // point.
                        if (IsPointVisible(index, values, min, max)) {
                            using (SolidBrush brush= new SolidBrush(GetPointColor(index, values, min, max))) {
                                DrawMarker(graphics, brush, points[index]);
                            }
                        }
                    }
                }
            }
            graphics.SmoothingMode = oldMode;
        }
    }
    /// <summary>
    /// Fills a diamond whose corners lie MarkerSize pixels to the left of, above, to the right of
    /// and below the center. For center (50,20) the corners are (47,20), (50,17), (53,20) and
    /// (50,23).
    /// </summary>
    internal static void DrawMarker(System.Drawing.Graphics graphics, SolidBrush brush, System.Drawing.Point center) {
        Point left= new Point(center.X-MarkerSize, center.Y);
        Point top= new Point(center.X, center.Y-MarkerSize);
        Point right= new Point(center.X+MarkerSize, center.Y);
        Point bottom= new Point(center.X, center.Y+MarkerSize);
        graphics.FillPolygon(brush, new Point[]{left, top, right, bottom});
    }
    /// <summary>
    /// Spreads the values evenly from one edge of the inner area to the other and maps each value
    /// so the minimum sits on the bottom edge and the maximum on the top edge. Example with inner
    /// (3,3,100,34) and 5 values from 0 to 17: stepX is 25 and the scale is 2, so value 17 at index
    /// 2 lands at (53,3) and value 0 at index 0 lands at (3,37). Points outside the original bounds
    /// are not returned.
    /// </summary>
    internal static List<Point> ComputePoints(System.Drawing.Rectangle bounds, System.Collections.Generic.List<double> values, double min, double max, System.Boolean rightToLeft) {
        System.Collections.Generic.List<Point> points= new System.Collections.Generic.List<Point>();
        Rectangle inner= InsetBounds(bounds);
        double stepX= ComputeStepX(inner.Width, values);
        System.Double scale= ComputeScale(inner.Height, min, max);
        for (int index= 0; index<values.Count; index++) {
            int x= 0;
            if (rightToLeft) {
                // Index 0 starts on the right edge, at 103 in the example, and the last index
                // reaches the left edge at 3.
                x = System.Convert.ToInt32(inner.X+inner.Width-(index*stepX));
            } else {
                x = System.Convert.ToInt32(inner.X+(index*stepX));
            }
            int y= 0;
            if (min!=max) {
                y = System.Convert.ToInt32(inner.Y+inner.Height-((values[index]-min)*scale));
            } else {
                // In a flat series the scale is 0, so each point sits on the middle row and the
                // line is horizontal.
                y = inner.Y+inner.Height/2;
            }
            Point point= new Point(x, y);
            if (bounds.Contains(point)) {
                points.Add(point);
            }
        }
        return points;
    }
    /// <summary>
    /// Divides by the number of gaps, not the number of values, so the first and last points touch
    /// both inner edges. With fewer than two values it returns 0, and a lone point sits on the
    /// starting edge.
    /// </summary>
    internal static Double ComputeStepX(System.Int32 width, System.Collections.Generic.List<double> values) {
        if (values.Count<2) {
            return 0d;
        }
        return System.Convert.ToDouble(width)/(values.Count-1);
    }
    /// <summary>
    /// Follows the same order as the column groups: first, last, high, low, negative, then
    /// MarkersColor. Any point that IsPointVisible accepts through one of these flags matches the
    /// same flag here first, so MarkersColor is reached only for points shown because of
    /// ShowAllMarkers.
    /// </summary>
    internal Color GetPointColor(int index, System.Collections.Generic.List<double> values, double min, double max) {
        C1.Win.Sparkline.SparklineTheme theme= owner.CurrentTheme;
        if (owner.ShowFirstMarker && index==0) {
            return theme.FirstMarkerColor;
        }
        if (owner.ShowLastMarker && index==values.Count-1) {
            return theme.LastMarkerColor;
        }
        if (owner.ShowHighMarker && values[index]==max) {
            return theme.HighMarkerColor;
        }
        if (owner.ShowLowMarker && values[index]==min) {
            return theme.LowMarkerColor;
        }
        if (owner.ShowNegativeMarkers && values[index]<0d) {
            return theme.NegativeColor;
        }
        return theme.MarkersColor;
    }
    /// <summary>
    /// Same mapping as the column version: pixels per data unit, or 0 for a flat series.
    /// </summary>
    internal static System.Double ComputeScale(System.Int32 height, double min, double max) {
        if (min!=max) {
            return height/(max-min);
        } else {
            return 0d;
        }
    }
    internal static System.Drawing.Rectangle InsetBounds(System.Drawing.Rectangle bounds) {
        Rectangle inner= new Rectangle(bounds.Location, bounds.Size);
        inner.Inflate(-InsetSize, -InsetSize);
        return inner;
    }
    /// <summary>
    /// Static here, unlike the virtual column version. It gives the zero row across the inner area,
    /// or the middle for a flat series. The row is not clamped, so with data entirely above or
    /// below zero the axis lies outside the inner area.
    /// </summary>
    internal static System.Collections.Generic.List<Point> ComputeBaseline(System.Drawing.Rectangle bounds, double min, double max) {
        System.Collections.Generic.List<Point> points= new System.Collections.Generic.List<Point>();
        Rectangle inner= InsetBounds(bounds);
        double scale= ComputeScale(inner.Height, min, max);
        int y= 0;
        if (min!=max) {
            y = System.Convert.ToInt32(inner.Y+inner.Height-((0d-min)*scale));
        } else {
            y = inner.Y+(inner.Height/2);
        }
        points.Add(new Point(inner.X, y));
        points.Add(new Point(inner.X+inner.Width, y));
        return points;
    }
    /// <summary>
    /// ShowAllMarkers overrides every other flag. Otherwise a point needs a flag whose condition it
    /// meets, so with every flag off no marker is drawn.
    /// </summary>
    internal bool IsPointVisible(int index, System.Collections.Generic.List<double> values, double min, double max) {
        if (owner.ShowAllMarkers) {
            return true;
        }
        if (owner.ShowFirstMarker && index==0) {
            return true;
        }
        if (owner.ShowLastMarker && index==values.Count-1) {
            return true;
        }
        if (owner.ShowHighMarker && values[index]==max) {
            return true;
        }
        if (owner.ShowLowMarker && values[index]==min) {
            return true;
        }
        if (owner.ShowNegativeMarkers && values[index]<0d) {
            return true;
        }
        return false;
    }
}
/// <summary>
/// Holds the bar rectangles from ComputeBars, split by how they will be colored. FirstBar and
/// LastBar hold at most one rectangle each and stay Rectangle.Empty when unset. The four lists
/// start empty, so Draw can test Count without null checks.
/// </summary>
internal class BarLayout {
    private System.Drawing.Rectangle firstBar;
    private System.Collections.Generic.List<Rectangle> highBars;
    private System.Drawing.Rectangle lastBar;
    private System.Collections.Generic.List<Rectangle> lowBars;
    private System.Collections.Generic.List<Rectangle> negativeBars;
    private System.Collections.Generic.List<Rectangle> normalBars;
    public BarLayout() {
        this.FirstBar = Rectangle.Empty;
        this.HighBars = new System.Collections.Generic.List<Rectangle>();
        this.LastBar = Rectangle.Empty;
        this.LowBars = new System.Collections.Generic.List<Rectangle>();
        this.NegativeBars = new System.Collections.Generic.List<Rectangle>();
        this.NormalBars = new System.Collections.Generic.List<Rectangle>();
    }
    public System.Drawing.Rectangle FirstBar {
        get {
            return firstBar;
        }
        set {
            firstBar = value;
        }
    }
    public System.Collections.Generic.List<Rectangle> HighBars {
        get {
            return highBars;
        }
        set {
            highBars = value;
        }
    }
    public System.Drawing.Rectangle LastBar {
        get {
            return lastBar;
        }
        set {
            lastBar = value;
        }
    }
    public System.Collections.Generic.List<Rectangle> LowBars {
        get {
            return lowBars;
        }
        set {
            lowBars = value;
        }
    }
    public System.Collections.Generic.List<Rectangle> NegativeBars {
        get {
            return negativeBars;
        }
        set {
            negativeBars = value;
        }
    }
    public System.Collections.Generic.List<Rectangle> NormalBars {
        get {
            return normalBars;
        }
        set {
            normalBars = value;
        }
    }
}
/// <summary>
/// Draws each value as a bar of fixed size: up from the middle for a positive value, down for a
/// negative one, and with no height for zero, so only the sign sets the size. Horizontal layout,
/// bar width, inset and marker grouping match ColumnRenderer. Min and max are used only to pick the
/// high and low groups.
/// </summary>
internal class WinLossRenderer : ColumnRenderer {
    public WinLossRenderer(SparklineEngine engine) : base(engine) {
    }
    internal override BarLayout ComputeBars(System.Drawing.Rectangle bounds, System.Collections.Generic.List<double> values, double min, double max, System.Boolean rightToLeft) {
        BarLayout layout= new BarLayout();
        Rectangle inner= ColumnRenderer.InsetBounds(bounds);
        // With inner Y 3 and height 34 the middle is 20, so positive bars cover 3 to 20 and
        // negative bars 20 to 37, both 17 tall. An odd height such as 35 gives 17 above and 18
        // below because of integer division.
        int middle= inner.Y+(inner.Height/2);
        double barWidth= ComputeBarWidth(inner.Width, values);
        System.Int32 barDistance= this.Owner.CurrentTheme.BarDistance;
        for (int index= 0; index<values.Count; index++) {
            int x= 0;
            if (rightToLeft) {
                x = System.Convert.ToInt32(inner.X+inner.Width-((index*(barWidth+barDistance))+barWidth+(barDistance/2)));
            } else {
                x = System.Convert.ToInt32(inner.X+(index*(barWidth+barDistance))+(barDistance/2));
            }
            int y= 0;
            if (values[index]>0d) {
                y = inner.Y;
            } else if (values[index]<0d) {
                y = inner.Y+inner.Height;
            } else {
                y = middle;
            }
            // A zero value gives a bar with no height and, unlike ColumnRenderer, gets no minimum
            // height, so it paints nothing.
            Rectangle bar= new Rectangle(x, Math.Min(middle, y), System.Convert.ToInt32(barWidth), Math.Abs(middle-y));
            if (bounds.Contains(bar)) {
                if (this.Owner.ShowFirstMarker && index==0) {
                    layout.FirstBar = bar;
                } else if (this.Owner.ShowLastMarker && index==values.Count-1) {
                    layout.LastBar = bar;
                } else if (this.Owner.ShowHighMarker && values[index]==max) {
                    layout.HighBars.Add(bar);
                } else if (this.Owner.ShowLowMarker && values[index]==min) {
                    layout.LowBars.Add(bar);
                } else if (this.Owner.ShowNegativeMarkers && values[index]<0d) {
                    layout.NegativeBars.Add(bar);
                } else {
                    layout.NormalBars.Add(bar);
                }
            }
        }
        return layout;
    }
    /// <summary>
    /// Puts the axis on the middle row whatever the data range, on the same line the bars grow
    /// from.
    /// </summary>
    internal override System.Collections.Generic.List<Point> ComputeBaseline(System.Drawing.Rectangle bounds, double min, double max) {
        System.Collections.Generic.List<Point> points= new System.Collections.Generic.List<Point>();
        Rectangle inner= ColumnRenderer.InsetBounds(bounds);
        int middle= inner.Y+(inner.Height/2);
        points.Add(new Point(inner.X, middle));
        points.Add(new Point(inner.X+inner.Width, middle));
        return points;
    }
}
/// <summary>
/// Holds the state a sparkline is drawn from and passes the drawing to the current renderer.
/// Setters store values and raise Refreshed through Invalidate. Paint only forwards to the
/// renderer, which reads the data and the theme back through this object. The engine owns the theme
/// provider and the data tracker and disposes both.
/// </summary>
internal class SparklineEngine : IDisposable {
    /// <summary>
    /// Set by the first Dispose(bool) call, so later calls, including the finalizer's, return at
    /// once.
    /// </summary>
    private bool disposed;
    private object dataSource;
    /// <summary>
    /// Built anew on each DataSource assignment. It is null until DataSource is first set, and
    /// renderers then draw nothing.
    /// </summary>
    private DataRangeTracker data;
    private bool showAxis;
    private bool showFirstMarker;
    private bool showHighMarker;
    private bool showLastMarker;
    private bool showLowMarker;
    private bool showAllMarkers;
    private bool showNegativeMarkers;
    private SparklineKind sparklineType;
    private SparklineRenderer renderer;
    private SparklineThemeProvider themeProvider;
    private RightToLeft rightToLeftMode;
    /// <summary>
    /// Gates only the refresh raised by the DataSource setter; the constructor sets it to true.
    /// </summary>
    private bool isReady;
    /// <summary>
    /// Subscribes to the provider's PropertyChanged so that theme edits raise Refreshed;
    /// Dispose(true) removes the subscription. A LineRenderer is the first renderer.
    /// </summary>
    public SparklineEngine(System.Windows.Forms.Control control) {
        this.IsReady = true;
        this.themeProvider = new SparklineThemeProvider(control);
        this.themeProvider.PropertyChanged += this.OnThemePropertyChanged;
        this.renderer = new LineRenderer(this);
    }
    /// <summary>
    /// Runs only when Dispose was not called. With disposing false it touches no other objects and
    /// only marks the engine as disposed.
    /// </summary>
    ~SparklineEngine() {
        Dispose(false);
    }
    public object DataSource {
        get {
            return dataSource;
        }
        // Unlike the flag setters this one has no equality check, so assigning the same object
        // again still disposes the old tracker and builds a new one.
        set {
            dataSource = value;
            if (data!=null) {
                data.Dispose();
            }
            data = new DataRangeTracker(dataSource, this);
            if (this.IsReady) {
                this.Invalidate();
            }
        }
    }
    public System.Boolean ShowAxis {
        get {
            return showAxis;
        }
        // Raises Refreshed only when the value actually changes; the other Show setters follow the
        // same rule.
        set {
            if (showAxis!=value) {
                showAxis = value;
                this.Invalidate();
            }
        }
    }
    public System.Windows.Forms.RightToLeft RightToLeftMode {
        get {
            return rightToLeftMode;
        }
        // Stores the mode without raising Refreshed, so the new direction appears at the next
        // paint the host triggers.
        set {
            rightToLeftMode = value;
        }
    }
    public System.Boolean ShowFirstMarker {
        get {
            return showFirstMarker;
        }
        set {
            if (showFirstMarker!=value) {
                showFirstMarker = value;
                this.Invalidate();
            }
        }
    }
    public System.Boolean ShowHighMarker {
        get {
            return showHighMarker;
        }
        set {
            if (showHighMarker!=value) {
                showHighMarker = value;
                this.Invalidate();
            }
        }
    }
    public System.Boolean ShowLastMarker {
        get {
            return this.showLastMarker;
        }
        set {
            if (this.showLastMarker!=value) {
                this.showLastMarker = value;
                this.Invalidate();
            }
        }
    }
    public System.Boolean ShowLowMarker {
        get {
            return this.showLowMarker;
        }
        set {
            if (this.showLowMarker!=value) {
                this.showLowMarker = value;
                this.Invalidate();
            }
        }
    }
    /// <summary>
    /// Only LineRenderer reads this flag; column and win/loss bars are grouped by the individual
    /// flags alone.
    /// </summary>
    public System.Boolean ShowAllMarkers {
        get {
            return this.showAllMarkers;
        }
        set {
            if (this.showAllMarkers!=value) {
                this.showAllMarkers = value;
                this.Invalidate();
            }
        }
    }
    public System.Boolean ShowNegativeMarkers {
        get {
            return this.showNegativeMarkers;
        }
        set {
            if (this.showNegativeMarkers!=value) {
                this.showNegativeMarkers = value;
                this.Invalidate();
            }
        }
    }
    public SparklineKind SparklineType {
        get {
            return this.sparklineType;
        }
        // A new renderer is created on each change. A value outside the three handled cases
        // updates the field but keeps the previous renderer.
        set {
            if (this.sparklineType!=value) {
                this.sparklineType = value;
                switch (this.sparklineType) {
                case SparklineKind.Line:
                    this.renderer = new LineRenderer(this);
                    break;
                case SparklineKind.Column:
                    this.renderer = new ColumnRenderer(this);
                    break;
                case SparklineKind.WinLoss:
                    this.renderer = new WinLossRenderer(this);
                    break;
                }
                this.Invalidate();
            }
        }
    }
    /// <summary>
    /// Casts with as, so it gives null if the provider holds some other style type. Every renderer
    /// reads its colors and sizes through this on each draw.
    /// </summary>
    public C1.Win.Sparkline.SparklineTheme CurrentTheme {
        get {
            return this.themeProvider.CurrentTheme as C1.Win.Sparkline.SparklineTheme;
        }
    }
    /// <summary>
    /// Designer serialization hooks that follow the ShouldSerialize and Reset naming pattern: the
    /// theme is written out only when it is not the default, and Reset restores it in place.
    /// </summary>
    protected internal System.Boolean ShouldSerializeCurrentTheme() {
        return !(this.themeProvider.CurrentTheme.IsDefault);
    }
    protected internal void ResetCurrentTheme() {
        this.themeProvider.CurrentTheme.Reset();
    }
    public event EventHandler Refreshed;
    /// <summary>
    /// Hands the theme object to the provider; if that raises PropertyChanged,
    /// OnThemePropertyChanged turns it into a Refreshed event.
    /// </summary>
    public void ApplyTheme(System.Object theme) {
        this.themeProvider.ApplyTheme(theme);
    }
    /// <summary>
    /// SuppressFinalize stops the finalizer from running once managed cleanup is done.
    /// </summary>
    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Forwards to whichever renderer SparklineType last selected.
    /// </summary>
    public void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds) {
        this.renderer.Draw(graphics, bounds);
    }
    protected virtual void Dispose(System.Boolean disposing) {
        if (disposed) {
            return;
        }
        if (disposing) {
            if (this.themeProvider!=null) {
                // Unsubscribed before the provider is disposed, so the provider holds no reference
                // back to this engine.
                this.themeProvider.PropertyChanged -= this.OnThemePropertyChanged;
                this.themeProvider.Dispose();
            }
            if (data!=null) {
                data.Dispose();
            }
        }
        disposed = true;
    }
    internal DataRangeTracker Data {
        get {
            return data;
        }
    }
    internal System.Boolean IsReady {
        get {
            return isReady;
        }
        set {
            isReady = value;
        }
    }
    internal SparklineRenderer Renderer {
        get {
            return this.renderer;
        }
    }
    /// <summary>
    /// Does not repaint anything itself; it only raises Refreshed, and repainting is left to
    /// whoever handles that event.
    /// </summary>
    internal void Invalidate() {
        this.OnRefreshed(System.EventArgs.Empty);
    }
    internal void OnRefreshed(System.EventArgs e) {
        // The null-conditional invoke reads the delegate once, so a handler removed between the
        // check and the call does not cause a null reference.
        Refreshed?.Invoke(this, e);
    }
    private void OnThemePropertyChanged(global::System.Object sender, global::System.ComponentModel.PropertyChangedEventArgs e) {
        this.Invalidate();
    }
}
namespace C1.Win.Sparkline.Localization {
    /// <summary>
    /// Ties designer descriptions to DesignStrings, passing a key and fallback text. The
    /// three-argument form fills a single {0} placeholder with string.Format before passing the
    /// text to the base class.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute {
        public C1DescriptionAttribute(string key, string description) : base(typeof(DesignStrings), key, description) {
        }
        public C1DescriptionAttribute(string key, string formatDescription, string argument) : base(typeof(DesignStrings), key, string.Format(formatDescription, argument)) {
        }
    }
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class C1CategoryAttribute : C1.Win.Localization.C1CategoryAttribute {
        /// <summary>
        /// Category attribute that is also tied to DesignStrings, passing only the category name.
        /// </summary>
        public C1CategoryAttribute(string categoryName) : base(typeof(DesignStrings), categoryName) {
        }
    }
    /// <summary>
    /// Hidden from IntelliSense by EditorBrowsable. Each string property passes its own getter,
    /// obtained through MethodBase.GetCurrentMethod, and fallback text to StringsManager.GetString.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class DesignStrings {
        /// <summary>
        /// Null until it is assigned through ResourceManager.
        /// </summary>
        private static global::System.Resources.ResourceManager _rm;
        private static global::System.Globalization.CultureInfo _ci;
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return DesignStrings._rm;
            }
            set {
                DesignStrings._rm = value;
            }
        }

        /// <summary>
        /// Captures CurrentUICulture on the first read and keeps it, so a later change of the
        /// thread's UI culture is not seen here, unlike Strings.UICulture.
        /// </summary>
        public static global::System.Globalization.CultureInfo UICulture {
            get {
                if ((DesignStrings._ci == null)) {
                    DesignStrings._ci = System.Globalization.CultureInfo.CurrentUICulture;
                }
                return DesignStrings._ci;
            }
        }

        public static string SparklineType {
            get {
                return global::C1.Win.Localization.StringsManager.GetString( System.Reflection.MethodBase.GetCurrentMethod(), "Sparkline Type");
            }
        }

        public static string SparklineTypeDescription {
            get {
                return global::C1.Win.Localization.StringsManager.GetString( System.Reflection.MethodBase.GetCurrentMethod(), "The type of the Sparkline.");
            }
        }

        /// <summary>
        /// The fallback text holds a {0} placeholder that callers fill with string.Format.
        /// </summary>
        public static string StrAboutVerbCaption {
            get {
                return global::C1.Win.Localization.StringsManager.GetString( System.Reflection.MethodBase.GetCurrentMethod(), "About {0}");
            }
        }
    }
}
namespace C1.Win.Sparkline.Localization {
    /// <summary>
    ///  Provides abilities to load main dll strings from the satellite assembly and contains missing strings in invariant culture
    /// </summary>
    public static class Strings {
        /// <summary>
        /// Settable store for the resource manager; null until assigned.
        /// </summary>
        private static global::System.Resources.ResourceManager s_ResourceManager;
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return s_ResourceManager;
            }
            set {
                s_ResourceManager = value;
            }
        }
        /// <summary>
        /// Reads CurrentUICulture on every call instead of caching it.
        /// </summary>
        public static global::System.Globalization.CultureInfo UICulture {
            get {
                return System.Globalization.CultureInfo.CurrentUICulture;
            }
        }
    }
}
namespace C1.Win.Themes {
    /// <summary>
    /// Exposes two static read-only strings, Min and Current; the constructor only calls the base
    /// constructor.
    /// </summary>
    internal class ControlThemeVersion {
        public ControlThemeVersion() : base() {
        }
        public static readonly string Min = "1.0 5.0.20133.12";
        public static readonly string Current = "1.1 5.0.20141.20";
    }
}
namespace C1.Win.Sparkline {
    /// <summary>
    /// Style object that holds the sparkline's colors, line weight and bar spacing. Each property
    /// reads and writes a named slot in the base style through GetProperty and SetProperty. Each
    /// has ShouldSerialize and Reset companions that the designer finds by name.
    /// </summary>
    internal class SparklineTheme : C1.Win.Themes.BaseStyle {
        /// <summary>
        /// Starts every property at Color.Empty, 0 or 0d under the root name. A provider can then
        /// overwrite them, as SparklineThemeProvider does with its object initializer.
        /// </summary>
        internal SparklineTheme(global::SparklineThemeProvider provider) : base(provider, null, System.Array.Empty<C1.Win.Themes.StyledPropertyInfo>()) {
            this.Root = "C1Sparkline";
            this.AxisColor = System.Drawing.Color.Empty;
            this.FirstMarkerColor = System.Drawing.Color.Empty;
            this.HighMarkerColor = System.Drawing.Color.Empty;
            this.LastMarkerColor = System.Drawing.Color.Empty;
            this.LineWeight = 0d;
            this.LowMarkerColor = System.Drawing.Color.Empty;
            this.MarkersColor = System.Drawing.Color.Empty;
            this.NegativeColor = System.Drawing.Color.Empty;
            this.SeriesColor = System.Drawing.Color.Empty;
            this.BarDistance = 0;
        }

        [C1.Win.Sparkline.Localization.C1CategoryAttribute("Appearance")]
        [C1.Win.Sparkline.Localization.C1DescriptionAttribute("Styles.AxisColor", "Gets or sets the color of the axis.")]
        public System.Drawing.Color AxisColor {
            get {
                // The cast unboxes, so the slot must hold a Color; a boxed value of another type
                // would throw InvalidCastException.
                return (System.Drawing.Color)this.GetProperty("AxisColor");
            }
            set {
                this.SetProperty(value, "AxisColor");
            }
        }
        protected internal bool ShouldSerializeAxisColor() {
            return !this.IsDefaultProperty("AxisColor");
        }
        protected internal void ResetAxisColor() {
            // The reset value matches the one the constructor stores.
            this.ResetProperty("AxisColor", System.Drawing.Color.Empty);
        }
        [C1.Win.Sparkline.Localization.C1CategoryAttribute("Appearance")]
        [C1.Win.Sparkline.Localization.C1DescriptionAttribute("Styles.FirstMarkerColor", "Gets or sets the color of the first data point.")]
        public System.Drawing.Color FirstMarkerColor {
            get {
                return (System.Drawing.Color)this.GetProperty("FirstMarkerColor");
            }
            set {
                this.SetProperty(value, "FirstMarkerColor");
            }
        }
        protected internal bool ShouldSerializeFirstMarkerColor() {
            return !this.IsDefaultProperty("FirstMarkerColor");
        }
        protected internal void ResetFirstMarkerColor() {
            this.ResetProperty("FirstMarkerColor", System.Drawing.Color.Empty);
        }
        [C1.Win.Sparkline.Localization.C1CategoryAttribute("Appearance")]
        [C1.Win.Sparkline.Localization.C1DescriptionAttribute("Styles.HighMarkerColor", "Gets or sets the color of the highest data point.")]
        public System.Drawing.Color HighMarkerColor {
            get {
                return (System.Drawing.Color)this.GetProperty("HighMarkerColor");
            }
            set {
                this.SetProperty(value, "HighMarkerColor");
            }
        }
        protected internal bool ShouldSerializeHighMarkerColor() {
            return !this.IsDefaultProperty("HighMarkerColor");
        }
        protected internal void ResetHighMarkerColor() {
            this.ResetProperty("HighMarkerColor", System.Drawing.Color.Empty);
        }
        [C1.Win.Sparkline.Localization.C1CategoryAttribute("Appearance")]
        [C1.Win.Sparkline.Localization.C1DescriptionAttribute("Styles.LastMarkerColor", "Gets or sets the color of the last data point.")]
        public System.Drawing.Color LastMarkerColor {
            get {
                return (System.Drawing.Color)this.GetProperty("LastMarkerColor");
            }
            set {
                this.SetProperty(value, "LastMarkerColor");
            }
        }
        protected internal bool ShouldSerializeLastMarkerColor() {
            return !this.IsDefaultProperty("LastMarkerColor");
        }
        protected internal void ResetLastMarkerColor() {
            this.ResetProperty("LastMarkerColor", System.Drawing.Color.Empty);
        }
        [C1.Win.Sparkline.Localization.C1CategoryAttribute("Appearance")]
        [C1.Win.Sparkline.Localization.C1DescriptionAttribute("Styles.LineWeight", "Gets or sets a value that specifies the line weight.")]
        public double LineWeight {
            get {
                // Unboxing needs an exact double, which is why the constructor and ResetLineWeight
                // pass 0d rather than 0.
                return (double)this.GetProperty("LineWeight");
            }
            set {
                this.SetProperty(value, "LineWeight");
            }
        }
        protected internal bool ShouldSerializeLineWeight() {
            return !this.IsDefaultProperty("LineWeight");
        }
        protected internal void ResetLineWeight() {
            this.ResetProperty("LineWeight", 0d);
        }
        [C1.Win.Sparkline.Localization.C1CategoryAttribute("Appearance")]
        [C1.Win.Sparkline.Localization.C1DescriptionAttribute("Styles.LowMarkerColor", "Gets or sets the color of the lowest data point.")]
        public System.Drawing.Color LowMarkerColor {
            get {
                return (System.Drawing.Color)this.GetProperty("LowMarkerColor");
            }
            set {
                this.SetProperty(value, "LowMarkerColor");
            }
        }
        protected internal bool ShouldSerializeLowMarkerColor() {
            return !this.IsDefaultProperty("LowMarkerColor");
        }
        protected internal void ResetLowMarkerColor() {
            this.ResetProperty("LowMarkerColor", System.Drawing.Color.Empty);
        }
        [C1.Win.Sparkline.Localization.C1CategoryAttribute("Appearance")]
        [C1.Win.Sparkline.Localization.C1DescriptionAttribute("Styles.MarkersColor", "Gets or sets a value that specifies the color of the data markers.")]
        public System.Drawing.Color MarkersColor {
            get {
                return (System.Drawing.Color)this.GetProperty("MarkersColor");
            }
            set {
                this.SetProperty(value, "MarkersColor");
            }
        }
        protected internal bool ShouldSerializeMarkersColor() {
            return !this.IsDefaultProperty("MarkersColor");
        }
        protected internal void ResetMarkersColor() {
            this.ResetProperty("MarkersColor", System.Drawing.Color.Empty);
        }
        [C1.Win.Sparkline.Localization.C1CategoryAttribute("Appearance")]
        [C1.Win.Sparkline.Localization.C1DescriptionAttribute("Styles.NegativeColor", "Gets or sets a value that specifies the color of the negative data points.")]
        public System.Drawing.Color NegativeColor {
            get {
                return (System.Drawing.Color)this.GetProperty("NegativeColor");
            }
            set {
                this.SetProperty(value, "NegativeColor");
            }
        }
        protected internal bool ShouldSerializeNegativeColor() {
            return !this.IsDefaultProperty("NegativeColor");
        }
        protected internal void ResetNegativeColor() {
            this.ResetProperty("NegativeColor", System.Drawing.Color.Empty);
        }
        [C1.Win.Sparkline.Localization.C1CategoryAttribute("Appearance")]
        [C1.Win.Sparkline.Localization.C1DescriptionAttribute("Styles.SeriesColor", "Gets or sets a value that specifies the color sparkline.")]
        public System.Drawing.Color SeriesColor {
            get {
                return (System.Drawing.Color)this.GetProperty("SeriesColor");
            }
            set {
                this.SetProperty(value, "SeriesColor");
            }
        }
        protected internal bool ShouldSerializeSeriesColor() {
            return !this.IsDefaultProperty("SeriesColor");
        }
        protected internal void ResetSeriesColor() {
            this.ResetProperty("SeriesColor", System.Drawing.Color.Empty);
        }
        [C1.Win.Sparkline.Localization.C1CategoryAttribute("Appearance")]
        [C1.Win.Sparkline.Localization.C1DescriptionAttribute("Styles.BarDistance", "Specifies the distance between two bars of a bar sparkline.")]
        public int BarDistance {
            get {
                // The slot must hold an int, hence 0 rather than 0d in the constructor and
                // ResetBarDistance. Column layouts put this many pixels between bars and subtract
                // it from each slot.
                return (int)this.GetProperty("BarDistance");
            }
            set {
                this.SetProperty(value, "BarDistance");
            }
        }
        protected internal bool ShouldSerializeBarDistance() {
            return !this.IsDefaultProperty("BarDistance");
        }
        protected internal void ResetBarDistance() {
            this.ResetProperty("BarDistance", 0);
        }
    }
}
/// <summary>
/// Supplies the theme the engine reads. CreateEmptyTheme gives the base class a SparklineTheme with
/// concrete colors, a line weight of 1 and a bar distance of 4 rather than empty values.
/// </summary>
internal class SparklineThemeProvider : C1.Win.Themes.BaseThemeProvider {
    public SparklineThemeProvider(System.Windows.Forms.Control control) : base(control) {
    }
    protected override C1.Win.Themes.BaseStyle CreateEmptyTheme() {
        // The object initializer runs after the constructor, so these values replace the Empty and
        // zero values set there.
        return new C1.Win.Sparkline.SparklineTheme(this){AxisColor=Color.Black, FirstMarkerColor=Color.Brown, HighMarkerColor=Color.Red, LastMarkerColor=Color.Green, LineWeight=1d, LowMarkerColor=Color.Blue, MarkersColor=Color.Brown, NegativeColor=Color.Red, SeriesColor=Color.FromArgb(36, 64, 98), BarDistance=4};
    }
}
