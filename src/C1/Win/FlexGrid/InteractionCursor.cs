using System.Windows.Forms;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// The mouse pointers the grid shows while the user resizes, moves or freezes rows and
	/// columns. No pointer art ships with the grid, so these are the system's standard pointers.
	/// </summary>
	internal static class InteractionCursor
	{
		/// <summary>The ordinary pointer.</summary>
		internal static Cursor Default
		{
			get { return Cursors.Default; }
		}

		/// <summary>Over the edge of a column header: the column can be resized.</summary>
		internal static Cursor ColResize
		{
			get { return Cursors.VSplit; }
		}

		/// <summary>Over the edge of a row header: the row can be resized.</summary>
		internal static Cursor RowResize
		{
			get { return Cursors.HSplit; }
		}

		/// <summary>Over the frozen edge of the columns: it can be moved left or right.</summary>
		internal static Cursor ColFreeze
		{
			get { return Cursors.SizeWE; }
		}

		/// <summary>Over the frozen edge of the rows: it can be moved up or down.</summary>
		internal static Cursor RowFreeze
		{
			get { return Cursors.SizeNS; }
		}

		/// <summary>While a column is dragged to a new place.</summary>
		internal static Cursor DragColumn
		{
			get { return Cursors.SizeAll; }
		}

		/// <summary>While a row is dragged to a new place.</summary>
		internal static Cursor DragRow
		{
			get { return Cursors.SizeAll; }
		}

		/// <summary>Over a header that can be picked up and dragged.</summary>
		internal static Cursor Grab
		{
			get { return Cursors.Hand; }
		}
	}
}
