// Stand-in for the maker's conditional formatting library (namespace C1.Win.CoditionalFormatting,
// spelled so in the code): the view a conditional format applies to, and the style it gives an
// item. The grid implements IFormattableView; GridCellRenderer paints a cell with an IItemStyle
// handed to it in ItemFormattingEventArgs.
using System;
using System.Drawing;

namespace C1.Win.CoditionalFormatting
{
	/// <summary>
	/// A view whose items conditional formats can be applied to.
	/// </summary>
	public interface IFormattableView
	{
	}

	/// <summary>
	/// The appearance a conditional format gives one item.
	/// </summary>
	public interface IItemStyle
	{
		/// <summary>
		/// Gets the back color of the item, or <see cref="Color.Empty"/> to keep the view's.
		/// </summary>
		Color BackColor { get; }

		/// <summary>
		/// Gets the color of the item's border, or <see cref="Color.Empty"/> to keep the view's.
		/// </summary>
		Color BorderColor { get; }

		/// <summary>
		/// Gets the text color of the item, or <see cref="Color.Empty"/> to keep the view's.
		/// </summary>
		Color ForeColor { get; }

		/// <summary>
		/// Gets the font style of the item's text (<see cref="System.Drawing.FontStyle.Regular"/> keeps the view's font).
		/// </summary>
		FontStyle FontStyle { get; }

		/// <summary>
		/// Gets the alignment of the item's text, or 0 to keep the view's.
		/// </summary>
		ContentAlignment TextAlignment { get; }

		/// <summary>
		/// Gets the icon drawn before the item's content, or null.
		/// </summary>
		Image Icon { get; }

		/// <summary>
		/// Creates the image of the item's data bar (histogram) for the given rectangle, or returns
		/// null when the item has none. The caller disposes the image.
		/// </summary>
		Image GetHistogramImage(Rectangle bounds);
	}

	/// <summary>
	/// Provides the style that conditional formatting gives an item.
	/// </summary>
	public class ItemFormattingEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ItemFormattingEventArgs"/> class.
		/// </summary>
		/// <param name="style">The style of the item, or null when no format applies.</param>
		public ItemFormattingEventArgs(IItemStyle style)
		{
			Style = style;
		}

		/// <summary>
		/// Gets or sets the style of the item, or null when no format applies.
		/// </summary>
		public IItemStyle Style { get; set; }
	}
}
