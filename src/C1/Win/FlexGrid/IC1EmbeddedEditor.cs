using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Implemented by a control used as a cell editor (see <see cref="Column.Editor"/>) that wants to
    /// take part in editing: the grid initializes it, reads its value, asks whether the value is
    /// valid, places it and lets it decide which keys end editing. A control may also offer these
    /// methods as public methods of the same names without implementing the interface.
    /// </summary>
    public interface IC1EmbeddedEditor
    {
        /// <summary>
        /// Initializes the editor with the cell's value and the editor settings of the cell's style.
        /// </summary>
        /// <param name="value">The value of the cell.</param>
        /// <param name="editorAttributes">The style attributes of the cell, by name.</param>
        void C1EditorInitialize(object value, IDictionary editorAttributes);

        /// <summary>
        /// Returns the value being edited.
        /// </summary>
        object C1EditorGetValue();

        /// <summary>
        /// Returns whether the value being edited is valid.
        /// </summary>
        bool C1EditorValueIsValid();

        /// <summary>
        /// Returns how the editor is shown: modal, as a drop-down or in place.
        /// </summary>
        UITypeEditorEditStyle C1EditorGetStyle();

        /// <summary>
        /// Moves the editor over the cell.
        /// </summary>
        /// <param name="rc">The rectangle of the cell being edited, in grid coordinates.</param>
        void C1EditorUpdateBounds(Rectangle rc);

        /// <summary>
        /// Returns whether the key ends editing.
        /// </summary>
        /// <param name="e">The key pressed in the editor.</param>
        bool C1EditorKeyDownFinishEdit(KeyEventArgs e);

        /// <summary>
        /// Returns the text shown for a value with the given format.
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <param name="format">The format of the cell's style.</param>
        string C1EditorFormat(object value, string format);
    }
}
