using System;
using System.Xml;
using System.Windows.Forms;
using System.Drawing.Design;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Provides filter capabilities based on up to two conditions per column.
	/// </summary>
	public class ConditionFilter : BaseFilter
    {
        /// <summary>
        /// Gets a value indicating whether any of the conditions is active.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        private bool HasActiveCondition { get { return (Condition1.IsActive || Condition2.IsActive); } }

        Condition _condition1;
		Condition _condition2;
		/// <summary>
		/// Conditions are joined with And unless the XML or the editor sets otherwise; Reset
		/// restores this.
		/// </summary>
		bool _and = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConditionFilter"/> class.
		/// </summary>
		public ConditionFilter()
		{
			// Both conditions live as long as the filter; Reset, ReadConditions and the editor
			// change them in place and never replace them.
			_condition1 = new Condition(this);
			_condition2 = new Condition(this);
		}

        /// <summary>
        /// Reads the active filter settings from the xml.
        /// </summary>
        /// <param name="xmlReader">The <see cref="System.Xml.XmlReader" /> object used to read the grid's presentation
        /// information.</param>
        public override void ReadXmlDefinition(XmlReader xmlReader)
        {
            Type columnDataType = GetDataType(xmlReader);
            ReadConditions(xmlReader, columnDataType);
        }

        /// <summary>
        /// Reads forward until the second Condition element: the first fills Condition1, the next
        /// fills Condition2. Missing or unparsable attributes leave current values untouched. With
        /// fewer than two Condition elements the reader is consumed to its end.
        /// </summary>
        internal void ReadConditions(XmlReader xmlReader, Type columnDataType)
        {
            var condition = Condition1;
            // read current node
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    // AndConditions is read from an element named after the runtime type, which
                    // for this class matches the element name WriteXmlDefinition writes.
                    if (xmlReader.Name == GetType().Name)
                    {
                        bool b;
                        if (bool.TryParse(xmlReader.GetAttribute("AndConditions"), out b))
                            AndConditions = b;
                    }
                    if (xmlReader.Name == "Condition")
                    {
                        ConditionOperator cond;
                        if (Enum.TryParse(xmlReader.GetAttribute("Operator"), out cond))
                            condition.Operator = cond;
                        var parameter = xmlReader.GetAttribute("Parameter");

                        if (parameter != null)
                            condition.Parameter = DecodeXmlValue(parameter, columnDataType);

                        // Stop once Condition2 is filled so the reader does not move past this
                        // filter's content.
                        if (condition != Condition1)
                            break;
                        // balance
                        condition = Condition2; 
                    }
                }
            }
        }

        /// <summary>
        /// Writes the filter settings as XML.
        /// </summary>
        /// <param name="xmlWriter">The <see cref="XmlWriter" /> object used to write the grid's presentation
        /// information.</param>
        public override void WriteXmlDefinition(XmlWriter xmlWriter)
        {
            // only if filter is active
            if (!HasActiveCondition)
                return;

            // node
            xmlWriter.WriteStartElement("ConditionFilter");
            xmlWriter.WriteAttributeString("AndConditions", AndConditions.ToString());

            // Only active conditions are written, so when only Condition2 is active its values are
            // read back into Condition1; Apply gives the same result either way.
            WriteCondition(xmlWriter, Condition1);
            WriteCondition(xmlWriter, Condition2);

            xmlWriter.WriteEndElement();
        }

        void WriteCondition(XmlWriter xmlWriter,Condition cond)
        {
            if (cond.IsActive)
            {
                xmlWriter.WriteStartElement("Condition");
                xmlWriter.WriteAttributeString("Operator", cond.Operator.ToString());
                xmlWriter.WriteAttributeString("Parameter", EncodeXmlValue(cond.Parameter));
                xmlWriter.WriteEndElement();
            }
        }

		/// <summary>
		/// Gets the first filter condition.
		/// </summary>
		public Condition Condition1
		{
			get { return _condition1; }
		}

		/// <summary>
		/// Gets the second filter condition.
		/// </summary>
		public Condition Condition2
		{
			get { return _condition2; }
		}

		/// <summary>
		/// Gets or sets a value that determines whether multiple filters are combined with And (True) or Or (False).
		/// </summary>
		public bool AndConditions
		{
			get { return _and; }
			set { _and = value; }
		}

        /// <summary>
        /// Creates a clone of this instance.
        /// </summary>
        /// <returns>The new instance that is a shallow copy of the current instance.</returns>
        public ConditionFilter Clone()
		{
			// The clone shares the same Condition objects as this instance, so changing a
			// condition through either one affects both.
			return (ConditionFilter)MemberwiseClone();
		}
		#region IColumnFilter Members

		/// <summary>
		/// Gets a boolean value that indicates whether the filter is active (that is, whether it affects filtering the column data in the grid).
		/// </summary>
		public override bool IsActive
		{
			get { return HasActiveCondition; }
		}

		/// <summary>
		/// Resets the Condition 1 and Condition 2 criterias.
		/// </summary>
		public override void Reset()
		{
			_condition1.Clear();
			_condition2.Clear();
			_and = true;
		}

		/// <summary>
		/// Determines whether the value matches the Condition 1 and Condition 2 criterias.
		/// </summary>
		/// <param name="value">The data item to check.</param>
		/// <returns><c>true</c> if the value matches the criterias, <c>false</c> otherwise.</returns>
		public override bool Apply(object value)
		{
			// no filter 1, use filter 2
			if (_condition1.Operator == ConditionOperator.None)
				return _condition2.Apply(value);
			// no filter 2, use filter 1
			if (_condition2.Operator == ConditionOperator.None)
				return _condition1.Apply(value);

			// combine filters
			var v1 = _condition1.Apply(value);
			// A condition with an operator but a null Parameter returns true from its own Apply,
			// so it counts as a match here.
			var v2 = _condition2.Apply(value);
			// Example: with Equals 5 and Equals 7, the value 5 passes under Or (true || false) but
			// fails under And.
			return _and ? v1 && v2 : v1 || v2;
		}

		/// <summary>
		/// Gets the <see cref="ConditionFilterEditor"/> used to edit the filter.
		/// </summary>
		/// <returns>An empty <see cref="IC1ColumnFilterEditor"/> instance.</returns>
		public override IC1ColumnFilterEditor GetEditor()
		{
			return new ConditionFilterEditor();
		}

		#endregion
	}
}
