// Stand-in for the maker's theme library (namespace C1.Win.Themes.Shared): the background fills
// a theme can hold, each of which makes the GDI+ brush that paints it. Solid fills make one brush
// for any rectangle; the gradients are built for the rectangle they fill.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace C1.Win.Themes.Shared
{
	/// <summary>
	/// Direction of a two-color or multi-color background gradient.
	/// </summary>
	public enum GradientMode
	{
		/// <summary>No gradient: a solid fill.</summary>
		None,
		/// <summary>From left to right.</summary>
		Horizontal,
		/// <summary>From top to bottom.</summary>
		Vertical,
		/// <summary>From bottom left to top right.</summary>
		DiagonalUp,
		/// <summary>From top left to bottom right.</summary>
		DiagonalDown,
		/// <summary>From the edge to the center.</summary>
		Radial
	}

	/// <summary>
	/// A background fill that makes the brush painting it.
	/// </summary>
	public abstract class GradientFill
	{
		/// <summary>
		/// Creates the brush that paints this fill over the given rectangle. The caller disposes it.
		/// </summary>
		public abstract Brush GetBrush(Rectangle r);

		/// <summary>
		/// Gets whether the brush depends on the rectangle it fills (true for gradients).
		/// </summary>
		public virtual bool UsesRectangle()
		{
			return true;
		}

		internal static bool BlendsEqual(Blend a, Blend b)
		{
			if (a == null || b == null)
				return a == b;
			return ArraysEqual(a.Factors, b.Factors) && ArraysEqual(a.Positions, b.Positions);
		}

		internal static bool ColorBlendsEqual(ColorBlend a, ColorBlend b)
		{
			if (a == null || b == null)
				return a == b;
			if (!ArraysEqual(a.Positions, b.Positions))
				return false;
			if (a.Colors == null || b.Colors == null)
				return a.Colors == b.Colors;
			if (a.Colors.Length != b.Colors.Length)
				return false;
			for (int i = 0; i < a.Colors.Length; i++)
			{
				if (a.Colors[i].ToArgb() != b.Colors[i].ToArgb())
					return false;
			}
			return true;
		}

		private static bool ArraysEqual(float[] a, float[] b)
		{
			if (a == null || b == null)
				return a == b;
			if (a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i])
					return false;
			}
			return true;
		}

		// A gradient brush needs a rectangle with an area.
		internal static bool IsEmpty(Rectangle r)
		{
			return r.Width <= 0 || r.Height <= 0;
		}

		// Blends are used only when well formed: as many factors as positions, from 0 to 1.
		internal static bool IsValid(Blend blend)
		{
			return blend != null && blend.Factors != null && blend.Positions != null &&
				blend.Factors.Length == blend.Positions.Length && blend.Positions.Length >= 2 &&
				blend.Positions[0] == 0f && blend.Positions[blend.Positions.Length - 1] == 1f;
		}

		internal static bool IsValid(ColorBlend blend)
		{
			return blend != null && blend.Colors != null && blend.Positions != null &&
				blend.Colors.Length == blend.Positions.Length && blend.Positions.Length >= 2 &&
				blend.Positions[0] == 0f && blend.Positions[blend.Positions.Length - 1] == 1f;
		}

		internal static Color FirstColor(ColorBlend blend)
		{
			return blend != null && blend.Colors != null && blend.Colors.Length > 0 ? blend.Colors[0] : Color.Empty;
		}

		// Radial gradients fill the ellipse around the rectangle, so its corners are painted too.
		internal static PathGradientBrush CreateRadialBrush(Rectangle r, Point center)
		{
			RectangleF ellipse = new RectangleF(r.X - r.Width * 0.2071f, r.Y - r.Height * 0.2071f, r.Width * 1.4142f, r.Height * 1.4142f);
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddEllipse(ellipse);
				PathGradientBrush brush = new PathGradientBrush(path);
				brush.CenterPoint = new PointF(r.X + r.Width * center.X / 100f, r.Y + r.Height * center.Y / 100f);
				return brush;
			}
		}
	}

	/// <summary>
	/// A fill of one color.
	/// </summary>
	public class SolidFill : GradientFill
	{
		/// <summary>
		/// Gets or sets the color of the fill.
		/// </summary>
		public Color Color { get; set; }

		/// <summary>
		/// Creates a solid brush of <see cref="Color"/>.
		/// </summary>
		public override Brush GetBrush(Rectangle r)
		{
			return new SolidBrush(Color);
		}

		/// <summary>
		/// A solid brush is the same for every rectangle.
		/// </summary>
		public override bool UsesRectangle()
		{
			return false;
		}

		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			SolidFill other = obj as SolidFill;
			return other != null && other.GetType() == GetType() && other.Color.ToArgb() == Color.ToArgb();
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			return Color.ToArgb();
		}
	}

	/// <summary>
	/// A linear gradient between two colors, shaped by an optional blend.
	/// </summary>
	public class LinearBlendFill : GradientFill
	{
		/// <summary>Gets or sets the color at the start of the gradient.</summary>
		public Color Color1 { get; set; }
		/// <summary>Gets or sets the color at the end of the gradient.</summary>
		public Color Color2 { get; set; }
		/// <summary>Gets or sets the angle of the gradient in degrees, clockwise from the x axis.</summary>
		public float DirectionalAngle { get; set; }
		/// <summary>Gets or sets whether gamma correction is applied to the gradient.</summary>
		public bool GammaCorrection { get; set; }
		/// <summary>Gets or sets the blend (positions and factors between the two colors), or null for an even gradient.</summary>
		public Blend Blend { get; set; }

		/// <summary>
		/// Creates a linear gradient brush over the rectangle.
		/// </summary>
		public override Brush GetBrush(Rectangle r)
		{
			if (IsEmpty(r))
				return new SolidBrush(Color1);
			LinearGradientBrush brush = new LinearGradientBrush(r, Color1, Color2, DirectionalAngle, true);
			brush.GammaCorrection = GammaCorrection;
			if (IsValid(Blend))
				brush.Blend = Blend;
			return brush;
		}

		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			LinearBlendFill other = obj as LinearBlendFill;
			return other != null && other.GetType() == GetType() &&
				other.Color1.ToArgb() == Color1.ToArgb() && other.Color2.ToArgb() == Color2.ToArgb() &&
				other.DirectionalAngle == DirectionalAngle && other.GammaCorrection == GammaCorrection &&
				BlendsEqual(other.Blend, Blend);
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			return Color1.ToArgb() ^ (Color2.ToArgb() * 31) ^ DirectionalAngle.GetHashCode();
		}
	}

	/// <summary>
	/// A linear gradient through several colors.
	/// </summary>
	public class LinearInterpolatedFill : GradientFill
	{
		/// <summary>Gets or sets the angle of the gradient in degrees, clockwise from the x axis.</summary>
		public float DirectionalAngle { get; set; }
		/// <summary>Gets or sets whether gamma correction is applied to the gradient.</summary>
		public bool GammaCorrection { get; set; }
		/// <summary>Gets or sets the colors of the gradient and their positions from 0 (start) to 1 (end).</summary>
		public ColorBlend BlendColor { get; set; }

		/// <summary>
		/// Creates a linear gradient brush through the blend colors over the rectangle.
		/// </summary>
		public override Brush GetBrush(Rectangle r)
		{
			if (IsEmpty(r) || !IsValid(BlendColor))
				return new SolidBrush(FirstColor(BlendColor));
			ColorBlend blend = BlendColor;
			LinearGradientBrush brush = new LinearGradientBrush(r, blend.Colors[0], blend.Colors[blend.Colors.Length - 1], DirectionalAngle, true);
			brush.GammaCorrection = GammaCorrection;
			brush.InterpolationColors = blend;
			return brush;
		}

		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			LinearInterpolatedFill other = obj as LinearInterpolatedFill;
			return other != null && other.GetType() == GetType() &&
				other.DirectionalAngle == DirectionalAngle && other.GammaCorrection == GammaCorrection &&
				ColorBlendsEqual(other.BlendColor, BlendColor);
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			return DirectionalAngle.GetHashCode() ^ FirstColor(BlendColor).ToArgb();
		}
	}

	/// <summary>
	/// A radial gradient between two colors, shaped by an optional blend.
	/// </summary>
	public class RadialBlendFill : GradientFill
	{
		/// <summary>Gets or sets the color at the edge.</summary>
		public Color Color1 { get; set; }
		/// <summary>Gets or sets the color at the center.</summary>
		public Color Color2 { get; set; }
		/// <summary>Gets or sets the center, in percent of the rectangle's width and height.</summary>
		public Point Center { get; set; }
		/// <summary>Gets or sets the blend (factor 0 is the edge color, 1 the center color), or null for an even gradient.</summary>
		public Blend Blend { get; set; }

		/// <summary>
		/// Creates a radial gradient brush over the rectangle.
		/// </summary>
		public override Brush GetBrush(Rectangle r)
		{
			if (IsEmpty(r))
				return new SolidBrush(Color1);
			PathGradientBrush brush = CreateRadialBrush(r, Center);
			brush.SurroundColors = new Color[] { Color1 };
			brush.CenterColor = Color2;
			if (IsValid(Blend))
				brush.Blend = Blend;
			return brush;
		}

		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			RadialBlendFill other = obj as RadialBlendFill;
			return other != null && other.GetType() == GetType() &&
				other.Color1.ToArgb() == Color1.ToArgb() && other.Color2.ToArgb() == Color2.ToArgb() &&
				other.Center == Center && BlendsEqual(other.Blend, Blend);
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			return Color1.ToArgb() ^ (Color2.ToArgb() * 31) ^ Center.GetHashCode();
		}
	}

	/// <summary>
	/// A radial gradient through several colors.
	/// </summary>
	public class RadialInterpolatedFill : GradientFill
	{
		/// <summary>Gets or sets the center, in percent of the rectangle's width and height.</summary>
		public Point Center { get; set; }
		/// <summary>Gets or sets the colors of the gradient and their positions from 0 (edge) to 1 (center).</summary>
		public ColorBlend BlendColor { get; set; }

		/// <summary>
		/// Creates a radial gradient brush through the blend colors over the rectangle.
		/// </summary>
		public override Brush GetBrush(Rectangle r)
		{
			if (IsEmpty(r) || !IsValid(BlendColor))
				return new SolidBrush(FirstColor(BlendColor));
			PathGradientBrush brush = CreateRadialBrush(r, Center);
			brush.InterpolationColors = BlendColor;
			return brush;
		}

		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			RadialInterpolatedFill other = obj as RadialInterpolatedFill;
			return other != null && other.GetType() == GetType() &&
				other.Center == Center && ColorBlendsEqual(other.BlendColor, BlendColor);
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			return Center.GetHashCode() ^ FirstColor(BlendColor).ToArgb();
		}
	}
}
