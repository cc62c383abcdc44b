using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using C1.Util.Win;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Class used to print <see cref="C1FlexGridBase"/> controls.
    /// </summary>
    public class PrintDocumentGridRenderer
    {
        C1FlexGridBase _grid;
        PrintGridFlags _flags;
        int _currentPage, _firstPageY;
		/// <summary>
		/// A value of -1 marks that no layout exists yet; PrintPage runs Setup whenever _zoom is 0
		/// or less.
		/// </summary>
		double _zoom = -1;
        List<int> _rowBreaks = new List<int>(), _colBreaks = new List<int>();
        /// <summary>
        /// Initializes a new instance of the <see cref="PrintDocumentGridRenderer"/> class.
        /// </summary>
        /// <param name="flex">The <see cref="C1FlexGridBase"/> control to print.</param>
        public PrintDocumentGridRenderer(C1FlexGridBase flex)
        {
            _grid = flex;
        }

        /// <summary>
        /// Gets or sets the <see cref="PrintGridFlags"/> used to print the grid.
        /// </summary>
        [DefaultValue(PrintGridFlags.ActualSize)]
        public PrintGridFlags Options
        {
            get { return _flags; }
            set { _flags = value; }
        }
        /// <summary>
        /// Gets the number of the page being printed.
        /// </summary>
        public int CurrentPage
        {
            get { return _currentPage; }
        }
        /// <summary>
        /// Gets the total number of pages to be printed.
        /// </summary>
        public int PageCount
        {
            // This is at least 1, so an empty grid still reports one page.
            get { return Math.Max(1, _rowBreaks.Count * _colBreaks.Count); }
        }

        /// <summary>
        /// Gets or sets the order in which the printed pages are numbered.
        /// </summary>
        [DefaultValue(PageOrder.DownThenOver)]
        public PageOrder PageOrder { get; set; }

        /// <summary>
        /// Gets or sets the Y coordinate of the first page, which allows
        /// leaving room for a header at the top of the page.
        /// </summary>
        public int FirstPageY
        {
            get { return _firstPageY; }
            set { _firstPageY = value; }
        }

        /// <summary>
        /// Prints the grid to the given <see cref="PrintPageEventArgs"/>.
        /// </summary>
        /// <param name="e">A <see cref="PrintPageEventArgs"/> used to print the grid.</param>
        /// <param name="isPreview">Whether it's in print preview.</param>
        public void PrintPage(PrintPageEventArgs e, bool isPreview = false)
        {
            // This uses the renderer's own counter, which each PrintPage call advances.
            PrintPage(e, _currentPage, isPreview);
        }

        /// <summary>
        /// Prints a specified page of the grid to the given <see cref="PrintPageEventArgs"/>.
        /// </summary>
        /// <param name="e">A <see cref="PrintPageEventArgs"/> used to print the grid.</param>
        /// <param name="pageIndex">The index of the page to print (zero-based).</param>
        /// <param name="isPreview">Whether it's in print preview.</param>
        public void PrintPage(PrintPageEventArgs e, int pageIndex, bool isPreview = false)
        {
            // if Setup has not been called, do it now
            if (_zoom <= 0)
                this.Setup(e);

            // get page image
            Image img = isPreview && !e.PageSettings.Color
                ? GetPageImage(e, pageIndex, DrawColorMode.Grayscale)
                : GetPageImage(e, pageIndex, DrawColorMode.Color);

            // scale image to fit the page and invert the zoom
            // so bullets and grid lines aren't scaled
            if (img != null)
            {
                // The image is drawn at its size divided by the zoom, shrinking the grid to fit
                // the page.
                Rectangle r = GetZoomedRect(e, img, pageIndex);
                e.Graphics.DrawImage(img, r);
                img.Dispose();
            }

            // bump the current page
            _currentPage = pageIndex + 1;
        }

        /// <summary>
        /// Configure internal parameters based on the given <see cref="PrintPageEventArgs"/>.
        /// </summary>
        /// <param name="e">A <see cref="PrintPageEventArgs"/> used to print the grid.</param>
        public void Setup(PrintPageEventArgs e)
        {
            CalculateLayout(e.MarginBounds);
        }
        internal void CalculateLayout(Rectangle r)
        {
            ZoomToFit(r);
            InitializePageBreaks(r);
        }

        private void ZoomToFit(Rectangle r)
        {
            // get actual page margins (taking 1st page y into account)
            Rectangle rPage = r;
            // Only the area below FirstPageY is used. For example, margins from Y 100 to bottom
            // 1000 with FirstPageY 200 give a height of 800.
            if (_firstPageY > 0)
            {
                rPage.Height = rPage.Bottom - _firstPageY;
            }

            // no zoom by default
            _zoom = 1;
            int cols = _grid.Cols.Count;
            int rows = _grid.Rows.Count;
            if (cols == 0 || rows == 0)
                return;

            // get grid area to print
            double cx = _grid.Cols[cols - 1].Right;
            double cy = _grid.Rows[rows - 1].Bottom;

            // calculate zoom factor
            if ((_flags & PrintGridFlags.FitToPage) != 0)
            {
                double zx = cx / rPage.Width;
                double zy = cy / rPage.Height;
                double zoom = Math.Max(zx, zy);
                if (zoom > 1) _zoom = zoom;
            }
            else if ((_flags & PrintGridFlags.FitToPageWidth) != 0)
            {
                double zx = cx;
                if (zx > rPage.Width) _zoom = zx / rPage.Width;
            }
        }
        private void InitializePageBreaks(Rectangle r)
        {
            var cols = _grid.Cols;
			if (cols.Count == 0)
				return;

			// exclude fixed cols
			int firstScrollCol = cols.Fixed + cols.Frozen;
			// x0 is the width of the fixed and frozen columns, which is counted again at the start
			// of every page.
			int x0 = firstScrollCol == 0 ? 0 : cols[firstScrollCol - 1].Right;

			// exclude fixed rows
			var rows = _grid.Rows;
			if (rows.Count == 0)
				return;
            int firstScrollRow = rows.Fixed + rows.Frozen;
            int y0 = firstScrollRow == 0 ? 0 : rows[firstScrollRow - 1].Bottom;

            // initialize useful stuff
            bool retainRows = (_flags & PrintGridFlags.FitToPage) == 0;
            bool retainCols = (_flags & PrintGridFlags.FitToPage) == 0 && (_flags & PrintGridFlags.FitToPageWidth) == 0;

            // get zoomed rectangle
            Rectangle rZoom = GetZoomedRect(r);

            // row breaks
            _rowBreaks.Clear();
            int yy = y0, firstRow = firstScrollRow;
            for (int row = firstScrollRow; retainRows && row < rows.Count; row++)
			{
                // support first page offsets
                int height = rZoom.Height;
                // Only the first row page loses the zoomed FirstPageY offset.
                if (_rowBreaks.Count == 0 && _firstPageY > 0)
                {
                    height = rZoom.Bottom - (int)(_firstPageY * _zoom);
                }

                int rh = rows[row].HeightDisplay;
                // The row > firstRow test keeps at least one row on each page, even a row taller
                // than the page. Hidden rows never cause a break.
                if (rh > 0 && row > firstRow && (yy + rh > height))
                {
                    // This walks back from the row that overflowed. The first break that
                    // OnBeforePageBreak does not cancel is used; if every one is cancelled, the
                    // break stays where it was.
                    for (int i = row; i > firstRow + 1; i--)
                    {
                        var e = new RowColEventArgs(i, -1);
                        _grid.OnBeforePageBreak(e);
                        if (!e.Cancel)
                        {
                            row = i;
                            break;
                        }
                    }
                    // A break stores the index of the last row on its page.
                    _rowBreaks.Add(row - 1);
                    firstRow = row;
                    yy = y0;
                }
                yy += rh;
            }
            // This closes the final page, but only if a visible row remains after the last break.
            // If the handler moves that break back, the loop runs again for the remainder.
            for (int row = rows.Count - 1; row < rows.Count; row++)
            {
                var any = false;

                for (int r1 = firstRow; r1 < rows.Count; r1++)
                {
                    if (rows[r1].HeightDisplay > 0)
                    {
                        any = true;
                        break;
                    }
                }

                if (any)
                {
                    for (int i = row; i > firstRow + 1; i--)
                    {
                        var e = new RowColEventArgs(i, -1);
                        _grid.OnBeforePageBreak(e);
                        if (!e.Cancel)
                        {
                            row = i;
                            break;
                        }
                    }

                    if (row < rows.Count - 1)
                    {
                        _rowBreaks.Add(row - 1);
                        firstRow = row;
                        row = rows.Count - 2;
                    }
                    else
                    {
                        _rowBreaks.Add(rows.Count - 1);
                    }
                }
            }
            // At least one break is kept, so FitToPage or an all-hidden grid still prints one
            // page.
            if (_rowBreaks.Count == 0)
            {
                _rowBreaks.Add(rows.Count - 1);
            }

            // col breaks
            _colBreaks.Clear();
            int xx = x0, firstCol = firstScrollCol;
            for (int col = firstScrollCol; retainCols && col < cols.Count; col++)
            {
                int cw = cols[col].WidthDisplay;
                // Columns follow the same rule as rows, but without a page-break event.
                if (cw > 0 && col > firstCol && (xx + cw > rZoom.Width))
                {
                    _colBreaks.Add(col - 1);
                    firstCol = col;
                    xx = x0;
                }
                xx += cw;
            }
            // The final column page is added only if it has a visible column.
            for (int col = firstCol; col < cols.Count; col++)
            {
                if (cols[col].WidthDisplay > 0)
                {
                    _colBreaks.Add(cols.Count - 1);
                    break;
                }
            }
            if (_colBreaks.Count == 0)
            {
                _colBreaks.Add(cols.Count - 1);
            }
		}

        private Rectangle GetZoomedRect(PrintPageEventArgs e, Image img, int pageIndex)
        {
            Rectangle rPage = e.MarginBounds;
            rPage.Width = (int)(img.Width / _zoom);
            rPage.Height = (int)(img.Height / _zoom);

            // set image zoom to fit paper in case it's too big
            // this does not change the actual zoom, so grid lines won't be fatter.
            float dpiZoom = Win32.GetScreenScalingFactor(_grid);
            // Beyond the zoom, the image shrinks further only when it would overflow the margins
            // scaled by the screen scaling factor. The zoom itself is unchanged, so lines do not
            // thicken.
            float zx = Math.Min(dpiZoom * e.MarginBounds.Width / rPage.Width, dpiZoom * e.MarginBounds.Height / rPage.Height);
            if (zx < 1)
            {
                rPage.Width = (int)(rPage.Width * zx);
                rPage.Height = (int)(rPage.Height * zx);
            }

            // add first page if needed
            bool firstRowStrip = PageOrder == PageOrder.DownThenOver
                ? pageIndex % _rowBreaks.Count == 0
                : pageIndex < _colBreaks.Count;
            if (firstRowStrip && _firstPageY > 0)
            {
                rPage.Y = _firstPageY;
            }

            return rPage;
        }
        private Rectangle GetZoomedRect(Rectangle r)
        {
            // This enlarges the page into grid pixels; a width of 650 at zoom 2 becomes 1300.
            r.Width = (int)(r.Width * _zoom);
            r.Height = (int)(r.Height * _zoom);
            return r;
        }

        private Image GetPageImage(PrintPageEventArgs e, int pageIndex, DrawColorMode mode = DrawColorMode.Color)
		{
			// get first and last positions in page array
			int pos = pageIndex;

            // Each strip starts after the last fixed or frozen index. In DownThenOver order, page
            // = column strip × row-break count + row strip, so with 3 row breaks, page 4 is column
            // strip 1, row strip 1.
            CellRange cr = _grid.GetCellRange(0, 0);
            if (PageOrder == PageOrder.DownThenOver)
            {
                cr.EndCol = _grid.Cols.Fixed + _grid.Cols.Frozen - 1;
                for (int hpg = 0; hpg < _colBreaks.Count; hpg++)
                {
                    cr.StartCol = cr.EndCol + 1;
                    cr.EndCol = _colBreaks[hpg];
                    cr.EndRow = _grid.Rows.Fixed + _grid.Rows.Frozen - 1;
                    for (int vpg = 0; vpg < _rowBreaks.Count; vpg++)
                    {
                        cr.StartRow = cr.EndRow + 1;
                        cr.EndRow = _rowBreaks[vpg];
                        if (pos == 0)
                            return GetImage(e.MarginBounds, cr, mode);
                        pos--;
                    }
                }
            }
            else
            {
                cr.EndRow = _grid.Rows.Fixed + _grid.Rows.Frozen - 1;
                for (int hpg = 0; hpg < _rowBreaks.Count; hpg++)
                {
                    cr.StartRow = cr.EndRow + 1;
                    cr.EndRow = _rowBreaks[hpg];
                    cr.EndCol = _grid.Cols.Fixed + _grid.Cols.Frozen - 1;
                    for (int vpg = 0; vpg < _colBreaks.Count; vpg++)
                    {
                        cr.StartCol = cr.EndCol + 1;
                        cr.EndCol = _colBreaks[vpg];
                        if (pos == 0)
                            return GetImage(e.MarginBounds, cr, mode);
                        pos--;
                    }
                }
            }

			// shouldn't get here
			return null;
		}

		private Image GetImage(Rectangle rPage, CellRange cr, DrawColorMode mode)
		{
            // This clamps a start that a break left past the last row or column.
            cr.StartRow = Math.Min(cr.StartRow, _grid.Rows.Count - 1);
            cr.StartCol = Math.Min(cr.StartCol, _grid.Cols.Count - 1);

			// make the last column stretch if necessary
			if ((_flags & PrintGridFlags.ExtendLastCol) != 0)
			{
				// get current image size and adjust last column
				for (int c = cr.EndCol; c >= 0; c--)
				{
					if (_grid.Cols[c].Visible)
					{
						cr.EndCol = c;
						break;
					}
				}
				Rectangle r = GetZoomedRect(rPage);
				int lcw = _grid.Cols[cr.EndCol].Width;

				// The stretch fills the zoomed page width left over after the other columns on the
				// page and the fixed columns.
				int cw = r.Width;
				cw -= _grid.Cols[cr.EndCol].Left - _grid.Cols[cr.StartCol].Left;
				if (_grid.Cols.Fixed > 0)
					cw -= _grid.Cols[_grid.Cols.Fixed - 1].Right;

				Image image = null;
				try
				{
					// The width change is made inside BeginUpdate and restored in finally, even if
					// image creation throws.
					_grid.BeginUpdate();
					_grid.Cols[cr.EndCol].Width = cw;
					image = GetRangeImage(cr, mode);
				}
				finally
				{
					_grid.Cols[cr.EndCol].Width = lcw;
					_grid.EndUpdate();
				}
				return image;
			}

			// no special treatment, just return the image
			return GetRangeImage(cr, mode);
		}

		private Image GetRangeImage(CellRange cr, DrawColorMode mode)
		{
			HighLightEnum hl = _grid.HighLight;
			// Highlighting is suppressed during capture unless ShowHighlight is set, then restored
			// afterwards.
			if ((_flags & PrintGridFlags.ShowHighlight) == 0)
				_grid.HighLight = HighLightEnum.Never;

            // An EMF metafile keeps the image vector-based when DrawImage scales it.
            Image image = _grid.CreateImage(cr, System.Drawing.Imaging.EmfType.EmfPlusDual, mode);

			_grid.HighLight = hl;
			return image;
		}
    }
}
