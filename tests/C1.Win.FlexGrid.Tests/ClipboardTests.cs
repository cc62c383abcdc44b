/*
 * Tests how the grid handles Ctrl+C, Ctrl+X and Ctrl+V pressed on the host form, reading and
 * setting the system clipboard directly. Host fills rows 1–4 and columns 1–3 with texts naming
 * their own cell, so each check can tell where a pasted or kept value came from.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 19: with AutoClipboard the clipboard keys copy the selection as tab-separated text,
    /// cut it, and paste text into the cells.
    /// </summary>
    public class ClipboardTests
    {
        static TestHost Host()
        {
            var host = new TestHost();
            var grid = host.Grid;
            grid.Rows.Count = 5;
            grid.Cols.Count = 4;
            // Each text names its row and column; for example, row 2, column 3 holds r2c3.
            for (int r = 1; r < 5; r++)
                for (int c = 1; c < 4; c++)
                    grid[r, c] = "r" + r + "c" + c;
            grid.AutoClipboard = true;
            TestHost.Pump();
            return host;
        }

        static string[] Lines(string text)
        {
            // Splitting on both CR and LF and dropping empty entries turns the copied text into
            // its rows, whatever the line ending and whether or not the text ends with one.
            return text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void CtrlCAndCtrlV_CopyTheSelectionAndPasteIt()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.Select(1, 1, 2, 2);
                UserInput.Press(host.Form, Keys.Control | Keys.C);
                // The 2x2 block from (1,1) comes out as two lines, each with its two cells
                // separated by a tab.
                Assert.Equal(new[] { "r1c1\tr1c2", "r2c1\tr2c2" }, Lines(Clipboard.GetText()));

                grid.Select(3, 2);
                // Pasting at the single cell (3,2) fills a 2x2 block down and to the right, so
                // r1c1 lands in (3,2) and r2c2 in (4,3).
                UserInput.Press(host.Form, Keys.Control | Keys.V);
                Assert.Equal("r1c1", grid[3, 2]);
                Assert.Equal("r1c2", grid[3, 3]);
                Assert.Equal("r2c1", grid[4, 2]);
                Assert.Equal("r2c2", grid[4, 3]);
            }
        }

        [Fact]
        public void ClipboardKeys_FollowAutoClipboardAndAllowEditing()
        {
            using (var host = Host())
            {
                var grid = host.Grid;

                // Ctrl+X copies and clears the cells
                grid.Select(1, 3);
                UserInput.Press(host.Form, Keys.Control | Keys.X);
                Assert.Equal("r1c3", Clipboard.GetText().TrimEnd('\r', '\n'));
                // The cut cell counts as cleared whether it holds null or an empty string.
                Assert.True(grid[1, 3] == null || grid[1, 3].ToString() == "");

                // a read-only grid refuses the paste
                Clipboard.SetText("new");
                grid.AllowEditing = false;
                grid.Select(2, 1);
                UserInput.Press(host.Form, Keys.Control | Keys.V);
                Assert.Equal("r2c1", grid[2, 1]);

                // without AutoClipboard the keys leave the clipboard alone
                grid.AllowEditing = true;
                grid.AutoClipboard = false;
                // The clipboard still holds "new" after Ctrl+C, and Ctrl+V leaves r2c1 in place,
                // so neither key was handled.
                UserInput.Press(host.Form, Keys.Control | Keys.C);
                Assert.Equal("new", Clipboard.GetText());
                UserInput.Press(host.Form, Keys.Control | Keys.V);
                Assert.Equal("r2c1", grid[2, 1]);
            }
        }

        [Fact]
        public void PasteAndCut_LeaveReadOnlyCellsAlone()
        {
            using (var host = Host())
            {
                var grid = host.Grid;
                grid.Cols[2].AllowEditing = false;
                grid.Rows[3].AllowEditing = false;

                // Two rows of three Zs pasted at (2,1) span rows 2–3 and columns 1–3. Column 2 and
                // row 3 are read-only, so (2,2) and (3,1) keep their texts while (2,1) and (2,3)
                // take Z.
                Clipboard.SetText("Z\tZ\tZ\r\nZ\tZ\tZ");
                grid.Select(2, 1);
                UserInput.Press(host.Form, Keys.Control | Keys.V);
                Assert.Equal("Z", grid[2, 1]);
                Assert.Equal("Z", grid[2, 3]);
                Assert.Equal("r2c2", grid[2, 2]);
                Assert.Equal("r3c1", grid[3, 1]);

                grid.Select(1, 1, 1, 2);
                // Cutting (1,1) to (1,2) clears only column 1, since column 2 refuses edits.
                UserInput.Press(host.Form, Keys.Control | Keys.X);
                Assert.True(grid[1, 1] == null || grid[1, 1].ToString() == "");
                Assert.Equal("r1c2", grid[1, 2]);
            }
        }
    }
}
