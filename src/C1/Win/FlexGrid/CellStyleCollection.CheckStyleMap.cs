using C1.Win.FlexGrid.Util.Drawing;

namespace C1.Win.FlexGrid
{
	partial class CellStyleCollection
	{
		CheckBoxImageCache _checkStyleMap;

		/// <summary>
		/// The images of check boxes drawn with the styles, kept while the grid paints.
		/// </summary>
		internal CheckBoxImageCache CheckStyleMap
		{
			get
			{
				if (_checkStyleMap == null)
					_checkStyleMap = new CheckBoxImageCache();
				return _checkStyleMap;
			}
		}
	}
}

namespace C1.Win.FlexGrid.Util.Drawing
{
	/// <summary>
	/// The check box image cache of the styles. Check boxes are drawn directly, so it holds no
	/// images: the grid only hands it the layout settings (right-to-left, transposed) and clears
	/// it after painting.
	/// </summary>
	internal class CheckBoxImageCache
	{
		/// <summary>
		/// Whether the grid is laid out right to left.
		/// </summary>
		internal bool IsRightToLeft { get; set; }

		/// <summary>
		/// Whether the grid shows rows as columns.
		/// </summary>
		internal bool Transposed { get; set; }

		/// <summary>
		/// Drops the cached images (there are none).
		/// </summary>
		internal void RemoveFromCache()
		{
		}
	}
}
