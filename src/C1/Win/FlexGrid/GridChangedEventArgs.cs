using System;

namespace C1.Win.FlexGrid
{
	/// <summary>Contains Information about GridChanged event.</summary>
	public class GridChangedEventArgs : EventArgs
	{
        internal GridChangedEventArgs(GridChangedTypeEnum type)
        {
            // -1 in all four coordinates means the event names no cell range, only a change type.
            _r1 = _r2 = _c1 = _c2 = -1;
            _type = type;
        }

        /// <summary>
        /// Parameter order is row, column, row, column, unlike the field declaration order; callers
        /// must pass the start cell before the end cell.
        /// </summary>
        internal GridChangedEventArgs(GridChangedTypeEnum type, int r1, int c1, int r2, int c2)
        {
            _r1 = r1;
            _c1 = c1;
            _r2 = r2;
            _c2 = c2;
            _type = type;
        }

        internal GridChangedEventArgs(GridChangedTypeEnum type, int r, int c)
        {
            _r1 = r;
            _c1 = c;
            // A single-cell change leaves EndRow and EndColumn at -1 rather than repeating the
            // start cell, so handlers must check for -1 before treating the event as a range.
            _r2 = _c2 = -1;
            _type = type;
        }

        private readonly GridChangedTypeEnum _type;
        private readonly int _r1;
        private readonly int _c1;
        private readonly int _r2;
        private readonly int _c2;

        /// <summary>Gets a <see cref="GridChangedTypeEnum"/> value that stands for type of the GridChanged event.</summary>
        public GridChangedTypeEnum GridChangedType
        {
            get { return _type; }
        }

        /// <summary>
        /// Row index of first cell in range.
        /// </summary>
        public int StartRow { get { return _r1; } }

        /// <summary>
        /// Column index of first cell in range.
        /// </summary>
        public int StartColumn { get { return _c1; } }

        /// <summary>
        /// Row index of second cell in range.
        /// </summary>
        public int EndRow { get { return _r2; } }

        /// <summary>
        /// Column index of second cell in range.
        /// </summary>
        public int EndColumn { get { return _c2; } }
	}
}
