using System.ComponentModel;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// The RequiredRule a value for the associated input editor field.	
	/// </summary>
	public class RequiredRule : ValidationRule
	{
		/// <summary>
		/// Gets or sets an value that indicates whether an empty string is allowed.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("RCC.AllowEmptyStrings", "An value that indicates whether an empty string is allowed.")]
		[DefaultValue(false)]
		public bool AllowEmptyStrings { get; set; }

		/// <summary>
		/// Performs the validation using the specified value.
		/// </summary>
		/// <param name="value">The value to validate.</param>
		/// <returns>Returns an <see cref="C1.Win.FlexGrid.EditorValidationFailedReason"/>.</returns>
		public override EditorValidationFailedReason Validate(object value)
		{
			// When empty strings are allowed, any non-null value passes. Otherwise a value fails if
			// its text is null or empty.
			if (AllowEmptyStrings && value != null) return EditorValidationFailedReason.None;
			if (!string.IsNullOrEmpty(value?.ToString())) return EditorValidationFailedReason.None;
			return EditorValidationFailedReason.Required;
		}
	}
}
