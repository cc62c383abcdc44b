using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

using C1.Win.FlexGrid.Util.Styles;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// The <see cref="CellStyleCollection"/> class represents a collection of formatting
	/// styles applied to the cells and other elements within <see cref="C1FlexGridBase"/>.
	/// </summary>
	[TypeConverter("C1.Win.FlexGrid.Design.GridStyleConverter")]
	[Editor("C1.Win.FlexGrid.Design.GridStyleEditor", typeof(UITypeEditor))]
	public partial class CellStyleCollection : ICollection, IDisposable
	{
#region Fields, constructors and destructor

		/// <summary>
		/// Initializes an instance of <see cref="CellStyleCollection"/> class for the <see cref="C1FlexGridBase"/> control.
		/// </summary>
		/// <param name="grid">Grid object that owns the styles.</param>
		internal CellStyleCollection(GridContext grid)
		{
			// Built-in styles must exist before SetGrid, which subscribes the grid to this
			// context's StyleChanged event and copies the grid's font into the context.
			ResetStyles();
			SetGrid(grid);
		}

		/// <summary>
		/// This constructor is used for loading styles from a string.
		/// </summary>
		/// <param name="str">String containing the style definition (style serialization).</param>
		[Obsolete("Please make a change to the control in the designer and rebuild the project.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public CellStyleCollection(string str)
		{
			// No grid is attached here, so parsed styles live only in the new context and no grid
			// is notified or repainted.
			ResetStyles();
			ParseString(str);
		}

		~CellStyleCollection()
		{
			// On the finalizer path disposing is false, so Context is left alone and only the flag
			// is set.
			Dispose(false);
		}

		private bool _disposed = false;

		/// <summary>
		/// Releases the resources (other than memory) used by the <see cref="CellStyleCollection"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose CellStyleCollection.
		/// </summary>
		/// <param name="disposing">true - to call the dispose of the managed objects, otherwise - false.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			// The flag makes repeated Dispose calls no-ops, so the context is disposed at most
			// once, and only on the explicit Dispose path.
			if (disposing && Context != null)
			{
				Context.Dispose();
			}

			_disposed = true;
		}

#endregion

#region ICollection members

		bool ICollection.IsSynchronized
		{
			get { return Items.IsSynchronized; }
		}

		object ICollection.SyncRoot
		{
			get { return Items.SyncRoot; }
		}

		void ICollection.CopyTo(Array a, int b)
		{
			Items.CopyTo(a, b);
		}

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new CellStyleEnumerator(Items);
        }
        #endregion ICollection members
    }
}

class CellStyleEnumerator : IEnumerator
{
	private ArrayList _list;
	private int _position;

	internal CellStyleEnumerator(ArrayList list)
	{
		_list = list;
		_position = -1;
	}

	object IEnumerator.Current
	{
		// Each read of Current builds a new CellStyle around the stored Style. Reading before the
		// first MoveNext (position -1) fails in the ArrayList indexer.
		get { return new C1.Win.FlexGrid.CellStyle((Style)_list[_position]); }
	}

	bool IEnumerator.MoveNext()
	{
		_position++;
		return _position < _list.Count;
	}

	void IEnumerator.Reset()
	{
		_position = -1;
	}
}
