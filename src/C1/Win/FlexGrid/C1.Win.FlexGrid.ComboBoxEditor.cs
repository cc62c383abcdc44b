/*
 * Exposes the grid's open editor as a combo box. Each property reads the owner's Editor on every
 * access: getters return -1 or null when no combo box is open, while setters require one.
 * SelectedKey maps the selected item back to its key in the cell's DataMap.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace C1.Win.FlexGrid
{
	public class ComboBoxEditor
	{
		private C1FlexGridBase _owner;

		#region Constructor
        internal ComboBoxEditor(C1FlexGridBase ownerControl)
		{
			_owner = ownerControl;
		}
		#endregion

		#region Properties
		private ComboBox _Editor
		{
			get 
			{
				// Null when nothing is being edited or the editor is not a ComboBox.
				return _owner.Editor as ComboBox;
			}
		}

		public int SelectedIndex
		{
			get
			{
				return _Editor == null ? -1 : _Editor.SelectedIndex;
			}
			set
			{
				// Setters act on the editor directly, so a combo box must be open.
				_Editor.SelectedIndex = value;
			}
		}

		public object SelectedItem
		{
			get
			{
				return _Editor == null ? null : _Editor.SelectedItem;
			}
			set
			{
				_Editor.SelectedItem = value;
			}
		}

		public object SelectedKey
		{
			get
			{
				if(_Editor != null)
				{
					// The data map comes from the style of the grid's current cell.
					IDictionary dict = _owner.GetCellStyleDisplay(_owner.Row, _owner.Col).DataMap;
					if(dict != null)
					{
						object selected = _Editor.SelectedItem;
						// Returns the first key whose mapped value equals the selected item; null
						// when nothing matches or there is no map.
						foreach(object key in dict.Keys)
						{
                            // A multi-column item matches by the map key it was listed with.
                            if (object.Equals(dict[key], selected) || 
                               (selected is GridEditorComboBox.MultiColumnItem && object.Equals(key, ((GridEditorComboBox.MultiColumnItem)selected).Key)))
							{
                                return key;
							}
						}
					}
				}
				return null;
			}
		}

		public IList Items
		{
			get
			{
				return _Editor == null ? null : _Editor.Items;
			}
		}
		#endregion
	}
}
