using System;
using System.Collections.Generic;

/// <summary>
/// Gets the <see cref="Type"/> of a given type name.
/// </summary>
internal class TypeIndex
{
    private Dictionary<string, Type> _info;

    /// <summary>Constructor.</summary>
    /// <param name="info">A reference to a dictionary object that will be used to retrieve types.</param>
    public TypeIndex(Dictionary<string, Type> info)
    {
        // Keeps a reference to the loader's dictionary rather than a copy, so types registered
        // later are visible through this index.
        _info = info;
    }

    /// <summary>
    /// Gets the default <see cref="Type"/> of a given type name.
    /// </summary>
    public Type this[string name]
    {
        get
        {
            // An unknown name gives null instead of KeyNotFoundException; callers must check for
            // null.
            if (!_info.ContainsKey(name))
                return null;
            return _info[name];
        }
    }
}
