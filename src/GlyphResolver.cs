/*
 * Decides which filter glyph a grid header cell shows, opens the filter editor for a column, and
 * saves and restores column filters as XML. GetGlyph and ShowEditor both go through
 * GetColumnFilter, so neither finds a filter while column filtering is off or for fixed columns.
 * SaveFilters writes a ColumnFilters root with one child element per column whose active filter
 * implements IC1ColumnFilter2. LoadFilters resets the existing filters and then passes each child
 * element to ReadDefinition. ReadDefinition rebuilds the filter from the element's type name, and
 * FindColumn picks the column that receives it by ranking candidates on name, index, data type and
 * shown values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Text;
using System.IO;
using System.Reflection;
using C1.Win.FlexGrid;

internal class GlyphResolver
{
	internal C1FlexGridBase Grid;
	private bool _columnFiltersEnabled = false;
	private bool _rowFiltersEnabled = false;
	/// <summary>
	/// Holds the last editor form that was actually shown. ShowEditor opens a new one only when
	/// this is null or IsClosed, so a click while an editor is open shows nothing.
	/// </summary>
	private FilterEditorForm _filterForm;

	internal GlyphResolver(C1FlexGridBase flex)
	{
		Grid = flex;
	}

	internal bool ColumnFiltersEnabled
	{
		get { return _columnFiltersEnabled; }
		// Filters are reapplied as soon as the flag changes, because GetColumnFilter returns null
		// for every column while the flag is false. Setting the same value does nothing.
		set
		{
			if (value != _columnFiltersEnabled)
			{
				_columnFiltersEnabled = value;
				Grid.ApplyFilters();
			}
		}
	}

	internal bool RowFiltersEnabled
	{
		get { return _rowFiltersEnabled; }
		set
		{
			if (value != _rowFiltersEnabled)
			{
				_rowFiltersEnabled = value;
				Grid.ApplyFilters();
			}
		}
	}

	/// <summary>
	/// An active filter wins over every other case. Otherwise the editor glyph depends on
	/// ShowFilterIcon, and any case that yields no filter glyph, including a column without a
	/// filter, falls back to Ascending.
	/// </summary>
	internal GlyphEnum GetGlyph(int row, int col)
	{
		IC1ColumnFilter filter = GetColumnFilter(col);

		if (filter != null)
		{
			if (filter.IsActive)
				return GlyphEnum.FilteredColumn;
			else if (Grid.ShowFilterIcon == FilterIconVisibility.InMergedHeader)
			{
                var mr = (Grid as C1FlexGrid).GetMergedRange(row, col);
                // In a merged header, the icon shows only while the mouse is over the merged range
                // and that range also covers row Grid.Rows.GetGlyphRowIndex() of this column.
                if (mr.Contains(Grid.HoverCell.Y, Grid.HoverCell.X) && mr.Contains(Grid.Rows.GetGlyphRowIndex(), col) &&
                    Grid.Rows.GlyphVisible)
                    return GlyphEnum.FilterEditor;
			}
			else if (Grid.ShowFilterIcon == FilterIconVisibility.Always)
			{
				if (col >= Grid.Cols.Fixed && col < Grid.Cols.Count)
					return GlyphEnum.FilterEditor;
			}
		}
		return GlyphEnum.Ascending;
	}

	/// <summary>
	/// Returns null while column filters are off, or for a fixed or out-of-range column. For
	/// example, with 1 fixed column, col 0 gives null and col 1 gives Cols[1].Filter.
	/// </summary>
	internal IC1ColumnFilter GetColumnFilter(int col)
	{
		if (_columnFiltersEnabled && col >= Grid.Cols.Fixed && col < Grid.Cols.Count)
			return Grid.Cols[col].Filter;
		return null;
	}

	internal void ShowEditor(HitTestInfo hti)
	{
		IC1ColumnFilter filter = GetColumnFilter(hti.Column);

		if (filter != null)
		{
			// The cell rectangle is converted to screen coordinates because FilterEditorForm.Show
			// places the form in screen space just below it.
			Rectangle rc = Grid.GetCellRectDisplay(hti.Row, hti.Column);
			rc = Grid.RectangleToScreen(rc);

			FilterEditorForm form = new FilterEditorForm();

            // apply the grid's theme to the editor form
            C1FlexGrid cfg = Grid as C1FlexGrid;
            if (cfg != null && cfg.Theme != null)
            {
                new ThemeReader(cfg.Theme).ApplyThemeToControlTree(form);
            }
            
            // A new form is built and themed on every call, but it is shown and remembered only
            // when no earlier editor is still open.
            if (_filterForm == null || _filterForm.IsClosed)
			{
				form.Show(Grid, hti.Column, rc, filter);
				_filterForm = form;
			}
		}
	}

	/// <summary>
	/// Uses the type of the first DataMap value in place of DataType, because a mapped column
	/// displays those values. An empty or null DataMap leaves DataType.
	/// </summary>
	internal static Type GetColumnType(C1.Win.FlexGrid.Column col)
	{
		Type dt = col.DataType;

		IDictionary dm = col.DataMap;
		if (dm != null)
		{
			foreach (object v in dm.Values)
			{
				dt = v.GetType();
				break;
			}
		}

		return dt;
	}

	internal string SaveFilters()
	{
		StringBuilder sb = new StringBuilder();
		// No XML declaration is written, and Entitize writes newlines inside values as character
		// references.
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Encoding = Encoding.UTF8;
		settings.NewLineHandling = NewLineHandling.Entitize;
		settings.OmitXmlDeclaration = true;

		using (XmlWriter writer = XmlWriter.Create(sb, settings))
		{
			WriteFilters(writer);
		}
		return sb.ToString();
	}

	internal void WriteFilters(XmlWriter writer)
	{
		writer.WriteStartElement("ColumnFilters");
		foreach (Column col in Grid.Cols)
		{
			// Columns without an active IC1ColumnFilter2 get no element at all, so after
			// LoadFilters resets them they stay unfiltered.
			IC1ColumnFilter2 filter = col.ActiveFilter as IC1ColumnFilter2;
			if (filter != null)
			{
				Type filterType = filter.GetType();
				// The element name is the filter's class name and TypeNamespace holds its
				// namespace. ReadDefinition joins the two to find the type again.
				writer.WriteStartElement(filterType.Name);
				writer.WriteAttributeString("TypeNamespace", filterType.Namespace);
				// The index is stored relative to the fixed columns. For example, index 3 with 1
				// fixed column is written as 2, and ReadDefinition adds Fixed back.
				int colind = col.Index - Grid.Cols.Fixed;
				writer.WriteAttributeString("ColumnIndex", colind.ToString());
				if (!string.IsNullOrEmpty(col.Name))
					writer.WriteAttributeString("ColumnName", col.Name);
				if (col.DataType != null)
					writer.WriteAttributeString("DataType", col.DataType.ToString());
				if (col.AllowFiltering != AllowFiltering.Default)
					writer.WriteAttributeString("AllowFiltering", col.AllowFiltering.ToString());

                // These filters write just their inner content; wrapping them in
                //  a root tag could produce invalid markup.
                if (filter is ColumnFilter || filter is ValueFilter || filter is ConditionFilter)
                {
                    filter.WriteXmlDefinition(writer);
                }
                else
				    WriteFilterDefinition(writer, writer.Settings, filter);
				writer.WriteEndElement();
			}
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// The filter writes into a throwaway document, wrapped in an element named after its class.
	/// That document is read back, and the wrapper's attributes and inner XML are copied onto the
	/// element WriteFilters has open, so no extra nesting level appears.
	/// </summary>
	private static void WriteFilterDefinition(XmlWriter writer, XmlWriterSettings settings, IC1ColumnFilter2 filter)
	{
		string filterTagName = filter.GetType().Name;
		StringBuilder sb = new StringBuilder();
		using (XmlWriter buildWriter = XmlWriter.Create(sb, settings))
		{
			buildWriter.WriteStartElement(filterTagName);
			filter.WriteXmlDefinition(buildWriter);
			buildWriter.WriteEndElement();
		}
		using (StringReader sr = new StringReader(sb.ToString()))
		{
			using (XmlReader reader = XmlReader.Create(sr))
			{
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element && reader.Name == filterTagName)
					{
						writer.WriteAttributes(reader, false);
						// ReadInnerXml moves the reader past the wrapper's content, so nested
						// elements with the same name are not visited again.
						writer.WriteRaw(reader.ReadInnerXml());
					}
				}
			}
		}
	}

	/// <summary>
	/// The first Read lands on one filter element handed over by LoadFilters, so reader.Name is the
	/// saved filter class name and the attributes are the ones WriteFilters wrote.
	/// </summary>
	private void ReadDefinition(XmlReader reader)
	{
		while (reader.Read())
		{
			string filterClassName = reader.Name;
			string colName = reader.GetAttribute("ColumnName");
			int colIndex = -1;
			if (int.TryParse(reader.GetAttribute("ColumnIndex"), out colIndex))
				colIndex += Grid.Cols.Fixed;
			string dataTypeTest = reader.GetAttribute("DataType");
			Type dataType = GetDataType(dataTypeTest);
			AllowFiltering colAF = AllowFiltering.Default;
			Enum.TryParse<AllowFiltering>(reader.GetAttribute("AllowFiltering"), true, out colAF);
			IC1ColumnFilter2 filter = null;

			string typeNamespace = reader.GetAttribute("TypeNamespace");
			string fullName = typeNamespace == null ? filterClassName : typeNamespace + Type.Delimiter + filterClassName;
			// Lookup order is the saved namespace, then this class's namespace, then the entry
			// assembly by full name and then by simple name, then every loaded assembly. The first
			// hit wins.
			Type filterType = Type.GetType(fullName);
			if (filterType == null)
			{
				string defaultNamespace = GetType().Namespace;
				filterType = Type.GetType(defaultNamespace + Type.Delimiter + filterClassName);

				if (filterType == null)
				{
					Assembly app = Assembly.GetEntryAssembly();
					if (app != null)
					{
						// search in first Assembly
						filterType = app.GetType(fullName);
						if (filterType == null)
						{
							filterType = app.GetTypes().FirstOrDefault(x => x.Name == filterClassName);
						}
					}
					if (filterType == null)
					{
						//search in all Assemblies
						foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
						{
							filterType = asm.GetType(fullName);
							if (filterType != null)
								break;

							if (filterType == null)
							{
								filterType = asm.GetTypes().FirstOrDefault(x => x.Name == filterClassName);
							}

							if(filterType != null) 
								break;
						}
					}
					
					// When no type is found at all, the matched column's existing Filter becomes
					// the target, provided it implements IC1ColumnFilter2.
					if (filterType == null)
					{
						Column _col = FindColumn(colName, colIndex, dataType, null);
						if (_col != null)
							filter = _col.Filter as IC1ColumnFilter2;
					}
				}
			}

			if (filterType != null)
			{
				// Creates the filter through its parameterless constructor. If the result is not
				// an IC1ColumnFilter2, filter is null and the element is skipped.
				filter = filterType.Assembly.CreateInstance(filterType.FullName) as IC1ColumnFilter2;
			}

			if (filter != null)
			{
				using (XmlReader filterReader = reader.ReadSubtree())
				{
					// When the saved DataType matched no grid column, the attribute is removed
					// from a copy of the element, so a built-in filter does not read a type the
					// grid lacks.
					if (dataType == null && (filter is BaseFilter || filter is ColumnFilter))
					{
						filterReader.MoveToContent();
						var doc = new XmlDocument();
						doc.LoadXml(filterReader.ReadOuterXml());
						doc.DocumentElement.RemoveAttribute("DataType");
						using (XmlNodeReader ns = new XmlNodeReader(doc))
						{
							filter.ReadXmlDefinition(ns);
						}
					}
					else
					{
						filter.ReadXmlDefinition(filterReader);
					}
				}
				// The shown values let FindColumn tell apart columns that share a name or an
				// index.
				object[] filterList = null;
				
				ValueFilter vfilter = filter as ValueFilter;
				if (vfilter != null)
				{
					filterList = vfilter.ShowValues;
				}
				else
				{
					ColumnFilter columnfilter = filter as ColumnFilter;
					if (columnfilter != null)
						filterList = columnfilter.ValueFilter.ShowValues; // This could have multiple columns but it's the best hope.
				}

				Column col = FindColumn(colName, colIndex, dataType, filterList);

				if (col != null)
				{
					col.AllowFiltering = colAF;
					col.Filter = filter;
					// Only a reused existing filter triggers ApplyFilters here. A newly created
					// filter is just assigned.
					if (filterType == null && filter.IsActive)
						Grid.ApplyFilters();
				}
			}
			else
				reader.Skip();
		}
	}

	/// <summary>
	/// Resolves the saved type name only by matching it against the grid's own column types. For
	/// example, "System.Int32" resolves only if some column's DataType is int; otherwise the result
	/// is null.
	/// </summary>
	private Type GetDataType(string dataType)
	{
		if (!string.IsNullOrEmpty(dataType))
		{
			foreach (Column col in Grid.Cols)
			{
				if (col.DataType?.ToString() == dataType)
					return col.DataType;
			}
		}
		return null;
	}

	/// <summary>
	/// True only when the value filter lists at least one shown value and every one of them occurs
	/// in col.
	/// </summary>
	private bool CompareColumnValues(Column col, ColumnFilter filter)
	{
		return CompareActiveFilter(filter) && CompareShowValues(col, filter.ValueFilter.ShowValues);
	}

	private bool CompareActiveFilter(ColumnFilter filter)
	{
		return filter.ValueFilter.ShowValues != null && filter.ValueFilter.ShowValues.Length > 0;
	}

	/// <summary>
	/// Returns false at the first value found neither in any non-fixed row of col nor in its
	/// DataMap, and an empty array returns true. A match is a reference match, null against DBNull
	/// either way, or equal ToString, so the int 5 matches the string "5".
	/// </summary>
	private bool CompareShowValues(Column col, object[] gridValues)
	{
		int _colIndex = col.Index;
		for (int i = 0; i < gridValues.Length; i++)
		{
			int row = Grid.Rows.Fixed;
			bool foundInDataMap = false;

			// Is showValue same with column`s value
			for (; row < Grid.Rows.Count; row++)
			{
				if (gridValues[i] == Grid[row, _colIndex] ||
				   gridValues[i] is DBNull && Grid[row, _colIndex] == null ||
				   gridValues[i] == null && Grid[row, _colIndex] is DBNull ||
				   gridValues[i] != null && Grid[row, _colIndex] != null &&
				   gridValues[i].ToString() == Grid[row, _colIndex].ToString())
					break;
			}

			// Is showValue same with column`s DataMap value
			if (col.DataMap != null)
			{
				foreach (object o in col.DataMap.Values)
				{
					if (gridValues[i] == o ||
						gridValues[i] is DBNull && o == null ||
						gridValues[i] == null && o is DBNull ||
						gridValues[i] != null && o != null &&
						gridValues[i].ToString() == o.ToString())
					{
						foundInDataMap = true;
						break;
					}
				}
			}

			// row equals Count only when the row scan found no matching cell.
			if (row == Grid.Rows.Count && !foundInDataMap)
				return false;
		}
		return true;
	}

	/// <summary>
	/// Collects every column named colName in index order, with each IndexOf search starting just
	/// past the previous match.
	/// </summary>
	private List<Column> FindColumns(string colName)
	{
		List<Column> cols = new List<Column>();
		if (Grid.Cols.Contains(colName))
		{
			cols.Add(Grid.Cols[colName]);
			while (Grid.Cols.IndexOf(colName, cols[cols.Count - 1].Index + 1) > -1)
			{
				cols.Add(Grid.Cols[Grid.Cols.IndexOf(colName, cols[cols.Count - 1].Index + 1)]);
			}
		}
		return cols;
	}

	internal void LoadFilters(string state)
	{
		// applyChanges becomes true whenever the grid has any column, even one without an active
		// filter. So existing filtering is cleared before the early return, and an empty state
		// removes all filters.
		bool applyChanges = false;
		foreach (Column col in Grid.Cols)
		{
			col.ActiveFilter?.Reset();
			applyChanges = true;
		}
		if (applyChanges)
			Grid.ApplyFilters();

		if (string.IsNullOrEmpty(state))
			return;

		using (var reader = new StringReader(state))
		{
			using (XmlReader xreader = XmlReader.Create(reader))
			{
				while (xreader.Read())
				{
					// Depth 1 selects the children of the ColumnFilters root. Each gets its own
					// subtree reader, so ReadDefinition cannot read past its element.
					if (xreader.NodeType == XmlNodeType.Element && xreader.Depth == 1)
					{
						using (XmlReader nodereader = xreader.ReadSubtree())
						{
							ReadDefinition(nodereader);
						}
					}
				}
			}
		}
	}

    private bool CompareFilterRole(ColumnFilter filter, Column col)
    {
        // && binds tighter than ||, so an active condition part alone is enough, while an active
        // value part also needs all its shown values present in col.
        return filter.ConditionFilter.IsActive || filter.ValueFilter.IsActive && CompareColumnValues(col, filter);
    }

    /// <summary>
    /// Uses the strongest combination of known clues first and then relaxes it. For example, with
    /// name "Price", index 3, a type and values, it prefers a "Price" column at 3 with that type
    /// and values, then any "Price" column with that type and values, then one with those values,
    /// then index and type, type only, index only, and last Grid.Cols["Price"].
    /// </summary>
    private Column FindColumn(string colName, int colIndex, Type dataType, object[] valueFilter)
    {
        bool hasColFilterName = !string.IsNullOrEmpty(colName);
        bool hasColIndex = IsValidColumnIndex(colIndex);
        bool hasDataType = (dataType != null);
        bool hasValueFilter = (valueFilter != null && valueFilter.Length > 0);

        if (hasColFilterName && hasColIndex && hasDataType && hasValueFilter)
        {
            List<Column> cols = FindColumns(colName);
            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i].Index == colIndex && cols[i].DataType == dataType && CompareShowValues(cols[i], valueFilter))
                    return cols[i];
            }

            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i].DataType == dataType && CompareShowValues(cols[i], valueFilter))
                    return cols[i];
            }
            for (int i = 0; i < cols.Count; i++)
            {
                if (CompareShowValues(cols[i], valueFilter))
                    return cols[i];
            }

            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i].Index == colIndex && cols[i].DataType == dataType)
                    return cols[i];
            }
            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i].DataType == dataType)
                    return cols[i];
            }
            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i].Index == colIndex)
                    return cols[i];
            }
            return Grid.Cols[colName];
        }
        else if (hasColFilterName && hasColIndex && hasDataType)
        {
            List<Column> cols = FindColumns(colName);
            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i].Index == colIndex && cols[i].DataType == dataType)
                    return cols[i];
            }
            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i].DataType == dataType)
                    return cols[i];
            }
            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i].Index == colIndex)
                    return cols[i];
            }
            return Grid.Cols[colName];
        }
        else if (hasColFilterName && hasColIndex && hasValueFilter)
        {
            List<Column> cols = FindColumns(colName);
            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i].Index == colIndex && CompareShowValues(cols[i], valueFilter))
                    return cols[i];
            }
            for (int i = 0; i < cols.Count; i++)
            {
                if (CompareShowValues(cols[i], valueFilter))
                    return cols[i];
            }
            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i].Index == colIndex)
                    return cols[i];
            }
            return Grid.Cols[colName];
        }
        else if (hasColFilterName && hasColIndex)
        {
            List<Column> cols = FindColumns(colName);
            for (int i = 0; i < cols.Count; i++)
            {
                if (cols[i].Index == colIndex)
                    return cols[i];
            }
            return Grid.Cols[colName];
        }
        else if (hasColFilterName && hasValueFilter)
        {
            List<Column> cols = FindColumns(colName);
            for (int i = 0; i < cols.Count; i++)
            {
                if (CompareShowValues(cols[i], valueFilter))
                    return cols[i];
            }
            return Grid.Cols[colName];
        }
        else if (hasColIndex && hasValueFilter)
        {
            // Without a name, the column at the saved index is tried first, then every grid column
            // from index 0, fixed ones included, by shown values.
            if (CompareShowValues(Grid.Cols[colIndex], valueFilter))
                return Grid.Cols[colIndex];

            // fallback to search all matching columns 
            for (int i = 0; i < Grid.Cols.Count; i++)
            {
                if (CompareShowValues(Grid.Cols[i], valueFilter))
                    return Grid.Cols[i];
            }
            return Grid.Cols[colIndex];
        }
        else if (hasColFilterName)
        {
            return Grid.Cols[colName];
        }
        else if (hasColIndex)
        {
            return Grid.Cols[colIndex];
        }

        // Neither a name nor a valid index is known, so ReadDefinition assigns the filter to no
        // column.
        return null;
    }

    private bool IsValidColumnIndex(int colIndex)
    {
        // Fixed columns count as valid here, unlike in GetColumnFilter.
        return colIndex > -1 && colIndex < Grid.Cols.Count;
    }
}
