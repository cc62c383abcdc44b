/*
 * Tests drag and drop on the grid. In an automatic drag mode, a press on the selection's edge
 * raises StartDrag with the selected cells as text, one line per row and a tab between columns. In
 * an automatic drop mode, dropped text is written into the cells starting at the one under the
 * pointer. DragOnto drives a real drag between two grids by posting mouse messages through a
 * non-public Windows Forms method found by reflection. DropGrid exposes the protected drop entry
 * points so DragEventArgs can be fed in directly.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 18: cells dragged out of the grid carry their data; data dropped on the grid lands in
    /// its cells.
    /// </summary>
    public class DragDropTests
    {
        /// <summary>Lets a program's drop handler run: the grid's protected drop entries.</summary>
        sealed class DropGrid : C1FlexGrid
        {
            /// <summary>
            /// Calls OnDragEnter directly, so a test can read the Effect the grid chose from the
            /// same args object.
            /// </summary>
            public void Enter(DragEventArgs e) { OnDragEnter(e); }
            public void Drop(DragEventArgs e) { OnDragDrop(e); }
        }

        static TestHost Host(C1FlexGrid grid = null)
        {
            var host = new TestHost(grid);
            host.Grid.Rows.Count = 6;
            host.Grid.Cols.Count = 4;
            // Fills rows 1–5 and columns 1–3 with text naming the cell, e.g. "r2c3" at (2,3), so
            // each moved or copied value shows where it came from. Row 0 and column 0 are left
            // empty.
            for (int r = 1; r < 6; r++)
                for (int c = 1; c < 4; c++)
                    host.Grid[r, c] = "r" + r + "c" + c;
            TestHost.Pump();
            return host;
        }

        [Fact]
        public void PressingOnTheSelectionEdge_StartsADragCarryingTheCells()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                // The press on the selection edge only starts a drag in this mode; the Manual case
                // at the end checks that.
                grid.DragMode = DragModeEnum.Automatic;
                grid.Select(1, 1, 2, 2);
                string dragged = null;
                DragDropEffects allowed = DragDropEffects.None;
                grid.StartDrag += (s, e) =>
                {
                    dragged = (string)e.Data.GetData(DataFormats.Text);
                    allowed = e.AllowedEffect;
                    e.Effect = DragDropEffects.None;   // the program keeps the drag to itself
                };

                // inside the selection, away from its edge: no drag
                var rc = grid.GetCellRect(1, 1);
                // The centre of cell (1,1) lies inside the selection but away from its border, so
                // this click must not start a drag.
                UserInput.Click(grid, new Point(rc.X + rc.Width / 2, rc.Y + rc.Height / 2));
                Assert.Null(dragged);

                // The click above may have changed the selection, so the 2×2 block is selected
                // again before pressing on its edge.
                grid.Select(1, 1, 2, 2);
                // One pixel right of the cell's left edge lands on the selection's left border,
                // which starts the drag.
                UserInput.Click(grid, new Point(rc.X + 1, rc.Y + rc.Height / 2));
                // Splitting on both CR and LF and dropping empty entries lets the check hold
                // whatever line ending the text uses.
                Assert.Equal(new[] { "r1c1\tr1c2", "r2c1\tr2c2" }, dragged.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
                Assert.Equal(DragDropEffects.Copy | DragDropEffects.Move, allowed);

                // Manual mode starts nothing
                dragged = null;
                grid.DragMode = DragModeEnum.Manual;
                UserInput.Click(grid, new Point(rc.X + 1, rc.Y + rc.Height / 2));
                Assert.Null(dragged);
            }
        }

        /// <summary>
        /// Win32 ids for a mouse move and a left-button release, posted to the source's handle for
        /// the drag loop to read.
        /// </summary>
        const int WM_MOUSEMOVE = 0x200, WM_LBUTTONUP = 0x202;
        /// <summary>
        /// XplatUI and its Msg type are non-public, so both are fetched from the Windows Forms
        /// assembly by name, and the method is matched by its exact parameter types.
        /// </summary>
        static readonly MethodInfo PostMessage = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic,
            null, new[] { typeof(IntPtr), typeof(Control).Assembly.GetType("System.Windows.Forms.Msg"), typeof(IntPtr), typeof(IntPtr) }, null);

        /// <summary>
        /// Drags the selection by its edge onto a cell of another grid. Mono's drag loop reads the
        /// mouse messages of the queue and the pointer: the pointer goes onto the target when the drag
        /// starts, moves once more when the target answers, and the button is released at its next answer.
        /// </summary>
        static void DragOnto(C1FlexGrid source, C1FlexGrid target, int row, int col)
        {
            // The press goes on the left edge of the source's current cell, which grabs the
            // selection's border. The target point is 5 px inside the target cell, in screen
            // coordinates, because Cursor.Position works in screen coordinates.
            Rectangle from = source.GetCellRect(source.Row, source.Col), rc = target.GetCellRect(row, col);
            Point to = target.PointToScreen(new Point(rc.X + 5, rc.Y + 5));
            // Converts the int message id to the reflected Msg enum type, since that type cannot
            // be named in code; wParam and lParam are zero.
            Action<int> post = msg => PostMessage.Invoke(null, new object[] { source.Handle, Enum.ToObject(PostMessage.GetParameters()[1].ParameterType, msg), IntPtr.Zero, IntPtr.Zero });
            int answers = 0;
            DragEventHandler start = (s, e) => { Cursor.Position = to; post(WM_MOUSEMOVE); };
            DragEventHandler over = (s, e) =>
            {
                // On the first DragOver, the pointer is nudged one pixel and another move is
                // posted. On the second, the button is released, ending the drag with a drop. Any
                // later DragOver posts nothing.
                if (++answers == 1) { Cursor.Position = new Point(to.X + 1, to.Y); post(WM_MOUSEMOVE); }
                else if (answers == 2) post(WM_LBUTTONUP);
            };
            source.StartDrag += start;
            target.DragOver += over;
            UserInput.Click(source, new Point(from.X + 1, from.Y + from.Height / 2));
            // The handlers capture this call's counter and target point, so they are removed
            // before another DragOnto call adds its own.
            source.StartDrag -= start;
            target.DragOver -= over;
        }

        [Fact]
        public void AutomaticMove_ClearsTheDraggedCellsInTheSource_AutomaticCopyKeepsThem()
        {
            using (var host = Host())
            {
                var source = host.Grid;
                // The target is docked on the same form so both grids are on screen. Automatic
                // drop mode lets it take the text without a handler.
                var target = new C1FlexGrid { Dock = DockStyle.Right, Width = 200, DropMode = DropModeEnum.Automatic };
                host.Form.Controls.Add(target);
                TestHost.Pump();

                source.DragMode = DragModeEnum.AutomaticMove;
                source.Select(1, 1, 2, 2);
                DragOnto(source, target, 1, 1);
                // The 2×2 block lands with its top-left at target (1,1); its two opposite corners
                // are checked.
                Assert.Equal(new object[] { "r1c1", "r2c2" }, new[] { target[1, 1], target[2, 2] });
                // AutomaticMove emptied the four dragged cells but left the neighbouring cells
                // r1c3 and r3c1 alone.
                Assert.Equal(new object[] { null, null, null, null, "r1c3", "r3c1" }, new[] { source[1, 1], source[1, 2], source[2, 1], source[2, 2], source[1, 3], source[3, 1] });

                source.DragMode = DragModeEnum.AutomaticCopy;
                source.Select(3, 1, 3, 2);
                DragOnto(source, target, 4, 1);
                // With AutomaticCopy, target (4,1) receives r3c1 while the source still holds
                // r3c2.
                Assert.Equal(new object[] { "r3c1", "r3c2" }, new[] { target[4, 1], source[3, 2] });
            }
        }

        [Fact]
        public void DroppedText_LandsInTheCellsUnderThePointer()
        {
            using (var host = Host(new DropGrid()))
            {
                var grid = (DropGrid)host.Grid;
                grid.DropMode = DropModeEnum.Automatic;
                // Setting DropMode to Automatic is expected to turn AllowDrop on.
                Assert.True(grid.AllowDrop);
                var data = new DataObject(DataFormats.Text, "x\ty\r\nz\tw");

                // The drag allows both copy and move and arrives with no effect set; entering the
                // grid picks Move.
                var enter = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
                grid.Enter(enter);
                Assert.Equal(DragDropEffects.Move, enter.Effect);

                var rc = grid.GetCellRect(3, 2);
                Cursor.Position = grid.PointToScreen(new Point(rc.X + 5, rc.Y + 5));
                // The dropped block's top-left lands on the cell under the point: x goes to (3,2),
                // y to (3,3), z to (4,2) and w to (4,3).
                grid.Drop(new DragEventArgs(data, 0, Cursor.Position.X, Cursor.Position.Y, DragDropEffects.Copy, DragDropEffects.Copy));

                Assert.Equal("x", grid[3, 2]);
                Assert.Equal("y", grid[3, 3]);
                Assert.Equal("z", grid[4, 2]);
                Assert.Equal("w", grid[4, 3]);
                Assert.Equal(grid.GetCellRange(3, 2, 4, 3), grid.Selection);

                // a drop on a header changes nothing
                rc = grid.GetCellRect(0, 1);
                Cursor.Position = grid.PointToScreen(new Point(rc.X + 5, rc.Y + 5));
                // Had this drop at (0,1) been taken, z would have overwritten (1,1), so finding
                // "r1c1" still there shows nothing was written.
                grid.Drop(new DragEventArgs(data, 0, Cursor.Position.X, Cursor.Position.Y, DragDropEffects.Copy, DragDropEffects.Copy));
                Assert.Equal("r1c1", grid[1, 1]);
            }
        }
    }
}
