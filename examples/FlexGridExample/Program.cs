/*
 * Builds a five-row product table in memory, binds it to a grid that fills a window, shows Price
 * as currency and runs that window as the main form.
 */
using System;
using System.Data;
using System.Windows.Forms;
using C1.Win.FlexGrid;

namespace FlexGridExample
{
    /// <summary>
    /// A form that shows a grid bound to a small table built in code.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var table = new DataTable("Products");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Category", typeof(string));
            table.Columns.Add("Price", typeof(decimal));
            table.Columns.Add("InStock", typeof(bool));
            // Values follow the column order; the m suffix makes each price a decimal, matching
            // the Price column's type.
            table.Rows.Add("Chai", "Beverages", 18m, true);
            table.Rows.Add("Chang", "Beverages", 19m, false);
            table.Rows.Add("Aniseed Syrup", "Condiments", 10m, true);
            table.Rows.Add("Tofu", "Produce", 23.25m, true);
            table.Rows.Add("Konbu", "Seafood", 6m, false);

            var grid = new C1FlexGrid { Dock = DockStyle.Fill, DataSource = table };
            // C2 is the standard currency format with two decimals, so 23.25 shows as two-decimal
            // money in the current culture.
            grid.Cols["Price"].Format = "C2";

            var form = new Form { Text = "Grid example", Width = 640, Height = 400 };
            form.Controls.Add(grid);
            Application.Run(form);
        }
    }
}
