/// <summary>
/// Orders grid rows for sorting by comparing their cells column by column, in the order given, and
/// stopping at the first column whose values differ. Case handling and direction come from the
/// constructor flags, or from each column's own Sort setting when UseColSort is set. Rows that tie
/// on every compared column are ordered by their cached indexes.
/// </summary>
internal class RowComparer : System.Collections.IComparer
{
    internal GridContext Grid;

    private System.Collections.Generic.IEnumerable<int> columns;
    private C1.Win.FlexGrid.SortFlags flags;
    private bool compareAsText, asDisplayed, ignoreCase, descending, skipColumn;

    internal RowComparer(GridContext grid, C1.Win.FlexGrid.SortFlags flags, System.Collections.Generic.IEnumerable<int> columns)
    {
        Grid = grid;
        this.columns = columns;
        this.flags = flags;
        this.compareAsText = false;
        this.skipColumn = false;
    }

    internal void ApplySortFlags(C1.Win.FlexGrid.SortFlags sortFlags)
    {
        this.ignoreCase = (sortFlags & C1.Win.FlexGrid.SortFlags.IgnoreCase) != 0;
        this.asDisplayed = (sortFlags & C1.Win.FlexGrid.SortFlags.AsDisplayed) != 0;
        this.descending = (sortFlags & C1.Win.FlexGrid.SortFlags.Descending) != 0;
        // A column whose flags set neither Ascending nor Descending is left out of the comparison.
        this.skipColumn = (sortFlags & (C1.Win.FlexGrid.SortFlags.Ascending | C1.Win.FlexGrid.SortFlags.Descending)) == 0;
    }

    public int Compare(object a, object b)
    {
        int n = 0;
        C1.Win.FlexGrid.Row ra = (C1.Win.FlexGrid.Row)a;
        C1.Win.FlexGrid.Row rb = (C1.Win.FlexGrid.Row)b;
        if (ra.Equals(rb)) return 0;
        // The fields are reset from the constructor flags on each call, because UseColSort
        // overwrites them column by column.
        this.ApplySortFlags(this.flags);
        foreach (int i in this.columns)
        {
            // column sorting: get next col's sort order
            if ((this.flags & C1.Win.FlexGrid.SortFlags.UseColSort) != 0)
                this.ApplySortFlags(Grid.Cols[i].Sort);
            // sorting flags
            if (!skipColumn)
            {
                if (this.asDisplayed || this.compareAsText)
                {
                    string sa = Grid.GetDataDisplay(ra.Index, i);
                    string sb = Grid.GetDataDisplay(rb.Index, i);
                    // Numeric text is compared as doubles, so "10" against "9" gives 1 instead of
                    // the string order's -1.
                    if (this.compareAsText && C1.Win.FlexGrid.Util.Types.IsNumeric(sa) && C1.Win.FlexGrid.Util.Types.IsNumeric(sb))
                    {
                        double v1 = C1.Win.FlexGrid.Util.Types.ParseDouble(sa);
                        double v2 = C1.Win.FlexGrid.Util.Types.ParseDouble(sb);
                        n = v1 > v2 ? 1 : v1 < v2 ? -1 : 0;
                    }
                    else n = string.Compare(sa, sb, this.ignoreCase, System.Globalization.CultureInfo.CurrentCulture);
                }
                else
                {
                    object va = Grid.GetData(ra.Index, i);
                    object vb = Grid.GetData(rb.Index, i);
                    n = va is string && vb is string ? string.Compare((string)va, (string)vb, this.ignoreCase, System.Globalization.CultureInfo.CurrentCulture) : C1.Win.FlexGrid.Util.Types.Compare(va, vb);
                    // A Types.Compare result below -1 switches to text comparison and restarts
                    // this call; compareAsText stays set for all later calls.
                    if (n < -1) { this.compareAsText = true; return Compare(a, b); }
                }
                if (n != 0)
                    break;
            }
        }
        // The sign is flipped using the Descending flag of the column that decided the result, or
        // of the last column if all tied.
        if (this.descending) n = -n;
        // This fallback comes after the flip, so ties keep ascending cached-index order even when
        // sorting descending.
        if (n == 0) n = ra.GetCachedIndex() - rb.GetCachedIndex();
        return n;
    }
}
