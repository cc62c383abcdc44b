using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Collections;
using System.Reflection;
using C1.Win;
using C1.Win.FlexGrid;

#region IEmbeddedEditor Helper

/// <summary>
/// Presents any Control as an IEmbeddedEditor. A control that implements IEmbeddedEditor itself
/// gets every call passed straight through. Otherwise the constructor looks up methods by name
/// through reflection, and each call falls back to Text, Bounds or built-in control rules when no
/// such method exists or it throws.
/// </summary>
internal class ControlEditorAdapter : IEmbeddedEditor
{
    /// <summary>
    /// Parameterless lookups share this empty array. Each array fixes the exact parameter signature
    /// that Type.GetMethod must match.
    /// </summary>
    static Type[] zeroTypes = new Type[0];
    static Type[] editorInitializeParameterTypes = new Type[] { typeof(object), typeof(IDictionary) };
    static Type[] editorUpdateBoundsParameterTypes = new Type[] { typeof(Rectangle) };
    static Type[] editorKeyDownFinishEditParameterTypes = new Type[] { typeof(KeyEventArgs) };
    static Type[] editorFormatParameterTypes = new Type[] { typeof(object), typeof(string) };

    Control _editor;
    IEmbeddedEditor _embeddedEditor;

    private MethodInfo _editorInitializeMethod;
    private MethodInfo _editorGetValueMethod;
    private MethodInfo _editorGetStyleMethod;
    private MethodInfo _editorValueIsValidMethod;
    private MethodInfo _editorUpdateBoundsMethod;
    private MethodInfo _editorKeyDownFinishEditMethod;
    private MethodInfo _editorFormatMethod;

    internal ControlEditorAdapter(Control editor)
    {
        _editor = editor;
        // Native implementers skip the reflection scan, so all method fields stay null and every
        // call takes the delegating branch first.
        if (_editor is IEmbeddedEditor embedded)
        {
            _embeddedEditor = embedded;
            return;
        }

        // Scan editor to detect supported methods
        _editorInitializeMethod = GetMethod("C1EditorInitialize", typeof(void), editorInitializeParameterTypes);
        _editorGetValueMethod = GetMethod("C1EditorGetValue", typeof(object), zeroTypes);
        _editorGetStyleMethod = GetMethod("C1EditorGetStyle", typeof(UITypeEditorEditStyle), zeroTypes);
        _editorValueIsValidMethod = GetMethod("C1EditorValueIsValid", typeof(bool), zeroTypes);
        _editorUpdateBoundsMethod = GetMethod("C1EditorUpdateBounds", typeof(void), editorUpdateBoundsParameterTypes);
        _editorKeyDownFinishEditMethod = GetMethod("C1EditorKeyDownFinishEdit", typeof(bool), editorKeyDownFinishEditParameterTypes);
        _editorFormatMethod = GetMethod("C1EditorFormat", typeof(string), editorFormatParameterTypes);
    }

    public void InitializeEditor(object value, IDictionary parameters)
    {
        if (_embeddedEditor is not null)
        {
            _embeddedEditor.Initialize(value, parameters);
            return;
        }

        // Any exception from the reflected method is swallowed, and the editor is then given the
        // value through Text instead.
        if (_editorInitializeMethod is not null)
        {
            try
            {
                var args = new object[] { value, parameters };
                _editorInitializeMethod.Invoke(_editor, args);
                return;
            }
            catch
            {
            }
        }

        // Initialize text
        try
        {
            // A null cell value becomes an empty string, so the editor never keeps text from an
            // earlier edit.
            _editor.Text = value is null ? string.Empty : value.ToString();
        }
        catch
        {
        }
    }

    public object GetEditorValue()
    {
        if (_embeddedEditor is not null)
            return _embeddedEditor.GetValue();

        // If the method is absent or throws, the editor's Text is returned, so the cell may
        // receive a string instead of a typed value.
        if (_editorGetValueMethod is not null)
        {
            try
            {
                return _editorGetValueMethod.Invoke(_editor, null);
            }
            catch
            {
            }
        }
        return _editor.Text;
    }

    public UITypeEditorEditStyle GetEditorStyle()
    {
        if (_embeddedEditor is not null)
            return _embeddedEditor.GetEditStyle();

        if (_editorGetStyleMethod is not null)
        {
            try
            {
                // A result that is not a UITypeEditorEditStyle fails the cast, is caught, and
                // falls through to detection by control type.
                return (UITypeEditorEditStyle)_editorGetStyleMethod.Invoke(_editor, null);
            }
            catch
            {
            }
        }

        // Try to detect
        return _editor is ComboBox || _editor is DateTimePicker || _editor is UpDownBase
            ? UITypeEditorEditStyle.DropDown
            : UITypeEditorEditStyle.None;
    }

    public bool IsEditorValueValid()
    {
        if (_embeddedEditor is not null)
            return _embeddedEditor.IsValueValid();

        if (_editorValueIsValidMethod is not null)
        {
            try
            {
                // When no validation method answers, the value is accepted (true).
                return (bool)_editorValueIsValidMethod.Invoke(_editor, null);
            }
            catch
            {
            }
        }

        return true;
    }

