/*
 * Binds a target object, created at run time, to a data source and a data member that subclasses
 * supply. Every call to the target goes through reflection by name on the target's runtime type.
 * The MethodInfo and PropertyInfo lookups are cached until the target changes. Assigning a target
 * clears those caches and may dispose the previous target. Once both a target and a data source
 * exist, DataSource and DataMember are pushed onto it, and each push that changes a value fires a
 * virtual hook. Disposing the binding clears the target through the same setter.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Reflection;

#endregion

// DataSourceBinding
internal abstract class DataSourceBinding : IDisposable
{
	private object _obj;

	private MethodInfo _updateMethod;
	private MethodInfo _removeMethod;
	private MethodInfo _renameMethod;
	private MethodInfo _evaluateMethod;
	private MethodInfo _themeChangedMethod;

	private Dictionary<string, PropertyInfo> _propertiesCache = new Dictionary<string, PropertyInfo>();
    /// <summary>
    /// Stays true only until a previous target has been disposed once; after that, a replaced
    /// target is released without a Dispose call.
    /// </summary>
    private bool _shouldDispose = true;

	protected abstract object DataSourceObject { get; }
	protected abstract string DataMemberName { get; }

	public object Target
	{
		get
		{
			return _obj;
		}
		private set
		{
			// Assigning the same instance again does nothing, so the caches survive and nothing is
			// reapplied.
			if (_obj != value)
			{
				// Cached reflection data describes the old target's type, so it must be dropped
				// before the new target is used.
				InvalidateMethods();
				
                if (_shouldDispose && _obj != null)
				{
					var _d = _obj as IDisposable;
                    if (_d != null)
					{
						_d.Dispose();
					}
                    _shouldDispose = false;
				}
				
                _obj = value;
				
                // DataSource and DataMember are pushed only when a data source exists too;
                // otherwise they wait for explicit ApplyDataSource and ApplyDataMember calls.
                if (IsBound)
				{
					ApplyDataSource();
					ApplyDataMember();
				}
			}
		}
	}

	public bool IsBound { get { return Target != null && DataSourceObject != null; } }

	public virtual ICollection<string> ExcludedColumns { get; protected set; }

	public void LoadExpressionCollection()
	{
		// If the named type cannot be created, the result is null and the binding is left
		// unchanged.
		var obj = new AssemblyLoader("C1.Win.ExpressionEditor", Assembly.GetExecutingAssembly()).CreateInstanceByName("C1.Win.ExpressionEditor.ExpressionEditorCollection", null);

		if (obj == null)
		{
			return;
		}

		Target = obj;

		// Setting Target has already applied both values. When the abstract properties return the
		// same instances, these calls find them already set and fire no hooks.
		if (IsBound)
		{
			ApplyDataSource();
			ApplyDataMember();
		}
	}

	public bool ApplyDataSource()
	{
		// The hook runs only when the target has the property and its value actually changed.
		if (SetProperty("DataSource", DataSourceObject))
		{
			OnDataSourceChanged();
			return true;
		}
		return false;
	}

	public bool ApplyDataMember()
	{
		if (SetProperty("DataMember", DataMemberName))
		{
			OnDataMemberChanged();
			return true;
		}

		return false;
	}

	// Virtual method, allows additional actions when the target object is assigned
	public virtual void SetTarget(object vmInstance)
	{
		Target = vmInstance;
	}

	// Methods avail. checks
	private MethodInfo UpdateMi { get { return _updateMethod ?? (_updateMethod = Target?.GetType().GetMethod("Update")); } }

	/// <summary>
	/// Each lookup is kept in its field. Because the code uses ??, a method the target lacks is
	/// searched for again on every access rather than remembered as absent.
	/// </summary>
	private MethodInfo RemoveMi { get { return _removeMethod ?? (_removeMethod = Target?.GetType().GetMethod("Remove")); } }

	private MethodInfo RenameMi { get { return _renameMethod ?? (_renameMethod = Target?.GetType().GetMethod("Rename")); } }

	/// <summary>
	/// Evaluate is matched by its single string parameter, so overloads with other signatures are
	/// not picked.
	/// </summary>
	private MethodInfo EvaluateMi { get { return _evaluateMethod ?? (_evaluateMethod = Target?.GetType().GetMethod("Evaluate", new [] { typeof (string)})); } }

	private MethodInfo ThemeChangedMi { get { return _themeChangedMethod ?? (_themeChangedMethod = Target?.GetType().GetMethod("ThemeChanged")); } }

	private MethodInfo AddAliasMi
	{
		get
		{
			if (_addAliasMethod == null)
			{
				// Matched on two string parameters, following the same lazy pattern as the other
				// lookups.
				_addAliasMethod = Target?.GetType().GetMethod("AddAlias", new[] { typeof(string), typeof(string) });
			}
			return _addAliasMethod;
		}
	}
	MethodInfo _addAliasMethod;

	// Invalidate
	private void InvalidateMethods()
	{
		_updateMethod = null;
		_removeMethod = null;
		_renameMethod = null;
		_evaluateMethod = null;
		_themeChangedMethod = null;
		_addAliasMethod = null;

		// Property lookups also depend on the target's type, so they are cleared along with the
		// methods.
		_propertiesCache.Clear();
	}

	// Update
	protected void InvokeUpdate(string name, string newName)
	{
		// Does nothing when the target has no Update method.
		UpdateMi?.Invoke(Target, new object[] { name, newName });
	}

	// add alias
	protected void InvokeAddAlias(string name, string aliasName)
	{
		// A null or empty alias is skipped before any reflection happens.
		if (!string.IsNullOrEmpty(aliasName))
		{
			AddAliasMi?.Invoke(Target, new object[] { name, aliasName });
		}
	}

	// remove
	protected bool InvokeRemove(string name)
	{
		var mi = RemoveMi;
		// Returns false when the target lacks Remove; otherwise returns the method's own result,
		// unboxed as bool.
		return mi != null && (bool)mi.Invoke(Target, new object[] { name });
	}

	// rename
	protected bool InvokeRename(string name, string newName)
	{
		var mi = RenameMi;
		return mi!= null && (bool)mi.Invoke(Target, new object[] { name, newName });
	}

	// evaluate
	protected object InvokeEvaluate(string name)
	{
		return EvaluateMi?.Invoke(Target, new object[] { name });
	}

	// Theme changed
	internal void ThemeChanged(object theme)
	{
		// new [] { theme } is an object[] because theme is typed object, which matches the
		// argument array that Invoke expects.
		if (IsBound) ThemeChangedMi?.Invoke(Target, new [] { theme });
	}

	// property utils
	private PropertyInfo GetPropInfo(string name)
	{
		// Only properties that were found are cached; a missing name is looked up again on each
		// call.
		if (_propertiesCache.ContainsKey(name))
		{
			return _propertiesCache[name];
		}

		var t = Target?.GetType().GetProperty(name);

		if (t == null)
		{
			return null;
		}

		_propertiesCache.Add(name, t);
		return t;
	}

	// GetProperty
	protected object GetProperty(string name)
	{
		// Returns null when unbound or when the target has no such property.
		return IsBound ? GetPropInfo(name)?.GetValue(Target, null) : null;
	}

	// SetProperty
	protected bool SetProperty(string name, object val)
	{
		if (!IsBound)
		{
			return false;
		}
		var pi = GetPropInfo(name);
		// Both sides are typed object, so the comparison is by reference. A boxed int is a new
		// object each time, and a different string instance with the same text is a different
		// reference, so either one is written and reported as a change.
		if (pi != null && pi.GetValue(Target, null) != val)
		{
			pi.SetValue(Target, val, null);

			return true;
		}
		
		return false;
	}

	// Virtual methods (used in FlexGrid)
	protected virtual void OnDataSourceChanged()
	{
	}

	protected virtual void OnDataMemberChanged()
	{
	}

	// Dispose
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Goes through the Target setter, so the old target is disposed under the same rule
			// and the caches are cleared.
			Target = null;
		}
	}
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
