/*
 * Keeps a check state for each list item in a dictionary keyed by the item itself, and paints rows
 * owner-drawn with an optional check-box glyph whose size is measured once and shared by all
 * instances. Mouse clicks and the space key go through SetChecked and SetCheckState, which raise
 * ItemCheckStateChanged only when the stored state differs. Typed characters build a search string
 * that selects the next item containing it, and Ctrl+Up/Down jump between checked items. One
 * check-box rectangle calculation drives painting, hit-testing and row height, so the three stay
 * aligned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// List box that can draw a check box on each item, bold the checked ones, select items as the user
/// types and raise ItemCheckStateChanged when a check state changes.
/// </summary>
internal class TriStateListBox : ListBox {
    /// <summary>
    /// Gap in milliseconds after which the next typed character starts a new search instead of
    /// extending searchText.
    /// </summary>
    private const int SearchResetDelay = 400;
    /// <summary>
    /// Padding in pixels on each side of the check-box glyph; with the 13x13 fallback glyph the
    /// padded cell is 19x19.
    /// </summary>
    private const int CheckBoxMargin = 3;
    private TextFormatFlags defaultTextFormatFlags;
    /// <summary>
    /// Row whose check box received the left mouse press, or -1; OnMouseUp toggles only when press
    /// and release land on the check box of that same selected row.
    /// </summary>
    private int mouseDownIndex;
    private bool checkBoxes;
    private bool boldCheckedItems;
    private Font boldFont;
    private string searchText;
    private DateTime lastKeyPressTime;
    /// <summary>
    /// Holds only Checked or Indeterminate entries, keyed by the item object, so equal items share
    /// one state and a missing key reads as Unchecked; created lazily on first use.
    /// </summary>
    private Dictionary<object, CheckState> itemCheckStates;
    /// <summary>
    /// Display texts for items whose text is empty: entry 0 for null or DBNull items, entry 1 for
    /// other items, as chosen in OnDrawItem.
    /// </summary>
    private string[] nullEmptyStrings;
    /// <summary>
    /// Glyph size shared by every instance, filled by GetCheckBoxSize; Empty means not measured
    /// yet.
    /// </summary>
    private static Size checkBoxSize = Size.Empty;

    public TriStateListBox() {
        boldCheckedItems = true;
        searchText = string.Empty;
        // The flags start at zero, so rows draw vertically centered and left-aligned unless
        // right-to-left adds more flags.
        defaultTextFormatFlags |= TextFormatFlags.VerticalCenter;
        boldFont = new Font(Font, Font.Style | FontStyle.Bold);
        IntegralHeight = false;
        // Owner drawing is what makes OnDrawItem run; with DrawMode.Normal the list paints itself
        // and no check boxes or bold text appear.
        ItemDrawMode = DrawMode.OwnerDrawFixed;
        // Sets the starting row height, because the CheckBoxes setter recalculates it only when
        // its value actually changes.
        UpdateItemHeight();
    }

    [DefaultValue(DrawMode.OwnerDrawFixed)]
    public DrawMode ItemDrawMode {
        get {
            return base.DrawMode;
        }
        set {
            base.DrawMode = value;
        }
    }

    [DefaultValue(false)]
    public bool CheckBoxes {
        get {
            return checkBoxes;
        }
        set {
            if(value != checkBoxes) {
                checkBoxes = value;
                // Row height depends on whether a padded check box must fit, see UpdateItemHeight.
                UpdateItemHeight();
                Invalidate();
            }
        }
    }

    [DefaultValue(true)]
    public bool BoldCheckedItems {
        get {
            return boldCheckedItems;
        }
        set {
            if(value != boldCheckedItems) {
                boldCheckedItems = value;
                Invalidate();
            }
        }
    }

    /// <summary>
    /// The string is used as a dictionary key, so it matches only an item equal to that string.
    /// </summary>
    public bool IsItemChecked(string item) {
        return GetItemCheckState(item) == CheckState.Checked;
    }

    public bool IsIndexChecked(int index) {
        return GetCheckState(index) == CheckState.Checked;
    }

    public void SetChecked(int index, bool value) {
        SetCheckState(index, value ? CheckState.Checked : CheckState.Unchecked);
    }

    public CheckState GetCheckState(int index) {
        return GetItemCheckState(base.Items[index]);
    }

    /// <summary>
    /// Raises ItemCheckStateChanged and repaints the row only when the state really changes; setting the same
    /// state again does nothing.
    /// </summary>
    public void SetCheckState(int index, CheckState state) {
        CheckState oldState = GetCheckState(index);
        if(state != oldState) {
            SetItemCheckState(base.Items[index], state);
            CheckStateChangedEventArgs args = new CheckStateChangedEventArgs(index, oldState, state);
            OnItemCheck(args);
            // Only this row's rectangle is repainted, not the whole list.
            Rectangle itemBounds = base.GetItemRectangle(index);
            Invalidate(itemBounds);
        }
    }

    /// <summary>
    /// A false isChecked raises no event for a new item, because SetCheckState compares against the
    /// old state, unless an equal item already holds a state.
    /// </summary>
    public void AddItem(object item, bool isChecked) {
        int index = base.Items.Add(item);
        SetChecked(index, isChecked);
    }

    /// <summary>
    /// Semicolon-separated; the getter joins the parts back with ";", so "(None);(Empty)" reads
    /// back unchanged.
    /// </summary>
    public string NullEmptyString {
        get {
            return nullEmptyStrings == null ? string.Empty : string.Join(";", nullEmptyStrings);
        }
        set {
            nullEmptyStrings = value.Split(';');
        }
    }

    /// <summary>
    /// Raised from OnItemCheck after the new state has already been stored.
    /// </summary>
    public event CheckStateChangedEventHandler ItemCheckStateChanged;

    protected virtual string GetItemText(object item) {
        return item.ToString();
    }

    /// <summary>
    /// TryGetValue leaves state at its default, Unchecked, when the item has no entry.
    /// </summary>
    protected virtual CheckState GetItemCheckState(object item) {
        if(itemCheckStates == null) {
            itemCheckStates = new Dictionary<object, CheckState>();
        }
        CheckState state = CheckState.Unchecked;
        itemCheckStates.TryGetValue(item, out state);
        return state;
    }

    protected virtual void SetItemCheckState(object item, CheckState state) {
        if(itemCheckStates == null) {
            itemCheckStates = new Dictionary<object, CheckState>();
        }
        // Storing Unchecked as an absent key keeps the dictionary limited to checked and
        // indeterminate items.
        if(state != CheckState.Unchecked) {
            itemCheckStates[item] = state;
        } else if(itemCheckStates.ContainsKey(item)) {
            itemCheckStates.Remove(item);
        }
    }

    protected virtual void OnItemCheck(CheckStateChangedEventArgs e) {
        if(this.ItemCheckStateChanged != null) {
            this.ItemCheckStateChanged(this, e);
        }
    }

    protected override void OnDrawItem(DrawItemEventArgs e) {
        // The index is -1 when the list is empty; the upper bound guards against an index past the
        // end.
        if(e.Index > -1 && e.Index < base.Items.Count) {
            object item = base.Items[e.Index];
            // Line breaks are removed so each item fits its single row.
            string text = GetItemText(item).Replace("\r", string.Empty).Replace("\n", string.Empty);
            CheckState state = GetItemCheckState(item);
            if(string.IsNullOrEmpty(text) && nullEmptyStrings != null && nullEmptyStrings.Length > 0) {
                // Null and DBNull pick entry 0, other empty-text items pick entry 1, and the
                // modulo folds both onto entry 0 when only one string is set. With
                // "(None);(Empty)" a DBNull item shows "(None)" and an empty string shows
                // "(Empty)".
                int num = (((item != null) && !(item is DBNull)) ? 1 : 0) % nullEmptyStrings.Length;
                text = nullEmptyStrings[num];
            }
            TextFormatFlags textFormatFlags = defaultTextFormatFlags;
            if(RightToLeft == RightToLeft.Yes) {
                textFormatFlags |= (TextFormatFlags.Right | TextFormatFlags.RightToLeft);
            }
            e.DrawBackground();
            if(CheckBoxes) {
                // The margin is included so the text starts after the whole padded cell.
                Rectangle checkBoxBounds = GetCheckBoxRectangle(e.Bounds, withMargin: true);
                DrawCheckBox(e.Graphics, checkBoxBounds, state);
                Rectangle bounds = e.Bounds;
                // In right-to-left layout the box sits at the right edge, so only the width
                // shrinks; otherwise the text area also moves right by the box width.
                bounds.Width -= checkBoxBounds.Width;
                if(RightToLeft == RightToLeft.No) {
                    bounds.X += checkBoxBounds.Width;
                }
                Font font = ((state == CheckState.Checked) && BoldCheckedItems) ? boldFont : Font;
                TextRenderer.DrawText(e.Graphics, text, font, bounds, e.ForeColor, textFormatFlags);
            } else {
                TextRenderer.DrawText(e.Graphics, text, Font, e.Bounds, e.ForeColor, textFormatFlags);
            }
        }
    }

    protected override void OnFontChanged(EventArgs e) {
        UpdateItemHeight();
        // Rebuilt from the new font so checked rows stay bold in the current face and size.
        boldFont = new Font(Font, Font.Style | FontStyle.Bold);
        base.OnFontChanged(e);
    }

    protected override void OnMouseDown(MouseEventArgs e) {
        // Cleared on every press so an index from an earlier click cannot cause a toggle.
        mouseDownIndex = -1;
        int selectedIndex = IndexFromPoint(e.X, e.Y);
        if(selectedIndex > -1 && CheckBoxes && e.Button == MouseButtons.Left) {
            Rectangle itemRectangle = base.GetItemRectangle(selectedIndex);
            // The hit-test uses the bare glyph, without margin, shifted by the horizontal scroll
            // offset.
            if(GetCheckBoxRectangle(itemRectangle, withMargin: false, adjustForScroll: true).Contains(e.X, e.Y)) {
                mouseDownIndex = selectedIndex;
            }
        }
        base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e) {
        // The selection must equal the pressed row, so a release after dragging to another row
        // does not toggle; after a press off any box both values can be -1, which the next check
        // filters out.
        if(CheckBoxes && e.Button == MouseButtons.Left && base.SelectedIndex == mouseDownIndex) {
            int selectedIndex = base.SelectedIndex;
            if(selectedIndex > -1) {
                System.Drawing.Point point = new System.Drawing.Point(e.X, e.Y);
                Rectangle itemRectangle = base.GetItemRectangle(selectedIndex);
                // The release must also fall inside that row's check box.
                if(GetCheckBoxRectangle(itemRectangle, withMargin: false, adjustForScroll: true).Contains(point)) {
                    SetChecked(selectedIndex, !IsIndexChecked(selectedIndex));
                }
            }
        }
        base.OnMouseUp(e);
    }

    protected override void OnKeyPress(KeyPressEventArgs e) {
        base.OnKeyPress(e);
        // A pause longer than SearchResetDelay or any control character, such as Backspace or
        // Enter, starts a fresh search; the timestamp is updated even when the key was already
        // handled.
        if((DateTime.Now.Subtract(lastKeyPressTime).TotalMilliseconds > SearchResetDelay) || (e.KeyChar < ' ')) {
            searchText = string.Empty;
        }
        lastKeyPressTime = DateTime.Now;
        if(e.Handled) {
            return;
        }
        // Space toggles only while no search is in progress; after other typed characters a space
        // becomes part of the search text.
        if(((e.KeyChar == ' ') && CheckBoxes) && ((SelectedItem != null) && (searchText.Length == 0))) {
            // The new state is the opposite of the state at SelectedIndex and is applied to every
            // selected item, so a mixed selection ends up uniform.
            bool check = !IsIndexChecked(base.SelectedIndex);
            foreach(int index in base.SelectedIndices) {
                SetChecked(index, check);
            }
            e.Handled = true;
        } else if(e.KeyChar >= ' ') {
            searchText += e.KeyChar;
            // With items "Apple" and "Grape" and "Apple" selected, typing "ap" keeps "Apple",
            // while typing "ape" within the delay moves to "Grape", since matching is by substring
            // anywhere in the text.
            int num = FindItemBySearchText();
            if(num >= 0) {
                base.SelectedIndex = num;
                // Marked handled only on a match; otherwise the key is left to the list's own
                // handling.
                e.Handled = true;
            }
        }
    }

    private int FindItemBySearchText() {
        // The scan starts at the current selection, inclusive, and wraps around, so the selected
        // item stays chosen while it still matches; it compares ToString, not GetItemText or the
        // NullEmptyString text.
        int num = Math.Max(0, base.SelectedIndex);
        for(int i = 0; i < base.Items.Count; i++) {
            int index = (num + i) % base.Items.Count;
            if(base.Items[index].ToString().IndexOf(searchText, StringComparison.OrdinalIgnoreCase) > -1) {
                return index;
            }
        }
        return -1;
    }

    protected override void OnKeyDown(KeyEventArgs e) {
        // Only Ctrl alone qualifies; Ctrl+Shift or no modifier falls through to normal navigation.
        if(CheckBoxes && e.Modifiers == Keys.Control) {
            switch(e.KeyCode) {
            case Keys.Up: {
                for(int num = base.SelectedIndex - 1; num >= 0; num--) {
                    if(IsIndexChecked(num)) {
                        base.SelectedIndex = num;
                        break;
                    }
                }
                // Marked handled even when no checked item lies in that direction, so the
                // selection stays put.
                e.Handled = true;
                break;
            }
            case Keys.Down: {
                for(int i = base.SelectedIndex + 1; i < base.Items.Count; i++) {
                    if(IsIndexChecked(i)) {
                        base.SelectedIndex = i;
                        break;
                    }
                }
                e.Handled = true;
                break;
            }
            }
        }
        base.OnKeyDown(e);
    }

    internal Rectangle GetCheckBoxRectangle(Rectangle bounds, bool withMargin, bool adjustForScroll = false) {
        // A 13x13 glyph inflated by 3 on each side gives a 19x19 cell, placed at the row's left
        // edge.
        Rectangle result = new Rectangle(System.Drawing.Point.Empty, GetCheckBoxSize());
        result.Inflate(CheckBoxMargin, CheckBoxMargin);
        result.X = bounds.X;
        if(adjustForScroll && IsHandleCreated) {
            var scrollInfo = C1.Util.Win.Win32.GetScrollPositionMinimumMaximum(Handle, 0);
            double itemWidth = Convert.ToDouble(bounds.Width);
            double scrollPosition = Convert.ToDouble(scrollInfo.nPos);
            double minScrollPos = Convert.ToDouble(scrollInfo.nMin);
            double maxScrollPos = Convert.ToDouble(scrollInfo.nMax);
            // Converts the scroll position to pixels in proportion to the row width: width 200,
            // range 0 to 400 and position 100 give 50, so the cell moves 50 pixels left.
            double num = itemWidth / (maxScrollPos - minScrollPos) * scrollPosition;
            // NaN arises, for example, when minimum and maximum are equal and the position is 0;
            // the shift is skipped then.
            if(!double.IsNaN(num)) {
                result.X -= Convert.ToInt32(num);
            }
        }
        if(RightToLeft == RightToLeft.Yes) {
            result.X += bounds.Width - result.Width;
        }
        // Centers the cell vertically; integer division drops an odd pixel.
        result.Y = bounds.Y + (bounds.Height - result.Height) / 2;
        if(!withMargin) {
            // Shrinks back to the bare glyph, still centered in the same cell, for hit-testing.
            result.Inflate(-CheckBoxMargin, -CheckBoxMargin);
        }
        return result;
    }

    private void UpdateItemHeight() {
        // With check boxes the row must fit the padded glyph: a 13-pixel glyph needs 19, so a
        // 15-pixel font gives 19. Without them the row is the font height plus 2.
        base.ItemHeight = (CheckBoxes ? Math.Max(Font.Height, GetCheckBoxSize().Height + 2 * CheckBoxMargin) : (Font.Height + 2));
    }

    private static Size GetCheckBoxSize() {
        // Measured once and kept in the static field; the 1x1 bitmap only supplies a Graphics to
        // measure with.
        if(checkBoxSize.IsEmpty) {
            if(System.Windows.Forms.Application.RenderWithVisualStyles) {
                using(Bitmap bitmap = new Bitmap(1, 1)) {
                    using(Graphics g = Graphics.FromImage(bitmap)) {
                        checkBoxSize = CheckBoxRenderer.GetGlyphSize(g, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);
                    }
                }
            } else {
                checkBoxSize = new Size(13, 13);
            }
        }
        return checkBoxSize;
    }

    private static void DrawCheckBox(Graphics graphics, Rectangle bounds, CheckState state) {
        if(System.Windows.Forms.Application.RenderWithVisualStyles) {
            System.Windows.Forms.VisualStyles.CheckBoxState checkBoxState =
                (state == CheckState.Checked) ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal
                    : ((state == CheckState.Unchecked) ? System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal);
            // Centers the glyph in the padded cell using the cached checkBoxSize, which
            // GetCheckBoxRectangle has already filled through GetCheckBoxSize.
            bounds.Offset((bounds.Width - checkBoxSize.Width) / 2, (bounds.Height - checkBoxSize.Height) / 2);
            CheckBoxRenderer.DrawCheckBox(graphics, bounds.Location, checkBoxState);
        } else {
            // Without visual styles Indeterminate is drawn as an inactive box, and ControlPaint
            // fills the whole passed rectangle, margin included.
            ButtonState buttonState = ButtonState.Normal;
            if(state == CheckState.Checked) {
                buttonState = ButtonState.Checked;
            }
            if(state == CheckState.Indeterminate) {
                buttonState = ButtonState.Inactive;
            }
            ControlPaint.DrawCheckBox(graphics, bounds, buttonState);
        }
    }
}
