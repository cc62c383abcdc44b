using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Collections;
using System.Text;
using System.Collections.Generic;

using C1.Win.FlexGrid.Util.Styles;

using Res = C1.Win.FlexGrid.RuntimeStrings;

namespace C1.Win.FlexGrid
{
    public partial class CellStyleCollection
	{
		#region Built-in styles
		/// <exclude/>
		[C1Description("CSC.Normal", "Gets the default style used to paint scrollable cells.")]
		public CellStyle Normal
		{
			get { return this[CellStyleEnum.Normal]; }
		}
		/// <exclude/>
		[C1Description("CSC.Alternate", "Gets the style used to paint scrollable cells in alternate rows.")]
		public CellStyle Alternate
		{
			get { return this[CellStyleEnum.Alternate]; }
		}
		/// <exclude/>
		[C1Description("CSC.Hover", "Gets the style used to paint hovered cells.")]
		public CellStyle Hover
		{
			get { return this[CellStyleEnum.Hover]; }
		}
		/// <exclude/>
		[C1Description("CSC.Fixed", "Gets the style used to paint fixed cells.")]
		public CellStyle Fixed
		{
			get { return this[CellStyleEnum.Fixed]; }
		}
		/// <exclude/>
		[C1Description("CSC.SelectedColumnHeader", "Gets the style used to paint selected column headers.")]
		public CellStyle SelectedColumnHeader
		{
			get { return this[CellStyleEnum.SelectedColumnHeader]; }
		}
		/// <exclude/>
		[C1Description("CSC.SelectedRowHeader", "Gets the style used to paint selected row headers.")]
		public CellStyle SelectedRowHeader
		{
			get { return this[CellStyleEnum.SelectedRowHeader]; }
		}
		/// <exclude/>
		[C1Description("CSC.Highlight", "Gets the style used to paint highlighted selected cells.")]
		public CellStyle Highlight
		{
			get { return this[CellStyleEnum.Highlight]; }
		}
		/// <exclude/>
		[C1Description("CSC.Focus", "Gets the style used to paint the current cell when the control has focus.")]
		public CellStyle Focus
		{
			get { return this[CellStyleEnum.Focus]; }
		}
		/// <exclude/>
		[C1Description("CSC.Editor", "Gets the style used to paint the cell being edited.")]
		public CellStyle Editor
		{
			get { return this[CellStyleEnum.Editor]; }
		}
		/// <exclude/>
		[C1Description("CSC.Search", "Gets the style used to paint the cell selected while auto-searching.")]
		public CellStyle Search
		{
			get { return this[CellStyleEnum.Search]; }
		}
		/// <exclude/>
		[C1Description("CSC.Frozen", "Gets the style used to paint frozen cells.")]
		public CellStyle Frozen
		{
			get { return this[CellStyleEnum.Frozen]; }
		}
		/// <exclude/>
		[C1Description("CSC.FrozenAlternate", "Gets the style used to paint frozen cells in alternate rows.")]
		public CellStyle FrozenAlternate
		{
			get { return this[CellStyleEnum.FrozenAlternate]; }
		}
		/// <exclude/>
		[C1Description("CSC.NewRow", "Gets the style used to paint cells in the new row at the bottom of the grid.")]
		public CellStyle NewRow
		{
			get { return this[CellStyleEnum.NewRow]; }
		}
		/// <exclude/>
		[C1Description("CSC.EmptyArea", "The BackColor and CellBorder.Color properties of this style are used to paint the empty area of the grid.")]
		public CellStyle EmptyArea
		{
			get { return this[CellStyleEnum.EmptyArea]; }
		}
		/// <exclude/>
		[C1Description("CSC.FilterEditor", "Gets the style used to paint the filter editor.")]
		public CellStyle FilterEditor
		{
			get { return this[CellStyleEnum.FilterEditor]; }
		}
		/// <exclude/>
		[C1Description("CSC.Footer", "Gets the style used to paint the footers.")]
		public CellStyle Footer
		{
			get { return this[CellStyleEnum.Footer]; }
		}
		#endregion

		/// <summary>
		/// Gets a <see cref="CellStyle"/> object from the collection by its index.
		/// </summary>
		/// <param name="index">Index of a style.</param>
		public CellStyle this[int index]
		{
			// Returns a new wrapper on every call, so two reads of the same index give different
			// CellStyle objects over one Style.
			get { return new CellStyle((Style)Items[index]); }
		}

