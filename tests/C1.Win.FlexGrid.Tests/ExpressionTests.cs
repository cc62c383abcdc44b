/*
 * Tests that an expression on a grid column or footer computes values from other columns of a
 * bound table, using a two-record table and a helper that appends named calculated columns. Grid
 * row 0 is the header, so record values are read from row 1 onward.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 15: column and footer expressions, evaluated by the expression plug-in the grid loads
    /// by name.
    /// </summary>
    public class ExpressionTests
    {
        /// <summary>
        /// The products of the two records are 2.5 * 4 = 10 and 10 * 3 = 30, and the footer test
        /// sums them to 40.
        /// </summary>
        static DataTable Table()
        {
            var table = new DataTable();
            table.Columns.Add("Price", typeof(double));
            table.Columns.Add("Qty", typeof(int));
            table.Rows.Add(2.5, 4);
            table.Rows.Add(10.0, 3);
            return table;
        }

        /// <summary>
        /// The new unbound column is appended and named before its expression is set, so tests can
        /// read it through grid[row, name].
        /// </summary>
        static Column AddCalculated(C1FlexGridBase grid, string name, string expression)
        {
            var col = grid.Cols.Add();
            col.Name = name;
            col.Expression = expression;
            return col;
        }

        [Fact]
        public void CalculatedColumn_ShowsValuesComputedFromOtherColumns_AndFollowsEdits()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                var table = Table();
                grid.DataSource = table;
                AddCalculated(grid, "Total", "[Price] * [Qty]");
                // Row 1 is the first record, giving 2.5 * 4 = 10; row 2 gives 10 * 3 = 30,
                // displayed as "30".
                Assert.Equal(10.0, Convert.ToDouble(grid[1, "Total"]));
                Assert.Equal("30", grid.GetDataDisplay(2, grid.Cols["Total"].Index));

                // An edit through the grid gives 2.5 * 5 = 12.5; the next edit goes straight to
                // the table and gives 1.0 * 3 = 3, so both paths update the column.
                grid[1, "Qty"] = 5;
                Assert.Equal(12.5, Convert.ToDouble(grid[1, "Total"]));
                table.Rows[1]["Price"] = 1.0;
                Assert.Equal(3.0, Convert.ToDouble(grid[2, "Total"]));

                // the header's expression icon opens the editor; cancelling it keeps the expression
                grid.Cols["Total"].AllowExpressionEditing = true;
                bool opened = false;
                // Application.Idle still fires while the click waits in the modal editor, so this
                // handler records that the editor opened and cancels it, which lets Click return;
                // it is removed right after the click.
                EventHandler cancel = (s, e) =>
                {
                    foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "ExpressionEditorForm" && f.Visible).ToList())
                    {
                        opened = true;
                        f.DialogResult = DialogResult.Cancel;
                    }
                };
                Application.Idle += cancel;
                var rc = grid.GetCellRect(0, grid.Cols["Total"].Index);
                // The click lands 4 pixels inside the header cell's right edge, at mid height.
                UserInput.Click(grid, new Point(rc.Right - 4, rc.Y + rc.Height / 2));
                Application.Idle -= cancel;
                Assert.True(opened);
                Assert.Equal("[Price] * [Qty]", grid.Cols["Total"].Expression);
            }
        }

        [Fact]
        public void Expressions_UseOtherCalculatedColumns_AndBadOnesGiveNoValue()
        {
            var grid = new C1FlexGrid();
            grid.DataSource = Table();
            AddCalculated(grid, "Total", "[Price] * [Qty]");
            // Double builds on another calculated column: 10 * 2 = 20. Bad names a column that
            // does not exist, and the test expects null instead of an exception.
            AddCalculated(grid, "Double", "[Total] * 2");
            AddCalculated(grid, "Bad", "[Nothing] + 1");
            Assert.Equal(20.0, Convert.ToDouble(grid[1, "Double"]));
            Assert.Null(grid[1, "Bad"]);
        }

        [Fact]
        public void ABoundField_KeepsItsData_EvenWithAnExpression()
        {
            var grid = new C1FlexGrid();
            grid.DataSource = Table();
            // Qty is bound to table data, so the test expects the stored 4 rather than the
            // expression's 2.5 * 100 = 250.
            grid.Cols["Qty"].Expression = "[Price] * 100";
            Assert.Equal(4, grid[1, "Qty"]);
        }

        [Fact]
        public void FooterExpression_IsEvaluatedOverTheData()
        {
            var grid = new C1FlexGrid();
            grid.DataSource = Table();
            var fd = new FooterDescription { Caption = "Total" };
            fd.Aggregates.Add(new AggregateDefinition { PropertyName = "Price", Expression = "Sum([Price] * [Qty])" });
            grid.Footers.Descriptions.Add(fd);
            // The footer is the grid's last row, and it shows 10 + 30 = 40 under the Price column.
            Assert.Equal(40.0, Convert.ToDouble(grid[grid.Rows.Count - 1, "Price"]));
        }
    }
}
