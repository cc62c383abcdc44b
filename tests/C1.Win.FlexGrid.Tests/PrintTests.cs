using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// Job 24: printing the grid renders on each page the cells that fall on it, with the header
    /// and footer, into the PrintDocument's Graphics.
    /// </summary>
    public class PrintTests
    {
        /// <summary>
        /// A print controller that renders the pages into bitmaps (letter size, one-inch margins),
        /// as a preview does, with no printer. Mono's PrintDocument.Print asks an installed printer
        /// for the paper size before each page, so this controller runs the document's page loop
        /// itself when printing starts (PrintPage until no page is left, then EndPrint) and then
        /// ends Print's own loop.
        /// </summary>
        sealed class BitmapPrintController : PrintController
        {
            public readonly List<Bitmap> Pages = new List<Bitmap>();

            static void Raise(PrintDocument doc, string method, EventArgs e)
            {
                try
                {
                    typeof(PrintDocument).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(doc, new object[] { e });
                }
                catch (TargetInvocationException ex)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }

            public override void OnStartPrint(PrintDocument document, PrintEventArgs e)
            {
                var settings = new PageSettings();
                bool more;
                do
                {
                    var page = new Bitmap(850, 1100);
                    using (var g = Graphics.FromImage(page))
                    {
                        g.Clear(Color.White);
                        var args = new PrintPageEventArgs(g, new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), settings);
                        Raise(document, "OnPrintPage", args);
                        more = args.HasMorePages && !args.Cancel;
                        if (args.Cancel)
                            page.Dispose();
                        else
                            Pages.Add(page);
                    }
                } while (more);
                Raise(document, "OnEndPrint", new PrintEventArgs());
                e.Cancel = true;
            }
        }

        static bool Shows(Bitmap page, Rectangle area, Func<Color, bool> test)
        {
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    if (test(page.GetPixel(x, y)))
                        return true;
            return false;
        }

        static bool Shows(Bitmap page, Color color)
        {
            return Shows(page, new Rectangle(100, 100, 650, 900), c => c.ToArgb() == color.ToArgb());
        }

        static bool Ink(Color c)
        {
            return c.GetBrightness() < 0.5f;
        }

        [Fact]
        public void PrintGrid_RendersEachPageWithItsCellsHeaderAndFooter()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.Rows.Count = 80;
                grid.Cols.Count = 3;
                var first = grid.Styles.Add("First");
                first.BackColor = Color.Lime;
                grid.Rows[1].Style = first;
                var last = grid.Styles.Add("Last");
                last.BackColor = Color.Red;
                grid.Rows[79].Style = last;

                var events = new List<string>();
                grid.BeginPrint += (s, e) => events.Add("begin");
                grid.PrintPage += (s, e) => events.Add("page " + grid.PrintParameters.PageNumber + " of " + grid.PrintParameters.PageCount);
                grid.EndPrint += (s, e) => events.Add("end");
                var printer = grid.PrintParameters;
                printer.Header = "Grid title";
                printer.Footer = "\t\tPage {0} of {1}";
                var controller = new BitmapPrintController();
                printer.PrintDocument.PrintController = controller;

                Assert.True(grid.PrintGrid("title", PrintGridFlags.ActualSize));

                var pages = controller.Pages;
                Assert.Equal(2, pages.Count);
                Assert.Equal(new[] { "begin", "page 1 of 2", "page 2 of 2", "end" }, events);
                Assert.Equal("title", printer.PrintDocument.DocumentName);
                // the first data row falls on the first page, the last on the second
                Assert.True(Shows(pages[0], Color.Lime));
                Assert.False(Shows(pages[0], Color.Red));
                Assert.True(Shows(pages[1], Color.Red));
                Assert.False(Shows(pages[1], Color.Lime));
                // header and footer text in the margins of every page
                foreach (var page in pages)
                {
                    Assert.True(Shows(page, new Rectangle(100, 20, 650, 80), Ink));
                    Assert.True(Shows(page, new Rectangle(100, 1000, 650, 100), Ink));
                }
            }
        }

        [Fact]
        public void PageBreaks_FollowBeforePageBreak_AndFitToPage()
        {
            using (var host = new TestHost())
            {
                var grid = host.Grid;
                grid.Rows.Count = 80;
                grid.Cols.Count = 3;
                var breaks = new List<int>();
                grid.BeforePageBreak += (s, e) =>
                {
                    breaks.Add(e.Row);
                    e.Cancel = breaks.Count == 1;   // refuse the first break offered
                };
                var controller = new BitmapPrintController();
                grid.PrintParameters.PrintDocument.PrintController = controller;

                grid.PrintGrid("t", PrintGridFlags.ActualSize);
                // a refused break is offered one row earlier
                Assert.Equal(breaks[0] - 1, breaks[1]);
                Assert.Equal(2, controller.Pages.Count);

                // fitting to the page gives one page
                controller.Pages.Clear();
                grid.PrintGrid("t", PrintGridFlags.FitToPage);
                Assert.Single(controller.Pages);

                // without printers the print dialog can't be shown
                if (PrinterSettings.InstalledPrinters.Count == 0)
                    Assert.Throws<InvalidPrinterException>(() => grid.PrintGrid("t", PrintGridFlags.ShowPrintDialog));
            }
        }
    }
}
