using C1.Framework;
using C1.Win.FlexGrid;
using C1.Win.FlexGrid.ColumnPicker;
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Class for the column picker browser element host.
/// </summary>
internal class ColumnPickerDropDownOwner : C1.Framework.IDropDownOwner
{
    public void OnPostChanges(C1.Framework.Element e)
    {
    }

    private ColumnPickerDropDown _columnPickerForm;
    private C1.Win.FlexGrid.C1FlexGridBase _host;

    public DropDownAlignment DropDownAlign
    {
        get { return DropDownAlignment.Left; }
    }

    public int GapHeight
    {
        get { return 0; }
    }

    /// <summary>
    /// Gets a reference to the host control.
    /// </summary>
    public Control HostControl
    {
        get { return _host; }
    }

    // RTL support
    public bool IsRightToLeft
    {
        get { return _host.RightToLeft == RightToLeft.Yes; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the drop-down is being closed by the owner element.
    /// </summary>
    public bool IsClosing { get; set; }

    /// <summary>
    /// Gets the drop-down form.
    /// </summary>
    public IDropDownForm DropDownForm
    {
        get { return this._columnPickerForm; }
    }

    public bool StickDropDownToSideBorder
    {
        get { return false; }
    }

    internal event EventHandler ColumnPickerFormClosed;

    #region ** methods
    /// <summary>
    /// Initializes a new instance of the <see cref="ColumnPickerDropDownOwner"/> class.
    /// </summary>
    internal ColumnPickerDropDownOwner() 
    {
    }     

    /// <summary>
    /// Must run before OpenDropDown, which uses the form and host set here; calling it again
    /// replaces the form without disposing the old one.
    /// </summary>
    internal void Initialize(C1FlexGridBase grid, IColumnPickerView currentView, object searchMode)
    {
        _host = grid;
        // Create drop-down form
        this._columnPickerForm = new ColumnPickerDropDown(this);
        // the search mode asked for, or the one set in ColumnPickerInfo; the view takes the grid's theme
        this._columnPickerForm.ShowPickerView(currentView, (ColumnPickerSearchMode)(searchMode ?? grid.ColumnPickerInfo.SearchMode), grid);
    }

    internal void OpenDropDown()
    {
        // Copied on every open so a RightToLeft change on the grid after Initialize still reaches
        // the form.
        this._columnPickerForm.RightToLeft = _host.RightToLeft;
        this.DropDownForm.OpenForm();
    }

    internal Rectangle GetAnchorRectangle()
    {
        // The anchor is a zero-size point at the horizontal middle of cell (0,0), on its bottom
        // edge, so the list drops just below the top-left header cell. For a cell at X=0, width
        // 60, bottom 20 the point is (30, 20).
        Rectangle rect = _host.GetCellRect(0, 0);        
        return new Rectangle(new Point(rect.X + rect.Width / 2, rect.Bottom), Size.Empty);
    }

    /// <summary>
    /// Closes the drop-down.
    /// </summary>
    public void CloseForm()
    {
    }

    /// <summary>
    /// Gets the focusable form control.
    /// </summary>
    public Control GetFocusableControl()
    {
        // Focus goes back to the grid, not to the drop-down form.
        return _host;
    }

    #endregion

    #region ** IDropDownOwner interface

    /// <summary>
    /// Handles the IDropDownOwner.HandleDropDownClosed.
    /// </summary>
    public void HandleDropDownClosed()
    {
        // The form is disposed before subscribers hear of the close, so handlers must not touch
        // DropDownForm; a new picker needs Initialize again.
        _columnPickerForm.Dispose();
        if (ColumnPickerFormClosed != null)
        {
            ColumnPickerFormClosed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Handles the IDropDownOwner.HandleDropDownOpened.
    /// </summary>
    public void HandleDropDownOpened()
    {
    }
    #endregion
}
