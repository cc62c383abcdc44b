using C1.Win.FlexGrid.ColumnPicker;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Represent the Column Picker information.    
    /// </summary>
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class ColumnPickerInfo
    {
        /// <summary>
        /// Gets or sets a value that determines whether to display the Column picker menu item in context menu default columns.
        /// </summary>
        [C1Description("ColumnPickerInfoShowColumnMenuItem", "Defines whether the Column picker menu item shown in columns context menu.")]
        [DefaultValue(false)]
        public bool ShowColumnMenuItem { get; set; }


        /// <summary>
        ///  Gets or sets a value that determines whether to display the ColumnPicker tool button in the top-left (0,0) cell.
        /// </summary>
        [C1Description("ColumnPickerInfoShowToolButton", "Defines whether the Column picker tool button shown in FlexGrid cell [0,0].")]
        [DefaultValue(false)]
        public bool ShowToolButton { get; set; }

        /// <summary>
        /// Gets or sets one of the <see cref="ColumnPickerSearchMode"/> values.
        /// </summary>
        [C1Description("ColumnPickerSearchMode", "Defines type of the Column picker search.")]
        [DefaultValue(ColumnPickerSearchMode.None)]
        public ColumnPickerSearchMode SearchMode { get; set; }
    }
}
