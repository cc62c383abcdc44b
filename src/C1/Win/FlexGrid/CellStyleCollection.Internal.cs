/*
 * Builds and maintains the collection's built-in styles and its link to the owning grid.
 * ResetStyles replaces the StyleContext and Items list and creates one style per CellStyleEnum
 * name in enum order, with the first style as the parent of the rest. ApplyDefaults then sets
 * colors and borders on those styles. RebuildStyles instead reuses styles already in the context
 * and inserts only the missing ones. SetGrid moves the StyleChanged subscription from the old grid
 * to the new one, so Clear detaches the grid before resetting and reattaches it afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;

using C1.Win.FlexGrid.Util;
using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
	partial class CellStyleCollection
	{
		internal GridContext Grid;
		internal StyleContext Context;
		/// <summary>
		/// Styles in collection order, with built-ins first in Enum.GetNames order; the int indexer
		/// reads built-ins by casting their enum value to an index here.
		/// </summary>
		internal ArrayList Items;

		// finds a style by name
		internal int FindIndex(string name)
		{
			// Scans Items in order with a case-insensitive, current-culture comparison, so
			// "normal" matches "Normal"; the first match wins, and -1 means none.
			for (int i = 0; i < Items.Count; i++)
			{
				Style st = (Style)Items[i];
				if (String.Compare(name, st.GetName(), true, System.Globalization.CultureInfo.CurrentCulture) == 0)
				{
					return i;
				}
			}
			return -1;
		}

		// creates a new style
		internal Style CreateUnnamedStyle()
		{
			// The unnamed style inherits from Normal and is not added to Items.
			return Context.CreateStyle(null, Normal._style);
		}

		// initializes object
		internal void ResetStyles()
		{
			// Only UseGdi carries over from the old context; all other context state starts fresh.
			StyleContext oldContext = Context;

			Context = new StyleContext();
			Items = new ArrayList();

			if (oldContext != null)
			{
				Context.UseGdi = oldContext.UseGdi;
			}

			// Called to put default attributes on the new context's base style before the
			// built-ins are created.
			Style normal = CreateBaseForBuiltinStyles();
			Style baseStyle = null;

			string[] names = Enum.GetNames(typeof(CellStyleEnum));
			foreach (string name in names)
			{
				// The first name gets a null parent, and baseStyle then holds that style, so every
				// later built-in inherits from it.
				normal = Context.CreateStyle(name, baseStyle);
				Items.Add(normal);
				if (baseStyle == null)
					baseStyle = normal;
			}

			// Must run after the loop, because ApplyDefaults reaches the built-ins through the
			// indexer.
			ApplyDefaults();
		}

		// re-creates default styles and inserts them at the beginning
		internal void RebuildStyles()
		{
			Style baseStyle = CreateBaseForBuiltinStyles();
			Style normal = null;

			string[] names = Enum.GetNames(typeof(CellStyleEnum));
			foreach (string name in names)
			{
				// An existing built-in Style object is reused, re-parented and cleared rather than
				// replaced. Only missing ones are created and inserted at their built-in position.
				if (Context.styles.ContainsKey(name))
				{
					baseStyle = (Style)Context.styles[name];
					baseStyle.AssignParent(normal);
					baseStyle.Clear(false);
				}
				else
				{
					baseStyle = Context.CreateStyle(name, normal);
					// Inserting at the name's position in the enum list shifts every later item,
					// including user styles, up by one.
					Items.Insert(Array.IndexOf(names, name), baseStyle);
				}

				// As in ResetStyles, the first built-in becomes the parent of those that follow.
				if (normal == null)
					normal = baseStyle;
			}

			ApplyDefaults();

			Grid.Grid.ResetItems();
		}

		// create a base for built-in styles
		private Style CreateBaseForBuiltinStyles()
		{
			Style normal = Context.GetBaseStyle();

			normal.SetAttribute("BackColor", SystemBrushes.Window, true);
			normal.SetAttribute("ForeColor", SystemBrushes.WindowText, true);

			normal.SetAttribute("Opaque", true, true);
			normal.SetAttribute("Trimming", StringTrimming.None, true);
			normal.SetAttribute("Wrap", false, true);

			normal.SetAttribute("Margins", new System.Drawing.Printing.Margins(0, 0, 0, 0), true);
			// Margins takes left, right, top, bottom, so this is 1 on the left and right sides and
			// 3 on the top and bottom.
			normal.SetAttribute("Padding", new System.Drawing.Printing.Margins(1, 1, 3, 3), true);
			normal.SetAttribute("AlignHorz", CellHorzAlignment.Auto, true);
			normal.SetAttribute("AlignVert", CellVertAlignment.Middle, true);
			normal.SetAttribute("AlignImage", ImageAlignment.MiddleLeft, true);
			normal.SetAttribute("Spacing", 2, true);
			// The number order matches the Padding values passed in ApplyDefaults (left, right,
			// top, bottom), here 0, 1, 0, 1.
			normal.SetAttribute("Border", new BorderPainter(SystemBrushes.ControlDark, 0, 1, 0, 1), true);
			normal.SetAttribute("DataType", null, true);
			normal.SetAttribute("Format", String.Empty, true);
			normal.SetAttribute("EditMask", String.Empty, true);
			normal.SetAttribute("ComboList", String.Empty, true);
			normal.SetAttribute("ImageMap", null, true);
			normal.SetAttribute("DataMap", null, true);
			normal.SetAttribute("Editor", null, true);
			normal.SetAttribute("UserData", null, true);

			return normal;
		}

		internal void ApplyDefaults()
		{
			Style fixedDerived = null;
			BorderPainter borderDef;
			CellStyle style;
			Style derivedStyle;
			BorderPainter derivedBorder;

			// set initial colors
			this.Fixed.BackColor = SystemColors.Window;
			this.Fixed.ForeColor = SystemColors.ControlText;

			fixedDerived = this.Fixed._style;
			if (fixedDerived != null)
			{
				borderDef = fixedDerived.GetAttribute("Border") as BorderPainter;
				if (borderDef != null)
				{
					Margins m = borderDef.Padding;
					// Replaces the border with one that keeps the old padding and uses only a new
					// color; Flat style and width 1 are then set through the wrapper.
					fixedDerived.SetAttribute("Border",
                        new BorderPainter(SystemColors.ControlDark, m.Left, m.Right, m.Top, m.Bottom), true);
					this.Fixed.Border.Style = BorderStyleEnum.Flat;
					this.Fixed.Border.Width = 1;
				}
			}

			this.Fixed.BackgroundImageLayout = ImageAlignEnum.Hide;

			this.Highlight.ForeColor = SystemColors.HighlightText;
			this.Highlight.BackColor = SystemColors.Highlight;
			this.Highlight.SearchBackColor = Color.Orange;

			this.Search.BackColor = SystemColors.Highlight;
			this.Search.ForeColor = SystemColors.HighlightText;
			
			this.Frozen.BackColor = Color.Beige;
			// Re-parenting makes FrozenAlternate inherit Frozen's Beige background unless it sets
			// its own.
			this.FrozenAlternate._style.AssignParent(this.Frozen._style);
			
			this.EmptyArea.BackColor = SystemColors.AppWorkspace;
			this.EmptyArea.Border.Style = BorderStyleEnum.None;
			this.EmptyArea.Border.Width = 1;
			this.EmptyArea.Border.Color = SystemColors.ControlDarkDark;

			style = this[CellStyleEnum.GrandTotal];
			style.BackColor = Color.Black;
			style.ForeColor = Color.White;
			// Covers every Items index from Subtotal0 to Subtotal5 inclusive.
			for (int i = (int)CellStyleEnum.Subtotal0; i <= (int)CellStyleEnum.Subtotal5; i ++)
			{
				style = this[i];
				style.BackColor = SystemColors.ControlDarkDark;
				style.ForeColor = Color.White;
			}

			// "build" the footer styles
			style = this[CellStyleEnum.Footer];
			// Footer copies values from Fixed, so this must follow the Fixed setup above; moving
			// it earlier would copy stale values.
			style.BackColor = Fixed.BackColor;
			style.ForeColor = Fixed.ForeColor;
			derivedStyle = style._style;
			if (derivedStyle != null)
			{
				derivedBorder = derivedStyle.GetAttribute("Border") as BorderPainter;
				if (derivedBorder != null)
				{
					Margins m = derivedBorder.Padding;
					derivedStyle.SetAttribute("Border",
						new BorderPainter(Fixed.Border.Color, m.Left, m.Right, m.Top, m.Bottom), true);
					style.Border.Style = Fixed.Border.Style;
					style.Border.Width = Fixed.Border.Width;
				}
			}
			style.BackgroundImageLayout = Fixed.BackgroundImageLayout;

			this.NewRow.ForeColor = SystemColors.GrayText;
		}


		// changes the grid that owns the styles and the context
		internal void SetGrid(GridContext grid)
		{
			// Unsubscribing from the old grid first stops a collection that moves between grids
			// from raising events on both.
			if (Grid != null && Context != null)
				Context.StyleChanged -= new StyleChangedHandler(Grid.OnStyleChanged);

			Grid = grid;

			if (Grid != null && Context != null)
			{
				Context.StyleChanged += new StyleChangedHandler(Grid.OnStyleChanged);
				Grid.OnGridChanged(GridChangedTypeEnum.RepaintGrid);

				// if font was changed, fix style font
				if (Grid.Grid != null && !Style.FontsEqual(Context.Font, Grid.Grid.Font))
					Context.Font = Grid.Grid.Font;
			}
		}

		internal static bool IsValidStyleName(string name)
		{
			// Rejects empty names and names containing a brace, since braces delimit entries in
			// BuildString output and ParseString input; a null name throws here.
			return name.Length > 0 && name.IndexOfAny(StyleNameBraces) < 0;
		}

		internal void SetBaseFont(Font font)
		{
			Context.Font = font;
		}
	} // class CellStyleCollection
} // namespace C1.Win.FlexGrid
