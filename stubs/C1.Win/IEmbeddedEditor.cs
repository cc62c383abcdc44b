// Stand-in for the maker's shared control library (namespace C1.Win): the interface an editor
// control implements to be hosted in a cell of a grid. ControlEditorAdapter presents any control
// through it; the grid's cell editor calls it.
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace C1.Win
{
	/// <summary>
	/// An editor control that an owner (such as a grid) hosts in place to edit a value.
	/// </summary>
	public interface IEmbeddedEditor
	{
		/// <summary>
		/// Called when the owner is about to show the editor: the editor takes the value to edit.
		/// </summary>
		/// <param name="value">Current value of the edited cell.</param>
		/// <param name="parameters">Current editing parameters (format, alignment, colors, ...), by name.</param>
		void Initialize(object value, IDictionary parameters);

		/// <summary>
		/// Gets the current value of the editor, which the owner stores in the cell.
		/// </summary>
		object GetValue();

		/// <summary>
		/// Gets whether the current value of the editor is valid; while it is not, the owner keeps editing.
		/// </summary>
		bool IsValueValid();

		/// <summary>
		/// Called when the editor's place changes (scrolling, resizing).
		/// </summary>
		/// <param name="rect">The editor's rectangle in owner coordinates.</param>
		void UpdateBounds(Rectangle rect);

		/// <summary>
		/// Gets whether a key ends the edit without losing the editor's value.
		/// </summary>
		bool HandleFinishEdit(KeyEventArgs e);

		/// <summary>
		/// Gets the edit style of the editor (drop-down, modal or none).
		/// </summary>
		UITypeEditorEditStyle GetEditStyle();
	}
}
