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
			// A missing bound is not checked; with neither bound the value passes.
			object minimum = Minimum;
			object maximum = Maximum;
			if (minimum == null && maximum == null) return EditorValidationFailedReason.None;

			// The value is converted to the type of Minimum (or of Maximum when only it is set). A
			// value that cannot be converted fails the rule.
			var coerced = Util.Types.Coerce(value, (minimum ?? maximum).GetType(), true);
			if (coerced == null) return EditorValidationFailedReason.Range;

			// Both bounds are inclusive. For example, with Minimum 1 and Maximum 10, the values 1
			// and 10 pass and 11 fails.
			if((minimum == null || Util.Types.Compare(minimum, coerced) <= 0) && (maximum == null || 0 <= Util.Types.Compare(maximum, coerced)))
				return EditorValidationFailedReason.None;
			
			return EditorValidationFailedReason.Range;
		}
	}
}
