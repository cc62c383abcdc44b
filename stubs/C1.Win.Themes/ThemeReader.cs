// Stand-in for the maker's theme library (namespace C1.Win.Themes.Shared): reads the values of a
// theme. No theme files ship with the product, so a theme is what the caller builds in code: a
// dictionary from value paths (such as "WinForms\Containers\BackColor") to values (Color, Font,
// bool, Point, Blend, ColorBlend, GradientFill, enum values, or their invariant text), or a control
// whose public Theme property holds such a theme. The reader answers the caller's default for
// every path the theme holds no value for. A path that the theme lists with a null value is
// hidden: it has no value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace C1.Win.Themes.Shared
{
	/// <summary>
	/// Reads the values of a theme, answering the caller's defaults where the theme holds none.
	/// </summary>
	public class ThemeReader
	{
		private const string FormatVersionPath = "FormatVersion";
		private static readonly Version CurrentFormatVersion = new Version(1, 1);

		private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Initializes a new instance of the <see cref="ThemeReader"/> class.
		/// </summary>
		/// <param name="theme">The theme: a dictionary of paths and values, another <see cref="ThemeReader"/>,
		/// a control whose Theme property holds the theme, or null for no theme.</param>
		/// <exception cref="ArgumentException">The object is none of these.</exception>
		public ThemeReader(object theme)
		{
			Load(theme, 0);
		}

		private void Load(object theme, int depth)
		{
			if (theme == null)
				return;

			ThemeReader other = theme as ThemeReader;
			if (other != null)
			{
				foreach (KeyValuePair<string, object> pair in other._values)
					_values[pair.Key] = pair.Value;
				return;
			}

			IDictionary dict = theme as IDictionary;
			if (dict != null)
			{
				foreach (DictionaryEntry entry in dict)
				{
					if (entry.Key is string)
						_values[(string)entry.Key] = entry.Value;
				}
				return;
			}

			IEnumerable<KeyValuePair<string, object>> pairs = theme as IEnumerable<KeyValuePair<string, object>>;
			if (pairs != null)
			{
				foreach (KeyValuePair<string, object> pair in pairs)
					_values[pair.Key] = pair.Value;
				return;
			}

			// A control stands for the theme it carries; one without a theme has no values.
			if (theme is Control && depth == 0)
			{
				PropertyInfo pi = theme.GetType().GetProperty("Theme", BindingFlags.Public | BindingFlags.Instance);
				if (pi != null && pi.GetIndexParameters().Length == 0)
					Load(pi.GetValue(theme, null), depth + 1);
				return;
			}

			throw new ArgumentException("A theme is a dictionary of value paths and values, or a control that holds one.", "theme");
		}

		/// <summary>
		/// Gets the version of the theme's format: the value at "FormatVersion", else the current format (1.1).
		/// </summary>
		public Version FormatVersion
		{
			get
			{
				object value;
				if (_values.TryGetValue(FormatVersionPath, out value) && value != null)
				{
					Version version = value as Version;
					if (version != null)
						return version;
					string text = value as string;
					// Text like "1.0 5.0.20133.12" gives its first part.
					if (text != null && Version.TryParse(text.Split(' ')[0], out version))
						return version;
				}
				return CurrentFormatVersion;
			}
		}

		/// <summary>
		/// Gets whether the theme holds a value at the path.
		/// </summary>
		public bool HasValue(string path)
		{
			object value;
			return _values.TryGetValue(path, out value) && value != null;
		}

		/// <summary>
		/// Gets whether the theme lists the path but holds no value for it.
		/// </summary>
		public bool IsHidden(string path)
		{
			object value;
			return _values.TryGetValue(path, out value) && value == null;
		}

		/// <summary>
		/// Gets the value at the path converted to T, or the default value.
		/// </summary>
		public T Get<T>(string path, T defaultValue)
		{
			return (T)GetValue(path, typeof(T), defaultValue);
		}

		/// <summary>
		/// Gets the color at the path, or <see cref="Color.Empty"/>.
		/// </summary>
		public Color GetColor(string path)
		{
			return Get(path, Color.Empty);
		}

		/// <summary>
		/// Gets the color at the path, or the default color.
		/// </summary>
		public Color GetColor(string path, Color defaultValue)
		{
			return Get(path, defaultValue);
		}

		/// <summary>
		/// Gets the font at the path, or null.
		/// </summary>
		public Font GetFont(string path)
		{
			return Get<Font>(path, null);
		}

		/// <summary>
		/// Gets the font at the path, or the default font.
		/// </summary>
		public Font GetFont(string path, Font defaultValue)
		{
			return Get(path, defaultValue);
		}

		/// <summary>
		/// Gets the boolean at the path, or the default value.
		/// </summary>
		public bool GetBool(string path, bool defaultValue)
		{
			return Get(path, defaultValue);
		}

		/// <summary>
		/// Gets the point at the path, or the default point.
		/// </summary>
		public Point GetPoint(string path, Point defaultValue)
		{
			return Get(path, defaultValue);
		}

		/// <summary>
		/// Gets the blend at the path, or the default blend.
		/// </summary>
		public Blend GetBlend(string path, Blend defaultValue)
		{
			return Get(path, defaultValue);
		}

		/// <summary>
		/// Gets the color blend at the path, or null.
		/// </summary>
		public ColorBlend GetColorBlend(string path)
		{
			return Get<ColorBlend>(path, null);
		}

		/// <summary>
		/// Gets the color blend at the path, or the default blend.
		/// </summary>
		public ColorBlend GetColorBlend(string path, ColorBlend defaultValue)
		{
			return Get(path, defaultValue);
		}

		/// <summary>
		/// Gets the fill stored as one value at the path (the format of version 1.1): a
		/// <see cref="GradientFill"/>, or a color for a solid fill; else the default fill.
		/// </summary>
		public GradientFill GetV11Compat(string path, GradientFill defaultValue)
		{
			object value;
			if (!_values.TryGetValue(path, out value) || value == null)
				return defaultValue;
			GradientFill fill = value as GradientFill;
			if (fill != null)
				return fill;
			if (value is Color || value is string)
			{
				Color color = GetColor(path);
				if (!color.IsEmpty)
					return new SolidFill { Color = color };
			}
			return defaultValue;
		}

		/// <summary>
		/// Applies the theme's colors and fonts to a control and all the controls it contains. Each
		/// control takes BackColor, ForeColor and Font from "WinForms\TypeName\..." for its own type
		/// name or the nearest base type name the theme has a value for, and containers (forms,
		/// panels, group boxes, user controls) from "WinForms\Containers\..." after that.
		/// </summary>
		public void ApplyThemeToControlTree(Control root)
		{
			if (root == null || _values.Count == 0)
				return;
			ApplyToControl(root);
			foreach (Control child in root.Controls)
				ApplyThemeToControlTree(child);
		}

		private void ApplyToControl(Control control)
		{
			string path = FindPath(control, "BackColor");
			if (path != null)
			{
				// A control that does not support a transparent back color keeps its own.
				try
				{
					control.BackColor = GetColor(path);
				}
				catch (ArgumentException)
				{
				}
			}
			path = FindPath(control, "ForeColor");
			if (path != null)
				control.ForeColor = GetColor(path);
			path = FindPath(control, "Font");
			if (path != null)
			{
				Font font = GetFont(path);
				if (font != null)
					control.Font = font;
			}
		}

		private string FindPath(Control control, string property)
		{
			for (Type type = control.GetType(); type != null && type != typeof(Component); type = type.BaseType)
			{
				string path = "WinForms\\" + type.Name + "\\" + property;
				if (HasValue(path))
					return path;
			}
			if (control is ContainerControl || control is Panel || control is GroupBox || control is TabPage)
			{
				string path = "WinForms\\Containers\\" + property;
				if (HasValue(path))
					return path;
			}
			return null;
		}

		/// <summary>
		/// Gets the value at the path as the given type: the value itself when it is of that
		/// type, an enum by name or number, text converted by the type's converter (invariant
		/// culture), or a number converted; otherwise the default value.
		/// </summary>
		internal object GetValue(string path, Type type, object defaultValue)
		{
			object value;
			if (!_values.TryGetValue(path, out value) || value == null)
				return defaultValue;
			if (type.IsInstanceOfType(value))
				return value;
			try
			{
				if (type.IsEnum)
				{
					if (value is string)
						return Enum.Parse(type, (string)value, true);
					return Enum.ToObject(type, value);
				}
				string text = value as string;
				if (text != null)
				{
					TypeConverter converter = TypeDescriptor.GetConverter(type);
					if (converter != null && converter.CanConvertFrom(typeof(string)))
						return converter.ConvertFromInvariantString(text);
					return defaultValue;
				}
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
					return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException || ex is NotSupportedException || ex is OverflowException)
			{
			}
			return defaultValue;
		}
	}
}
