/*
 * Event data carrying the Style that changed, fixed when the arguments are created.
 */
using C1.Win.FlexGrid.Util;
using C1.Win.FlexGrid.Util.Styles;
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

internal class StyleChangedEventArgs : EventArgs
{
    internal readonly Style Style;
    internal StyleChangedEventArgs(Style s)
    {
        Style = s;
    }
}
