using System;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Describes a cell's editing: the editor it takes, the editing allowed for hit testing, the
	/// button it shows and how an edit was started.
	/// </summary>
	internal enum CellEditState
	{
		/// <summary>No editor.</summary>
		None = 0,

		// editor kinds (CellEditor.GetEditorKind)

		/// <summary>A text box.</summary>
		Text = 1,
		/// <summary>A modal button ("..." button text or a modal custom editor).</summary>
		Button = 2,
		/// <summary>A drop-down list opened by a button ("|..." button text).</summary>
		DropDownList = 3,
		/// <summary>A combo box (combo list, enum type, drop-down custom editor or other button text).</summary>
		DropDown = 4,
		/// <summary>A numeric editor that accepts an empty value.</summary>
		Numeric = 5,
		/// <summary>A numeric editor that does not accept an empty value.</summary>
		NumericEdit = 6,
		/// <summary>A check box cell.</summary>
		Checkbox = 7,
		/// <summary>A date picker with a check box for an empty value.</summary>
		DateTime = 8,
		/// <summary>A date picker that does not accept an empty value.</summary>
		DateTimeEdit = 9,
		/// <summary>A check box with text (a Boolean cell with check box text).</summary>
		CheckboxText = 10,

		// editing allowed in a cell, as hit testing sees it (CellEditor.GetAllowEditing)

		/// <summary>The cell toggles a check box.</summary>
		CheckBox = 11,
		/// <summary>The cell edits in a text box.</summary>
		TextBox = 12,
		/// <summary>The cell edits in a combo box.</summary>
		ComboBox = 13,
		/// <summary>The cell edits with a drop-down list.</summary>
		ListBox = 14,
		/// <summary>The cell edits in a custom editor control.</summary>
		TextBoxEx = 15,
		/// <summary>The cell edits through its edit button.</summary>
		EditButton = 16,

		// buttons drawn in a cell (CellEditor.GetEditState); Button and DropDown are used too

		/// <summary>A button that stays visible while the cell is edited.</summary>
		ButtonFixed = 17,
		/// <summary>A combo box drop-down button.</summary>
		Combo = 18,
		/// <summary>A calendar drop-down button.</summary>
		Calendar = 19,

		// how an edit was started

		/// <summary>By a double click.</summary>
		Double = 20,
		/// <summary>By typing.</summary>
		Keyboard = 21,
		/// <summary>By the space key.</summary>
		SpaceKey = 22,
		/// <summary>By a touch.</summary>
		Touch = 23,
		/// <summary>By the Enter key.</summary>
		Enter = 24,
	}

	/// <summary>
	/// Specifies editing options of the grid. The values can be combined.
	/// </summary>
	[Flags]
	public enum EditFlags
	{
		/// <summary>The editor opens only on request (typing, F2, Enter or a click), not when the cursor cell is painted.</summary>
		EditOnRequest = 1,
		/// <summary>Numeric cells are edited with a numeric editor.</summary>
		UseNumericEditor = 2,
		/// <summary>Toggling a check box in a selected row toggles the check boxes of all selected rows.</summary>
		MultiCheck = 4,
		/// <summary>Double-clicking a cell with a list of values selects the next value.</summary>
		CycleOnDoubleClick = 8,
		/// <summary>The Left and Right keys leave the editor.</summary>
		ExitOnLeftRightKeys = 16,
		/// <summary>All options.</summary>
		All = EditOnRequest | UseNumericEditor | MultiCheck | CycleOnDoubleClick | ExitOnLeftRightKeys,
	}

	/// <summary>
	/// Specifies why an edited value failed validation.
	/// </summary>
	public enum EditorValidationFailedReason
	{
		/// <summary>The value is valid.</summary>
		None = 0,
		/// <summary>A required value is missing.</summary>
		Required = 1,
		/// <summary>The text is too short or too long.</summary>
		StringLength = 2,
		/// <summary>The value is out of range.</summary>
		Range = 3,
		/// <summary>The value does not equal the value of the compared column.</summary>
		Compare = 4,
	}

	/// <summary>
	/// Specifies when edit buttons are shown in cells.
	/// </summary>
	public enum ShowButtonsEnum
	{
		/// <summary>On the cursor cell.</summary>
		WithFocus = 0,
		/// <summary>On every cell that has a button.</summary>
		Always = 1,
		/// <summary>Only while the cell is being edited.</summary>
		WhenEditing = 2,
		/// <summary>Never.</summary>
		Never = 3,
		/// <summary>As the grid's setting says (for columns).</summary>
		Inherit = 4,
	}
}
