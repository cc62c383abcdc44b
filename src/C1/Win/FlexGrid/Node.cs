using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Linq;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// The Node class represents each node in a C1FlexGrid outline.
	/// </summary>
	public class Node
	{
        private Row _row;

        internal Node(Row row)
        {
            // Only outline rows may be wrapped; a Node over a plain data row is rejected at
            // construction.
            if (!row.IsNode)
                throw new ArgumentException(RuntimeStrings.Errors.SourceRowNotNode);
            _row = row;
        }
        /// <summary>
        /// Gets or sets the node's level in the outline.
        /// </summary>
        /// <remarks>
        /// This property allows to change the level of a node. Changing the 
        /// level of a parent node also changes the level of its subordinate nodes.
        /// <para/>
        /// The code sample illustrates how the level of the first node in the grid 
        /// changes when a user clicks the corresponding button.
        /// </remarks>
        /// <example>
        /// <code language="VB">
        /// Private Sub _btnLevel_Click(ByVal sender As System.Object, ByVal e As System.EventArgs) Handles _btnLevel.Click
        /// ' Change the level of the first node
        /// _flex.Rows(0).Node.Level = (_flex.Rows(0).Node.Level + 1) Mod 4
        /// End Sub
        /// </code>
        /// <code language="cs">
        /// private void _btnLevel_Click (object sender, System.EventArgs e)
        /// {
        ///     // Change the level of the first node
        ///     _flex.Rows[0].Node.Level = (_flex.Rows[0].Node.Level + 1) % 4;
        /// }
        /// </code>
        /// </example>
        [DefaultValue(0)]
		public int Level
        {
            get { return _row.level; }
            set
            {
                // The compare casts to short like the stored level, so values that differ only
                // above 16 bits count as equal and the setter returns early.
                if (_row.level == (short)value)
                    return;

                var grid = _row.Owner;
                if (value >= 0)
                {
                    // A root node that becomes nested is attached to the parent found by walking
                    // back from the row above, rather than through the general re-parenting path.
                    if (Row.level == 0 && value > 0)
                    {
                        Row prev = Row.Index > 0 ? grid.Rows[Row.Index - 1] : null;
                        if (prev != null && prev.IsNode)
                        {
                            // GetRowForAdd may return null when no ancestor fits; the level is
                            // still set, and the node is left without a parent link.
                            Row add = GetRowForAdd(prev, value);
                            if (add != null)
                                add.AddChild(Row);

                            _row.level = (short)value;
                        }
                        else
                        {
                            _row.level = (short)value;
                            RefreshParent();
                        }
                    }
                    else
                    {
                        // The row is collapsed first so child rows are not left hidden or shown
                        // inconsistently while parents are rewired.
                        Row.ClearCollapsed();
                        bool isDeeper = _row.level < value;
                        _row.level = (short)value;

                        // On a deeper level the first child gets a new parent; the remaining
                        // children follow it to its new parent, or are detached when it has none.
                        if (isDeeper && Row.Children.Count > 0)
                        {
                            // getting first child
                            Row first = Row.Children.First();

                            Row.RemoveChild(first);
                            first.Node.RefreshParent();

                            // move children
                            if (first.ParentRow != null)
                            {
                                // move all children together to the same place
                                foreach (Row child in Row.Children.ToList())
                                    child.MoveUnder(first.ParentRow);
                            }
                            else
                            {
                                // detach the remaining children
                                foreach (Row child in Row.Children.ToList())
                                    this.Row.RemoveChild(child);
                            }
                        }

                        // change node/parent and reset childrens parent
                        RefreshParent();
                        // After re-parenting this node, each direct child is pointed back at it so
                        // the parent links match the new level.
                        foreach (Node nt in Row.Node.Nodes)
                            nt.Row.MoveUnder(Row);
                    }
                }
                else
                {
                    // Negative levels are stored without any tree rewiring.
                    _row.level = (short)value;
                }

                // Visibility follows the new parent's collapsed state, so moving under a collapsed
                // parent hides the row.
                if(this.Parent != null)
                    this.Row.SetFlag(RowFlags.HiddenByParent, Parent.Collapsed);

                // repainting
                if (grid._eventsBlocked <= 0)
                {
                    // The tree is rebuilt and repainted only when events are not blocked; batched
                    // edits rely on the caller to refresh later.
                    _row.Owner.EnsureTree();
                    _row.Owner.OnGridChanged(GridChangedTypeEnum.RepaintGrid);
                }
            }
		}

        /// <summary>
        /// Re-attaches this row to the parent derived from current row order and levels; a root
        /// node is left as it is.
        /// </summary>
        internal void RefreshParent()
        {
            Node parent = this.Parent;
            if (parent != null)
            {
                parent.Row.AddChild(this.Row);
                // Parent visibility is only enforced outside a batch update, to avoid repeated
                // work while rows are in flux.
                if(this.Row.Grid.UpdateDepth == 0)
                    parent.Row.SyncChildVisibility();
            }
        }
        // Find row to add
        private Row GetRowForAdd(Row prev, int level)
        {
            Row row;
            if (prev.level > level)
            {
                if (prev.ParentRow == null)
                    return null;

                row = GetRowForAdd(prev.ParentRow, level);
            }
            else if (prev.level == level)
            {
                row = prev.ParentRow;
            }
            else
            {
                row = prev;
            }
            return row;
        }

        /// <summary>
        /// Gets or sets whether the node is collapsed (<b>True</b>) or expanded 
        /// (<b>False</b>).
        /// </summary>
        /// <remarks>
        /// When a node is collapsed, only it shows in the outline. Otherwise, all its 
        /// subordinate nodes show.
        /// <para/>
        /// You can expand all the nodes in the whole outline using the
        /// <see cref="C1FlexGrid.Row.Collapsed"/> property of the row.
        /// </remarks>
        [DefaultValue(false)]
		public bool Collapsed
		{
			get
			{
				return (_row.flags & RowFlags.Collapsed) != 0;
			}
			set
			{
				if(Collapsed == value)
					return;

                // The index is taken before any change so the Before and After events report the
                // same row.
                int oldRow = _row.SafeIndex;
                var grid = _row.Owner;
                grid.OnGridChanged(GridChangedTypeEnum.BeforeCollapse, oldRow, -1);

                // check if operation was cancelled
                if (grid.Tree.collapseCancelled)
					return;

                var range = GetSubtreeRange();
                // A node without a subtree cannot really collapse; a stale collapsed flag, such as
                // after removing children, is cleared and the grid repainted.
                if (range.X < 0)
                {
                    if (Collapsed)
                    {
                        _row.SetFlag(RowFlags.Collapsed, false);
                        
                        // The Collapse property of the node is true even though 
                        // it's not collapsed. This typically happens after the 
                        // user removes a node.
                        grid.OnGridChanged(GridChangedTypeEnum.RepaintGrid);
                    }
					return;
                }

                _row.SetFlag(RowFlags.Collapsed, value);

                var rows = _row.Owner.Rows;
                // With summaries above the details, children follow the node downward; otherwise
                // they come before it, so the walk runs backward.
                if (grid._subtotalPosition == SubtotalPositionEnum.AboveData)
                {
                    for (int r = range.X; r <= range.Y; r++)
                    {
                        Row row = rows[r];
                        // Heading and detail rows keep their own visibility and are never hidden
                        // by a parent.
                        if (row.IsGroupRow || row is DetailRow)
                            continue;

                        var rwd = row as RowWithDetails;
                        if (rwd != null)
                            rwd.DetailVisible = value;
                        else
                            row.SetFlag(RowFlags.HiddenByParent, value);

                        // When expanding, the subtree of a nested node that is still collapsed is
                        // skipped, so it stays hidden.
                        if (!value && row.IsNode && (row.flags & RowFlags.Collapsed) != 0)
                        {
                            var children = row.Node.GetSubtreeRange();
                            // Jumping to the end of the nested subtree means the loop's r++
                            // resumes just past it.
                            if (children.Y >= 0)
                                r = children.Y;
                        }
                    }
                }
                else
                {
                    // reverse iteration needed for keeping new rows second level collapsed when expanding all rows
                    for (int r = range.Y; r >= range.X; r--)
                    {
                        Row row = rows[r];
                        if (row.IsGroupRow || row is DetailRow)
                            continue;

                        var rwd = row as RowWithDetails;
                        if (rwd != null)
                            rwd.DetailVisible = value;
                        else
                            row.SetFlag(RowFlags.HiddenByParent, value);
                        if (!value && row.IsNode && (row.flags & RowFlags.Collapsed) != 0) // get top node if any
                        {
                            var children = row.Node.GetSubtreeRange();
                            // In the reverse walk the jump goes to the nested subtree's first row,
                            // so r-- continues just before it.
                            if (children.X >= 0)
                                r = children.X;
                        }
                    }
                }

                // repainting
                if (grid._eventsBlocked <= 0)
                    rows.InvalidateIfNeeded();

                // AfterCollapse fires even when repainting was deferred, with the index captured
                // before the change.
                grid.OnGridChanged(GridChangedTypeEnum.AfterCollapse, oldRow, -1);
            }
		}
        /// <summary>
        /// Gets or sets whether the node is expanded (<b>True</b>) or collapsed 
        /// (<b>False</b>).
        /// </summary>
        /// <remarks>
        /// When a node is collapsed, only it shows in the outline. Otherwise, all its 
        /// subordinate nodes show.
        /// </remarks>
        public bool Expanded
		{
			get { return !Collapsed; }
			set { Collapsed = !value; }
		}

        /// <summary>
        /// Gets the number of subordinate nodes (children) of the node in the outline.
        /// </summary>
        /// <remarks>
        /// This property returns 0 if the node has no children, and it doesn't count 
        /// grandchildren.
        /// </remarks>
        public int Children
        {
            get
            {
                // Find range of children
                Point p = GetSubtreeRangeOrdered(true);
                if (p.X < 0 || p.Y < 0)
                    return 0;

                int count = 0, lvl = _row.level + 1;
                var rows = _row.Owner.Rows;

                for (int r = p.X; r <= p.Y; r++)
                {
                    if (rows[r].IsNode && rows[r].level == lvl)
                        count++;
                }

                return count;
            }
        }
                
        /// <summary>
        /// Gets or sets the <see cref="System.Drawing.Image"/> object that displays 
        /// an icon in the tree cell.
        /// </summary>
        /// <remarks>
        /// Use the <see cref="C1FlexGridBase.Images"/> property to add
        /// an image to the imagelist.
        /// <para/>
        /// Also see the <see cref="Node.Data"/>, <see cref="Node.Key"/>, and
        /// <see cref="Node.Checked"/> properties.
        /// </remarks>
        public Image Image
        {
            // Image, Data and Checked all read or write the cell in the current column through
            // GetTreeColumn, so they throw when that column is out of range.
            get { var range = new CellRange(_row.Owner, _row.SafeIndex, GetTreeColumn()); return range.Image; }
            set { var range = new CellRange(_row.Owner, _row.SafeIndex, GetTreeColumn()); range.Image = value; }
        }

        /// <summary>
        /// Gets or sets a user-defined key.
        /// </summary>
        public object Key
        {
            get { return _row.UserData; }
            set { _row.UserData = value; }
        }

        /// <summary>
        /// Gets or sets data associated with the node.
        /// </summary>
        public object Data
        {
            get { var grid = _row.Owner; return grid.GetData(_row.SafeIndex, GetTreeColumn()); }
            set { var grid = _row.Owner; grid.SetData(_row.SafeIndex, GetTreeColumn(), value); }
        }

        /// <summary>
        /// Gets or sets the checkbox value for this node.
        /// </summary>
        public CheckEnum Checked
        {
            get { var grid = _row.Owner; return grid.GetCheck(_row.SafeIndex, GetTreeColumn()); }
            set { var grid = _row.Owner; grid.SetCheck(_row.SafeIndex, GetTreeColumn(), value); }
        }

        /// <summary>
        /// Gets the outline row corresponding to the node.
        /// </summary>
        /// <remarks>
        /// Use this property to easily get the <see cref="Row"/> object corresponding to 
        /// the node.
        /// </remarks>
        public Row Row
        {
            get { return _row; }
        }

        /// <summary>
        /// Returns a CellRange object corresponding to all the cells that make up the node.
        /// </summary>
        /// <returns>
        /// A <see cref="CellRange"/> object corresponding to the cells in the node.
        /// </returns>
        /// <remarks>
        /// <para>The <see cref="C1FlexGrid.GetCellRange()"/> method returns the currently selected cell range.</para>
        /// </remarks>
        /// <example>
        /// Use the methods of this class to work with nodes in the Outline.
        /// <code>
        /// private void TestNode()
        /// {
        ///    // Create the root for the tree
        ///    flex.Rows.Count = 10;
        ///    flex.Rows[0].AllowDragging = false;
        ///    var tn = flex.Rows[0].Node;
        ///    tn.Data = "Root";
        ///
        ///    // Add a branch as the last child of root
        ///    var tnBranch1 = tn.AddNode(NodeTypeEnum.LastChild, "Branch 1");
        ///    tnBranch1.Row.AllowDragging = false;
        ///    var c = tnBranch1.GetCellRange();
        ///    c.Style = flex.Styles.Add("Branch");
        ///
        ///    // Add a new child of root as the last child of Branch 1
        ///    var tn11 = tnBranch1.AddNode(NodeTypeEnum.LastChild, "Item1.1");
        ///    // Add another child
        ///    var tn12 = tn11.AddNode(NodeTypeEnum.NextSibling, "Item 1.2");
        ///
        ///    // We could manually fill all the cells in the node
        ///    tn12.Row[1] = "Nested Cell 0";
        ///    tn12.Row[2] = "Nested Cell 1";
        ///    tn12.Row[3] = "Nested Cell 2";
        ///
        ///    // Or alternatively set a whole row of the flex
        ///    string[] a = new string[] { "Nested Row ", "Nested Row 0", "Nested Row 1", "Nested Row 2", "Nested Row 3" };
        ///    flex.Rows[1].UserData = a; // set the entire line
        ///
        ///    // Add some more branches to the node so later we can collapse it 
        ///    // showing a more clean tree
        ///    var tnBranch2 = tnBranch1.AddNode(NodeTypeEnum.NextSibling, "Branch 2");
        ///    tnBranch2.Move(NodeMoveEnum.Out);
        ///
        ///    var tn21 = tnBranch2.AddNode(NodeTypeEnum.LastChild, "Item 2.1");
        /// }
        /// </code>
        /// </example>
        public CellRange GetCellRange()
        {
            var grid = _row.Owner;
            var p = GetSubtreeRange();
            int index = _row.SafeIndex;
            // A node with no subtree, or one whose children come before it, still gets a range
            // that includes its own row.
            if (p.X < 0 || p.X > index)
                p.X = index;
            if (p.Y < 0 || p.Y < index)
                p.Y = index;
            // The range always spans every column, fixed ones included.
            return new CellRange(grid, p.X, 0, p.Y, grid.Cols.Count - 1);
        }

        /// <summary>
        /// Returns the requested node.
        /// </summary>
        /// <param name="position">Specifies the node to return.</param>
        /// <returns>The requested node, or null if the node doesn't exists.</returns>
        public Node GetNode(NodeTypeEnum position)
		{
			var grid = _row.Owner;
			// Each call builds a new Node wrapper, so wrappers for the same row are different
			// objects; compare Row, not Node.
			int index = FindRelatedIndex(position);
			if(index < 0)
				return null;
			else
				return new Node(grid.Rows[index]);
		}

        /// <summary>
        /// Gets the parent node.
        /// </summary>
        /// <value>
        /// The parent <see cref="Node"/> object, or <b>Null</b> if the node doesn't 
        /// have a parent.
        /// </value>
        /// <remarks>
        /// This property is exactly equivalent to calling <see cref="GetNode"/> with 
        /// <see cref="NodeTypeEnum.Parent"/>.
        /// </remarks>
        public Node Parent
		{
			// Each call rescans rows, so repeated use in loops costs a row walk each time.
			get{ return GetNode(NodeTypeEnum.Parent); }
		}

        /// <summary>
        /// Gets the previous (sibling) node in the outline.
        /// </summary>
        /// <value>
        /// The previous (sibling) <see cref="Node"/> object, or <b>Null</b> if this 
        /// is the first node.
        /// </value>
        /// <remarks>
        /// This property is exactly equivalent to calling <see cref="GetNode"/> with 
        /// <see cref="NodeTypeEnum.PreviousSibling"/>.
        /// </remarks>
		public Node PrevNode
		{
			get{ return GetNode(NodeTypeEnum.PreviousSibling); }
		}

        /// <summary>
        /// Gets the previous visible (sibling) node in the outline.
        /// </summary>
        /// <value>
        /// The previous visible (sibling) <see cref="Node"/> object, or <b>Null</b> if this 
        /// is the first visible node.
        /// </value>
        /// <remarks>
        /// This property is exactly equivalent to calling <see cref="GetNode"/> with 
        /// <see cref="NodeTypeEnum.PreviousVisibleSibling"/>.
        /// </remarks>
		public Node PrevVisibleNode
		{
			get{ return GetNode(NodeTypeEnum.PreviousVisibleSibling); }
		}

        /// <summary>
        /// Gets the next (sibling) node in the outline.
        /// </summary>
        /// <value>
        /// The next (sibling) <see cref="Node"/> object, or <b>Null</b> if this 
        /// is the last node.
        /// </value>
        /// <remarks>
        /// This property is exactly equivalent to calling <see cref="GetNode"/> with 
        /// <see cref="NodeTypeEnum.NextSibling"/>.
        /// </remarks>
        public Node NextNode
		{
			get{ return GetNode(NodeTypeEnum.NextSibling); }
		}

        /// <summary>
        /// Gets the next visible (sibling) node in the outline.
        /// </summary>
        /// <value>
        /// The next visible (sibling) node in the outline, or <b>Null</b> if this 
        /// is the last visible node.
        /// </value>
        /// <remarks>
        /// This property is exactly equivalent to calling <see cref="GetNode"/> with 
        /// <see cref="NodeTypeEnum.NextVisibleSibling"/>.
        /// </remarks>
		public Node NextVisibleNode
		{
			get{ return GetNode(NodeTypeEnum.NextVisibleSibling); }
		}

        /// <summary>
        /// Gets the first child node in the outline.
        /// </summary>
        /// <value>
        /// The first child node, or <b>Null</b> if the node has no children.
        /// </value>
        /// <remarks>
        /// This property is exactly equivalent to calling <see cref="GetNode"/> with 
        /// <see cref="NodeTypeEnum.FirstChild"/>.
        /// </remarks>
        public Node FirstChild
		{
			get{ return GetNode(NodeTypeEnum.FirstChild); }
		}

        /// <summary>
        /// Gets the first visible child node in the outline.
        /// </summary>
        /// <value>
        /// The first visible child node, or <b>Null</b> if the node has no visible 
        /// children.
        /// </value>
        /// <remarks>
        /// This property is exactly equivalent to calling <see cref="GetNode"/> with 
        /// <see cref="NodeTypeEnum.FirstVisibleChild"/>.
        /// </remarks>
        public Node FirstVisibleChild
		{
			get{ return GetNode(NodeTypeEnum.FirstVisibleChild); }
		}

        /// <summary>
        /// Gets the last child node in the outline.
        /// </summary>
        /// <value>
        /// The last child node, or <b>Null</b> if the node has no children.
        /// </value>
        /// <remarks>
        /// This property is exactly equivalent to calling <see cref="GetNode"/> with 
        /// <see cref="NodeTypeEnum.LastChild"/>.
        /// </remarks>
        public Node LastChild
		{
			get{ return GetNode(NodeTypeEnum.LastChild); }
		}

        /// <summary>
        /// Gets the first sibling node in the outline.
        /// </summary>
        /// <value>
        /// The first sibling node, or <b>Null</b> if the node has no siblings.
        /// </value>
        /// <remarks>
        /// This property is exactly equivalent to calling <see cref="GetNode"/> with 
        /// <see cref="NodeTypeEnum.FirstSibling"/>.
        /// </remarks>
		public Node FirstSibling
		{
			get{ return GetNode(NodeTypeEnum.FirstSibling); }
		}

        /// <summary>
        /// Gets the last sibling node in the outline.
        /// </summary>
        /// <value>
        /// The last sibling node, or <b>Null</b> if the node has no siblings.
        /// </value>
        /// <remarks>
        /// This property is exactly equivalent to calling <see cref="GetNode"/> with 
        /// <see cref="NodeTypeEnum.LastSibling"/>.
        /// </remarks>
        public Node LastSibling
		{
			get{ return GetNode(NodeTypeEnum.LastSibling); }
		}

        /// <summary>
        /// Gets the index of the node relative to its parent.
        /// </summary>
        /// <value>
        /// The node's position among the child nodes of its parent.
        /// </value>
		public int Index
		{
			get
			{
				Node[] nodes;
				// Root nodes are looked up among the grid's top-level nodes; -1 means the row was
				// not found there.
				if (Parent != null)
					nodes = Parent.Nodes;
				else
                    nodes = _row.Grid.Nodes;
				
				for(int i = 0; i < nodes.Length; i++)
				{
					if (nodes[i].Row == Row)
					{
						return i;
					}
				}
				return -1;
			}
		}
	
        /// <summary>
        /// Gets an array with all child nodes.
        /// </summary>
        /// <returns>
        /// An array with all child nodes.
        /// </returns>
        /// <remarks>
        /// <para>The most efficient way to navigate the Tree is using the 
        /// <see cref="FirstChild"/> followed by <see cref="NextNode"/> property. 
        /// Creating an array each time you want to use the <b>Nodes</b> 
        /// member is not very efficient.</para>
        /// </remarks>
        public Node[] Nodes
        {
            get
            {
                // Create array

                ArrayList list = new ArrayList();
                Node node = GetNode(NodeTypeEnum.FirstChild);
                if (node != null)
                {
                    list.Add(node);
                    // Builds the list by repeated sibling searches, so each call allocates and
                    // rescans the rows.
                    node = node.GetNode(NodeTypeEnum.NextSibling);
                    while (node != null)
                    {
                        list.Add(node);
                        node = node.GetNode(NodeTypeEnum.NextSibling);
                    }
                }
                return (Node[])list.ToArray(typeof(Node));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this node has at least one visible child node.
        /// </summary>
        public bool HasVisibleChildren
        {
            get
            {
                var rows = _row.Grid.Rows;
                var range = GetCellRange();
                // The range includes this node's row, which is skipped; any other visible row in
                // the span counts, node or not.
                for (int r = range.StartRow; r <= range.EndRow; r++)
                {
                    if (_row.Index != r && rows[r].Visible)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Adds a node with the specified position, data, and key.
        /// </summary>
        /// <param name="position">Specifies the node position.</param>
        /// <param name="data">Specifies the data to associate with the node.</param>
        /// <param name="key">Specifies the key to associate with the node.</param>
        /// <param name="img">Specifies the image to associate with the node.</param>
        /// <returns>
        /// The new node, or null if the specified position is not legal.
        /// </returns>
        public Node AddNode(NodeTypeEnum position, object data, object key, Image img)
		{
            // Root and Parent are refused, since a new node cannot be made this node's
            // parent.
            if (position == NodeTypeEnum.Root || position == NodeTypeEnum.Parent)
                throw new ArgumentException(RuntimeStrings.Errors.CannotAddParentNode);

			// get insert row
			var grid = _row.Owner;
			int level = _row.level;
            // Child positions put the new node one level deeper; sibling positions keep this
            // node's level.
            if (position == NodeTypeEnum.LastChild ||
                position == NodeTypeEnum.FirstChild ||
                position == NodeTypeEnum.FirstVisibleChild)
                ++level;

		    bool appendAfter = false;
			// appendAfter means insert after the found row's subtree; otherwise the new row goes
			// at the found index, ahead of that row.
			int row = FindRelatedIndex(position);
			switch(position)
			{
				case NodeTypeEnum.FirstChild:
				case NodeTypeEnum.FirstVisibleChild:
					if(row < 0)
						appendAfter = true;
					break;
				case NodeTypeEnum.LastChild:
					appendAfter = true;
					break;
				case NodeTypeEnum.LastSibling:
				case NodeTypeEnum.LastVisibleSibling:
					appendAfter = true;
					break;
				case NodeTypeEnum.PreviousSibling:
				case NodeTypeEnum.PreviousVisibleSibling:
					if(row >= 0)
						appendAfter = true;
					break;
				case NodeTypeEnum.NextSibling:
				case NodeTypeEnum.NextVisibleSibling:
					if(row < 0)
						appendAfter = true;
					break;
			}
			// Visible-sibling positions must find a visible target; unlike the others they throw
			// instead of falling back to this row.
			if(position >= NodeTypeEnum.FirstVisibleSibling && position <= NodeTypeEnum.PreviousVisibleSibling)
			{
				if(row < 0)
					throw new ArgumentException(RuntimeStrings.Errors.CannotFindVisibleNode);
			}
			// When no related node exists the insert falls back to this node's own row.
			if(row < 0)
				row = _row.SafeIndex;

			if(row < 0)
				throw new ArgumentException(RuntimeStrings.Errors.CannotFindNewNodeLocation);

			else if(appendAfter)
			{
				Point pt = grid.Rows[row].Node.GetSubtreeRange();
				// Inserting after a node (for LastChild the last child, or this node when it has
				// none) skips its whole subtree, data rows included; with no subtree it goes right
				// after the row.
				row = pt.Y > -1 ? pt.Y+1 : row+1;
			}

			// InsertRowCore can adjust row by ref, so the final index is used from here on.
			Row node = grid.Rows.InsertRowCore(ref row, false, RowFlags.Node, level);
            // A cached index of 0 is read as unassigned, so a row really inserted at index 0 is
            // also reset to the ref result.
            if (node.GetCachedIndex() == 0)                // row index not assigned yet
                node.SetCachedIndex(row);

            switch (position)
            {
                case NodeTypeEnum.LastChild:
                    _row.AddChild(node);
                    break;
                case NodeTypeEnum.FirstChild:
                case NodeTypeEnum.FirstVisibleChild:
                    _row.InsertChild(node, 0);
                    break;
                case NodeTypeEnum.FirstSibling:
                case NodeTypeEnum.LastSibling:
                case NodeTypeEnum.NextSibling:
                case NodeTypeEnum.PreviousSibling:
                case NodeTypeEnum.FirstVisibleSibling:
                case NodeTypeEnum.LastVisibleSibling:
                case NodeTypeEnum.NextVisibleSibling:
                case NodeTypeEnum.PreviousVisibleSibling:
                    // Sibling positions attach to this node's parent; for a root node no parent
                    // link is added.
                    Row parent = _row.ParentRow;
                    if (parent != null)
                    {
                        parent.AddChild(node);
                        if(grid._eventsBlocked == 0)
                            parent.SyncChildVisibility();
                    }
                    break;
            }

            var nn = node.Node;
            // Data goes through the current tree column, so an invalid column throws after the row
            // has already been inserted.
            nn.Data = data;
            if (img != null)
                nn.Image = img;

            if (key != null)
                nn.Key = key;
            return nn;
		}

        /// <summary>
        /// Adds a node with the specified position and data.
        /// </summary>
        /// <param name="position">Specifies the node position.</param>
        /// <param name="data">Specifies the data to associate with the node.</param>
        /// <returns>
        /// The new node, or null if the specified position is not legal.
        /// </returns>
        /// <remarks>
        /// <para>When inserting new nodes, some positions may have no meaning. If
        /// the position is illegal, the method returns null.</para>
        /// </remarks>
        public Node AddNode(NodeTypeEnum position, object data)
        {
			return AddNode(position, data, null, null);
        }

        /// <summary>
        /// Removes this node from the outline.
        /// </summary>
        /// <remarks>
        /// This method removes the node and all its child nodes.
        /// </remarks>
        public void RemoveNode()
        {
            // Rows are always removed at the same start index, since each removal shifts the next
            // one into place.
            var range = GetCellRange();
            int start = range.TopRow;
            int count = range.BottomRow - range.TopRow + 1;
            var grid = _row.Owner;
            try
            {
                // Events stay blocked for the whole removal, and the finally block lowers the
                // count even when a removal throws.
                grid._eventsBlocked++;
                for(int i = 0; i < count; i++)
                    grid.Rows.RemoveRowAt(start, false, false);

                // The collapse reset runs on the detached row after its rows are gone.
                Row.ClearCollapsed();
            }
            finally
            {
                grid._eventsBlocked--;
            }
        }

        /// <summary>
        /// Moves this node within the outline.
        /// </summary>
        /// <param name="moveTo">Specifies where to move the node.</param>
        /// <param name="targetNode">
        /// The node where to move this node.  This argument is only used when
        /// moving this node to be a child of another node.
        /// </param>
        /// <returns>
        /// <b>True</b> if the move was completed successfully, otherwise <b>False</b>.
        /// </returns>
        public bool Move(NodeMoveEnum moveTo, Node targetNode)
		{
            Point pt;
            int nodeIndex, rangecount;
            var rows = _row.Owner.Rows;

			switch(moveTo)
			{
				// Move the node left.
				case NodeMoveEnum.In:
					// Indenting needs a previous sibling to become the new parent; the first child
					// cannot move in.
					nodeIndex = FindRelatedIndex(NodeTypeEnum.PreviousSibling);
					if(nodeIndex < 0)
						return false;
					else
					{
						// The levels of the subtree rows are raised here, then Level++ runs the
						// re-parenting logic for this node.
						pt = GetSubtreeRangeOrdered(true);
						nodeIndex = pt.X;
						while(nodeIndex <= pt.Y && pt.Y > -1)
						{
							if(rows[nodeIndex].IsNode)
								rows[nodeIndex].level++;
							nodeIndex++;
						}
						Level++;
					}
					break;

				// Move the node out.
				case NodeMoveEnum.Out:
					// Outdenting needs a parent; a root node returns false.
					nodeIndex = FindRelatedIndex(NodeTypeEnum.Parent);
					if(nodeIndex < 0)
						return false;
					else
					{
						pt = GetSubtreeRangeOrdered(true);
						nodeIndex = pt.X;
						while(nodeIndex <= pt.Y && pt.Y > -1)
						{
							if(rows[nodeIndex].IsNode)
								rows[nodeIndex].level--;
							nodeIndex++;
						}
						Level--;
					}
					break;

				// Move the node up.
				case NodeMoveEnum.Up:
				case NodeMoveEnum.First:
					nodeIndex = (moveTo == NodeMoveEnum.Up)
						? FindRelatedIndex(NodeTypeEnum.PreviousSibling)
						: FindRelatedIndex(NodeTypeEnum.FirstSibling);
					if(nodeIndex < 0)
						return false;
					else
					{
						pt = GetSubtreeRangeOrdered(true);
						// The range starts at the node row, so the node moves together with its
						// subtree.
						pt.X = _row.SafeIndex;
						if(pt.Y < 0) pt.Y = pt.X;
						rangecount = pt.Y - pt.X + 1;
						rows.MoveRange(pt.X, rangecount, nodeIndex);
                        if(Row.Grid.UpdateDepth == 0)
						    Row.ParentRow?.SyncChildVisibility();
                    }
					break;

				// Move the node down.
				case NodeMoveEnum.Down:
				case NodeMoveEnum.Last:
					nodeIndex = (moveTo == NodeMoveEnum.Down)
						? FindRelatedIndex(NodeTypeEnum.NextSibling)
						: FindRelatedIndex(NodeTypeEnum.LastSibling);
					if(nodeIndex < 0)
						return false;
					else
					{
						pt = rows[nodeIndex].Node.GetSubtreeRange();
						// The target is just past the next sibling's subtree, so the node lands
						// after that whole block.
						nodeIndex = pt.Y < 0 ? nodeIndex+1 : pt.Y + 1;

						pt = GetSubtreeRangeOrdered(true);
						pt.X = _row.SafeIndex;
                        if (pt.Y < 0)
							pt.Y = pt.X;
						rangecount = pt.Y - pt.X + 1;
                        // Removing the moved block first shifts later rows up by its size.
                        // Example: block of 3 at 4, target 10 gives 7.
                        nodeIndex -= rangecount;
						rows.MoveRange(pt.X, rangecount, nodeIndex);
                        if (Row.Grid.UpdateDepth == 0)
                            Row.ParentRow?.SyncChildVisibility();
                    }
					break;

				// Move the node as a child of another node.
				case NodeMoveEnum.ChildOf:
					if(targetNode == null)
						throw new ArgumentException(RuntimeStrings.Errors.NeedTargetNodeForMove);

					else if(targetNode._row == _row)
						return false;

					else if(targetNode == GetNode(NodeTypeEnum.Parent))
						return false;

					var range = GetCellRange();
					// A node cannot become a child of itself or of any row in its own subtree.
					if (range.ContainsRow(targetNode.Row.Index))
						return false;

					pt = GetSubtreeRangeOrdered(true);
					pt.X = _row.SafeIndex;
					if(pt.Y < 0)
						pt.Y = pt.X;

					nodeIndex = targetNode._row.SafeIndex;
					nodeIndex++;
					// Inserting right after the target must not fall inside the moved block, which
					// would make it its own descendant.
					if(nodeIndex > pt.X && nodeIndex <= pt.Y)
						return false;

					_row.MoveUnder(targetNode.Row);
                    if (Row.Grid.UpdateDepth == 0)
                        targetNode.Row.SyncChildVisibility();

					// Every node row in the block shifts by the same amount so the node sits one
					// level below the target and relative depths are kept.
					short deltaLevel = (short)(targetNode.Level + 1 - this.Level);
					// Moving under a collapsed or hidden target hides the whole block; otherwise
					// it is shown.
					bool deltaCollapsed = targetNode.Collapsed || !targetNode.Row.IsVisible;

					for(int i = pt.X; i <= pt.Y; i++)
					{
						if(rows[i].IsNode)
							rows[i].level += deltaLevel;
						rows[i].SetFlag(RowFlags.HiddenByParent, deltaCollapsed);
					}
					rangecount = pt.Y - pt.X + 1;
					// When the block lies before the target, its removal shifts the target up by
					// the block size.
					if( pt.X < nodeIndex)
						nodeIndex = nodeIndex - rangecount;
					rows.MoveRange(pt.X, rangecount, nodeIndex);

					break;
			}
			return true;
		}
        /// <summary>
        /// Moves this node within the outline.
        /// </summary>
        /// <param name="moveTo">Specifies where to move the node.</param>
        /// <returns>
        /// <b>True</b> if the move was completed successfully, otherwise <b>False</b>.
        /// </returns>
        public bool Move(NodeMoveEnum moveTo)
		{
			return Move(moveTo, null);
		}

        /// <summary>
        /// Makes sure the node is visible by toggling its parent's collapse state and 
        /// scrolling to show it.
        /// </summary>
		public void EnsureVisible()
		{
			// Expand
			_row.Visible = true;

			// Every collapsed ancestor is expanded, not only the direct parent.
			for(Node node = GetNode(NodeTypeEnum.Parent); node != null; node = node.GetNode(NodeTypeEnum.Parent))
			{
				if(node.Collapsed)
					node.Collapsed = false;
			}
			// Scroll
			var grid = _row.Owner;
			int r = this.Row.SafeIndex;
            // The scroll and select events use the grid's current column, not the tree column.
            int c = grid.Tree.Column;
			grid.OnGridChanged(GridChangedTypeEnum.EnsureVisible, r, c);
		}

        /// <summary>
        /// Selects this node.
        /// </summary>
        /// <remarks>
        /// If the node's not visible, this method calls the <b>ShowNode</b> method 
        /// to expand the necessary nodes and then selects it.
        /// </remarks>
        public void Select()
		{
			EnsureVisible();
			// Scroll
			var grid = _row.Owner;
			int r = Row.SafeIndex;
            int c = grid.Tree.Column;
			grid.OnGridChanged(GridChangedTypeEnum.Select, r, c);
		}

        /// <summary>
        /// Sorts all the children of this node.
        /// </summary>
        /// <param name="order">One of the <see cref="SortFlags"/> values.</param>
        /// <param name="col1">Left edge of the column range to sort by.</param>
        /// <param name="col2">Right edge of the column range to sort by.</param>
        public void Sort(SortFlags order, int col1, int col2)
		{
			var node = GetNode(NodeTypeEnum.FirstChild);
			// No children to sort
			if(node == null)
				return;
			// Sorting uses the same column for both edges when the single-column overload is
			// called.
			SortSiblingRange(node, order, col1, col2);
		}

        /// <summary>
        /// Sorts all the children of this node.
        /// </summary>
        /// <param name="order">The sort order, as defined in the <see cref="SortFlags"/> enum.</param>
        public void Sort(SortFlags order)
		{
			int col = _row.Owner.Tree.Column;
			Sort(order, col, col);
		}

        /// <summary>
        /// Sorts all the children of this node.
        /// </summary>
        /// <param name="comparer">Specifies the comparison method to use when sorting.</param>
        public void Sort(IComparer comparer)
		{
			Node first = GetNode(NodeTypeEnum.FirstChild);
			// No children to sort
			if(first == null)
				return;
			SortSiblingRows(first, comparer);
		}

        // Called by all functions to determine the column index to work with
        internal int GetTreeColumn()
		{
            var grid = _row.Owner;
			int c = grid.Tree.Column;
            // A current column outside the grid is refused rather than clamped.
            if (c < 0 || c >= grid.Cols.Count)
				throw new ArgumentException(RuntimeStrings.Errors.InvalidTreeColumnIndex);
			return c;
		}

        // Gets the start-end row range of the node's subtree
        internal Point GetSubtreeRange()
        {
            return ComputeSubtreeRange(_row.Owner, _row.SafeIndex);
        }

        // Gets start-end range with ordered indices
        internal Point GetSubtreeRangeOrdered(bool sort)
		{
			// The two ends are swapped when given in reverse; a missing range keeps both at -1.
			Point pt = GetSubtreeRange();
			// check if we got a proper pair
			if(pt.X > pt.Y && pt.Y > -1)
			{
				var tmp = pt.X;
				pt.X = pt.Y;
				pt.Y = tmp;
			}
			return pt;
		}

        /// <summary>
        /// The subtree is the run of rows after the node (or before it when subtotals come first)
        /// up to the next node at the same or a higher level; (-1,-1) when empty.
        /// </summary>
        internal static Point ComputeSubtreeRange(GridContext grd, int i)
        {
            var pt = new Point(-1,-1);

            var rows = grd.Rows;
            if (rows[i].IsNode == false)
            {
                return pt;
            }
            else if (grd._subtotalPosition == SubtotalPositionEnum.AboveData)
            {
                // The subtree ends before the footer rows.
                int count = rows.GetDataRowCount();
                if (i >= count - 1)
                {
                    return pt;
                }
                var cLvl = rows[i].level;
                // A following node at the same or a higher level means no children, even if data
                // rows come later.
                if (rows[i + 1].IsNode == true && rows[i + 1].level <= cLvl)
                {
                    return pt;
                }

                pt.X = pt.Y = i + 1;
                for (int r = pt.X; r < count; r++)
                {
                    if (rows[r].IsNode == true && rows[r].level <= cLvl)
                    {
                        return pt;
                    }
                    else
                    {
                        // Data rows between nodes count as part of the subtree, not only deeper
                        // nodes.
                        pt.Y = r;
                    }
                }
            }
            else
            {
                // With subtotals first the backward scan stops at the fixed rows, so no header row
                // joins a subtree.
                if (i <= rows.Fixed)
                {
                    return pt;
                }
                var cLvl = rows[i].level;
                if (rows[i - 1].IsNode == true && rows[i - 1].level <= cLvl)
                {
                    return pt;
                }

                pt.X = pt.Y = i - 1;
                for (int r = pt.X; r >= rows.Fixed; r--)
                {
                    if (rows[r].IsNode == true && rows[r].level <= cLvl)
                    {
                        return pt;
                    }
                    // Going backward, X extends to each row scanned and Y stays at the row just
                    // above the node.
                    pt.X = r;
                }
            }
            return pt;
        }

        // Get parent node
		internal int FindParentIndex(bool visible)
		{
            int i, lvl;
            var grd = _row.Owner;

            var rows = grd.Rows;
            lvl = _row.level;
            if (grd._subtotalPosition == SubtotalPositionEnum.AboveData)
            {
                for (i = _row.SafeIndex - 1; i >= 0; i--)
                {
                    if (rows[i].IsNode)
                    {
                        int nlvl = rows[i].level;
                        if (nlvl < lvl)
                        {
                            if (!visible)
                            {
                                return i;
                            }
                            // With visible, only a shallower node at the grid's minimum level
                            // counts, giving the root rather than the direct parent.
                            if (nlvl == rows.MinLevel)
                            {
                                return i;
                            }
                        }
                    }
                }
            }
            else
            {
                for (i = _row.SafeIndex + 1; i < rows.Count; i++)
                {
                    if (rows[i].IsNode)
                    {
                        var nlvl = rows[i].level;
                        if (nlvl < lvl)
                        {
                            if (!visible)
                            {
                                return i;
                            }
                            if (nlvl == rows.MinLevel)
                            {
                                return i;
                            }
                        }
                    }
                }
            }
			return -1;
		}

        // Get a child
		internal int FindChildIndex(int index, bool visible)
		{
			var rows = _row.Owner.Rows;
			int lvl = _row.level + 1;
			var pt = GetSubtreeRange();

            if (pt.X < 0) // no node childs
			    return -1;

			for(int r = pt.X; r <= pt.Y; r++)
			{
				// Any node up to one level deeper counts as a child; the subtree range keeps
				// shallower ones out.
				if (rows[r].IsNode &&
					rows[r].level <= lvl && 
					(!visible || rows[r].IsVisible))
				{
					if(index == 0)
						return r;
					index--;
				}
			}
			return -1;
		}

        // Search for a sibling node
		internal int FindSiblingIndex(NodeTypeEnum position, bool visible)
		{
			var rows = _row.Owner.Rows;
			int lvl = _row.level;
            int ind = _row.SafeIndex;
            int result = -1;
			switch (position)
			{
				case NodeTypeEnum.NextSibling:
                    for (ind++; ind < rows.Count; ind++)
					{
						if (rows[ind].IsNode)
						{
							int c_lvl = rows[ind].level;
							if (c_lvl <= lvl)
							{
								// Reaching a shallower node means the sibling group has ended, so
								// the search stops there.
								if (c_lvl < lvl)
									return -1;
								if (!visible || rows[ind].IsVisible)
								{
									result = ind;
                                    break;
								}
							}
						}
					}
                    break;

                case NodeTypeEnum.PreviousSibling:
					for(ind--; ind >= 0; ind--)
					{
						if (rows[ind].IsNode)
						{
							int c_lvl = rows[ind].level;
							if (c_lvl <= lvl)
							{
								if (c_lvl < lvl)
									return -1;
								if (!visible || rows[ind].IsVisible)
								{
									result = ind;
									break;
								}
							}
						}
					}
                    break;

                case NodeTypeEnum.FirstSibling:
                    // search back
                    for (; ind >= 0; ind--)
					{
						if (rows[ind].IsNode)
						{
							int c_lvl = rows[ind].level;
							if (c_lvl <= lvl)
							{
								// First and Last keep scanning and keep the farthest match, and
								// return it when the group ends.
								if (c_lvl < lvl)
									return result;
								if (!visible || rows[ind].IsVisible)
								{
									result = ind;
								}
							}
						}
					}
					break;
                case NodeTypeEnum.LastSibling:
                    // search forward
                    for (; ind < rows.Count; ind++)
                    {
                        if (rows[ind].IsNode)
                        {
                            int c_lvl = rows[ind].level;
                            if (c_lvl <= lvl)
                            {
                                if (c_lvl < lvl)
                                    return result;
                                if (!visible || rows[ind].IsVisible)
                                {
                                    result = ind;
                                }
                            }
                        }
                    }
                    break;
            }
			// The non-short-circuit & still reads as a plain AND on two bools here.
			if(result > -1 & visible)
			{
				if(!rows[result].IsVisible)
					result = -1;
			}
			return result;
		}

        // Search for node row index
		internal int FindRelatedIndex(NodeTypeEnum position)
		{
			switch(position)
			{
				case NodeTypeEnum.Root:
					return FindParentIndex(true);

				case NodeTypeEnum.Parent:
					return FindParentIndex(false);

				case NodeTypeEnum.FirstChild:
					return FindChildIndex(0, false);

				case NodeTypeEnum.FirstVisibleChild:
					return FindChildIndex(0, true);

				case NodeTypeEnum.LastChild:
					// LastChild comes from the stored child list, unlike the other lookups, which
					// scan rows.
					if (_row.Children.Count <= 0)
						return -1;
					return _row.Children.Last().Index;
				
				case NodeTypeEnum.FirstSibling:
				case NodeTypeEnum.LastSibling:
				case NodeTypeEnum.NextSibling:
				case NodeTypeEnum.PreviousSibling:
					return FindSiblingIndex(position, false);

				case NodeTypeEnum.FirstVisibleSibling:
					return FindSiblingIndex(NodeTypeEnum.FirstSibling, true);

				case NodeTypeEnum.LastVisibleSibling:
					return FindSiblingIndex(NodeTypeEnum.LastSibling, true);

				case NodeTypeEnum.NextVisibleSibling:
					return FindSiblingIndex(NodeTypeEnum.NextSibling, true);

				case NodeTypeEnum.PreviousVisibleSibling:
					return FindSiblingIndex(NodeTypeEnum.PreviousSibling, true);

				default:
					return -1;

			}
		}

        // Sorting function
        internal static void SortSiblingRows(Node root, IComparer c)
		{
			var g = root.Row.Owner;
			g.FinishPendingEdit();

			// Sort nodes at this level
            Row parent = root._row.ParentRow;
            // The parent's stored child list is sorted with the same comparer so it matches the
            // new row order.
            parent?.SortChildren(c);

            // Get range to sort
            CellRange range = root.GetCellRange();

			// Collect the sibling rows to sort
			ArrayList rows = new ArrayList();

			while (root != null)
			{
				rows.Add(root.Row);
                root = root.GetNode(NodeTypeEnum.NextSibling);
			}

			rows.Sort(c);

			// create array to hold the new order
			ArrayList tempord = new ArrayList();

			// add all the indices prior to root to new order
			for (int i = 0; i < range.TopRow; i++)
			{
				Row r = g.Rows[i];
                tempord.Add(r);
			}

			// add each sorted node's subtree to the new order
			for (int i = 0; i < rows.Count; i++)
			{
				root = ((Row)rows[i]).Node;

				// Get range for new subTree
                CellRange sr = root.GetCellRange();

				// add it to new order
				for (int j = sr.TopRow; j <= sr.BottomRow; j++)
                    tempord.Add(g.Rows[j]);
			}

			// add any left over rows
			for (int i = tempord.Count; i < g.Rows.Count; i++)
			{
				var r = g.Rows[i];
                tempord.Add(r);
			}

			// Rebuild the outline rowset, based on the new positions.
			g.Rows._list = tempord;

			g.Rows.InvalidateIfNeeded();
			g.OnGridChanged(GridChangedTypeEnum.RowMoved);
		}

        // Initial (root) default sort
        internal static void SortSiblingRange(Node root, SortFlags order, int start, int end)
        {
            var g = root.Row.Owner;
            g.FinishPendingEdit();

            // Build index array from start-end range
            var rowIndexes = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Range(start, end-start+1));

            IComparer comparer = new RowComparer(g, order, rowIndexes);
            // Call 2x overloaded sort
            SortSiblingRows(root, comparer);
        }
	}
}