		/// <summary>
		/// Gets a <see cref="CellStyle"/> object from the collection by its index.
		/// </summary>
		/// <param name="index">Index of a style.</param>
		public CellStyle this[CellStyleEnum index]
		{
			// Relies on the enum value being the position in Items. ResetStyles adds one style per
			// name in Enum.GetNames order, which is sorted by value, so this holds while the
			// values run 0, 1, 2...
			get { return this[(int)index]; }
		}

		/// <summary>
		/// Gets a <see cref="CellStyle"/> object from the collections by its name.
		/// </summary>
		/// <param name="name">Name of the style.</param>
		/// <returns>A <see cref="CellStyle"/> by its name.</returns>
		public CellStyle this[string name]
		{
			get 
			{
				// Unknown names return null rather than throwing. Matching is case-insensitive, as
				// in FindIndex.
				if (FindIndex(name) < 0)
					return null;
				return new CellStyle(Context.FindStyle(name));
			}
		}

#region ICollection members
		/// <include file='Doc/SettingsCollection.xml' path='CRDoc/Member[@name="Count"]/*'/>
		[Browsable(false)]
		public int Count
		{
			get { return Items.Count; }
		}
		#endregion

		/// <summary>
		/// Adds a new style to the collection.
		/// </summary>
		/// <param name="name">Name of the style.</param>
		/// <param name="basedOn">Another style to use as a base style.</param>
		/// <returns>A <see cref="CellStyle"/> object.</returns>
		public CellStyle Add(string name, CellStyle basedOn)
		{
			// A null or empty name gives a style that is never added to Items, so it is not
			// counted, indexed or written by BuildString.
			if (name == null || name.Length == 0)
				return new CellStyle(CreateUnnamedStyle());

			// If the name already exists in any letter case, that style is returned unchanged and
			// basedOn is ignored.
			int index = FindIndex(name);
			if (index >= 0)
				return this[index];

			// Names with '{' or '}' are rejected because those braces delimit entries in
			// BuildString and ParseString.
			if (!IsValidStyleName(name))
				throw new ArgumentException(Res.Errors.InvalidStyleName);

			// The parent is always Normal. basedOn only contributes attributes through
			// CopyAttributesFrom, after the style is already in Items.
			Style style = Context.CreateStyle(name, Normal._style);

			Items.Add(style);

			if (basedOn != null)
			style.CopyAttributesFrom(basedOn._style, false, true);

			return new CellStyle(style);
		}

		internal CellStyle AddExisting(CellStyle style)
		{
			Style wrapped = style._style;
			// No name check is done here, unlike Add. The caller must pass a style whose name is
			// not already in the collection.
			Context.styles.Add(wrapped.GetName(), wrapped);
			Items.Add(wrapped);
			return style;
		}

		/// <summary>
		/// Adds a new style to the collection.
		/// </summary>
		/// <param name="name">Name of the style.</param>
		/// <param name="basedOn">Name of another style to use as a base style.</param>
		/// <returns>A <see cref="CellStyle"/> object.</returns>
		public CellStyle Add(string name, string basedOn)
		{
			// An unknown basedOn name yields null from the indexer, so the style is built from
			// Normal alone.
			return Add(name, this[basedOn]);
		}

		/// <summary>
		/// Adds a new style to the collection.
		/// </summary>
		/// <param name="name">Name of the style.</param>
		/// <returns>A <see cref="CellStyle"/> object.</returns>
		public CellStyle Add(string name)
		{
			return Add(name, (CellStyle)null);
		}

