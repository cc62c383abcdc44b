/*
 * Tests the column picker drop-down: opening it from the top-left tool button or ShowColumnPicker,
 * its check-box items and keys, search highlighting, the Showing and Shown events, themes, and a
 * view supplied by the program. OpenPicker finds the picker as a visible form owned by the host
 * form that holds an XView. Items walks that view's element tree depth-first, collecting
 * CheckBoxButtonElement items in tree order, the order the checks compare against.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.FlexGrid.ColumnPicker;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 27: the column picker: the tool button in the top-left cell and ShowColumnPicker open a
    /// drop-down that lists the columns with check boxes; unchecking hides a column, checking shows
    /// it; the search box marks the columns whose caption holds the typed text.
    /// </summary>
    public class ColumnPickerTests
    {
        /// <summary>
        /// Three scrollable columns, Name, City and Country, follow the fixed column 0. Two
        /// captions start with C, which the search check and OwnView rely on.
        /// </summary>
        static C1FlexGrid Grid(TestHost host)
        {
            var g = host.Grid;
            g.Rows.Count = 3;
            g.Cols.Count = 4;
            g.Cols[1].Caption = "Name";
            g.Cols[2].Caption = "City";
            g.Cols[3].Caption = "Country";
            return g;
        }

        // the drop-down the grid's form owns (a form whose content is an element view)
        internal static Form OpenPicker(TestHost host)
        {
            TestHost.Pump();
            // LastOrDefault takes the newest matching form; null means no picker is open.
            return host.Form.OwnedForms.LastOrDefault(f => f.Visible && f.Controls.OfType<XView>().Any());
        }

        internal static List<CheckBoxButtonElement> Items(Form picker)
        {
            var list = new List<CheckBoxButtonElement>();
            Collect(picker.Controls.OfType<XView>().Single().Element, list);
            return list;
        }

        /// <summary>
        /// Visits a parent before its children, so items keep the order in which they appear in the
        /// view.
        /// </summary>
        static void Collect(Element e, List<CheckBoxButtonElement> list)
        {
            if (e is CheckBoxButtonElement item)
                list.Add(item);
            foreach (Element child in e.Children)
                Collect(child, list);
        }

        static bool Marked(CheckBoxButtonElement item)
        {
            // An item counts as marked by the search when its text element's back color is the
            // system highlight color.
            return item.GetTextElement().Style.BackColor == SystemColors.Highlight;
        }

        [Fact]
        public void ToolButton_OpensPicker_UncheckHidesColumn_CheckShowsIt_SearchMarksMatches()
        {
            using (var host = new TestHost())
            {
                var g = Grid(host);
                g.ColumnPickerInfo.ShowToolButton = true;
                g.ColumnPickerInfo.SearchMode = ColumnPickerSearchMode.Highlight;
                var events = new List<string>();
                g.ColumnPickerShowing += (s, e) => events.Add("showing " + e.ColumnItems.Count);
                g.ColumnPickerShown += (s, e) => events.Add("shown " + string.Join(",", e.ColumnItems.Cast<ColumnPickerItem>().Select(i => i.Column.Caption)));

                Rectangle r = g.GetCellRect(0, 0);
                // Clicks the middle of cell (0,0), where the tool button is expected once
                // ShowToolButton is on.
                UserInput.Click(g, new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
                var picker = OpenPicker(host);
                Assert.NotNull(picker);
                // Showing reports three items before the picker appears, and Shown lists their
                // columns in grid order.
                Assert.Equal(new[] { "showing 3", "shown Name,City,Country" }, events);

                // one check box per scrollable column, checked while the column shows
                var items = Items(picker);
                Assert.Equal(new[] { "Name", "City", "Country" }, items.Select(i => i.Text));
                Assert.All(items, i => Assert.True(i.Checked));

                // the search box has the focus: Tab goes to the first column, Space toggles it
                UserInput.Press(picker, Keys.Tab);
                UserInput.Press(picker, Keys.Space);
                Assert.False(items[0].Checked);
                Assert.False(g.Cols[1].Visible);
                UserInput.Press(picker, Keys.Space);
                Assert.True(g.Cols[1].Visible);

                // typing in the search box marks the columns whose caption holds the text
                UserInput.Press(picker, Keys.Tab | Keys.Shift);
                UserInput.Type(picker, "CO");
                Assert.Equal(new[] { false, false, true }, items.Select(Marked));
                // Two Backspaces empty the box, and every mark goes away.
                UserInput.Press(picker, Keys.Back);
                UserInput.Press(picker, Keys.Back);
                Assert.All(items, i => Assert.False(Marked(i)));

                // Escape closes the drop-down
                UserInput.Press(picker, Keys.Escape);
                Assert.False(picker.Visible);
            }
        }

        [Fact]
        public void Showing_CancelOpensNothing_HiddenItemsAreNotListed_NoSearchModeNoSearchBox()
        {
            using (var host = new TestHost())
            {
                var g = Grid(host);
                bool shown = false;
                // Kept in a variable so the same handler can be removed further down.
                EventHandler<ColumnPickerShowingArgs> cancel = (s, e) => e.Cancel = true;
                g.ColumnPickerShowing += cancel;
                g.ColumnPickerShown += (s, e) => shown = true;
                g.ShowColumnPicker();
                Assert.Null(OpenPicker(host));
                Assert.False(shown);

                // a hidden column is listed unchecked; an item the handler hides is not listed;
                // no search mode: no text box in the view
                g.ColumnPickerShowing -= cancel;
                // Hiding the first item in Showing drops Name from the list. Column 3, hidden on
                // the grid, is still listed but unchecked.
                g.ColumnPickerShowing += (s, e) => e.ColumnItems[0].Visible = false;
                g.Cols[3].Visible = false;
                g.ShowColumnPicker();
                var picker = OpenPicker(host);
                Assert.True(shown);
                Assert.Equal(new[] { "City", "Country" }, Items(picker).Select(i => i.Text));
                Assert.Equal(new[] { true, false }, Items(picker).Select(i => i.Checked));
                Assert.Empty(picker.Controls.OfType<XView>().Single().Controls.OfType<TextBox>());
                // Checking the Country item makes column 3 visible again.
                Items(picker)[1].Checked = true;
                Assert.True(g.Cols[3].Visible);
            }
        }

        [Fact]
        public void ShowColumnPicker_WithASearchMode_OpensWithThatMode_AndTheGridsTheme()
        {
            using (var host = new TestHost())
            {
                var g = Grid(host);
                // The theme's container back color must become the picker view's back color.
                // Passing Highlight to ShowColumnPicker adds a search box even though
                // ColumnPickerInfo.SearchMode was never set.
                g.Theme = new Dictionary<string, object> { { "WinForms\\Containers\\BackColor", Color.Yellow } };
                g.ShowColumnPicker(ColumnPickerSearchMode.Highlight);
                var view = OpenPicker(host).Controls.OfType<XView>().Single();
                Assert.Single(view.Controls.OfType<TextBox>());
                Assert.Equal(Color.Yellow, view.Element.Style.BackColor);
            }
        }

        // a program's own picker view: one item per column whose caption starts with "C"
        sealed class OwnView : Panel, IColumnPickerView
        {
            public readonly List<string> Calls = new List<string>();
            readonly List<ColumnPickerItemBase> _items = new List<ColumnPickerItemBase>();

            public OwnView(C1FlexGrid grid)
            {
                foreach (Column c in grid.Cols)
                    if (c.Caption.StartsWith("C"))
                        _items.Add(new ColumnPickerItem(c));
            }

            public void Initialize(object parentControl) { Calls.Add("Initialize"); }
            /// <summary>
            /// The picker form's client size is expected to match this size.
            /// </summary>
            public Size ViewDefaultSize => new Size(120, 80);
            public IList<ColumnPickerItemBase> ColumnItems => _items;
            public void ReleaseResources() { Calls.Add("ReleaseResources"); }
        }

        [Fact]
        public void SetColumnPickerView_ThePickerShowsTheProgramsView_AndRefusesOtherControls()
        {
            using (var host = new TestHost())
            {
                var g = Grid(host);
                // SetColumnPickerView must throw ArgumentException both for a control that is not
                // an IColumnPickerView and for null.
                Assert.Throws<ArgumentException>(() => g.SetColumnPickerView(new Panel()));
                Assert.Throws<ArgumentException>(() => g.SetColumnPickerView(null));

                var view = new OwnView(g);
                g.SetColumnPickerView(view);
                IList<ColumnPickerItemBase> listed = null;
                g.ColumnPickerShown += (s, e) => listed = e.ColumnItems;
                g.ShowColumnPicker();

                // The custom view holds no XView, so the picker is found as the last visible owned
                // form, and the view must be parented to it.
                var picker = host.Form.OwnedForms.Last(f => f.Visible);
                Assert.Same(picker, view.Parent);
                Assert.Equal(new Size(120, 80), picker.ClientSize);
                Assert.Equal(new[] { "City", "Country" }, listed.Cast<ColumnPickerItem>().Select(i => i.Column.Caption));
                UserInput.Press(picker, Keys.Escape);
                // Escape closes the picker, after which the view has had Initialize and then
                // ReleaseResources, each once.
                Assert.Equal(new[] { "Initialize", "ReleaseResources" }, view.Calls);
            }
        }
    }
}
