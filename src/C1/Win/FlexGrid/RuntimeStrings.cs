namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Provide access to localizable strings used at run time.
    /// </summary>
    public static class RuntimeStrings
    {

        #region Object Model

        /// <summary>
        /// Static, so one value is shared by every grid and thread in the process, and setting it
        /// changes it for all of them at once.
        /// </summary>
        private static System.Resources.ResourceManager s_resourceManager;
        /// <summary>
        /// Gets or sets the resource manager to get localizable strings from.
        /// </summary>
        public static System.Resources.ResourceManager ResourceManager
        {
            get { return s_resourceManager; }
            set { s_resourceManager = value; }
        }

        /// <summary>
        /// Gets the current UI culture.
        /// </summary>
        public static System.Globalization.CultureInfo UICulture
        {
            // Read on every access rather than cached, so it follows the calling thread's
            // CurrentUICulture at that moment.
            get { return System.Globalization.CultureInfo.CurrentUICulture; }
        }

        #endregion

        #region Common

        /// <summary>
        /// Gets the "(null)" string.
        /// </summary>
        public static string NullString
        {
            // Each getter passes its own accessor's MethodInfo (here get_NullString) along with
            // the English literal, so the member's name and declaring type identify the string.
            // Renaming a property changes what is passed. Every getter in this file follows this
            // pattern.
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "(null)"); }
        }
        /// <summary>
        /// Gets the "(empty)" string.
        /// </summary>
        public static string EmptyString
        {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "(empty)"); }
        }

        /// <summary>
        /// Fills a ComboBox or ListBox with the pipe-separated list stored under resID, looked up
        /// for the culture chosen from the localizer's Language. Any other control type is left
        /// untouched. localizer must not be null, because GetCultureForLanguage reads its Language.
        /// </summary>
        internal static void FillListItems(System.Windows.Forms.Control control, string resID, global::IGridHost localizer)
        {
            System.Globalization.CultureInfo ci = RuntimeStrings.GetCultureForLanguage(localizer);
            System.Windows.Forms.ComboBox comboCtrl = control as System.Windows.Forms.ComboBox;
            // The fallback argument is the ConditionFilterEditorCmbItems value whatever resID is.
            // It is read through that property, so it comes from the current UI culture rather
            // than from ci.
            string items = C1.Win.Localization.StringsManager.GetString(typeof(RuntimeStrings), resID, ConditionFilterEditorCmbItems, ci);
            // A null lookup returns before anything is cleared, so the control keeps its existing
            // items.
            if (items == null)
            {
                return;
            }

            if (comboCtrl != null)
            {
                // Clearing first makes repeated calls replace the list instead of appending a
                // second copy.
                comboCtrl.Items.Clear();

                // Adds one item per segment, in string order, so the default text gives eleven
                // items with "(Not Set)" at index 0. Two adjacent pipes yield an empty item.
                foreach (string s in items.Split('|'))
                    comboCtrl.Items.Add(s);
                return;
            }

            // Reached only when control is not a ComboBox.
            System.Windows.Forms.ListBox listCtrl = control as System.Windows.Forms.ListBox;
            if (listCtrl != null)
            {
                listCtrl.Items.Clear();
                // Same splitting rules as for the ComboBox above.
                foreach (string s in items.Split('|'))
                    listCtrl.Items.Add(s);
                return;
            }
        }

        /// <summary>
        /// Gets the "(Not Set)|Equals|does Not Equal|is Greater than|is Less than|is Greater than or Equal to|is Less than or Equal to|Contains|does Not Contain|Begins with|Ends with" string.
        /// </summary>
        public static string ConditionFilterEditorCmbItems
        {
            // Pipe-separated list consumed by FillListItems. A translation must keep the "|"
            // separators, because each segment becomes one list item.
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "(Not Set)|Equals|does Not Equal|is Greater than|is Less than|is Greater than or Equal to|is Less than or Equal to|Contains|does Not Contain|Begins with|Ends with"); }
        }

        /// <summary>
        /// Returns a culture for the localizer's Language, falling back to the current UI culture
        /// when Language matches none of the cases below. Example: UI culture "zh-HK" with an
        /// unlisted Language gives "zh-TW", while the same UI culture with Language.German gives
        /// "de".
        /// </summary>
        internal static System.Globalization.CultureInfo GetCultureForLanguage(global::IGridHost localizer)
        {
            string ci = System.Globalization.CultureInfo.CurrentUICulture.Name;
            // Folds the three Traditional Chinese regions onto one name, so the fallback for them
            // matches what Language.ChineseTraditional selects.
            if (ci == "zh-TW" || ci == "zh-HK" || ci == "zh-MO")
                ci = "zh-TW";
            // Every listed case replaces the UI culture entirely, region included, so "fr-CA" with
            // Language.French becomes the neutral "fr".
            switch (localizer.Language)
            {
                case C1.Util.Localization.Language.Arabic:
                    ci = "ar";
                    break;
                case C1.Util.Localization.Language.Czech:
                    ci = "cs";
                    break;
                case C1.Util.Localization.Language.Danish:
                    ci = "da";
                    break;
                case C1.Util.Localization.Language.Dutch:
                    ci = "nl";
                    break;
                case C1.Util.Localization.Language.English:
                    ci = "en";
                    break;
                case C1.Util.Localization.Language.Finnish:
                    ci = "fi";
                    break;
                case C1.Util.Localization.Language.French:
                    ci = "fr";
                    break;
                case C1.Util.Localization.Language.German:
                    ci = "de";
                    break;
                case C1.Util.Localization.Language.Greek:
                    ci = "el";
                    break;
                case C1.Util.Localization.Language.Hebrew:
                    ci = "he";
                    break;
                case C1.Util.Localization.Language.Italian:
                    ci = "it";
                    break;
                case C1.Util.Localization.Language.Japanese:
                    ci = "ja";
                    break;
                case C1.Util.Localization.Language.Norwegian:
                    ci = "no";
                    break;
                case C1.Util.Localization.Language.Polish:
                    ci = "pl";
                    break;
                case C1.Util.Localization.Language.Portuguese:
                    ci = "pt";
                    break;
                case C1.Util.Localization.Language.Russian:
                    ci = "ru";
                    break;
                case C1.Util.Localization.Language.Slovak:
                    ci = "sk";
                    break;
                case C1.Util.Localization.Language.Spanish:
                    ci = "es";
                    break;
                case C1.Util.Localization.Language.Swedish:
                    ci = "sv";
                    break;
                case C1.Util.Localization.Language.Chinese:
                    // Chinese maps to the neutral "zh", while ChineseTraditional below uses the
                    // specific "zh-TW".
                    ci = "zh";
                    break;
                case C1.Util.Localization.Language.ChineseTraditional:
                    ci = "zh-TW";
                    break;
                case C1.Util.Localization.Language.Turkish:
                    ci = "tr";
                    break;
                case C1.Util.Localization.Language.Persian:
                    ci = "fa";
                    break;
                case C1.Util.Localization.Language.Korean:
                    ci = "ko";
                    break;
                case C1.Util.Localization.Language.Hungarian:
                    ci = "hu";
                    break;
            }
            // A new CultureInfo is built on each call. Every name in the switch is a standard
            // culture name, whereas the fallback name comes straight from CurrentUICulture.
            return new System.Globalization.CultureInfo(ci);
        }
        #endregion

        #region Errors

        /// <summary>
        /// Contains localizable error messages.
        /// </summary>
        public static class Errors
        {
            /// <summary>
            /// Gets the "The Name property of the expression column cannot be empty." string.
            /// </summary>
            public static string InvalidExpressionColumnName
            {
                // These getters are declared in the nested Errors type, so the MethodInfo they
                // pass carries RuntimeStrings.Errors as its declaring type.
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "The Name property of the expression column cannot be empty."); }
            }
            /// <summary>
            /// Gets the "This property is read-only." string.
            /// </summary>
            public static string PropIsReadOnly
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "This property is read-only."); }
            }
            /// <summary>
            /// Gets the "ClipSeparators must be a string with two distinct characters." string.
            /// </summary>
            public static string ClipSeparatorsMustBeDistinctChars
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "ClipSeparators must be a string with two distinct characters."); }
            }
            /// <summary>
            /// Gets the "The Editor property can only be set from the StartEdit event handler." string.
            /// </summary>
            public static string EditorCannotBeSet
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "The Editor property can only be set from the StartEdit event handler."); }
            }
            /// <summary>
            /// Gets the "Invalid value for AggregateEnum parameter." string.
            /// </summary>
            public static string InvalidAggregateEnumValue
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Invalid value for AggregateEnum parameter."); }
            }
            /// <summary>
            /// Gets the "Row/Column has been removed from collection." string.
            /// </summary>
            public static string RowColRemoved
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Row/Column has been removed from collection."); }
            }
            /// <summary>
            /// Gets the "Row/Column collection does not have a parent grid." string.
            /// </summary>
            public static string RowsColsHaveNoParent
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Row/Column collection does not have a parent grid."); }
            }
            /// <summary>
            /// Gets the "Row does not belong to grid." string.
            /// </summary>
            public static string RowNotInGrid
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Row does not belong to grid."); }
            }
            /// <summary>
            /// Gets the "Column does not belong to grid." string.
            /// </summary>
            public static string ColNotInGrid
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Column does not belong to grid."); }
            }
            /// <summary>
            /// Gets the "Cannot move row/column, new index is out of range." string.
            /// </summary>
            public static string CannotMoveRowCol
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Cannot move row/column, new index is out of range."); }
            }
            /// <summary>
            /// Gets the "Bad arguments in MoveRange command (index+count > list size)" string.
            /// </summary>
            public static string MoveRangeTooManyItems
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Bad arguments in MoveRange command (index+count > list size)"); }
            }
            /// <summary>
            /// Gets the "Bad arguments in MoveRange command (indexNew is out of range)" string.
            /// </summary>
            public static string MoveRangeIndexOutOfRange
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Bad arguments in MoveRange command (indexNew is out of range)"); }
            }
            /// <summary>
            /// Gets the "Invalid position for data row." string.
            /// </summary>
            public static string InvalidDataRowPos
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Invalid position for data row."); }
            }
            /// <summary>
            /// Gets the "Cannot find column '{0}'." string.
            /// </summary>
            public static string CannotFindColFmt
            {
                // Format string with a single placeholder, so callers pass one argument to
                // String.Format.
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Cannot find column '{0}'."); }
            }
            /// <summary>
            /// Gets the "Number of columns must be positive." string.
            /// </summary>
            public static string ColsCountMustBePositive
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Number of columns must be positive."); }
            }
            /// <summary>
            /// Gets the "Number of rows must be positive." string.
            /// </summary>
            public static string RowsCountMustBePositive
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Number of rows must be positive."); }
            }
            /// <summary>
            /// Gets the "When using AllowAddNew, the number of rows must be greater than zero." string.
            /// </summary>
            public static string RowsCountMustBeGreaterZero
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "When using AllowAddNew, the number of rows must be greater than zero."); }
            }
            /// <summary>
            /// Gets the "Invalid parameters in call to Subtotal method." string.
            /// </summary>
            public static string InvalidParamInSubtotalCall
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Invalid parameters in call to Subtotal method."); }
            }
            /// <summary>
            /// Gets the "CellRange is invalid." string.
            /// </summary>
            public static string InvalidCellRange
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "CellRange is invalid."); }
            }
            /// <summary>
            /// Gets the "Cannot insert rows when bound (only appending is supported)." string.
            /// </summary>
            public static string CannotInsertRowsIfBound
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Cannot insert rows when bound (only appending is supported)."); }
            }
            /// <summary>
            /// Gets the "Action not supported in bound mode." string.
            /// </summary>
            public static string ActionNotSupportedIfBound
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Action not supported in bound mode."); }
            }
            /// <summary>
            /// Gets the "OwnerDrawCellEventArgs has null Style." string.
            /// </summary>
            public static string NullStyleInOwnerDraw
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "OwnerDrawCellEventArgs has null Style."); }
            }
            /// <summary>
            /// Gets the "AutoSearchDelay must be > 0." string.
            /// </summary>
            public static string AutoSearchDelayMustBePositive
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "AutoSearchDelay must be > 0."); }
            }
            /// <summary>
            /// Gets the "Source Row is not a node." string.
            /// </summary>
            public static string SourceRowNotNode
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Source Row is not a node."); }
            }
            /// <summary>
            /// Gets the "Cannot add Parent/Root nodes." string.
            /// </summary>
            public static string CannotAddParentNode
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Cannot add Parent/Root nodes."); }
            }
            /// <summary>
            /// Gets the "Cannot find visible node." string.
            /// </summary>
            public static string CannotFindVisibleNode
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Cannot find visible node."); }
            }
            /// <summary>
            /// Gets the "Cannot find location for new node." string.
            /// </summary>
            public static string CannotFindNewNodeLocation
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Cannot find location for new node."); }
            }
            /// <summary>
            /// Gets the "Need target node argument for this type of move." string.
            /// </summary>
            public static string NeedTargetNodeForMove
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Need target node argument for this type of move."); }
            }
            /// <summary>
            /// Gets the "Tree.Column property is not set to a valid column index." string.
            /// </summary>
            public static string InvalidTreeColumnIndex
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Tree.Column property is not set to a valid column index."); }
            }
            /// <summary>
            /// Gets the "Invalid file format." string.
            /// </summary>
            public static string InvalidFileFormat
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Invalid file format."); }
            }
            /// <summary>
            /// Gets the "There can be only one flag from SelectedRowsOnly and SelectedRangesOnly." string.
            /// </summary>
            public static string InvalidFlagsFormat
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "There can be only one flag from SelectedRowsOnly and SelectedRangesOnly."); }
            }
            /// <summary>
            /// Gets the "Invalid parameters for Select method." string.
            /// </summary>
            public static string InvalidSelectParam
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Invalid parameters for Select method."); }
            }
            /// <summary>
            /// Gets the "Invalid style name." string.
            /// </summary>
            public static string InvalidStyleName
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Invalid style name."); }
            }
            /// <summary>
            /// Gets the "Cannot remove built-in styles." string.
            /// </summary>
            public static string CannotRemoveBuiltinStyle
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Cannot remove built-in styles."); }
            }
            /// <summary>
            /// Gets the "Style not found in Collection." string.
            /// </summary>
            public static string StyleNotFound
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Style not found in Collection."); }
            }
            /// <summary>
            /// Gets the "Invalid or duplicate style name." string.
            /// </summary>
            public static string InvalidOrDuplicateStyleName
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Invalid or duplicate style name."); }
            }
            /// <summary>
            /// Gets the "Mask placeHolder must be a printable character." string.
            /// </summary>
            public static string BadMaskPlaceHolder
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Mask placeHolder must be a printable character."); }
            }
            /// <summary>
            /// Gets the "Style not defined." string.
            /// </summary>
            public static string StyleNotDefined
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Style not defined."); }
            }
            /// <summary>
            /// Gets the "Cannot find 'C1FlexGrid' node in Xml document." string.
            /// </summary>
            public static string NoFlexGridInXml
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Cannot find 'C1FlexGrid' node in Xml document."); }
            }
            /// <summary>
            /// Gets the "Cannot print" string.
            /// </summary>
            public static string CannotPrint
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Cannot print"); }
            }
            /// <summary>
            /// Gets the "Argument must be of C1SuperErrorProvider type." string.
            /// </summary>
            public static string NotC1SuperErrorProvider
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Argument must be of C1SuperErrorProvider type."); }
            }
            /// <summary>
            /// Gets the "Invalid usage of ExpressionEditor. Please check, whether the ExpressionEditor is referenced." string.
            /// </summary>
            public static string ExpressionEditorInvalidUsage
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Invalid usage of ExpressionEditor. Please check, whether the ExpressionEditor is referenced."); }
            }
            /// <summary>
            /// Gets the "The {0} field is required." string.
            /// </summary>
            public static string ValidationRequired
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "The {0} field is required."); }
            }
            /// <summary>
            /// Gets the "The field {0} must be a string with a minimum length of {2}." string.
            /// </summary>
            public static string ValidationStringLengthMinimum
            {
                // Here {2} is the minimum, and in the next message {1} is the maximum. The
                // arguments for all three string-length messages therefore go in the order field,
                // maximum, minimum. Example: ("Name", 20, 3) reads "minimum length of 3" here.
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "The field {0} must be a string with a minimum length of {2}."); }
            }
            /// <summary>
            /// Gets the "The field {0} must be a string with a maximum length of {1}." string.
            /// </summary>
            public static string ValidationStringLengthMaximum
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "The field {0} must be a string with a maximum length of {1}."); }
            }
            /// <summary>
            /// Gets the "The field {0} must be a string with a minimal length of {2} and a maximum length of {1}." string.
            /// </summary>
            public static string ValidationStringLengthBetween
            {
                // Same argument order as the two messages above: {1} is the maximum and {2} the
                // minimum, even though the text mentions the minimum first.
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "The field {0} must be a string with a minimal length of {2} and a maximum length of {1}."); }
            }
            /// <summary>
            /// Gets the "The field {0} must be between {1} and {2}." string.
            /// </summary>
            public static string ValidationRange
            {
                // Three arguments: the field, then the two bounds in the order they appear in the
                // text.
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "The field {0} must be between {1} and {2}."); }
            }
            /// <summary>
            /// Gets the "'{0}' and '{1}' do not match." string.
            /// </summary>
            public static string ValidationCompare
            {
                // Two arguments, quoted in the order they are given.
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "'{0}' and '{1}' do not match."); }
            }

            /// <summary>
            /// Gets the FlexGrid is not it 'MultiRange' SelectionMode message.
            /// </summary>
            public static string SelectionModeIsNotMultiRange
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "FlexGrid selection mode is not 'MultiRange'."); }
            }
        }
        #endregion

        #region ContextMenu

        /// <summary>
        /// Contains localizable context menu strings.
        /// </summary>
        public static class ContextMenu
        {
            /// <summary>
            /// Gets the "Clear Grouping" string.
            /// </summary>
            public static string ClearGrouping
            {
                // These getters are declared in the nested ContextMenu type, so the MethodInfo
                // they pass carries RuntimeStrings.ContextMenu as its declaring type.
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Clear Grouping"); }
            }
            /// <summary>
            /// Gets the "Sort Ascending" string.
            /// </summary>
            public static string SortAscending
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Sort Ascending"); }
            }
            /// <summary>
            /// Gets the "Sort Descending" string.
            /// </summary>
            public static string SortDescending
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Sort Descending"); }
            }
            /// <summary>
            /// Gets the "Group by This Column" string.
            /// </summary>
            public static string GroupByThisColumn
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Group by This Column"); }
            }
            /// <summary>
            /// Gets the "UnGroup" string.
            /// </summary>
            public static string UnGroup
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "UnGroup"); }
            }
            /// <summary>
            /// Gets the "Hide This Column" string.
            /// </summary>
            public static string HideThisColumn
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Hide This Column"); }
            }
            /// <summary>
            /// Gets the "Auto Size" string.
            /// </summary>
            public static string AutoSize
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Auto Size"); }
            }
            /// <summary>
            /// Gets the "Auto Size (All Columns)" string.
            /// </summary>
            public static string AutoSizeAllColumns
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Auto Size (All Columns)"); }
            }
            /// <summary>
            /// Gets the "Open Column Picker" string.
            /// </summary>
            public static string OpenColumnPicker
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Open Column Picker"); }
            }
        }
        #endregion
    }
}
