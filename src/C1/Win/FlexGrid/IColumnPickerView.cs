using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using C1.Win.FlexGrid.ColumnPicker;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// The view the grid shows in its column picker drop-down. It must be implemented by a
    /// <see cref="System.Windows.Forms.Control"/> (see <see cref="C1FlexGridBase.SetColumnPickerView"/>).
    /// </summary>
    public interface IColumnPickerView
    {
        /// <summary>
        /// Builds the view's content when the drop-down opens.
        /// </summary>
        /// <param name="parentControl">The control whose theme the view takes (the grid).</param>
        void Initialize(object parentControl);

        /// <summary>
        /// Gets the size the drop-down gives the view, or <see cref="Size.Empty"/> to keep the
        /// drop-down's own size.
        /// </summary>
        Size ViewDefaultSize { get; }

        /// <summary>
        /// Gets the items, one per column, that the view shows.
        /// </summary>
        IList<ColumnPickerItemBase> ColumnItems { get; }

        /// <summary>
        /// Releases the styles and elements built by <see cref="Initialize"/> when the drop-down closes.
        /// </summary>
        void ReleaseResources();
    }

    /// <summary>
    /// The data common to the ColumnPickerShowing and ColumnPickerShown events.
    /// </summary>
    public interface IColumnPickerShownArgs
    {
        /// <summary>
        /// The collection of information about columns that are visualized within Column Picker.
        /// </summary>
        ReadOnlyCollection<ColumnPickerItemBase> ColumnItems { get; }
    }
}
