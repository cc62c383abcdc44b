namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Implemented by a data map (see <see cref="Column.DataMap"/>) whose items have several columns,
    /// one of which is displayed in the cells.
    /// </summary>
    public interface IC1MultiColumnDictionary
    {
        /// <summary>
        /// Returns the text displayed for the item with the given key.
        /// </summary>
        /// <param name="key">The key of the item.</param>
        /// <returns>The displayed column of the item, or an empty string.</returns>
        string GetDisplayValue(object key);
    }

    /// <summary>
    /// A multi-column data map that also gives access to each column of an item.
    /// </summary>
    public interface IC1MultiColumnDictionary2 : IC1MultiColumnDictionary
    {
        /// <summary>
        /// Returns the value of one column of the item with the given key.
        /// </summary>
        /// <param name="key">The key of the item.</param>
        /// <param name="columnIndex">The zero-based column of the item.</param>
        /// <returns>The column's value, or an empty string.</returns>
        string GetColumnValue(object key, int columnIndex);
    }
}
