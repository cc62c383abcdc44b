using System;
using System.Collections;
using System.ComponentModel;

namespace C1.Win.FlexGrid
{
    public partial class Row
    {
        #region Cell extras
        /// <summary>
        /// The extras of the cells of this row (<see cref="CellData"/> per column storage slot).
        /// </summary>
        internal ArrayList cellData;
        #endregion

        #region Row kinds
        /// <summary>
        /// Gets whether this row is a footer (group) row of the grid's footers.
        /// </summary>
        internal bool IsGroupRow
        {
            get
            {
                C1FlexGridBase grid = parentCollection?.Grid;
                return grid != null && grid.Footers != null && grid.Footers.FooterRows.Contains(this);
            }
        }

        /// <summary>
        /// Gets whether this row is added by the grid itself (footer, new-row placeholder or
        /// detail row) rather than holding data.
        /// </summary>
        internal bool IsInternal
        {
            get { return IsNew || this is DetailRow || IsGroupRow; }
        }

        /// <summary>
        /// Gets whether this row takes no part in the outline (it gets no indent).
        /// </summary>
        internal bool IsOutlineExcluded
        {
            get { return this is DetailRow || IsGroupRow; }
        }

        /// <summary>
        /// Gets the width of this row when rows are laid out as columns.
        /// </summary>
        internal int LayoutWidth
        {
            get { return SizeDisplay; }
        }
        #endregion

        #region Tree
        /// <summary>
        /// Expands this node row, so no row stays hidden by it while the outline is rewired; a
        /// row that has left the grid only loses its collapsed state.
        /// </summary>
        internal void ClearCollapsed()
        {
            if ((flags & RowFlags.Collapsed) == 0)
                return;
            bool attached = parentCollection != null && parentCollection._list.Contains(this);
            if (attached && IsNode)
                Node.Collapsed = false;
            else
                SetFlag(RowFlags.Collapsed, false);
        }

        /// <summary>
        /// Makes the visibility of the children of this node follow its collapsed state (after
        /// children were added or moved under it).
        /// </summary>
        internal void SyncChildVisibility()
        {
            if (!IsNode)
                return;
            bool hide = (flags & (RowFlags.Collapsed | RowFlags.HiddenByParent)) != 0;
            bool changed = false;
            foreach (Row child in Children)
            {
                if (child.SetFlag(RowFlags.HiddenByParent, hide))
                    changed = true;
                if (child.IsNode)
                    child.SyncChildVisibility();
            }
            if (changed && parentCollection != null)
                parentCollection.Invalidate();
        }

        /// <summary>
        /// Before this node row is removed: its child nodes move up to its parent node (or
        /// become roots), so the outline below it stays linked.
        /// </summary>
        internal void MoveChildrenToParent()
        {
            if (!IsNode)
                return;
            Row parent = ParentRow;
            foreach (Row child in Children.ToArray())
            {
                if (parent != null)
                    child.MoveUnder(parent);
                else
                    RemoveChild(child);
            }
        }

        /// <summary>
        /// Before this node row is removed: it leaves the child list of its parent node.
        /// </summary>
        internal void DetachFromParent()
        {
            if (IsNode)
                RemoveFromParent();
        }
        #endregion
    }
}
