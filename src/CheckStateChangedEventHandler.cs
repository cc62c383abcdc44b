/// <summary>
/// Handles the TriStateListBox.ItemCheckStateChanged event, raised when an item's check state changes.
/// </summary>
internal delegate void CheckStateChangedEventHandler(object sender, CheckStateChangedEventArgs e);
