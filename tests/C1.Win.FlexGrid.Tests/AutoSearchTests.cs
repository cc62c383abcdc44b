using System;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 7: typing letters on a column moves the cursor to the first row whose text begins with
    /// them (AutoSearch, AutoSearchDelay).
    /// </summary>
    public class AutoSearchTests
    {
        static readonly string[] Fruits = { "apple", "banana", "blueberry", "cherry", "avocado" };

        static TestHost NewHost(AutoSearchEnum mode, int startRow = 1)
        {
            var host = new TestHost();
            var grid = host.Grid;
            grid.Rows.Count = 1 + Fruits.Length;
            grid.Cols.Count = 3;
            for (int i = 0; i < Fruits.Length; i++)
            {
                grid[1 + i, 1] = Fruits[i];
                grid[1 + i, 2] = i;
            }
            grid.AutoSearch = mode;
            grid.Select(startRow, 1);
            TestHost.Pump();
            return host;
        }

        [Fact]
        public void TypingLetters_MovesTheCursorToTheRowThatBeginsWithThem()
        {
            using (var host = NewHost(AutoSearchEnum.FromCursor))
            {
                var grid = host.Grid;
                UserInput.Type(grid, "b");
                Assert.Equal(2, grid.Row);          // banana
                UserInput.Type(grid, "l");
                Assert.Equal(3, grid.Row);          // blueberry: "bl" matches below banana
                Assert.Equal(1, grid.Col);
                Assert.Equal("banana", grid[2, 1]); // searching edits nothing
            }
        }

        [Theory]
        [InlineData("e")]   // inside "apple", "blueberry", "cherry", but no text begins with it
        [InlineData("(")]   // a character that means something in a pattern is plain text here
        public void TextThatNoRowBeginsWith_LeavesTheCursor(string typed)
        {
            using (var host = NewHost(AutoSearchEnum.FromCursor))
            {
                UserInput.Type(host.Grid, typed);
                Assert.Equal(1, host.Grid.Row);
                Assert.Null(host.Grid.Editor);
            }
        }

        [Theory]
        [InlineData(AutoSearchEnum.FromTop, 1)]     // apple, the first row
        [InlineData(AutoSearchEnum.FromCursor, 5)]  // avocado, the first below the cursor
        public void SearchStart_FollowsTheMode(AutoSearchEnum mode, int expected)
        {
            using (var host = NewHost(mode, startRow: 4))
            {
                UserInput.Type(host.Grid, "a");
                Assert.Equal(expected, host.Grid.Row);
            }
        }

        [Fact]
        public void HiddenRows_AreNotSearched()
        {
            using (var host = NewHost(AutoSearchEnum.FromTop))
            {
                var grid = host.Grid;
                grid.Rows[2].Visible = false;   // banana
                UserInput.Type(grid, "b");
                Assert.Equal(3, grid.Row);      // blueberry
            }
        }

        [Fact]
        public void SameLetterAgain_OrDownKey_GoesToTheNextMatch_WrappingToTheTop()
        {
            using (var host = NewHost(AutoSearchEnum.FromCursor))
            {
                var grid = host.Grid;
                UserInput.Type(grid, "a");      // from apple: avocado
                Assert.Equal(5, grid.Row);
                UserInput.Press(grid, Keys.Down); // same text, next match: wraps to apple
                Assert.Equal(1, grid.Row);
                UserInput.Type(grid, "a");      // "aa" matches nothing: searches "a" again from here
                Assert.Equal(5, grid.Row);
            }
        }

        [Fact]
        public void TypedTextIsForgotten_OnEscape_AndAfterTheDelay()
        {
            using (var host = NewHost(AutoSearchEnum.FromCursor))
            {
                var grid = host.Grid;
                Assert.Throws<ArgumentOutOfRangeException>(() => grid.AutoSearchDelay = 0);

                UserInput.Type(grid, "b");
                UserInput.Press(grid, Keys.Escape);
                UserInput.Type(grid, "l");          // "l" alone matches nothing
                Assert.Equal(2, grid.Row);

                grid.AutoSearchDelay = 0.1;
                grid.Select(1, 1);
                UserInput.Type(grid, "b");
                var end = DateTime.Now.AddMilliseconds(600);
                while (DateTime.Now < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                UserInput.Type(grid, "l");
                Assert.Equal(2, grid.Row);
            }
        }
    }
}
