using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Collections.Generic;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Dictionary class providing the multi-column interface used as a data source for combo lists.
    /// </summary>
    public class MultiColumnDictionary : ListDictionary, IC1MultiColumnDictionary, IC1MultiColumnDictionary2
    {
        /// <summary>
        /// Each value holds all of its columns as one string joined by '\x00'. The indexer turns
        /// tabs into that separator on write and back into tabs on read.
        /// </summary>
        private int _displayColumn;
        private string _keyColumn;
        private string[] _names;
        private Hashtable _displayValueCache;

        /// <summary>
        /// Initializes the new instance of the <see cref="MultiColumnDictionary"/> class. 
        /// </summary>
        public MultiColumnDictionary(string items)
            : this(items, 0, false)
        {
        }

        /// <summary>
        /// Initializes the new instance of the <see cref="MultiColumnDictionary"/> class. 
        /// </summary>
        /// <param name="items">Contains items separated using '|' character.</param>
        /// <param name="displayColumn">Zero-base column index of displayed value.</param>
        /// <param name="autoKeys">True value indicates that dictionary keys should be auto-generated.</param>
        public MultiColumnDictionary(string items, int displayColumn, bool autoKeys)
        {
            // Clear also empties the display-value cache.
            Clear();
            // A negative display column becomes 0. A column past the last field gives an empty
            // display string.
            if (displayColumn < 0)
                displayColumn = 0;
            _displayColumn = displayColumn;
            // Example: "A|B||C" gives three entries, because empty items are skipped. With
            // autoKeys their keys are 0, 1, 2 as Count grows. Without autoKeys, repeated text
            // overwrites one entry.
            var itemValues = items.Split(new char[] { '|' });
            for (var j = 0; j < itemValues.Length; j++)
            {
                var value = itemValues[j];
                if (value.Length > 0)
                {
                    if (autoKeys)
                    {
                        this[Count] = value;
                    }
                    else
                    {
                        // This goes through the tab-converting indexer, so "Red\t1" is stored as
                        // two columns, "Red" and "1".
                        this[value] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Initializes an instance of the <see cref="MultiColumnDictionary"/> class.
        /// </summary>
        /// <param name="list">List of id/text pairs for the combo list.</param>
        /// <param name="keyColumn">Name of column that values are stored in cells.</param>
        /// <param name="columnNames">Names of columns that values are displayed in list (or null to show all).</param>
        /// <param name="displayColumn">Zero-base column index of displayed value.</param>
        public MultiColumnDictionary(ITypedList list, string keyColumn, string[] columnNames, int displayColumn) 
        {
            if (displayColumn < 0)
                displayColumn = 0;
            _keyColumn = keyColumn;
            _names = columnNames;
            _displayColumn = displayColumn;
            // The list is read before subscribing. Every later list change rebuilds the whole
            // dictionary.
            Populate(list);
            var ibl = list as IBindingList;
            if (ibl != null && ibl.SupportsChangeNotification)
            {
                ibl.ListChanged += OnListChanged;
            }
        }

        /// <summary>
        /// Initializes an instance of the <see cref="MultiColumnDictionary"/> class.
        /// </summary>
        /// <param name="list">List of values for the combo list.</param>
        /// <param name="keyColumn">Name of the column that values are stored in cells.</param>
        public MultiColumnDictionary(ITypedList list, string keyColumn)
            : this(list, keyColumn, null, 0)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="MultiColumnDictionary"/> class.
        /// </summary>
        /// <param name="table">The table of id/text pairs for the list.</param>
        /// <param name="keyColumn">Name of the column that values are stored in cells.</param>
        /// <param name="columnNames">Names of columns that values are displayed in list (or null to show all).</param>
        /// <param name="displayColumn">Zero-base column index of displayed value.</param>
        public MultiColumnDictionary(DataTable table, string keyColumn, string[] columnNames, int displayColumn) 
            : this(table.DefaultView, keyColumn, columnNames, displayColumn)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="MultiColumnDictionary"/> class.
        /// </summary>
        /// <param name="table">The table of id/text pairs for the list.</param>
        /// <param name="keyColumn">Name of the column that values are stored in cells.</param>
        public MultiColumnDictionary(DataTable table, string keyColumn)
            : this(table.DefaultView, keyColumn, null, 0)
        {
        }

        /// <summary>
        /// Removes all keys and values from the <see cref="MultiColumnDictionary"/>.
        /// </summary>
        public new void Clear()
        {
            if (_displayValueCache != null)
            {
                _displayValueCache.Clear();
            }
            base.Clear();
        }

        /// <summary>
        /// Adds an entry with the specified key and value to the <see cref="MultiColumnDictionary"/>.
        /// </summary>
        /// <param name="key">The <see cref="Object"/> to use as the key of the entry to add.</param>
        /// <param name="value">The <see cref="Object"/> to use as the value of the entry to add. The value can be null.</param>
        public new void Add(object key, object value)
        {
            // Tabs are converted here as well, so Add and the indexer store the same form.
            // ListDictionary.Add throws on a duplicate key.
            if (value != null && value.ToString().Contains("\t"))
            {
                base.Add(key, value.ToString().Replace("\t", "\x00"));
            }
            else
            {
                base.Add(key, value);
            }
            _displayValueCache?.Remove(key);
        }

        /// <summary>
        /// Gets or sets entry with the specified key.
        /// </summary>
        /// <param name="i">The key whose value to get or set.</param>
        public new object this[object i]
        {
			get
			{
				// Tabs are restored on read. A missing key returns null.
				if (base[i] != null)
				{
					return base[i].ToString().Replace("\x00", "\t");
				}
				else
				{
					return null;
				}
			}
			set
			{
				if (value != null)
				{
					base[i] = value.ToString().Replace("\t", "\x00");
				}
				else
				{
					base[i] = null;
				}
				_displayValueCache?.Remove(i);
			}
		}

        #region IC1MultiColumnDictionary interface.

        string IC1MultiColumnDictionary.GetDisplayValue(object key)
        {
            // Display texts are cached per key on first use. Clear empties the cache, Add and the
            // indexer drop the written key, and Populate calls Clear, so a list rebuild refreshes it.
            if (_displayValueCache != null)
            {
                var resolved = (string)_displayValueCache[key];
                if (resolved != null)
                {
                    return resolved;
                }
            }
            if (!(base[key] is string fields))
            {
                return string.Empty;
            }
            // Example: "1\x00Red" with display column 1 resolves to "Red".
            var values = fields.Split(new[] { '\x00' });
            if (_displayColumn < values.Length)
            {
                var resolved = values[_displayColumn];
                if (_displayValueCache == null)
                {
                    _displayValueCache = new Hashtable();
                }
                _displayValueCache[key] = resolved;
                return resolved;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns value of the specific column within the dictionary item.
        /// </summary>
        /// <param name="key">Identifier of the dictionary item to get value of.</param>
        /// <param name="columnIndex">Column within dictionary entry to read value of.</param>
        public string GetColumnValue(object key, int columnIndex)
        {
            var values = GetColumns(key);
            // An index past the last column, or a missing key, yields an empty string.
            if (values != null && columnIndex < values.Length)
            {
                return values[columnIndex];
            }
            return "";
        }

        #endregion

        #region Row values

        internal string[] GetColumns(object value)
        {
            if (base[value] != null)
            {
                // Splits on the raw separator. This returns null when the key is absent.
                return base[value].ToString().Split(new[] { '\x00' });
            }
            return null;
        }

        #endregion

        #region Population from a typed list

        private void Populate(ITypedList list)
        {
            Clear();
            PropertyDescriptorCollection props = list.GetItemProperties(null);
            // The key property and value columns are found by name. With no names given, every
            // item property becomes a column in descriptor order.
            PropertyDescriptor idProp = props[_keyColumn];
            List<PropertyDescriptor> valueProps = [];
            if (_names != null)
            {
                foreach (var name in _names)
                {
                    valueProps.Add(props[name]);
                }
            }
            else
            {
                foreach (PropertyDescriptor pd in props)
                {
                    valueProps.Add(pd);
                }
            }
            foreach (var item in (IList)list)
            {
                StringBuilder value = new();
                for (int i = 0; i < valueProps.Count; i++)
                {
                    if (i > 0)
                    {
                        value.Append('\x00');
                    }
                    // A null property value formats as an empty string, so the column count stays
                    // the same for every row.
                    value.AppendFormat("{0}", valueProps[i].GetValue(item));
                }
                object key = idProp.GetValue(item);
                // Writes bypass the tab conversion. A repeated key value keeps the last row.
                base[key] = value.ToString();
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            Populate(sender as ITypedList);
        }

        private object GetValue(PropertyDescriptor pd, object item)
        {
            object v = pd.GetValue(item);
            if (pd.PropertyType.IsEnum && v != null)
            {
                v = Enum.Parse(pd.PropertyType, v.ToString(), true);
            }
            return v;
        }

        #endregion
    }
}
