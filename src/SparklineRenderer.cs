/// <summary>
/// Draws one sparkline kind (line, columns, win/loss) of the data held by the SparklineEngine that
/// owns the renderer into a cell rectangle.
/// </summary>
internal interface SparklineRenderer
{
    /// <summary>
    /// Draws the sparkline into <paramref name="bounds"/>.
    /// </summary>
    void Draw(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds);
}
