using System.ComponentModel;
using System.Windows.Forms;
using C1.Util.Localization;

/// <summary>
/// The control whose language the grid's forms and lists are localized for (the grid itself):
/// ControlLocalizer and RuntimeStrings ask it for the language and let it replace the texts.
/// </summary>
internal interface IGridHost
{
    /// <summary>
    /// Gets the language the user interface is shown in.
    /// </summary>
    Language Language { get; }

    /// <summary>
    /// Returns the language whose localized texts are used.
    /// </summary>
    Language GetLanguageId();

    /// <summary>
    /// Returns the text to show on a localized item.
    /// </summary>
    /// <param name="value">The localized text read from the resources.</param>
    /// <param name="name">The name of the item.</param>
    /// <param name="control">The control being localized.</param>
    /// <param name="component">The control or menu item that shows the text.</param>
    string GetObjectString(string value, string name, Control control, Component component);
}
