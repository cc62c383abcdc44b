/*
 * Carries a list item's index and its check state before and after a change, as passed to
 * ItemCheckStateChanged handlers by TriStateListBox.
 */
using System;
using System.Windows.Forms;

internal class CheckStateChangedEventArgs : EventArgs {
    public readonly CheckState OldCheckState;
    public readonly CheckState NewCheckState;
    public readonly int ItemIndex;

    public CheckStateChangedEventArgs(int index, CheckState oldState, CheckState newState) {
        this.ItemIndex = index;
        this.OldCheckState = oldState;
        this.NewCheckState = newState;
    }
}