		/// <summary>
		/// Removes a <see cref="CellStyle"/> object from the collection by its index.
		/// </summary>
		/// <param name="index">Index of a style.</param>
		public void Remove(int index)
		{
			// The first 23 entries are the built-in styles and cannot be removed. BuildStringFrom
			// and GetDataMaps skip the same 23.
			const int len = 23 /* built-in styles */;
			if (index < len)
				throw new IndexOutOfRangeException(Res.Errors.CannotRemoveBuiltinStyle);

			// Without a grid nothing is removed, and the style stays in Items.
			if (Grid == null)
				return;

			// Every column, row and cell reference to this style is cleared before the style
			// leaves the context and Items. The cell pass costs rows × columns.
			Style st = (Style)Items[index];

			// columns
			for (int i = 0; i < Grid.Cols.Count; i++)
				if (Grid.Cols[i].cellStyle == st)
					Grid.Cols[i].cellStyle = null;
			
			// rows
			for (int i = 0; i < Grid.Rows.Count; i++)
				if (Grid.Rows[i].cellStyle == st)
					Grid.Rows[i].cellStyle = null;

			// cells
			for (int r = 0; r < Grid.Rows.Count; r ++)
				for (int c = 0; c < Grid.Cols.Count; c++)
					if (Grid.GetStyle(r, c) == st)
						Grid.SetStyle(r, c, null);
	
			// The style leaves the context first and then Items, so both reads use the same
			// still-valid index.
			Context.RemoveStyle((Style)Items[index]);
			Items.RemoveAt(index);
		}

		/// <summary>
		/// Removes a <see cref="CellStyle"/> object from the collection by its name.
		/// </summary>
		/// <param name="name">Name of a style.</param>
		public void Remove(string name)
		{
			int index = FindIndex(name);
			if (index < 0)
				throw new IndexOutOfRangeException(Res.Errors.StyleNotFound);
			Remove(index);
		}

		/// <summary>
		/// Removes a <see cref="CellStyle"/> object from the collection.
		/// </summary>
		/// <param name="style">A <see cref="CellStyle"/> object to remove.</param>
		public void Remove(CellStyle style)
		{
			int index = IndexOf(style);
			if (index < 0)
				throw new IndexOutOfRangeException(Res.Errors.StyleNotFound);
			Remove(index);
		}

		/// <include file='Doc/SettingsCollection.xml' path='CRDoc/Member[@name="Clear"]/*'/>
		public void Clear()
		{
			// With no grid attached, Clear does nothing, and custom styles are kept.
			if (Grid == null)
				return;

			// Kept in a local because SetGrid(null) below clears the field.
			GridContext grid = Grid;

			for (int r = 0; r < grid.Rows.Count; r++)
			{
				grid.Rows[r].cellStyle = null;
				grid.Rows[r].fixedCellStyle = null;
			}

			for (int c = 0; c < grid.Cols.Count; c++)
			{
				grid.Cols[c].cellStyle = null;
				grid.Cols[c].fixedCellStyle = null;
			}

			for (int r = 0; r < grid.Rows.Count; r++)
				for (int c = 0; c < grid.Cols.Count; c++)
					Grid.SetStyle(r, c, null);

			// Detaching first removes the handler from the old context before ResetStyles replaces
			// it. Reattaching subscribes to the new context and repaints.
			SetGrid(null);
			ResetStyles();
			// re-create built-in styles
			SetGrid(grid);
		}

		/// <summary>
		/// Removes a <see cref="CellStyle"/> objects that are not used.
		/// </summary>
		public void ClearUnused()
		{
			// Only context entries whose name starts with '{' are removed. IsValidStyleName stops
			// Add from creating such names, so those styles and the built-ins are always kept.
			// Items is not changed.
			Hashtable usedStyles = new Hashtable();

			if (Grid == null)
				return;

			// collect all styles that are used
			for (int i = 0; i < Grid.Rows.Count; i++)
			{
				if (Grid.Rows[i].Style != null)
					usedStyles[Grid.Rows[i].Style._style] = true;

				if (Grid.Rows[i].StyleFixed != null)
					usedStyles[Grid.Rows[i].StyleFixed._style] = true;
			}
			for (int i = 0; i < Grid.Cols.Count; i++)
			{
				if (Grid.Cols[i].Style != null)
					usedStyles[Grid.Cols[i].Style._style] = true;

				if (Grid.Cols[i].StyleFixed != null)
					usedStyles[Grid.Cols[i].StyleFixed._style] = true;
			}

			// Holds the highest column _index, or Int32.MinValue when there are no columns.
			int maxDataIndex = Int32.MinValue;
			for (int j = 0; j < Grid.Cols.Count; j ++)
				maxDataIndex = Math.Max(maxDataIndex, Grid.Cols[j].dataIndexValue);

			for (int i = 0; i < Grid.Rows.Count; i++)
			{
				ArrayList arrayList = Grid.Rows[i].cellData;
				if (arrayList == null)
					continue;
				
				if (maxDataIndex >= arrayList.Count)
					continue; 

				// traverse items only of columns that are available
				for (int j = 0; j < Grid.Cols.Count; j ++)
				{
					Style st = Grid.GetStyle(i, j);
					if (st != null)
						usedStyles[st] = true;
				}
			}

			// remove unused styles
			Style[] styles = new Style[Context.GetStyleValues().Count];
			((ICollection)Context.GetStyleValues()).CopyTo(styles, 0);
			foreach (Style st in styles)
				if (!usedStyles.Contains(st))
				{
					string name = st.GetName();
					if (name.StartsWith("{"))
						Context.styles.Remove(name);
				}

			// force grid repainting
			Grid.OnGridChanged(GridChangedTypeEnum.RepaintGrid);
		}

