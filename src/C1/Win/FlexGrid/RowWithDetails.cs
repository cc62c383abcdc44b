/*
 * A data row that owns a DetailRow and switches its details between collapsed and expanded.
 * Setting Collapsed runs Expand or Collapse: these raise the grid's before and after
 * notifications, stop if the first is cancelled, change flags inside BeginUpdate/EndUpdate, and
 * have the detail row build or dispose its hosted control. Setting DetailVisible goes through
 * HideDetail or ShowDetail, which raise no notifications and leave the detail row untouched while
 * this row is collapsed. Each operation quietly does nothing when the row has no RowCollection, or
 * its index lies among the fixed rows or past the count.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

#endregion

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Represents a data row of the grid with an associated <see cref="DetailRow"/>.
    /// </summary>
    public class RowWithDetails : Row
    {
        /// <summary>
        /// Linked both ways with DetailRow.Parent; the two setters keep the pair consistent.
        /// </summary>
        private DetailRow _detailRow;

        internal RowWithDetails(RowCollection rows)
            : base(rows)
        {
            // A new row starts collapsed, so its detail control is only built once it is expanded.
            SetFlag(RowFlags.Collapsed, true);
        }

        #region Public properties

        /// <summary>
        /// Gets or sets row's detail row.
        /// </summary>
        public DetailRow DetailRow
        {
            get
            { return _detailRow;}
            internal set
            {
                // This equality check ends the mutual assignment. Setting DetailRow = d calls
                // d.Parent = this, whose setter sets this.DetailRow = d again, which returns here
                // because the value is unchanged.
                if (_detailRow == value) return;
                _detailRow = value;
                if (_detailRow == null) return;
                _detailRow.Parent = this;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the row details are collapsed or not.
        /// </summary>
        [Browsable(false),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
         EditorBrowsable(EditorBrowsableState.Never)]
        public bool Collapsed
        {
            get { return ((flags & RowFlags.Collapsed) != 0); }
            set
            {
                if (value)
                {
                    Collapse();
                }
                else
                {
                    Expand();
                }
            }
        }
        #endregion

        #region Helpers

        private void Expand()
        {
            var rows = parentCollection as RowCollection;
            if (rows == null) return;

            var rowIndex = Index;
            // For example, with one fixed row, index 0 (the header) returns here, as does any
            // index equal to or above rows.Count.
            if (rows.Fixed > rowIndex || rowIndex >= rows.Count) return;

            var detailRow = _detailRow;
            if (_detailRow == null) return;

            var grid = rows.Grid as C1FlexGrid;
            if (grid == null) return;

            // Column -1 marks the event as applying to the whole row.
            var args = new RowColEventArgs(rowIndex, -1);
            grid.OnBeforeCollapse(args);
            // A handler that sets Cancel leaves the flags and the detail control unchanged.
            if (args.Cancel) return;

            grid.BeginUpdate();
            SetFlag(RowFlags.Collapsed, false);
            // The control is built only when this row's own DetailVisible flag is cleared.
            if (!DetailVisible)
            {
                detailRow.SetFlag(RowFlags.DetailVisible, false);
                detailRow.CreateDetailControl();
            }
            grid.EndUpdate();
            grid.OnAfterCollapse(args);
        }

        private void Collapse()
        {
            var rows = parentCollection as RowCollection;
            if (rows == null) return;

            var rowIndex = Index;
            if (rows.Fixed > rowIndex || rowIndex >= rows.Count) return;

            var detailRow = _detailRow;
            if (_detailRow == null) return;

            var grid = rows.Grid as C1FlexGrid;
            if (grid == null) return;

            var args = new RowColEventArgs(rowIndex, -1);
            grid.OnBeforeCollapse(args);
            if (args.Cancel) return;

            grid.BeginUpdate();
            SetFlag(RowFlags.Collapsed, true);
            detailRow.SetFlag(RowFlags.DetailVisible, true);
            // Removes and disposes the hosted control and its container from the grid.
            detailRow.DisposeDetailControl();
            grid.OnAfterCollapse(args);
            grid.EndUpdate();
        }

        internal bool DetailVisible
        {
            get { return ((flags & RowFlags.DetailVisible) != 0); }
            set
            {
                if (value)
                {
                    ShowDetail();
                }
                else
                {
                    HideDetail();
                }
            }
        }

        private void HideDetail()
        {
            var rows = parentCollection as RowCollection;
            if (rows == null) return;

            var rowIndex = Index;
            if (rows.Fixed > rowIndex || rowIndex >= rows.Count) return;

            // The flag is stored even when there is no detail row or the row is collapsed, so it
            // takes effect on the next Expand.
            this.SetFlag(RowFlags.DetailVisible, false);
            var detailRow = _detailRow;
            if (detailRow == null) return;
            if (Collapsed) return;

            detailRow.SetFlag(RowFlags.DetailVisible, false);
            detailRow.CreateDetailControl();
        }

        private void ShowDetail()
        {
            var rows = parentCollection as RowCollection;
            if (rows == null) return;

            var rowIndex = Index;
            if (rows.Fixed > rowIndex || rowIndex >= rows.Count) return;

            // As in HideDetail, the flag is kept before the early returns below.
            this.SetFlag(RowFlags.DetailVisible, true);
            var detailRow = _detailRow;
            if (detailRow == null) return;
            if (Collapsed) return;

            detailRow.SetFlag(RowFlags.DetailVisible, true);
            detailRow.DisposeDetailControl();
        }
        #endregion
    } // class RowWithDetails

} // namespace