    public void UpdateEditorBounds(Rectangle rect)
    {
        if (_embeddedEditor is not null)
        {
            _embeddedEditor.UpdateBounds(rect);
            return;
        }

        if (_editorUpdateBoundsMethod is not null)
        {
            try
            {
                var args = new object[] { rect };
                _editorUpdateBoundsMethod.Invoke(_editor, args);
                return;
            }
            catch
            {
            }
        }
        // As a last resort the control itself is placed at the rectangle, which is in owner
        // coordinates.
        _editor.Bounds = rect;
    }

    public bool HandleKeyDownFinishEdit(KeyEventArgs e)
    {
        if (_embeddedEditor is not null)
            return _embeddedEditor.HandleFinishEdit(e);

        if (_editorKeyDownFinishEditMethod is not null)
        {
            try
            {
                var args = new object[] { e };
                return (bool)_editorKeyDownFinishEditMethod.Invoke(_editor, args);
            }
            catch
            {
            }
        }

        // Built-in text, combo and date controls use the grid's own key rules before the generic
        // switch below.
        if (_editor is TextBoxBase baseBox1)
            return GridEditorTextBox.KeyDownFinishEdit(baseBox1, e);

        if (_editor is ComboBox comboBox)
            return GridEditorComboBox.KeyDownFinishEdit(comboBox, e);

        if (_editor is DateTimePicker timePicker)
            return GridEditorDatePicker.KeyDownFinishEdit(timePicker, e);

        // By default hide editor on Enter/Tab/Escape/PageUp/PageDown
        switch (e.KeyCode)
        {
            case Keys.Tab:
            case Keys.Enter:
            case Keys.PageUp:
            case Keys.PageDown:
                return true;
            // Escape also marks the key handled so it goes no further, while still ending the
            // edit.
            case Keys.Escape:
                e.Handled = true;
                return true;
        }

        // Any other key stays with the editor and does not end the edit.
        return false;
    }

    /// <summary>
    /// Formats the value using the editor's format method, if it has one.
    /// </summary>
    public string FormatEditorValue(object value, string format)
    {
        if (_editorFormatMethod is not null)
        {
            try
            {
                var args = new object[] { value, format };
                return (string)_editorFormatMethod.Invoke(_editor, args);
            }
            catch
            {
            }
        }
        return value is null ? string.Empty : value.ToString();
    }

    #region Implementation of IEmbeddedEditor

    /// <summary>
    /// Raises when the owner is about to display in-place editor co control state.
    /// </summary>
    /// <param name="value">Current value of the edited cell.</param>
    /// <param name="parameters">Current editing parameters.</param>
    public void Initialize(object value, IDictionary parameters)
    {
        InitializeEditor(value, parameters);
    }

    /// <summary>
    /// Gets current value of the editor control.
    /// </summary>
    /// <returns>Unformatted value of the editor. Owner will assign this value to <b>Cell.Value</b> property.</returns>
    public object GetValue()
    {
        return GetEditorValue();
    }

    /// <summary>
    /// Checks whether current value of the editor is valid.
    /// </summary>
    /// <returns>False if validation failed, owner keep editing.</returns>
    public bool IsValueValid()
    {
        return IsEditorValueValid();
    }

    /// <summary>
    /// Raises when position and size of the editor can be changed. Owner call this method during scrolling and resizing.
    /// </summary>
    /// <param name="rect">Layout rectangle in owner coordinates.</param>
    public void UpdateBounds(Rectangle rect)
    {
        UpdateEditorBounds(rect);
    }


    /// <summary>
    /// Raises when owner needs to detect whether current state of the editor allow 
    /// exit without data loss.
    /// </summary>
    /// <param name="e">Provides key and modifiers information.</param>
    /// <returns>True value if editor can exit without losing the update.</returns>
    public bool HandleFinishEdit(KeyEventArgs e)
    {
        return HandleKeyDownFinishEdit(e);
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    public void SetFormat(string format)
    {
    }

    /// <summary>
    /// Gets the edit style of the editor.
    /// </summary>
    public UITypeEditorEditStyle GetEditStyle()
    {
        return GetEditorStyle();
    }

    #endregion

    #region Implementation - Utilities

    /// <summary>
    /// Uses reflection to find a method of the editor with the given name, parameter types and return type.
    /// </summary>
    private MethodInfo GetMethod(string methodName, Type returnType, Type[] args)
    {
        // Only public methods whose parameter types match exactly are found. If the class has
        // none, an interface named IC1EmbeddedEditor is searched so explicitly implemented methods
        // are found too.
        MethodInfo method = _editor.GetType().GetMethod(methodName, args);
        if (method == null)
        {
            Type intType = _editor.GetType().GetInterface("IC1EmbeddedEditor");
            if (intType != null)
            {
                method = intType.GetMethod(methodName, args);
            }
            if (method == null)
            {
                return null;
            }
        }
        // A void expected type accepts any return type. Otherwise the type must match exactly,
        // e.g. a C1EditorGetValue returning string is rejected because object is required.
        if (returnType != typeof(void) && method.ReturnType != returnType)
        {
            return null;
        }
        return method;
    }

    #endregion

    #region Public 

    /// <summary>
    /// Returns defaultValue when the key is missing or maps to null. The parameters argument must
    /// not be null.
    /// </summary>
    internal static object GetDictionaryValue(IDictionary parameters, string name, object defaultValue)
    {
        object value = parameters[name];
        return value == null ? defaultValue : value;
    }

    #endregion
}

#endregion
