// Stand-in for the maker's WinForms helper library (C1.Win.Util): the arguments of an event raised
// when the bounds of a control or element change.
using System;
using System.Drawing;

namespace C1.Win.Util
{
    /// <summary>
    /// Gives the bounds before and after a change.
    /// </summary>
    public class BoundsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance with the old and the new bounds.
        /// </summary>
        public BoundsChangedEventArgs(Rectangle oldValue, Rectangle newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// Gets the bounds before the change.
        /// </summary>
        public Rectangle OldValue { get; private set; }

        /// <summary>
        /// Gets the bounds after the change.
        /// </summary>
        public Rectangle NewValue { get; private set; }
    }
}
