/*
 * Tests the column header context menu by sending right-button window messages straight to the
 * grid's WndProc, then clicking items of the menu the grid hands over in ColumnContextMenuOpened.
 * Menus logs the opening and opened events and keeps that menu, and Names reads column 1 of the
 * data rows in display order. The tests check sorting, grouping, auto-sizing, hiding, the picker
 * item, texts from a replaced resource manager, and the cases where no menu opens.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using C1.Util.Localization;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 34: with ColumnContextMenuEnabled, a right click on a column header opens a menu whose
    /// items (texts from RuntimeStrings.ContextMenu) sort, group, hide and auto-size that column
    /// and open the column picker.
    /// </summary>
    public class ColumnContextMenuTests
    {
        /// <summary>
        /// The non-public WndProc of Control, fetched by reflection so the test can feed it
        /// messages directly.
        /// </summary>
        static readonly MethodInfo WndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

        // a right click at a point of the grid, as the window messages bring it
        static void RightClick(C1FlexGrid g, int row, int col)
        {
            Rectangle r = g.GetCellRect(row, col);
            // Packs the cell centre into lParam as mouse messages carry it, with y in the high 16
            // bits and x in the low 16 bits. For example, x 60 and y 10 give (10 << 16) | 60.
            var lParam = (IntPtr)(((r.Y + r.Height / 2) << 16) | (r.X + r.Width / 2));
            foreach (int msg in new[] { 0x204, 0x205 })   // WM_RBUTTONDOWN, WM_RBUTTONUP
            {
                // wParam 2 on the down message marks the right button as pressed; the up message
                // carries 0.
                var m = Message.Create(g.Handle, msg, (IntPtr)(msg == 0x204 ? 2 : 0), lParam);
                WndProc.Invoke(g, new object[] { m });
                TestHost.Pump();
            }
        }

        /// <summary>
        /// Four records with apple twice, so sorting has a tie and grouping by Name gives three
        /// groups from four rows.
        /// </summary>
        static DataTable Table()
        {
            var t = new DataTable();
            t.Columns.Add("Name", typeof(string));
            t.Columns.Add("Qty", typeof(int));
            t.Rows.Add("pear", 5);
            t.Rows.Add("apple", 3);
            t.Rows.Add("fig", 7);
            t.Rows.Add("apple", 1);
            return t;
        }

        static string Names(C1FlexGrid g)
        {
            // Walks from the first data row to the last, skips group node rows, and joins the
            // display text of column 1, giving pear,fig,apple,apple after a descending sort.
            return string.Join(",", Enumerable.Range(g.Rows.Fixed, g.Rows.Count - g.Rows.Fixed).Where(r => !g.Rows[r].IsNode).Select(r => g.GetDataDisplay(r, 1)));
        }

        sealed class Menus
        {
            public readonly List<string> Log = new List<string>();
            public ContextMenuStrip Menu;

            public Menus(C1FlexGrid g)
            {
                g.ColumnContextMenuOpening += (s, e) => Log.Add("opening " + e.Col);
                // Only Opened hands over the menu, so Menu stays null when Opening is cancelled.
                g.ColumnContextMenuOpened += (s, e) => { Log.Add("opened " + e.Col); Menu = e.ContextMenuStrip; };
            }

            public string[] Texts => Menu.Items.OfType<ToolStripMenuItem>().Select(i => i.Text).ToArray();

            // clicks the item with the given text of the open menu
            public void Choose(string text)
            {
                Assert.True(Menu.Visible);
                // Single fails the test if no item, or more than one item, carries the text.
                Menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == text).PerformClick();
                // Closing the menu after the click means no menu is open before the next right
                // click.
                Menu.Close();
                TestHost.Pump();
            }
        }

        [Fact]
        public void RightClickOnAHeader_OpensTheMenu_AndEachItemDoesWhatItSaysToThatColumn()
        {
            using (var host = new TestHost())
            {
                var g = host.Grid;
                g.DataSource = Table();
                g.ColumnContextMenuEnabled = true;
                g.ColumnPickerInfo.ShowColumnMenuItem = true;
                var menus = new Menus(g);

                // Row 0 is the header and column 1 is Name, so both events report column 1.
                RightClick(g, 0, 1);
                Assert.Equal(new[] { "opening 1", "opened 1" }, menus.Log);
                Assert.Equal(new[] { "Sort Ascending", "Sort Descending", "Group by This Column", "Clear Grouping",
                    "Hide This Column", "Auto Size", "Auto Size (All Columns)", "Open Column Picker" }, menus.Texts);
                menus.Choose("Sort Descending");
                Assert.Equal("pear,fig,apple,apple", Names(g));
                RightClick(g, 0, 1);
                menus.Choose("Sort Ascending");
                Assert.Equal("apple,apple,fig,pear", Names(g));

                // group by the column, then the menu offers to ungroup it
                RightClick(g, 0, 1);
                menus.Choose("Group by This Column");
                // Grouping is expected in GroupDescriptions under the column's field name.
                Assert.Equal("Name", g.GroupDescriptions.Single().PropertyName);
                RightClick(g, 0, 1);
                Assert.Contains("UnGroup", menus.Texts);
                menus.Choose("Clear Grouping");
                Assert.True(g.GroupDescriptions == null || g.GroupDescriptions.Count == 0);

                // auto-size fits the column to its content; hide hides it
                g.Cols[2].Width = 300;
                RightClick(g, 0, 2);
                Assert.Equal("opened 2", menus.Log.Last());
                menus.Choose("Auto Size");
                Assert.True(g.Cols[2].Width < 100);
                RightClick(g, 0, 2);
                menus.Choose("Hide This Column");
                Assert.False(g.Cols[2].Visible);

                RightClick(g, 0, 1);
                menus.Choose("Open Column Picker");
                Assert.NotNull(ColumnPickerTests.OpenPicker(host));
            }
        }

        [Fact]
        public void GroupByThisColumn_AfterSortDescending_GroupsEachValueOnce()
        {
            using (var host = new TestHost())
            {
                var g = host.Grid;
                g.DataSource = Table();
                g.ColumnContextMenuEnabled = true;
                var menus = new Menus(g);

                RightClick(g, 0, 1);
                menus.Choose("Sort Descending");
                RightClick(g, 0, 1);
                menus.Choose("Group by This Column");
                // The node rows show the field and value in column 1. They come in ascending order
                // (apple, fig, pear) even after a descending sort, and each value appears once.
                Assert.Equal("Name: apple,Name: fig,Name: pear", string.Join(",", Enumerable.Range(1, g.Rows.Count - 1).Where(r => g.Rows[r].IsNode).Select(r => g.GetDataDisplay(r, 1))));
                // The data rows under the groups follow the same ascending order.
                Assert.Equal("apple,apple,fig,pear", Names(g));
                RightClick(g, 0, 1);
                // A further right click still opens the menu on the grouped grid.
                Assert.Equal("opened 1", menus.Log.Last());
            }
        }

        // a program's resources holding one German text of the menu
        sealed class GermanTexts : ResourceManager
        {
            public override string GetString(string name, CultureInfo culture)
            {
                // Returns the German text only for SortAscending in the de culture and null
                // otherwise, so the test expects the other items to keep their English texts.
                return culture.Name == "de" && name == "ContextMenu.SortAscending" ? "Aufsteigend sortieren" : null;
            }
        }

        [Fact]
        public void MenuTexts_FollowTheGridsLanguage_NotOnlyTheUICulture()
        {
            // The UI culture is set to en-US so that only the grid's Language can select the
            // German text. Both the culture and the static ResourceManager are restored in
            // finally.
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            RuntimeStrings.ResourceManager = new GermanTexts();
            try
            {
                using (var host = new TestHost())
                {
                    var g = host.Grid;
                    g.DataSource = Table();
                    g.ColumnContextMenuEnabled = true;
                    g.Language = Language.German;
                    var menus = new Menus(g);

                    RightClick(g, 0, 1);
                    Assert.Equal(new[] { "Aufsteigend sortieren", "Sort Descending" }, menus.Texts.Take(2));
                }
            }
            finally
            {
                RuntimeStrings.ResourceManager = null;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void NoMenu_OffTheHeaders_WhenDisabled_OrWhenOpeningIsCancelled()
        {
            using (var host = new TestHost())
            {
                var g = host.Grid;
                g.DataSource = Table();
                var menus = new Menus(g);

                // ColumnContextMenuEnabled is still off, so the header right click raises no
                // event.
                RightClick(g, 0, 1);
                Assert.Empty(menus.Log);

                g.ColumnContextMenuEnabled = true;
                // Once the menu is enabled, right clicks on a data cell and on the fixed column
                // still raise nothing; only header cells open the menu.
                RightClick(g, 1, 1);
                RightClick(g, 1, 0);
                Assert.Empty(menus.Log);

                // This handler runs after the one Menus added, so Opening is still logged, but the
                // menu never opens and Opened never fires.
                g.ColumnContextMenuOpening += (s, e) => e.Cancel = true;
                RightClick(g, 0, 1);
                Assert.Equal(new[] { "opening 1" }, menus.Log);
                Assert.Null(menus.Menu);
            }
        }
    }
}
