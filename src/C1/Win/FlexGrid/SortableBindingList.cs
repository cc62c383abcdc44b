using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// This class provides an implementation of IBindingList that supports 
	/// sorting (and searching, but not filtering). It also supports multi-level sorts.
	/// </summary>
	/// <typeparam name="T">type of object in list</typeparam>
	public class SortableBindingList<T> : BindingList<T>, IBindingListView where T : class
	{
		/// <summary>
		/// Creates a new <see cref="SortableBindingList{T}"/> instance.
		/// </summary>
		public SortableBindingList()
			: base()
		{			
		}

		/// <summary>
		/// Creates a new <see cref="SortableBindingList{T}"/> instance.
		/// </summary>
		/// <param name="list">list operating with sorters</param>
		public SortableBindingList(IList<T> list)
			: base(list)
		{			
		}

		/// <summary>
		/// Filtering is not offered: SupportsFiltering is false and the Filter members and
		/// RemoveFilter throw.
		/// </summary>
		bool IBindingListView.SupportsFiltering
		{
			get
			{
				return false;
			}
		}

		string IBindingListView.Filter
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		void IBindingListView.RemoveFilter()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Supports Sorting
		/// </summary>		
		protected override bool SupportsSortingCore
		{
			get
			{
				return true;
			}
		}

		private ListSortDescriptionCollection _sortSpecs;

		/// <summary>
		/// check if the sort is applied
		/// </summary>		
		protected override bool IsSortedCore
		{
			get
			{
				return _sortSpecs != null && _sortSpecs.Count > 0;
			}
		}

		/// <summary>
		/// gets the sort direction
		/// </summary>		
		protected override ListSortDirection SortDirectionCore
		{
			get
			{
				// With no sort applied this reports Ascending and SortPropertyCore reports null.
				// With several keys only the first one is exposed here.
				if (!IsSortedCore) return ListSortDirection.Ascending;
				return _sortSpecs[0].SortDirection;
			}
		}

		/// <summary>
		/// Gets the sort property
		/// </summary>		
		protected override PropertyDescriptor SortPropertyCore
		{
			get
			{
				if (!IsSortedCore) return null;
				return _sortSpecs[0].PropertyDescriptor;
			}
		}		

		/// <summary>
		/// indicates it supports advanced sorting
		/// </summary>
		public bool SupportsAdvancedSorting
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// gets the sorts applied
		/// </summary>
		public ListSortDescriptionCollection SortDescriptions
		{
			get
			{
				return _sortSpecs;
			}
		}

		private bool _inSort;

		private IDictionary<T, int> _indicies;

		/// <summary>
		/// Applies the sorting
		/// </summary>
		/// <param name="sorts">a collection of sorts to be performed</param>
		public void ApplySort(ListSortDescriptionCollection sorts)
		{
			// ensure
			_sortSpecs = sorts;

			// internal list as we need to sort it
            List<T> itemsList = this.Items as List<T>;
			// Only a List-backed store can be sorted in place, so other stores are left unsorted
			// while _sortSpecs is still updated. The _inSort flag blocks a re-entrant sort started
			// from a ListChanged handler.
			if (itemsList != null && !_inSort)
			{
				// keep index				
                _indicies = new Dictionary<T, int>();
                for (int i = 0; i < itemsList.Count; i++)
				{					
					_indicies[itemsList[i]] = i;
				}

				_inSort = true;
                itemsList.Sort(Compare); // using our Compare method
				// A Reset notification is raised because the items moved in place with no per-item
				// change events, so bound controls must reload the whole list.
				OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
				_inSort = false;
			}
		}

		/// <summary>
		/// Removes the sorting
		/// </summary>
		protected override void RemoveSortCore()
		{
			// Only the specs are cleared; the items stay in their sorted order and no ListChanged
			// event is raised.
			_sortSpecs = null;
		}

		/// <summary>
		/// apply the sorting
		/// </summary>
		/// <param name="prop">The <see cref="PropertyDescriptor"/> to sort with</param>
		/// <param name="direction">The sort direction</param>
		protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
		{
			// construct the sort and apply
			ListSortDescription[] lsd = new ListSortDescription[] { new ListSortDescription(prop, direction) };
			ApplySort(new ListSortDescriptionCollection(lsd));
		}

		/// <summary>
		/// Compares two objects
		/// It uses the <see cref="ListSortDescription"/> to find the property and compare
		/// </summary>
		private int Compare(T a, T b)
		{
			// Keys are compared in collection order: the first key that differs decides the result
			// and the later ones only break ties.
			foreach (ListSortDescription lsd in _sortSpecs)
			{
				int result = Compare(lsd, a, b);
				if (result != 0)
				{
					// The direction is applied after the per-key compare, so nulls sort first
					// ascending and last descending.
					if (lsd.SortDirection == ListSortDirection.Descending)
						result = -result;
					return result;
				}
			}
			// Fallback when every sort key ties: the original positions recorded in ApplySort keep
			// equal items in their prior order, which List.Sort alone would not guarantee. It
			// relies on _indicies holding every item being sorted.
			return _indicies[a] - _indicies[b];
		}

		private int Compare(ListSortDescription lsd, T a, T b)
		{
			object o1 = a == null ? null : lsd.PropertyDescriptor.GetValue(a);
			object o2 = b == null ? null : lsd.PropertyDescriptor.GetValue(b);
			// A null item or value sorts before any non-null value, and two nulls are equal.
			if (o1 == null)
			{
				if (o2 != null) return -1;
				else return 0;
			}
			else if (o2 == null)
			{
				return 1;
			}
			// Values that are not IComparable and not equal fall back to an ordinal-culture string
			// compare of their ToString text, so 10 sorts before 9 for such types.
			if (o1 is IComparable)
				return ((IComparable)o1).CompareTo(o2);
			else if (o1.Equals(o2))
				return 0;
			return o1.ToString().CompareTo(o2.ToString());
		}
	}
}
