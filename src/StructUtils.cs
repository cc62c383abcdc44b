/*
 * Turns theme settings into gradient fill descriptions, caches the brush drawn from a fill, and
 * converts drawing values to and from culture-invariant text. LoadFill chooses a reader by the
 * theme's format version. Older themes are decoded property by property from gradient mode,
 * colours, blends and centre, while newer ones are read as a whole by the theme reader.
 * GradientBrushCache keeps one brush per fill and rebuilds it only when the fill changes or, for a
 * fill that depends on its rectangle, when the rectangle changes. It never disposes a brush handed
 * in from outside. ValueConverters supplies the text formats for colours, blends, points and
 * booleans, and LineReader splits carriage-return separated text into lines.
 */
#region Using directives

using C1.Win.Themes.Shared;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;

#endregion

//--------------------------------------------------------------
// Brush holder class
internal class GradientBrushCache : IDisposable
{
	// property names

	private const string BackColorName = "BackColor";
	private const string GradientModeName = "GradientMode";
	private const string BackColor2Name = "BackColor2";
	private const string BlendName = "Blend";
	private const string InterpolationColorsName = "InterpolationColors";
	private const string GradientCenterName = "GradientCenter";
	private const string GammaCorrectionName = "GammaCorrection";
	private const string BackImageName = "BackImage";
	private const string BackImageAlignmentName = "BackImageAlignment";
	private const string BackImageScalingName = "BackImageScaling";

	//--------------------------

	~GradientBrushCache()
	{
		Destruct();
	}

	//--------------------------

	private void Destruct()
	{
		if (_brush != null)
		{
			// A brush supplied through ForeignBrush is dropped here but left for its owner to
			// dispose.
			if (!_isForeignBrush)
			{
				_brush.Dispose();
			}
			else
				_isForeignBrush = false;
			_brush = null;
		}
	}

	//--------------------------

	public void Dispose()
	{
		Destruct();
	}

	//--------------------------

	public Brush GetBrush(Rectangle r)
	{
		if (_cached)
		{
			// The brush is reused when nothing requires a rebuild: there is no fill, the fill's
			// brush does not depend on the bounds, or the rectangle is the same as last time.
			if (_style == null || !_style.UsesRectangle() || _last == r)
			{
				return _brush;
			}
		}

		// The old brush is released before a new one is built, so a brush returned earlier must
		// not be used after a later call that rebuilds.
		Destruct();
		if (_style == null)
		{
			_brush = null;
		}
		else
		{
			_brush = _style.GetBrush(r);
		}
		_last = r;
		_cached = true;
		return _brush;
	}

	//--------------------------

	public Brush GetBrush(int x, int y, int width, int height)
	{
		return GetBrush(new Rectangle(x, y, width, height));
	}

	//--------------------------

	public GradientFill Fill
	{
		get
		{
			return _style;
		}
		set
		{
			// Setting an equal fill keeps the cached brush.
			if (GradientFill.Equals(_style, value))
			{
				return;
			}
			Destruct();
			_style = value;
			// With no fill the cache is marked current, so GetBrush returns null without
			// rebuilding; otherwise the next GetBrush builds a fresh brush.
			_cached = _style == null;
			_isForeignBrush = false;
		}
	}

	//--------------------------

