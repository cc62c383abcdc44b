/*
 * Picker list entries: a base holding a visibility flag that starts true, and an entry wrapping
 * one grid column.
 */
namespace C1.Win.FlexGrid.ColumnPicker
{
	public class ColumnPickerItem : ColumnPickerItemBase
	{
		public Column Column { get; }

		public ColumnPickerItem(Column column)
		{
			Column = column;
		}
	}

	public abstract class ColumnPickerItemBase
	{
		public bool Visible = true;

		protected ColumnPickerItemBase()
		{
		}
	}
}
