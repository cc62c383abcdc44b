/// <summary>
/// Handles the TriStateListBox.ItemCheck2 event, raised when an item's check state changes.
/// </summary>
internal delegate void CheckStateChangedEventHandler(object sender, CheckStateChangedEventArgs e);