		/// <summary>
		/// Shows whether an item in the collection exists by its name.
		/// </summary>
		/// <param name="name">Name of a style.</param>
		/// <returns>
		/// true if the item exists.
		/// </returns>
		public bool Contains(string name)
		{
			return FindIndex(name) >= 0;
		}

		/// <summary>
		/// Gets index of a <see cref="CellStyle"/> object in the collection.
		/// </summary>
		/// <param name="style">A <see cref="CellStyle"/> object.</param>
		/// <returns>The index of the specified <see cref="CellStyle"/> object.</returns>
		public int IndexOf(CellStyle style)
		{
			return Items.IndexOf(style._style);
		}

		/// <summary>
		/// Builds a string containing all attributes of the styles.
		/// </summary>
		/// <param name="includeEmpty">true - to include all styles, otherwise - false.</param>
		/// <returns>A string containing all attributes of the styles.</returns>
		public string BuildString(bool includeEmpty)
		{
			return BuildStringFrom(includeEmpty, false);
		}

		internal string BuildStringFrom(bool includeEmpty, bool caching)
		{
			StringBuilder buf = new StringBuilder();
			// With caching, the 23 built-in styles are skipped.
			for (int i = caching ? 23 : 0; i < Count; i++)
			{
				string name = this[i].Name;

				// Unnamed entries are skipped because ParseString needs a name before '{'.
				if ((name == null) || (name.Length == 0))
					continue;

				string str = this[i].BuildString();

				// Each entry is written as name{attrs} followed by a tab. For example, styles A
				// and B give "A{x}\tB{y}\t".
				if (includeEmpty || str.Length != 0)
					buf.Append(name + "{" + str + "}\t");
			}
			return buf.ToString();
		}

		internal Dictionary<string, IDictionary> GetDataMaps()
		{
			Dictionary<string, IDictionary> map = new Dictionary<string, IDictionary>();

			// Only styles added after the 23 built-ins are checked for data maps.
			for (int i = 23; i < Count; i++)
			{
				string name = this[i].Name;

				if ((name == null) || (name.Length == 0))
					continue;

				CellStyle cs = this[i];

				if (cs.DataMap != null)
					map.Add(name, cs.DataMap);
			}

			return map;
		}



		// build styles from a string
		/// <summary>
		/// Builds styles from a string.
		/// </summary>
		/// <param name="styleDef">String to parse.</param>
		/// <returns>If <paramref name="styleDef"/> can be parsed, then true, otherwise - false.</returns>
		public bool ParseString(string styleDef)
		{
			while (true)
			{
				// Each pass consumes one name{attrs} segment and stops when '{' or '}' is missing.
				// For example, "A{x}\tB{y}" gives A with "x", then the remainder "\tB{y}" trims to
				// B with "y". The result is always true.
				int indexOfLeftBracket = styleDef.IndexOf('{');
				int indexOfRightBracket = styleDef.IndexOf('}');
				if (indexOfLeftBracket < 0 || indexOfRightBracket < 0)
					break;

				string styleName = styleDef.Substring(0, indexOfLeftBracket).Trim();
				string attrList = styleDef.Substring(indexOfLeftBracket + 1, indexOfRightBracket - indexOfLeftBracket - 1).Trim();

				CellStyle style = Items.Contains(styleName) ? this[styleName] : Add(styleName);
				// Existing attributes are cleared so the style holds only what the string lists.
				style.Clear();
				style.ParseString(attrList);

				styleDef = styleDef.Substring(indexOfRightBracket + 1);
			}
			return true;
		}
	}
}
