/*
 * Tests cell editing as a user drives it. Typing opens an editor; Enter or a cursor key commits;
 * Escape rolls back. BeforeEdit, StartEdit, ValidateEdit and AfterEdit fire in order, and each of
 * the cancellable ones can refuse. Other tests cover the editor a column's settings pick: a combo
 * for ComboList or a DataMap, a date picker, typed numeric and masked input, or a control assigned
 * as the column's Editor. The ComboBoxEditor view of an open combo is checked too. Each test uses
 * Host's 6×4 grid with the cursor on (1,1); keys are pressed on the form, while text is typed into
 * the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 3: cells are edited with the keyboard and the mouse through the grid's editors.
    /// </summary>
    public class EditingTests
    {
        static TestHost Host()
        {
            var host = new TestHost();
            host.Grid.Rows.Count = 6;
            host.Grid.Cols.Count = 4;
            // Cell (1,1) is the first data cell, the one that typing and F2 act on unless a test
            // selects another.
            host.Grid.Select(1, 1);
            TestHost.Pump();
            return host;
        }

        [Fact]
        public void Typing_StoresTheValue_AndTheEditEventsFireInOrder()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                var log = new List<string>();
                grid.BeforeEdit += (s, e) => log.Add("BeforeEdit");
                grid.StartEdit += (s, e) => log.Add("StartEdit");
                grid.ValidateEdit += (s, e) => log.Add("ValidateEdit");
                grid.AfterEdit += (s, e) => log.Add("AfterEdit " + e.Row + "," + e.Col);

                // Typing with no editor open starts one, and the typed text becomes its content.
                UserInput.Type(grid, "Hello");
                Assert.NotNull(grid.Editor);
                UserInput.Press(host.Form, Keys.Enter);

                Assert.Null(grid.Editor);
                Assert.Equal("Hello", grid[1, 1]);
                int start = log.IndexOf("StartEdit");
                // BeforeEdit may fire any number of times, so only its first position before
                // StartEdit is checked. It is then filtered out so the remaining events can be
                // compared in exact order.
                Assert.True(log.IndexOf("BeforeEdit") >= 0 && log.IndexOf("BeforeEdit") < start);
                Assert.Equal(new[] { "StartEdit", "ValidateEdit", "AfterEdit 1,1" },
                    log.Where(s => s != "BeforeEdit").ToArray());
                // Enter moved the cursor down (KeyActionEnter's default)
                Assert.Equal(2, grid.Row);
            }
        }

        [Fact]
        public void F2OpensTheEditor_EscapeRestoresTheOldValue()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid[1, 1] = "old";
                int afterEdit = 0;
                grid.AfterEdit += (s, e) => afterEdit++;

                // F2 opens the editor holding the cell's current text, rather than replacing it as
                // typing does.
                UserInput.Press(host.Form, Keys.F2);
                Assert.Equal("old", grid.Editor.Text);
                UserInput.Type(grid, "new");
                // Escape closes the editor without storing anything, so AfterEdit is never raised.
                UserInput.Press(host.Form, Keys.Escape);

                Assert.Null(grid.Editor);
                Assert.Equal("old", grid[1, 1]);
                Assert.Equal(0, afterEdit);
            }
        }

        [Fact]
        public void UpOnTheFirstLine_EndsTheEdit_AndOneLineSitsInTheMiddleOfATallRow()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.Select(2, 1);
                UserInput.Type(grid, "x");
                // Up in a one-line editor ends the edit, storing "x", and moves the cursor up to
                // row 1.
                UserInput.Press(host.Form, Keys.Up);

                Assert.Null(grid.Editor);
                Assert.Equal("x", grid[2, 1]);
                Assert.Equal(1, grid.Row);

                // the editor's text is centred as the cell's is (MiddleLeft)
                grid.Rows[1].Height = 100;
                grid[1, 1] = "Hello";
                UserInput.Press(host.Form, Keys.F2);
                var editor = grid.Editor;
                var ink = new List<int>();
                using (var bmp = new System.Drawing.Bitmap(editor.Width, editor.Height))
                {
                    editor.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height));
                    // Records each pixel row of the editor image that holds at least one dark
                    // pixel (brightness below 0.5), once per row; the min and max bound the drawn
                    // text.
                    for (int y = 0; y < bmp.Height; y++)
                        for (int x = 0; x < bmp.Width; x++)
                            if (bmp.GetPixel(x, y).GetBrightness() < 0.5f)
                            {
                                ink.Add(y);
                                break;
                            }
                }
                // The ink's midpoint must be within 3 px of the editor's middle. For example, ink
                // from y=44 to y=55 in a 100-px editor gives 49, which lies inside 47..53.
                Assert.InRange((ink.Min() + ink.Max()) / 2, editor.Height / 2 - 3, editor.Height / 2 + 3);
            }
        }

        [Fact]
        public void ReadOnlyGridColumnOrCancelledBeforeEdit_RefusesEditing()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                // With editing off for the whole grid, typing opens nothing and the cell stays
                // null.
                grid.AllowEditing = false;
                UserInput.Type(grid, "x");
                Assert.Null(grid.Editor);
                Assert.Null(grid[1, 1]);

                grid.AllowEditing = true;
                // A column-level refusal blocks F2 even though the grid itself allows editing.
                grid.Cols[1].AllowEditing = false;
                UserInput.Press(host.Form, Keys.F2);
                Assert.Null(grid.Editor);

                grid.Cols[1].AllowEditing = true;
                // Cancelling BeforeEdit makes StartEditing return false without opening an editor.
                grid.BeforeEdit += (s, e) => e.Cancel = true;
                Assert.False(grid.StartEditing(1, 1));
                Assert.Null(grid.Editor);
            }
        }

        [Fact]
        public void StartEditCancelled_OrValidateEditCancelled_KeepsTheValue()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid[1, 1] = "old";
                // Only column 2 is refused here, so (1,2) fails while (1,1) below still opens.
                grid.StartEdit += (s, e) => e.Cancel = e.Col == 2;
                Assert.False(grid.StartEditing(1, 2));

                bool refuse = true;
                // The lambda reads the captured flag, so setting refuse to false later lets the
                // next FinishEditing succeed.
                grid.ValidateEdit += (s, e) => e.Cancel = refuse;
                Assert.True(grid.StartEditing(1, 1));
                grid.Editor.Text = "new";
                Assert.False(grid.FinishEditing());      // refused: the editor stays open
                Assert.NotNull(grid.Editor);
                refuse = false;
                Assert.True(grid.FinishEditing());
                Assert.Equal("new", grid[1, 1]);
            }
        }

        [Fact]
        public void ComboList_EditsWithADropDownOfItsItems()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                // The '|' separated list becomes the combo's three items, in order.
                grid.Cols[1].ComboList = "Red|Green|Blue";
                Assert.True(grid.StartEditing(1, 1));
                var combo = Assert.IsAssignableFrom<ComboBox>(grid.Editor);
                Assert.Equal(new[] { "Red", "Green", "Blue" }, combo.Items.Cast<object>().Select(o => o.ToString()).ToArray());

                // Choosing index 1 and committing with Enter stores the item text "Green".
                combo.SelectedIndex = 1;
                UserInput.Press(host.Form, Keys.Enter);
                Assert.Equal("Green", grid[1, 1]);
            }
        }

        [Fact]
        public void ComboBoxEditor_GivesTheEditorsListSelectionAndDataMapKey()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.Cols[1].ComboList = "Red|Green|Blue";
                // The cell's value decides the selection when the editor opens: "Green" is item 1.
                // SelectedKey is null because the column has no DataMap.
                grid[1, 1] = "Green";
                UserInput.Press(host.Form, Keys.F2);
                Assert.Equal(3, grid.ComboBoxEditor.Items.Count);
                Assert.Equal(1, grid.ComboBoxEditor.SelectedIndex);
                Assert.Equal("Green", grid.ComboBoxEditor.SelectedItem);
                Assert.Null(grid.ComboBoxEditor.SelectedKey);
                UserInput.Press(host.Form, Keys.Escape);

                grid.Cols[2].DataMap = new MultiColumnDictionary("Ann\tSmith|Bob\tJones", 1, true);
                // The dictionary shows value 1 as "Jones", its second entry, so the combo selects
                // index 1 and reports 1 as SelectedKey.
                grid[1, 2] = 1;
                grid.Select(1, 2);
                UserInput.Press(host.Form, Keys.F2);
                Assert.Equal(2, grid.ComboBoxEditor.Items.Count);
                Assert.Equal(1, grid.ComboBoxEditor.SelectedIndex);
                Assert.Equal("Jones", grid.ComboBoxEditor.SelectedItem.ToString());
                Assert.Equal(1, grid.ComboBoxEditor.SelectedKey);
                UserInput.Press(host.Form, Keys.Escape);

                // With no editor open after Escape, ComboBoxEditor reports an empty state: index
                // -1, no item, no key and no Items.
                Assert.Equal(-1, grid.ComboBoxEditor.SelectedIndex);
                Assert.Null(grid.ComboBoxEditor.SelectedItem);
                Assert.Null(grid.ComboBoxEditor.SelectedKey);
                Assert.Null(grid.ComboBoxEditor.Items);
            }
        }

        [Fact]
        public void CheckBoxes_ToggleWithSpaceAndClick()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                // Giving (1,1) a check state makes Space toggle it, from Unchecked to Checked.
                grid.SetCellCheck(1, 1, CheckEnum.Unchecked);
                UserInput.Press(host.Form, Keys.Space);
                Assert.Equal(CheckEnum.Checked, grid.GetCellCheck(1, 1));

                // a bool column shows check boxes; a click on one toggles the value
                grid.Cols[2].DataType = typeof(bool);
                grid[1, 2] = false;
                var rc = grid.GetCellRect(1, 2);
                // A click in the middle of a bool cell flips its value from false to true.
                UserInput.Click(grid, new System.Drawing.Point(rc.X + rc.Width / 2, rc.Y + rc.Height / 2));
                Assert.Equal(true, grid[1, 2]);

                // a read-only grid refuses
                grid.AllowEditing = false;
                // Once editing is off, the same click leaves the value unchanged.
                UserInput.Click(grid, new System.Drawing.Point(rc.X + rc.Width / 2, rc.Y + rc.Height / 2));
                Assert.Equal(true, grid[1, 2]);
            }
        }

        [Fact]
        public void DateNumericAndMaskedColumns_TakeTypedValuesOfTheirKind()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.Cols[1].DataType = typeof(DateTime);
                grid[1, 1] = new DateTime(2024, 3, 5);
                // A DateTime column opens a DateTimePicker; the picker's value goes back to the
                // cell on Enter.
                Assert.True(grid.StartEditing(1, 1));
                var picker = Assert.IsAssignableFrom<DateTimePicker>(grid.Editor);
                picker.Value = new DateTime(2025, 1, 2);
                UserInput.Press(host.Form, Keys.Enter);
                Assert.Equal(new DateTime(2025, 1, 2), grid[1, 1]);

                // numbers: letters are not taken, the typed digits are stored as the column's type
                grid.Cols[2].DataType = typeof(int);
                grid.Select(1, 2);
                // The x is rejected, and the digits are stored as the int 42 rather than the
                // string "42".
                UserInput.Type(grid, "4x2");
                UserInput.Press(host.Form, Keys.Enter);
                Assert.Equal(42, grid[1, 2]);

                // a mask shapes what is typed
                grid.Cols[3].EditMask = "000-000";
                grid.Select(1, 3);
                // The mask takes six digits and supplies the dash, and the stored string includes
                // that dash.
                UserInput.Type(grid, "123456");
                UserInput.Press(host.Form, Keys.Enter);
                Assert.Equal("123-456", grid[1, 3]);
            }
        }

        [Fact]
        public void AColumnsEditorControl_EditsItsCells()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                var upDown = new NumericUpDown { Minimum = 0, Maximum = 100 };
                // A control assigned as the column's Editor replaces the built-in editors. The
                // decimal DataType makes the value come back as decimal.
                grid.Cols[1].Editor = upDown;
                grid.Cols[1].DataType = typeof(decimal);
                grid[1, 1] = 5m;

                // the control gets the cell's value, and its value goes back to the cell
                Assert.True(grid.StartEditing(1, 1));
                Assert.Same(upDown, grid.Editor);
                // The control receives the cell's value 5m and shows it as the text "5".
                Assert.Equal("5", upDown.Text);
                upDown.Value = 9m;
                Assert.True(grid.FinishEditing());
                Assert.Equal(9m, grid[1, 1]);
                // After FinishEditing the control is hidden, and its value 9m has been written to
                // the cell.
                Assert.False(upDown.Visible);
            }
        }

        [Fact]
        public void EllipsisComboList_WithShowButtonsAlways_ShowsItsButtonOnEveryRow()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.Cols[2].ComboList = "|...";
                // Always draws the button on every row, not only the cursor's; row 3 below is away
                // from the cursor at (1,1).
                grid.Cols[2].ShowButtons = ShowButtonsEnum.Always;
                grid.Invalidate();
                TestHost.Pump();

                // the "..." button is drawn at the right edge of an empty cell away from the cursor
                var rc = grid.GetCellRect(3, 2);
                // Samples a strip as wide as a vertical scroll bar at the cell's right end, one
                // pixel inside its borders. An empty, undrawn cell would give a single colour, so
                // finding more than one colour means a button was drawn.
                var colors = new HashSet<int>();
                using (var bmp = host.Snapshot())
                    for (int x = rc.Right - SystemInformation.VerticalScrollBarWidth + 1; x < rc.Right - 1; x++)
                        for (int y = rc.Y + 1; y < rc.Bottom - 1; y++)
                            colors.Add(bmp.GetPixel(x, y).ToArgb());
                Assert.True(colors.Count > 1, "no button drawn");

                // and a click on it fires CellButtonClick
                int clicks = 0;
                grid.CellButtonClick += (s, e) => clicks++;
                // A point 5 px left of the cell's right edge falls on that button.
                UserInput.Click(grid, new System.Drawing.Point(rc.Right - 5, rc.Y + rc.Height / 2));
                Assert.Equal(1, clicks);
            }
        }
    }
}
