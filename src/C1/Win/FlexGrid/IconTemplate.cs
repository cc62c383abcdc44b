/*
 * Holds one shared set of grid glyph templates as static properties, each a C1IconTemplate built
 * from a delegate that creates its icon. Most build a single C1PathIcon from a path data field of
 * C1IconTemplate, the sort arrows reuse its triangle templates, and the error mark stacks two path
 * icons. Setters are private, so only this class can replace a template.
 */
using C1.Framework;
using System.Drawing;

namespace C1.Win.FlexGrid
{
    internal class IconTemplate
    {
        /// <summary>
        /// Sort arrows are 9 by 5, the north triangle for ascending and the south triangle for
        /// descending.
        /// </summary>
        public static C1IconTemplate Ascending { get; private set; } = new C1IconTemplate(() => C1IconTemplate.TriangleNorth.CreateIcon(new Size(9, 5)));
        public static C1IconTemplate Descending { get; private set; } = new C1IconTemplate(() => C1IconTemplate.TriangleSouth.CreateIcon(new Size(9, 5)));
        /// <summary>
        /// Checked, Unchecked and Grayed share a 13 by 13 size with smoothing off, so the three
        /// check states have one size.
        /// </summary>
        public static C1IconTemplate Checked { get; private set; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_Checked") { Data = C1IconTemplate.Checked, Size = new Size(13, 13), AllowSmoothing = false });
        public static C1IconTemplate Unchecked { get; private set; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_Unchecked") { Data = C1IconTemplate.Unchecked, Size = new Size(13, 13), AllowSmoothing = false });
        public static C1IconTemplate Grayed { get; private set; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_Grayed") { Data = C1IconTemplate.Grayed, Size = new Size(13, 13), AllowSmoothing = false });

        /// <summary>
        /// Tree and record cursor glyphs turn smoothing off; DBAdd leaves AllowSmoothing at the
        /// icon's default, as ExpressionEditor does below.
        /// </summary>
        public static C1IconTemplate Collapsed { get; private set; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_Collapsed") { Data = C1IconTemplate.Collapsed, Size = new Size(9, 9), AllowSmoothing = false });
        public static C1IconTemplate Expanded { get; private set; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_Expanded") { Data = C1IconTemplate.Expanded, Size = new Size(9, 9), AllowSmoothing = false });
        public static C1IconTemplate DBCursor { get; private set; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_DBCursor") { Data = C1IconTemplate.DBCursor, Size = new Size(10, 9), AllowSmoothing = false });
        public static C1IconTemplate DBAdd { get; private set; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_DBAdd") { Data = C1IconTemplate.DBAdd, Size = new Size(11, 9) });

        /// <summary>
        /// The composite carries the key for the whole glyph: a red 12 by 12 circle followed in
        /// Icons by a white 12 by 11 mark, one pixel shorter than the circle.
        /// </summary>
        public static C1IconTemplate ErrorInfo { get; private set; } = new C1IconTemplate(() =>
            new C1CompositeIcon() { 
                Key = "C1IconTemplate_ErrorInfo", Size = new Size(12, 12), 
                Icons = { 
                    new C1PathIcon("C1IconTemplate_ErrorInfoCircle") { Data = C1IconTemplate.ErrorInfoCircle, Size = new Size(12, 12), Color = Color.Red }, 
                    new C1PathIcon("C1IconTemplate_ErrorInfoMark") { Data = C1IconTemplate.ErrorInfoMark, Size = new Size(12, 11), Color = Color.White } 
                }
            }
        );

        /// <summary>
        /// The filter editor and filtered column icons share 19 by 13; the expression editor icon
        /// is one pixel shorter.
        /// </summary>
        public static C1IconTemplate FilterEditor { get; private set; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_FilterEditor") { Data = C1IconTemplate.FilterEditor, Size = new Size(19, 13), AllowSmoothing = false });
        public static C1IconTemplate FilteredColumn { get; private set; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_FilteredColumn") { Data = C1IconTemplate.FilteredColumn, Size = new Size(19, 13), AllowSmoothing = false });
        public static C1IconTemplate ExpressionEditor { get; private set; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_ExpressionEditor") { Data = C1IconTemplate.ExpressionEditor, Size = new Size(19, 12) });

        /// <summary>
        /// The detail expand and collapse glyphs are 9 by 9, like Collapsed and Expanded.
        /// </summary>
        public static C1IconTemplate DetailExpanded { get; private set; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_DetailExpanded") { Data = C1IconTemplate.DetailExpanded, Size = new Size(9, 9), AllowSmoothing = false });
        public static C1IconTemplate DetailCollapsed { get; private set; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_DetailCollapsed") { Data = C1IconTemplate.DetailCollapsed, Size = new Size(9, 9), AllowSmoothing = false });

        /// <summary>
        /// Pin and Unpin are the only templates that turn smoothing on, and Unpin is one pixel
        /// taller at 17 by 15.
        /// </summary>
        public static C1IconTemplate Pin { get; private set; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_Pin") { Data = C1IconTemplate.Pin, Size = new Size(17, 14), AllowSmoothing = true }) ;
        public static C1IconTemplate Unpin { get; private set; } = new C1IconTemplate(() => new C1PathIcon("C1IconTemplate_Unpin") { Data = C1IconTemplate.Unpin, Size = new Size(17, 15), AllowSmoothing = true });
    }
}
