using System;
using System.ComponentModel;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// The RangeRule validates whether the value entered in the input is within the specified range of values.
	/// </summary>
	public class RangeRule : ValidationRule
	{
		/// <summary>
		/// Gets or sets the minimum allowed field value.
		/// </summary>
		[C1Category("Behavior")]
		[DefaultValue(null)]
		[C1Description("RCC.Minimum", "The minimum allowed field value.")]		
		public object Minimum { get; set; }

		/// <summary>
		/// Gets or sets the maximum allowed field value.
		/// </summary>
		[C1Category("Behavior")]
		[DefaultValue(null)]
		[C1Description("RCC.Maximum", "The maximum allowed field value.")]
		public object Maximum { get; set; }

		/// <summary>
		/// Performs the validation using the specified value.
		/// </summary>
		/// <param name="value">The value to validate.</param>
		/// <returns>Returns an <see cref="C1.Win.FlexGrid.EditorValidationFailedReason"/>.</returns>
		public override EditorValidationFailedReason Validate(object value)
		{
			// If either bound is missing, no range is enforced and the value passes.
			object minimum = Minimum;
			if (minimum == null) return EditorValidationFailedReason.None;
			object maximum = Maximum;
			if (maximum == null) return EditorValidationFailedReason.None;

			// The value is converted to the type of Minimum. A value that cannot be converted
			// fails the rule.
			var coerced = Util.Types.Coerce(value, minimum.GetType(), true);
			if (coerced == null) return EditorValidationFailedReason.Range;

			// Both bounds are inclusive. For example, with Minimum 1 and Maximum 10, the values 1
			// and 10 pass and 11 fails.
			if(Util.Types.Compare(minimum, coerced) <= 0 && 0 <= Util.Types.Compare(maximum, coerced))
				return EditorValidationFailedReason.None;
			
			return EditorValidationFailedReason.Range;
		}
	}
}
