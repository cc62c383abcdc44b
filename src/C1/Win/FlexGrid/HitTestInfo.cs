using C1.Win.FlexGrid.Util;
using System;
using System.Drawing;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Represents information about where the specified screen point is located on the <see cref="C1FlexGrid"/>.
    /// Also see <see cref="C1FlexGrid.HitTest(System.Drawing.Point)">HitTest</see> method.
    /// </summary>
    public struct HitTestInfo
    {
        /// <summary>
        /// Only the grid creates these; the struct is immutable once built, and IsFooter defaults
        /// to false for non-footer hits.
        /// </summary>
        internal HitTestInfo(int x, int y, int r, int c, HitTestTypeEnum type, bool isFooter = false)
        {
            // Any negative row or column index collapses to -1, so callers only need to test for
            // -1 to detect a point outside the rows or columns.
            Row = r < 0 ? -1 : r;
            Column = c < 0 ? -1 : c;
            // X and Y are stored as given; the row and column clamping above does not touch the
            // point.
            Point = new Point(x, y);
            Type = type;
            IsFooter = isFooter;
        }
        /// <summary>
        /// A 0-based index of the row that contains specified screen point.
        /// </summary>
        /// <example>
        /// Use the <see cref="C1FlexGrid.HitTest(System.Drawing.Point)">HitTest(System.Drawing.Point)</see> method to get information
        /// about the row containing the mouse cursor.
        /// <code>
        /// private void _flex_MouseWheel(object sender, MouseEventArgs e)
        /// {
        ///     var ht = _flex.HitTest(e.Location);
        ///     if(ht.Type == HitTestTypeEnum.Cell)
        ///         _flex.SetData(ht.Row, 1, "Row Number: " + ht.Row);
        /// }
        /// </code>
        /// </example>
        public int Row { get; }

        /// <summary>
        /// A 0-based index of the column that contains specified screen point.
        /// </summary>
        /// <example>
        /// Use the <see cref="C1FlexGrid.HitTest(System.Drawing.Point)">HitTest(System.Drawing.Point)</see> method to get information
        /// about the column containing the mouse cursor.
        /// <code>
        /// private void _flex_MouseWheel(object sender, MouseEventArgs e)
        /// {
        ///     var ht = _flex.HitTest(e.Location);
        ///     if(ht.Type == HitTestTypeEnum.Cell)
        ///         _flex.SetData(1, ht.Column, "Column Number: " + ht.Column);
        /// }
        /// </code>
        /// </example>
        public int Column { get; }

        /// <summary>
        /// Point that contains X and Y properties the mouse cursor.
        /// </summary>
        public Point Point { get; }

        /// <summary>
        /// X-coordinate of specified screen point.
        /// </summary>
        public int X { get { return Point.X; } }

        /// <summary>
        /// Y-coordinate of specified screen point.
        /// </summary>
        public int Y { get { return Point.Y; } }

        /// <summary>
        /// Type of specified screen point according to <see cref="HitTestTypeEnum"/>.
        /// </summary>
        public HitTestTypeEnum Type { get; }

        /// <summary>
        /// Indicates whether the point is located on the footer of the <see cref="C1FlexGrid"/>. 
        /// </summary>
        public bool IsFooter { get; }
    }
}
