using System;
using System.Xml;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Provides filtering functionality for one <see cref="Column"/>.
    /// </summary>
    public class ColumnFilter : IC1ColumnFilter2, IC1ColumnFilter
    {
        #region ** Constructors
            /// <summary>
            /// Initializes a new instance of the <see cref="ColumnFilter"/> class.
            /// </summary>
            public ColumnFilter()
            {
            }
        #endregion

        #region ** Public Methods

        /// <summary>
        /// Gets the <see cref="ValueFilter"/> object that provides filtering functionality by values list checking.
        /// </summary>
        public ValueFilter ValueFilter
        {
            get { return this._valueFilter; }
            internal set { this._valueFilter = value; }
        }

        /// <summary>
        /// Gets the <see cref="ConditionFilter"/> object that provides filtering functionality based on certain conditions.
        /// </summary>
        public ConditionFilter ConditionFilter
        {
            get { return this._conditionFilter; }
            internal set { this._conditionFilter = value; }
        }

        /// <summary>
        /// Gets or sets the value that determines if the value filter is enabled.
        /// </summary>
        public bool ValueFilterEnabled
        {
            get { return this._valueFilterEnabled; }
            set
            {
                // Disabling a part also resets it, so enabling it again starts with no criteria.
                if (this._valueFilterEnabled == value)
                    return;

                this._valueFilterEnabled = value;
                if (!this._valueFilterEnabled)
                    this._valueFilter.Reset();
            }
        }
        /// <summary>
        /// Gets or sets the value that determines if the conditional filter is enabled.
        /// </summary>
        public bool ConditionFilterEnabled
        {
            get { return this._conditionFilterEnabled; }
            set
            {
                if (this._conditionFilterEnabled == value)
                    return;

                this._conditionFilterEnabled = value;
                if (!this._conditionFilterEnabled)
                    this._conditionFilter.Reset();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the filter is active (some filtering parameters have been set).
        /// </summary>
        public virtual bool IsActive
        {
            get
            {
                // Active when at least one enabled part has criteria set.
                return
                    (this._valueFilterEnabled && this._valueFilter.IsActive) ||
                    (this._conditionFilterEnabled && this._conditionFilter.IsActive);
            }
        }

        /// <summary>
        /// Resets all the filtering parameters.
        /// </summary>
        public virtual void Reset()
        {
            // Disabled parts were already reset when they were disabled, so only the enabled ones
            // need resetting.
            if (this._valueFilterEnabled)
                this._valueFilter.Reset();
            if (this._conditionFilterEnabled)
                this._conditionFilter.Reset();
        }

        /// <summary>
        /// Determines if the specified item matches the filtering criteria.
        /// </summary>
        /// <param name="value">The source item value.</param>
        /// <returns>True if the item passes the filtering critera, false otherwise.</returns>
        public virtual bool Apply(object value)
        {
            // A disabled part never rejects a value. The value passes only when every enabled part
            // accepts it.
            return
                (!this._valueFilterEnabled || (this._valueFilterEnabled && this._valueFilter.Apply(value))) &&
                (!this._conditionFilterEnabled || (this._conditionFilterEnabled && this._conditionFilter.Apply(value)));
        }
        /// <summary>
        /// Gets an object which provides filtering user interface controls for one <see cref="Column"/>.
        /// </summary>
        /// <returns>A <see cref="ColumnFilterEditor"/> that provides UI filtering controls for one <see cref="Column"/></returns>
        public virtual IC1ColumnFilterEditor GetEditor()
        {
            return new ColumnFilterEditor();
        }
        #endregion

        #region ** Public Methods Xml serialization

        /// <summary>
        /// Writes the current filter definition to the specified XmlWriter.
        /// </summary>
        /// <param name="xw">The XmlWriter to write to.</param>
        public virtual void WriteXmlDefinition(XmlWriter xw)
        {
            xw.WriteAttributeString("ValueFilterEnabled", this.ValueFilterEnabled.ToString());
            xw.WriteAttributeString("ConditionFilterEnabled", this.ConditionFilterEnabled.ToString());

            // Only one sub-filter's definition is written, and the condition filter takes
            // precedence when both are active. Its type name is recorded as ActiveFilter for
            // ReadXmlDefinition to dispatch on.
            if (this.ConditionFilter.IsActive)
            {
                xw.WriteAttributeString("ActiveFilter", this.ConditionFilter.GetType().Name);
                this.ConditionFilter.WriteXmlDefinition(xw);
            }
            else if (this.ValueFilter.IsActive)
            {
                xw.WriteAttributeString("ActiveFilter", this.ValueFilter.GetType().Name);
                this.ValueFilter.WriteXmlDefinition(xw);
            }
        }

        /// <summary>
        /// Reads the filter definition from the XmlReader.
        /// </summary>
        /// <param name="xr">The XmlReader to read from.</param>
        public virtual void ReadXmlDefinition(XmlReader xr)
        {
            xr.MoveToContent();
            var dataTypeString = xr.GetAttribute("DataType");

            // A type name that cannot be resolved gives null, and null is then passed to the
            // sub-filter readers.
            Type dataType = dataTypeString != null ? Type.GetType(dataTypeString) : null;

            bool value;
            // Missing or unparsable attributes leave the current enabled flags unchanged. Setting
            // a flag to false resets that part before any values are read.
            if (bool.TryParse(xr.GetAttribute("ValueFilterEnabled"), out value))
                this.ValueFilterEnabled = value;
            if (bool.TryParse(xr.GetAttribute("ConditionFilterEnabled"), out value))
                this.ConditionFilterEnabled = value;

            var activeFilter = xr.GetAttribute("ActiveFilter");
            // Without an ActiveFilter attribute, the name of the first child element is used
            // instead. This moves the reader past the attributes onto that element.
            if (activeFilter == null)
                while (xr.Read())
                    if (xr.NodeType == XmlNodeType.Element)
                    {
                        activeFilter = xr.Name;
                        break;
                    }

            // Matches on the simple names of the base types only. A name that matches neither
            // leaves both sub-filters as they are.
            if(activeFilter == typeof(ConditionFilter).Name)
                this.ConditionFilter.ReadConditions(xr, dataType);
            else if(activeFilter == typeof(ValueFilter).Name)
                this.ValueFilter.ReadValues(xr, dataType);
        }
        
        #endregion

        #region ** Private Fields

        /// <summary>
        /// Both parts start enabled and empty, so a new filter is inactive and accepts every value.
        /// </summary>
        private ValueFilter _valueFilter = new ValueFilter();
        private ConditionFilter _conditionFilter = new ConditionFilter();
        private bool _valueFilterEnabled = true;
        private bool _conditionFilterEnabled = true;

        #endregion

    }
}
