/// <summary>
/// What a data-source proxy of the binder offers a bound control for virtual scrolling: the control
/// registers itself, learns the size of a virtual segment, reports how many rows it shows and tells
/// the proxy when it scrolled. BoundControlAdapter implements it over a proxy found by reflection.
/// </summary>
internal interface IBoundControl
{
    /// <summary>
    /// Registers the bound control with the proxy for the given binding path.
    /// </summary>
    void SetBoundControl(object ctrl, string bindingPath);

    /// <summary>
    /// Returns the number of rows the proxy loads at a time (0 when not known).
    /// </summary>
    int GetVirtualSegmentSize();

    /// <summary>
    /// Tells the proxy how many rows the control shows for the given binding path.
    /// </summary>
    void SetVisibleRowCount(int count, string bindingPath);

    /// <summary>
    /// Tells the proxy that the bound control scrolled.
    /// </summary>
    void BoundControlScrolled();
}
