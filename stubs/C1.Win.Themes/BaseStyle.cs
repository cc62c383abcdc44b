// Stand-in for the maker's theme library (namespace C1.Win.Themes): the base of a control's
// theme object. A style holds named property values; the values it has right after its provider
// created it are its defaults, which IsDefault, IsDefaultProperty and Reset compare with and
// restore. Changes raise the provider's PropertyChanged once the style is the provider's
// current theme.
using System;
using System.Collections.Generic;

namespace C1.Win.Themes
{
	/// <summary>
	/// Describes one property of a <see cref="BaseStyle"/>. The product's styles pass none (their
	/// properties start with the values their constructors set), so this stand-in keeps no members.
	/// </summary>
	public class StyledPropertyInfo
	{
	}

	/// <summary>
	/// Base class of the theme objects of controls: a set of named values under a theme root.
	/// </summary>
	public abstract class BaseStyle
	{
		private readonly BaseThemeProvider _provider;
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		private Dictionary<string, object> _defaults = new Dictionary<string, object>();

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseStyle"/> class.
		/// </summary>
		/// <param name="provider">The provider whose current theme this style is, or null.</param>
		/// <param name="parent">A style that would answer for properties this style has no value for; the product passes null.</param>
		/// <param name="properties">Descriptions of the properties; the product passes none.</param>
		protected BaseStyle(BaseThemeProvider provider, BaseStyle parent, StyledPropertyInfo[] properties)
		{
			_provider = provider;
		}

		/// <summary>
		/// Gets or sets the path under which the values of this style are stored in a theme
		/// (for example "C1Sparkline").
		/// </summary>
		public string Root { get; set; }

		/// <summary>
		/// Gets whether every property has its default value.
		/// </summary>
		public bool IsDefault
		{
			get
			{
				foreach (string name in _values.Keys)
				{
					if (!IsDefaultProperty(name))
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Restores the default value of every property.
		/// </summary>
		public void Reset()
		{
			foreach (string name in new List<string>(_values.Keys))
			{
				SetProperty(GetDefault(name), name);
			}
		}

		/// <summary>
		/// Gets the value of a property, or null while it has none.
		/// </summary>
		protected internal object GetProperty(string name)
		{
			object value;
			_values.TryGetValue(name, out value);
			return value;
		}

		/// <summary>
		/// Sets the value of a property.
		/// </summary>
		protected internal void SetProperty(object value, string name)
		{
			object old;
			bool had = _values.TryGetValue(name, out old);
			_values[name] = value;
			if (!had || !Equals(old, value))
				OnPropertyChanged(name);
		}

		/// <summary>
		/// Gets whether a property has its default value.
		/// </summary>
		protected internal bool IsDefaultProperty(string name)
		{
			return Equals(GetProperty(name), GetDefault(name));
		}

		/// <summary>
		/// Sets a property back to the given default value.
		/// </summary>
		protected internal void ResetProperty(string name, object defaultValue)
		{
			SetProperty(defaultValue, name);
		}

		/// <summary>
		/// Names of the properties that have a value in this style.
		/// </summary>
		internal IEnumerable<string> PropertyNames
		{
			get { return new List<string>(_values.Keys); }
		}

		/// <summary>
		/// Gets the default value of a property.
		/// </summary>
		internal object GetDefault(string name)
		{
			object def;
			_defaults.TryGetValue(name, out def);
			return def;
		}

		/// <summary>
		/// Takes the current values as the defaults. The provider calls this after it created the style.
		/// </summary>
		internal void TakeValuesAsDefaults()
		{
			_defaults = new Dictionary<string, object>(_values);
		}

		private void OnPropertyChanged(string name)
		{
			if (_provider != null && _provider.IsCurrent(this))
				_provider.RaisePropertyChanged(name);
		}
	}
}
