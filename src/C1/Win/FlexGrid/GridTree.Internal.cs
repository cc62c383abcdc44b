using System;

namespace C1.Win.FlexGrid
{
    public partial class GridTree
    {
        /// <summary>
        /// Gets or sets whether cells that show a check box keep showing their image (label)
        /// beside it; by default the check box takes the place of the image.
        /// </summary>
        internal bool ShowCellLabels { get; set; }
    }
}
