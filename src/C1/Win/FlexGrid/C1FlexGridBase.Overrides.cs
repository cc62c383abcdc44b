using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using C1.Framework; using Style = C1.Win.FlexGrid.Util.Styles.Style;
using C1.Win.FlexGrid.MultiRow;
using C1.Win.FlexGrid.Util;
using C1.Win.FlexGrid.Util.Styles;
using System.Linq;
using System.Collections.Generic;

namespace C1.Win.FlexGrid
{
	public abstract partial class C1FlexGridBase : Util.BaseControls.ScrollableControl, IFlexGridMultiRow, IGridHost, C1.Win.CoditionalFormatting.IFormattableView, IFlexDataGrid, ISupportInitialize
	{
		#region Properties

		#region ScrollOptions

		/// <summary>
		/// Gets or sets flags that specify the grid's scrolling behavior.
		/// </summary>
		[C1Description("ScrollOptions", "Gets or sets flags that specify the grid's scrolling behavior.")]
		[C1Category("Behavior")]
		[Editor("C1.Win.Design.FlagEditor", typeof(UITypeEditor))]
		[DefaultValue(ScrollFlags.None)]
		public ScrollFlags ScrollOptions
		{
			get
			{
				return scrollFlags;
			}
			set
			{
				if (value != scrollFlags)
				{
					scrollFlags = value;
					// Each flag is mapped onto a base scrolling setting; delayed scrolling means
					// the thumb drag does not track live.
					ThemeScrollActive = ((value & ScrollFlags.AlwaysVisible) != 0);
					ScrollTrackEnabled = (value & ScrollFlags.DelayedScroll) == 0;
					ScrollTipsEnabled = (value & ScrollFlags.ShowScrollTips) != 0;
				}
			}
		}

		#endregion

		#region PreserveEditMode

		/// <summary>
		/// Gets or sets flag that specify entering edit mode of cell after exiting from previous cell with arrow keys or tab key.
		/// </summary>
		[C1Description("PreserveEditMode", "Gets or sets flag that specify entering edit mode of cell after exiting from previous cell with arrow keys or tab key.")]
		[C1Category("Behavior")]
		[DefaultValue(false)]
		public bool PreserveEditMode
		{
			get
			{
				return preserveEditMode;
			}
			set
			{
				preserveEditMode = value;
			}
		}

		#endregion

		#region C1SuperErrorProvider

		/// <summary>
		/// Gets or sets an C1SuperErrorProvider object used to indicate error state of the control.
		/// </summary>
		[C1Description("C1SuperErrorProvider", "Gets or sets an C1SuperErrorProvider object used to indicate error state of the control.")]
		[C1Category("Behavior"), DefaultValue(null)]
		public System.ComponentModel.Component C1SuperErrorProvider
		{
			get
			{
				return hitTester.ErrorProvider;
			}
			set
			{
				hitTester.ErrorProvider = value;
			}
		}

		#endregion

		#region RowDetail

		/// <summary>
		/// Fires for each data object in the C1FlexGrid’s data source during of assigning the RowDetailProvider property.
		/// </summary>
		[C1Description("RowDetailsApplying", "Fires for each data object in the C1FlexGrid’s data source during of assigning the RowDetailProvider property.")]
		public event EventHandler<RowDetailsApplyingEventArgs> RowDetailsApplying;

		/// <summary>
		/// Fires when the RowDetailsApplying event.
		/// </summary>
		/// <param name="e">The RowDetailsApplyingEventArgs instance containing the event data.</param>
		protected internal virtual void OnRowDetailsApplying(RowDetailsApplyingEventArgs e)
		{
			if (RowDetailsApplying != null)
				RowDetailsApplying(this, e);
		}

		/// <summary>
		/// Gets or sets the Microsoft.Windows.Controls.RowDetailProvider object.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RowDetailProvider RowDetailProvider
		{
			get
			{
				return this.rowDetailProvider;
			}
			set
			{
				if (this.rowDetailProvider == value)
					return;
				// Row details need a non-transposed layout, so setting a provider turns
				// transposition off.
				if (value != null && this.Transposed)
					this.Transposed = false;
				this.rowDetailProvider = value;
				ResetDetailRows();
			}
		}

