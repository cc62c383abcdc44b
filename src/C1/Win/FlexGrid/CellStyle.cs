using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using C1.Win.FlexGrid.Util;
using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// The <see cref="CellStyle"/> class represents a set of formatting attributes of grid cells:
	/// colors, font, alignment, border, data format, edit settings and so on.
	/// </summary>
	/// <remarks>
	/// <para>Cell styles are kept in the grid's <see cref="C1FlexGridBase.Styles"/> collection and
	/// are returned by <see cref="C1FlexGridBase.GetCellStyle"/>, <b>Row.Style</b> and
	/// <b>Column.Style</b>.</para>
	/// <para>A style defines some elements itself (see <see cref="DefinedElements"/>) and takes the
	/// others from its parent style (all styles of the collection are based on
	/// <see cref="CellStyleCollection.Normal"/>). Several <see cref="CellStyle"/> objects can
	/// stand for the same style: a change made through one shows in all of them.</para>
	/// </remarks>
	public class CellStyle
	{
		#region fields and construction

		/// <summary>
		/// The style of the grid's style engine that this object reads and writes.
		/// </summary>
		internal Style _style;

		/// <summary>
		/// Creates a <see cref="CellStyle"/> over a style of the engine.
		/// </summary>
		internal CellStyle(Style style)
		{
			_style = style;
		}

		/// <summary>
		/// Gets whether an object is a <see cref="CellStyle"/> that stands for the same style.
		/// </summary>
		public override bool Equals(object obj)
		{
			CellStyle other = obj as CellStyle;
			return other != null && other._style == _style;
		}

		/// <summary>
		/// Gets a hash code of the style this object stands for.
		/// </summary>
		public override int GetHashCode()
		{
			return _style == null ? 0 : _style.GetHashCode();
		}

		#endregion

		#region identity

		/// <summary>
		/// Gets or sets the name of the style (unique within the grid's style collection).
		/// </summary>
		[Description("Gets or sets the name of the style.")]
		public string Name
		{
			// an unnamed style has a generated "{hex}" key in the engine, which is not a name
			get { string name = _style.GetName(); return name != null && CellStyleCollection.IsValidStyleName(name) ? name : null; }
			set
			{
				if (value == _style.GetName())
					return;
				if (string.IsNullOrEmpty(value) || !CellStyleCollection.IsValidStyleName(value))
					throw new ArgumentException(RuntimeStrings.Errors.InvalidStyleName);
				if (!_style.Rename(value))
					throw new ArgumentException(RuntimeStrings.Errors.InvalidStyleName);
			}
		}

		/// <summary>
		/// Gets or sets whether the background of the cell being painted was already drawn (by a
		/// <see cref="C1FlexGridRenderer"/>) for this drawing.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool BackgroundDrawn { get; set; }

		/// <summary>
		/// Gets which elements the style defines itself, rather than taking them from its parent
		/// style.
		/// </summary>
		[Browsable(false)]
		public StyleElementFlags DefinedElements
		{
			get
			{
				StyleElementFlags flags = StyleElementFlags.None;
				foreach (Element element in Elements)
				{
					foreach (string attr in element.Attributes)
					{
						if (_style.HasAttribute(attr))
						{
							flags |= element.Flag;
							break;
						}
					}
				}
				return flags;
			}
		}

		#endregion

		#region colors and font

		/// <summary>
		/// Gets or sets the background color of the cells.
		/// </summary>
		public Color BackColor
		{
			get { return BrushColor(_style.GetAttribute("BackColor")); }
			set { _style.SetAttribute("BackColor", ColorBrush(value)); }
		}

		/// <summary>
		/// Gets or sets the color of the cell text.
		/// </summary>
		public Color ForeColor
		{
			get { return BrushColor(_style.GetAttribute("ForeColor")); }
			set { _style.SetAttribute("ForeColor", ColorBrush(value)); }
		}

		/// <summary>
		/// Gets or sets the background color of the parts of the text found by a search.
		/// </summary>
		public Color SearchBackColor
		{
			get { return BrushColor(_style.GetAttribute("SearchBackColor")); }
			set { _style.SetAttribute("SearchBackColor", ColorBrush(value)); }
		}

		/// <summary>
		/// Gets the brush that paints the background of the cells.
		/// </summary>
		[Browsable(false)]
		public Brush BackgroundBrush
		{
			get { return _style.GetAttribute("BackColor") as Brush; }
		}

		/// <summary>
		/// Gets or sets the font of the cell text.
		/// </summary>
		public Font Font
		{
			get { return _style.GetAttribute("Font") as Font; }
			set
			{
				if (value == null)
					ResetFont();
				else
					_style.SetAttribute("Font", value);
			}
		}

		/// <summary>
		/// Removes the font the style defines, so it takes the font of its parent (for the
		/// <see cref="CellStyleCollection.Normal"/> style, the grid's font).
		/// </summary>
		public void ResetFont()
		{
			if (_style.HasAttribute("Font"))
				_style.RemoveAttribute("Font");
		}

		#endregion

		#region layout

		/// <summary>
		/// Gets or sets the space between the cell border and its content.
		/// </summary>
		public Margins Margins
		{
			get { return _style.GetAttribute("Padding") as Margins; }
			set { _style.SetAttribute("Padding", value == null ? null : (Margins)value.Clone()); }
		}

		/// <summary>
		/// Gets the border of the cells (style, width, color and direction).
		/// </summary>
		public CellBorder Border
		{
			get { return new CellBorder(_style); }
		}

		/// <summary>
		/// Gets or sets how the text is aligned in the cells.
		/// </summary>
		public TextAlignEnum TextAlign
		{
			get { return ToTextAlign((CellHorzAlignment)_style.GetAttribute("AlignHorz"), (CellVertAlignment)_style.GetAttribute("AlignVert")); }
			set
			{
				CellHorzAlignment horz;
				CellVertAlignment vert;
				FromTextAlign(value, out horz, out vert);
				_style.SetAttribute("AlignHorz", horz, false);
				_style.SetAttribute("AlignVert", vert);
			}
		}

		/// <summary>
		/// Gets or sets how the image is aligned in the cells.
		/// </summary>
		public ImageAlignEnum ImageAlign
		{
			get { return ToImageAlign((ImageAlignment)_style.GetAttribute("AlignImage")); }
			set { _style.SetAttribute("AlignImage", FromImageAlign(value)); }
		}

		/// <summary>
		/// Gets or sets what the cells show: their text, their image or both.
		/// </summary>
		public DisplayEnum Display
		{
			get { return (DisplayEnum)Convert.ToInt32(_style.GetAttribute("Display")); }
			set { _style.SetAttribute("Display", (DisplayMode)(int)value); }
		}

		/// <summary>
		/// Gets or sets whether long text wraps within the cells.
		/// </summary>
		public bool WordWrap
		{
			get { return (bool)_style.GetAttribute("Wrap"); }
			set { _style.SetAttribute("Wrap", value); }
		}

		/// <summary>
		/// Gets or sets the direction of the cell text.
		/// </summary>
		public TextDirectionEnum TextDirection
		{
			get { return (TextDirectionEnum)Convert.ToInt32(_style.GetAttribute("Direction")); }
			set { _style.SetAttribute("Direction", (LineBreakMode)(int)value); }
		}

		/// <summary>
		/// Gets or sets the image painted behind the content of the cells.
		/// </summary>
		public Image BackgroundImage
		{
			get { return _style.GetAttribute("BackImage") as Image; }
			set { _style.SetAttribute("BackImage", value); }
		}

		/// <summary>
		/// Gets or sets how the <see cref="BackgroundImage"/> is placed in the cells.
		/// </summary>
		public ImageAlignEnum BackgroundImageLayout
		{
			get { return ToImageAlign((ImageAlignment)_style.GetAttribute("BackImageLayout")); }
			set { _style.SetAttribute("BackImageLayout", FromImageAlign(value)); }
		}

		#endregion

		#region data and editing

		/// <summary>
		/// Gets or sets the type of the values of the cells.
		/// </summary>
		public Type DataType
		{
			get { return _style.GetAttribute("DataType") as Type; }
			set { _style.SetAttribute("DataType", value); }
		}

		/// <summary>
		/// Gets or sets the format string used to show the cell values.
		/// </summary>
		public string Format
		{
			get { return _style.GetAttribute("Format") as string ?? string.Empty; }
			set { _style.SetAttribute("Format", value ?? string.Empty); }
		}

		/// <summary>
		/// Gets or sets the mask used to edit the cell values.
		/// </summary>
		public string EditMask
		{
			get { return _style.GetAttribute("EditMask") as string ?? string.Empty; }
			set { _style.SetAttribute("EditMask", value ?? string.Empty); }
		}

		/// <summary>
		/// Gets or sets the list of choices of the drop-down editor, separated by pipes ("|").
		/// </summary>
		public string ComboList
		{
			get { return _style.GetAttribute("ComboList") as string ?? string.Empty; }
			set { _style.SetAttribute("ComboList", value ?? string.Empty); }
		}

		/// <summary>
		/// Gets or sets the dictionary that maps the cell values to the values shown.
		/// </summary>
		public IDictionary DataMap
		{
			get { return _style.GetAttribute("DataMap") as IDictionary; }
			set { _style.SetAttribute("DataMap", value); }
		}

		/// <summary>
		/// Gets or sets the dictionary that maps the cell values to the images shown.
		/// </summary>
		public IDictionary ImageMap
		{
			get { return _style.GetAttribute("ImageMap") as IDictionary; }
			set { _style.SetAttribute("ImageMap", value); }
		}

		/// <summary>
		/// Gets or sets the control used to edit the cells instead of the built-in editors.
		/// </summary>
		public Control Editor
		{
			get { return _style.GetAttribute("Editor") as Control; }
			set { _style.SetAttribute("Editor", value); }
		}

		#endregion

		#region methods

		/// <summary>
		/// Removes every element the style defines, so it takes all of them from its parent.
		/// </summary>
		public void Clear()
		{
			_style.Clear();
		}

		/// <summary>
		/// Builds a string with the elements the style defines, as a list of
		/// <c>Name:value;</c> pairs (for example <c>BackColor:Red;TextAlign:CenterCenter;</c>).
		/// </summary>
		/// <returns>The string; <see cref="ParseString"/> reads it back.</returns>
		/// <remarks>Data maps, image maps and editors are objects, which a string cannot hold; they
		/// are left out.</remarks>
		public string BuildString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Element element in Elements)
			{
				if (element.Write == null || !_style.HasAttribute(element.Attributes[0]))
					continue;
				string value = element.Write(_style);
				if (value == null)
					continue;
				sb.Append(element.Name);
				sb.Append(':');
				sb.Append(value);
				sb.Append(';');
			}
			return sb.ToString();
		}

		/// <summary>
		/// Sets the elements listed in a string made by <see cref="BuildString"/>
		/// (<c>Name:value;</c> pairs). Elements the string does not list keep their settings.
		/// </summary>
		/// <param name="str">The string to read.</param>
		/// <returns>true if every element listed was read; false if a value could not be read (that
		/// element is left as it was).</returns>
		public bool ParseString(string str)
		{
			if (string.IsNullOrEmpty(str))
				return true;
			str = str.Trim();
			// the last pair may come without its semicolon
			if (!str.EndsWith(";"))
				str += ";";
			bool ok = true;
			foreach (Element element in Elements)
			{
				if (element.Read == null)
					continue;
				string value = FindValue(str, element.Name);
				if (value == null)
					continue;
				try
				{
					if (!element.Read(_style, value.Trim()))
						ok = false;
				}
				catch (Exception)
				{
					ok = false;
				}
			}
			return ok;
		}

		/// <summary>
		/// Draws text in a rectangle with the style (its font, colors, alignment, margins and
		/// text settings), without painting the cell background or border.
		/// </summary>
		/// <param name="g">The <see cref="Graphics"/> to draw on.</param>
		/// <param name="rc">The rectangle of the cell.</param>
		/// <param name="text">The text to draw.</param>
		/// <param name="colorMode">Whether to draw in color or in shades of gray.</param>
		public void Render(Graphics g, Rectangle rc, string text, DrawColorMode colorMode = DrawColorMode.Color)
		{
			if (g == null || string.IsNullOrEmpty(text))
				return;
			_style.DrawString(g, rc, text, colorMode);
		}

		/// <summary>
		/// Gets the part of a cell rectangle inside the style's border and margins, where the
		/// content and the space around it (<see cref="Margins"/>) are drawn.
		/// </summary>
		/// <param name="rc">The rectangle of the cell.</param>
		/// <returns>The content rectangle.</returns>
		public Rectangle GetContentRectangle(Rectangle rc)
		{
			return _style.GetBounds(rc);
		}

		/// <summary>
		/// Gets where the text of a cell goes, for an editor that shows it: the style's alignment,
		/// with general alignment resolved for the value (numbers at the right).
		/// </summary>
		internal ContentAlignment GetAlignment(C1FlexGridBase grid, string value)
		{
			CellHorzAlignment horz = (CellHorzAlignment)_style.GetAttribute("AlignHorz");
			CellVertAlignment vert = (CellVertAlignment)_style.GetAttribute("AlignVert");
			int h;
			switch (horz)
			{
				case CellHorzAlignment.Center:
					h = 1;
					break;
				case CellHorzAlignment.Far:
					h = 2;
					break;
				case CellHorzAlignment.Auto:
					// numbers go to the right, whatever the layout direction
					h = Types.IsNumeric(value) ? (grid != null && grid.IsRightToLeftLayout ? 0 : 2) : 0;
					break;
				default:
					h = 0;
					break;
			}
			switch (vert)
			{
				case CellVertAlignment.Top:
					return h == 0 ? ContentAlignment.TopLeft : h == 1 ? ContentAlignment.TopCenter : ContentAlignment.TopRight;
				case CellVertAlignment.Bottom:
					return h == 0 ? ContentAlignment.BottomLeft : h == 1 ? ContentAlignment.BottomCenter : ContentAlignment.BottomRight;
				default:
					return h == 0 ? ContentAlignment.MiddleLeft : h == 1 ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleRight;
			}
		}

		#endregion

		#region elements: attributes and their string form

		// An element of a style as users know it: the engine attributes it is kept in, and how its
		// value is written to and read from a style string.
		private class Element
		{
			public StyleElementFlags Flag;
			public string Name;
			public string[] Attributes;
			public Func<Style, string> Write;
			public Func<Style, string, bool> Read;

			public Element(StyleElementFlags flag, string name, string[] attributes, Func<Style, string> write, Func<Style, string, bool> read)
			{
				Flag = flag;
				Name = name;
				Attributes = attributes;
				Write = write;
				Read = read;
			}
		}

		private static Element Simple(StyleElementFlags flag, string name, string attr, Func<object, string> write, Func<string, object> read)
		{
			return new Element(flag, name, new[] { attr },
				s => write(s.GetAttribute(attr)),
				(s, v) =>
				{
					object value = read(v);
					if (value == null)
						return false;
					s.SetAttribute(attr, value);
					return true;
				});
		}

		private static Element EnumElement<TPublic, TAttr>(StyleElementFlags flag, string name, string attr)
		{
			return Simple(flag, name, attr,
				v => Enum.GetName(typeof(TPublic), Convert.ToInt32(v)),
				v =>
				{
					object e = ParseEnum(typeof(TPublic), v);
					return e == null ? null : Enum.ToObject(typeof(TAttr), Convert.ToInt32(e));
				});
		}

		private static Element ColorElement(StyleElementFlags flag, string name, string attr)
		{
			return Simple(flag, name, attr,
				v => (v is SolidBrush) ? ColorToString(((SolidBrush)v).Color) : null,
				v =>
				{
					Color? c = ColorFromString(v);
					return c.HasValue ? (object)ColorBrush(c.Value) : null;
				});
		}

		private static Element StringElement(StyleElementFlags flag, string name, string attr)
		{
			return Simple(flag, name, attr,
				v => (v is string && ((string)v).Length > 0) ? Types.EncodeCSSValue((string)v) : null,
				v => Unquote(v));
		}

		private static Element ObjectElement(StyleElementFlags flag, string name, string attr)
		{
			return new Element(flag, name, new[] { attr }, null, null);
		}

		private static readonly Element[] Elements = new Element[]
		{
			ColorElement(StyleElementFlags.BackColor, "BackColor", "BackColor"),
			ColorElement(StyleElementFlags.ForeColor, "ForeColor", "ForeColor"),
			ColorElement(StyleElementFlags.SearchBackColor, "SearchBackColor", "SearchBackColor"),
			Simple(StyleElementFlags.Font, "Font", "Font",
				v => v is Font ? Types.EncodeCSSValue(Types.ToString(v)) : null,
				v => Types.FromString(Unquote(v), typeof(Font))),
			Simple(StyleElementFlags.Margins, "Margins", "Padding",
				v => MarginsToString(v as Margins),
				v => MarginsFromString(v)),
			new Element(StyleElementFlags.Border, "Border", new[] { "Border" }, BorderToString, BorderFromString),
			new Element(StyleElementFlags.TextAlign, "TextAlign", new[] { "AlignHorz", "AlignVert" },
				s => ToTextAlign((CellHorzAlignment)s.GetAttribute("AlignHorz"), (CellVertAlignment)s.GetAttribute("AlignVert")).ToString(),
				(s, v) =>
				{
					object e = ParseEnum(typeof(TextAlignEnum), v);
					if (e == null)
						return false;
					CellHorzAlignment horz;
					CellVertAlignment vert;
					FromTextAlign((TextAlignEnum)e, out horz, out vert);
					s.SetAttribute("AlignHorz", horz, false);
					s.SetAttribute("AlignVert", vert);
					return true;
				}),
			EnumElement<TextEffectEnum, TextEffect>(StyleElementFlags.TextEffect, "TextEffect", "TextEffect"),
			EnumElement<ImageAlignment, ImageAlignment>(StyleElementFlags.ImageAlign, "ImageAlign", "AlignImage"),
			Simple(StyleElementFlags.ImageSpacing, "ImageSpacing", "Spacing",
				v => Convert.ToInt32(v).ToString(CultureInfo.InvariantCulture),
				v => { int i; return int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? (object)i : null; }),
			EnumElement<DisplayEnum, DisplayMode>(StyleElementFlags.Display, "Display", "Display"),
			EnumElement<TextDirectionEnum, LineBreakMode>(StyleElementFlags.TextDirection, "TextDirection", "Direction"),
			Simple(StyleElementFlags.WordWrap, "WordWrap", "Wrap",
				v => ((bool)v) ? "True" : "False",
				v => { bool b; return bool.TryParse(v, out b) ? (object)b : null; }),
			EnumElement<StringTrimming, StringTrimming>(StyleElementFlags.Trimming, "Trimming", "Trimming"),
			StringElement(StyleElementFlags.Format, "Format", "Format"),
			StringElement(StyleElementFlags.EditMask, "EditMask", "EditMask"),
			StringElement(StyleElementFlags.ComboList, "ComboList", "ComboList"),
			Simple(StyleElementFlags.DataType, "DataType", "DataType",
				v => (v is Type) ? ((Type)v).FullName : null,
				v => Types.FromString(Unquote(v), typeof(Type))),
			Simple(StyleElementFlags.BackgroundImage, "BackgroundImage", "BackImage",
				v => (v is Image) ? Types.ToString(v) : null,
				v => Types.FromString(Unquote(v), typeof(Image))),
			EnumElement<ImageAlignment, ImageAlignment>(StyleElementFlags.BackgroundImageLayout, "BackgroundImageLayout", "BackImageLayout"),
			ObjectElement(StyleElementFlags.DataMap, "DataMap", "DataMap"),
			ObjectElement(StyleElementFlags.ImageMap, "ImageMap", "ImageMap"),
			ObjectElement(StyleElementFlags.Editor, "Editor", "Editor"),
		};

		// the value of an element in a style string (a pair that starts the string or follows a
		// semicolon, ignoring spaces after the semicolon)
		private static string FindValue(string str, string name)
		{
			string value = Types.GetCSSValue(str, name);
			if (value != null)
				return value;
			// "A:1; B:2;" - look for the name after a semicolon and spaces
			int start = 0;
			while (true)
			{
				int i = Types.IndexOfUnquoted(str, name + ":", start);
				if (i < 0)
					return null;
				int j = i - 1;
				while (j >= 0 && char.IsWhiteSpace(str[j]))
					j--;
				if (j < 0 || str[j] == ';')
				{
					int end = Types.IndexOfUnquoted(str, ";", i);
					if (end < 0)
						return null;
					return Unquote(str.Substring(i + name.Length + 1, end - i - name.Length - 1));
				}
				start = i + 1;
			}
		}

		private static string Unquote(string v)
		{
			v = v.Trim();
			if (v.Length > 1 && v.StartsWith(Types.QUOTE) && v.EndsWith(Types.QUOTE))
				v = v.Substring(1, v.Length - 2).Replace(Types.QUOTEQUOTE, Types.QUOTE);
			return v;
		}

		private static object ParseEnum(Type type, string v)
		{
			try
			{
				return Enum.Parse(type, v.Trim(), true);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		#endregion

		#region value conversions

		private static Color BrushColor(object brush)
		{
			SolidBrush sb = brush as SolidBrush;
			return sb == null ? Color.Empty : sb.Color;
		}

		private static Brush ColorBrush(Color color)
		{
			// system colors keep their shared brushes, which follow changes of the system colors
			if (color.IsSystemColor)
				return SystemBrushes.FromSystemColor(color);
			return new SolidBrush(color);
		}

		// named and system colors by name, others as #RRGGBB or #AARRGGBB
		internal static string ColorToString(Color c)
		{
			if (c.IsNamedColor || c.IsSystemColor)
				return c.Name;
			if (c.A == 255)
				return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
			return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", c.A, c.R, c.G, c.B);
		}

		internal static Color? ColorFromString(string v)
		{
			v = Unquote(v);
			if (v.Length == 0)
				return null;
			try
			{
				if (v[0] == '#')
				{
					uint argb = uint.Parse(v.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
					if (v.Length == 7)
						argb |= 0xFF000000;
					return Color.FromArgb((int)argb);
				}
				// names ("Red", "Window") and "r, g, b" lists
				return (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFromInvariantString(v);
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static string MarginsToString(Margins m)
		{
			if (m == null)
				return null;
			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", m.Left, m.Right, m.Top, m.Bottom);
		}

		private static object MarginsFromString(string v)
		{
			string[] parts = Unquote(v).Split(',');
			if (parts.Length != 4)
				return null;
			int[] values = new int[4];
			for (int i = 0; i < 4; i++)
			{
				if (!int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i]))
					return null;
			}
			return new Margins(values[0], values[1], values[2], values[3]);
		}

		// Style,Width,Color,Direction[,HorizontalWidth,VerticalWidth,HorizontalColor,VerticalColor]
		private static string BorderToString(Style s)
		{
			if (!(s.GetAttribute("Border") is BorderPainter))
				return null;
			CellBorder b = new CellBorder(s);
			StringBuilder sb = new StringBuilder();
			sb.Append(b.Style).Append(',').Append(b.Width.ToString(CultureInfo.InvariantCulture)).Append(',')
				.Append(ColorToString(b.Color)).Append(',').Append(b.Direction);
			if (b.Direction == BorderDirEnum.BothDifferent)
			{
				sb.Append(',').Append(b.HorizontalWidth.ToString(CultureInfo.InvariantCulture))
					.Append(',').Append(b.VerticalWidth.ToString(CultureInfo.InvariantCulture))
					.Append(',').Append(ColorToString(b.HorizontalColor))
					.Append(',').Append(ColorToString(b.VerticalColor));
			}
			return sb.ToString();
		}

		private static bool BorderFromString(Style s, string v)
		{
			string[] parts = Unquote(v).Split(',');
			object kind = ParseEnum(typeof(BorderStyleEnum), parts[0]);
			if (kind == null)
				return false;
			int width = 1;
			if (parts.Length > 1 && !int.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out width))
				return false;
			Color? color = parts.Length > 2 ? ColorFromString(parts[2]) : Color.Black;
			object dir = parts.Length > 3 ? ParseEnum(typeof(BorderDirEnum), parts[3]) : BorderDirEnum.Both;
			if (!color.HasValue || dir == null)
				return false;

			CellBorder b = new CellBorder(s);
			// the fields are set first and the painter built once from all of them
			b.StyleKind = (BorderStyleEnum)kind;
			b.WidthValue = width;
			b.BorderColor = color.Value;
			b.DirectionKind = (BorderDirEnum)dir;
			if (b.DirectionKind == BorderDirEnum.BothDifferent && parts.Length > 7)
			{
				int hw, vw;
				Color? hc = ColorFromString(parts[6]);
				Color? vc = ColorFromString(parts[7]);
				if (!int.TryParse(parts[4].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out hw) ||
					!int.TryParse(parts[5].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out vw) ||
					!hc.HasValue || !vc.HasValue)
					return false;
				b.HorizontalEdgeWidth = hw;
				b.VerticalEdgeWidth = vw;
				b.HorizontalEdgeColor = hc.Value;
				b.VerticalEdgeColor = vc.Value;
			}
			b.ApplyToAttribute();
			return true;
		}

		private static TextAlignEnum ToTextAlign(CellHorzAlignment horz, CellVertAlignment vert)
		{
			int h;
			switch (horz)
			{
				case CellHorzAlignment.Center: h = 1; break;
				case CellHorzAlignment.Far: h = 2; break;
				case CellHorzAlignment.Auto: h = 3; break;
				default: h = 0; break;
			}
			int v = vert == CellVertAlignment.Top ? 0 : vert == CellVertAlignment.Bottom ? 2 : 1;
			// the enum runs Left*, Center*, Right* then General*, each Top, Center, Bottom
			return (TextAlignEnum)(h * 3 + v);
		}

		private static void FromTextAlign(TextAlignEnum align, out CellHorzAlignment horz, out CellVertAlignment vert)
		{
			int value = (int)align;
			switch (value / 3)
			{
				case 1: horz = CellHorzAlignment.Center; break;
				case 2: horz = CellHorzAlignment.Far; break;
				case 3: horz = CellHorzAlignment.Auto; break;
				default: horz = CellHorzAlignment.Near; break;
			}
			switch (value % 3)
			{
				case 0: vert = CellVertAlignment.Top; break;
				case 2: vert = CellVertAlignment.Bottom; break;
				default: vert = CellVertAlignment.Middle; break;
			}
		}

		// ImageAlignEnum names the placements the public API offers; the engine has more, which
		// read as the nearest of them (left or centered).
		private static ImageAlignEnum ToImageAlign(ImageAlignment align)
		{
			switch (align)
			{
				case ImageAlignment.None:
					return ImageAlignEnum.Hide;
				case ImageAlignment.TopLeft:
				case ImageAlignment.MiddleLeft:
				case ImageAlignment.BottomLeft:
					return ImageAlignEnum.LeftCenter;
				default:
					return ImageAlignEnum.CenterCenter;
			}
		}

		private static ImageAlignment FromImageAlign(ImageAlignEnum align)
		{
			switch (align)
			{
				case ImageAlignEnum.Hide:
					return ImageAlignment.None;
				case ImageAlignEnum.CenterCenter:
					return ImageAlignment.MiddleCenter;
				default:
					return ImageAlignment.MiddleLeft;
			}
		}

		#endregion
	}
}
