/*
 * Exercises the grid's UI Automation providers as a client would. A window is sent the get-object
 * message through a reflected WndProc call, and its provider is then read from a non-public
 * property. Tests query that provider through the Table, TableItem, GridItem, Value, Selection,
 * SelectionItem and Toggle patterns. Pattern casts whatever an element returns for a pattern id,
 * so a pattern of the wrong type fails the cast. Coverage includes cell values and names, fragment
 * navigation, header items, selection in both directions, writing values, ListBox multi-row
 * selection, and the column picker's search box and per-column toggle items.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;
using C1.Framework;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 33: the UI Automation providers of the grid, its cells, the column picker and its search
    /// box, walked through the stand-in's interfaces as a screen reader would.
    /// </summary>
    public class AutomationTests
    {
        // The grid hands out its provider through an internal property (what it answers WM_GETOBJECT with).
        private static IRawElementProviderFragmentRoot ProviderOf(C1FlexGridBase grid)
        {
            // The property is non-public, so it is found by reflection; if it could not be found,
            // prop would be null and the next line would throw.
            var prop = typeof(C1FlexGridBase).GetProperty("AccessibilityProvider", BindingFlags.Instance | BindingFlags.NonPublic);
            return (IRawElementProviderFragmentRoot)prop.GetValue(grid);
        }

        private static T Pattern<T>(IRawElementProviderSimple element, AutomationPattern pattern)
        {
            // A pattern the element does not support comes back as null, and the cast lets that
            // null through for interface types.
            return (T)element.GetPatternProvider(pattern.Id);
        }

        [Fact]
        public void ProviderGivesCountsValuesNamesNavigationAndSelection()
        {
            using (var form = new Form())
            using (var grid = new C1FlexGrid())
            {
                grid.Dock = DockStyle.Fill;
                form.Controls.Add(grid);
                // A 4 by 3 grid holding "alpha" at (1,1) and "beta" at (2,2). Column 1 gets the
                // caption "Name", which both the cell names and the header item use.
                grid.Rows.Count = 4;
                grid.Cols.Count = 3;
                grid.Cols[1].Caption = "Name";
                grid[1, 1] = "alpha";
                grid[2, 2] = "beta";
                form.Show();

                // a client asks the grid's window, which answers with its provider
                AskForProvider(grid);
                var root = ProviderOf(grid);
                var table = Pattern<ITableProvider>(root, TablePatternIdentifiers.Pattern);
                // The table pattern counts the fixed row and column too, so it reports the grid's
                // full 4 rows and 3 columns.
                Assert.Equal(4, table.RowCount);
                Assert.Equal(3, table.ColumnCount);

                // a cell's value and name
                var cell = (IRawElementProviderFragment)table.GetItem(1, 1);
                Assert.Equal("alpha", Pattern<IValueProvider>(cell, ValuePatternIdentifiers.Pattern).Value);
                // The cell's automation name is its column caption followed by "Row" and its row
                // index.
                Assert.Equal("Name Row 1", cell.GetPropertyValue(AutomationElementIdentifiers.NameProperty.Id));
                Assert.Equal(ControlType.DataItem.Id, cell.GetPropertyValue(AutomationElementIdentifiers.ControlTypeProperty.Id));

                // navigation: root -> row 0 -> row 1 -> its cells, and back up
                var row1 = root.Navigate(NavigateDirection.FirstChild).Navigate(NavigateDirection.NextSibling);
                var first = row1.Navigate(NavigateDirection.FirstChild);
                var second = first.Navigate(NavigateDirection.NextSibling);
                var last = row1.Navigate(NavigateDirection.LastChild);
                Assert.Equal(1, Pattern<IGridItemProvider>(second, GridItemPatternIdentifiers.Pattern).Row);
                Assert.Equal(1, Pattern<IGridItemProvider>(second, GridItemPatternIdentifiers.Pattern).Column);
                Assert.Equal("alpha", Pattern<IValueProvider>(second, ValuePatternIdentifiers.Pattern).Value);
                Assert.Equal(2, Pattern<IGridItemProvider>(last, GridItemPatternIdentifiers.Pattern).Column);
                // Navigation stops at the ends of a row instead of wrapping. Parent links must
                // return the same provider instances, which Assert.Same checks.
                Assert.Null(last.Navigate(NavigateDirection.NextSibling));
                Assert.Null(first.Navigate(NavigateDirection.PreviousSibling));
                Assert.Same(row1, second.Navigate(NavigateDirection.Parent));
                Assert.Same(root, row1.Navigate(NavigateDirection.Parent));

                // headers: the fixed row and column
                var headers = Pattern<ITableItemProvider>(cell, TableItemPatternIdentifiers.Pattern).GetColumnHeaderItems();
                // Only one column header item is expected, and it carries the caption of column 1.
                Assert.Single(headers);
                Assert.Equal("Name", Pattern<IValueProvider>(headers[0], ValuePatternIdentifiers.Pattern).Value);

                // selection: select a cell through its provider, read it back from the grid and the table
                var beta = Pattern<ISelectionItemProvider>(table.GetItem(2, 2), SelectionItemPatternIdentifiers.Pattern);
                // Selecting (2,2) through its provider moves the grid's cursor there and deselects
                // (1,1). The root's selection then holds that one cell.
                beta.Select();
                Assert.True(beta.IsSelected);
                Assert.Equal(2, grid.Row);
                Assert.Equal(2, grid.Col);
                Assert.False(Pattern<ISelectionItemProvider>(cell, SelectionItemPatternIdentifiers.Pattern).IsSelected);
                var selection = Pattern<ISelectionProvider>(root, SelectionPatternIdentifiers.Pattern).GetSelection();
                Assert.Single(selection);
                Assert.Equal("beta", Pattern<IValueProvider>(selection[0], ValuePatternIdentifiers.Pattern).Value);

                // writing a value through the Value pattern
                Pattern<IValueProvider>(cell, ValuePatternIdentifiers.Pattern).SetValue("gamma");
                Assert.Equal("gamma", grid[1, 1]);
            }
        }

        [Fact]
        public void ListBoxSelection_GivesTheCellsOfEverySelectedRow()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.Rows.Count = 10;
                grid.Cols.Count = 3;
                // In ListBox mode the first click selects row 2 alone, and Ctrl+clicks add rows 5
                // and 7 without clearing it.
                grid.SelectionMode = SelectionModeEnum.ListBox;
                foreach (int row in new[] { 2, 5, 7 })
                {
                    var rc = grid.GetCellRect(row, 1);
                    UserInput.Click(grid, new System.Drawing.Point(rc.X + rc.Width / 2, rc.Y + rc.Height / 2), row == 2 ? Keys.None : Keys.Control);
                }

                AskForProvider(grid);
                var selection = Pattern<ISelectionProvider>(ProviderOf(grid), SelectionPatternIdentifiers.Pattern).GetSelection();
                // Each selected cell becomes "row,column" text. The list is sorted before
                // comparing because the test does not check the order in which providers come
                // back.
                var cells = selection.Select(p => Pattern<IGridItemProvider>(p, GridItemPatternIdentifiers.Pattern)).Select(i => i.Row + "," + i.Column);
                // Only columns 1 and 2 are expected for each selected row.
                Assert.Equal(new[] { "2,1", "2,2", "5,1", "5,2", "7,1", "7,2" }, cells.OrderBy(c => c));
            }
        }

        // a UI Automation client asks a window for its provider (WM_GETOBJECT, root object id)
        private static void AskForProvider(Control window)
        {
            // Reading Handle creates the window handle if it does not exist yet. WndProc is
            // protected, so it is invoked by reflection with a message built for this window and
            // the root object id.
            var m = Message.Create(window.Handle, 0x3D, IntPtr.Zero, (IntPtr)AutomationInteropProvider.RootObjectId);
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, new object[] { m });
        }

        [Fact]
        public void ColumnPickerProviders_GiveTheSearchBoxAndOneToggleItemPerColumn()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                // Four columns, of which only 1 to 3 get captions. The picker is expected to list
                // exactly those three.
                grid.Cols.Count = 4;
                grid.Cols[1].Caption = "Name";
                grid.Cols[2].Caption = "City";
                grid.Cols[3].Caption = "Country";
                // Highlight search mode is set before the picker opens, and the test expects a
                // search box as the picker's first automation child.
                grid.ColumnPickerInfo.SearchMode = ColumnPickerSearchMode.Highlight;
                grid.ShowColumnPicker();
                var picker = ColumnPickerTests.OpenPicker(host);
                var view = picker.Controls.OfType<XView>().Single();

                // Both the picker's XView and its TextBox are asked for providers before the root
                // is read from the view's non-public Accessibility property.
                AskForProvider(view);
                AskForProvider(view.Controls.OfType<TextBox>().Single());
                var root = (IRawElementProviderFragmentRoot)view.GetType().GetProperty("Accessibility", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
                Assert.Equal("ColumnPicker", root.GetPropertyValue(AutomationElementIdentifiers.NameProperty.Id));
                // The picker's root reports the grid's own provider as its parent, so a client can
                // walk from the picker back up to the grid.
                Assert.Same(ProviderOf(grid), root.Navigate(NavigateDirection.Parent));

                // first the search box, then one item per column
                var search = root.Navigate(NavigateDirection.FirstChild);
                Assert.Equal(ControlType.Edit.Id, search.GetPropertyValue(AutomationElementIdentifiers.ControlTypeProperty.Id));
                var items = new System.Collections.Generic.List<IRawElementProviderFragment>();
                // Walks NextSibling until it returns null, collecting one fragment per column; the
                // last one collected must also be the root's LastChild.
                for (var f = search.Navigate(NavigateDirection.NextSibling); f != null; f = f.Navigate(NavigateDirection.NextSibling))
                    items.Add(f);
                Assert.Equal(new object[] { "Name", "City", "Country" }, items.Select(i => i.GetPropertyValue(AutomationElementIdentifiers.NameProperty.Id)));
                Assert.Same(items.Last(), root.Navigate(NavigateDirection.LastChild));

                // toggling an item hides and shows its column
                var city = Pattern<IToggleProvider>(items[1], TogglePatternIdentifiers.Pattern);
                Assert.Equal(ToggleState.On, city.ToggleState);
                // Each Toggle flips both the item's state and the visibility of column 2 ("City"),
                // and the second Toggle restores it.
                city.Toggle();
                Assert.Equal(ToggleState.Off, city.ToggleState);
                Assert.False(grid.Cols[2].Visible);
                city.Toggle();
                Assert.True(grid.Cols[2].Visible);

                // the search box's value is the search text
                var value = Pattern<IValueProvider>(search, ValuePatternIdentifiers.Pattern);
                // Setting the search box's value fills the picker's TextBox, and Value reads the
                // same text back.
                value.SetValue("cit");
                Assert.Equal("cit", value.Value);
                Assert.Equal("cit", view.Controls.OfType<TextBox>().Single().Text);
            }
        }
    }
}