	public Brush ForeignBrush
	{
		get
		{
			if (_isForeignBrush)
			{
				return _brush;
			}
			return null;
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException("Foreign brush cannot be null");
			}

			// Clearing Fill first releases any brush built from the previous fill and resets the
			// foreign flag before the new brush is stored.
			Fill = null;
			_brush = value;
			_isForeignBrush = true;
			_cached = true;
		}
	}

	//--------------------------

	private static GradientFill GetGradientCell(ThemeReader props, string prefix)
	{
		// A solid colour takes priority: BackColor gives a SolidFill. Otherwise the first colour
		// of the InterpolationColors blend is used, and otherwise the result is null.
		var colorPropName = prefix + BackColorName;

		if (props.HasValue(colorPropName))
		{
			return new SolidFill { Color = props.GetColor(colorPropName) };
		}

		var blendPropName = prefix + InterpolationColorsName;

		if (props.HasValue(blendPropName))
		{
			var blend = props.GetColorBlend(blendPropName);
			// An empty blend supplies no colour, so the method falls through to null.
			if (blend != null && blend.Colors.Length != 0)
			{
				return new SolidFill { Color = blend.Colors[0] };
			}
		}

		return null;
	}

	//--------------------------

	private static GradientFill GetGradientCellCompat(ThemeReader props, string prefix)
	{
		// Property names are built as prefix, backslash, name; for example, the prefix Button
		// reads Button\GradientMode.
		if (!prefix.EndsWith("\\"))
		{
			prefix += "\\";
		}

		// A hidden gradient mode, or a mode of None, falls back to a solid fill.
		if (props.IsHidden(prefix + GradientModeName))
		{
			return GetGradientCell(props, prefix);
		}

		var gradientMode = props.Get(prefix + GradientModeName, GradientMode.None);

		if (gradientMode == GradientMode.None)
		{
			return GetGradientCell(props, prefix);
		}

		// The custom blend is read once and reused by both the radial and the directional
		// branches.
		var customBlend = props.GetColorBlend(prefix + InterpolationColorsName, null);
		if (gradientMode == GradientMode.Radial)
		{
			// A visible custom blend gives an interpolated radial fill, centred at (50, 50) unless
			// GradientCenter is set.
			if (customBlend != null && !props.IsHidden(prefix + InterpolationColorsName))
			{
				// custom
				var center = props.GetPoint(prefix + GradientCenterName, new Point(50, 50));

				return new RadialInterpolatedFill { BlendColor = customBlend, Center = center };
			}

			// centered gradient
			Color color1;
			Color color2;
			// The two colours come from BackColor and BackColor2 when both exist, or else from the
			// first and last colours of the custom blend; with neither, no fill is produced.
			if (props.HasValue(prefix + BackColorName) && props.HasValue(prefix + BackColor2Name))
			{
				color1 = props.GetColor(prefix + BackColorName);
				color2 = props.GetColor(prefix + BackColor2Name);
			}
			else
			{
				if (customBlend == null)
				{
					return null;
				}
				color1 = customBlend.Colors[0];
				color2 = customBlend.Colors[customBlend.Colors.Length - 1];
			}

			// The optional Blend is null when unset and is passed along with the two colours and
			// the centre.
			var blend = props.GetBlend(prefix + BlendName, null);
			var center1 = props.GetPoint(prefix + GradientCenterName, new Point(50, 50));

			return new RadialBlendFill { Color1 = color1, Color2 = color2, Center = center1, Blend = blend };
		}
			
			// directional gradient
		if (customBlend != null && !props.IsHidden(prefix + InterpolationColorsName))
		{
			// custom
			var angle2 = ValueConverters.GradientModeToAngle(gradientMode);
			// Non-radial modes become an angle (Vertical gives 90, DiagonalUp gives 135), and
			// GammaCorrection defaults to true when it is not set.
			var gammaCorrection2 = props.GetBool(prefix + GammaCorrectionName, true);

			return new LinearInterpolatedFill { DirectionalAngle = angle2, GammaCorrection = gammaCorrection2, BlendColor = customBlend };
		}
		
		// two-color gradient
		Color color3;
		Color color4;
		// Uses the same colour fallback as the radial branch, with the same null result when
		// neither source exists.
		if (props.HasValue(prefix + BackColorName) && props.HasValue(prefix + BackColor2Name))
		{
			color3 = props.GetColor(prefix + BackColorName);
			color4 = props.GetColor(prefix + BackColor2Name);
		}
		else
		{
			if (customBlend == null)
			{
				return null;
			}
			color3 = customBlend.Colors[0];
			color4 = customBlend.Colors[customBlend.Colors.Length - 1];
		}

		var blend2 = props.GetBlend(prefix + BlendName, null);
		// For example, DiagonalDown with both back colours set gives a LinearBlendFill at 45
		// degrees.
		var angle = ValueConverters.GradientModeToAngle(gradientMode);
		var gammaCorrection = props.GetBool(prefix + GammaCorrectionName, true);
			
		return new LinearBlendFill { Color1 = color3, Color2 = color4, DirectionalAngle = angle, GammaCorrection = gammaCorrection, Blend = blend2 };
	}

	//--------------------------

	private static GradientFill GetGradientCellV11Compat(ThemeReader props, string prefix)
	{
		// The newer reader takes the prefix without a trailing backslash, the reverse of the older
		// path.
		if (prefix.EndsWith("\\"))
		{
			prefix = prefix.Substring(0, prefix.Length - 1);
		}
		return props.GetV11Compat(prefix, null);
	}

	//--------------------------

	public static GradientFill LoadFill(ThemeReader props, string prefix)
	{
		// Versions are compared numerically, so 1.0 themes take the older path, and 1.1 or any
		// later version takes the newer one.
		if (props.FormatVersion < FormatVersions.Version1_1Object)
		{
			return GetGradientCellCompat(props, prefix);
		}
		return GetGradientCellV11Compat(props, prefix);
	}

	//--------------------------

	public static GradientFill LoadFillOrDefault(ThemeReader props, string prefix, GradientFill defaultValue)
	{
		var val = LoadFill(props, prefix);
		// Only a null result is replaced; unlike LoadVisibleFillOrDefault, a transparent solid
		// fill is returned as loaded.
		return val ?? defaultValue;
	}

	//--------------------------

	public static GradientFill LoadVisibleFillOrDefault(ThemeReader props, string prefix, GradientFill defaultValue)
	{
		var val = LoadFill(props, prefix);
		if (val == null)
		{
			return defaultValue;
		}
		// Only solid fills are checked for visibility; a gradient is returned as loaded.
		var vall = val as SolidFill;
		if (vall == null)
		{
			return val;
		}
		// A transparent or empty solid colour counts as invisible and yields the default.
		if (vall.Color == Color.Transparent)
		{
			return defaultValue;
		}
		if (vall.Color.IsEmpty)
		{
			return defaultValue;
		}
		return val;
	}

	//--------------------------

	private GradientFill _style;
	private Rectangle _last;
	private Brush _brush;
	private bool _cached;
	private bool _isForeignBrush;
}

