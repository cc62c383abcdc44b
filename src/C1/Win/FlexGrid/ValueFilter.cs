/*
 * Filters a column by an explicit set of allowed values held in a ValueSet, and saves or restores
 * that set as XML. A null set means the filter is off: IsActive is false, Apply passes everything
 * and WriteXmlDefinition writes nothing. Every value read from XML, set by callers or written back
 * passes through ShowValues, and so through the set's mapping of null to DBNull.Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace C1.Win.FlexGrid
{
	public class ValueFilter : BaseFilter
	{
        /// <summary>
        /// Null when the filter is off. An empty set still counts as active, and then Apply rejects
        /// every value.
        /// </summary>
        private ValueSet m_values;
        private int _valuesLimit;
        internal bool isModified;
        private bool IsUse => m_values != null;

        public override void ReadXmlDefinition(XmlReader xmlReader)
        {
            var dataType = GetDataType(xmlReader);
            ReadValues(xmlReader, dataType);
        }

        /// <summary>
        /// Reads every remaining node of the reader, not just one subtree. IsNull is checked before
        /// IsDBNull, and both take precedence over the Value attribute. A Value element with none
        /// of the three attributes is skipped.
        /// </summary>
        internal void ReadValues(XmlReader reader, Type dataType)
        {
            var values = new List<object>();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Value")
                {
                    if (string.Equals(reader.GetAttribute("IsNull"), "true", StringComparison.OrdinalIgnoreCase))
                    {
 	                    values.Add(null);
                    }
                    else if (string.Equals(reader.GetAttribute("IsDBNull"), "true", StringComparison.OrdinalIgnoreCase))
                    {
                        values.Add(DBNull.Value);
                    }
                    else
                    {
                        var xmlSValue = reader.GetAttribute("Value");
                        if (xmlSValue != null)
                        {
                            values.Add(DecodeXmlValue(xmlSValue, dataType));
                        }
                    }
                }
            }

            ShowValues = values.ToArray();
        }

        public override void WriteXmlDefinition(XmlWriter xmlWriter)
        {   
            if (!IsUse)
            {
                return;
            }

            xmlWriter.WriteStartElement("ValueFilter");

            xmlWriter.WriteStartElement("ShowValues");
            foreach (var value in ShowValues)
            {
                xmlWriter.WriteStartElement("Value");
                // The encoded text is written for null and DBNull too, but ReadValues restores
                // those from the flags below.
                xmlWriter.WriteAttributeString("Value", EncodeXmlValue(value));
                if (value == null)
                {
                    xmlWriter.WriteAttributeString("IsNull", "true");
                }
                else if (value == DBNull.Value)
                {
                    xmlWriter.WriteAttributeString("IsDBNull", "true");
                }
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

		public object[] ShowValues
		{
			// Returns a new array on each call, so changing the array does not change the filter.
			get
			{
				if (m_values != null)
				{
					var ret = new List<object>();
					foreach (var val in m_values)
					{
						ret.Add(val);
					}
					return ret.ToArray();
				}
				return null;
			}
			set
			{            
				// Clearing first means that assigning null turns the filter off. Items are added
				// one by one, so duplicates merge and null items become DBNull.Value.
				m_values = null;

				if (value != null)
				{
					m_values = new ValueSet();
					foreach (var item in value)
					{
						m_values.Add(item);
					}
				}
			}
		}

		public int ValuesLimit
		{
			get { return _valuesLimit; }
			set
			{
				// Non-positive limits clamp to zero, e.g. -5 becomes 0.
				if (value > 0)
				{
					_valuesLimit = value;    
				}
				else
				{
					_valuesLimit = 0;
				}
			}
		}
        public override bool IsActive
        {
            get { return IsUse; }
        }

        public override void Reset()
        {
        	m_values = null;
        }

        public override bool Apply(object value)
        {
            // A value passes if the set holds it directly or, for values other than null and
            // DBNull, holds its ToString form. For example, if the set holds the string "5", the
            // int 5 fails the first check and passes the second.
            return m_values == null || (m_values.Contains(value) || ( value != null && value != DBNull.Value && m_values.Contains(value.ToString()))); 
        }

        public override IC1ColumnFilterEditor GetEditor()
        {
            return new ValueFilterEditor();
        }

	}
}
