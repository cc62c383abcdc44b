namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Event arguments for a <see cref="C1FlexGrid.PrepareCustomizeFilterEditor"/> event.
	/// </summary>
	public class CustomizeFilterEditorEventArgs : System.EventArgs
	{
		/// <summary>
		/// Gets or sets the control that is displayed when you click the Edit Filter button. 
		/// This Control object could be an instance of user defined control class that implements the <see cref="IC1FilterEditor"/> interface.
		/// Otherwise, it must be an instance of a built-in C1.Win.FlexGrid.FilterEditor editor or its friendly inheritor.
		/// </summary>
		public System.Windows.Forms.Control Control { get; set; }
		/// <summary>
		/// Gets the column to which belongs filter.
		/// </summary>
		public Column Column { get; private set; }
		/// <summary>
		/// Gets the runtime type of an instance of the built-in C1.Win.FlexGrid.FilterEditor editor class or its friendly inheritor.
		/// </summary>
		public System.Type EditorType { get; private set; }
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomizeFilterEditorEventArgs"/> class.
		/// </summary>
		/// <param name="column">The <see cref="Column"/> instance the customize Filter Editor created for.</param>
		/// <param name="editorType">The runtime type of an instance of the C1.Win.FlexGrid.FilterEditor editor class or its friendly inheritor.</param>
		public CustomizeFilterEditorEventArgs(Column column, System.Type editorType)
		{
			// Column and EditorType can only be set here; handlers change only Control.
			Column = column;
			EditorType = editorType;
		}
	}
}
