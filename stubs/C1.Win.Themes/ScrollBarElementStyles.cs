// Stand-in for the maker's theme library (namespace C1.Win.Shared.Themes): the theme colors of a
// scroll bar made of elements (see the element library stand-in, stubs/C1.Framework). The colors
// are read from a theme once and given to the scroll bar's parts; with no theme stored, the parts
// get fresh default styles.
using System.Drawing;
using C1.Framework;
using C1.Win.Themes.Shared;

namespace C1.Win.Shared.Themes
{
	/// <summary>
	/// Theme colors for the parts (buttons, track, thumb) of an element scroll bar.
	/// </summary>
	public class ScrollBarElementStyles
	{
		private ThemeReader _theme;
		private string _path;

		/// <summary>
		/// Stores the scroll bar colors that a theme holds under a path: "BackColor", "ForeColor"
		/// and "BorderColor", each also under "Horizontal\" or "Vertical\" for one kind of bar only.
		/// </summary>
		/// <param name="theme">The theme, or a control holding it (see <see cref="ThemeReader"/>).</param>
		/// <param name="path">The path of the scroll bar values in the theme.</param>
		public void StoreScrollBarElementStyles(object theme, string path)
		{
			_theme = new ThemeReader(theme);
			_path = path;
		}

		/// <summary>
		/// Gives every part of the scroll bar a new style with the stored colors; parts keep the
		/// default look for colors the theme does not hold.
		/// </summary>
		/// <param name="scrollBar">The scroll bar element whose children are its parts.</param>
		/// <param name="horizontal">Whether the scroll bar is horizontal.</param>
		public void ApplyScrollBarElementStyles(Element scrollBar, bool horizontal)
		{
			foreach (Element part in scrollBar.Children)
			{
				Style style = new Style();
				if (_theme != null)
				{
					Color color;
					if (TryGetColor("BackColor", horizontal, out color))
						style.BackColor = color;
					if (TryGetColor("ForeColor", horizontal, out color))
						style.ForeColor = color;
					if (TryGetColor("BorderColor", horizontal, out color))
						style.BorderColor = color;
				}
				part.Style = style;
			}
		}

		private bool TryGetColor(string name, bool horizontal, out Color color)
		{
			string specific = _path + (horizontal ? "\\Horizontal\\" : "\\Vertical\\") + name;
			string common = _path + "\\" + name;
			string path = _theme.HasValue(specific) ? specific : common;
			color = _theme.GetColor(path);
			return _theme.HasValue(path);
		}
	}
}
