namespace C1.Win.FlexGrid
{
    /// <summary>
    /// The appearance of the grid's view (View.Appearance). With the default appearance nothing is
    /// drawn differently under the mouse, so the grid does not repaint the cell the mouse hovers.
    /// </summary>
    internal enum ViewAppearance
    {
        /// <summary>
        /// The default appearance, with no hover effects.
        /// </summary>
        Default,
    }
}
