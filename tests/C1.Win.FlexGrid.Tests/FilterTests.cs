/*
 * Tests column filtering on a grid of five names with counts. A value filter keeps the rows whose
 * value is in ShowValues, and a condition filter joins two conditions with AND or OR. ApplyFilters
 * hides the rows that fail a filter, and the tests cover a ColumnFilter that holds both kinds. The
 * editor form is driven as a user would drive it: hover the header until HitTest finds the filter
 * icon, click it, then click the form's toolbar buttons by name. FilterDefinition is written from
 * one grid and read into another, and a last test binds a DataTable and sorts it by a header
 * click.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 9: column filters hide the rows that do not match, the filter editor form opened from
    /// the header icon applies and clears a filter, and FilterDefinition round-trips as XML.
    /// </summary>
    public class FilterTests
    {
        /// <summary>
        /// Row r holds Names[r-1] and Counts[r-1]; for example, row 4 is plum with 30. "apple"
        /// appears twice so the distinct-value list can be checked.
        /// </summary>
        static readonly string[] Names = { "apple", "pear", "apple", "plum", "fig" };
        static readonly int[] Counts = { 5, 12, 7, 30, 1 };

        static C1FlexGrid NewGrid()
        {
            var grid = new C1FlexGrid();
            grid.Rows.Count = 1 + Names.Length;
            grid.Cols.Count = 3;
            grid.Cols[1].Name = "Name";
            grid.Cols[2].Name = "Count";
            grid.Cols[2].DataType = typeof(int);
            for (int i = 0; i < Names.Length; i++)
            {
                grid[1 + i, 1] = Names[i];
                grid[1 + i, 2] = Counts[i];
            }
            // The tests cast the Filter of a column with no AllowFiltering of its own to
            // ColumnFilter.
            grid.AllowFiltering = true;
            return grid;
        }

        static string VisibleNames(C1FlexGrid grid)
        {
            // Comma-joins the names of the visible data rows in row order; header row 0 is
            // skipped.
            return string.Join(",", Enumerable.Range(1, Names.Length).Where(r => grid.Rows[r].Visible).Select(r => grid[r, 1]));
        }

        // clicks the filter icon in the header of a column and returns the editor form it opens
        static Form OpenEditorFromIcon(C1FlexGrid grid, int col)
        {
            var rc = grid.GetCellRect(0, col);
            int y = rc.Top + rc.Height / 2;
            // Steps leftward from the header's right edge, one pixel at a time, along its middle
            // until HitTest reports the filter icon.
            for (int x = rc.Right - 1; x > rc.Left; x--)
            {
                // the icon shows while the mouse is over the header
                UserInput.Move(grid, new System.Drawing.Point(x, y));
                if (grid.HitTest(x, y).Type != HitTestTypeEnum.FilterIcon)
                    continue;
                UserInput.Click(grid, new System.Drawing.Point(x, y));
                // Returns the first visible form whose type name is FilterEditorForm. If no pixel
                // hits the icon, the loop ends and null is returned.
                return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "FilterEditorForm" && f.Visible);
            }
            return null;
        }

        static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                // A depth-first search: each child is tested before its own children, so the first
                // match in Controls order wins.
                var found = c as T ?? Find<T>(c);
                if (found != null)
                    return found;
            }
            return null;
        }

        static void ClickButton(Form form, string name)
        {
            var strip = Find<ToolStrip>(form);
            // The toolbar item is looked up by its Name and clicked at the centre of its bounds.
            var r = strip.Items[name].Bounds;
            UserInput.Click(strip, new System.Drawing.Point(r.X + r.Width / 2, r.Y + r.Height / 2));
        }

        [Fact]
        public void EditorForm_OpensFromTheHeaderIcon_AppliesAndClearsAFilter()
        {
            using (var host = new TestHost(NewGrid()))
            {
                var grid = host.Grid;
                // ByValue is expected to make the column's Filter a ValueFilter, which the cast
                // below relies on.
                grid.Cols[1].AllowFiltering = AllowFiltering.ByValue;

                var form = OpenEditorFromIcon(grid, 1);
                Assert.NotNull(form);
                // a second click on the icon opens no second editor
                OpenEditorFromIcon(grid, 1);
                // After the second click on the icon, exactly one editor form is open.
                Assert.Single(Application.OpenForms.Cast<Form>(), f => f.GetType().Name == "FilterEditorForm");
                var editor = Find<ValueFilterEditor>(form);
                Assert.NotNull(editor);
                // the list holds the distinct values, all checked: one click on the box of "apple" unchecks it
                var list = Find<ListBox>(editor);
                // The list holds distinct, sorted values, so "apple" appears once although it
                // fills two rows.
                Assert.Equal(new object[] { "apple", "fig", "pear", "plum" }, list.Items.Cast<object>().ToArray());
                var item = list.GetItemRectangle(0);
                // Half the item height from the left lands on the check box rather than the text,
                // so one click toggles it.
                UserInput.Click(list, new System.Drawing.Point(item.X + item.Height / 2, item.Y + item.Height / 2));
                ClickButton(form, "_btnApplyFilter");
                // Unchecking apple hides rows 1 and 3.
                Assert.Equal("pear,plum,fig", VisibleNames(grid));
                // ShowValues carries no set order, so it is sorted before the compare.
                Assert.Equal(new object[] { "fig", "pear", "plum" }, ((ValueFilter)grid.Cols[1].Filter).ShowValues.OrderBy(x => x).ToArray());

                form = OpenEditorFromIcon(grid, 1);
                Assert.NotNull(form);
                ClickButton(form, "_btnClearFilter");
                Assert.False(grid.Cols[1].Filter.IsActive);
                Assert.Equal("apple,pear,apple,plum,fig", VisibleNames(grid));
            }
        }

        [Fact]
        public void EditorForm_OfADateColumn_OffersTheConditionEditor()
        {
            var grid = NewGrid();
            grid.Cols[2].DataType = typeof(System.DateTime);
            using (var host = new TestHost(grid))
            {
                var form = OpenEditorFromIcon(grid, 2);
                Assert.NotNull(Find<ConditionFilterEditor>(form));
                ClickButton(form, "_btnClearFilter");
            }
        }

        [Fact]
        public void ValueFilter_HidesRowsWhoseValueIsNotShown_AndResetShowsThemAgain()
        {
            var grid = NewGrid();
            grid.Cols[1].AllowFiltering = AllowFiltering.ByValue;
            // Plum fails this filter anyway. After Reset it is still hidden, so
            // "apple,pear,apple,fig" lacks it.
            grid.Rows[4].Visible = false;   // hidden by the program: no filter shows it
            var filter = (ValueFilter)grid.Cols[1].Filter;
            filter.ShowValues = new object[] { "apple", "fig" };
            grid.ApplyFilters();
            Assert.Equal("apple,apple,fig", VisibleNames(grid));

            filter.Reset();
            grid.ApplyFilters();
            Assert.Equal("apple,pear,apple,fig", VisibleNames(grid));
        }

        [Fact]
        public void FilterOfAMappedColumn_TestsTheMappedValues_AsItsEditorListsThem()
        {
            var grid = NewGrid();
            // The value filter tests the mapped text, so "many" keeps counts 12 (pear) and 30
            // (plum).
            grid.Cols[2].DataMap = new System.Collections.Hashtable { { 5, "few" }, { 12, "many" }, { 7, "few" }, { 30, "many" }, { 1, "few" } };
            ((ColumnFilter)grid.Cols[2].Filter).ValueFilter.ShowValues = new object[] { "many" };
            grid.ApplyFilters();
            Assert.Equal("pear,plum", VisibleNames(grid));
        }

        [Theory]
        [InlineData(true, "apple,pear,apple")]          // 5 <= Count < 20
        [InlineData(false, "apple,pear,apple,plum,fig")] // 5 <= Count or Count < 20
        public void ConditionFilter_JoinsItsTwoConditions(bool and, string expected)
        {
            var grid = NewGrid();
            grid.Cols[2].AllowFiltering = AllowFiltering.ByCondition;
            var filter = (ConditionFilter)grid.Cols[2].Filter;
            filter.Condition1.Operator = ConditionOperator.GreaterThanOrEqualTo;
            filter.Condition1.Parameter = 5;
            filter.Condition2.Operator = ConditionOperator.LessThan;
            filter.Condition2.Parameter = 20;
            filter.AndConditions = and;
            grid.ApplyFilters();
            Assert.Equal(expected, VisibleNames(grid));
        }

        [Fact]
        public void FiltersOfTwoColumns_BothMustPass()
        {
            var grid = NewGrid();
            ((ColumnFilter)grid.Cols[1].Filter).ValueFilter.ShowValues = new object[] { "apple", "plum" };
            // A count above 6 keeps 12, 7 and 30. Intersected with the names apple and plum, that
            // leaves row 3 (apple, 7) and row 4 (plum, 30).
            var cf = ((ColumnFilter)grid.Cols[2].Filter).ConditionFilter;
            cf.Condition1.Operator = ConditionOperator.GreaterThan;
            cf.Condition1.Parameter = 6;
            grid.ApplyFilters();
            Assert.Equal("apple,plum", VisibleNames(grid));
        }

        [Fact]
        public void FilterDefinition_ReadsBackToTheSameFilter()
        {
            var grid = NewGrid();
            var cf = (ColumnFilter)grid.Cols[2].Filter;
            cf.ConditionFilter.Condition1.Operator = ConditionOperator.GreaterThan;
            cf.ConditionFilter.Condition1.Parameter = 6;
            // With AND off and only Condition1 set, the count filter alone decides that column.
            cf.ConditionFilter.AndConditions = false;
            ((ColumnFilter)grid.Cols[1].Filter).ValueFilter.ShowValues = new object[] { "pear", "plum", "apple" };
            grid.ApplyFilters();
            string xml = grid.FilterDefinition;

            var other = NewGrid();
            // Reading the XML also applies it: pear 12, apple 7 and plum 30 are visible with no
            // ApplyFilters call.
            other.FilterDefinition = xml;
            var cf2 = (ColumnFilter)other.Cols[2].Filter;
            Assert.Equal(ConditionOperator.GreaterThan, cf2.ConditionFilter.Condition1.Operator);
            Assert.Equal(6, cf2.ConditionFilter.Condition1.Parameter);
            Assert.False(cf2.ConditionFilter.AndConditions);
            Assert.Equal(new object[] { "apple", "pear", "plum" }, ((ColumnFilter)other.Cols[1].Filter).ValueFilter.ShowValues.OrderBy(x => x).ToArray());
            // Writing the read filters back yields the same XML.
            Assert.Equal(xml, other.FilterDefinition);
            Assert.Equal("pear,apple,plum", VisibleNames(other));
        }

        [Fact]
        public void BoundGrid_AfterASortOfItsSource_TheFilterHidesTheRowsThatFail()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Count", typeof(int));
            for (int i = 0; i < Names.Length; i++)
                table.Rows.Add(Names[i], Counts[i]);
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                // Binding builds the columns from the table, Name as column 1 and Count as column
                // 2; the filter then keeps counts above 6.
                grid.DataSource = table;
                var cf = ((ColumnFilter)grid.Cols[2].Filter).ConditionFilter;
                cf.Condition1.Operator = ConditionOperator.GreaterThan;
                cf.Condition1.Parameter = 6;
                grid.ApplyFilters();

                var rc = grid.GetCellRect(0, 1);
                // Clicking the Name header sorts the source ascending: apple 5, apple 7, fig 1,
                // pear 12, plum 30. The filter then hides apple 5 and fig, leaving
                // "apple,pear,plum".
                UserInput.Click(grid, new System.Drawing.Point(rc.X + rc.Width / 2, rc.Y + rc.Height / 2));
                Assert.Equal("apple,apple,fig,pear,plum", string.Join(",", Enumerable.Range(1, Names.Length).Select(r => grid[r, 1])));
                Assert.Equal("apple,pear,plum", VisibleNames(grid));
            }
        }
    }
}