//--------------------------------------------------------------

internal static class FormatVersions
{
	/// <summary>
	/// Each format number is paired with a build string; the Combined constants join the two with
	/// one space, and the Version objects allow the format numbers to be compared numerically.
	/// </summary>
	internal const string Version5_0 = "5.0";
	internal const string Version1_0 = "1.0";
	internal const string Full5_0_20133_12 = "5.0.20133.12";
	internal const string Combined1_0_Full5_0_20133_12 = Version1_0 + " " + Full5_0_20133_12;
	internal static readonly Version Version1_0Object = new Version(Version1_0);

	internal const string Version1_1 = "1.1";
	internal const string Full5_0_20141_20 = "5.0.20141.20";
	internal const string Combined1_1_Full5_0_20141_20 = Version1_1 + " " + Full5_0_20141_20;
	internal static readonly Version Version1_1Object = new Version(Version1_1);

	internal const string Version1_1_1 = "1.1.1";
	internal const string Full5_0_20141_30 = "5.0.20141.30";
	internal const string Combined1_1_1_Full5_0_20141_30 = Version1_1_1 + " " + Full5_0_20141_30;
	internal static readonly Version Version1_1_1Object = new Version(Version1_1_1);

	internal const string Version1_1_2 = "1.1.2";
	internal const string Full5_0_20202_429 = "5.0.20202.429";
	internal const string Combined1_1_2_Full5_0_20202_429 = Version1_1_2 + " " + Full5_0_20202_429;
	internal static readonly Version Version1_1_2Object = new Version(Version1_1_2);

