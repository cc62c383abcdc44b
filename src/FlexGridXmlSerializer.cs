/*
 * Saves a grid's state to XML and restores it, reading and writing public properties by reflection
 * on the grid, its rows, columns, cells, tree, print parameters and styles. On save, styles are
 * gathered first, then images and maps (both found through those styles), into shared lists; any
 * property whose type is Image, CellStyle or IDictionary is written as an index into the matching
 * list, and each list is written out as its own section. On load, images and maps are rebuilt
 * before styles so that every index resolves against a list that is already filled. Option flags
 * pick which sections are written or read, and exclusion and inclusion name lists narrow which
 * properties are touched. The shared lists are set to null when a save or load finishes normally,
 * so they hold data for one call only.
 */
using System;

/// <summary>
/// One instance is bound to one grid. The default-value and skipped-property caches outlive each
/// call, while the image, style and map lists are rebuilt by every save and load.
/// </summary>
internal class FlexGridXmlSerializer {
    /// <summary>
    /// The three merge-related property names are given to AddMergeExclusions, so the Ranges flag
    /// controls them apart from the Control flag.
    /// </summary>
    private const string MergedRangesProperty = "MergedRanges";
    private const string AllowMergingProperty = "AllowMerging";
    private const string AllowMergingFixedProperty = "AllowMergingFixed";
    private C1.Win.FlexGrid.C1FlexGridBase _flex;
    /// <summary>
    /// Positions in this list are the numbers written for Image-typed properties. It is filled by
    /// CollectImages on save and from the Images section on load.
    /// </summary>
    private FlexGridXmlSerializer.UniqueList _images;
    /// <summary>
    /// Style positions in this list are the numbers written for CellStyle-typed properties and for
    /// each cell's Style element. On load, the Style elements are read back in the same order.
    /// </summary>
    private FlexGridXmlSerializer.UniqueList _styles;
    /// <summary>
    /// Holds the DataMap and ImageMap dictionaries. A map property is written as its position in
    /// this list.
    /// </summary>
    private FlexGridXmlSerializer.UniqueList _maps;
    /// <summary>
    /// Filled by CollectImages. SaveXml checks its count to decide whether to write a Glyphs
    /// element.
    /// </summary>
    private FlexGridXmlSerializer.UniqueList _glyphs;
    /// <summary>
    /// Maps each PropertyInfo to its DefaultValueAttribute value, or to null when the property has
    /// none. The lookup is done once per property for the life of this instance.
    /// </summary>
    private System.Collections.Hashtable _defaultValues;
    /// <summary>
    /// Holds each PropertyInfo that IsSerializable rejected, so later saves skip it without
    /// checking its attributes again.
    /// </summary>
    private System.Collections.Hashtable _skippedProperties;
    /// <summary>
    /// Passed as the index arguments to PropertyInfo.SetValue. Every property set through it is
    /// non-indexed.
    /// </summary>
    private static object[] EmptyArgs;
    /// <summary>
    /// Grid properties that are never written to the Control element and never reset by ResetGrid.
    /// SaveXml adds more names to a per-call copy.
    /// </summary>
    private static string[] ControlExclusions;
    /// <summary>
    /// Leaves display, alignment, caption, type, format and editor properties out of every Row and
    /// Column element.
    /// </summary>
    private static string[] RowColExclusions;
    private static string[] TreeExclusions;
    private static string[] StyleExclusions;
    /// <summary>
    /// A Node element carries only the properties named here, because SaveObject receives this list
    /// as its inclusion list.
    /// </summary>
    private static string[] NodeInclusions;
    /// <summary>
    /// Fills the static name lists once, before the type is first used.
    /// </summary>
    static FlexGridXmlSerializer() {
        EmptyArgs = new object[0];
        ControlExclusions = new string[] { "Styles", "ComboBoxEditor", "StyleInfo", "ColumnInfo", "DataSource", "Anchor", "Dock", "Location", "Name", "Size", "TabIndex", "TabStop", "Enabled", "Visible" };
        TreeExclusions = new string[] { "NodeImageCollapsed", "NodeImageExpanded" };
        RowColExclusions = new string[] { "WidthDisplay", "HeightDisplay", "TextAlign", "TextAlignFixed", "ImageAlign", "ImageAlignFixed", "ImageAndText", "DataMap", "ImageMap", "Caption", "DataType", "Format", "EditMask", "Editor" };
        StyleExclusions = new string[0];
        NodeInclusions = new string[] { "Level", "Collapsed" };
    }
    /// <summary>
    /// Only the caches are created here. The shared image, style and map lists stay null until
    /// SaveXml or LoadXml fills them.
    /// </summary>
    internal FlexGridXmlSerializer(C1.Win.FlexGrid.C1FlexGridBase flex) {
        this._flex = flex;
        this._defaultValues = new System.Collections.Hashtable();
        this._skippedProperties = new System.Collections.Hashtable();
    }
    /// <summary>
    /// Writes one C1FlexGrid element. Its child sections come in a fixed order: Control, Tree,
    /// PrintParameters, Glyphs, ColumnInfo with the layout and Columns, RowInfo with Rows, Cells,
    /// Styles, Images, Maps and MergedRanges. Index references come before the lists they point
    /// into, which works because LoadXmlCore reads the Images and Maps sections before anything
    /// that refers to them.
    /// </summary>
    internal void SaveXml(System.Xml.XmlTextWriter writer, C1.Win.FlexGrid.XmlOptions options) {
        // True only when options equals All exactly. Any narrower set of flags adds
        // SearchDefinition to the Control exclusions below.
        bool saveAll = options == C1.Win.FlexGrid.XmlOptions.All;
        bool saveControl = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Control);
        bool saveColumns = options.HasFlag(C1.Win.FlexGrid.XmlOptions.ColumnInfo);
        bool saveRows = options.HasFlag(C1.Win.FlexGrid.XmlOptions.RowInfo);
        bool saveData = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Data);
        bool saveImages = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Images);
        bool saveGlyphs = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Glyphs);
        bool saveStyles = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Styles);
        bool saveMaps = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Maps);
        bool saveRanges = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Ranges);
        bool saveTree = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Tree);
        // The static array is copied so that the names added for this call do not change the
        // shared list.
        System.Collections.Generic.List<string> controlExclusions = new System.Collections.Generic.List<string>(FlexGridXmlSerializer.ControlExclusions);
        // Without ColumnInfo, the filter, sort and group definitions are left out of the Control
        // element together with the column data.
        if (!saveColumns) {
            controlExclusions.Add("FilterDefinition");
            controlExclusions.Add("SortDefinition");
            controlExclusions.Add("GroupDefinition");
            controlExclusions.Add("GroupDescriptions");
        }
        if (!saveAll) {
            controlExclusions.Add("SearchDefinition");
        }
        System.Collections.Generic.List<string> rowColExclusions = new System.Collections.Generic.List<string>(FlexGridXmlSerializer.RowColExclusions);
        if (!saveStyles) {
            rowColExclusions.Add("Style");
        }
        // An ImageMap reference needs both flags. For example, with Maps set and Images unset,
        // CollectMaps never adds image maps, so writing the property would produce IndexOf's -1.
        if (!saveMaps || !saveImages) {
            rowColExclusions.Add("ImageMap");
        }
        // A DataMap reference needs both Maps and Data for the same reason: CollectMaps adds data
        // maps only when Data is set.
        if (!saveMaps || !saveData) {
            rowColExclusions.Add("DataMap");
        }
        System.Collections.Generic.List<string> styleExclusions = new System.Collections.Generic.List<string>(FlexGridXmlSerializer.StyleExclusions);
        if (!saveMaps || !saveImages) {
            styleExclusions.Add("ImageMap");
        }
        if (!saveMaps || !saveData) {
            styleExclusions.Add("DataMap");
        }
        this._flex.Styles.ClearUnused();
        // The order of these three calls matters. CollectImages and CollectMaps both iterate
        // _styles, so the styles must be gathered first.
        this._styles = this.CollectStyles();
        this._images = this.CollectImages();
        this._maps = this.CollectMaps(options);
        writer.WriteStartElement("C1FlexGrid");
        // LoadXmlCore requires this attribute to be present but does not check its value.
        writer.WriteAttributeString("version", this._flex.GetType().Assembly.GetName().Version.ToString());
        System.Collections.Generic.List<string> controlInclusions = new System.Collections.Generic.List<string>();
        // Example: with Ranges set and Control unset, the inclusion list receives the three merge
        // names, so the Control element below is written with only those properties.
        this.AddMergeExclusions(saveRanges, saveControl, controlExclusions, controlInclusions);
        bool hasInclusions = controlInclusions.Count > 0;
        if (saveControl || hasInclusions) {
            // force is true, so a Control element is written even when every property still has
            // its default value.
            this.SaveObject("Control", this._flex, writer, true, controlExclusions, hasInclusions ? controlInclusions : null, null);
        }
        if (saveTree) {
            this.SaveObject("Tree", this._flex.Tree, writer, false, FlexGridXmlSerializer.TreeExclusions, null, null);
        }
        if (saveControl) {
            this.SaveObject("PrintParameters", this._flex.PrintParameters, writer);
        }
        if (saveGlyphs && this._glyphs.Count > 0) {
            writer.WriteStartElement("Glyphs");
            writer.WriteEndElement();
        }
        if (saveColumns) {
            this.SaveObject("ColumnInfo", this._flex.Cols, writer);
            this._flex.SaveLayout(writer);
            this._flex.WriteGroupDefinition(writer);
            writer.WriteStartElement("Columns");
            foreach (C1.Win.FlexGrid.Column col in this._flex.Cols) {
                // The attributes array holds name/value pairs. For column 3, ["index","3"] becomes
                // index="3", which LoadXmlCore parses to find the column.
                this.SaveObject("Column", col, writer, false, rowColExclusions, null, new string[] {
                    "index",
                    col.Index.ToString()
                });
            }
            writer.WriteEndElement();
        }
        // AllowAddNew and GroupDescriptions are both cleared while rows and cells are written. The
        // finally block puts the original values back even if writing throws.
        bool allowAddNew = this._flex.AllowAddNew;
        this._flex.AllowAddNew = false;
        System.Collections.Generic.IList<C1.Win.FlexGrid.GroupDescription> groupDescriptions = this._flex.GroupDescriptions;
        this._flex.GroupDescriptions = null;
        try {
            if (saveRows) {
                this.SaveObject("RowInfo", this._flex.Rows, writer);
                writer.WriteStartElement("Rows");
                foreach (C1.Win.FlexGrid.Row row in this._flex.Rows) {
                    this.SaveObject("Row", row, writer, false, rowColExclusions, null, new string[] {
                        "index",
                        row.Index.ToString()
                    });
                    // A node row produces two elements with the same index: a Row element, then a
                    // Node element that holds only Level and Collapsed.
                    if (row.IsNode) {
                        this.SaveObject("Node", row.Node, writer, false, null, FlexGridXmlSerializer.NodeInclusions, new string[] {
                            "index",
                            row.Index.ToString()
                        });
                    }
                }
                writer.WriteEndElement();
            }
            // The non-short-circuit | gives the same result as || here. SaveCell then decides
            // separately for each cell whether anything is written.
            if (saveData | saveStyles | saveImages) {
                writer.WriteStartElement("Cells");
                // Fixed rows and columns are included. Cells are walked row by row.
                for (int r = 0; r < this._flex.Rows.Count; r++) {
                    for (int c = 0; c < this._flex.Cols.Count; c++) {
                        this.SaveCell(r, c, writer, options);
                    }
                }
                writer.WriteEndElement();
            }
        } finally {
            this._flex.AllowAddNew = allowAddNew;
            this._flex.GroupDescriptions = groupDescriptions;
        }
        if (saveStyles) {
            writer.WriteStartElement("Styles");
            foreach (C1.Win.FlexGrid.CellStyle style in this._styles) {
                // Each style is wrapped in a StyleProxy, so only Name, Definition,
                // BackgroundImage, DataMap and ImageMap are reflected. force=true makes every
                // style produce an element, which keeps element positions equal to the _styles
                // indexes that cells, rows and columns refer to.
                this.SaveObject("Style", new FlexGridXmlSerializer.StyleProxy(style), writer, true, styleExclusions, null, null);
            }
            // FocusRect is written only when it differs from Light, and IconsStyle only when it is
            // nonzero. On load, a missing element leaves the value ResetGrid set.
            if (this._flex.FocusRect != C1.Win.FlexGrid.FocusRectEnum.Light) {
                writer.WriteElementString("FocusRect", this._flex.FocusRect.ToString());
            }
            if (this._flex.IconsStyle != 0) {
                writer.WriteElementString("IconsStyle", this._flex.IconsStyle.ToString());
            }
            this.SaveObject("MarqueeStyle", this._flex.MarqueeStyle, writer);
            writer.WriteEndElement();
        }
        // Images are written in list order, so an element's position is the number stored by every
        // Image reference.
        if (saveImages && this._images.Count > 0) {
            writer.WriteStartElement("Images");
            foreach (System.Drawing.Image image in this._images) {
                writer.WriteStartElement("Image");
                C1.Win.Util.BinarySerializer.SaveImage(writer, image);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        if (saveMaps && this._maps.Count > 0) {
            writer.WriteStartElement("Maps");
            // Each entry in _maps is cast to IDictionary. Its position in this section is the
            // number used by DataMap and ImageMap references.
            foreach (object map in this._maps) {
                FlexGridXmlSerializer.SaveMap((System.Collections.IDictionary)map, writer);
            }
            writer.WriteEndElement();
        }
        if (saveRanges) {
            // Merged ranges are written only when the grid is a C1FlexGrid with at least one
            // range. Other grid types never produce this section.
            C1.Win.FlexGrid.C1FlexGrid grid = this._flex as C1.Win.FlexGrid.C1FlexGrid;
            if (grid != null && grid.MergedRanges != null && grid.MergedRanges.Count > 0) {
                writer.WriteStartElement("MergedRanges");
                foreach (C1.Win.FlexGrid.CellRange range in grid.MergedRanges) {
                    writer.WriteStartElement("Range");
                    // Each range is written as start row r1, start column c1, end row r2 and end
                    // column c2, which LoadXmlCore passes back to GetCellRange in the same order.
                    writer.WriteAttributeString("r1", range.StartRow.ToString());
                    writer.WriteAttributeString("c1", range.StartCol.ToString());
                    writer.WriteAttributeString("r2", range.EndRow.ToString());
                    writer.WriteAttributeString("c2", range.EndCol.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
        writer.WriteEndElement();
        // The lists are cleared only after the root element is closed. If an earlier step throws,
        // they keep their values.
        this._images = null;
        this._styles = null;
        this._maps = null;
    }
    /// <summary>
    /// BeginUpdate is paired with EndUpdate in a finally block, so the update bracket is closed
    /// even when loading throws.
    /// </summary>
    internal void LoadXml(System.Xml.XmlNode node, C1.Win.FlexGrid.XmlOptions options) {
        try {
            this._flex.BeginUpdate();
            this.LoadXmlCore(node, options);
        } finally {
            this._flex.EndUpdate();
        }
    }
    /// <summary>
    /// root is the node that contains the C1FlexGrid element, such as the XmlDocument. Loading runs
    /// in this order: reset, images, maps, Control, styles, glyphs, tree, print parameters,
    /// columns, RowInfo, rows, nodes, cells, merged ranges, then grouping, sorting and filters.
    /// </summary>
    private void LoadXmlCore(System.Xml.XmlNode root, C1.Win.FlexGrid.XmlOptions options) {
        System.Xml.XmlNode node = root.SelectSingleNode("C1FlexGrid");
        // A missing C1FlexGrid element or a missing version attribute throws FileLoadException
        // before the grid is changed.
        if (node == null || node.Attributes["version"] == null) {
            throw new System.IO.FileLoadException(C1.Win.FlexGrid.RuntimeStrings.Errors.NoFlexGridInXml);
        }
        // The grid is reset before the options are checked. With None, loading therefore restores
        // the defaults and reads nothing.
        this.ResetGrid();
        if (options == C1.Win.FlexGrid.XmlOptions.None) {
            return;
        }
        bool loadControl = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Control);
        bool loadColumns = options.HasFlag(C1.Win.FlexGrid.XmlOptions.ColumnInfo);
        bool loadRows = options.HasFlag(C1.Win.FlexGrid.XmlOptions.RowInfo);
        bool loadData = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Data);
        bool loadImages = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Images);
        bool loadGlyphs = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Glyphs);
        bool loadStyles = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Styles);
        bool loadMaps = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Maps);
        bool loadRanges = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Ranges);
        bool loadTree = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Tree);
        System.Xml.XmlNodeList nodes = null;
        // Both lists are created even when their flags are off. Their count then stays 0, and
        // LoadProperties ignores index elements for an empty list.
        this._images = new FlexGridXmlSerializer.UniqueList();
        if (loadImages) {
            nodes = root.SelectNodes("C1FlexGrid/Images/Image");
            if (nodes != null) {
                foreach (object item in nodes) {
                    System.Xml.XmlNode imageNode = (System.Xml.XmlNode)item;
                    System.Drawing.Image image = C1.Win.Util.BinarySerializer.LoadImage(imageNode);
                    this._images.Add(image);
                }
            }
        }
        this._maps = new FlexGridXmlSerializer.UniqueList();
        if (loadMaps) {
            nodes = root.SelectNodes("C1FlexGrid/Maps/Map");
            if (nodes != null) {
                foreach (object item in nodes) {
                    System.Xml.XmlNode mapNode = (System.Xml.XmlNode)item;
                    System.Collections.IDictionary map = FlexGridXmlSerializer.LoadMap(mapNode);
                    this._maps.Add(map);
                }
            }
        }
        // Unlike in SaveXml, the exclusion list starts empty here, so only the merge names can be
        // added and the static ControlExclusions are not applied to the Control properties.
        System.Collections.Generic.List<string> controlInclusions = new System.Collections.Generic.List<string>();
        System.Collections.Generic.List<string> controlExclusions = new System.Collections.Generic.List<string>();
        this.AddMergeExclusions(loadRanges, loadControl, controlExclusions, controlInclusions);
        bool hasInclusions = controlInclusions.Count > 0;
        if (loadControl || hasInclusions) {
            node = root.SelectSingleNode("C1FlexGrid/Control");
            if (node != null) {
                this.LoadProperties(node.ChildNodes, this._flex, options, controlExclusions, (hasInclusions ? controlInclusions : null));
            }
        }
        // AllowAddNew stays off while styles, tree, print parameters, columns and RowInfo are
        // applied. It is put back before the individual Row elements are read, not in a finally
        // block.
        bool allowAddNew = this._flex.AllowAddNew;
        this._flex.AllowAddNew = false;
        this._styles = new FlexGridXmlSerializer.UniqueList();
        if (loadStyles) {
            nodes = root.SelectNodes("C1FlexGrid/Styles/Style");
            if (nodes != null) {
                foreach (System.Xml.XmlNode styleNode in nodes) {
                    // StyleProxy.Load receives the maps and images that are already loaded, which
                    // is why those sections are read before the styles. Each new style is
                    // appended, so its position matches the saved index.
                    C1.Win.FlexGrid.CellStyle style = FlexGridXmlSerializer.StyleProxy.Load(this._flex, this._maps, this._images, styleNode);
                    this._styles.Add(style);
                }
            }
            node = root.SelectSingleNode("C1FlexGrid/Styles/FocusRect");
            if (node != null) {
                // Enum.Parse throws on text that names no FocusRectEnum member, and nothing here
                // catches it.
                this._flex.FocusRect = (C1.Win.FlexGrid.FocusRectEnum)System.Enum.Parse(typeof(C1.Win.FlexGrid.FocusRectEnum), node.InnerText);
            }
            node = root.SelectSingleNode("C1FlexGrid/Styles/IconsStyle");
            if (node != null) {
                this._flex.IconsStyle = (C1.Win.FlexGrid.IconsStyle)System.Enum.Parse(typeof(C1.Win.FlexGrid.IconsStyle), node.InnerText);
            }
            node = root.SelectSingleNode("C1FlexGrid/Styles/MarqueeStyle");
            if (node != null) {
                // MarqueeStyle is loaded with All instead of the caller's options, so the option
                // checks inside LoadProperties do not filter its properties.
                this.LoadProperties(node.ChildNodes, this._flex.MarqueeStyle, C1.Win.FlexGrid.XmlOptions.All, null, null);
            }
        }
        if (loadGlyphs) {
            nodes = root.SelectNodes("C1FlexGrid/Glyphs/Glyph");
            if (nodes != null) {
                foreach (System.Xml.XmlNode glyphNode in nodes) {
                    FlexGridXmlSerializer.GlyphProxy glyph = new FlexGridXmlSerializer.GlyphProxy();
                    // Each Glyph element's children are applied to a new GlyphProxy by property
                    // name.
                    this.LoadProperties(glyphNode.ChildNodes, glyph, options, null, null);
                }
            }
        }
        if (loadTree) {
            node = root.SelectSingleNode("C1FlexGrid/Tree");
            if (node != null) {
                this.LoadProperties(node.ChildNodes, this._flex.Tree, options, null, null);
            }
        }
        // The tree is updated whether or not the Tree flag is set.
        this._flex.Tree.Update(true);
        if (loadControl) {
            node = root.SelectSingleNode("C1FlexGrid/PrintParameters");
            if (node != null) {
                this.LoadProperties(node.ChildNodes, this._flex.PrintParameters, options, null, null);
            }
        }
        if (loadColumns) {
            node = root.SelectSingleNode("C1FlexGrid/ColumnInfo");
            if (node != null) {
                this.LoadProperties(node.ChildNodes, this._flex.Cols, options, null, null);
            }
            nodes = root.SelectNodes("C1FlexGrid/Columns/Column");
            if (nodes != null) {
                foreach (System.Xml.XmlNode colNode in nodes) {
                    // A missing index attribute, non-numeric text or an out-of-range index throws
                    // here.
                    int index = int.Parse(colNode.Attributes["index"].Value);
                    this.LoadProperties(colNode.ChildNodes, this._flex.Cols[index], options, null, null);
                }
            }
        }
        if (loadRows) {
            node = root.SelectSingleNode("C1FlexGrid/RowInfo");
            if (node != null) {
                this.LoadProperties(node.ChildNodes, this._flex.Rows, options, null, null);
            }
        }
        // AllowAddNew is restored after RowInfo has been applied and before the per-row elements
        // are loaded.
        this._flex.AllowAddNew = allowAddNew;
        if (loadRows) {
            nodes = root.SelectNodes("C1FlexGrid/Rows/Row");
            if (nodes != null) {
                foreach (System.Xml.XmlNode rowNode in nodes) {
                    int index = int.Parse(rowNode.Attributes["index"].Value);
                    this.LoadProperties(rowNode.ChildNodes, this._flex.Rows[index], options, null, null);
                }
            }
            nodes = root.SelectNodes("C1FlexGrid/Rows/Node");
            if (nodes != null) {
                // The full Node list is applied twice. In each pass, a row's IsNode is set before
                // its Node properties are read.
                for (int pass = 0; pass < 2; pass++) {
                    foreach (System.Xml.XmlNode treeNode in nodes) {
                        int index = int.Parse(treeNode.Attributes["index"].Value);
                        this._flex.Rows[index].IsNode = true;
                        this.LoadProperties(treeNode.ChildNodes, this._flex.Rows[index].Node, options, null, null);
                    }
                }
            }
        }
        if (loadData | loadStyles | loadImages) {
            nodes = root.SelectNodes("C1FlexGrid/Cells/Cell");
            if (nodes != null) {
                foreach (System.Xml.XmlNode cellNode in nodes) {
                    // The index attribute is "row,col". For example, "3,2" selects row 3, column 2
                    // as a one-cell range, and the Data branch of LoadProperties uses that range's
                    // start cell.
                    string[] parts = cellNode.Attributes["index"].Value.Split(',');
                    int row = int.Parse(parts[0]);
                    int col = int.Parse(parts[1]);
                    C1.Win.FlexGrid.CellRange range = this._flex.GetCellRange(row, col);
                    this.LoadProperties(cellNode.ChildNodes, range, options, null, null);
                }
            }
        }
        C1.Win.FlexGrid.C1FlexGrid grid = this._flex as C1.Win.FlexGrid.C1FlexGrid;
        if (loadRanges) {
            nodes = root.SelectNodes("C1FlexGrid/MergedRanges/Range");
            // Merged ranges are added only to a C1FlexGrid. For other grid types the Range
            // elements are read but ignored.
            if (nodes != null && grid != null) {
                foreach (System.Xml.XmlNode rangeNode in nodes) {
                    int r1 = int.Parse(rangeNode.Attributes["r1"].Value);
                    int c1 = int.Parse(rangeNode.Attributes["c1"].Value);
                    int r2 = int.Parse(rangeNode.Attributes["r2"].Value);
                    int c2 = int.Parse(rangeNode.Attributes["c2"].Value);
                    grid.MergedRanges.Add(grid.GetCellRange(r1, c1, r2, c2));
                }
            }
        }
        if (loadColumns) {
            node = root.SelectSingleNode("C1FlexGrid/GroupDescriptions");
            if (node != null) {
                // The whole GroupDescriptions element, tag included, is handed to GroupDefinition
                // as text.
                this._flex.GroupDefinition = node.OuterXml;
            }
            // Unless sorting is disabled, the grid is sorted by column settings over the non-fixed
            // columns. With 1 fixed column and 5 columns, the sort covers columns 1 through 4.
            if (this._flex.AllowSorting != C1.Win.FlexGrid.AllowSortingEnum.None) {
                this._flex.Sort(C1.Win.FlexGrid.SortFlags.UseColSort, this._flex.Cols.Fixed, this._flex.Cols.Count - 1);
            }
            node = root.SelectSingleNode("C1FlexGrid/ColumnFilters");
            if (node != null) {
                // Filters are applied after grouping and sorting, as the last step of loading.
                this._flex.FilterDefinition = node.OuterXml;
            }
        }
        this._images = null;
        this._styles = null;
        this._maps = null;
    }
    /// <summary>
    /// Clears grouping, sorting, filtering and the data source, then gives the grid a new empty
    /// C1FlexGrid as its data source. Every writable public property not in ControlExclusions is
    /// then set to its DefaultValueAttribute value. Font has no such attribute and is set to the
    /// control default font instead; other properties without the attribute are left as they are.
    /// </summary>
    private void ResetGrid() {
        this._flex.GroupDescriptions = null;
        this._flex.SortDefinition = null;
        this._flex.FilterDefinition = null;
        this._flex.DataSource = null;
        this._flex.DataSource = new C1.Win.FlexGrid.C1FlexGrid();
        object[] args = new object[0];
        foreach (System.Reflection.PropertyInfo property in this._flex.GetType().GetProperties()) {
            if (!((System.Collections.IList)FlexGridXmlSerializer.ControlExclusions).Contains(property.Name) && property.CanWrite) {
                object[] attrs = property.GetCustomAttributes(typeof(System.ComponentModel.DefaultValueAttribute), true);
                if (attrs.Length != 0) {
                    object defaultValue = ((System.ComponentModel.DefaultValueAttribute)attrs[0]).Value;
                    property.SetValue(this._flex, defaultValue, args);
                    continue;
                }
                if (property.Name == "Font") {
                    this._flex.Font = System.Windows.Forms.Control.DefaultFont;
                    continue;
                }
            }
        }
        // The selection is cleared last, after all properties have been reset.
        this._flex.Select(C1.Win.FlexGrid.CellRange.Empty);
    }
    private FlexGridXmlSerializer.UniqueList CollectGlyphs() {
        FlexGridXmlSerializer.UniqueList glyphs = new FlexGridXmlSerializer.UniqueList();
        return glyphs;
    }
    /// <summary>
    /// Order sets the index of each style: first the styles in the grid's collection, then each
    /// column's style and fixed style, then each row's, then every cell's style row by row.
    /// AddUnique drops nulls and repeats, so each style keeps the position where it first appeared.
    /// </summary>
    private FlexGridXmlSerializer.UniqueList CollectStyles() {
        FlexGridXmlSerializer.UniqueList styles = new FlexGridXmlSerializer.UniqueList();
        foreach (C1.Win.FlexGrid.CellStyle style in this._flex.Styles) {
            styles.AddUnique(style);
        }
        foreach (C1.Win.FlexGrid.Column col in this._flex.Cols) {
            styles.AddUnique(col.Style);
            styles.AddUnique(col.StyleFixed);
        }
        foreach (C1.Win.FlexGrid.Row row in this._flex.Rows) {
            styles.AddUnique(row.Style);
            styles.AddUnique(row.StyleFixed);
        }
        for (int r = 0; r < this._flex.Rows.Count; r++) {
            for (int c = 0; c < this._flex.Cols.Count; c++) {
                styles.AddUnique(this._flex.GetCellStyle(r, c));
            }
        }
        return styles;
    }
    /// <summary>
    /// Gathers the grid background and cell-button images, glyph images, image-map values and
    /// backgrounds from _styles, then each cell's image and style background, then the backgrounds
    /// of column and row styles. Because it reads _styles, CollectStyles must run first.
    /// </summary>
    private FlexGridXmlSerializer.UniqueList CollectImages() {
        FlexGridXmlSerializer.UniqueList images = new FlexGridXmlSerializer.UniqueList();
        images.AddUnique(this._flex.BackgroundImage);
        images.AddUnique(this._flex.CellButtonImage);
        this._glyphs = this.CollectGlyphs();
        foreach (C1.Win.FlexGrid.GlyphEnum glyph in this._glyphs) {
            images.AddUnique(this._flex.Glyphs[glyph, this._flex.IconsStyle]);
        }
        foreach (C1.Win.FlexGrid.CellStyle style in this._styles) {
            if (style.ImageMap != null) {
                foreach (System.Drawing.Image image in style.ImageMap.Values) {
                    images.AddUnique(image);
                }
            }
            images.AddUnique(style.BackgroundImage);
        }
        for (int r = 0; r < this._flex.Rows.Count; r++) {
            for (int c = 0; c < this._flex.Cols.Count; c++) {
                images.AddUnique(this._flex.GetCellImage(r, c));
                C1.Win.FlexGrid.CellStyle cellStyle = this._flex.GetCellStyle(r, c);
                if (cellStyle != null) {
                    images.AddUnique(cellStyle.BackgroundImage);
                }
            }
        }
        foreach (C1.Win.FlexGrid.Column col in this._flex.Cols) {
            if (col.Style != null) {
                images.AddUnique(col.Style.BackgroundImage);
            }
            if (col.StyleFixed != null) {
                images.AddUnique(col.StyleFixed.BackgroundImage);
            }
        }
        foreach (C1.Win.FlexGrid.Row row in this._flex.Rows) {
            if (row.Style != null) {
                images.AddUnique(row.Style.BackgroundImage);
            }
            if (row.StyleFixed != null) {
                images.AddUnique(row.StyleFixed.BackgroundImage);
            }
        }
        return images;
    }
    /// <summary>
    /// Only the Data and Images flags are checked here. Whether the Maps section is written at all
    /// is decided by SaveXml.
    /// </summary>
    private FlexGridXmlSerializer.UniqueList CollectMaps(C1.Win.FlexGrid.XmlOptions options) {
        FlexGridXmlSerializer.UniqueList maps = new FlexGridXmlSerializer.UniqueList();
        foreach (C1.Win.FlexGrid.CellStyle style in this._styles) {
            if (options.HasFlag(C1.Win.FlexGrid.XmlOptions.Data)) {
                maps.AddUnique(style.DataMap);
            }
            if (options.HasFlag(C1.Win.FlexGrid.XmlOptions.Images)) {
                maps.AddUnique(style.ImageMap);
            }
        }
        return maps;
    }
    /// <summary>
    /// Writes a Cell element only when at least one requested part has content. For example, with
    /// only Data requested, a cell with a style but no data, no check box and no user data is
    /// skipped, because its style does not count without Styles.
    /// </summary>
    private void SaveCell(int row, int col, System.Xml.XmlTextWriter writer, C1.Win.FlexGrid.XmlOptions options) {
        object data = this._flex.GetData(row, col);
        object userData = this._flex.GetUserData(row, col);
        C1.Win.FlexGrid.CellStyle style = this._flex.GetCellStyle(row, col);
        C1.Win.FlexGrid.CheckEnum check = this._flex.GetCellCheck(row, col);
        System.Drawing.Image image = this._flex.GetCellImage(row, col);
        bool saveData = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Data);
        bool saveImages = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Images);
        bool saveStyles = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Styles);
        if ((saveData && data == null || !saveData) && (saveStyles && style == null || !saveStyles) && (saveImages && image == null || !saveImages) && (saveData && check == C1.Win.FlexGrid.CheckEnum.None || !saveData) && (saveData && userData == null || !saveData)) {
            return;
        }
        writer.WriteStartElement("Cell");
        writer.WriteAttributeString("index", string.Format("{0},{1}", row, col));
        if (saveStyles && style != null) {
            // CollectStyles added every GetCellStyle result, so this cell's style is in _styles.
            int styleIndex = this._styles.IndexOf(style);
            writer.WriteElementString("Style", styleIndex.ToString());
        }
        if (saveData && data != null) {
            // A type attribute is written only when the value's runtime type differs from the
            // DataType of the cell's display style. For example, a decimal 1.5 in a string-typed
            // cell gets type="System.Decimal", while an int in an int column gets none.
            bool writeType = this._flex.GetCellStyleDisplay(row, col).DataType != data.GetType();
            this.WriteValue("Data", data, writer, writeType);
        }
        if (saveImages && image != null) {
            int imageIndex = this._images.IndexOf(image);
            writer.WriteElementString("Image", imageIndex.ToString());
        }
        if (saveData && check != C1.Win.FlexGrid.CheckEnum.None) {
            writer.WriteElementString("Checkbox", check.ToString());
        }
        if (saveData && userData != null) {
            // User data is always written with its type, except when it is a string, which
            // WriteValue never tags.
            this.WriteTypedValue("UserData", userData, writer);
        }
        writer.WriteEndElement();
    }
    private void SaveObject(string name, object target, System.Xml.XmlTextWriter writer, bool force) {
        this.SaveObject(name, target, writer, force, null, null, null);
    }
    private void SaveObject(string name, object target, System.Xml.XmlTextWriter writer) {
        this.SaveObject(name, target, writer, false, null, null, null);
    }
    /// <summary>
    /// An element is written only when at least one property is selected, or when force is set.
    /// attributes holds name/value pairs read two at a time.
    /// </summary>
    private void SaveObject(string name, object target, System.Xml.XmlTextWriter writer, bool force, System.Collections.IList exclude, System.Collections.IList include, string[] attributes) {
        System.Collections.IList properties = this.GetSerializableProperties(target, exclude, include);
        if (properties.Count > 0 | force) {
            writer.WriteStartElement(name);
            if (attributes != null) {
                for (int i = 0; i < attributes.Length; i += 2) {
                    writer.WriteAttributeString(attributes[i], attributes[i + 1]);
                }
            }
            this.WriteProperties(target, properties, writer);
            writer.WriteEndElement();
        }
    }
    /// <summary>
    /// A property is kept if it passes the include and exclude lists, is serializable, is not null
    /// and differs from its default. Image, CellStyle and IDictionary properties are then kept as
    /// they are. Any other property is kept only if its TypeConverter turns the value into a
    /// non-empty invariant string, and a conversion that throws drops it.
    /// </summary>
    private System.Collections.IList GetSerializableProperties(object target, System.Collections.IList exclude, System.Collections.IList include) {
        System.Collections.ArrayList list = new System.Collections.ArrayList();
        foreach (System.Reflection.PropertyInfo property in target.GetType().GetProperties()) {
            if (include == null || include.Contains(property.Name)) {
                if (exclude == null || !exclude.Contains(property.Name)) {
                    if (!this._skippedProperties.Contains(property)) {
                        if (!this.IsSerializable(property)) {
                            this._skippedProperties[property] = true;
                        } else {
                            object value = property.GetValue(target, null);
                            if (value != null) {
                                System.ComponentModel.TypeConverter converter;
                                // When a property has no DefaultValueAttribute, its default is
                                // cached as null, so any non-null value counts as changed.
                                if (!this._defaultValues.ContainsKey(property)) {
                                    object[] attrs = property.GetCustomAttributes(typeof(System.ComponentModel.DefaultValueAttribute), true);
                                    this._defaultValues[property] = ((attrs.Length != 0) ? ((System.ComponentModel.DefaultValueAttribute)attrs[0]).Value : null);
                                }
                                if (!object.Equals(this._defaultValues[property], value)) {
                                    if (property.PropertyType == typeof(System.Drawing.Image) || property.PropertyType == typeof(C1.Win.FlexGrid.CellStyle) || property.PropertyType == typeof(System.Collections.IDictionary)) {
                                        list.Add(property);
                                    } else {
                                        converter = System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType);
                                        if (converter != null && converter.CanConvertTo(typeof(string))) {
                                            try {
                                                // An empty converted string would write an empty
                                                // element, so the property is left out instead.
                                                if (converter.ConvertToInvariantString(value).Length == 0) {
                                                    continue;
                                                }
                                                list.Add(property);
                                                continue;
                                            } catch {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return list;
    }
    /// <summary>
    /// Each value is read from the target again here. Image, CellStyle and IDictionary values
    /// become their position in the shared lists, and IndexOf returns -1 for an item that is not
    /// found. Object-typed values are written with their type, and all other values as invariant
    /// converter text.
    /// </summary>
    private void WriteProperties(object target, System.Collections.IList properties, System.Xml.XmlTextWriter writer) {
        foreach (System.Reflection.PropertyInfo property in properties) {
            object value = property.GetValue(target, null);
            string text;
            if (property.PropertyType == typeof(System.Drawing.Image)) {
                int imageIndex = this._images.IndexOf(value);
                writer.WriteElementString(property.Name, imageIndex.ToString());
                continue;
            }
            if (property.PropertyType == typeof(C1.Win.FlexGrid.CellStyle)) {
                int styleIndex = this._styles.IndexOf(value);
                writer.WriteElementString(property.Name, styleIndex.ToString());
                continue;
            }
            if (property.PropertyType == typeof(System.Collections.IDictionary)) {
                int mapIndex = this._maps.IndexOf(value);
                writer.WriteElementString(property.Name, mapIndex.ToString());
                continue;
            }
            if (property.PropertyType == typeof(object)) {
                this.WriteTypedValue(property.Name, value, writer);
                continue;
            }
            text = System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(value);
            writer.WriteElementString(property.Name, text);
        }
    }
    private void WriteTypedValue(string name, object value, System.Xml.XmlTextWriter writer) {
        this.WriteValue(name, value, writer, true);
    }
    /// <summary>
    /// The converter is chosen by the value's runtime type. The type attribute holds the full name
    /// without the assembly, so ReadValue searches the loaded assemblies when Type.GetType cannot
    /// resolve it.
    /// </summary>
    private void WriteValue(string name, object value, System.Xml.XmlTextWriter writer, bool writeType) {
        System.Type type = value.GetType();
        string text = System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertToInvariantString(value);
        writer.WriteStartElement(name);
        if (writeType && type != typeof(string)) {
            writer.WriteAttributeString("type", type.FullName);
        }
        writer.WriteString(text);
        writer.WriteEndElement();
    }
    /// <summary>
    /// Each child element's name is looked up as a property on the target's runtime type, and a
    /// name that matches no property is ignored. References to images, styles and maps are applied
    /// only when the matching list has entries and its flag is set. Other values are converted from
    /// invariant text.
    /// </summary>
    private void LoadProperties(System.Xml.XmlNodeList nodes, object target, C1.Win.FlexGrid.XmlOptions options, System.Collections.IList exclude = null, System.Collections.IList include = null) {
        bool loadAll = options == C1.Win.FlexGrid.XmlOptions.All;
        bool loadData = options.HasFlag(C1.Win.FlexGrid.XmlOptions.Data);
        // With no images loaded, an Image index element is skipped instead of indexing an empty
        // list. The style and map flags below follow the same rule.
        bool loadImages = this._images != null && this._images.Count > 0 && options.HasFlag(C1.Win.FlexGrid.XmlOptions.Images);
        bool loadStyles = this._styles != null && this._styles.Count > 0 && options.HasFlag(C1.Win.FlexGrid.XmlOptions.Styles);
        bool loadMaps = this._maps != null && this._maps.Count > 0 && options.HasFlag(C1.Win.FlexGrid.XmlOptions.Maps);
        foreach (System.Xml.XmlNode child in nodes) {
            System.Reflection.PropertyInfo property = target.GetType().GetProperty(child.Name);
            if (!(property == null)) {
                if (include == null || include.Contains(property.Name)) {
                    if (exclude == null || !exclude.Contains(property.Name)) {
                        if (property.PropertyType == typeof(System.Drawing.Image)) {
                            if (loadImages) {
                                int imageIndex = int.Parse(child.InnerText);
                                property.SetValue(target, this._images[imageIndex], FlexGridXmlSerializer.EmptyArgs);
                            }
                        } else if (property.PropertyType == typeof(C1.Win.FlexGrid.CellStyle)) {
                            if (loadStyles) {
                                int styleIndex = int.Parse(child.InnerText);
                                property.SetValue(target, this._styles[styleIndex], FlexGridXmlSerializer.EmptyArgs);
                            }
                        } else if (property.PropertyType == typeof(System.Collections.IDictionary)) {
                            if (loadMaps) {
                                int mapIndex = int.Parse(child.InnerText);
                                property.SetValue(target, this._maps[mapIndex], FlexGridXmlSerializer.EmptyArgs);
                            }
                        } else if (target is C1.Win.FlexGrid.CellRange && property.Name == "Data") {
                            if (loadData) {
                                C1.Win.FlexGrid.CellRange range = (C1.Win.FlexGrid.CellRange)target;
                                System.Type dataType = range.Grid.GetCellType(range.StartRow, range.StartCol);
                                object data = this.ReadValue(child);
                                if (dataType != null && dataType != typeof(object) && child.Attributes["type"] == null) {
                                    try {
                                        data = System.Convert.ChangeType(data, dataType, System.Globalization.CultureInfo.InvariantCulture);
                                    } catch {
                                    }
                                }
                                this._flex.SetData(range, data, child.Attributes["type"] == null);
                            }
                        } else if (property.PropertyType == typeof(object)) {
                            object value = this.ReadValue(child);
                            property.SetValue(target, value, FlexGridXmlSerializer.EmptyArgs);
                        } else if (property.PropertyType == typeof(System.Type)) {
                            // Type.GetType returns null for a name it cannot resolve, and that
                            // null is assigned as it is.
                            object type = System.Type.GetType(child.InnerText);
                            property.SetValue(target, type, FlexGridXmlSerializer.EmptyArgs);
                        } else {
                            string name = property.Name;
                            // The definition properties are set here only when options equals All.
                            // For example, with Control|ColumnInfo, FilterDefinition is skipped
                            // here and is set from the ColumnFilters element at the end of
                            // LoadXmlCore instead.
                            if (loadAll || (!(name == "SearchDefinition") && !(name == "FilterDefinition") && !(name == "SortDefinition") && !(name == "GroupDefinition") && !(name == "GroupDescriptions"))) {
                                try {
                                    // A failed conversion or setter is swallowed, and the property
                                    // keeps the value it had before.
                                    object converted = System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(child.InnerText);
                                    property.SetValue(target, converted, FlexGridXmlSerializer.EmptyArgs);
                                } catch (System.Exception) {
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Without a type attribute, the element text is returned as a string. With one, the type is
    /// resolved with Type.GetType and then searched for in each loaded assembly in turn. DBNull
    /// becomes null. Any other type is converted from invariant text, for example
    /// type="System.Int32" with "42" gives the int 42. If the type is not found or the conversion
    /// fails, the string is returned.
    /// </summary>
    private object ReadValue(System.Xml.XmlNode node) {
        object value = node.InnerText;
        System.Xml.XmlAttribute typeAttr = node.Attributes["type"];
        if (typeAttr != null) {
            System.Type type = System.Type.GetType(typeAttr.Value);
            if (type == null) {
                foreach (System.Reflection.Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies()) {
                    type = assembly.GetType(typeAttr.Value);
                    if (type != null) {
                        break;
                    }
                }
            }
            if (type != null) {
                if (type == typeof(System.DBNull)) {
                    value = null;
                } else {
                    try {
                        System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(type);
                        if (converter != null && converter.CanConvertFrom(typeof(string))) {
                            value = converter.ConvertFromInvariantString(node.InnerText);
                        }
                    } catch (System.Exception) {
                    }
                }
            }
        }
        return value;
    }
    /// <summary>
    /// A property qualifies when it can be both read and written, takes no index parameters and is
    /// not marked with Hidden designer serialization visibility.
    /// </summary>
    private bool IsSerializable(System.Reflection.PropertyInfo property) {
        if (!property.CanRead || !property.CanWrite) {
            return false;
        }
        if (property.GetIndexParameters().Length != 0) {
            return false;
        }
        object[] attrs = property.GetCustomAttributes(typeof(System.ComponentModel.DesignerSerializationVisibilityAttribute), true);
        if (attrs.Length != 0 && ((System.ComponentModel.DesignerSerializationVisibilityAttribute)attrs[0]).Visibility == System.ComponentModel.DesignerSerializationVisibility.Hidden) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Writes a Map element tagged with the dictionary's assembly-qualified type. Each entry
    /// becomes an Item element with Key and Value children, each carrying its own
    /// assembly-qualified type and XmlSerializer output. Image values go through BinarySerializer
    /// instead. A null key or value leaves its child element out.
    /// </summary>
    private static void SaveMap(System.Collections.IDictionary map, System.Xml.XmlTextWriter writer) {
        writer.WriteStartElement("Map");
        writer.WriteAttributeString("type", map.GetType().AssemblyQualifiedName);
        foreach (System.Collections.DictionaryEntry entry in map) {
            writer.WriteStartElement("Item");
            object key = entry.Key;
            if (key != null) {
                System.Type keyType = key.GetType();
                writer.WriteStartElement("Key");
                writer.WriteAttributeString("type", keyType.AssemblyQualifiedName);
                System.Xml.Serialization.XmlSerializer keySerializer = new System.Xml.Serialization.XmlSerializer(keyType);
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();
            }
            object value = entry.Value;
            if (value != null) {
                System.Type valueType = value.GetType();
                writer.WriteStartElement("Value");
                writer.WriteAttributeString("type", valueType.AssemblyQualifiedName);
                if (value is System.Drawing.Image) {
                    C1.Win.Util.BinarySerializer.SaveImage(writer, (System.Drawing.Image)value);
                } else {
                    System.Xml.Serialization.XmlSerializer valueSerializer = new System.Xml.Serialization.XmlSerializer(valueType);
                    valueSerializer.Serialize(writer, value);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }
    /// <summary>
    /// Returns null when the type attribute is missing, cannot be resolved, is abstract or is not
    /// an IDictionary. Otherwise it creates the dictionary with its parameterless constructor and
    /// adds one entry per Item element. A part with no type, a generic type or no content is
    /// skipped, so its key or value stays null.
    /// </summary>
    private static System.Collections.IDictionary LoadMap(System.Xml.XmlNode node) {
        System.Xml.XmlAttribute typeAttr;
        System.Type type;
        System.Collections.IDictionary map;
        typeAttr = node.Attributes["type"];
        if (typeAttr == null) {
            return null;
        }
        type = System.Type.GetType(typeAttr.Value);
        if (type == null || type.IsAbstract || !typeof(System.Collections.IDictionary).IsAssignableFrom(type)) {
            return null;
        }
        map = (System.Collections.IDictionary)System.Activator.CreateInstance(type);
        foreach (System.Xml.XmlNode item in node.ChildNodes) {
            if (item.Name != "Item") {
                continue;
            }
            object key = null;
            object value = null;
            foreach (System.Xml.XmlNode part in item.ChildNodes) {
                if (part.Attributes == null) {
                    continue;
                }
                System.Xml.XmlAttribute partTypeAttr = part.Attributes["type"];
                if (partTypeAttr == null) {
                    continue;
                }
                System.Type partType = System.Type.GetType(partTypeAttr.Value);
                if (partType == null || !FlexGridXmlSerializer.IsNonGenericType(partType)) {
                    continue;
                }
                if (part.Name == "Value" && typeof(System.Drawing.Image).IsAssignableFrom(partType)) {
                    value = C1.Win.Util.BinarySerializer.LoadImage(part);
                    continue;
                }
                // The first child element is the root element that XmlSerializer wrote in SaveMap.
                System.Xml.XmlNode content = part.SelectSingleNode("*");
                if (content == null) {
                    continue;
                }
                using (System.Xml.XmlNodeReader reader = new System.Xml.XmlNodeReader(content)) {
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(partType);
                    object result = serializer.Deserialize(reader);
                    if (part.Name == "Key") {
                        key = result;
                    } else if (part.Name == "Value") {
                        value = result;
                    }
                }
            }
            map.Add(key, value);
        }
        return map;
    }
    /// <summary>
    /// Strips array, pointer and by-ref wrappers before the check. For example, int[][] reduces to
    /// int and passes, while List&lt;int&gt;[] reduces to List&lt;int&gt; and fails.
    /// </summary>
    private static bool IsNonGenericType(System.Type type) {
        while (type.HasElementType) {
            type = type.GetElementType();
        }
        return !type.IsGenericType && !type.ContainsGenericParameters;
    }
    /// <summary>
    /// With Ranges off, the three merge names are excluded. With Ranges on and Control off, only
    /// those names are included. With both on, neither list changes. LoadXmlCore passes its load
    /// flags through the same parameters.
    /// </summary>
    private void AddMergeExclusions(bool saveRanges, bool saveControl, System.Collections.IList exclusions, System.Collections.IList inclusions) {
        if (!saveRanges) {
            exclusions.Add(MergedRangesProperty);
            exclusions.Add(AllowMergingProperty);
            exclusions.Add(AllowMergingFixedProperty);
            return;
        }
        if (!saveControl) {
            inclusions.Add(MergedRangesProperty);
            inclusions.Add(AllowMergingProperty);
            inclusions.Add(AllowMergingFixedProperty);
        }
    }
    /// <summary>
    /// Items are only ever appended, so an index handed out stays valid for the life of the list.
    /// AddUnique ignores null and anything Contains already finds, and returns -1 in both cases.
    /// </summary>
    private class UniqueList : System.Collections.ArrayList {
        public int AddUnique(object item) {
            if (item == null) {
                return -1;
            }
            if (!this.Contains(item)) {
                return base.Add(item);
            }
            return -1;
        }
    }
    /// <summary>
    /// Exposes a style to reflection through five properties. The image and map getters return null
    /// unless the style's DefinedElements flags that element, so GetSerializableProperties leaves
    /// out values the style does not define itself.
    /// </summary>
    internal class StyleProxy {
        private C1.Win.FlexGrid.CellStyle _cs;
        internal StyleProxy(C1.Win.FlexGrid.CellStyle cs) {
            this._cs = cs;
        }
        public string Name {
            get {
                return this._cs.Name;
            }
            set {
                this._cs.Name = value;
            }
        }
        /// <summary>
        /// The getter builds the style string, and the setter clears the style before parsing, so
        /// elements missing from the string do not survive.
        /// </summary>
        public string Definition {
            get {
                return this._cs.BuildString();
            }
            set {
                this._cs.Clear();
                this._cs.ParseString(value);
            }
        }
        public System.Drawing.Image BackgroundImage {
            get {
                if ((this._cs.DefinedElements & C1.Win.FlexGrid.StyleElementFlags.BackgroundImage) == C1.Win.FlexGrid.StyleElementFlags.None) {
                    return null;
                }
                return this._cs.BackgroundImage;
            }
            set {
                this._cs.BackgroundImage = value;
            }
        }
        public System.Collections.IDictionary DataMap {
            get {
                if ((this._cs.DefinedElements & C1.Win.FlexGrid.StyleElementFlags.DataMap) == C1.Win.FlexGrid.StyleElementFlags.None) {
                    return null;
                }
                return this._cs.DataMap;
            }
            // The map setters throw. Saved maps are restored by StyleProxy.Load, which reads the
            // DataMap and ImageMap index elements itself.
            set {
                throw new System.NotSupportedException();
            }
        }
        public System.Collections.IDictionary ImageMap {
            get {
                if ((this._cs.DefinedElements & C1.Win.FlexGrid.StyleElementFlags.ImageMap) == C1.Win.FlexGrid.StyleElementFlags.None) {
                    return null;
                }
                return this._cs.ImageMap;
            }
            set {
                throw new System.NotSupportedException();
            }
        }
        /// <summary>
        /// Finds the style with the saved name or adds one, applies its Definition string, then
        /// resolves the image and map indexes against the lists passed in. Names that start with a
        /// brace become null before the lookup.
        /// </summary>
        internal static C1.Win.FlexGrid.CellStyle Load(C1.Win.FlexGrid.C1FlexGridBase flex, System.Collections.IList maps, System.Collections.IList images, System.Xml.XmlNode node) {
            System.Xml.XmlNode child = node.SelectSingleNode("Name");
            // a name in braces is the made-up name of a style without one (of a cell, row or column)
            string name = ((child != null && child.InnerText.Length > 0 && !child.InnerText.StartsWith("{")) ? child.InnerText : null);
            C1.Win.FlexGrid.CellStyle style = (flex.Styles.Contains(name) ? flex.Styles[name] : flex.Styles.Add(name));
            child = node.SelectSingleNode("Definition");
            if (child != null) {
                style.Clear();
                style.ParseString(child.InnerText);
            }
            child = node.SelectSingleNode("BackgroundImage");
            // An index is applied only when the list has entries. An index outside the list
            // throws.
            if (child != null && images.Count > 0) {
                style.BackgroundImage = (System.Drawing.Image)images[int.Parse(child.InnerText)];
            }
            child = node.SelectSingleNode("DataMap");
            if (child != null && maps.Count > 0) {
                style.DataMap = (System.Collections.IDictionary)maps[int.Parse(child.InnerText)];
            }
            child = node.SelectSingleNode("ImageMap");
            if (child != null && maps.Count > 0) {
                style.ImageMap = (System.Collections.IDictionary)maps[int.Parse(child.InnerText)];
            }
            return style;
        }
    }
    /// <summary>
    /// Holds a glyph value and an image so that LoadProperties can set them by property name from a
    /// Glyph element.
    /// </summary>
    internal class GlyphProxy {
        private C1.Win.FlexGrid.GlyphEnum _ge;
        private System.Drawing.Image _img;
        internal GlyphProxy() {
        }
        internal GlyphProxy(C1.Win.FlexGrid.GlyphEnum ge, System.Drawing.Image img) {
            this._ge = ge;
            this._img = img;
        }
        public C1.Win.FlexGrid.GlyphEnum Glyph {
            get {
                return this._ge;
            }
            set {
                this._ge = value;
            }
        }
        public System.Drawing.Image Image {
            get {
                return this._img;
            }
            set {
                this._img = value;
            }
        }
    }
}
