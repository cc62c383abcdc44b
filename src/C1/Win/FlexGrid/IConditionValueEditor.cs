namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Implemented by a control that edits the value of a filter condition (for example a control
    /// supplied through the grid's CustomizeFilterEditor event), so the condition filter editor can
    /// read and set its value in the column's data type.
    /// </summary>
    public interface IConditionValueEditor
    {
        /// <summary>
        /// Shows the given value in the control.
        /// </summary>
        /// <param name="value">The condition's value, or null.</param>
        void SetValue(object value);

        /// <summary>
        /// Returns the value entered in the control.
        /// </summary>
        /// <returns>The value, in the column's data type when possible.</returns>
        object GetValue();

        /// <summary>
        /// Gets whether the control's drop-down part is open; the filter editor form stays open
        /// while it is.
        /// </summary>
        bool IsDroppedDown { get; }
    }
}
