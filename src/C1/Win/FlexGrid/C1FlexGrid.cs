using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.FlexGrid.MultiRow;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// The grid control: shows and edits tabular data, bound to a data source or unbound, with
    /// styles, merging, an outline tree, sorting, filtering, grouping, printing and XML layouts.
    /// </summary>
    /// <remarks>
    /// The grid asks for its licence when it is created.
    /// </remarks>
    [LicenseProvider(typeof(ComponentLicenseProvider<WinFormsEdition>))]
    [ToolboxItem(true)]
    public class C1FlexGrid : C1FlexGridBase
    {
        private AllowMergingEnum allowMerging = AllowMergingEnum.None;
        private CellRangeCollection mergedRanges;
        private object theme;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1FlexGrid"/> control with 50 rows and 10
        /// columns, one of each fixed.
        /// </summary>
        public C1FlexGrid()
        {
            // the licence is validated through the product's provider; the license object is
            // not kept
            License license = LicenseManager.Validate(typeof(C1FlexGrid), this);
            if (license != null)
                license.Dispose();

            mergedRanges = new CellRangeCollection(this);
        }

        #region ** merging

        /// <summary>
        /// Gets or sets how cells are merged: not at all, along the ranges of
        /// <see cref="MergedRanges"/>, or where adjacent cells of the rows and columns that allow
        /// merging have equal contents.
        /// </summary>
        [C1Description("AllowMerging", "Gets or sets how cells are merged.")]
        [DefaultValue(AllowMergingEnum.None), C1Category("Behavior")]
        public AllowMergingEnum AllowMerging
        {
            get { return allowMerging; }
            set
            {
                if (allowMerging != value)
                {
                    allowMerging = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets the ranges of cells shown as one cell while <see cref="AllowMerging"/> is
        /// <see cref="AllowMergingEnum.Custom"/>.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CellRangeCollection MergedRanges
        {
            get { return mergedRanges; }
        }

        /// <summary>
        /// Gets the merged range that holds a cell, or the cell itself when it is not merged.
        /// </summary>
        /// <param name="row">Row index.</param>
        /// <param name="col">Column index.</param>
        /// <returns>The range of cells shown as one with the given cell.</returns>
        public CellRange GetMergedRange(int row, int col)
        {
            return GetMergedRange(row, col, true);
        }

        /// <summary>
        /// Gets the merged range that holds a cell, or the cell itself when it is not merged.
        /// </summary>
        /// <param name="row">Row index.</param>
        /// <param name="col">Column index.</param>
        /// <param name="clip">True to cut the range to the rows and columns currently shown.</param>
        /// <returns>The range of cells shown as one with the given cell.</returns>
        public virtual CellRange GetMergedRange(int row, int col, bool clip)
        {
            CellRange rg = GetCellRange(row, col);
            // the cells a field of a multi-row layout covers are shown as one
            if (gridLayout.Enabled && rg.IsValid)
            {
                CellRange field = gridLayout.GetCellRange(row, col);
                if (!field.IsSingleCell)
                    return field;
            }
            if (allowMerging == AllowMergingEnum.None || mergedRanges == null || !rg.IsValid)
                return rg;

            if (allowMerging == AllowMergingEnum.Free)
            {
                rg = GetEqualCellsRange(row, col);
                if (rg.IsSingleCell)
                    return rg;
            }
            else
            {
                int i = mergedRanges.IndexOf(row, col);
                if (i < 0)
                    return rg;
                rg = mergedRanges[i];
            }
            rg.Normalize();

            if (clip)
            {
                // scrollable rows and columns outside the view are cut off
                CellRange view = CurrentRange;
                if (view.IsValid)
                {
                    int rFix = Rows.Fixed + Rows.Frozen;
                    int cFix = Cols.Fixed + Cols.Frozen;
                    if (rg.StartRow >= rFix && rg.StartRow < view.TopRow && row >= view.TopRow)
                        rg.StartRow = view.TopRow;
                    if (rg.EndRow > view.BottomRow && row <= view.BottomRow)
                        rg.EndRow = view.BottomRow;
                    if (rg.StartCol >= cFix && rg.StartCol < view.LeftCol && col >= view.LeftCol)
                        rg.StartCol = view.LeftCol;
                    if (rg.EndCol > view.RightCol && col <= view.RightCol)
                        rg.EndCol = view.RightCol;
                }
            }
            return rg;
        }

        // the run of adjacent cells that show the same text as a cell (empty cells are not merged):
        // down its column when the column allows merging, else along its row when the row allows
        // merging; fixed cells do not merge with scrollable ones
        private CellRange GetEqualCellsRange(int row, int col)
        {
            CellRange rg = GetCellRange(row, col);
            string text = GetDataDisplay(row, col);
            if (string.IsNullOrEmpty(text))
                return rg;
            if (Cols[col].AllowMerging)
            {
                int first = row < Rows.Fixed ? 0 : Rows.Fixed, last = row < Rows.Fixed ? Rows.Fixed - 1 : Rows.Count - 1;
                while (rg.StartRow > first && GetDataDisplay(rg.StartRow - 1, col) == text)
                    rg.StartRow--;
                while (rg.EndRow < last && GetDataDisplay(rg.EndRow + 1, col) == text)
                    rg.EndRow++;
            }
            if (rg.IsSingleCell && Rows[row].AllowMerging)
            {
                int first = col < Cols.Fixed ? 0 : Cols.Fixed, last = col < Cols.Fixed ? Cols.Fixed - 1 : Cols.Count - 1;
                while (rg.StartCol > first && GetDataDisplay(row, rg.StartCol - 1) == text)
                    rg.StartCol--;
                while (rg.EndCol < last && GetDataDisplay(row, rg.EndCol + 1) == text)
                    rg.EndCol++;
            }
            return rg;
        }

        #endregion

        #region ** themes

        /// <summary>
        /// Gets or sets the theme of the grid (a theme object the theme library reads), or null for
        /// none. The grid's dialogs, row details and sparklines take it too.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Theme
        {
            get { return theme; }
            set
            {
                if (theme == value)
                    return;
                theme = value;
                AppliedTheme = value;
                foreach (Column col in Cols)
                    col.ThemeChanged(value);
                OnThemeChanged();
            }
        }

        /// <summary>
        /// Gets the theme applied to the grid, or null.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object AppliedTheme { get; private set; }

        #endregion

        #region ** external views

        /// <summary>
        /// Takes off the layout an external view (such as a multi-row view) gave the grid.
        /// </summary>
        internal void Detach()
        {
            gridLayout.BeginUpdate();
            try
            {
                ((IFlexGridMultiRow)this).Headers = new IMultiRowFieldInfo[0];
                ((IFlexGridMultiRow)this).DataFields = null;
            }
            finally
            {
                gridLayout.EndUpdate();
            }
            UseScrollWindow = true;
            Invalidate();
        }

        #endregion
    }
}