	internal const string Version1_1_3 = "1.1.3";
	internal const string Build5_0_20202_429 = "5.0.20202.429";
	internal const string Combined1_1_3_Full5_0_20202_429 = Version1_1_3 + " " + Build5_0_20202_429;
	internal static readonly Version Version1_1_3Object = new Version(Version1_1_3);
}

//--------------------------------------------------------------

internal static class ValueConverters
{
	private static TypeConverter _typeConverter;

	static ValueConverters()
	{
		// One ColorConverter, obtained through TypeDescriptor, serves all colour text conversions.
		_typeConverter = TypeDescriptor.GetConverter(typeof(Color));
	}

	public static Color NormalizeColor(Color c)
	{
		// Maps Transparent to Empty so that both mean no colour.
		if (c == Color.Transparent)
		{
			return Color.Empty;
		}
		return c;
	}

	//--------------------------

	public static bool AreBlendsEqual(Blend a, Blend b)
	{
		// al and ak are a's factor and position counts, and bl and bk are b's; each is 0 for a
		// null blend or a null array.
		var al = 0;
		var ak = 0;
		var bl = 0;
		var bk = 0;

		if (a != null)
		{
			if (a.Factors != null)
			{
				al = a.Factors.Length;
			}
			if (a.Positions != null)
			{
				ak = a.Positions.Length;
			}
		}

		if (b != null)
		{
			if (b.Factors != null)
			{
				bl = b.Factors.Length;
			}
			if (b.Positions != null)
			{
				bk = b.Positions.Length;
			}
		}

		// When both blends have mismatched counts they count as equal, and when only one does they
		// differ. For example, two null blends give all zeros and compare equal, while null
		// against a blend with two factors and two positions gives 0 versus 2 and they differ.
		if ((al != ak) && (bl != bk))
		{
			return true;
		}

		if (((al == ak) && (bl != bk)) || ((al != ak) && (bl == bk)))
		{
			return false;
		}
		if (al != bl)
		{
			return false;
		}

		// The counts match at this point, so positions and factors are compared element by element
		// using exact float equality.
		for (var i = 0; i < al; i++)
		{
			if ((a.Positions[i] != b.Positions[i]) || (a.Factors[i] != b.Factors[i]))
			{
				return false;
			}
		}

		return true;
	}

	//--------------------------

	public static bool AreColorBlendsEqual(ColorBlend a, ColorBlend b)
	{
		var al = 0;
		var ak = 0;
		var bl = 0;
		var bk = 0;

		if (a != null)
		{
			if (a.Colors != null)
			{
				al = a.Colors.Length;
			}
			if (a.Positions != null)
			{
				ak = a.Positions.Length;
			}
		}

		if (b != null)
		{
			if (b.Colors != null)
			{
				bl = b.Colors.Length;
			}
			if (b.Positions != null)
			{
				bk = b.Positions.Length;
			}
		}

		// Follows the same rules as AreBlendsEqual, but colours are compared by ARGB value, so a
		// named colour equals a numeric colour with the same channels.
		if ((al != ak) && (bl != bk))
		{
			return true;
		}
		if (((al == ak) && (bl != bk)) || ((al != ak) && (bl == bk)))
		{
			return false;
		}
		if (al != bl)
		{
			return false;
		}

		for (var i = 0; i < al; i++)
		{
			if ((a.Positions[i] != b.Positions[i]) || (a.Colors[i].ToArgb() != b.Colors[i].ToArgb()))
			{
				return false;
			}
		}

		return true;
	}

	//--------------------------

	public static float GradientModeToAngle(GradientMode mode)
	{
		switch (mode)
		{
			case GradientMode.Horizontal:
				return 0;
			case GradientMode.Vertical:
				return 90;
			case GradientMode.DiagonalUp:
				return 135;
			case GradientMode.DiagonalDown:
				return 45;
			// Modes with no direction, such as None and Radial, map to 0.
			default:
				return 0;
		}
	}

