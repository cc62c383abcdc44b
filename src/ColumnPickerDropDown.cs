/*
 * Hosts a column picker view inside a drop-down form placed against its owner's anchor rectangle.
 * ShowPickerView must run before the form is sized or disposed. It adds the view as a child
 * control, passes the search mode only to ColumnPickerView instances, initializes the view with
 * the grid, and records the size that GetContentSize later reports.
 */
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.FlexGrid;
using C1.Win.FlexGrid.ColumnPicker;
using C1.Win.Themes;

internal class ColumnPickerDropDown : DropDownFormBase
{
    private IColumnPickerView _view;
    private ColumnPickerDropDownOwner _owner;
    private Size _viewSize;

    internal ColumnPickerDropDown(ColumnPickerDropDownOwner owner):base(owner)
    {
        SuspendLayout();

        AutoScaleDimensions = new SizeF(96f, 96f);
        ClientSize = new Size(446, 214);

        ResumeLayout(false);

        AutoScaleMode = AutoScaleMode.Dpi;
        NoPostOnEnter = true;

        _owner = owner;
    }

    internal void ShowPickerView(IColumnPickerView view, ColumnPickerSearchMode searchMode, object grid)
    {
        _view = view;
        Controls.Add((Control)_view);
        var own = view as ColumnPickerView;
        if (own != null)
            own.SearchMode = searchMode;
        _view.Initialize(grid);
        // When the view reports Size.Empty, the form's own current Size is used as the content
        // size.
        _viewSize = (_view.ViewDefaultSize != Size.Empty) ? _view.ViewDefaultSize : this.Size;
        Focusable = true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // This needs _view set by ShowPickerView. The view is detached from the form before
            // its resources are released.
            Controls.Remove((Control)_view);
            _view.ReleaseResources();
        }
        base.Dispose(disposing);
    }

    protected override Size GetContentSize()
    {
        return _viewSize;
    }

    protected override Rectangle GetOwnerBounds()
    {
        return _owner.GetAnchorRectangle();
    }

    public override void ApplyStyle(BaseStyle style, int resid)
    {}
}
