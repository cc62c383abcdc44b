using C1.Win.FlexGrid.Util.BaseControls;

#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

#endregion

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Represents a detail row of the <see cref="RowWithDetails"/>. Contains an arbitrary <see cref="System.Windows.Forms.Control"/> object as the <see cref="DetailControl"/>.
    /// </summary>
    public class DetailRow : Row, IDisposable
    {
        /// <summary>
        /// Makes Dispose idempotent: a second call returns at once.
        /// </summary>
        private bool _disposed;
        private RowWithDetails _parent;
        // Used to properly locate row detail if it contains scrollbars.
        private Control _containerControl;
        // Custom row details.
        private Control _detailControl;
        /// <summary>
        /// Theme last stored by ShouldNotCreateControl, read and written through DetailData.
        /// </summary>
        private object _appliedTheme;

        /// <summary>
        /// On a detail row, the DetailVisible flag is set whenever its control is disposed and
        /// cleared just before one is created. A new detail row therefore starts in the same state
        /// as after a collapse.
        /// </summary>
        internal DetailRow(RowCollection rows)
            : base(rows)
        {
            SetFlag(RowFlags.DetailVisible, true);
        }

        #region Dispose
        /// <summary>
        /// Releases all resources used by this <see cref="DetailRow"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="DetailRow"/> and optionally release the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_containerControl")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_detailControl")]
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                // The detail is disposed first, then its container.
                if (_detailControl != null) _detailControl.Dispose();
                if (_containerControl != null) _containerControl.Dispose();
            }

            _disposed = true;
        }
        #endregion

        /// <summary>
        /// Gets or sets detail row's parent with details.
        /// </summary>
        public RowWithDetails Parent
        {
            get
            {return _parent;}
            internal set
            {
                // The equality check ends the mutual assignment with RowWithDetails.DetailRow,
                // whose setter assigns Parent back; without it the two setters would recurse
                // forever. Setting null leaves the old parent's DetailRow as it was.
                if (_parent == value) return;
                _parent = value;
                if (_parent == null) return;
                _parent.DetailRow = this;
            }
        }

        internal object DetailData
        {
            get { return _appliedTheme; }
            private set { _appliedTheme = value; }
        }

        /// <summary>
        /// Builds the detail control through the grid's RowDetailProvider and hosts it in a
        /// container inside the grid. Returns without creating anything when the row is not in a
        /// C1FlexGrid, there is no provider, or the provider returns null, a non-Control or a
        /// disposed control.
        /// </summary>
        internal void CreateDetailControl()
        {
            var rows = parentCollection as RowCollection;
            if (rows == null) return;

            var grid = rows.Grid as C1FlexGrid;
            if (grid == null) return;

            // save theme of the grid
            object appliedTheme = grid.AppliedTheme;

            // if there is a container control and the theme remains same, don't recreate the control. Instead reapply the theme
            if (this.ShouldNotCreateControl(appliedTheme)) return;

            // Fixed rows and indexes past the end never get a detail control.
            var gridRow = Index;
            if (rows.Fixed > gridRow || gridRow >= rows.Count) return;

            // Here we can create detail control.
            var provider = grid.RowDetailProvider;
            if (provider == null) return;

            // The provider receives the grid and the row index. Its result must be a Control that
            // also offers Setup and UpdateSize, because both are called on it.
            var detailControl = provider(grid, gridRow);
            if (detailControl == null) return;

            _detailControl = detailControl as Control;
            if (_detailControl == null || _detailControl.IsDisposed) return;

            // Both controls stay hidden while they are parented, set up, themed and sized, and are
            // shown only after ResizeDetailControl has placed them.
            _detailControl.Visible = false;
            // The container clips the detail. The detail sits at a negative offset inside it, so
            // the part lying under fixed rows or fixed columns is cut off.
            _containerControl = new Control();
            _containerControl.Visible = false;
            _containerControl.Controls.Add(_detailControl);
            grid.Controls.Add(_containerControl);
            // Setup runs once the control is inside the grid's control tree and before theme and
            // size are applied, so sizing sees whatever Setup produced.
            detailControl.Setup(grid, gridRow);
            this.ApplyAppliedTheme(appliedTheme);
            ResizeDetailControl();
            _detailControl.Visible = true;
            _containerControl.Visible = true;
        }

        /// <summary>
        /// Resizes internal container control to the correct size.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ResizeDetailControl()
        {
            var rows = parentCollection as RowCollection;
            if (rows == null) return;

            var gridRow = Index;
            if (rows.Fixed > gridRow || gridRow >= rows.Count) return;

            var grid = rows.Grid as C1FlexGrid;
            if (grid == null) return;

            if (_detailControl == null || _detailControl.IsDisposed) return;
            var detailControl = _detailControl as IC1FlexGridRowDetail;
            if (detailControl == null) return;

            // frozenColumnIndex is the first scrollable column. With no scrollable column the
            // method returns and the row height stays unchanged.
            var gridFixedCols = grid.Cols.Fixed;
            var gridFrozenCols = grid.Cols.Frozen;
            var frozenColumnIndex = gridFixedCols + gridFrozenCols;

            if (frozenColumnIndex >= grid.Cols.Count) return;

            var rowDetailOffsets = Size.Empty;
            // calculating location of the row detail
            var rect = grid.GetCellRectDisplay(gridRow, grid.Cols.Fixed);
            var rowDetailLocation = rect.Location;
            // if there are fixed row on the top we need to count them as well
            var fixedRowRect = Rectangle.Empty;
            var frozenRowIndex = grid.Rows.Fixed + grid.Rows.Frozen;
            if (frozenRowIndex > 0 && grid.Cols.Count > 0)
            {
                fixedRowRect = grid.GetCellRectDisplay(frozenRowIndex - 1, 0);
            }

            // When the row is scrolled partly under the fixed or frozen rows, the container starts
            // at their bottom edge and the detail is shifted up by the overlap. Example: the rows
            // end at Y=40 and the row starts at Y=25, so the offset is 15, the container sits at
            // Y=40 and the detail at Y=-15 inside it.
            if (fixedRowRect.Bottom > rowDetailLocation.Y)
            {
                rowDetailOffsets.Height = fixedRowRect.Bottom - rowDetailLocation.Y;
                rowDetailLocation.Y = fixedRowRect.Bottom;
            }

            // if grid has frozen columns we need to count them at the location of the row detail
            var frozenColumnRect = Rectangle.Empty;
            if (gridFixedCols > 0 && grid.Rows.Count > 0)
            {
                // Measured on row 0, so the edge of the last fixed column is taken from the first
                // row.
                frozenColumnRect = grid.GetCellRectDisplay(0, gridFixedCols - 1);
            }

            // Left-to-right with unfrozen details: whatever lies left of the fixed columns' right
            // edge is clipped, in the same way as the vertical overlap.
            if (!grid.AreRowDetailsFrozen && !grid.IsRightToLeftLayout && frozenColumnRect.Right > rowDetailLocation.X)
            {
                rowDetailOffsets.Width = frozenColumnRect.Right - rowDetailLocation.X;
                rowDetailLocation.X = frozenColumnRect.Right;
            }
            else if (!grid.AreRowDetailsFrozen && grid.IsRightToLeftLayout && rect.Right > frozenColumnRect.X)
            {
                // Right-to-left: the offset is how far the row reaches past the fixed columns'
                // left edge, and the container is placed at the last column's X.
                rowDetailOffsets.Width = rect.Right - frozenColumnRect.X;
                rowDetailLocation.X = grid.GetCellRectDisplay(gridRow, grid.Cols.Count - 1).X;
            }
            else
            {
                // Frozen details are anchored at the fixed columns' edge. In right-to-left layout
                // they end at that edge, so they start one detail width to its left.
                rowDetailLocation.X = grid.IsRightToLeftLayout ? frozenColumnRect.X - _detailControl.Width : frozenColumnRect.Right;
            }

            // In right-to-left layout the detail sits at the container's left edge, so the narrower
            // container trims its right side instead of its left.
            _detailControl.Location = grid.IsRightToLeftLayout ? new Point(0, -rowDetailOffsets.Height) : new Point(-rowDetailOffsets.Width, -rowDetailOffsets.Height);

            int frozenColumnsWidth = 0;
            if (gridFrozenCols > 0 && grid.Cols.Count > 0)
            {
                int i = gridFixedCols;
                int j = frozenColumnIndex - 1;
                frozenColumnsWidth = grid.Cols[j].Right - grid.Cols[i].Left + grid.ScrollPosition.X;
            }

            // Adds the span from the first scrollable column to the right edge of the last column,
            // less one pixel. Cols[frozenColumnIndex] exists because of the earlier count check.
            frozenColumnsWidth += grid.Cols[grid.Cols.Count - 1].Right - grid.Cols[frozenColumnIndex].Left - 1;

            // in right-to-left layout we need to adjust location
            if (grid.IsRightToLeftLayout)
            {
                rowDetailLocation.X += _detailControl.Width - frozenColumnsWidth;
            }

            // The detail gets the computed width and its current height. It may change its height
            // here, so the sizes below are read afterwards.
            detailControl.UpdateSize(grid, gridRow, new Size(frozenColumnsWidth, _detailControl.Height));

            // The container is smaller than the detail by the clipped amounts, so those parts stay
            // hidden.
            _containerControl.Size = new Size(_detailControl.Width - rowDetailOffsets.Width, _detailControl.Height - rowDetailOffsets.Height);
            _containerControl.Location = rowDetailLocation;

            // Example: a detail 120 pixels high gives a row height of 121.
            this.Height = _detailControl.Height + 1;
        }

        internal bool IsDetailFocused()
        {
            // ContainsFocus is also true when a child of the detail has focus.
            return _detailControl != null && !_detailControl.IsDisposed && _detailControl.ContainsFocus;
        }

        /// <summary>
        /// Tells the detail it is being removed, then disposes it and its container and detaches
        /// both from their parents. Returns without touching anything for fixed or out-of-range
        /// rows, or when the control does not implement IC1FlexGridRowDetail.
        /// </summary>
        internal void DisposeDetailControl()
        {
            var rows = parentCollection as RowCollection;
            if (rows == null) return;

            var gridRow = Index;
            if (rows.Fixed > gridRow || gridRow >= rows.Count) return;

            var grid = rows.Grid as C1FlexGrid;
            if (grid == null) return;

            if (_detailControl == null) return;
            var detailControl = _detailControl as IC1FlexGridRowDetail;
            if (detailControl == null) return;

            // Removing is called while the control is still alive and parented, before any
            // disposal.
            detailControl.Removing(grid, gridRow);
            _detailControl.Dispose();
            _containerControl.Controls.Remove(_detailControl);
            _detailControl = null;

            _containerControl.Dispose();
            grid.Controls.Remove(_containerControl);
            _containerControl = null;
        }

        private void ApplyAppliedTheme(object appliedTheme)
        {
            // A null theme applies nothing, so a control themed earlier keeps its look.
            if (appliedTheme != null)
            {
                ThemeReader theme = new ThemeReader(appliedTheme);
                theme.ApplyThemeToControlTree(_detailControl);
            }
        }

        /// <summary>
        /// Returns true when a live control is kept: it is re-themed, the stored theme is updated
        /// and the control is resized. If a theme was stored but the grid now has none, the control
        /// is disposed and false is returned, so a fresh control without that theme gets created;
        /// applying a null theme would change nothing. Also returns false when there is no live
        /// control.
        /// </summary>
        private bool ShouldNotCreateControl(object appliedTheme)        
        {
            if (_detailControl != null && !_detailControl.IsDisposed)
            {
                ApplyAppliedTheme(appliedTheme);
                if ((DetailData == null) || (appliedTheme != null))
                {
                    DetailData = appliedTheme;
                    ResizeDetailControl();
                    return true;
                }
                else
                {
                    DetailData = null;
                    DisposeDetailControl();
                }
            }

            return false;
        }
    } // class DetailRow

} // namespace
