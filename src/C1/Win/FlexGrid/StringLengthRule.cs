using System;
using System.ComponentModel;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// The StringLengthRule validates whether the length of the string entered in the input is equal or smaller
	/// than a specified maximum length. It is also possible to specify a minimum length.
	/// </summary>
	public class StringLengthRule : ValidationRule
	{
		/// <summary>
		/// Gets or sets the minimum length of a string in the editor.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("RCC.MinimumLength", "The minimum length of a string in the editor.")]
		[DefaultValue(0)]
		public int MinimumLength { get; set; } = 0;

		/// <summary>
		/// Gets or sets the maximum length of a string in the editor.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("RCC.MaximumLength", "The maximum length of a string in the editor.")]
		[DefaultValue(System.Int32.MaxValue)]
		public int MaximumLength { get; set; } = System.Int32.MaxValue;

		/// <summary>
		/// Performs the validation using the specified value.
		/// </summary>
		/// <param name="value">The value to validate.</param>
		/// <returns>Returns an <see cref="C1.Win.FlexGrid.EditorValidationFailedReason"/>.</returns>
		public override EditorValidationFailedReason Validate(object value)
		{
			// A null value counts as length 0, so it fails whenever MinimumLength is greater than
			// 0.
			int length = value == null ? 0 : value.ToString().Length;
			// Both limits are inclusive. For example, with limits 2 and 5, "ab" passes and
			// "abcdef" fails.
			if (MinimumLength <= length && length <= MaximumLength) return EditorValidationFailedReason.None;
			return EditorValidationFailedReason.StringLength;
		}
	}
}
