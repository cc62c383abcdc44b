// Stand-in for the framework's UIAutomationTypes assembly (Mono has none): the enumerations that
// the pattern interfaces and automation events take.
namespace System.Windows.Automation
{
    /// <summary>Amount to scroll by in the Scroll pattern.</summary>
    public enum ScrollAmount
    {
        /// <summary>Scroll back by a page.</summary>
        LargeDecrement = 0,
        /// <summary>Scroll back by a line.</summary>
        SmallDecrement = 1,
        /// <summary>Do not scroll.</summary>
        NoAmount = 2,
        /// <summary>Scroll forward by a page.</summary>
        LargeIncrement = 3,
        /// <summary>Scroll forward by a line.</summary>
        SmallIncrement = 4,
    }

    /// <summary>State of a toggle control.</summary>
    public enum ToggleState
    {
        /// <summary>Not checked.</summary>
        Off = 0,
        /// <summary>Checked.</summary>
        On = 1,
        /// <summary>Neither checked nor unchecked.</summary>
        Indeterminate = 2,
    }

    /// <summary>Primary direction of traversal of a table.</summary>
    public enum RowOrColumnMajor
    {
        /// <summary>Row by row.</summary>
        RowMajor = 0,
        /// <summary>Column by column.</summary>
        ColumnMajor = 1,
        /// <summary>Not known.</summary>
        Indeterminate = 2,
    }

    /// <summary>State of an element that can expand and collapse.</summary>
    public enum ExpandCollapseState
    {
        /// <summary>No children shown.</summary>
        Collapsed = 0,
        /// <summary>All children shown.</summary>
        Expanded = 1,
        /// <summary>Some children shown.</summary>
        PartiallyExpanded = 2,
        /// <summary>The element has no children to show.</summary>
        LeafNode = 3,
    }

    /// <summary>Kind of change of the element tree that a structure event reports.</summary>
    public enum StructureChangeType
    {
        /// <summary>A child was added.</summary>
        ChildAdded = 0,
        /// <summary>A child was removed.</summary>
        ChildRemoved = 1,
        /// <summary>The children were invalidated.</summary>
        ChildrenInvalidated = 2,
        /// <summary>Several children were added.</summary>
        ChildrenBulkAdded = 3,
        /// <summary>Several children were removed.</summary>
        ChildrenBulkRemoved = 4,
        /// <summary>The children were reordered.</summary>
        ChildrenReordered = 5,
    }
}
