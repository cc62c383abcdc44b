using System.Xml;
using System;
using System.Globalization;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Defines a barebone operator-free base class for implementing custom column filters.
    /// </summary>
    public abstract class BaseFilter : IC1ColumnFilter2
    {
        /// <summary>
        /// Gets whether this filter is currently active.
        /// </summary>
        public abstract bool IsActive { get; }

        /// <summary>
        /// Returns whether the specified <paramref name="value"/> is accepted by this filter.
        /// </summary>
        public abstract bool Apply(object value);

        /// <summary>
        /// Returns an editor control that may be used to configure this filter.
        /// </summary>
        public abstract IC1ColumnFilterEditor GetEditor();

        /// <summary>
        /// Resets the filter.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Loads the filter state from the specified <see cref="XmlReader"/>.
        /// </summary>
        /// <param name="xr">XmlReader from which to load the filter state.</param>
        public abstract void ReadXmlDefinition(XmlReader xr);

        /// <summary>
        /// Writes the filter state to the specified <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="xw">XmlWriter to to which to save the filter state.</param>
        public abstract void WriteXmlDefinition(XmlWriter xw);

        #region Utilities for internal use
        /// <summary>
        /// Decodes the value from string.
        /// </summary>
        protected object DecodeXmlValue(string value, Type valueType)
        {
            // A null, object or string type leaves the text as it is.
            if (valueType == null || valueType == typeof(object) || valueType == typeof(string))
                return value;
            if (valueType != null && valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                // An empty string stands for null only when the target type is nullable.
                if (string.IsNullOrEmpty(value))
                    return null;
                valueType = Nullable.GetUnderlyingType(valueType);
            }
            if (valueType.IsEnum)
            {
                // Enum names are parsed ignoring case. Unknown names throw here, because only the
                // conversion below is caught.
                return Enum.Parse(valueType, value, true);
            }
            try
            {
                // Parse with the invariant culture, to match EncodeXmlValue, so "1.5" reads the
                // same under any locale.
                return Convert.ChangeType(value, valueType, CultureInfo.InvariantCulture);
            }
            catch 
            {
                // If the conversion fails, the raw string is returned, so callers may get a string
                // instead of valueType.
                return value;
            }

        }

        /// <summary>
        /// Encodes the value as string.
        /// </summary>
        protected string EncodeXmlValue(object value)
        {
            if (value == null)
                return string.Empty;
            if (value is IFormattable)
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        /// <summary>
        /// Reads the DataType attribute from the specified element.
        /// </summary>
        protected Type GetDataType(XmlReader xmlReader)
        {
            xmlReader.MoveToContent();
            string typeName = xmlReader.GetAttribute("DataType");
            if (typeName == null)
                return null;
            // Returns null if the named type cannot be resolved, and the decode step then keeps
            // values as strings.
            return Type.GetType(typeName);
        }
        #endregion
    }
}