	//--------------------------

	public static GradientMode AngleToGradientMode(float angle)
	{
		// Only an exact float match counts; any other angle, such as 30, becomes Horizontal, so
		// None and Radial do not survive a round trip through an angle.
		if (angle == 90)
		{
			return GradientMode.Vertical;
		}
		if (angle == 135)
		{
			return GradientMode.DiagonalUp;
		}
		if (angle == 45)
		{
			return GradientMode.DiagonalDown;
		}
		return GradientMode.Horizontal;
	}

	//--------------------------

	public static string ColorToString(Color c)
	{
		// The invariant culture keeps the text the same on every machine, so StringToColor can
		// read it back.
		return (string)_typeConverter.ConvertTo(null, CultureInfo.InvariantCulture, c, typeof (string));
	}

	//--------------------------

	public static Color StringToColor(string text)
	{
		return (Color) _typeConverter.ConvertFrom(null, CultureInfo.InvariantCulture, text);
	}

	//--------------------------

	public static bool TryParseColor(string text, out Color c)
	{
		// Any exception from the converter is treated as a parse failure that yields Empty.
		try
		{
			c = StringToColor(text);
			return true;
		}
		catch
		{
			c = Color.Empty;
			return false;
		}
	}

	//--------------------------

	public static string BoolToString(bool value)
	{
		return value ? "true" : "false";
	}

	//--------------------------

	public static bool TryParseBool(string text, out bool value)
	{
		// Only the exact lowercase spellings written by BoolToString parse; "True" fails.
		switch (text)
		{
			case "true":
				value = true;
				return true;
			case "false":
				value = false;
				return true;
			default:
				value = false;
				return false;
		}
	}

	//--------------------------

	public static string BlendToString(Blend blend)
	{
		if (blend == null)
		{
			return null;
		}
		// The format is position,factor pairs joined by ';'. For example, positions {0, 1} and
		// factors {0.2, 1} give "0,0.2;1,1". Mismatched or empty arrays give null.
		if (blend.Positions.Length != blend.Factors.Length || blend.Positions.Length == 0)
		{
			return null;
		}

		var sb = new System.Text.StringBuilder();

		for (var i = 0; i < blend.Positions.Length; i++)
		{
			sb.Append(blend.Positions[i].ToString(CultureInfo.InvariantCulture));
			sb.Append(",");
			sb.Append(blend.Factors[i].ToString(CultureInfo.InvariantCulture));
			if (i != blend.Positions.Length - 1)
			{
				sb.Append(";");
			}
		}

		return sb.ToString();
	}

	//--------------------------

	public static bool TryParseBlend(string s, out Blend blend)
	{
		blend = null;
		// Null or empty text succeeds with a null blend, which matches the null output of
		// BlendToString.
		if (string.IsNullOrEmpty(s))
		{
			return true;
		}

		// The arrays are sized from the segment count; for example, "0,0.5;1,1" gives positions
		// {0, 1} and factors {0.5, 1}.
		var segments = s.Split(';');
		var pos = new float[segments.Length];
		var fac = new float[segments.Length];

		for (var i = 0; i < segments.Length; i++)
		{
			var cpos = segments[i].IndexOf(',');
			// Each segment needs a comma with text on both sides, so ",1" or "0," fails the whole
			// parse.
			if (cpos <= 0 || cpos == segments[i].Length - 1)
			{
				return false;
			}

			var r1 = float.TryParse(segments[i].Substring(0, cpos), NumberStyles.Any,
			                        CultureInfo.InvariantCulture, out pos[i]);
			var r2 = float.TryParse(segments[i].Substring(cpos + 1), NumberStyles.Any,
			                        CultureInfo.InvariantCulture, out fac[i]);

			if (!r1 || !r2)
			{
				return false;
			}
		}

		blend = new Blend { Positions = pos, Factors = fac };
		return true;
	}

