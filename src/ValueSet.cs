/*
 * Keeps a set of distinct values as dictionary keys, and stores null as DBNull.Value so that the
 * two count as one entry. Enumeration and ToList walk the keys. SortItems sorts a copy of the keys
 * and re-adds them, using this class itself as the comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;

internal class ValueSet : IEnumerable<object>, IComparer<object>
{
    #region Fields

    /// <summary>
    /// The bool is always true; only the keys matter.
    /// </summary>
    Dictionary<object, bool> _valuesDic;
    bool _NeedToStringCompare;

    #endregion

    #region Constructor

    public ValueSet()
    {
        _valuesDic = new Dictionary<object, bool>();
    }

    public ValueSet(IEqualityComparer<object> comparer)
    {
        _valuesDic = new Dictionary<object, bool>(comparer);
    }

    #endregion
       

    public void Add(object value)
    {
        if (value == null)
        {
            value = DBNull.Value;
        }
        // Adding an existing value overwrites the same key, so Count does not change.
        _valuesDic[value] = true;
    }

    public bool Contains(object value)
    {
        if (value == null)
        {
            value = DBNull.Value;
        }
        return _valuesDic.ContainsKey(value);
    }

    public void Clear()
    {
        _valuesDic.Clear();
    }

    public int Count
    {
        get { return _valuesDic.Count; }
    }

    public void SortItems(bool ascending)
    {
        var list = ToList();
        _NeedToStringCompare = false;
        // Only neighbouring pairs are checked, and null and DBNull are skipped. A single mismatch,
        // such as 3 next to "a", switches every comparison to strings.
        for (int i = 0; i < list.Count - 1; i++)
        {
            var v1 = list[i];
            var v2 = list[i+1];
            if (v1 != null && v2 != null && v1 != DBNull.Value && v2 != DBNull.Value && v1.GetType() != v2.GetType())
            {
                _NeedToStringCompare = true;
                break;
            }
        }

        try
        {
            // If the sort throws, the exception is discarded and the list is re-added in whatever
            // order it then holds.
            list.Sort(this); 
        }
        catch (Exception)
        {
        }
        // Clearing and re-adding is how the new order reaches the key enumeration; a descending
        // sort re-adds the items in reverse.
        Clear();
        if (ascending)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Add(list[i]);
            }
        }
        else
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                Add(list[i]);
            }
        }
    }     

    public List<object> ToList()
    {
        List<object> list = new List<object>();
        foreach (var val in this)
        {
            list.Add(val);
        }
        return list;
    }      

    IEnumerator<object> IEnumerable<object>.GetEnumerator()
    {
        return _valuesDic.Keys.GetEnumerator();
    }
    

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _valuesDic.Keys.GetEnumerator();
    }

    int IComparer<object>.Compare(object x, object y)
    {
        // DBNull and any other value that is not IComparable become null here. Such values compare
        // equal to each other and sort before every comparable value.
        var val1 = x as IComparable;
        var val2 = y as IComparable;
        if (val1 == val2)
        {
            return 0;
        }
        if (val1 == null)
        {
            return -1;
        }
        if (val2 == null)
        {
            return 1;
        }
        if (_NeedToStringCompare)
        {
            // For example, 10 and 9 compared as strings put "10" before "9".
            val1 = val1.ToString(); 
            val2 = val2.ToString();    
        }

        return val1.CompareTo(val2);
    }
}