		/// <summary>
		/// Gets or sets a value that controls when the detail control is displayed.
		/// </summary>
		[DefaultValue(RowDetailsVisibilityMode.Collapsed)]
		[C1Description("RowDetailsVisibilityMode", "Specifies when the detail control is displayed.")]
		[C1Category("Behavior")]
		public RowDetailsVisibilityMode RowDetailsVisibilityMode
		{
			get { return this.rowDetailsMode; }
			set
			{
				if (this.rowDetailsMode != value)
				{
					this.rowDetailsMode = value;
					this.ResetDetailRows();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value that controls whether row details should be horizontally scrolled along with the C1FlexGrid control content.
		/// </summary>
		[DefaultValue(true)]
		[C1Description("AreRowDetailsFrozen", "Specifies whether row details should be horizontally scrolled along with the C1FlexGrid control content.")]
		[C1Category("Behavior")]
		public bool AreRowDetailsFrozen
		{
			get { return this.rowDetailsFrozen; }
			set
			{
				if (this.rowDetailsFrozen != value)
				{
					this.rowDetailsFrozen = value;
					this.UpdateDetailRows(this.CurrentRange);
				}
			}
		}

		#endregion

		#region ColumnContextMenu

		/// <summary>
		/// Gets or sets a value that controls whether column context menu should be opened when the user performs right mouse click on the column header.
		/// </summary>
		[DefaultValue(false)]
		[C1Description("ColumnContextMenuEnabled", "Specifies whether column context menu should be opened when the user performs right mouse click on the column header.")]
		[C1Category("Behavior")]
		public bool ColumnContextMenuEnabled { get; set; }

		#endregion

		#region ColumnCaptionAsAlias

		/// <summary>
		/// Gets or sets a value that controls whether the column caption will be used as an alias in expressions.
		/// </summary>
		[DefaultValue(false)]
		[C1Description("ColumnCaptionAsAlias", "Specifies whether the column caption will be used as an alias in expressions.")]
		[C1Category("Behavior")]
		public bool ColumnCaptionAsAlias
		{
			get { return Engine.Expression.AliasesEnabled; }
			set { Engine.Expression.AliasesEnabled = value; }
		}

		#endregion

		#endregion

		#region Xml

		#region Write
		/// <summary>
		/// Saves grid layout to the file (XML format). 
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="options">Saving options</param>
		public void WriteXml(string fileName, XmlOptions options = XmlOptions.All)
		{
			// UTF-8 without a byte order mark; only this overload writes the XML declaration and
			// closes the file.
			XmlTextWriter w = new XmlTextWriter(fileName, new System.Text.UTF8Encoding(false));
			w.Formatting = Formatting.Indented;
			w.WriteStartDocument();
			WriteXml(w, options);
			w.WriteEndDocument();
			w.Close();
		}

		/// <summary>
		/// Saves grid layout to the TextWriter (XML format). 
		/// </summary>
		/// <param name="tw">TextWriter.</param>
		/// <param name="options">Saving options</param>
		public void WriteXml(TextWriter tw, XmlOptions options = XmlOptions.All)
		{
			XmlTextWriter w = new XmlTextWriter(tw);
			w.Formatting = Formatting.Indented;
			WriteXml(w, options);
			// The caller's writer and stream stay open and are only flushed.
			w.Flush();
		}

		/// <summary>
		/// Saves grid layout to the Stream (XML format). 
		/// </summary>
		/// <param name="stream">Stream</param>
		/// <param name="options">Saving options</param>
		public void WriteXml(Stream stream, XmlOptions options = XmlOptions.All)
		{
			XmlTextWriter w = new XmlTextWriter(stream, new System.Text.UTF8Encoding(false));
			w.Formatting = Formatting.Indented;
			WriteXml(w, options);
			w.Flush();
		}

		/// <summary>
		/// Saves grid layout to the XmlWriter (XML format). 
		/// </summary>
		/// <param name="w">The XmlTextWriter.</param>
		public virtual void WriteXml(XmlTextWriter w)
		{
			WriteXml(w, XmlOptions.All);
		}

		/// <summary>
		/// Saves grid layout to the XmlWriter (XML format). 
		/// </summary>
		/// <param name="w">The XmlTextWriter.</param>
		/// <param name="options">Saving options</param>
		public virtual void WriteXml(XmlTextWriter w, XmlOptions options)
		{
			xmlStore.SaveXml(w, options);
		}
		#endregion

		#region Read
		/// <summary>
		/// Restores grid layout from the file (XML format). 
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="options">Loading options</param>
		public void ReadXml(string fileName, XmlOptions options = XmlOptions.All)
		{
			XmlDocument doc;
			doc = new XmlDocument();
			doc.PreserveWhitespace = true;
			doc.Load(fileName);
			ReadXml(doc, options);
		}

		/// <summary>
		/// Restores grid layout from the TextReader (XML format). 
		/// </summary>
		/// <param name="tr">TextReader.</param>
		/// <param name="options">Loading options</param>
		public void ReadXml(TextReader tr, XmlOptions options = XmlOptions.All)
		{
			XmlDocument doc;
			doc = new XmlDocument();
			doc.PreserveWhitespace = true;
			doc.Load(tr);
			ReadXml(doc, options);
		}

		/// <summary>
		/// Restores grid layout from the Stream (XML format). 
		/// </summary>
		/// <param name="stream">Stream</param>
		/// <param name="options">Loading options</param>
		public void ReadXml(Stream stream, XmlOptions options = XmlOptions.All)
		{
			XmlDocument doc;
			doc = new XmlDocument();
			doc.PreserveWhitespace = true;
			doc.Load(stream);
			ReadXml(doc, options);
		}

		/// <summary>
		/// Restores grid layout from the XmlReader (XML format). 
		/// </summary>
		/// <param name="xr">The XmlReader.</param>
		/// <param name="options">Loading options</param>
		public void ReadXml(XmlReader xr, XmlOptions options = XmlOptions.All)
		{
			XmlDocument doc;
			doc = new XmlDocument();
			doc.PreserveWhitespace = true;
			doc.Load(xr);
			ReadXml(doc, options);
		}

		/// <summary>
		/// Restores grid layout from the XmlDocument (XML format). 
		/// </summary>
		/// <param name="doc">The XmlDocument.</param>
		public virtual void ReadXml(XmlDocument doc)
		{
			ReadXml(doc, XmlOptions.All);
		}

		/// <summary>
		/// Restores grid layout from the XmlDocument (XML format).
		/// </summary>
		/// <param name="doc">The XmlDocument.</param>
		/// <param name="options">Loading options</param>
		public void ReadXml(XmlDocument doc, XmlOptions options)
		{
			var preserveWhitespace = doc.PreserveWhitespace;
			// Whitespace is forced on while loading and restored afterwards so the caller's
			// document setting is unchanged.
			doc.PreserveWhitespace = true;
			xmlStore.LoadXml(doc, options);
			doc.PreserveWhitespace = preserveWhitespace;
		}

		/// <summary>
		/// Restores grid layout from the XmlNode (XML format). 
		/// </summary>
		/// <param name="node">The XmlNode.</param>
		public virtual void ReadXml(XmlNode node)
		{
			ReadXml(node, XmlOptions.All);
		}

		/// <summary>
		/// Restores grid layout from the XmlNode (XML format).
		/// </summary>
		/// <param name="node">The XmlNode.</param>
		/// <param name="options">Loading options</param>
		public void ReadXml(XmlNode node, XmlOptions options)
		{
			xmlStore.LoadXml(node, options);
		}
		#endregion

		#endregion

		#region Event handlers
		/// <summary>
		/// Handles changes in the grid's layout.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event parameter.</param>
		protected internal virtual void OnGridChanged(object sender, GridChangedEventArgs e)
		{
			// All layout notifications are dropped while this flag is set, including the
			// GridChanged event.
			if (ignoreGridChanges)
				return;

			switch (e.GridChangedType)
			{
				case GridChangedTypeEnum.RepaintGrid:
				case GridChangedTypeEnum.ExpressionChanged:
					Invalidate();
					break;

				case GridChangedTypeEnum.StyleChanged:
					// Style changes flow back to the control colours; the OnBackColorChanged and
					// OnForeColorChanged overrides push the other way, and the equality checks
					// stop the two from feeding each other.
					Color clr = Styles.Normal.BackColor;
					if (!this.BackColor.Equals(clr))
					{
						this.BackColor = clr;
					}
					clr = Styles.Normal.ForeColor;
					if (!this.ForeColor.Equals(clr))
					{
						this.ForeColor = clr;
					}

					selectedColumnHeaderDefined = Styles.SelectedColumnHeader.DefinedElements != StyleElementFlags.None;
					selectedRowHeaderDefined = Styles.SelectedRowHeader.DefinedElements != StyleElementFlags.None;

					// Repaints wait while updates are suspended (UpdateDepth above zero) or during
					// owner drawing.
					if (!IsOwnerDrawing && UpdateDepth <= 0)
						Invalidate();
					break;

				case GridChangedTypeEnum.StyleApplied:
				case GridChangedTypeEnum.RepaintRange:
					{
						if (Visible && UpdateDepth <= 0)
						{
							Invalidate(e.StartRow, e.StartColumn, e.EndRow, e.EndColumn);
							// With the data cursor shown in the first fixed column, that column is
							// repainted for the changed rows as well.
							if (dbCursorEnabled && Cols.Fixed > 0)
								Invalidate(e.StartRow, 0, e.EndRow, 0);
						}
					}
					break;

				case GridChangedTypeEnum.ColSelected:
					Invalidate(Rows.Fixed, e.StartColumn, BottomRow, e.EndColumn);
					break;

				case GridChangedTypeEnum.RowSelected:
					Invalidate(e.StartRow, Cols.Fixed, e.EndRow, RightCol);
					break;

				case GridChangedTypeEnum.BeforeSelChange:
					RaiseBeforeSelChange();
					break;

				case GridChangedTypeEnum.AfterSelChange:
					RaiseAfterSelChange();
					break;

				case GridChangedTypeEnum.BeforeCollapse:
					RowColEventArgs ca = new RowColEventArgs(e.StartRow, engine.Tree.Column);
					this.OnBeforeCollapse(ca);
					// The handler's cancel choice is handed back so the collapse can be stopped.
					engine.Tree.collapseCancelled = ca.Cancel;
					break;

				case GridChangedTypeEnum.AfterCollapse:
					this.UpdateScrollSize();
					this.Invalidate();
					ca = new RowColEventArgs(e.StartRow, engine.Tree.Column);
					this.OnAfterCollapse(ca);
					break;

				case GridChangedTypeEnum.Update:
					if (UpdateDepth <= 0)
						Update();
					break;

				case GridChangedTypeEnum.CellChanged:
					OnCellChanged(new RowColEventArgs(e.StartRow, e.StartColumn));
					if (ShowErrors && Visible && Cols.Fixed > 0)
						Invalidate(e.StartRow, 0);
					RefreshGroupsForColumns(e.StartColumn, e.EndColumn);
					if (Visible && UpdateDepth <= 0)
					{
						Invalidate(e.StartRow, e.StartColumn, e.EndRow, e.EndColumn);
						if (dbCursorEnabled && Cols.Fixed > 0)
							Invalidate(e.StartRow, 0, e.EndRow, 0);
					}
					break;

				case GridChangedTypeEnum.RowRemoved:
				case GridChangedTypeEnum.ColMoved:
				case GridChangedTypeEnum.ColAdded:
				case GridChangedTypeEnum.ColRemoved:
					if (UpdateDepth <= 0)
						RebuildRowDependents();
					// Structure changes rebuild filtering and grouping, then share the layout
					// refresh in the default case.
					goto default;

				case GridChangedTypeEnum.RowMoved:
				case GridChangedTypeEnum.RowAdded:
					// Moved or added rows either re-sort through the engine or clear the sort
					// glyph, since the old order no longer holds; the record the new-row template is
					// adding stays on the template's row, its groups rebuilt when its edit is stored.
					if (engine.HasActiveSort())
					{
						if (!NewRowController.Navigating)
							engine.ReapplySort();
					}
					else
						ShowSortAt(SortFlags.None, -1);
					if (!NewRowController.Navigating)
						RebuildRowDependents();
					goto default;

				case GridChangedTypeEnum.EnsureVisible:
					ShowCell(e.StartRow, e.StartColumn);
					break;

				case GridChangedTypeEnum.Select:
					Select(e.StartRow, e.StartColumn);
					break;

				case GridChangedTypeEnum.ExpressionsAllowed:
					break;

				default:
					// Rows or columns may have gone: the selection follows its rows and columns
					// back to live ones.
					SelectionManager.ValidateSelection(e.GridChangedType);
					// Footer recalculation raises its own change notifications; skipping the
					// relayout while it runs avoids recursion.
					if (UpdateDepth <= 0 && !footerUpdating)
					{
						RefreshLayoutDependents();
						if (this.IsHandleCreated && this.Visible)
						{
							// The render cache is cleared only when a handle exists and the
							// control is visible; otherwise the next show recomputes sizes in
							// OnVisibleChanged.
							RenderCache.Clear();
							this.UpdateScrollSize();
							this.Invalidate();
						}
					}
					break;

			}

			if (GridChanged != null)
				GridChanged(this, e);
		}

		/// <summary>
		/// An item edit rebuilds groups only if the changed property is a grouping one; every other
		/// list change always rebuilds. Without a rebuild only footers are refreshed.
		/// </summary>
		internal void RefreshGroupsForListChange(ListChangedEventArgs args)
		{
			bool logBuildRequired = false;

			if (args.ListChangedType == ListChangedType.ItemChanged)
			{
				IList<GroupDescription> descriptions = this.GroupDescriptions;
				PropertyDescriptor property = args.PropertyDescriptor;
				if (descriptions != null && property != null)
					logBuildRequired = IsGroupColumn(descriptions, property.Name);
			}
			else
				logBuildRequired = true;

			if (logBuildRequired)
			{
				this.RebuildRowDependents();
				return;
			}

			if (!footerUpdating)
				this.UpdateFooters();
		}

		private void RefreshGroupsForColumns(int a, int b)
		{
			bool logBuildRequired = false;
			IList<GroupDescription> descriptions = this.GroupDescriptions;
			if (descriptions != null)
			{
				// we do a check for a single column
				b = b >= 0 ? b : a;
				if (a >= 0 && b >= 0)
				{
					for (int i = a; i <= b && !logBuildRequired; i++)
						logBuildRequired = IsGroupColumn(descriptions, this.Cols[i].Name);
				}
			}

			if (logBuildRequired)
			{
				this.RebuildRowDependents();
				return;
			}

			if (!footerUpdating)
				this.UpdateFooters();
		}

		/// <summary>
		/// True when some description is both a grouping entry and bound to the named property.
		/// </summary>
		private bool IsGroupColumn(IList<GroupDescription> descriptions, string propertyName)
		{
			{
				string groupName = propertyName;
				return descriptions.Any(group => group.Group && group.PropertyName == groupName);
			}
		}

		private void OnContextMenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			// The handler removes itself so repeated menu openings do not stack subscriptions.
			if (this.ColumnContextMenu != null)
				this.ColumnContextMenu.Closed -= this.OnContextMenuClosed;
			// Except for case, when column context menu is open, and user clicks on subitem with Checkbox,
			// Clear the table that contains bindFields parameters so that menu can be recreated with th new data.
			if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked)
				this.contextMenuColumns.Clear();
		}
		#endregion

		#region Scrolling

		#region ScrollableRectangle

		/// <summary>
		/// Gets a value that represents the scrollable area.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Rectangle ScrollableRectangle
		{
			get { return this.GetScrollableRectangle(true); }
		}

		/// <summary>
		/// This method allows custom controls to implement information about scrollable area for control.
		/// </summary>
		/// <param name="excludeFrozen"> if true, return scrollable area exclude frozen area, otherwise include frozen area. This argument just used from grid control.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal Rectangle GetScrollableRectangle(bool excludeFrozen)
		{
			// Fixed, and when asked frozen, rows and columns are cut from the client area, using
			// the far edge of the last such item. When transposed the column collection lies along
			// the vertical axis and the row collection along the horizontal one.
			Rectangle result = ClientRectangle;
			int minX = result.Left;
			Rectangle r = result;
			RowColCollection coll = Cols;
			int i = coll.Fixed;
			if (excludeFrozen)
				i += coll.Frozen;
			if (i > 0 && Transposed)
			{
				r.Y = coll[i - 1].PositionEnd;
				r.Height -= r.Y;
			}
			else if (i > 0 && !Transposed)
			{
				r.X = coll[i - 1].PositionEnd;
				r.Width -= r.X;
			}
			coll = Rows;
			i = coll.Fixed;
			if (excludeFrozen)
				i += coll.Frozen;
			if (i > 0 && Transposed)
			{
				r.X = coll[i - 1].PositionEnd;
				r.Width -= r.X;
			}
			else if (i > 0 && !Transposed)
			{
				r.Y = coll[i - 1].PositionEnd;
				r.Height -= r.Y;
			}
			// The footer height is also removed from the bottom.
			r.Height -= Footers.TotalHeight;
			// In right-to-left layout the fixed area sits on the right, so the left edge stays at
			// the client edge.
			if (IsRightToLeftLayout)
				r.X = minX;

			return r;
		}
		#endregion

		#region BuildScrollableRectangle

		/// <summary>
		/// Builds the scrollable rectangle after scrolling on specified offset.
		/// </summary>
		protected override Rectangle BuildScrollableRectangle(int dx, int dy)
		{
			// Scrolling in both directions at once has no single strip to reuse, so an empty
			// rectangle is returned.
			if (dx != 0 && dy != 0)
				return Rectangle.Empty;

			Rectangle rc = ScrollableRectangle;

			// A horizontal scroll moves the full client height, including fixed rows, so the
			// rectangle spans it vertically.
			if (dx != 0)
			{
				rc.Y = 0;
				rc.Height = ClientSize.Height;
			}

			if (dy != 0)
			{
				rc.X = 0;
				rc.Width = ClientSize.Width;
			}

			return rc;
		}
		#endregion
		#endregion

		#region Overrides

		#region OnVisibleChanged
		/// <summary>
		/// Overrides the base control's method to notify the grid that it 
		/// has become visible.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			if (Visible)
				UpdateScrollSize();
			base.OnVisibleChanged(e);
		}
		#endregion

