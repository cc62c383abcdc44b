using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Provides the ability to print a grid to a printer or print preview dialog.
    /// </summary>
    public class GridPrinter : IDisposable
    {
        private bool _disposed = false;
        private C1FlexGridBase _flex;
        private PrintDocument _doc;
        private PrintPreviewDialog _previewDlg;
        private PrintGridFlags _flags;
        private int _pageNumber;
        private int _printToPageNumber;
        private string _header, _footer;
        private Font _headerFont, _footerFont;
        private PrintDocumentGridRenderer _gr;
        private const string DefaultHeader = "";
        /// <summary>
        /// Tabs split the text into left, center and right sections, so two leading tabs
        /// right-align the page text; {0} and {1} are replaced in DrawText.
        /// </summary>
        private const string DefaultFooter = "\t\tPage {0} of {1}";
        /// <summary>
        /// Initializes a new instance of the <see cref="GridPrinter"/> class. 
        /// </summary>
        /// <param name="flex">The <see cref="C1FlexGridBase"/> control to print.</param>
        internal GridPrinter(C1FlexGridBase flex)
        {
            _flex = flex;
            _doc = new PrintDocument();
            _doc.BeginPrint += new PrintEventHandler(_printDoc_BeginPrint);
            _doc.EndPrint += new PrintEventHandler(_printDoc_EndPrint);
            _doc.PrintPage += new PrintPageEventHandler(_printDoc_PrintPage);
            // The print controller is replaced only on platforms before Win32NT; elsewhere the
            // document keeps its default controller.
            if (Environment.OSVersion.Platform < PlatformID.Win32NT)
            {
                _doc.PrintController = new StandardPrintController();
            }
            // This is only the initial name; ShowDialogsAndPrint replaces it with the title it is
            // given.
            _doc.DocumentName = _flex.Name;
            _headerFont = _footerFont = null;
            _header = DefaultHeader;
            _footer = DefaultFooter;
        }
        /// <summary>
        /// Releases the unmanaged resources allocated for the grid printer.
        /// </summary>
        ~GridPrinter()
        {
            // Passing false leaves _doc and _previewDlg alone, because during finalization they
            // may already have been finalized.
            this.Dispose(false);
        }
        /// <summary>
        /// Releases all resources used by the grid printer.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases the resources used by the grid printer.
        /// </summary>
        /// <param name="disposing"><b>True</b> to release both managed and unmanaged resources; <b>False</b> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing, so Dispose may be called more than once.
            if (_disposed)
                return;
            if (disposing)
            {
                if (_doc != null)
                    _doc.Dispose();
                if (_previewDlg != null)
                    _previewDlg.Dispose();
            }
            _disposed = true;
        }

        /// <summary>
        /// Gets the PrintDocument used to print the grid.
        /// </summary>
        public PrintDocument PrintDocument
        {
            get
            {
                return _doc;
            }
        }

        /// <summary>
        /// Gets or sets the font used to print the header.
        /// </summary>
        [DefaultValue(null)]
        public Font HeaderFont
        {
            get
            {
                return _headerFont;
            }
            set
            {
                _headerFont = value;
            }
        }

        /// <summary>
        /// Gets or sets the font used to print the footer.
        /// </summary>
        [DefaultValue(null)]
        public Font FooterFont
        {
            get
            {
                return _footerFont;
            }
            set
            {
                _footerFont = value;
            }
        }
        private Font GetHeaderFont()
        {
            // A null font means the grid's font as it is at print time, not when the property was
            // set.
            return _headerFont == null ? _flex.Font : _headerFont;
        }
        private Font GetFooterFont()
        {
            return _footerFont == null ? _flex.Font : _footerFont;
        }
        /// <summary>
        /// Gets the number of the current page being printed.
        /// </summary>
        public int PageNumber
        {
            get
            {
                // _pageNumber is zero-based; this is one-based. When printing some pages, it
                // starts at the chosen first page rather than at 1.
                return _pageNumber + 1;
            }
        }

        /// <summary>
        /// Gets the total number of pages being printed.
        /// </summary>
        public int PageCount
        {
            get
            {
                // This is 0 until the first PrintPage builds the renderer, and again after
                // EndPrint clears it.
                if (_gr != null)
                    return _gr.PageCount;
                return 0;
            }
        }

        /// <summary>
        /// Gets or sets the order in which the pages are printed.
        /// </summary>
        [DefaultValue(PageOrder.DownThenOver)]
        public PageOrder PageOrder { get; set; }

        /// <summary>
        /// Gets the instance of the <see cref="PrintPreviewDialog"/> class
        /// that the <see cref="GridPrinter"/> uses to provide a print preview. 
        /// </summary>
        public PrintPreviewDialog PrintPreviewDialog
        {
            get
            {
                if (_previewDlg == null)
                {
                    // The dialog is created lazily and then reused; Dispose releases it only if it
                    // was created.
                    _previewDlg = new PrintPreviewDialog();
                    _previewDlg.StartPosition = FormStartPosition.CenterParent;
                    _previewDlg.Width = (int)(_previewDlg.Width * 1.5);
                }
                return _previewDlg;
            }
        }

        /// <summary>
        /// Gets or sets the flags used for printing the grid.
        /// </summary>
        [DefaultValue(PrintGridFlags.ActualSize)]
        public PrintGridFlags PrintGridFlags
        {
            get
            {
                return _flags;
            }
            set
            {
                _flags = value;
            }
        }


        /// <summary>
        /// Gets or sets the text that appears at the top of each printed page.
        /// </summary>
        [DefaultValue(DefaultHeader)]
        public string Header
        {
            get
            {
                return _header;
            }
            set
            {
                // Null is stored as empty, so DrawText skips the header instead of failing.
                _header = (value != null ? value : String.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the text that appears at the bottom of each printed page.
        /// </summary>
        [DefaultValue(DefaultFooter)]
        public string Footer
        {
            get
            {
                return _footer;
            }
            set
            {
                _footer = (value != null ? value : String.Empty);
            }
        }

        // true if print successful
        internal bool ShowDialogsAndPrint(string title, PrintGridFlags flags)
        {
            _doc.DocumentName = title;
            _flags = flags;

            // show print dialog
            if ((_flags & PrintGridFlags.ShowPrintDialog) != 0)
            {
                // This is checked before the dialog is shown, so a machine with no printer gets
                // InvalidPrinterException rather than an empty dialog.
                if (PrinterSettings.InstalledPrinters.Count == 0)
                    throw new InvalidPrinterException(_doc.PrinterSettings);
                using (PrintDialog dlg = new PrintDialog())
                {
                    // This repeats the layout the renderer will use at print time, so the dialog
                    // can offer the real page count. For example, with an area of 0,0,850,1100 and
                    // margins of 100 on each side, the layout is 650 x 900 at 100,100.
                    PageSettings ps = _doc.DefaultPageSettings;
                    Margins m = ps.Margins;
                    RectangleF r = ps.PrintableArea;
                    // r represents the portrait area; if the user has selected
                    // landscape, we need to flip the printable area to check
                    // the final page count.
                    if (ps.Landscape)
                    {
                        // just flip width and height
                        float tmp = r.Width;
                        r.Width = r.Height;
                        r.Height = tmp;
                    }
                    r = new RectangleF(r.X + m.Left, r.Y + m.Top, r.Width - (m.Left + m.Right), r.Height - (m.Top + m.Bottom));
                    var gr = new PrintDocumentGridRenderer(_flex);
                    gr.Options = _flags;
                    gr.PageOrder = this.PageOrder;
                    gr.CalculateLayout(Rectangle.Truncate(r));
                    dlg.AllowSomePages = true;
                    PrinterSettings settings = _doc.PrinterSettings;
                    // Pages 1 to 9999 may be typed, while the default range ends at the computed
                    // page count.
                    settings.MinimumPage = settings.FromPage = 1;
                    settings.MaximumPage = settings.ToPage = 9999;
                    settings.PrintRange = System.Drawing.Printing.PrintRange.AllPages;
                    settings.ToPage = gr.PageCount;
                    dlg.UseEXDialog = true;
                    dlg.Document = _doc;
                    // Cancel stops here, before the page setup and preview dialogs are shown.
                    if (dlg.ShowDialog() != DialogResult.OK)
                        return false;
                }
            }
            // show page setup dialog
            if ((_flags & PrintGridFlags.ShowPageSetupDialog) != 0)
            {
                using (PageSetupDialog dlg = new PageSetupDialog())
                {
                    dlg.Document = _doc;
                    dlg.EnableMetric = true;
                    if (dlg.ShowDialog() != DialogResult.OK)
                        return false;
                }
            }
            // print preview dialog
            if ((_flags & PrintGridFlags.ShowPreviewDialog) != 0)
            {
                PrintPreviewDialog previewDlg = this.PrintPreviewDialog;
                previewDlg.Document = _doc;
                // Only Cancel counts as failure; printing from the preview toolbar happens inside
                // ShowDialog.
                return !(previewDlg.ShowDialog() == DialogResult.Cancel);
            }
            // This is reached only without a preview, since the preview renders the document
            // itself.
            _doc.Print();
            return true;
        }
        private void _printDoc_BeginPrint(object sender, PrintEventArgs e)
        {
            _flex.OnBeginPrint(e);
            // The state is reset for each job. With SomePages, the one-based range becomes
            // zero-based; pages 2 to 3 give _pageNumber 1 and _printToPageNumber 2. Otherwise
            // MaxValue sets no upper limit.
            _pageNumber = 0;
            _printToPageNumber = Int32.MaxValue;
            PrinterSettings ps = _doc.PrinterSettings;
            if (ps.PrintRange == PrintRange.SomePages)
            {
                _pageNumber = ps.FromPage - 1;
                _printToPageNumber = ps.ToPage - 1;
            }
        }
        private void _printDoc_EndPrint(object sender, PrintEventArgs e)
        {
            _flex.OnEndPrint(e);
            _pageNumber = 0;
            // Dropping the renderer makes the next job rebuild its layout from the current flags
            // and page settings.
            _gr = null;
        }
        private void _printDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            // The renderer is built from the first page's margin bounds, so page setup changes
            // made before printing are included.
            if (_gr == null)
            {
                _gr = new PrintDocumentGridRenderer(_flex);
                _gr.Options = _flags;
                _gr.PageOrder = this.PageOrder;
                _gr.Setup(e);
            }

            // This ends the job when no page remains, instead of drawing an empty page.
            if (_gr.CurrentPage >= _gr.PageCount)
            {
                e.HasMorePages = false;
                e.Cancel = true;
                return;
            }

            Graphics g = e.Graphics;
            Font f = GetHeaderFont();
            Rectangle r = e.MarginBounds;
            // The header band runs from one font height below the page top down to the top margin.
            // With a top margin of 100 and a font 15 high, the band has Y 15 and height 85.
            r.Y = f.Height; // header will be printed on this space
            r.Height = e.MarginBounds.Y - r.Y;
            DrawText(g, _header, f, r);
            f = GetFooterFont(); // footer will be printed on this space
            // The footer band runs from the bottom margin to the bottom edge of the page.
            r.Y = e.MarginBounds.Bottom;
            r.Height = e.PageBounds.Bottom - r.Y;
            DrawText(g, _footer, f, r);

            // The page index is passed explicitly, so a SomePages range prints the chosen page
            // rather than the renderer's own next page.
            _gr.PrintPage(e, _pageNumber, PrintDocument.PrintController.IsPreview);
            // if we got to this point, there are 2 possible scenarios:
            // - we have more pages, so keep printing.
            // - we're done. In that case, since we stopped using e.Graphics
            //   BEFORE, we'll try to go on, but we're going to be stopped
            //   by the if below setting Cancel to true even if HasMorePages
            //   is also true. This is to prevent a crash due to accessing 
            //   an object that needs cleanup while it still has open
            //   handles (e.Graphics)
            e.HasMorePages = _gr.CurrentPage < _gr.PageCount && _pageNumber < _printToPageNumber && !e.Cancel;
            _flex.OnPrintPage(e);
            // This is incremented after OnPrintPage, so the handler sees the number of the page
            // just drawn.
            _pageNumber++;
        }

        private void DrawText(Graphics g, string text, Font f, Rectangle r)
        {
            if (text == null || text.Length == 0)
                return;

            StringFormat fmt = new StringFormat();
            // Text is centered vertically within the header or footer band.
            fmt.LineAlignment = StringAlignment.Center;
            //default format may be set with Header and Footer
            {
                // Plain replacement, rather than string.Format, leaves any other braces in the
                // text as literal characters.
                if (text.IndexOf("{0}") > -1)
                    text = text.Replace("{0}", PageNumber.ToString());

                if (text.IndexOf("{1}") > -1)
                    text = text.Replace("{1}", PageCount.ToString());

            }

            // Sections after the third tab-separated part are never drawn; empty sections are
            // skipped.
            string[] aText = text.Split('\t');
            if (aText.Length > 0 && aText[0].Length > 0)
            {
                fmt.Alignment = StringAlignment.Near;
                g.DrawString(aText[0], f, Brushes.Black, r, fmt);
            }
            if (aText.Length > 1 && aText[1].Length > 0)
            {
                fmt.Alignment = StringAlignment.Center;
                g.DrawString(aText[1], f, Brushes.Black, r, fmt);
            }
            if (aText.Length > 2 && aText[2].Length > 0)
            {
                fmt.Alignment = StringAlignment.Far;
                g.DrawString(aText[2], f, Brushes.Black, r, fmt);
            }

        }
    }
}
