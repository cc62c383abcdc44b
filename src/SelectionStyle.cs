/*
 * Switches a style between selection colors and its normal colors. OnStyleChanged records the
 * normal back and fore colors whenever the style changes outside ApplyColors. ApplyColors(true)
 * sets the selection colors, and ApplyColors(false) restores the recorded ones.
 */
using C1.Framework;
using System;
using System.Drawing;

internal class SelectionStyle : Style
{
    private System.Drawing.Color _cachedBackColor;
    private System.Drawing.Color _cachedForeColor;
    private System.Drawing.Color _backColor = System.Drawing.SystemColors.Highlight;
    private System.Drawing.Color _foreColor = System.Drawing.SystemColors.HighlightText;
    private bool _applyingColors;
    /// <summary>
    /// Set only after the base constructor finishes, so style changes made during construction are
    /// not cached.
    /// </summary>
    private bool _intitialized;


    internal System.Drawing.Color SelectionBackColor
    {
        get
        {
            return _backColor;
        }
        private set
        {
            _backColor = value;
        }

    }
    internal System.Drawing.Color SelectionForeColor
    {
        get
        {
            return _foreColor;
        }
        private set
        {
            _foreColor = value;
        }

    }
    internal SelectionStyle() : base()
    {
        this._intitialized = true;
    }

    internal void SetSelectionColors(System.Drawing.Color backcolor, System.Drawing.Color forecolor)
    {
        this.SelectionBackColor = backcolor;
        this.SelectionForeColor = forecolor;
    }

    /// <summary>
    /// Called when the StyleChanged event occurs.
    /// </summary>
    /// <param name="e">EventArgs.</param>
    protected override void OnStyleChanged(EventArgs e)
    {
        // While ApplyColors is assigning colors, caching is skipped. Otherwise setting the
        // selection colors would overwrite the saved normal colors, and deselecting could not
        // restore them.
        if (!_applyingColors & _intitialized)
        {
            _cachedBackColor = BackColor;
            _cachedForeColor = ForeColor;
        }
        base.OnStyleChanged(e);
    }

    internal void ApplyColors(bool selected)
    {
        _applyingColors = true;
        if (selected)
        {
            BackColor = this.SelectionBackColor;
            ForeColor = this.SelectionForeColor;
        }
        else
        {
            // These are the colors from the last change made outside ApplyColors. If no such
            // change has happened, they stay at their default values.
            BackColor = _cachedBackColor;
            ForeColor = _cachedForeColor;
        }
        _applyingColors = false;
    }
}