	//--------------------------

	public static string ColorBlendToString(ColorBlend blend)
	{
		if (blend == null)
		{
			return null;
		}

		// The format is position#colour pairs joined by ';', for example "0#Red;1#Blue";
		// mismatched or empty arrays give null.
		if (blend.Positions.Length != blend.Colors.Length || blend.Positions.Length == 0)
		{
			return null;
		}

		var sb = new System.Text.StringBuilder();

		for (var i = 0; i < blend.Positions.Length; i++)
		{
			sb.Append(blend.Positions[i].ToString(CultureInfo.InvariantCulture));
			sb.Append("#");

			sb.Append(ColorToString(blend.Colors[i]));
			if (i != blend.Positions.Length - 1)
			{
				sb.Append(";");
			}
		}

		return sb.ToString();
	}

	//--------------------------

	public static bool TryParseColorBlend(string s, out ColorBlend blend)
	{
		blend = null;
		if (string.IsNullOrEmpty(s))
		{
			return true;
		}

		var segments = s.Split(';');
		var pos = new float[segments.Length];
		var colors = new Color[segments.Length];

		for (var i = 0; i < segments.Length; i++)
		{
			// The colour is everything after the first '#', so converter text containing commas,
			// such as "255, 0, 0", is accepted.
			var cpos = segments[i].IndexOf('#');
			if (cpos <= 0 || cpos == segments[i].Length - 1)
			{
				return false;
			}

			if (!float.TryParse(segments[i].Substring(0, cpos), NumberStyles.Any,
			                    CultureInfo.InvariantCulture, out pos[i]))
			{
				return false;
			}

			if (!TryParseColor(segments[i].Substring(cpos + 1), out colors[i]))
			{
				return false;
			}
		}

		blend = new ColorBlend { Positions = pos, Colors = colors };
		return true;
	}

	//--------------------------

	public static string PointToString(Point p)
	{
		// Equal coordinates collapse to a single number: (50, 50) gives "50", while (10, 20) gives
		// "10,20".
		if (p.X == p.Y)
		{
			return p.X.ToString(CultureInfo.InvariantCulture);
		}

		return string.Format("{0},{1}", p.X.ToString(CultureInfo.InvariantCulture),
		                     p.Y.ToString(CultureInfo.InvariantCulture));
	}

	//--------------------------

	public static bool TryParsePoint(string s, out Point p)
	{
		p = Point.Empty;

		if (string.IsNullOrEmpty(s))
		{
			return false;
		}

		var segments = s.Split(',');
		// A single number sets both coordinates, so "7" parses as (7, 7), which matches
		// PointToString.
		if (segments.Length == 1)
		{
			int val;
			if (!int.TryParse(segments[0], NumberStyles.Any, CultureInfo.InvariantCulture, out val))
			{
				return false;
			}

			p.X = p.Y = val;
			return true;
		}

		// More than one comma, as in "1,2,3", is rejected.
		if (segments.Length != 2)
		{
			return false;
		}

		int x;
		if (!int.TryParse(segments[0], NumberStyles.Any, CultureInfo.InvariantCulture, out x))
		{
			return false;
		}

		int y;
		if (!int.TryParse(segments[1], NumberStyles.Any, CultureInfo.InvariantCulture, out y))
		{
			return false;
		}

		p.X = x;
		p.Y = y;

		return true;
	}

	//--------------------------

	public static string PointFToString(PointF p)
	{
		// Uses the same collapsing rule as PointToString, with float text in the invariant format.
		if (p.X == p.Y)
		{
			return p.X.ToString(CultureInfo.InvariantCulture);
		}

		return string.Format("{0},{1}", p.X.ToString(CultureInfo.InvariantCulture),
		                     p.Y.ToString(CultureInfo.InvariantCulture));
	}

	//--------------------------

