/*
 * Tests column EditorValidation rules both inside the running grid and on their own. Edits are
 * driven through UserInput key and mouse messages, a ValidateEdit handler records the reason for
 * each refusal, and snapshots are measured with ShowGridTests.Ink to see whether an error glyph is
 * drawn. The last tests call Validate directly on RequiredRule, RangeRule, StringLengthRule and
 * CompareRule, covering their bounds and their empty, null and unconvertible inputs. ErrorTips is
 * the error provider the grid is given; only its ToolTip is read back.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 4: a column's validation rules refuse invalid edits with their reason; errors show a glyph and text.
    /// </summary>
    public class ValidationTests
    {
        /// <summary>An error provider as a program gives the grid: the grid shows its error texts in the provider's tool tip.</summary>
        public class ErrorTips : Component
        {
            /// <summary>
            /// The grid puts its error texts into this ToolTip, and the first test reads them back
            /// through GetToolTip.
            /// </summary>
            public ToolTip ToolTip { get; } = new ToolTip();
            public ContainerControl ContainerControl { get; set; }
            public void SetError(Control control, string text) { }
        }

        [Fact]
        public void InvalidEdit_IsRefusedWithItsReasonAndShown_AValidOneIsStored()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                var tips = new ErrorTips();
                // The provider and ShowErrors together make the grid draw error glyphs and show
                // tool tips.
                grid.C1SuperErrorProvider = tips;
                grid.ShowErrors = true;
                grid.Cols[1].Caption = "Qty";
                grid.Cols[1].DataType = typeof(int);
                // The range is inclusive, so 1 through 10 pass; the value 42 typed below fails it.
                grid.Cols[1].EditorValidation.Add(new RangeRule { Minimum = 1, Maximum = 10 });
                grid[1, 1] = 5;
                var reasons = new System.Collections.Generic.List<EditorValidationFailedReason>();
                // Only cancelled validations are recorded, so the list holds refusals alone.
                grid.ValidateEdit += (s, e) => { if (e.Cancel) reasons.Add(e.FailedReason); };
                grid.Select(1, 1);

                // Typing into the grid opens the cell's editor on the first key; Enter then tries
                // to commit "42".
                UserInput.Type(grid, "42");
                UserInput.Press(host.Form, Keys.Enter);

                // refused: the editor stays open on the cell, the value is unchanged
                Assert.NotNull(grid.Editor);
                Assert.Equal(5, grid[1, 1]);
                // Exactly one refusal, with reason Range.
                Assert.Equal(new[] { EditorValidationFailedReason.Range }, reasons.ToArray());
                // the cell shows the error glyph, and its text shows over the glyph
                var rc = grid.GetCellRect(1, 1);
                using (var bmp = host.Snapshot())
                    Assert.True(ShowGridTests.Ink(bmp, new Rectangle(rc.X, rc.Y, 14, rc.Height)) > 10);
                // Moving the pointer over the glyph brings up the error text, which names the
                // column caption "Qty".
                UserInput.Move(grid, new Point(rc.X + 5, rc.Y + rc.Height / 2));
                Assert.Contains("Qty", tips.ToolTip.GetToolTip(grid));

                grid.Editor.Text = "7";
                UserInput.Press(host.Form, Keys.Enter);
                Assert.Null(grid.Editor);
                // The stored value is the int 7, converted by the column's DataType, not the text
                // "7".
                Assert.Equal(7, grid[1, 1]);
            }
        }

        [Fact]
        public void CancellingARefusedEdit_TakesItsErrorAway_AndOtherErrorsShowAgain()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.ShowErrors = true;
                grid.Cols[1].DataType = typeof(int);
                grid.Cols[1].EditorValidation.Add(new RangeRule { Minimum = 1, Maximum = 10 });
                grid[1, 1] = 5;
                // Row 2 has a standing error of its own, so it can be told apart from the refused
                // edit on row 1.
                grid.GetCellErrorInfo += (s, e) => e.ErrorText = e.Row == 2 && e.Col == 1 ? "bad value" : null;
                grid.Select(1, 1);

                // 200 is outside 1 to 10, so Enter is refused and the editor stays open.
                UserInput.Type(grid, "200");
                UserInput.Press(host.Form, Keys.Enter);
                Assert.NotNull(grid.Editor);
                // Escape cancels the refused edit and leaves the old value 5 in place.
                UserInput.Press(host.Form, Keys.Escape);

                Assert.Null(grid.Editor);
                Assert.Equal(5, grid[1, 1]);
                Rectangle cancelled = grid.GetCellRect(1, 1), other = grid.GetCellRect(2, 1);
                using (var bmp = host.Snapshot())
                {
                    // The cancelled cell's glyph strip is blank, while row 2 still shows its own
                    // error.
                    Assert.Equal(0, ShowGridTests.Ink(bmp, new Rectangle(cancelled.X, cancelled.Y, 14, cancelled.Height)));
                    Assert.True(ShowGridTests.Ink(bmp, other) > 10);
                }
            }
        }

        [Fact]
        public void ARefusedEnter_PutsNoLineBreakIntoTheEditor()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                // No ShowErrors here: only the refusal and the editor text are checked.
                grid.Cols[1].EditorValidation.Add(new StringLengthRule { MaximumLength = 2 });
                grid.Select(1, 1);

                UserInput.Type(grid, "abc");
                // Each Enter also sends a '\r' character; after two refused Enters the text must
                // still be just "abc".
                UserInput.Press(host.Form, Keys.Enter);
                UserInput.Press(host.Form, Keys.Enter);
                Assert.Equal("abc", grid.Editor.Text);

                // Backspace takes the text down to "ab", which fits the two-character limit, so
                // the next Enter commits it.
                UserInput.Press(host.Form, Keys.Back);
                UserInput.Press(host.Form, Keys.Enter);
                Assert.Null(grid.Editor);
                Assert.Equal("ab", grid[1, 1]);
            }
        }

        [Fact]
        public void AClickRefusedByAnInvalidEdit_LeavesTheKeyboardWithTheEditor()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.Cols[1].EditorValidation.Add(new StringLengthRule { MaximumLength = 2 });
                grid.Select(1, 1);
                UserInput.Type(grid, "abc");
                UserInput.Press(host.Form, Keys.Enter);

                // The click lands on cell 3,2 while the refused edit is still open on cell 1,1.
                var rc = grid.GetCellRect(3, 2);
                UserInput.Click(grid, new Point(rc.X + 5, rc.Y + rc.Height / 2));
                // The cursor stays on row 1 and the editor keeps the keyboard focus.
                Assert.Equal(1, grid.Row);
                Assert.True(grid.Editor.Focused);
                UserInput.Press(host.Form, Keys.Escape);
                Assert.Null(grid.Editor);
                // The cell had no value before the edit, so cancelling leaves it null.
                Assert.Null(grid[1, 1]);
            }
        }

        [Fact]
        public void ShowErrors_DrawsTheGlyphOfACellOrRowError()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.Rows.Count = 4;
                grid.Cols.Count = 3;
                // The cell error is on 1,1 and the row error on row 2; row 2's glyph is looked for
                // in column 0, and cell 3,1 carries no error.
                grid.GetCellErrorInfo += (s, e) => e.ErrorText = e.Row == 1 && e.Col == 1 ? "bad value" : null;
                grid.GetRowErrorInfo += (s, e) => e.ErrorText = e.Row == 2 ? "bad row" : null;
                Rectangle cell = grid.GetCellRect(1, 1), row = grid.GetCellRect(2, 0), clean = grid.GetCellRect(3, 1);

                using (var bmp = host.Snapshot())
                {
                    // With ShowErrors still off, the error handlers draw nothing.
                    Assert.Equal(0, ShowGridTests.Ink(bmp, cell));
                    Assert.Equal(0, ShowGridTests.Ink(bmp, row));
                }
                grid.ShowErrors = true;
                using (var bmp = host.Snapshot())
                {
                    Assert.True(ShowGridTests.Ink(bmp, cell) > 10);
                    Assert.True(ShowGridTests.Ink(bmp, row) > 10);
                    // The cell with no error stays blank once ShowErrors is on.
                    Assert.Equal(0, ShowGridTests.Ink(bmp, clean));
                }
            }
        }

        [Fact]
        public void Rules_RunInOrderAndTheFirstFailureIsReported()
        {
            var grid = new C1FlexGrid();
            var col = grid.Cols[1];
            // Rules run in the order they were added: Required first, then the three-character
            // limit.
            col.EditorValidation.Add(new RequiredRule());
            col.EditorValidation.Add(new StringLengthRule { MaximumLength = 3 });
            using (var host = new TestHost(grid))
            {
                EditorValidationFailedReason reason = EditorValidationFailedReason.None;
                grid.ValidateEdit += (s, e) => reason = e.FailedReason;
                // "" fails Required before the length rule is reached; "abcd" passes Required and
                // fails on length.
                foreach (var c in new[] { Tuple("", EditorValidationFailedReason.Required), Tuple("abcd", EditorValidationFailedReason.StringLength) })
                {
                    Assert.True(grid.StartEditing(1, 1));
                    grid.Editor.Text = c.Item1;
                    // FinishEditing returns false when a rule refuses the edit.
                    Assert.False(grid.FinishEditing());
                    Assert.Equal(c.Item2, reason);
                    // This closes the refused edit, so StartEditing can open the next one.
                    grid.FinishEditing(true);
                }
            }
        }

        static System.Tuple<string, EditorValidationFailedReason> Tuple(string s, EditorValidationFailedReason r)
        {
            return System.Tuple.Create(s, r);
        }

        [Fact]
        public void RequiredRule_RefusesEmpty_UnlessEmptyStringsAreAllowed()
        {
            // null fails Required whatever AllowEmptyStrings says, as the last case shows; a
            // non-string value such as 0 passes.
            Assert.Equal(EditorValidationFailedReason.Required, new RequiredRule().Validate(null));
            Assert.Equal(EditorValidationFailedReason.Required, new RequiredRule().Validate(""));
            Assert.Equal(EditorValidationFailedReason.None, new RequiredRule().Validate(0));
            Assert.Equal(EditorValidationFailedReason.None, new RequiredRule { AllowEmptyStrings = true }.Validate(""));
            Assert.Equal(EditorValidationFailedReason.Required, new RequiredRule { AllowEmptyStrings = true }.Validate(null));
        }

        [Fact]
        public void RangeRule_TakesBothBoundsInclusively_AndRefusesWhatWontConvert()
        {
            var rule = new RangeRule { Minimum = 1, Maximum = 10 };
            // The string "1" is converted and is in range; "ten" cannot be converted and fails as
            // Range.
            Assert.Equal(EditorValidationFailedReason.None, rule.Validate("1"));
            Assert.Equal(EditorValidationFailedReason.None, rule.Validate(10));
            Assert.Equal(EditorValidationFailedReason.Range, rule.Validate(11));
            Assert.Equal(EditorValidationFailedReason.Range, rule.Validate(0));
            Assert.Equal(EditorValidationFailedReason.Range, rule.Validate("ten"));
            // a single bound is checked on its own
            Assert.Equal(EditorValidationFailedReason.Range, new RangeRule { Minimum = 1 }.Validate(-5));
            Assert.Equal(EditorValidationFailedReason.Range, new RangeRule { Maximum = 10 }.Validate(11));
            Assert.Equal(EditorValidationFailedReason.None, new RangeRule().Validate(-5));
        }

        [Fact]
        public void StringLengthRule_TakesBothLimitsInclusively()
        {
            var rule = new StringLengthRule { MinimumLength = 2, MaximumLength = 3 };
            Assert.Equal(EditorValidationFailedReason.None, rule.Validate("ab"));
            // A non-string value such as 123 can pass, while null fails.
            Assert.Equal(EditorValidationFailedReason.None, rule.Validate(123));
            Assert.Equal(EditorValidationFailedReason.StringLength, rule.Validate("abcd"));
            Assert.Equal(EditorValidationFailedReason.StringLength, rule.Validate(null));
        }

        [Fact]
        public void CompareRule_ComparesWithTheOtherColumnOfTheCursorRow()
        {
            var grid = new C1FlexGrid();
            grid.Cols[1].Name = "Password";
            grid.Cols[2].Name = "Confirm";
            // The rule compares against the column named "Password" and is added to column 2, so
            // it reaches the grid through that column.
            var rule = new CompareRule { OtherProperty = "Password" };
            grid.Cols[2].EditorValidation.Add(rule);
            grid[2, 1] = "secret";
            // The other value comes from the cursor row: selecting 2,2 makes "secret" the value to
            // match.
            grid.Select(2, 2);

            Assert.Equal(EditorValidationFailedReason.None, rule.Validate("secret"));
            Assert.Equal(EditorValidationFailedReason.Compare, rule.Validate("other"));
            // an empty other cell matches only an empty value
            grid.Select(3, 2);
            Assert.Equal(EditorValidationFailedReason.None, rule.Validate(""));
            Assert.Equal(EditorValidationFailedReason.Compare, rule.Validate("x"));
            // a rule without its column, or naming no column of the grid, fails
            Assert.Equal(EditorValidationFailedReason.Compare, new CompareRule { OtherProperty = "Password" }.Validate("secret"));
            // Renaming to a column the grid lacks makes even the matching value fail.
            rule.OtherProperty = "Nothing";
            Assert.Equal(EditorValidationFailedReason.Compare, rule.Validate("secret"));
        }
    }
}
