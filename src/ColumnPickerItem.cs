using System;
using System.Windows.Forms;
using C1.Framework;

/// <summary>
/// This is a checkbox element that reports both focus gain and focus loss through one event.
/// </summary>
internal class ColumnPickerItem : CheckBoxButtonElement
{
  /// <summary>
  /// This event is raised after both the base GotFocus and the base LostFocus handling.
  /// </summary>
  internal event EventHandler FocusStateChanged;

  private bool _releaseUIOnFinalize = false;

  /// <summary>
  /// Gets or sets a value indicating whether this item releases its UI resources when finalized.
  /// </summary>
  internal bool ReleaseUIOnFinalize
  {
    get { return _releaseUIOnFinalize; }
    set { _releaseUIOnFinalize = value; }
  }

  /// <summary>
  /// Raises the 'GotFocus' event.
  /// </summary>
  public override void OnGotFocus(EventArgs e)
  {
    base.OnGotFocus(e);
    FocusStateChanged?.Invoke(this, EventArgs.Empty);
  }

  /// <summary>
  /// Raises the 'LostFocus' event.
  /// </summary>
  public override void OnLostFocus(EventArgs e)
  {
    base.OnLostFocus(e);
    FocusStateChanged?.Invoke(this, EventArgs.Empty);
  }

  /// <summary>
  /// Handles finalize unit when element disposing.
  /// </summary>
  protected override void FinalizeUI()
  {
    // Skip releasing resources while the item is temporarily detached from its panel.
    if (ReleaseUIOnFinalize)
    {
      base.FinalizeUI();
    }
  }
}
