namespace C1.Win.FlexGrid.View
{
    /// <summary>
    /// Marks a component as an external view of a grid (see <see cref="C1FlexGridExternalViewBase"/>).
    /// It adds no members of its own.
    /// </summary>
    public interface IFlexGridView
    {
    }
}
