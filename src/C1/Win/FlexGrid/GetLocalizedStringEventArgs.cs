namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Event arguments for the <see cref="C1FlexGridBase.GetLocalizedString"/> event.
	/// </summary>
	public class GetLocalizedStringEventArgs : System.EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetLocalizedStringEventArgs"/> class.
		/// </summary>
		/// <param name="value">The value of the string.</param>
		/// <param name="componentName">The name of the component.</param>
		/// <param name="parent">The parent of the string's component.</param>
		/// <param name="component">The component instance.</param>
		public GetLocalizedStringEventArgs(string value, string componentName, System.Windows.Forms.Control parent, System.ComponentModel.Component component)
		{
			Value = value;
			ComponentName = componentName;
			Parent = parent;
			Component = component;
		}

		/// <summary>
		/// Gets or sets the value of the string.
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// Gets the name of the component.
		/// </summary>
		public string ComponentName { get; }

		/// <summary>
		/// Gets the parent of the string's component. Can not be null.
		/// </summary>
		public System.Windows.Forms.Control Parent { get; }

		/// <summary>
		/// Gets the component instance.
		/// </summary>
		public System.ComponentModel.Component Component { get; }
	}
}
