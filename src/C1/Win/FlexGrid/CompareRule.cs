using System;
using System.ComponentModel;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// The CompareRule validates whether the value entered in the input match another value.
	/// </summary>
	public class CompareRule : ValidationRule
	{
		/// <summary>
		/// Gets or sets a property to compare with the current property.
		/// </summary>
		[C1Category("Behavior")]
		[DefaultValue(null)]
		[C1Description("RCC.OtherProperty", "A property to compare with the current property.")]
		public string OtherProperty { get; set; }		

		/// <summary>
		/// Performs the validation using the specified value.
		/// </summary>
		/// <param name="value">The value to validate.</param>
		/// <returns>Returns an <see cref="C1.Win.FlexGrid.EditorValidationFailedReason"/>.</returns>
		public override EditorValidationFailedReason Validate(object value)
		{
			// Any missing piece of context, such as no owning column, other column, grid or
			// current row, counts as a failed comparison.
			var columnCollection = this.RuleCollection?.Column?.parentCollection as ColumnCollection;
			if (columnCollection == null) return EditorValidationFailedReason.Compare;

			var otherFieldName = OtherProperty;
			if (!columnCollection.Contains(otherFieldName)) return EditorValidationFailedReason.Compare;

#pragma warning disable 618
			var flex = columnCollection?.Grid;
#pragma warning restore 618
			if (flex == null) return EditorValidationFailedReason.Compare;

			int row = flex.Row;
			if (row == -1) return EditorValidationFailedReason.Compare;

			// The value entered is compared with the other column in the cursor row, after
			// converting it to that column's value type.
			object other = flex.GetData(row, otherFieldName);
			if (other != null)
			{
				var coerced = Util.Types.Coerce(value, other.GetType(), true); 
				if (Util.Types.Compare(coerced, other) == 0) return EditorValidationFailedReason.None;
			}
			else if (string.IsNullOrEmpty(value?.ToString()))
			{
				return EditorValidationFailedReason.None;
			}

			return EditorValidationFailedReason.Compare;
		}
	}
}