		#region OnRightToLeftChanged
		/// <summary>
		/// Overrides the base control's method to change the grid's RightToLeft layout.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnRightToLeftChanged(EventArgs e)
		{
			Styles.Context.RightToLeft = IsRightToLeftLayout;
			Cols.RightToLeft = RightToLeft;
			base.OnRightToLeftChanged(e);
		}

		#endregion

		#region OnSizeChanged
		/// <summary>
		/// Overrides the base control's method to resize the grid.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnSizeChanged(EventArgs e)
		{
			if (UpdateDepth <= 0)
				this.UpdateVisibleRange();
			base.OnSizeChanged(e);
		}
		#endregion

		#region OnParentChanged
		/// <summary>
		/// Overrides the base control's method to get a reference to the form
		/// that owns this grid.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			_parent = FindForm();
		}
		#endregion

		#region OnPaint
		/// <summary>
		/// Overrides the base control's method to paint the grid.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// The lock keeps painting serialised with other code holding paintLock; nothing is
			// drawn while updates are suspended.
			lock (this.paintLock)
				if (this.UpdateDepth <= 0)
				{
					this.DrawGrid(e, DrawColorMode.Color);
					base.OnPaint(e);
				}
		}
		#endregion

		#region OnPaintBackground
		/// <summary>
		/// Overrides the base control's method to paint the grid's background.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The background is painted only while updates are suspended or when double buffering
			// is on; otherwise DrawGrid covers the whole surface.
			if (UpdateDepth > 0 || DoubleBuffer)
				base.OnPaintBackground(e);
		}
		#endregion

		#region OnThemeChanged
		/// <summary>
		/// Overrides the base control's method to change the grid's appearance
		/// according to a new theme.
		/// </summary>
		protected override void OnThemeChanged()
		{
			Glyphs.ClearCaches();
			Invalidate();
			base.OnThemeChanged();
		}
		#endregion

		#region BackColor
		/// <summary>
		/// Gets or sets the background color for the control.
		/// </summary>
		[DefaultValue(typeof(Color), "Window")]
		public override Color BackColor
		{
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}
		#endregion

		#region ForeColor
		/// <summary>
		/// Gets or sets the foreground color for the control.
		/// </summary>
		[DefaultValue(typeof(Color), "WindowText")]
		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set { base.ForeColor = value; }
		}
		#endregion

		#region OnBackColorChanged
		/// <summary>
		/// Overrides the base control's method to change the grid's background color.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);

			// change back color of normal style
			if (engine != null)
			{
				CellStyle nm = Styles.Normal;
				if (nm.BackColor != BackColor)
					nm.BackColor = BackColor;
			}
		}
		#endregion

		#region OnForeColorChanged
		/// <summary>
		/// Overrides the base control's method to change the grid's foreground color.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged(e);

			// change fore color of normal style
			if (engine != null)
			{
				CellStyle nm = Styles.Normal;
				if (nm.ForeColor != ForeColor)
					nm.ForeColor = ForeColor;
			}
		}
		#endregion

		#region OnFontChanged
		/// <summary>
		/// Overrides the base control's method to change the grid's font.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnFontChanged(EventArgs e)
		{
			// The old font is read before the base call, which is needed to compute the scale
			// ratio afterwards.
			Font oldFont = Styles.Normal.Font;

			base.OnFontChanged(e);

			// get rid of Font property if it exists in Normal;
			// it has priority over form's font!
			Styles.Normal.ResetFont();

			// adjust sizes for various styles
			Styles.SetBaseFont(Font);

			// recalculate aprroximate grid sizes
			if (!Style.FontsEqual(oldFont, Font) && oldFont != null && Font != null)
				this.ScaleStyleFonts(oldFont.Size, Font.Size);
		}

		internal void ApplyFontMetrics()
		{
			if (Styles != null)
			{
				int baseHeight = CalcRowHeight(Styles.Normal.Font, Styles.Normal.Margins);
				int baseWidth = CalcColumnWidth(Styles.Normal.Font, Styles.Normal.Margins);
				ApplyDefaultSizes(baseWidth, baseHeight);
			}
		}

		private void ScaleStyleFonts(float oldSize, float newSize)
		{
			if (oldSize != newSize)
			{
				// oldSize is never zero for a valid Font, so the division is well defined.
				float ratio = newSize / oldSize;

				// enumerate other styles (no need to worry about borders)
				int baseHeight = CalcRowHeight(Styles.Normal.Font, Styles.Normal.Margins);
				int baseWidth = CalcColumnWidth(Styles.Normal.Font, Styles.Normal.Margins);

				foreach (object o in Styles.Context.GetStyleValues())
				{
					Style st = o as Style;
					// Normal is skipped because its font was reset to follow the control font.
					if (st != null && st.GetName() != "Normal" && st.HasAttribute("Font"))
					{

						Font f = st.GetAttribute("Font") as Font;

						if (f != null)
						{
							st.SetAttribute("Font", ScaleFont(f, ratio), true);

							// calculate base width in the current state
							f = st.GetAttribute("Font") as Font;
							Margins margins = st.GetAttribute("Padding") as Margins;

							if (f != null && margins != null)
							{
								baseHeight = Math.Max(baseHeight, CalcRowHeight(f, margins));
								baseWidth = Math.Max(baseWidth, CalcColumnWidth(f, margins));
							}
						}
					}
				}
				ApplyDefaultSizes(baseWidth, baseHeight);
			}
		}

		private Font ScaleFont(Font f, float ratio)
		{
			if (f == null) return f;
			float newSize = f.Size * ratio;
			// Rounding to three decimals keeps repeated rescaling from building up tiny float
			// differences.
			newSize = (float)Math.Round(newSize, 3);
			return new Font(f.FontFamily, newSize, f.Style, f.Unit, f.GdiCharSet, f.GdiVerticalFont);
		}

		internal int CalcRowHeight(Font font, Margins margins)
		{
			if (font == null || margins == null)
				return Rows.DefaultSizeDisplay;
			// Example: a font 15 pixels high with margins 1 and 1 gives a row height of 15 + 1 + 1
			// + 4 = 21.
			return font.Height + margins.Top + margins.Bottom + 4;
		}

		internal int CalcColumnWidth(Font font, Margins margins)
		{
			if (font == null || margins == null)
				return 5 * Rows.DefaultSizeDisplay;
			int padding = 8; // 4 * 2
			// The width fits about five characters. Example: a font 15 pixels high with margins 2
			// and 2 gives 19 * 5 + 2 + 2 + 8 = 109.
			return (font.Height + 4) * 5 + margins.Left + margins.Right + padding;
		}

		private void ApplyDefaultSizes(int newWidth, int newHeight)
		{
			bool updateLayout = false;
			// A DefaultSize of -1 means automatic sizing; explicitly set sizes are never replaced.
			if (Cols.DefaultSize == -1 && Cols.DefaultSizeDisplay != newWidth)
			{
				Cols.DefaultSizeDisplay = newWidth;
				updateLayout = true;
			}
			if (Rows.DefaultSize == -1 && Rows.DefaultSizeDisplay != newHeight)
			{
				Rows.DefaultSizeDisplay = newHeight;
				updateLayout = true;
			}
			if (updateLayout)
				UpdateScrollSize();
		}
		#endregion

		#region ScaleImageForStyle

		private Image ScaleImageForStyle(Image source, Style stl)
		{
			if (stl != null)
			{
				Font font = stl.GetAttribute("Font") as Font;
				if (font != null)
				{
					// The factor compares the style font with the default control font; a 12 point
					// font over a 9 point default enlarges the image by 4/3.
					float ratio = font.SizeInPoints / Control.DefaultFont.SizeInPoints;
					return ScaleImageByFactor(source, ratio);
				}
			}
			return source;
		}

		private Image ScaleImageByFactor(Image source, float ratio)
		{
			if (source != null)
			{
				source = ResizeImage(source, Convert.ToInt32(source.Width * ratio), Convert.ToInt32(source.Height * ratio));
			}
			return source;
		}

		private Image ResizeImage(Image source, int newWidth, int newHeight)
		{
			// When the size is unchanged the source itself is returned, not a copy; otherwise a
			// new bitmap is returned that the caller owns.
			if (source.Width != newWidth || source.Height != newHeight)
			{
				Rectangle destRect = new Rectangle(0, 0, newWidth, newHeight);
				Bitmap destImage = new Bitmap(newWidth, newHeight);
				destImage.SetResolution(source.HorizontalResolution, source.VerticalResolution);

				using (Graphics graphics = Graphics.FromImage(destImage))
				{
					graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
					graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
					graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
					graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

					using (var wrapMode = new ImageAttributes())
					{
						// Flip tiling stops edge pixels from blending with transparent pixels
						// outside the source during bicubic sampling.
						wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
						graphics.DrawImage(source, destRect, 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, wrapMode);
					}
				}

				return destImage;
			}
			else
				return source;
		}
		#endregion

		#region OnChangeScrollBarPosition

		/// <summary>
		/// Notifies the control that the position of the scrollbar has changes.
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="verticalBar"></param>
		/// <param name="curPos"></param>
		/// <param name="trackPos"></param>
		/// <returns></returns>
		protected override int OnChangeScrollBarPosition(int cmd, bool verticalBar, int curPos, int trackPos)
		{
			// Without row/column scrolling the base control scrolls by pixels.
			if ((ScrollOptions & ScrollFlags.ScrollByRowColumn) == 0)
			{
				return base.OnChangeScrollBarPosition(cmd, verticalBar, curPos, trackPos);
			}

			Rectangle rc;
			uint direction = (uint)cmd;
			switch (direction)
			{
				case (uint)ScrollBarCommand.SB_LEFT:
					return 0;
				case (uint)ScrollBarCommand.SB_RIGHT:
					return int.MaxValue;
				case (uint)ScrollBarCommand.SB_THUMBTRACK:
					if (!ScrollTrackEnabled)
					{
						return curPos;
					}
					// A negative value marks that no drag is in progress; the first track message
					// only records its position and causes no step.
					if (this.lastTrackPosition < 0)
					{
						this.lastTrackPosition = trackPos;
					}

					if (trackPos == this.lastTrackPosition)
					{
						return curPos;
					}
					// Dragging the thumb is turned into one line step per track message, so the
					// grid moves by at most one row or column at a time; the direction flips for a
					// horizontal bar in right-to-left layout.
					direction = verticalBar ? ((trackPos > this.lastTrackPosition) ? (uint)ScrollBarCommand.SB_LINEDOWN : (uint)ScrollBarCommand.SB_LINEUP) : (((trackPos > this.lastTrackPosition) ^ this.RightToLeft == RightToLeft.Yes) ? (uint)ScrollBarCommand.SB_LINEDOWN : (uint)ScrollBarCommand.SB_LINEUP);
					this.lastTrackPosition = trackPos;
					curPos = trackPos;
					break;
				case (uint)ScrollBarCommand.SB_THUMBPOSITION:
					// Thumb release only scrolls here when delayed scrolling is on; otherwise the
					// track messages have already moved the view.
					if ((ScrollOptions & ScrollFlags.DelayedScroll) == 0)
					{
						return curPos;
					}
					if (trackPos == curPos)
					{
						return curPos;
					}
					direction = verticalBar ? ((trackPos > curPos) ? (uint)ScrollBarCommand.SB_LINEDOWN : (uint)ScrollBarCommand.SB_LINEUP) : (((trackPos > curPos) ^ this.RightToLeft == RightToLeft.Yes) ? (uint)ScrollBarCommand.SB_LINEDOWN : (uint)ScrollBarCommand.SB_LINEUP);
					curPos = trackPos;
					break;
				case (uint)ScrollBarCommand.SB_ENDSCROLL:
					// Resetting to -1 makes the next drag start fresh instead of comparing against
					// the end of the previous one.
					this.lastTrackPosition = -1;
					break;
				default:
					break;
			}

			rc = ScrollableRectangle;
			if (verticalBar)
			{
				rc.Offset(0, curPos);
				switch (direction)
				{
					case (uint)ScrollBarCommand.SB_LINEDOWN:
						{
							// Finds the first row whose bottom lies below the visible area and
							// scrolls just enough to show it whole. Example: with the view bottom
							// at 300 and that row ending at 318, the position grows by 18.
							for (int r = Rows.GetItemAt(rc.Bottom); r > -1 && r < Rows.Count; r++)
							{
								int bottom = Rows[r].Bottom;
								if (bottom > rc.Bottom)
								{
									return curPos + (bottom - rc.Bottom);
								}
							}
						}
						break;

					case (uint)ScrollBarCommand.SB_LINEUP:
						{
							// Walks up to the first row whose top lies above the visible area and
							// returns a negative step that aligns the view top with that row.
							for (int r = Rows.GetItemAt(rc.Top); r >= 0; r--)
							{
								int top = Rows[r].Top;
								if (top < rc.Top)
								{
									return curPos + (top - rc.Top);
								}
							}
						}
						break;

					case (uint)ScrollBarCommand.SB_PAGEDOWN:
						{
							// Starts two rows before the row one page below, so a page step keeps
							// a partially shown row in view; past the last row the result clamps
							// to the maximum.
							for (int r = Rows.GetItemAt(rc.Bottom + rc.Height) - 2; r > -1 && r < Rows.Count; r++)
							{
								int bottom = Rows[r].Bottom;
								if (bottom > rc.Bottom)
								{
									return curPos + (bottom - rc.Bottom);
								}
							}
							return int.MaxValue;
						}

					case (uint)ScrollBarCommand.SB_PAGEUP:
						{
							// Mirror of page down; the index is clamped to the last row, and the
							// loop stops above row 0, returning 0 when nothing qualifies.
							for (int r = Math.Min(Rows.Count - 1, Rows.GetItemAt(rc.Top - rc.Height) + 2); r > 0; r--)
							{
								int top = Rows[r].Top;
								if (top < rc.Top)
								{
									return curPos + (top - rc.Top);
								}
							}
							return 0;
						}
				}
			}
			else
			{
				rc.Offset(curPos, 0);
				switch (direction)
				{
					case (uint)ScrollBarCommand.SB_LINEDOWN:
						if (this.RightToLeft == RightToLeft.Yes)
						{
							// In right-to-left layout the rectangle is shifted by the left edge of
							// the first scrollable column, and the left and right helpers swap
							// roles.
							rc.Offset(this.GetRightToLeftOffset(), 0);
							return this.ScrollOffsetToLeft(curPos, rc);
						}
						return this.ScrollOffsetToRight(curPos, rc);
					case (uint)ScrollBarCommand.SB_LINEUP:
						if (this.RightToLeft == RightToLeft.Yes)
						{
							rc.Offset(this.GetRightToLeftOffset(), 0);
							return this.ScrollOffsetToRight(curPos, rc);
						}
						return this.ScrollOffsetToLeft(curPos, rc);
					case (uint)ScrollBarCommand.SB_PAGEDOWN:
						if (this.RightToLeft == RightToLeft.Yes)
						{
							rc.Offset(this.GetRightToLeftOffset(), 0);
							return this.ScrollOffsetToLeftEnd(curPos, rc);
						}
						return this.ScrollOffsetToRightEnd(curPos, rc);
					case (uint)ScrollBarCommand.SB_PAGEUP:
						if (this.RightToLeft == RightToLeft.Yes)
						{
							rc.Offset(this.GetRightToLeftOffset(), 0);
							return this.ScrollOffsetToRightEnd(curPos, rc);
						}

						return this.ScrollOffsetToLeftEnd(curPos, rc);
				}
			}

			return curPos;
		}

		/// <summary>
		/// Gives the left edge of the first column after fixed and frozen columns, or 0 when there
		/// is no such column or the layout is left to right.
		/// </summary>
		private int GetRightToLeftOffset()
		{
			if (this.RightToLeft != RightToLeft.Yes) // only needed/used in rtl mode
				return 0;

			var firstNonFrozenColumnIndex = Cols.Frozen + Cols.Fixed;
			if (firstNonFrozenColumnIndex < 1
				|| firstNonFrozenColumnIndex >= Cols.Count)
				return 0;

			return Cols[firstNonFrozenColumnIndex].Left;
		}

		private int ScrollOffsetToRight(int curPos, Rectangle rc)
		{
			for (int c = Cols.GetItemAt(rc.Right); c > -1 && c < Cols.Count; c++)
			{
				int right = Cols[c].Right;
				if (right > rc.Right)
				{
					return curPos + (right - rc.Right);
				}
			}
			return curPos;
		}

		private int ScrollOffsetToLeft(int curPos, Rectangle rc)
		{
			for (int c = Cols.GetItemAt(rc.Left); c >= 0; c--)
			{
				int left = Cols[c].Left;
				if (left < rc.Left)
				{
					return curPos + (left - rc.Left);
				}
			}
			return curPos;
		}

		private int ScrollOffsetToRightEnd(int curPos, Rectangle rc)
		{
			// Same start-two-back rule as vertical paging; returns int.MaxValue when no column
			// ends beyond the view, which scrolls to the far end.
			for (int c = Cols.GetItemAt(rc.Right + rc.Width) - 2; c > -1 && c < Cols.Count; c++)
			{
				int right = Cols[c].Right;
				if (right > rc.Right)
				{
					return curPos + (right - rc.Right);
				}
			}
			return int.MaxValue;
		}

		private int ScrollOffsetToLeftEnd(int curPos, Rectangle rc)
		{
			// Returns 0 when no column starts left of the view, which scrolls to the start.
			for (int c = Math.Min(Cols.Count - 1, Cols.GetItemAt(rc.Left - rc.Width) + 2); c > 0; c--)
			{
				int left = Cols[c].Left;
				if (left < rc.Left)
				{
					return curPos + (left - rc.Left);
				}
			}
			return 0;
		}

		#endregion

		#region OnValidating/Validated
		/// <summary>
		/// Overrides the base control's method to commit row editions.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnValidating(CancelEventArgs e)
		{
			// Cancels validation while the active editor reports its state flag is set, so focus
			// cannot leave mid-edit; handlers of RowValidating can still change this.
			if (Editor != null && cellEditor.validationFailed)
				e.Cancel = true;

			// Row validation events fire only when a row is current.
			if (Row > -1)
			{
				RowColEventArgs e1 = new RowColEventArgs(Row, Col);
				e1.Cancel = e.Cancel;
				OnRowValidating(e1);
				e.Cancel = e1.Cancel;
			}
			base.OnValidating(e);
		}

		/// <summary>
		/// Overrides the base control's method to commit row editions.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnValidated(EventArgs e)
		{
			if (Row > -1)
			{
				RowColEventArgs e1 = new RowColEventArgs(Row, Col);
				OnRowValidated(e1);
			}
			base.OnValidated(e);
		}

		/// <summary>
		/// Fires when a row is losing focus and needs to be validated.
		/// </summary>
		[C1Description("RowValidating", "Fires when a row is losing focus and needs to be validated.")]
		public event RowColEventHandler RowValidating;

		/// <summary>
		/// Raises the RowValidating event.
		/// </summary>
		/// <param name="e">The RowColEventArgs instance containing the event data.</param>
		protected virtual void OnRowValidating(RowColEventArgs e)
		{
			if (RowValidating != null)
				RowValidating(this, e);
		}

		/// <summary>
		/// Fires after a row lost focus and has been validated.
		/// </summary>
		[C1Description("RowValidated", "Fires after a row lost focus and has been validated.")]
		public event RowColEventHandler RowValidated;

		/// <summary>
		/// Raises the RowValidated event.
		/// </summary>
		/// <param name="e">The RowColEventArgs instance containing the event data.</param>
		protected virtual void OnRowValidated(RowColEventArgs e)
		{
			if (RowValidated != null)
				RowValidated(this, e);
		}
		#endregion

		#endregion

		private string BuildSearchDefinitionXml(string pattern, SearchHighlightMode hlMode, bool filter, bool onlyVisibleCols, bool onlyVisibleRows)
		{
			// The pattern must not be null; whitespace-only input yields an empty definition
			// element.
			var searchLine = pattern.Trim();

			if (string.IsNullOrEmpty(searchLine))
				return "<SearchDefinition />";

			var bld = new StringBuilder();
			var settings = new XmlWriterSettings();
			settings.Encoding = Encoding.UTF8;
			// Newlines are written as character references so they survive in the attribute value.
			settings.NewLineHandling = NewLineHandling.Entitize;
			settings.OmitXmlDeclaration = true;

			using (var writer = XmlWriter.Create(bld, settings))
			{
				writer.WriteStartElement("SearchDefinition");
				writer.WriteAttributeString("Search", searchLine);
				writer.WriteAttributeString("HighlightMode", hlMode.ToString());
				writer.WriteAttributeString("Filter", filter.ToString());
				writer.WriteAttributeString("OnlyVisibleColumns", onlyVisibleCols.ToString());
				writer.WriteAttributeString("OnlyVisibleRows", onlyVisibleRows.ToString());
				writer.WriteEndElement();
			}

			return bld.ToString();
		}
	}
}
