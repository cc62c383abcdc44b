namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Specifies how a sparkline shows its values.
    /// </summary>
    public enum SparklineKind
    {
        /// <summary>
        /// A line through the values (the default: a new sparkline draws a line).
        /// </summary>
        Line = 0,
        /// <summary>
        /// One bar per value between the zero baseline and the value.
        /// </summary>
        Column = 1,
        /// <summary>
        /// One bar of equal height per value, above the axis for positive values and below it for negative ones.
        /// </summary>
        WinLoss = 2,
    }
}
