using System.ComponentModel;

namespace C1.Win.FlexGrid
{	
	/// <summary>
	/// Base class used to express how to validate cell values.
	/// </summary>
	public abstract class ValidationRule
	{
		/// <summary>
		/// Gets or sets an error message to associate with a validation control if validation fails.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("RCC.ErrorMessage", "An error message to associate with a validation control if validation fails.")]
		[DefaultValue(null)]
		public string ErrorMessage { get; set; }

		/// <summary>
		/// Gets the rule collection to which this ValidationRule belongs.
		/// </summary>		
		internal ValidationRuleCollection RuleCollection { get; set; }

		/// <summary>
		/// The internal constructor means only rule types in this assembly can derive from this
		/// class.
		/// </summary>
		internal ValidationRule() { }

		/// <summary>
		/// Performs the validation using the specified value.
		/// </summary>
		/// <returns>Returns an <see cref="EditorValidationFailedReason"/>.</returns>
		public abstract EditorValidationFailedReason Validate(object value);
	}
}
