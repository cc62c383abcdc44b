using System;
using System.Collections.Generic;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Represents a collection of objects that inherit from the <see cref="C1.Win.FlexGrid.ValidationRule"/> object:
	/// <see cref="C1.Win.FlexGrid.CompareRule"/>, <see cref="C1.Win.FlexGrid.RangeRule"/>, <see cref="C1.Win.FlexGrid.RequiredRule"/>, and <see cref="C1.Win.FlexGrid.StringLengthRule"/>.
	/// </summary>
	public class ValidationRuleCollection :IList<ValidationRule>
	{
		private List<ValidationRule> _list = new List<ValidationRule>();
		private readonly Column _column;

		internal ValidationRuleCollection(Column c)
		{
			_column = c;
		}

		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to get or set.</param>
		/// <returns>The element.</returns>
		public ValidationRule this[int index]
		{
			get { return _list[index]; }
			set { _list[index] = value; }
		}

		/// <summary>
		/// Gets the number of elements contained in the collection.
		/// </summary>		
		public int Count
		{
			get { return _list.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether the collection is read-only.
		/// </summary>		
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Adds an item to the collection.
		/// </summary>
		/// <param name="item">The item to add to the collection.</param>
		public void Add(ValidationRule item)
		{
			// Each rule added here is linked back to this collection. The indexer setter and Clear
			// do not set or clear that link.
			if (item != null)
				item.RuleCollection = this;
			_list.Add(item);
		}

		/// <summary>
		/// Adds a range of elements to the collection.
		/// </summary>
		/// <param name="collection">The elements to add to the collection.</param>
		public void AddRange(IEnumerable<ValidationRule> collection)
		{
			foreach (var c in collection)
				Add(c);
		}

		/// <summary>
		/// Removes all items from the collection.
		/// </summary>
		public void Clear()
		{
			_list.Clear();
		}

		/// <summary>
		/// Determines whether the collection contains a specific value.
		/// </summary>
		/// <param name="item">The item to locate in the collection.</param>
		/// <returns><b>true</b> if the item is found; otherwise <b>false</b>.</returns>
		public bool Contains(ValidationRule item)
		{
			return _list.Contains(item);
		}

		/// <summary>
		/// Copies the elements of the collection to an array, starting at a particular array index.
		/// </summary>
		/// <param name="array">The one-dimensional array that is the destination of the elements copied from the collection. The array must have zero-based indexing.</param>
		/// <param name="arrayIndex">The zero-based index in array at which copying begins. </param>
		public void CopyTo(ValidationRule[] array, int arrayIndex)
		{
			_list.CopyTo(array, arrayIndex);
		}
	
		/// <summary>
		/// Returns the zero-based index of the specified item in the collection.
		/// </summary>
		/// <param name="item">The item to locate in the collection.</param>
		/// <returns>The index of the item, or -1 if it is not found.</returns>
		public int IndexOf(ValidationRule item)
		{
			return _list.IndexOf(item);
		}

		/// <summary>
		/// Inserts an item in the collection at a specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The item to insert into the collection.</param>
		public void Insert(int index, ValidationRule item)
		{
			if (item != null)
				item.RuleCollection = this;
			_list.Insert(index, item);
		}

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>		
		public IEnumerator<ValidationRule> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the collection.
		/// </summary>
		/// <param name="item">The object to remove from the collection.</param>
		/// <returns><b>true</b> if the item was removed; otherwise <b>false</b>.</returns>
		public bool Remove(ValidationRule item)
		{
			// The link is cleared before removal, even if the item turns out not to be in the
			// list.
			if (item != null)
				item.RuleCollection = null;
			return _list.Remove(item);
		}

		/// <summary>
		/// Removes the element at the specified index of the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		public void RemoveAt(int index)
		{
			var item = this[index];
			if (item != null)
				item.RuleCollection = null;
			_list.RemoveAt(index);
		}

		internal Column Column
		{
			get { return _column; }
		}
	}
}
