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
    }

    /// <summary>Primary direction of traversal of a table.</summary>
    public enum RowOrColumnMajor
    {
        /// <summary>Row by row.</summary>
        RowMajor = 0,
    }

    /// <summary>Kind of change of the element tree that a structure event reports.</summary>
    public enum StructureChangeType
    {
        /// <summary>A child was added.</summary>
        ChildAdded = 0,
    }
}
