// Stand-in for the maker's element UI library (C1.Framework): the four-sided thickness of margins,
// borders and paddings of an element.
namespace C1.Framework
{
    /// <summary>
    /// Widths of the four sides of a margin, border or padding, in device pixels.
    /// </summary>
    public struct Thickness
    {
        /// <summary>Initializes a thickness with the same width on all four sides.</summary>
        public Thickness(int all)
        {
            Left = Top = Right = Bottom = all;
        }

        /// <summary>Gets the width of the left side.</summary>
        public int Left { get; }

        /// <summary>Gets the width of the top side.</summary>
        public int Top { get; }

        /// <summary>Gets the width of the right side.</summary>
        public int Right { get; }

        /// <summary>Gets the width of the bottom side.</summary>
        public int Bottom { get; }

        /// <summary>Gets the horizontal total, left plus right.</summary>
        public int Width => Left + Right;

        /// <summary>Gets the vertical total, top plus bottom.</summary>
        public int Height => Top + Bottom;

        /// <summary>Converts a width into a thickness with that width on all four sides.</summary>
        public static implicit operator Thickness(int all)
        {
            return new Thickness(all);
        }

        /// <summary>Adds two thicknesses side by side.</summary>
        public static Thickness operator +(Thickness a, Thickness b)
        {
            return new Thickness(a.Left + b.Left, a.Top + b.Top, a.Right + b.Right, a.Bottom + b.Bottom);
        }

        private Thickness(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>Returns the rectangle that is left inside <paramref name="r"/> after taking away this thickness.</summary>
        internal System.Drawing.Rectangle Deflate(System.Drawing.Rectangle r)
        {
            return new System.Drawing.Rectangle(r.X + Left, r.Y + Top, System.Math.Max(0, r.Width - Width), System.Math.Max(0, r.Height - Height));
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is Thickness t && t.Left == Left && t.Top == Top && t.Right == Right && t.Bottom == Bottom;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return Left ^ (Top << 8) ^ (Right << 16) ^ (Bottom << 24);
        }
    }
}
