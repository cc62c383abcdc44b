using System.ComponentModel;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Describes one level of the grid's grouping and sorting of its data source (see the grid's
    /// GroupDescriptions): the property the rows are grouped or sorted by, the sort direction, and
    /// whether rows are grouped by it or only sorted.
    /// </summary>
    public class GroupDescription
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupDescription"/> class.
        /// </summary>
        /// <param name="propertyName">The name of the data property the rows are grouped or sorted by.</param>
        /// <param name="sortDirection">The sort direction, or null to keep the order of the data source.</param>
        /// <param name="group">True to group the rows by the property, false to sort them only.</param>
        public GroupDescription(string propertyName, ListSortDirection? sortDirection = null, bool group = true)
        {
            PropertyName = propertyName;
            SortDirection = sortDirection;
            Group = group;
        }

        /// <summary>
        /// Gets the name of the data property the rows are grouped or sorted by.
        /// </summary>
        public string PropertyName { get; }

        /// <summary>
        /// Gets or sets the sort direction, or null to keep the order of the data source.
        /// </summary>
        public ListSortDirection? SortDirection { get; set; }

        /// <summary>
        /// Gets whether the rows are grouped by the property (true) or only sorted by it (false).
        /// </summary>
        public bool Group { get; }
    }

    /// <summary>
    /// A sort-only level that the grid appends to its group descriptions when the user sorts by
    /// clicking a column header; a later click on another column replaces it.
    /// </summary>
    internal class MouseSortDescription : GroupDescription
    {
        internal MouseSortDescription(string propertyName, ListSortDirection sortDirection)
            : base(propertyName, sortDirection, false)
        {
        }
    }
}
