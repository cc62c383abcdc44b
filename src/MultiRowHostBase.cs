using C1.Win.FlexGrid;

/// <summary>
/// Base of the objects that lay records of a grid model out over several rows (see
/// <see cref="MultiRowManager"/>); the grid model creates one for itself.
/// </summary>
abstract class MultiRowHostBase
{
}
