using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// The sparkline of a <see cref="Column"/>: a small line, column or win/loss chart that the
	/// cells of the column draw from the series of numbers they hold (see
	/// <see cref="Column.ShowSparkline"/>).
	/// </summary>
	/// <remarks>
	/// One sparkline serves every cell of its column. The grid gives it the data of each cell just
	/// before the cell is drawn.
	/// </remarks>
	public class Sparkline : IDisposable
	{
		private Column _column;
		private SparklineEngine _engine;
		private SparklineStyles _styles;
		private object _data;

		/// <summary>
		/// Creates the sparkline of a column.
		/// </summary>
		/// <param name="column">The column whose cells draw this sparkline.</param>
		/// <param name="rightToLeft">The text direction of the column.</param>
		internal Sparkline(Column column, RightToLeft rightToLeft)
		{
			_column = column;
			_engine = new SparklineEngine(GetGrid(column));
			_engine.RightToLeftMode = rightToLeft;
			// Option and theme changes of the engine repaint the column.
			_engine.Refreshed += OnEngineRefreshed;
		}

		#region ** public

		/// <summary>
		/// Gets or sets how the values are shown: as a line, as columns or as win/loss bars.
		/// </summary>
		[DefaultValue(SparklineKind.Line)]
		[C1Category("Appearance")]
		[C1Description("Sparkline.SparklineType", "Gets or sets the type of the sparkline.")]
		public SparklineKind SparklineType
		{
			get { return _engine.SparklineType; }
			set { _engine.SparklineType = value; }
		}

		/// <summary>
		/// Gets the colors and sizes used to draw the sparkline.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("Sparkline.Styles", "Gets the colors and sizes used to draw the sparkline.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SparklineStyles Styles
		{
			get
			{
				if (_styles == null)
					_styles = new SparklineStyles(_engine.CurrentTheme);
				return _styles;
			}
		}

		/// <summary>
		/// Gets or sets whether the horizontal axis (the zero line) is drawn.
		/// </summary>
		[DefaultValue(false)]
		[C1Category("Appearance")]
		[C1Description("Sparkline.ShowAxis", "Gets or sets whether the horizontal axis is drawn.")]
		public bool ShowAxis
		{
			get { return _engine.ShowAxis; }
			set { _engine.ShowAxis = value; }
		}

		/// <summary>
		/// Gets or sets whether the first data point is drawn in <see cref="SparklineStyles.FirstMarkerColor"/>.
		/// </summary>
		[DefaultValue(false)]
		[C1Category("Appearance")]
		[C1Description("Sparkline.ShowFirst", "Gets or sets whether the first data point is marked.")]
		public bool ShowFirst
		{
			get { return _engine.ShowFirstMarker; }
			set { _engine.ShowFirstMarker = value; }
		}

		/// <summary>
		/// Gets or sets whether the last data point is drawn in <see cref="SparklineStyles.LastMarkerColor"/>.
		/// </summary>
		[DefaultValue(false)]
		[C1Category("Appearance")]
		[C1Description("Sparkline.ShowLast", "Gets or sets whether the last data point is marked.")]
		public bool ShowLast
		{
			get { return _engine.ShowLastMarker; }
			set { _engine.ShowLastMarker = value; }
		}

		/// <summary>
		/// Gets or sets whether the highest data points are drawn in <see cref="SparklineStyles.HighMarkerColor"/>.
		/// </summary>
		[DefaultValue(false)]
		[C1Category("Appearance")]
		[C1Description("Sparkline.ShowHigh", "Gets or sets whether the highest data points are marked.")]
		public bool ShowHigh
		{
			get { return _engine.ShowHighMarker; }
			set { _engine.ShowHighMarker = value; }
		}

		/// <summary>
		/// Gets or sets whether the lowest data points are drawn in <see cref="SparklineStyles.LowMarkerColor"/>.
		/// </summary>
		[DefaultValue(false)]
		[C1Category("Appearance")]
		[C1Description("Sparkline.ShowLow", "Gets or sets whether the lowest data points are marked.")]
		public bool ShowLow
		{
			get { return _engine.ShowLowMarker; }
			set { _engine.ShowLowMarker = value; }
		}

		/// <summary>
		/// Gets or sets whether negative data points are drawn in <see cref="SparklineStyles.NegativeColor"/>.
		/// </summary>
		[DefaultValue(false)]
		[C1Category("Appearance")]
		[C1Description("Sparkline.ShowNegative", "Gets or sets whether negative data points are marked.")]
		public bool ShowNegative
		{
			get { return _engine.ShowNegativeMarkers; }
			set { _engine.ShowNegativeMarkers = value; }
		}

		/// <summary>
		/// Gets or sets whether every data point of a line sparkline gets a marker.
		/// </summary>
		[DefaultValue(false)]
		[C1Category("Appearance")]
		[C1Description("Sparkline.ShowMarkers", "Gets or sets whether every data point of a line sparkline is marked.")]
		public bool ShowMarkers
		{
			get { return _engine.ShowAllMarkers; }
			set { _engine.ShowAllMarkers = value; }
		}

		/// <summary>
		/// Releases the resources used by the sparkline.
		/// </summary>
		public void Dispose()
		{
			if (_engine != null)
			{
				_engine.Refreshed -= OnEngineRefreshed;
				_engine.Dispose();
				_engine = null;
			}
		}

		#endregion

		#region ** internal

		/// <summary>
		/// Gets or sets the series drawn next: the value of the cell being painted (any enumerable
		/// of numbers or dates).
		/// </summary>
		internal object Data
		{
			get { return _data; }
			set
			{
				_data = value;
				// Set for every painted cell: the engine must not ask for a repaint here.
				_engine.IsReady = false;
				try
				{
					_engine.DataSource = value;
				}
				finally
				{
					_engine.IsReady = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the direction in which the values run.
		/// </summary>
		internal RightToLeft RightToLeft
		{
			get { return _engine.RightToLeftMode; }
			set
			{
				if (_engine.RightToLeftMode != value)
				{
					_engine.RightToLeftMode = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Applies the theme of the grid to the sparkline's styles.
		/// </summary>
		internal void ThemeChanged(object theme)
		{
			_engine.ApplyTheme(theme);
			Invalidate();
		}

		/// <summary>
		/// Draws the current <see cref="Data"/> into the content rectangle of a cell.
		/// </summary>
		internal void Draw(Graphics g, Rectangle bounds, DrawColorMode colorMode)
		{
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return;

			if (colorMode != DrawColorMode.Grayscale)
			{
				_engine.Paint(g, bounds);
				return;
			}

			// Grayscale: the chart is drawn on a transparent bitmap, which is copied to the cell in
			// shades of gray.
			using (var bmp = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb))
			{
				using (var bg = Graphics.FromImage(bmp))
				{
					_engine.Paint(bg, new Rectangle(Point.Empty, bounds.Size));
				}
				using (var gray = bmp.ToGrayscaleBitmap())
				{
					g.DrawImage(gray, bounds, 0, 0, gray.Width, gray.Height, GraphicsUnit.Pixel);
				}
			}
		}

		#endregion

		#region ** implementation

		private static Control GetGrid(Column column)
		{
			// A column that belongs to no grid yet has no control to theme.
			if (column == null || column.parentCollection == null || column.parentCollection._owner == null)
				return null;
			return column.parentCollection._owner.Grid;
		}

		private void Invalidate()
		{
			if (_column != null && _column.parentCollection != null)
				_column.Invalidate();
		}

		private void OnEngineRefreshed(object sender, EventArgs e)
		{
			Invalidate();
		}

		#endregion
	}
}
