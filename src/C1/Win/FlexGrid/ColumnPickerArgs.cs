using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Forms.VisualStyles;
using C1.Win.FlexGrid.ColumnPicker;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Provides a data for the <see cref="C1FlexGrid.ColumnPickerShowing"/> event which
    /// occurs when the Column Picker is about to be shown in the grid.
    /// </summary>
    public class ColumnPickerShowingArgs : CancelEventArgs, IColumnPickerShownArgs
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnPickerShowingArgs"/> class.
        /// </summary>
        /// <param name="columnItems">The column items that are to be shown in the ColumnPicker.</param>
        public ColumnPickerShowingArgs(IList<ColumnPickerItemBase> columnItems)
        {
            // Wraps the caller's list without copying it, so handlers cannot add or remove items,
            // but later changes by the owner of the list still show through.
            ColumnItems = new ReadOnlyCollection<ColumnPickerItemBase>(columnItems);
        }

        /// <summary>
        /// The collection of information about columns that are to be visualized within Column Picker.
        /// </summary>
		// see: IColumnPickerShownArgs interface
        public ReadOnlyCollection<ColumnPickerItemBase> ColumnItems { get; }
    }

    /// <summary>
    /// Provides a data for the <see cref="C1FlexGrid.ColumnPickerShown"/> event which
    /// occurs when the Column Picker is shown in the grid.
    /// </summary>
    public class ColumnPickerShownArgs : EventArgs, IColumnPickerShownArgs
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnPickerShownArgs"/> class.
        /// </summary>
        /// <param name="columnItems">The column items that are shown in the ColumnPicker.</param>
        public ColumnPickerShownArgs(IList<ColumnPickerItemBase> columnItems)
        {
            // This is a read-only view over the caller's list, not a copy.
            ColumnItems = new ReadOnlyCollection<ColumnPickerItemBase>(columnItems);
        }

        /// <summary>
        /// The collection of information about columns that are to be visualized in Column Picker.
        /// </summary>
        // see: IColumnPickerShownArgs interface
        public ReadOnlyCollection<ColumnPickerItemBase> ColumnItems { get; }
	}
}
