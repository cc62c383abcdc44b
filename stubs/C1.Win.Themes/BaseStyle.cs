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
	/// Describes one property of a <see cref="BaseStyle"/>: its name and the value it starts with.
	/// </summary>
	public class StyledPropertyInfo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StyledPropertyInfo"/> class.
		/// </summary>
		/// <param name="name">Name of the property.</param>
		/// <param name="defaultValue">Value the property has until it is set.</param>
		public StyledPropertyInfo(string name, object defaultValue)
		{
			Name = name;
			DefaultValue = defaultValue;
		}

		/// <summary>
		/// Gets the name of the property.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Gets the value the property has until it is set.
		/// </summary>
		public object DefaultValue { get; }
	}

	/// <summary>
	/// Base class of the theme objects of controls: a set of named values under a theme root.
	/// </summary>
	public abstract class BaseStyle
	{
		private readonly BaseThemeProvider _provider;
		private readonly BaseStyle _parent;
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		private Dictionary<string, object> _defaults = new Dictionary<string, object>();

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseStyle"/> class.
		/// </summary>
		/// <param name="provider">The provider whose current theme this style is, or null.</param>
		/// <param name="parent">The style that answers for properties this style has no value for, or null.</param>
		/// <param name="properties">The properties of this style with their starting values.</param>
		protected BaseStyle(BaseThemeProvider provider, BaseStyle parent, StyledPropertyInfo[] properties)
		{
			_provider = provider;
			_parent = parent;
			if (properties != null)
			{
				foreach (StyledPropertyInfo info in properties)
				{
					_values[info.Name] = info.DefaultValue;
					_defaults[info.Name] = info.DefaultValue;
				}
			}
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
				object value;
				_defaults.TryGetValue(name, out value);
				SetProperty(value, name);
			}
		}

		/// <summary>
		/// Gets the value of a property: its own value, else the parent's, else null.
		/// </summary>
		protected internal object GetProperty(string name)
		{
			object value;
			if (_values.TryGetValue(name, out value))
				return value;
			return _parent != null ? _parent.GetProperty(name) : null;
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
			object def;
			_defaults.TryGetValue(name, out def);
			return Equals(GetProperty(name), def);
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
