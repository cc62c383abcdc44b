namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Represents the exception that is thrown when there is an error during string expression evaluation.
	/// </summary>
	public class ExpressionException : System.Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExpressionException"/> class
		/// with a specified message.
		/// </summary>
		/// <param name="message">The message displayed to the user.</param>
		public ExpressionException(string message) : base(message)
		{
		}	
	}
}
