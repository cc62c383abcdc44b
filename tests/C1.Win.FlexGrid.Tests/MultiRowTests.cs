/*
 * Checks that a multi-row view, once its FlexGrid is set to a grid bound to a DataTable, lays each
 * record over a block of two grid rows under extra header and caption rows, and that clearing
 * FlexGrid brings back one row per record. TwoRowView supplies the field layout, Table builds the
 * source, and Texts and Layout read back what columns 1 and 2 show so whole grids can be compared
 * as strings. Each test binds the grid before attaching the view, then changes the table, a cell
 * or the keyboard state and inspects the grid or the table.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using C1.Win.FlexGrid.MultiRow;
using C1.Win.FlexGrid.View;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 30: a multi-row view attached to a bound grid lays each record over several grid rows,
    /// with the field captions in the header rows, as its fields define.
    /// </summary>
    public class MultiRowTests
    {
        // a multi-row view as a program writes one: the name over two columns, city and phone
        // under it
        sealed class TwoRowView : C1FlexGridMultiRowViewBase
        {
            /// <summary>
            /// Going by the assertions below, the numbers place each field in a record's block:
            /// Name over columns 1 and 2 of the first row, City in column 1 and Phone in column 2
            /// of the second.
            /// </summary>
            static readonly IMultiRowFieldInfo[] Fields =
            {
                new MultiRowFieldInfo("Name", "Full name", 0, 1, 0, 2),
                new MultiRowFieldInfo("City", "City", 1, 1, 1, 1),
                new MultiRowFieldInfo("Phone", "Phone", 1, 2, 1, 2),
            };

            /// <summary>
            /// One header band placed like Name; it becomes the single header row shown above the
            /// two caption rows.
            /// </summary>
            static readonly IMultiRowFieldInfo[] Header =
            {
                new MultiRowFieldInfo("Contact", "Contact", 0, 1, 0, 2),
            };

            protected override ReadOnlyCollection<IMultiRowFieldInfo> Headers => new ReadOnlyCollection<IMultiRowFieldInfo>(Header);
            protected override ReadOnlyCollection<IMultiRowFieldInfo> DataFields => new ReadOnlyCollection<IMultiRowFieldInfo>(Fields);
        }

        /// <summary>
        /// The rows are added but never accepted, so they stay in the Added state.
        /// </summary>
        static DataTable Table()
        {
            var t = new DataTable();
            t.Columns.Add("Name", typeof(string));
            t.Columns.Add("City", typeof(string));
            t.Columns.Add("Phone", typeof(string));
            t.Rows.Add("Ann Lee", "Oslo", "111");
            t.Rows.Add("Bo Ma", "Rome", "222");
            return t;
        }

        /// <summary>
        /// A field merged over both columns yields its text twice, as in Ann Lee/Ann Lee.
        /// </summary>
        static string[] Texts(C1FlexGrid g, int row)
        {
            return Enumerable.Range(1, 2).Select(c => g.GetDataDisplay(row, c)).ToArray();
        }

        // each row as it shows: its texts and how far the first cell spans
        static string Layout(C1FlexGrid g)
        {
            // A name row gives "Ann Lee/Ann Lee 2" because its merged cell ends at column 2; a
            // city row gives "Oslo/111 1".
            return string.Join(" | ", Enumerable.Range(0, g.Rows.Count).Select(r => string.Join("/", Texts(g, r)) + " " + g.GetMergedRange(r, 1).RightCol));
        }

        [Fact]
        public void RecordsAddedToOrDeletedFromTheTable_GetTheRowsABindingGives()
        {
            using (var host = new TestHost())
            using (var view = new TwoRowView())
            using (var fresh = new TwoRowView())
            {
                var g = host.Grid;
                var t = Table();
                g.DataSource = t;
                view.FlexGrid = g;
                t.Rows.Add("Cy Wu", "Pisa", "333");
                // A second view on a grid freshly bound to the same table gives the layout the
                // changed table should have; the first grid must match it without being rebound.
                fresh.FlexGrid = new C1FlexGrid { DataSource = t };
                Assert.Equal(Layout(fresh.FlexGrid), Layout(g));

                // Because the row is still Added, Delete removes it from the table outright
                // instead of marking it deleted.
                t.Rows[0].Delete();
                fresh.FlexGrid = new C1FlexGrid { DataSource = t };
                Assert.Equal(Layout(fresh.FlexGrid), Layout(g));
            }
        }

        [Fact]
        public void AttachedView_LaysEachRecordOverTwoRows_WithItsHeaders_AndDetachingUndoesIt()
        {
            using (var host = new TestHost())
            using (var view = new TwoRowView())
            {
                var g = host.Grid;
                g.DataSource = Table();
                view.FlexGrid = g;
                TestHost.Pump();

                // one header row, two caption rows, then two rows per record
                Assert.Equal(3, g.Rows.Fixed);
                // Three fixed rows plus two rows for each of the two records gives 7.
                Assert.Equal(3 + 2 * 2, g.Rows.Count);
                Assert.Equal(new[] { "Contact", "Contact" }, Texts(g, 0));
                Assert.Equal(new[] { "Full name", "Full name" }, Texts(g, 1));
                Assert.Equal(new[] { "City", "Phone" }, Texts(g, 2));
                Assert.Equal(new[] { "Ann Lee", "Ann Lee" }, Texts(g, 3));
                Assert.Equal(new[] { "Oslo", "111" }, Texts(g, 4));
                Assert.Equal(new[] { "Bo Ma", "Bo Ma" }, Texts(g, 5));
                Assert.Equal(new[] { "Rome", "222" }, Texts(g, 6));

                // the name is one cell over both columns; city and phone are cells of their own
                CellRange name = g.GetMergedRange(5, 1);
                Assert.Equal(new[] { 5, 1, 5, 2 }, new[] { name.TopRow, name.LeftCol, name.BottomRow, name.RightCol });
                CellRange city = g.GetMergedRange(6, 1);
                Assert.Equal(new[] { 6, 1, 6, 1 }, new[] { city.TopRow, city.LeftCol, city.BottomRow, city.RightCol });

                // an edit of a field cell goes to its record
                g[6, 2] = "333";
                // Row 6 is the second row of record (6 - 3) / 2 = 1, and column 2 there is Phone,
                // so the value goes to the table's second row.
                Assert.Equal("333", ((DataTable)g.DataSource).Rows[1]["Phone"]);

                // Detached, the grid has one fixed row and one row per record, 1 + 2 = 3, with Bo
                // Ma back on row 2.
                view.FlexGrid = null;
                Assert.Equal(1, g.Rows.Fixed);
                Assert.Equal(3, g.Rows.Count);
                Assert.Equal("Bo Ma", g.GetDataDisplay(2, g.Cols["Name"].Index));
            }
        }

        [Fact]
        public void TypingInTheTemplate_StoresEveryCharacterInTheNewRecord()
        {
            using (var host = new TestHost())
            using (var view = new TwoRowView())
            {
                var g = host.Grid;
                var t = Table();
                g.DataSource = t;
                g.AllowAddNew = true;
                view.FlexGrid = g;
                // The click lands 5 pixels inside the first data column of the last grid row,
                // where the new-record template is expected with AllowAddNew set.
                var cell = g.GetCellRect(g.Rows.Count - 1, 1);
                UserInput.Click(g, new System.Drawing.Point(cell.X + 5, cell.Y + cell.Height / 2));
                UserInput.Type(host.Form, "abc");
                UserInput.Press(host.Form, System.Windows.Forms.Keys.Enter);
                Assert.Equal("abc", t.Rows[2]["Name"]);
            }
        }
    }
}
