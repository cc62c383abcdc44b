/*
 * Checks that binding the grid to a DataTable, a DataSet with a DataMember, a plain list or a
 * binding list builds its columns from the fields or item properties and its rows from the
 * records. It also checks that a value written on either side appears on the other. Each test sets
 * DataSource and then reads cells by row index and column name, with row 1 holding the first
 * record.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 2: a bound grid shows one column per field and one row per record, and edits flow both ways.
    /// </summary>
    public class BindingTests
    {
        public class Fruit
        {
            public string Name { get; set; }
            public int Qty { get; set; }
        }

        /// <summary>
        /// Builds a two-field table with two records, Apple 5 and Pear 3, so the bound grid expects
        /// Fixed + 2 columns and Fixed + 2 rows. The name parameter lets the DataSet test pick the
        /// table by DataMember.
        /// </summary>
        static DataTable Table(string name = "Fruits")
        {
            var t = new DataTable(name);
            t.Columns.Add("Name", typeof(string));
            t.Columns.Add("Qty", typeof(int));
            t.Rows.Add("Apple", 5);
            t.Rows.Add("Pear", 3);
            return t;
        }

        [Fact]
        public void DataTable_ColumnPerFieldRowPerRecord_EditsFlowBothWays()
        {
            var table = Table();
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.DataSource = table;
                TestHost.Pump();

                Assert.Equal(grid.Cols.Fixed + 2, grid.Cols.Count);
                Assert.Equal(grid.Rows.Fixed + 2, grid.Rows.Count);
                Assert.Equal("Qty", grid.Cols["Qty"].Caption);
                Assert.Equal(typeof(int), grid.Cols["Qty"].DataType);
                Assert.Equal(5, grid[1, "Qty"]);
                Assert.Equal("Pear", grid[2, "Name"]);

                // the grid writes to the source (coerced to the field's type)
                grid[1, "Qty"] = "8";
                // The string "8" set on a cell of the int field reaches the row as the int 8, so
                // the check compares against an int, not a string.
                Assert.Equal(8, table.Rows[0]["Qty"]);

                // the source's changes show in the grid
                table.Rows[1]["Name"] = "Plum";
                // Adding Kiwi makes three records, so the expected row count becomes Fixed + 3 and
                // Kiwi lands on row 3.
                table.Rows.Add("Kiwi", 1);
                TestHost.Pump();
                Assert.Equal("Plum", grid[2, "Name"]);
                Assert.Equal(grid.Rows.Fixed + 3, grid.Rows.Count);
                Assert.Equal("Kiwi", grid.GetDataDisplay(3, grid.Cols["Name"].Index));
                // Deleting the first record (Apple) drops the count back to Fixed + 2 and moves
                // Plum up to row 1. No Pump comes before these checks, so the grid must follow the
                // deletion at once.
                table.Rows[0].Delete();
                Assert.Equal(grid.Rows.Fixed + 2, grid.Rows.Count);
                Assert.Equal("Plum", grid[1, "Name"]);

                // The header cell of Qty must score more than 10 by ShowGridTests.Ink in a
                // snapshot of the host, so the caption has to be painted.
                using (var bmp = host.Snapshot())
                    Assert.True(ShowGridTests.Ink(bmp, grid.GetCellRect(0, grid.Cols["Qty"].Index)) > 10);
            }
        }

        [Fact]
        public void DataSetAndDataMember_BindTheNamedTable()
        {
            var ds = new DataSet();
            ds.Tables.Add(Table("Fruits"));
            var other = ds.Tables.Add("Other");
            other.Columns.Add("Id", typeof(int));

            var grid = new C1FlexGrid { DataSource = ds, DataMember = "Fruits" };

            Assert.Equal(grid.Cols.Fixed + 2, grid.Cols.Count);
            Assert.Equal("Apple", grid[1, "Name"]);

            // Changing only DataMember rebinds to Other: one Id column and no records, so only the
            // fixed rows remain.
            grid.DataMember = "Other";
            Assert.Equal(grid.Cols.Fixed + 1, grid.Cols.Count);
            Assert.Equal(grid.Rows.Fixed, grid.Rows.Count);
        }

        [Fact]
        public void Lists_GiveColumnsFromTheItemProperties_AndABindingListNotifies()
        {
            var list = new List<Fruit> { new Fruit { Name = "Apple", Qty = 5 } };
            var grid = new C1FlexGrid { DataSource = list };
            Assert.Equal(grid.Cols.Fixed + 2, grid.Cols.Count);
            Assert.Equal(5, grid[1, "Qty"]);
            grid[1, "Name"] = "Fig";
            Assert.Equal("Fig", list[0].Name);

            // The test expects Add and RemoveAt on the binding list to show in the grid without
            // setting DataSource again. Removing Apple moves Lime from row 2 to row 1.
            var bl = new SortableBindingList<Fruit>(list);
            grid.DataSource = bl;
            bl.Add(new Fruit { Name = "Lime", Qty = 2 });
            Assert.Equal(grid.Rows.Fixed + 2, grid.Rows.Count);
            Assert.Equal("Lime", grid[2, "Name"]);
            bl.RemoveAt(0);
            Assert.Equal("Lime", grid[1, "Name"]);
        }

        [Fact]
        public void WithoutAutoGenerateColumns_TheGridKeepsItsColumnsAndBindsThemByName()
        {
            // With AutoGenerateColumns off, binding keeps the two columns set up here. Column 1,
            // named Qty, takes the Qty field and its int type, so grid[2, 1] reads Pear's 3.
            var grid = new C1FlexGrid { AutoGenerateColumns = false };
            grid.Cols.Count = 2;
            grid.Cols[1].Name = "Qty";

            grid.DataSource = Table();

            Assert.Equal(2, grid.Cols.Count);
            Assert.Equal(typeof(int), grid.Cols[1].DataType);
            Assert.Equal(3, grid[2, 1]);
        }
    }
}
