using System.Drawing;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;

using C1.Win.FlexGrid.Util.Styles;
using C1.Win.Sparkline;

namespace C1.Win.FlexGrid
{
	/// <summary>
	///  The <see cref="SparklineStyles"/> class defines options applied to sparklines.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "parent", 
		Justification = "Design-time API")]
	public class SparklineStyles
	{
		/// <summary>
		/// Every property, ShouldSerialize and Reset member forwards to this theme, so defaults and
		/// stored values live only in _t.
		/// </summary>
		private SparklineTheme _t;

		internal SparklineStyles(SparklineTheme t)
		{
			_t = t;
		}

		#region ** properties

		/// <summary>
		/// Gets or sets the color of the axis.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("Styles.AxisColor", "Gets or sets the color of the axis.")]
		public Color AxisColor
		{
			get { return _t.AxisColor; }
			set { _t.AxisColor = value; }
		}

		/// <summary>
		/// Determines whether the <see cref="AxisColor"/> property value 
		/// changed from the default and needs to be serialized.
		/// </summary>
		protected bool ShouldSerializeAxisColor()
		{
			return _t.ShouldSerializeAxisColor();
		}

		/// <summary>
		/// Resets the <see cref="AxisColor"/> property value.
		/// </summary>
		protected void ResetAxisColor()
		{
			_t.ResetAxisColor();
		}

		/// <summary>
		/// Gets or sets the color of the first data point.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("Styles.FirstMarkerColor", "Gets or sets the color of the first data point.")]
		public Color FirstMarkerColor
		{
			get { return _t.FirstMarkerColor; }
			set { _t.FirstMarkerColor = value; }
		}

		/// <summary>
		/// Determines whether the <see cref="FirstMarkerColor"/> property value 
		/// changed from the default and needs to be serialized.
		/// </summary>
		protected bool ShouldSerializeFirstMarkerColor()
		{
			return _t.ShouldSerializeFirstMarkerColor();
		}

		/// <summary>
		/// Resets the <see cref="FirstMarkerColor"/> property value.
		/// </summary>
		protected void ResetFirstMarkerColor()
		{
			_t.ResetFirstMarkerColor();
		}

		/// <summary>
		/// Gets or sets the color of the highest data point.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("Styles.HighMarkerColor", "Gets or sets the color of the highest data point.")]
		public Color HighMarkerColor
		{
			get { return _t.HighMarkerColor; }
			set { _t.HighMarkerColor = value; }
		}

		/// <summary>
		/// Determines whether the <see cref="HighMarkerColor"/> property value 
		/// changed from the default and needs to be serialized.
		/// </summary>
		protected bool ShouldSerializeHighMarkerColor()
		{
			return _t.ShouldSerializeHighMarkerColor();
		}

		/// <summary>
		/// Resets the <see cref="HighMarkerColor"/> property value.
		/// </summary>
		protected void ResetHighMarkerColor()
		{
			_t.ResetHighMarkerColor();
		}

		/// <summary>
		/// Gets or sets the color of the last data point.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("Styles.LastMarkerColor", "Gets or sets the color of the last data point.")]
		public Color LastMarkerColor
		{
			get { return _t.LastMarkerColor; }
			set { _t.LastMarkerColor = value; }
		}

		/// <summary>
		/// Determines whether the <see cref="LastMarkerColor"/> property value 
		/// changed from the default and needs to be serialized.
		/// </summary>
		protected bool ShouldSerializeLastMarkerColor()
		{
			return _t.ShouldSerializeLastMarkerColor();
		}

		/// <summary>
		/// Resets the <see cref="LastMarkerColor"/> property value.
		/// </summary>
		protected void ResetLastMarkerColor()
		{
			_t.ResetLastMarkerColor();
		}

		/// <summary>
		/// Gets or sets a value that specifies the line weight.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("Styles.LineWeight", "Gets or sets a value that specifies the line weight.")]
		public double LineWeight
		{
			get { return _t.LineWeight; }
			set { _t.LineWeight = value; }
		}

		/// <summary>
		/// Determines whether the <see cref="LineWeight"/> property value 
		/// changed from the default and needs to be serialized.
		/// </summary>
		protected bool ShouldSerializeLineWeight()
		{
			return _t.ShouldSerializeLineWeight();
		}

		/// <summary>
		/// Resets the <see cref="LineWeight"/> property value.
		/// </summary>
		protected void ResetLineWeight()
		{
			_t.ResetLineWeight();
		}

		/// <summary>
		/// Gets or sets the color of the lowest data point.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("Styles.LowMarkerColor", "Gets or sets the color of the lowest data point.")]
		public Color LowMarkerColor
		{
			get { return _t.LowMarkerColor; }
			set { _t.LowMarkerColor = value; }
		}

		/// <summary>
		/// Determines whether the <see cref="LowMarkerColor"/> property value 
		/// changed from the default and needs to be serialized.
		/// </summary>
		protected bool ShouldSerializeLowMarkerColor()
		{
			return _t.ShouldSerializeLowMarkerColor();
		}

		/// <summary>
		/// Resets the <see cref="LowMarkerColor"/> property value.
		/// </summary>
		protected void ResetLowMarkerColor()
		{
			_t.ResetLowMarkerColor();
		}

		/// <summary>
		/// Gets or sets a value that specifies the color of the data markers.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("Styles.MarkersColor", "Gets or sets a value that specifies the color of the data markers.")]
		public Color MarkersColor
		{
			get { return _t.MarkersColor; }
			set { _t.MarkersColor = value; }
		}

		/// <summary>
		/// Determines whether the <see cref="MarkersColor"/> property value 
		/// changed from the default and needs to be serialized.
		/// </summary>
		protected bool ShouldSerializeMarkersColor()
		{
			return _t.ShouldSerializeMarkersColor();
		}

		/// <summary>
		/// Resets the <see cref="MarkersColor"/> property value.
		/// </summary>
		protected void ResetMarkersColor()
		{
			_t.ResetMarkersColor();
		}

		/// <summary>
		/// Gets or sets a value that specifies the color of the negative data points.
		/// NOTE: Applies only to Bars and WinLoss.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("Styles.NegativeColor", "Gets or sets a value that specifies the color of the negative data points.")]
		public Color NegativeColor
		{
			get { return _t.NegativeColor; }
			set { _t.NegativeColor = value; }
		}

		/// <summary>
		/// Determines whether the <see cref="NegativeColor"/> property value 
		/// changed from the default and needs to be serialized.
		/// </summary>
		protected bool ShouldSerializeNegativeColor()
		{
			return _t.ShouldSerializeNegativeColor();
		}

		/// <summary>
		/// Resets the <see cref="NegativeColor"/> property value.
		/// </summary>
		protected void ResetNegativeColor()
		{
			_t.ResetNegativeColor();
		}

		/// <summary>
		/// Gets or sets a value that specifies the color sparkline.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("Styles.SeriesColor", "Gets or sets a value that specifies the color sparkline.")]
		public Color SeriesColor
		{
			get { return _t.SeriesColor; }
			set { _t.SeriesColor = value; }
		}

		/// <summary>
		/// Determines whether the <see cref="SeriesColor"/> property value 
		/// changed from the default and needs to be serialized.
		/// </summary>
		protected bool ShouldSerializeSeriesColor()
		{
			return _t.ShouldSerializeSeriesColor();
		}

		/// <summary>
		/// Resets the <see cref="SeriesColor"/> property value.
		/// </summary>
		protected void ResetSeriesColor()
		{
			_t.ResetSeriesColor();
		}

		/// <summary>
		/// Specifies the distance between two bars of a bar sparkline. Notes: 
		/// - The minimum value for the BarDistance is 0;
		/// - If the distance is set to 0, the bars will stack together; if set to 1, 
		/// the bars will have a 1-pixel distance between them. 
		/// - If you set the distance so that when drawing the bars won't fit, the rendering 
		/// engine will adjust the distance on rendering.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("Styles.BarDistance", "Specifies the distance between two bars of a bar sparkline.")]
		public int BarDistance
		{
			get { return _t.BarDistance; }
			set { _t.BarDistance = value; }
		}

		/// <summary>
		/// Determines whether the <see cref="BarDistance"/> property value 
		/// changed from the default and needs to be serialized.
		/// </summary>
		protected bool ShouldSerializeBarDistance()
		{
			return _t.ShouldSerializeBarDistance();
		}

		/// <summary>
		/// Resets the <see cref="BarDistance"/> property value.
		/// </summary>
		protected void ResetBarDistance()
		{
			_t.ResetBarDistance();
		}

		#endregion
	}
}
