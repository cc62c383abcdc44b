// Stand-in for the maker's theme library (namespace C1.Win.Themes): keeps the current theme
// object of a control. The empty theme is created by the derived provider; ApplyTheme takes the
// values that a theme built by the caller holds under the style's Root (read through ThemeReader)
// and restores the defaults of the properties the theme has no value for.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.Themes.Shared;

namespace C1.Win.Themes
{
	/// <summary>
	/// Base class of the objects that hold the current theme of a control.
	/// </summary>
	public abstract class BaseThemeProvider : INotifyPropertyChanged, IDisposable
	{
		private BaseStyle _current;
		private bool _creating;

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseThemeProvider"/> class.
		/// </summary>
		/// <param name="control">The control whose theme this provider holds.</param>
		protected BaseThemeProvider(Control control)
		{
		}

		/// <summary>
		/// Occurs when a value of the current theme changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Gets the current theme; the empty theme until a theme is applied.
		/// </summary>
		public BaseStyle CurrentTheme
		{
			get
			{
				if (_current == null)
				{
					_creating = true;
					try
					{
						_current = CreateEmptyTheme();
						_current.TakeValuesAsDefaults();
					}
					finally
					{
						_creating = false;
					}
				}
				return _current;
			}
		}

		/// <summary>
		/// Creates the theme used when no theme is applied.
		/// </summary>
		protected abstract BaseStyle CreateEmptyTheme();

		/// <summary>
		/// Applies a theme: each property of the current theme takes the value the theme holds
		/// under "Root\PropertyName", or its default when the theme holds none.
		/// </summary>
		/// <param name="theme">The theme (see <see cref="ThemeReader"/> for what it can be), or null for none.</param>
		public void ApplyTheme(object theme)
		{
			BaseStyle style = CurrentTheme;
			ThemeReader reader = new ThemeReader(theme);
			string prefix = string.IsNullOrEmpty(style.Root) ? string.Empty : style.Root + "\\";
			foreach (string name in style.PropertyNames)
			{
				object def = style.GetDefault(name);
				object value = def;
				string path = prefix + name;
				if (reader.HasValue(path))
				{
					Type type = def != null ? def.GetType() : typeof(object);
					value = reader.GetValue(path, type, def);
				}
				style.SetProperty(value, name);
			}
		}

		/// <summary>
		/// Releases the theme and the event handlers.
		/// </summary>
		public void Dispose()
		{
			PropertyChanged = null;
			_current = null;
		}

		internal bool IsCurrent(BaseStyle style)
		{
			return !_creating && _current == style;
		}

		internal void RaisePropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
