/*
 * Drives a C1FlexGrid through simulated keys and clicks inside a TestHost form. It checks how the
 * new-row template and the Delete key change the row count, the bound data and the order of the
 * add and delete events. Unbound tests start from Host, which fills three rows; bound tests start
 * from Table, a DataTable with two records. Each test turns on AllowAddNew or AllowDelete itself,
 * selects a cell, types or presses keys through UserInput, and then asserts on row counts, IsNew
 * flags, cell values and table rows. Ink counts drawn pixels so the watermark test can tell
 * whether text appeared in the template row.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 26: typing in the new-row template adds a row (and a record when bound); the Delete key
    /// removes the selected rows; both with their events.
    /// </summary>
    public class AddDeleteRowTests
    {
        /// <summary>
        /// Builds an unbound grid of four rows and three columns, with "r1", "r2" and "r3" in
        /// column 1 of rows 1 to 3. Row 0 and column 0 stay empty, so the first data cell is (1,1)
        /// and the template, once enabled, sits at index 4.
        /// </summary>
        static TestHost Host()
        {
            var host = new TestHost();
            host.Grid.Rows.Count = 4;
            host.Grid.Cols.Count = 3;
            for (int r = 1; r < 4; r++)
                host.Grid[r, 1] = "r" + r;
            // Pump runs once the cells are filled and before the caller starts simulating input.
            TestHost.Pump();
            return host;
        }

        /// <summary>
        /// Two records, "ann" then "bob", in one string column. A grid bound to this table shows
        /// them as rows 1 and 2, so with AllowAddNew on the template is row 3 and the grid has 4
        /// rows.
        /// </summary>
        static DataTable Table()
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add("ann");
            table.Rows.Add("bob");
            return table;
        }

        [Fact]
        public void TypingInTheNewRow_AddsARow_WithItsEvents()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                var events = new List<string>();
                // Each handler logs its event name with e.Row, so the assertions below check both
                // the order of the events and the row they were raised for.
                grid.BeforeAddRow += (s, e) => events.Add("before " + e.Row);
                grid.AfterAddRow += (s, e) => events.Add("after " + e.Row);
                grid.CancelAddRow += (s, e) => events.Add("cancel " + e.Row);
                // Turning AllowAddNew on appends the template without changing the data rows: 4
                // rows become 5.
                grid.AllowAddNew = true;
                Assert.Equal(5, grid.Rows.Count);   // the template below the data

                // Typing into template row 4 and leaving it with Down commits the add.
                // BeforeAddRow and AfterAddRow both report row 4, and a fresh template appears at
                // 5, giving 6 rows.
                grid.Select(4, 1);
                UserInput.Type(host.Form, "new");
                UserInput.Press(host.Form, Keys.Down);

                Assert.Equal("new", grid[4, 1]);
                Assert.Equal(6, grid.Rows.Count);   // a new template follows
                Assert.Equal(new[] { "before 4", "after 4" }, events);

                // Escape leaves the editor, a second Escape takes the row added back out
                events.Clear();
                // Typing into the new template at 5 adds that row at once (7 rows). The first
                // Escape only closes the editor, so the count stays 7. The second Escape undoes
                // the add: CancelAddRow fires for 5, the count returns to 6 and row 5 is the
                // template again.
                grid.Select(5, 1);
                UserInput.Type(host.Form, "x");
                UserInput.Press(host.Form, Keys.Escape);
                Assert.Equal(7, grid.Rows.Count);
                UserInput.Press(host.Form, Keys.Escape);
                Assert.Equal(6, grid.Rows.Count);
                Assert.True(grid.Rows[5].IsNew);
                Assert.Equal(new[] { "before 5", "after 5", "cancel 5" }, events);
            }
        }

        /// <summary>
        /// After type, Escape, Escape the grid is back to 5 rows. The handler is attached only
        /// after that, so it sees just the second attempt, which must add row 4 as usual.
        /// </summary>
        [Fact]
        public void AfterACancelledAdd_TheNewRowAddsRowsAgain()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.AllowAddNew = true;
                grid.Select(4, 1);
                UserInput.Type(host.Form, "x");
                UserInput.Press(host.Form, Keys.Escape);
                UserInput.Press(host.Form, Keys.Escape);
                Assert.Equal(5, grid.Rows.Count);

                var added = new List<int>();
                grid.AfterAddRow += (s, e) => added.Add(e.Row);
                grid.Select(4, 1);
                UserInput.Type(host.Form, "y");
                UserInput.Press(host.Form, Keys.Down);
                Assert.Equal(new[] { 4 }, added);
                Assert.Equal("y", grid[4, 1]);
                Assert.Equal(6, grid.Rows.Count);
            }
        }

        /// <summary>
        /// With AllowAddNew on, an assigned Rows.Count includes the template. 7 means rows 0 to 5
        /// plus the template at 6, and shrinking to 3 leaves the template at 2.
        /// </summary>
        [Fact]
        public void SettingTheRowCount_KeepsTheNewRowLast()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.AllowAddNew = true;
                grid.Rows.Count = 7;
                Assert.Equal(7, grid.Rows.Count);
                Assert.True(grid.Rows[6].IsNew);
                grid.Rows.Count = 3;
                Assert.Equal(3, grid.Rows.Count);
                Assert.True(grid.Rows[2].IsNew);
            }
        }

        /// <summary>
        /// The template index is taken from the row count (header, ann, bob, template = 4 rows, so
        /// index 3), not hard-coded. Committing "cy" there must append a third DataRow holding that
        /// value.
        /// </summary>
        [Fact]
        public void AddingToABoundGrid_AddsARecord_AndBeforeAddRowCanRefuse()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                var table = Table();
                grid.DataSource = table;
                grid.AllowAddNew = true;
                TestHost.Pump();
                int template = grid.Rows.Count - 1;

                grid.Select(template, 1);
                UserInput.Type(host.Form, "cy");
                UserInput.Press(host.Form, Keys.Down);
                Assert.Equal(3, table.Rows.Count);
                Assert.Equal("cy", table.Rows[2]["Name"]);

                // a refused add leaves the data alone
                grid.BeforeAddRow += (s, e) => e.Cancel = true;
                // The template is looked up again because the earlier add moved it down one row.
                // With BeforeAddRow cancelling, typing "dee" and pressing Down must leave the
                // table at 3 records.
                template = grid.Rows.Count - 1;
                grid.Select(template, 1);
                UserInput.Type(host.Form, "dee");
                UserInput.Press(host.Form, Keys.Down);
                Assert.Equal(3, table.Rows.Count);
            }
        }

        [Fact]
        public void ARecordAddedThroughTheNewRow_GetsARowOfItsOwn_AndANewTemplateFollows()
        {
            // bound as a program does, before the form shows it
            var table = Table();
            // The grid is bound and AllowAddNew is set before TestHost places it on a form, so the
            // template must already be at row 3 when the form shows.
            var grid = new C1FlexGrid { DataSource = table, AllowAddNew = true };
            using (var host = new TestHost(grid))
            {
                grid.Select(3, 1);
                UserInput.Type(host.Form, "Mango");
                // Enter commits "Mango". The grid then has 5 rows: row 3 is now an ordinary record
                // (IsNew false) and the template has moved to row 4.
                UserInput.Press(host.Form, Keys.Enter);

                Assert.Equal(5, grid.Rows.Count);
                Assert.False(grid.Rows[3].IsNew);
                Assert.True(grid.Rows[4].IsNew);
                // typing in that row again edits the same record
                grid.Select(3, 1);
                UserInput.Type(host.Form, "kiwi");
                UserInput.Press(host.Form, Keys.Enter);
                Assert.Equal(3, table.Rows.Count);
                Assert.Equal("kiwi", table.Rows[2]["Name"]);
            }
        }

        [Fact]
        public void AddingToASortedSource_StoresTheTypedValueInTheNewRecord()
        {
            // a data table whose column allows no nulls, and a binding list; each sorted by its header
            var table = Table();
            // With AllowDBNull off, the table refuses a record whose Name is null. The test
            // therefore passes only if the typed value is in the record when it is added. The
            // binding list starts unsorted (bob before ann), so the header click has a visible
            // effect.
            table.Columns["Name"].AllowDBNull = false;
            var list = new SortableBindingList<BindingTests.Fruit>();
            list.Add(new BindingTests.Fruit { Name = "bob" });
            list.Add(new BindingTests.Fruit { Name = "ann" });
            // The same steps run on each source with a fresh host, so the two runs do not share
            // grid state.
            foreach (var source in new object[] { table, list })
                using (var host = new TestHost())
                {
                    var grid = host.Grid;
                    grid.DataSource = source;
                    grid.AllowAddNew = true;
                    // Clicking the middle of the column-1 header cell sorts by Name, so rows 1 and
                    // 2 read ann, bob and the template stays at row 3.
                    var header = grid.GetCellRect(0, 1);
                    UserInput.Click(grid, new Point(header.X + header.Width / 2, header.Y + header.Height / 2));

                    grid.Select(3, 1);
                    UserInput.Type(host.Form, "c");
                    UserInput.Press(host.Form, Keys.Enter);
                    // After committing "c", rows 1 to 3 must read ann, bob, c in sorted order, and
                    // the template must have moved to row 4.
                    Assert.Equal(new[] { "ann", "bob", "c" }, Enumerable.Range(1, 3).Select(r => grid[r, 1]));
                    Assert.True(grid.Rows[4].IsNew);
                }
        }

        [Fact]
        public void FillingTheNewRowFieldByField_InASortedGrid_FillsTheNewRecord()
        {
            var table = Table();
            // Qty and Region give the new record three fields to fill. The ann and bob records get
            // no values for them.
            table.Columns.Add("Qty", typeof(int));
            table.Columns.Add("Region", typeof(string));
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.DataSource = table;
                grid.AllowAddNew = true;
                var header = grid.GetCellRect(0, 1);
                // Sorts by Name first, so the template must still collect every field while the
                // view is sorted.
                UserInput.Click(grid, new Point(header.X + header.Width / 2, header.Y + header.Height / 2));

                var cell = grid.GetCellRect(3, 1);
                // The click lands 5 pixels inside the left edge of template cell (3,1), starting
                // the edit there.
                UserInput.Click(grid, new Point(cell.X + 5, cell.Y + cell.Height / 2));
                UserInput.Type(host.Form, "al");
                UserInput.Press(host.Form, Keys.Right);
                UserInput.Type(host.Form, "4");
                UserInput.Press(host.Form, Keys.Right);
                UserInput.Type(host.Form, "North");
                UserInput.Press(host.Form, Keys.Enter);
                // All three fields typed across the row must land in one new record, the third
                // DataRow. The untouched ann record keeps DBNull in Qty and Region, which
                // string.Join renders as empty text, giving "ann,,".
                Assert.Equal("al,4,North", string.Join(",", table.Rows[2].ItemArray));
                Assert.Equal("ann,,", string.Join(",", table.Rows[0].ItemArray));
            }
        }

        [Fact]
        public void BindingWithAllowAddNewOn_ShowsEveryRecord_AndTheTemplateAddsANewOne()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                var table = Table();
                grid.AllowAddNew = true;
                // Here AllowAddNew is set before binding, the reverse of the other bound tests.
                // Both records must still show, with the template after them.
                grid.DataSource = table;
                Assert.Equal(4, grid.Rows.Count);   // header, ann, bob, template
                Assert.Equal("bob", grid[2, 1]);

                grid.Select(3, 1);
                UserInput.Type(host.Form, "Mango");
                UserInput.Press(host.Form, Keys.Enter);
                Assert.Equal(new[] { "ann", "bob", "Mango" }, table.Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
                // a reset of the list (a sort) keeps every record too
                table.DefaultView.Sort = "Name DESC";
                Assert.Equal(5, grid.Rows.Count);
            }
        }

        [Fact]
        public void ARecordCountChangedByAReset_KeepsTheTemplateBelowTheRecords()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                var table = Table();
                grid.DataSource = table;
                grid.AllowAddNew = true;
                // Clearing the table and adding "x" changes the record count. The grid follows
                // with the header, x and the template at index 2.
                table.Clear();
                table.Rows.Add("x");
                Assert.Equal(3, grid.Rows.Count);   // header, x, template
                Assert.True(grid.Rows[2].IsNew);
            }
        }

        [Fact]
        public void TheDeleteKey_RemovesTheSelectedRows_WithItsEvents()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.AllowDelete = true;
                // Row selection mode makes the Delete key act on whole rows.
                grid.SelectionMode = SelectionModeEnum.Row;
                var events = new List<string>();
                grid.BeforeDeleteRow += (s, e) => events.Add("before " + e.Row);
                grid.AfterDeleteRow += (s, e) => events.Add("after");

                // Deleting row 2 ("r2") leaves 3 rows, and "r3" moves up into row 2.
                // AfterDeleteRow logs no row number, so only "after" is expected.
                grid.Select(2, 1);
                UserInput.Press(host.Form, Keys.Delete);
                Assert.Equal(3, grid.Rows.Count);
                Assert.Equal("r3", grid[2, 1]);
                Assert.Equal(new[] { "before 2", "after" }, events);

                // a refused delete keeps the row, and raises no AfterDeleteRow
                events.Clear();
                // This second handler runs after the logging one, so "before 2" is still logged
                // before Cancel is set. The refused delete keeps the count at 3 and raises no
                // AfterDeleteRow.
                grid.BeforeDeleteRow += (s, e) => e.Cancel = true;
                UserInput.Press(host.Form, Keys.Delete);
                Assert.Equal(3, grid.Rows.Count);
                Assert.Equal(new[] { "before 2" }, events);

                // without AllowDelete the key deletes nothing
                var table = Table();
                // The same grid is rebound to a fresh two-record table with AllowDelete off.
                // Pressing Delete on row 1 must leave both records in place.
                grid.AllowDelete = false;
                grid.DataSource = table;
                grid.Select(1, 1);
                UserInput.Press(host.Form, Keys.Delete);
                Assert.Equal(2, table.Rows.Count);
            }
        }

        [Fact]
        public void DeletingARangeDownToTheNewRow_KeepsTheNewRow()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.AllowAddNew = true;
                grid.AllowDelete = true;
                // RowRange mode lets Shift+Down extend the selection from row 3 ("r3") down to
                // template row 4.
                grid.SelectionMode = SelectionModeEnum.RowRange;
                var deleting = new List<int>();
                grid.BeforeDeleteRow += (s, e) => deleting.Add(e.Row);

                grid.Select(3, 1);
                UserInput.Press(host.Form, Keys.Down | Keys.Shift);
                UserInput.Press(host.Form, Keys.Delete);

                // Only row 3 is reported as deleted; the template in the range is skipped. 5 rows
                // drop to 4, and the template closes up to index 3.
                Assert.Equal(new[] { 3 }, deleting);
                Assert.Equal(4, grid.Rows.Count);
                Assert.True(grid.Rows[3].IsNew);
            }
        }

        [Fact]
        public void DeletingFromABoundGrid_RemovesTheRecord()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                var table = Table();
                grid.DataSource = table;
                grid.AllowDelete = true;
                grid.SelectionMode = SelectionModeEnum.Row;
                // Row 1 shows "ann". Deleting it removes that DataRow, so "bob" becomes the only
                // record.
                grid.Select(1, 1);
                UserInput.Press(host.Form, Keys.Delete);
                Assert.Equal(1, table.Rows.Count);
                Assert.Equal("bob", table.Rows[0]["Name"]);
            }
        }

        [Fact]
        public void AfterARecordIsAddedOrDeletedInTheSource_TypingInTheTemplateAddsARecord()
        {
            // a record added or deleted in the source, or a record added here that the view's filter takes out
            foreach (string change in new[] { "add", "delete", "filter" })
                using (var host = new TestHost())
                {
                    var grid = host.Grid;
                    var table = Table();
                    // The grid is bound to a filtered DataView, not to the table, so changes made
                    // in the table or filtered out reach the grid only through the view.
                    grid.DataSource = new DataView(table) { RowFilter = "Name <> 'x'" };
                    grid.AllowAddNew = true;
                    Rectangle cell;
                    if (change == "add")
                        table.Rows.Add("cid");
                    else if (change == "delete")
                        table.Rows[0].Delete();
                    else
                    {
                        // "x" is committed through the template. The table keeps the record, but
                        // the view's filter drops it from the grid.
                        cell = grid.GetCellRect(grid.Rows.Count - 1, 1);
                        UserInput.Click(grid, new Point(cell.X + 5, cell.Y + cell.Height / 2));
                        UserInput.Type(host.Form, "x");
                        UserInput.Press(host.Form, Keys.Enter);
                    }
                    // The template's position is read again after the change, since each branch
                    // can move it. The record typed there must become the table's last row.
                    cell = grid.GetCellRect(grid.Rows.Count - 1, 1);
                    UserInput.Click(grid, new Point(cell.X + 5, cell.Y + cell.Height / 2));
                    UserInput.Type(host.Form, "dan");
                    UserInput.Press(host.Form, Keys.Enter);
                    Assert.Equal("dan", table.Rows[table.Rows.Count - 1]["Name"]);
                }
        }

        [Fact]
        public void TheEmptyNewRow_ShowsTheWatermark()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.AllowAddNew = true;
                // Moves the cursor to row 1, away from template row 4.
                grid.Select(1, 1);
                // The measured area spans template columns 1 and 2, room enough for the watermark
                // text.
                var rc = grid.GetCellRect(4, 1);
                rc.Width += grid.GetCellRect(4, 2).Width;
                int before, after;
                using (var bmp = host.Snapshot())
                    before = Ink(bmp, rc);
                grid.NewRowWatermark = "Add a row here";
                using (var bmp = host.Snapshot())
                    after = Ink(bmp, rc);
                // The watermark must add more than 20 differing pixels; the failure message shows
                // both counts.
                Assert.True(after > before + 20, before + " -> " + after);
            }
        }

        /// <summary>The number of pixels of the area (inside its top and bottom lines) that differ from its background.</summary>
        static int Ink(Bitmap bmp, Rectangle rc)
        {
            int n = 0;
            // The reference colour is sampled 3 pixels in from the right edge and 2 pixels below
            // the top, a spot expected to stay plain background. Any pixel not equal to it counts
            // as ink.
            Color back = bmp.GetPixel(rc.Right - 3, rc.Top + 2);
            for (int x = rc.Left; x < rc.Right; x++)
                for (int y = rc.Top + 2; y < rc.Bottom - 2; y++)
                    if (bmp.GetPixel(x, y) != back)
                        n++;
            return n;
        }
    }
}
