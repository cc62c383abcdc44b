namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Marks a control as a data grid of this library. The grid controls implement it; it adds no
    /// members of its own.
    /// </summary>
    public interface IFlexDataGrid
    {
    }
}
