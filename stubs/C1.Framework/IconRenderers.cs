// Stand-in for the maker's icon library (part of C1.Framework): the renderers that draw icons into
// images with GDI+ at a device DPI, in a color, and the parser of the path data.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// Draws an icon into an image of its size scaled to <see cref="DeviceDpi"/>. The icon's own
    /// color wins over <see cref="Color"/>. The image is kept until a property changes.
    /// </summary>
    public abstract class IconRenderer
    {
        private Color _color = SystemColors.ControlText;
        private Color _backColor = Color.Empty;
        private int _deviceDpi;
        private Image _image;
        private IconRenderer _parent;

        /// <summary>Initializes a renderer of <paramref name="icon"/> at <paramref name="deviceDpi"/>.</summary>
        protected IconRenderer(C1Icon icon, int deviceDpi)
        {
            Icon = icon;
            _deviceDpi = deviceDpi > 0 ? deviceDpi : 96;
        }

        /// <summary>Gets the icon that is drawn.</summary>
        protected C1Icon Icon { get; }

        /// <summary>Gets or sets the color the icon is drawn in, when it has none of its own.</summary>
        public Color Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    Reset();
                }
            }
        }

        /// <summary>Gets or sets the color of the background the image is shown on; empty for any background.</summary>
        public Color BackColor
        {
            get { return _backColor; }
            set
            {
                if (_backColor != value)
                {
                    _backColor = value;
                    Reset();
                }
            }
        }

        /// <summary>Gets or sets the DPI the icon is drawn for.</summary>
        public virtual int DeviceDpi
        {
            get { return _deviceDpi; }
            set
            {
                if (_deviceDpi != value && value > 0)
                {
                    _deviceDpi = value;
                    Reset();
                }
            }
        }

        /// <summary>Gets the size of the image: the icon's logical size at <see cref="DeviceDpi"/>.</summary>
        public Size ScaledSize => new Size(Scale(Icon.Size.Width), Scale(Icon.Size.Height));

        /// <summary>Gets the color the icon is drawn in: its own, or else <see cref="Color"/>.</summary>
        protected Color DrawingColor => !Icon.Color.IsEmpty ? Icon.Color : _color;

        /// <summary>Scales a logical length to <see cref="DeviceDpi"/>.</summary>
        protected int Scale(int value)
        {
            return (int)Math.Round(value * _deviceDpi / 96.0);
        }

        /// <summary>Returns the image of the icon (transparent where the icon is not drawn).</summary>
        public Image GetImage()
        {
            if (_image == null)
            {
                Size size = ScaledSize;
                var bitmap = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    Draw(g, new Rectangle(Point.Empty, size));
                }
                _image = bitmap;
            }
            return _image;
        }

        /// <summary>Draws the icon into <paramref name="bounds"/>.</summary>
        internal abstract void Draw(Graphics g, Rectangle bounds);

        /// <summary>Drops the kept image (and the one of a composite renderer this renderer is part of).</summary>
        protected void Reset()
        {
            _image = null;
            _parent?.Reset();
        }

        internal void SetParent(IconRenderer parent)
        {
            _parent = parent;
        }

        /// <summary>Creates the renderer that fits <paramref name="icon"/>; null for no icon.</summary>
        public static IconRenderer CreateRenderer(C1Icon icon, int deviceDpi)
        {
            switch (icon)
            {
                case C1PathIcon path:
                    return new PathIconRenderer(path, deviceDpi);
                case C1FontIcon font:
                    return new FontIconRenderer(font, deviceDpi);
                case C1CompositeIcon composite:
                    return new CompositeIconRenderer(composite, deviceDpi);
                default:
                    return null;
            }
        }
    }

    /// <summary>Draws a <see cref="C1PathIcon"/> by filling its path data.</summary>
    public class PathIconRenderer : IconRenderer
    {
        /// <summary>Initializes a renderer of <paramref name="icon"/> at <paramref name="deviceDpi"/>.</summary>
        public PathIconRenderer(C1PathIcon icon, int deviceDpi) : base(icon, deviceDpi)
        {
        }

        /// <summary>How many times finer (in each direction) the shape is drawn before its pixels' coverage is measured.</summary>
        private const int Supersampling = 8;

        internal override void Draw(Graphics g, Rectangle bounds)
        {
            var icon = (C1PathIcon)Icon;
            int width = Math.Max(1, bounds.Width);
            int height = Math.Max(1, bounds.Height);
            // The shape is drawn without smoothing at a finer scale, and each pixel of the icon gets
            // the share of its fine pixels that the shape covers. Smoothed icons use that share as
            // their opacity; the others keep exactly the pixels the shape covers at least half of.
            // (Drawing the coverage this way, instead of filling the path at the icon's own size,
            // gives the same pixels on every GDI+ implementation.)
            byte[] fine;
            using (GraphicsPath path = PathData.Parse(icon.Data))
            using (var matrix = new Matrix())
            using (var big = new Bitmap(width * Supersampling, height * Supersampling, PixelFormat.Format32bppArgb))
            {
                float scale = DeviceDpi / 96f * Supersampling;
                float sx = scale, sy = scale;
                if (!icon.ViewBox.IsEmpty)
                {
                    sx *= (float)icon.Size.Width / icon.ViewBox.Width;
                    sy *= (float)icon.Size.Height / icon.ViewBox.Height;
                }
                matrix.Scale(sx, sy);
                path.Transform(matrix);
                using (Graphics bg = Graphics.FromImage(big))
                {
                    bg.SmoothingMode = SmoothingMode.None;
                    bg.PixelOffsetMode = PixelOffsetMode.Half;
                    bg.FillPath(Brushes.Black, path);
                }
                BitmapData data = big.LockBits(new Rectangle(0, 0, big.Width, big.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    fine = new byte[data.Stride * big.Height];
                    Marshal.Copy(data.Scan0, fine, 0, fine.Length);
                    using (var mask = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                    {
                        Color color = DrawingColor;
                        for (int y = 0; y < height; y++)
                        {
                            for (int x = 0; x < width; x++)
                            {
                                int covered = 0;
                                for (int fy = y * Supersampling; fy < (y + 1) * Supersampling; fy++)
                                {
                                    for (int fx = x * Supersampling; fx < (x + 1) * Supersampling; fx++)
                                    {
                                        if (fine[fy * data.Stride + fx * 4 + 3] >= 128)
                                        {
                                            covered++;
                                        }
                                    }
                                }
                                double share = covered / (double)(Supersampling * Supersampling);
                                if (!icon.AllowSmoothing)
                                {
                                    share = share >= 0.5 ? 1 : 0;
                                }
                                mask.SetPixel(x, y, Color.FromArgb((int)Math.Round(share * color.A), color));
                            }
                        }
                        g.DrawImage(mask, bounds.X, bounds.Y, width, height);
                    }
                }
                finally
                {
                    big.UnlockBits(data);
                }
            }
        }
    }

    /// <summary>Draws a <see cref="C1FontIcon"/>: its text in <see cref="Font"/>, placed by <see cref="TextFormatFlags"/>.</summary>
    public class FontIconRenderer : IconRenderer
    {
        private Font _font = Control.DefaultFont;
        private TextFormatFlags _flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix;

        /// <summary>Initializes a renderer of <paramref name="icon"/> at <paramref name="deviceDpi"/>.</summary>
        public FontIconRenderer(C1FontIcon icon, int deviceDpi) : base(icon, deviceDpi)
        {
        }

        /// <summary>Gets the text that is drawn.</summary>
        public string Text => ((C1FontIcon)Icon).Text;

        /// <summary>Gets or sets the font.</summary>
        public Font Font
        {
            get { return _font; }
            set
            {
                if (!Equals(_font, value))
                {
                    _font = value ?? Control.DefaultFont;
                    Reset();
                }
            }
        }

        /// <summary>Gets or sets how the text is placed.</summary>
        public TextFormatFlags TextFormatFlags
        {
            get { return _flags; }
            set
            {
                if (_flags != value)
                {
                    _flags = value;
                    Reset();
                }
            }
        }

        internal override void Draw(Graphics g, Rectangle bounds)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }
            if (BackColor.A == 255)
            {
                // On an opaque background the text gets the background's own smoothing.
                TextRenderer.DrawText(g, Text, _font, bounds, DrawingColor, BackColor, _flags);
            }
            else
            {
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                TextRenderer.DrawText(g, Text, _font, bounds, DrawingColor, _flags);
            }
        }
    }

    /// <summary>Draws a <see cref="C1CompositeIcon"/>: the renderers of its icons, one over the other.</summary>
    public class CompositeIconRenderer : IconRenderer
    {
        private readonly List<IconRenderer> _renderers = new List<IconRenderer>();

        /// <summary>Initializes a renderer of <paramref name="icon"/> at <paramref name="deviceDpi"/>.</summary>
        public CompositeIconRenderer(C1CompositeIcon icon, int deviceDpi) : base(icon, deviceDpi)
        {
            foreach (C1Icon part in icon.Icons)
            {
                IconRenderer renderer = CreateRenderer(part, deviceDpi);
                if (renderer != null)
                {
                    renderer.SetParent(this);
                    _renderers.Add(renderer);
                }
            }
        }

        /// <summary>Gets the renderers of the icons, in drawing order.</summary>
        public IReadOnlyList<IconRenderer> IconRenderers => _renderers;

        /// <inheritdoc/>
        public override int DeviceDpi
        {
            get { return base.DeviceDpi; }
            set
            {
                foreach (IconRenderer renderer in _renderers)
                {
                    renderer.DeviceDpi = value;
                }
                base.DeviceDpi = value;
            }
        }

        internal override void Draw(Graphics g, Rectangle bounds)
        {
            foreach (IconRenderer renderer in _renderers)
            {
                GraphicsState state = g.Save();
                renderer.Draw(g, new Rectangle(bounds.Location, renderer.ScaledSize));
                g.Restore(state);
            }
        }
    }

    /// <summary>Turns path data (SVG syntax: M, L, H, V, C and Z, upper case absolute, lower case relative) into a path filled with the alternate rule.</summary>
    internal static class PathData
    {
        internal static GraphicsPath Parse(string data)
        {
            var path = new GraphicsPath(FillMode.Alternate);
            if (string.IsNullOrEmpty(data))
            {
                return path;
            }
            int i = 0;
            char command = '\0';
            PointF current = PointF.Empty;
            PointF start = PointF.Empty;
            while (true)
            {
                SkipSeparators(data, ref i);
                if (i >= data.Length)
                {
                    break;
                }
                char c = data[i];
                if (char.IsLetter(c))
                {
                    command = c;
                    i++;
                    if (command == 'Z' || command == 'z')
                    {
                        path.CloseFigure();
                        current = start;
                    }
                    continue;
                }
                bool relative = char.IsLower(command);
                PointF origin = relative ? current : PointF.Empty;
                switch (char.ToUpperInvariant(command))
                {
                    case 'M':
                        current = start = ReadPoint(data, ref i, origin);
                        path.StartFigure();
                        command = relative ? 'l' : 'L';
                        break;
                    case 'L':
                        {
                            PointF p = ReadPoint(data, ref i, origin);
                            path.AddLine(current, p);
                            current = p;
                            break;
                        }
                    case 'H':
                        {
                            PointF p = new PointF(ReadNumber(data, ref i) + origin.X, current.Y);
                            path.AddLine(current, p);
                            current = p;
                            break;
                        }
                    case 'V':
                        {
                            PointF p = new PointF(current.X, ReadNumber(data, ref i) + origin.Y);
                            path.AddLine(current, p);
                            current = p;
                            break;
                        }
                    case 'C':
                        {
                            PointF p1 = ReadPoint(data, ref i, origin);
                            PointF p2 = ReadPoint(data, ref i, origin);
                            PointF p3 = ReadPoint(data, ref i, origin);
                            path.AddBezier(current, p1, p2, p3);
                            current = p3;
                            break;
                        }
                    default:
                        throw new FormatException("Unsupported path data command '" + command + "'.");
                }
            }
            return path;
        }

        private static void SkipSeparators(string s, ref int i)
        {
            while (i < s.Length && (char.IsWhiteSpace(s[i]) || s[i] == ','))
            {
                i++;
            }
        }

        private static PointF ReadPoint(string s, ref int i, PointF origin)
        {
            float x = ReadNumber(s, ref i);
            float y = ReadNumber(s, ref i);
            return new PointF(origin.X + x, origin.Y + y);
        }

        private static float ReadNumber(string s, ref int i)
        {
            SkipSeparators(s, ref i);
            int begin = i;
            if (i < s.Length && (s[i] == '-' || s[i] == '+'))
            {
                i++;
            }
            while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.'))
            {
                i++;
            }
            if (i < s.Length && (s[i] == 'e' || s[i] == 'E'))
            {
                i++;
                if (i < s.Length && (s[i] == '-' || s[i] == '+'))
                {
                    i++;
                }
                while (i < s.Length && char.IsDigit(s[i]))
                {
                    i++;
                }
            }
            return float.Parse(s.Substring(begin, i - begin), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
