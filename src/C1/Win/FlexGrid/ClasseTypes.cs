using System;
using C1.Win.FlexGrid.Util.Styles;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Collections;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Represents a grid range.
    /// </summary>
    public struct CellRange
    {
        internal GridContext Grid;
        internal MergedRangeAnchor Anchor;
        internal CellRange( GridContext fg, int r, int c ) {
            Grid = fg;
            StartRow = EndRow = r;
            StartCol = EndCol = c;
            Anchor = MergedRangeAnchor.None;
        }
        internal CellRange( GridContext fg, int row1, int col1, int row2, int col2 ) {
            Grid = fg;
            this.StartRow = row1;
            this.StartCol = col1;
            this.EndRow = row2 >= 0 ? row2 : row1;
            this.EndCol = col2 >= 0 ? col2 : col1;
            Anchor = MergedRangeAnchor.None;
        }

        /// <summary>
        /// Gets or sets the index of the first row in the range.
        /// </summary>
        public int StartRow {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the index of the first column in the range.
        /// </summary>
        public int StartCol {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the index of the last row in the range.
        /// </summary>
        public int EndRow {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the index of the last column in the range.
        /// </summary>
        public int EndCol {
            get;
            set;
        }

        /// <summary>
        /// Specfies a range containing a single cell.
        /// </summary>
        public bool IsSingleCell {
            get {
                return ( ( StartRow == EndRow ) && ( StartCol == EndCol ) );
            }
        }

        /// <summary>
        /// Specifies a range containing a single column.
        /// </summary>
        public bool IsSingleColumn {
            get {
                return ( ( RightCol - LeftCol ) == 0 );
            }
        }

        /// <summary>
        /// Specifies a range containing a single row.
        /// </summary>
        public bool IsSingleRow {
            get {
                return ( ( BottomRow - TopRow ) == 0 );
            }
        }

        /// <summary>
        /// Indicates whether the range is valid.
        /// </summary>
        public bool IsValid {
            get {
                if( ( StartRow < 0 ) || ( EndRow < 0 ) || ( StartCol < 0 ) || ( EndCol < 0 ) || ( Grid == null ) )
                    return false;
                if( ( Grid.IsInvalidCell( StartRow, StartCol ) ) || ( Grid.IsInvalidCell( EndRow, EndCol ) ) )
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Overridden. 
        /// </summary>
        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Overridden. Determines whether two System.Object instances are equal. 
        /// </summary>
        public override bool Equals( object obj ) {
            if( obj is CellRange ) {
                CellRange cr = (CellRange) obj;
                if( ( this.StartRow == cr.StartRow ) && ( this.EndRow == cr.EndRow ) && ( this.StartCol == cr.StartCol ) && ( this.EndCol == cr.EndCol ) ) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else {
                return base.Equals( obj );
            }
        }

        /// <summary>
        /// Determines whether two System.Object instances are equal. 
        /// </summary>
        /// <param name="lcr">Left CellRange to compare for equality</param>
        /// <param name="rcr">Right CellRange to compare for equality</param>
        public static bool operator ==( CellRange lcr, CellRange rcr ) {
            return lcr.Equals( rcr );
        }

        /// <summary>
        /// Determines whether two System.Object instances are not equal. 
        /// </summary>
        /// <param name="lcr">Left CellRange to compare for inequality</param>
        /// <param name="rcr">Right CellRange to compare for inequality</param>
        public static bool operator !=( CellRange lcr, CellRange rcr ) {
            return !( lcr == rcr );
        }

        /// <summary>
        /// Indicates whether the specified row index is in the range.
        /// </summary>
        /// <param name="row">The row index to test for</param>
        public bool ContainsRow( int row ) {
            if( ( StartRow < 0 ) || ( EndRow < 0 ) ) {
                // this maybe a custom selectionrange
                return false;
            }
            return ( ( ( row >= StartRow ) && ( row <= EndRow ) ) || ( ( row >= EndRow ) && ( row <= StartRow ) ) );
        }

        /// <summary>
        /// Indicates whether the specified column index is in the range.
        /// </summary>
        /// <param name="col">The column index to test for</param>
        public bool ContainsCol( int col ) {
            if( ( StartCol < 0 ) || ( EndCol < 0 ) ) {
                // this maybe a custom selectionrange
                return false;
            }
            return ( ( ( col >= StartCol ) && ( col <= EndCol ) ) || ( ( col >= EndCol ) && ( col <= StartCol ) ) );
        }

        /// <summary>
        /// Indicates whether the specified rangeof row, col is in the range.
        /// </summary>
        /// <param name="row">The row index to test for</param>
        /// <param name="col">The column index to test for</param>
        public bool Contains( int row, int col ) {
            return ( ( ContainsRow( row ) ) && ( ContainsCol( col ) ) );
        }

        /// <summary>
        /// Specifies the index of the first row in the range.
        /// </summary>
        /// <returns>The index of the first row in the range.</returns>
        /// <remarks>Unlike the StartRow member, this property ensures the row index
        /// represents the top row in the range.</remarks>
        public int TopRow {
            get {
                if( StartRow > EndRow )
                    return EndRow;
                return StartRow;
            }
        }

        /// <summary>
        /// Specifies the index of the last row in the range.
        /// </summary>
        /// <returns>The index of the last row in the range.</returns>
        /// <remarks>Unlike the EndRow member, this property ensures the row index represents the
        /// bottom row in the range.</remarks>
        public int BottomRow {
            get {
                if( EndRow < StartRow )
                    return StartRow;
                return EndRow;
            }
        }

        /// <summary>
        /// Specifies the index of the first column in the range.
        /// </summary>
        /// <returns>The index of the first column in the range.</returns>
        /// <remarks>Unlike the StartCol member, this property ensures the column index
        /// represents the left column in the range.</remarks>
        public int LeftCol {
            get {
                if( StartCol > EndCol )
                    return EndCol;
                return StartCol;
            }
        }

        /// <summary>
        /// Specifies the index of the last column in the range.
        /// </summary>
        /// <returns>The index of the last column in the range.</returns>
        /// <remarks>Unlike the EndCol member, this property ensures the column index represents
        /// the right column in the range.</remarks>
        public int RightCol {
            get {
                if( EndCol < StartCol )
                    return StartCol;
                return EndCol;
            }
        }

        /// <summary>
        /// Normalizes the range so that EndRow and EndCol
        /// contain larger values than StartRow and StartCol.
        /// </summary>
        public void Normalize() {
            if( StartRow > EndRow ) {
                int r = StartRow;
                StartRow = EndRow;
                EndRow = r;
            }
            if( StartCol > EndCol ) {
                int c = StartCol;
                StartCol = EndCol;
                EndCol = c;
            }
        }

        /// <summary>
        /// Gets or sets the unformatted contents of the range of cells.
        /// </summary>
        /// <returns>An untyped set of data contained in the range of cells.</returns>
        public object Data {
            get {
                ValidateRange();
                return Grid.GetData( StartRow, StartCol );
            }
            set {
                ValidateRange();
                for( int r = TopRow; r <= BottomRow; r++ ) {
                    for( int c = LeftCol; c <= RightCol; c++ ) {
                        Grid.SetData( r, c, value );
                    }
                }
            }
        }

        /// <summary>
        /// Gets the formatted contents of the range of cells.
        /// </summary>
        /// <returns>The contents of the range of cells after formatting has been performed.</returns>
        public string DataDisplay {
            get {
                ValidateRange();
                return Grid.GetDataDisplay( StartRow, StartCol );
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="CellStyle"/> object that 
        /// controls the appearances of cells in the range.
        /// </summary>
        /// <returns>
        /// The style shared by every cell in the range, or <b>null</b> when the cells differ.
        /// </returns>
        public CellStyle Style {
            get {
                ValidateRange();
                Style style = Grid.GetStyle( StartRow, StartCol );
                for( int r = TopRow; r <= BottomRow; r++ ) {
                    for( int c = LeftCol; c <= RightCol; c++ ) {
                        if( Grid.GetStyle( r, c ) != style )
                            return null;
                    }
                }
                if( style == null )
                    return null;

                return new CellStyle( style );
            }
            set {
                Style style = value != null ? value._style : null;
                for( int r = TopRow; r <= BottomRow; r++ ) {
                    for( int c = LeftCol; c <= RightCol; c++ ) {
                        Grid.SetStyle( r, c, style );
                    }
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="CellStyle"/> object that 
        /// controls the appearances of cells in the range,
        /// creating a new one if the range has none.
        /// </summary>
        public CellStyle StyleNew {
            get {
                ValidateRange();
                CellStyle style = Style;
                if( style != null )
                    return style;
                style = new CellStyle( Grid.Styles.CreateUnnamedStyle() );
                Style = style;
                return style;
            }
        }

        /// <summary>
        /// Gets the style used to display the first cell in the range.
        /// </summary>
        public CellStyle StyleDisplay {
            get {
                ValidateRange();
                return new CellStyle( Grid.GetStyleDisplay( StartRow, StartCol ) );
            }
        }

        /// <summary>
        /// Gets or sets the state of checkbox in the range.
        /// </summary>
        [System.ComponentModel.DefaultValue( CheckEnum.None )]
        public CheckEnum Checkbox {
            get {
                ValidateRange();
                return Grid.GetCheck( StartRow, StartCol );
            }
            set {
                ValidateRange();
                for( int r = TopRow; r <= BottomRow; r++ ) {
                    for( int c = LeftCol; c <= RightCol; c++ ) {
                        Grid.SetCheck( r, c, value );
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets image for a cell in the grid.
        /// </summary>
        public Image Image {
            get {
                ValidateRange();
                return Grid.GetCellImage( StartRow, StartCol );
            }
            set {
                ValidateRange();
                for( int r = TopRow; r <= BottomRow; r++ ) {
                    for( int c = LeftCol; c <= RightCol; c++ ) {
                        Grid.SetCellImage( r, c, value );
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets user object associated with a cell.
        /// </summary>
        public object UserData {
            get {
                ValidateRange();
                return Grid.GetUserData( StartRow, StartCol );
            }
            set {
                ValidateRange();
                for( int r = TopRow; r <= BottomRow; r++ ) {
                    for( int c = LeftCol; c <= RightCol; c++ ) {
                        Grid.SetUserData( r, c, value );
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets contents of the grid as a tab-delimited string.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public string Clip {
            get {
                ValidateRange();
                return Grid.BuildClipString( this, ClipboardCopyModeEnum.DataOnly, false, true );
            }
            set {
                ValidateRange();
                Grid.SetClipString( null, this, value, false, true, true, true );
            }
        }

        /// <summary>
        /// Clears content within the range of cells.
        /// </summary>
        /// <param name="clearFlags">A combination of one or more <see cref="ClearFlags"/>
        /// values that specify which aspects of the range of cells to clear.</param>
        public void Clear( ClearFlags clearFlags ) {
            ValidateRange();
            for( int r = TopRow; r <= BottomRow; r++ ) {
                for( int c = LeftCol; c <= RightCol; c++ ) {
                    Grid.Clear( r, c, clearFlags );
                }
            }
        }

        /// <summary>
        /// Overridden. 
        /// </summary>
        public override string ToString() {
            return string.Format( System.Globalization.CultureInfo.CurrentCulture, "CellRange: ({0},{1})-({2},{3})", StartRow, StartCol, EndRow, EndCol );
        }

        internal void ClearOutside( CellRange rangeToExclude ) {
            var fg = this.Grid.Grid;
            if( fg != null && fg.AllowEditing ) {
                for( int r = StartRow; r <= EndRow; r++ ) {
                    for( int c = StartCol; c <= EndCol; c++ ) {
                        if( !rangeToExclude.Contains( r, c ) && !Grid.ShouldCancelEdit( r, c ) && fg.CanBeginEdit( r, c ) ) {
                            var args = new RowColEventArgs( r, c );
                            fg.OnBeforeEdit( args );
                            if( !args.Cancel ) {
                                fg.RaiseStartEdit( args );
                                if( !args.Cancel ) {
                                    fg.SetData( r, c, null );
                                    fg.OnAfterEdit( args );
                                }
                            }
                        }
                    }
                }
            }
        }

        internal void ClearAll() {
            ClearOutside( Empty );
        }

        internal void ValidateRange() {
            if( !this.IsValid )
                throw new System.ArgumentException( RuntimeStrings.Errors.InvalidCellRange );
        }

        internal CellRange Union( CellRange item ) {
            item.StartRow = Math.Min( this.TopRow, item.TopRow );
            item.EndRow = Math.Max( this.BottomRow, item.BottomRow );

            item.StartCol = Math.Min( this.LeftCol, item.LeftCol );
            item.EndCol = Math.Max( this.RightCol, item.RightCol );

            return item;
        }

        internal bool Intersects( CellRange cellRange ) {
            if( this.BottomRow < cellRange.TopRow )
                return false;
            if( this.TopRow > cellRange.BottomRow )
                return false;
            if( this.RightCol < cellRange.LeftCol )
                return false;
            if( this.LeftCol > cellRange.RightCol )
                return false;
            return true;
        }

        internal CellRange Intersection( CellRange cellRange ) {
            if( !Intersects( cellRange ) )
                return new CellRange( this.Grid, -3, -3 );
            cellRange.StartRow = Math.Max( this.TopRow, cellRange.TopRow );
            cellRange.EndRow = Math.Min( this.BottomRow, cellRange.BottomRow );
            cellRange.StartCol = Math.Max( this.LeftCol, cellRange.LeftCol );
            cellRange.EndCol = Math.Min( this.RightCol, cellRange.RightCol );
            return cellRange;
        }

        internal CellRange Extend( CellRange res ) {
            res.Normalize();
            if( res.StartCol == this.LeftCol && res.EndCol == this.RightCol ) {
                if( res.StartRow == this.TopRow ) {
                    res.StartRow = Math.Min( res.EndRow, this.BottomRow );
                    res.EndRow = Math.Max( res.EndRow, this.BottomRow );
                    return res;
                }
                else if( res.EndRow == this.BottomRow ) {
                    res.EndRow = Math.Max( res.StartRow, this.TopRow );
                    res.StartRow = Math.Min( res.StartRow, this.TopRow );
                    return res;
                }
            }
            if( res.StartRow == this.TopRow && res.EndRow == this.BottomRow ) {
                if( res.StartCol == this.LeftCol ) {
                    res.StartCol = Math.Min( res.EndCol, this.RightCol );
                    res.EndCol = Math.Max( res.EndCol, this.RightCol );
                    return res;
                }
                else if( res.EndCol == this.RightCol ) {
                    res.EndCol = Math.Max( res.StartCol, this.LeftCol );
                    res.StartCol = Math.Min( res.StartCol, this.LeftCol );
                    return res;
                }
            }
            res.StartCol = res.EndCol = res.EndRow = res.StartRow = -1;
            return res;
        }

        internal CellRange Normalized() {
            var result = this;
            result.Normalize();
            return result;
        }

        internal void Expand( int rc, int cc ) {
            var fg = this.Grid;
            if( fg == null )
                return;

            var result = Normalized();

            result.StartRow = Math.Max( 0, StartRow - rc );
            result.EndRow = Math.Min( fg.Rows.Count - 1, EndRow + rc );

            result.StartCol = Math.Max( 0, StartCol - cc );
            result.EndCol = Math.Min( fg.Cols.Count - 1, EndCol + cc );

            this = result;
        }

        internal static readonly CellRange Empty = new CellRange( null, -1, -1 );
    }

    /// <summary>
    /// Represents a collection of selection ranges in the grid.
    /// </summary>
    public class CellRangeCollection : System.Collections.IEnumerable
    {
        ArrayList ranges;
        C1FlexGrid grid;
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return ranges.GetEnumerator();
        }

        /// <summary>
        /// Initializes a new instance of the RangeCollection class.
        /// </summary>
        /// <param name="flexGrid">The RangeCollection to represent.</param>
        public CellRangeCollection( C1FlexGrid flexGrid ) {
            grid = flexGrid;
            ranges = new ArrayList();
        }

        /// <summary>
        /// Gets the CellRange at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the CellRange to get.</param>
        /// <returns>A CellRange object.</returns>
        public CellRange this[int index]
        {
            get {
                return (CellRange) ranges[index];
            }
        }

        /// <summary>
        /// Gets the number of elements contains in the collection.
        /// </summary>
        public int Count
        {
            get {
                return ranges.Count;
            }
        }

        /// <summary>
        /// Overloaded. Adds a range object to the end of the collection.
        /// </summary>
        /// <param name="topRow">Row of upper range corner.</param>
        /// <param name="leftCol">Columns of left range corner.</param>
        /// <param name="bottomRow">Row of bottom range corner.</param>
        /// <param name="rightCol">Columns of right range corner.</param>
        /// <returns>The position into which the new element was inserted.</returns>
        public int Add( int topRow, int leftCol, int bottomRow, int rightCol ) {
            return Add( grid.GetCellRange( topRow, leftCol, bottomRow, rightCol ) );
        }

        /// <summary>
        /// Overloaded. Adds a range object to the end of the collection.
        /// </summary>
        /// <param name="value">The CellRange to add to the collection.</param>
        /// <returns>The position into which the new element was inserted.</returns>
        public int Add( CellRange value ) {
            value.Normalize();
            return Add( value, false );
        }

        /// <summary>
        /// Overloaded. Adds a range object to the end of the collection.
        /// </summary>
        /// <param name="topRow">Row of upper range corner.</param>
        /// <param name="leftCol">Columns of left range corner.</param>
        /// <param name="bottomRow">Row of bottom range corner.</param>
        /// <param name="rightCol">Columns of right range corner.</param>
        /// <param name="clearOverlappingRanges">True if items that cover
        /// this range should be deleted from the collection.</param>
        /// <returns>The position into which the new element was inserted.</returns>
        public int Add( int topRow, int leftCol, int bottomRow, int rightCol, bool clearOverlappingRanges ) {
            return Add( grid.GetCellRange( topRow, leftCol, bottomRow, rightCol ), clearOverlappingRanges );
        }

        /// <summary>
        /// Overloaded. Adds a range object to the end of the collection.
        /// </summary>
        /// <param name="value">The CellRange to add to the collection.</param>
        /// <param name="clearOverlappingRanges">True if items that cover
        /// this range should be deleted from the collection.</param>
        /// <returns>The position into which the new element was inserted.</returns>
        public int Add( CellRange value, bool clearOverlappingRanges ) {
            if( clearOverlappingRanges ) {
                for( int c = 0; c < Count; c++ ) {
                    if( value.Intersects( this[c] ) ) {
                        RemoveAt( c );
                        c--;
                    }
                }
            }
            int i = ranges.Add( value );
            RefreshCustomMerging();
            return i;
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        public void Clear() {
            ranges.Clear();
            RefreshCustomMerging();
        }

        /// <summary>
        /// Determines whether an element is in the list.
        /// </summary>
        /// <param name="item">The CellRange to locate in the collection</param>
        /// <returns>True if the item is found in the collection, false otherwise.</returns>
        public bool Contains( CellRange item ) {
            return ranges.Contains( item );
        }

        /// <summary>
        /// Returns the index of a specified element.
        /// </summary>
        /// <param name="item">The CellRange to locate in the collection.</param>
        /// <returns>If the item is found in the collection, the value is the index value
        /// of the item. If the item is not found in the collection, the value is
        /// -1.</returns>
        public int IndexOf( CellRange item ) {
            return ranges.IndexOf( item );
        }

        /// <summary>
        /// Returns the index of a range object that contains the specified row and column.
        /// </summary>
        /// <param name="row">The row index to locate in the collection.</param>
        /// <param name="col">The column index to locate in the collection.</param>
        /// <returns>If the row and column are found in the collection, the value is the index value
        /// of the item. If the row and column are not found in the collection, the value is
        /// -1.</returns>
        public int IndexOf( int row, int col ) {
            for( int i = 0; i < Count; i++ ) {
                if( this[i].Contains( row, col ) )
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="value">The CellRange to insert into the collection.</param>
        public void Insert( int index, CellRange value ) {
            ranges.Insert( index, value );
            RefreshCustomMerging();
        }

        /// <summary>
        /// Removes the first occurrance of the specific CellRange from the collection.
        /// </summary>
        /// <param name="obj">The CellRange to remove from the collection.</param>
        public void Remove( CellRange obj ) {
            ranges.Remove( obj );
            RefreshCustomMerging();
        }

        /// <summary>
        /// Removes the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        public void RemoveAt( int index ) {
            ranges.RemoveAt( index );
            RefreshCustomMerging();
        }

        void RefreshCustomMerging() {
            if( grid.AllowMerging == AllowMergingEnum.Custom ) {
                grid.AllowMerging = AllowMergingEnum.None;
                grid.AllowMerging = AllowMergingEnum.Custom;
            }
        }
    }
}
