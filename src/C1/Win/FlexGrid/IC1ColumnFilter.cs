using System.Xml;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// A filter for the values of one column (see <see cref="Column.Filter"/>).
    /// </summary>
    public interface IC1ColumnFilter
    {
        /// <summary>
        /// Gets whether the filter is active (some filtering parameters have been set).
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Resets all the filtering parameters, so the filter is no longer active.
        /// </summary>
        void Reset();

        /// <summary>
        /// Determines whether a value passes the filter.
        /// </summary>
        /// <param name="value">The value of the column in one row.</param>
        /// <returns>True if the value passes the filter, false otherwise.</returns>
        bool Apply(object value);

        /// <summary>
        /// Returns the editor the grid shows to change the filter, or null when it has none.
        /// </summary>
        IC1ColumnFilterEditor GetEditor();
    }

    /// <summary>
    /// A column filter whose definition can be saved to and loaded from XML (see the grid's
    /// FilterDefinition).
    /// </summary>
    public interface IC1ColumnFilter2 : IC1ColumnFilter
    {
        /// <summary>
        /// Writes the filter definition to the specified <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="xw">The XmlWriter to write to.</param>
        void WriteXmlDefinition(XmlWriter xw);

        /// <summary>
        /// Reads the filter definition from the specified <see cref="XmlReader"/>.
        /// </summary>
        /// <param name="xr">The XmlReader to read from.</param>
        void ReadXmlDefinition(XmlReader xr);
    }

    /// <summary>
    /// A control that edits an <see cref="IC1ColumnFilter"/>; the grid shows it in a drop-down form
    /// below the column header.
    /// </summary>
    public interface IC1ColumnFilterEditor
    {
        /// <summary>
        /// Prepares the editor to edit a filter of a grid column.
        /// </summary>
        /// <param name="grid">The grid that owns the column.</param>
        /// <param name="columnIndex">The index of the column.</param>
        /// <param name="filter">The filter to edit.</param>
        void Initialize(C1FlexGridBase grid, int columnIndex, IC1ColumnFilter filter);

        /// <summary>
        /// Copies the settings of the editor into the filter.
        /// </summary>
        void ApplyChanges();

        /// <summary>
        /// Gets whether the form hosting the editor must stay open when it loses the focus (for
        /// example while a drop-down of the editor is open).
        /// </summary>
        bool KeepFormOpen { get; }
    }
}
