using System;
using System.Collections.Generic;
using System.Drawing;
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
	/// Keeps the check box images drawn during one paint of the grid, per check state and size;
	/// the layout settings (right-to-left, transposed) are part of the key, and the grid drops the
	/// images when it has painted.
	/// </summary>
	internal class CheckBoxImageCache
	{
		readonly Dictionary<Tuple<CheckEnum, Size, bool, bool>, Image> _images = new Dictionary<Tuple<CheckEnum, Size, bool, bool>, Image>();

		/// <summary>
		/// Whether the grid is laid out right to left.
		/// </summary>
		internal bool IsRightToLeft { get; set; }

		/// <summary>
		/// Whether the grid shows rows as columns.
		/// </summary>
		internal bool Transposed { get; set; }

		/// <summary>
		/// Gets a cached image, or creates it with <paramref name="create"/> and keeps it.
		/// </summary>
		internal Image GetImage(CheckEnum state, Size size, Func<Image> create)
		{
			var key = Tuple.Create(state, size, IsRightToLeft, Transposed);
			Image img;
			if (!_images.TryGetValue(key, out img))
			{
				img = create();
				_images[key] = img;
			}
			return img;
		}

		/// <summary>
		/// Drops (and disposes) the cached images.
		/// </summary>
		internal void RemoveFromCache()
		{
			foreach (Image img in _images.Values)
				if (img != null) img.Dispose();
			_images.Clear();
		}
	}
}