	public static bool TryParsePointF(string s, out PointF p)
	{
		p = PointF.Empty;

		if (string.IsNullOrEmpty(s))
		{
			return false;
		}

		var segments = s.Split(',');
		if (segments.Length == 1)
		{
			float val;
			if (!float.TryParse(segments[0], NumberStyles.Any, CultureInfo.InvariantCulture, out val))
			{
				return false;
			}

			p.X = p.Y = val;
			return true;
		}

		if (segments.Length != 2)
		{
			return false;
		}

		float x;
		if (!float.TryParse(segments[0], NumberStyles.Any, CultureInfo.InvariantCulture, out x))
		{
			return false;
		}

		float y;
		if (!float.TryParse(segments[1], NumberStyles.Any, CultureInfo.InvariantCulture, out y))
		{
			return false;
		}

		p.X = x;
		p.Y = y;

		return true;
	}

	//--------------------------

	public static string PointFArrayToString(PointF[] list)
	{
		// For example, {(1, 2), (3, 3)} gives "(1,2;3)". An empty array gives an empty string,
		// which TryParsePointFArray does not accept.
		if (list.Length == 0)
		{
			return string.Empty;
		}

		var segs = new string[list.Length];
		
		for (var i = 0; i < list.Length; i++)
		{
			segs[i] = PointFToString(list[i]);
		}

		return "(" + string.Join(";", segs) + ")";
	}

	//--------------------------

	public static bool TryParsePointFArray(string s, out PointF[] list)
	{
		list = null;
		var pl = new System.Collections.Generic.List<PointF>();

		// '(x,y;x,y)'

		if (string.IsNullOrEmpty(s))
		{
			return false;
		}

		// The parentheses are required; "()" also fails, because its single empty part is not a
		// point.
		if (s.First() != '(' || s.Last() != ')')
		{
			return false;
		}

		// The outer parentheses are stripped and the rest is split on ';' into points in the
		// format of PointFToString.
		var clear = s.Substring(1, s.Length - 2);

		var parts = clear.Split(';');

		foreach (var part in parts)
		{
			PointF point;

			if (TryParsePointF(part, out point))
			{
				pl.Add(point);
			}
			else
			{
				return false;
			}
		}

		// The list is assigned only on full success; any bad part leaves it null.
		list = pl.ToArray();
		return true;
	}
}

//--------------------------------------------------------------

internal class LineReader
{
	//--------------------------

	public LineReader()
	{
		_builder = new System.Text.StringBuilder();
	}

	//--------------------------

	public LineReader(string init)
	{
		_builder = new System.Text.StringBuilder(init);
	}

	//--------------------------

	public string GetText()
	{
		return _builder.ToString();
	}

	//--------------------------

	public void AppendLine(string text)
	{
		// '\r' is written only between lines, so appending to an empty builder adds no separator,
		// and an empty or null first line leaves no trace.
		if (_builder.Length > 0)
		{
			_builder.Append("\r");
		}
		if (text != null)
		{
			_builder.Append(text);
		}
	}

	//--------------------------

	public bool MoveNext()
	{
		// _cc starts at -1, and after each call it points at the separator that ended the line
		// just read, so the increment steps past that separator.
		if (_cc >= _builder.Length)
		{
			_current = null;
			return false;
		}

		_cc++;

		var first = _cc;

		// Scanning stops at the next '\r' or at the end of the text.
		while (_cc < _builder.Length)
		{
			if (_builder[_cc] == '\r')
			{
				break;
			}
			_cc++;
		}

		// For example, "a\rb" yields "a", then "b", then false, and "a\r" yields "a" and then an
		// empty line. An empty builder yields one empty line before returning false.
		if (first == _cc)
		{
			_current = string.Empty;
			return true;
		}

		_current = _builder.ToString(first, _cc - first);
		return true;
	}

	//--------------------------

	public string Value
	{
		get
		{
			return _current;
		}
	}

	//--------------------------

	private System.Text.StringBuilder _builder;

	private string _current;
	private int _cc = -1;
}
