namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Event arguments for the <see cref="C1FlexGridBase.OwnerDrawCell"/> event.
	/// </summary>
	public class OwnerDrawCellEventArgs : System.EventArgs
	{
		private C1FlexGridBase _view;
		private System.Drawing.Graphics _graphics;
		private int _row;
		private int _col;
		private CellStyle _style;
		private System.Drawing.Rectangle _bounds;
		private string _text;
		private System.Collections.Generic.IList<System.Drawing.CharacterRange> _charRanges;
		private System.Drawing.Image _img;
		private bool _measuring;
		private Sparkline _sparkline;
		private DrawColorMode _colorMode;
		private System.Drawing.Image _alignImage;

		/// <summary>
		/// Initializes a new instance of the <see cref="OwnerDrawCellEventArgs"/> class.
		/// </summary>
		/// <param name="view">The <b>C1FlexGrid</b> control.</param>
		/// <param name="graphics">The <b>Graphics</b> object used to draw an individual cell.</param>
		/// <param name="row">The row index of the cell.</param>
		/// <param name="col">The column index of the cell.</param>
		/// <param name="style">The <see cref="CellStyle"/> object of the cell.</param>
		/// <param name="bounds">The rectangle that represents the bounds of the cell.</param>
		/// <param name="text">The text that is displayed in the cell.</param>
		/// <param name="img">The <see cref="Image"/> object that is displayed in the cell.</param>
		/// <param name="colorMode">Color mode allows defining whether to use the color that is available for FlexGrid 4.0 and later version,
		/// or draw the style color in the default grayscale mode.</param>
		public OwnerDrawCellEventArgs(C1FlexGridBase view, System.Drawing.Graphics graphics, int row, int col, CellStyle style, System.Drawing.Rectangle bounds, string text, System.Drawing.Image img, DrawColorMode colorMode = DrawColorMode.Color)
		{
			_view = view;
			_graphics = graphics;
			_row = row;
			_col = col;
			_style = style;
			_bounds = bounds;
			_text = text;
			_img = img;
			// An empty bounds rectangle means the call only measures the cell, so drawing is
			// skipped.
			_measuring = bounds.Equals(System.Drawing.Rectangle.Empty);
			_colorMode = colorMode;
			Handled = false;
		}

		/// <summary>
		/// Internal constructor that also passes character ranges, a sparkline and an aligned image
		/// to the default drawing.
		/// </summary>
		internal OwnerDrawCellEventArgs(C1FlexGridBase view, System.Drawing.Graphics graphics, int row, int col, CellStyle style, System.Drawing.Rectangle bounds, string text,
			System.Collections.Generic.IList<System.Drawing.CharacterRange> range, System.Drawing.Image img, Sparkline sparkline, DrawColorMode colorMode, System.Drawing.Image alignImage)
		{
			_view = view;
			_graphics = graphics;
			_row = row;
			_col = col;
			_style = style;
			_bounds = bounds;
			_text = text;
			_charRanges = range;
			_img = img;
			_measuring = bounds.Equals(System.Drawing.Rectangle.Empty);
			_sparkline = sparkline;
			_colorMode = colorMode;
			_alignImage = alignImage;
			Handled = false;
		}

		/// <summary>
		/// Gets a <b>Graphics</b> object used to draw the cell.
		/// </summary>
		public System.Drawing.Graphics Graphics { get { return _graphics; } }

		/// <summary>
		/// Gets the index of the row containing the cell.
		/// </summary>
		public int Row { get { return _row; } }

		/// <summary>
		/// Gets the index of the column containing the cell.
		/// </summary>
		public int Col { get { return _col; } }

		/// <summary>
		/// Gets or sets a <see cref="CellStyle"/> object of the cell.
		/// </summary>
		public CellStyle Style
		{
			get
			{
				return _style;
			}
			set
			{
				_style = value;
			}
		}

		/// <summary>
		/// Gets a rectangle that represents the bounds of the cell.
		/// </summary>
		public System.Drawing.Rectangle Bounds { get { return _bounds; } }

		/// <summary>
		/// Gets or sets the text that is displayed in the cell.
		/// </summary>
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;
			}
		}

		internal System.Collections.Generic.IList<System.Drawing.CharacterRange> CharRanges { get { return _charRanges; } }

		internal Sparkline SparklineValue { get { return _sparkline; } }

		internal System.Drawing.Image DrawImage { get { return _alignImage; } set { _alignImage = value; } }

		/// <summary>
		/// Gets or sets an <see cref="Image"/> object that is displayed in the cell.
		/// </summary>
		public System.Drawing.Image Image
		{
			get
			{
				return _img;
			}
			set
			{
				_img = value;
			}
		}

		/// <summary>
		/// Gets a value that determines if the requested data is intended for measurement.
		/// </summary>
		/// <remarks>
		/// If the OwnerDraw function is intended to calculate the cell height and width, we need to know whether it is actually painting the cell.
		/// FlexGrid must know what size to make the cell without actually painting it.
		/// </remarks>
		public bool Measuring { get { return _measuring; } }

		/// <summary>
		/// Gets the color mode used for painting the cell.
		/// </summary>		
		public DrawColorMode ColorMode { get { return _colorMode; } }
		/// <summary>
		/// Gets or sets a value indicating whether the event is handled.
		/// </summary>
		public bool Handled { get; set; }

		/// <summary>
		/// Draws the cell using the default style drawing mechanism. Specify drawing properties.
		/// </summary>
		/// <param name="flags">Drawing properties.</param>
		/// <remarks>
		/// We can specify whether background or foreground or both to be drawn and whether to use the merged cell style.
		/// </remarks>
		public void DrawCell(DrawCellFlags flags)
		{
			// Nothing is drawn while measuring or with zero width or height, and Handled stays as
			// it was.
			if (Measuring || Bounds.Width == 0 || Bounds.Height == 0) return;
			_view.DrawCellCore(_graphics, Row, Col, StyleDisplay, Bounds, Text, CharRanges, Image, flags, SparklineValue, ColorMode, DrawImage);
			// Handled is set only after the default drawing has run.
			Handled = true;
		}

		/// <summary>
		/// Draws the cell using the default style drawing mechanism. All properties are drawn.
		/// </summary>
		public void DrawCell()
		{
			DrawCell(DrawCellFlags.All);
		}

		/// <summary>
		/// Returns the result of merging ths style with the column style and the row style.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public C1.Win.FlexGrid.Util.Styles.Style StyleDisplay 
		{
			// A handler that clears Style makes this throw.
			get
			{
				if (_style == null)
					throw new System.NullReferenceException(RuntimeStrings.Errors.NullStyleInOwnerDraw);
				var ownStyle = _style._style;
				var parentStyle = ownStyle.GetParent();
				var cellStyle = _view.ResolveCellStyle(Row, Col);
				// Hash codes compare the styles; the cell's own style is made the parent only when
				// it is neither the own style nor its current parent, so the chain gains no repeat
				// or loop.
				if(cellStyle?.GetHashCode() != ownStyle?.GetHashCode() && cellStyle?.GetHashCode() != parentStyle?.GetHashCode())
					return ownStyle.SetParent(cellStyle, false);
				return ownStyle;
			}
		}
	}
}
