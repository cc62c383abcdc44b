/*
 * Builds a search bar made of a text box and two icon buttons docked to the right. Only one icon
 * is visible at a time: the search icon while the text is blank and the clear icon otherwise.
 * Clicking the clear icon empties the inner TextBox. InitializeChildren must run before any text
 * change, because the text-change handler uses both icons.
 */
using C1.Framework;
using C1.Win.Accessibility;
using System;
using System.Windows.Automation.Provider;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Automation;

internal class ColumnPickerSearchPanel : DockPanel
{
    /// <summary>
    /// The border and margin keep their unscaled values so that DPI rescaling always starts from
    /// them.
    /// </summary>
    private int _searchBorder = 1;
    private int _searchMargin = 5;
    private SearchTextBox _searchTextBox;
    private IconButton _searchIcon;
    private IconButton _clearIcon;

    internal SearchTextBox SearchBox
    {
        get
        {
            return _searchTextBox;
        }
        private set
        {
            _searchTextBox = value;
        }
    }

    internal void InitializeChildren()
    {
        Style = new Style
        {
            Margins = new Thickness(_searchMargin),
            Border = new Thickness(_searchBorder)
        };


        _searchIcon = new IconButton(
            C1IconTemplate.ColumnPickerSearchIcon,
            default(System.Drawing.Size));
        this.AddChild(_searchIcon, DockStyle.Right);

        _clearIcon = new IconButton(
            C1IconTemplate.ColumnPickerClearIcon,
            default(System.Drawing.Size))
        {
            Visible = false
        };
        this.AddChild(_clearIcon, DockStyle.Right);
        _clearIcon.Click += _clearIcon_Click;

        SearchBox = new SearchTextBox()
        {
            Style = new Style { WordWrap = false },
            AutoHeight = true,
            Focusable = true
        };
        this.AddChild(SearchBox, DockStyle.Fill);
        SearchBox.SearchTextChanged += _searchTextBox_TextChanged;
    }

    private void _clearIcon_Click(object sender, EventArgs e)
    {
        this.SearchBox.TextBox.Clear();
    }

    private void _searchTextBox_TextChanged(object sender, EventArgs e)
    {
        // Text made only of whitespace counts as empty. For example, "  " shows the search icon,
        // and " a" shows the clear icon.
        if (this.SearchBox.Text.Trim().Length == 0)
        {
            _searchIcon.Visible = true;
            _clearIcon.Visible = false;
        }
        else
        {
            _searchIcon.Visible = false;
            _clearIcon.Visible = true;
        }
    }

    protected override void RescaleConstantsForDpi(int deviceDpiOld, int deviceDpiNew)
    {
        base.RescaleConstantsForDpi(deviceDpiOld, deviceDpiNew);
        // Each DPI change recomputes margin and border from the stored unscaled 5 and 1. Scaling
        // the values already applied instead would compound over repeated changes.
        this.Style.Margins = (Thickness)ScaleToDeviceDPI(_searchMargin);
        this.Style.Border = (Thickness)ScaleToDeviceDPI(_searchBorder);
    }
}
