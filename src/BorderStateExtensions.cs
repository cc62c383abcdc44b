/// <summary>
/// Answers questions about a BorderState flag set; every method tests bits with Enum.HasFlag, which
/// is true only when all bits of the tested member are present. The edge tests check one side each.
/// The "Only" tests find a corner flag set without either edge that meets at that corner. The
/// corner tests report whether either corner on a given side is set.
/// </summary>
internal static class BorderStateExtensions
{
    public static bool HasLeft(this BorderState state)
    {
        return state.HasFlag(BorderState.Left);
    }

    public static bool HasTop(this BorderState state)
    {
        return state.HasFlag(BorderState.Top);
    }

    public static bool HasRight(this BorderState state)
    {
        return state.HasFlag(BorderState.Right);
    }

    public static bool HasBottom(this BorderState state)
    {
        return state.HasFlag(BorderState.Bottom);
    }

    /// <summary>
    /// TopLeft alone gives true, but TopLeft with Top or with Left gives false. The other three
    /// "Only" methods follow the same rule for their own corner.
    /// </summary>
    public static bool IsTopLeftOnly(this BorderState state)
    {
        return state.HasFlag(BorderState.TopLeft) && !state.HasFlag(BorderState.Top) && !state.HasFlag(BorderState.Left);
    }

    public static bool IsTopRightOnly(this BorderState state)
    {
        return state.HasFlag(BorderState.TopRight) && !state.HasFlag(BorderState.Top) && !state.HasFlag(BorderState.Right);
    }

    public static bool IsBottomLeftOnly(this BorderState state)
    {
        return state.HasFlag(BorderState.BottomLeft) && !state.HasFlag(BorderState.Bottom) && !state.HasFlag(BorderState.Left);
    }

    public static bool IsBottomRightOnly(this BorderState state)
    {
        return state.HasFlag(BorderState.BottomRight) && !state.HasFlag(BorderState.Bottom) && !state.HasFlag(BorderState.Right);
    }

    /// <summary>
    /// Either left corner is enough here; the Left edge flag itself is not checked.
    /// </summary>
    public static bool HasLeftCorner(this BorderState state)
    {
        return state.HasFlag(BorderState.TopLeft) || state.HasFlag(BorderState.BottomLeft);
    }

    public static bool HasTopCorner(this BorderState state)
    {
        return state.HasFlag(BorderState.TopLeft) || state.HasFlag(BorderState.TopRight);
    }

    public static bool HasRightCorner(this BorderState state)
    {
        return state.HasFlag(BorderState.TopRight) || state.HasFlag(BorderState.BottomRight);
    }

    public static bool HasBottomCorner(this BorderState state)
    {
        return state.HasFlag(BorderState.BottomLeft) || state.HasFlag(BorderState.BottomRight);
    }
}
