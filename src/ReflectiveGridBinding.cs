/*
 * Drives a grid from an expression collection that is reached through the base binding. Each named
 * expression is evaluated per row by setting the target's ItemContext to that row's item.
 * Subclasses supply a DataAccessor that holds stored cell values, along with item lookup, cell
 * writing, refresh, and the decisions about when to create the collection and when to update a
 * column immediately. Update, rename, remove and alias calls create the collection on demand, keep
 * the accessor in step, forward to the target, and then fire virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

// ReflectiveGridBinding
internal abstract class ReflectiveGridBinding : DataSourceBinding
{
	protected UnboundDataSource DataAccessor { get; set; }

	// abstract members
	protected abstract void SetCellValue(int gridRowIndex, string columnName, object value);

	protected abstract bool TryGetItem(int gridRowIndex, out object itemContext);

	/// <summary>
	/// Hides the base InvokeEvaluate with a version that returns a string. UpdateValue uses this
	/// version, while Evaluate calls base.InvokeEvaluate explicitly to get the computed object.
	/// </summary>
	protected new abstract string InvokeEvaluate(string name);

	protected abstract bool ShouldInitialize(string name);

	protected abstract bool ShouldUpdateImmediately(string name);

	public abstract void Refresh();

	// interface
	// Load rows
	public void LoadRows(int firstRow, int lastRow)
	{
		if (DataAccessor != null && !DataAccessor.IsUnbound && IsBound)
		{
			// The range is inclusive: rows 3 to 5 insert three rows, and a firstRow greater than
			// lastRow inserts none.
			for (var i = firstRow; i <= lastRow; i++)
			{
				DataAccessor.InsertRow(i);
			}
		}
	}

	/// <summary>
	/// Hides the base method, so a call made through a DataSourceBinding reference still runs the
	/// base version that sets properties on the target.
	/// </summary>
	public new void ApplyDataSource()
	{
		if (IsBound) DataAccessor.ClearRows();
	}

	public void OnListChanged(ListChangedEventArgs e)
	{
		if (IsBound) DataAccessor.Update(e);
	}

	public bool IsNonEmpty(string name)
	{
		return !string.IsNullOrEmpty(name);
	}

	public object GetCellValue(int gridRowIndex, string columnName)
	{
		if (IsBound && !DataAccessor.IsUnbound && IsNonEmpty(columnName))
		{
			var val = DataAccessor[gridRowIndex, columnName];
			// DBNull in the accessor means no stored value yet, so the cell is computed on demand;
			// the result is not written back here.
			if (!(val is DBNull))
			{
				return val;
			}
			return Evaluate(gridRowIndex, columnName);
		}
		return null;
	}

	// Update individual item - calculate ALL columns for this item
	public void Evaluate(int gridRowIndex)
	{
		if (!IsBound)
		{
			return;
		}
		
		// The column list comes from the target's Columns property and is used only when it is a
		// List<string>.
		var lc = GetProperty("Columns") as List<string>;
		if (lc != null)
		{
			foreach (var col in lc)
			{
				if (ExcludedColumns != null && ExcludedColumns.Contains(col))
				{
					continue;
				}
				// Columns known to the accessor are stored there; all others go to the subclass
				// through SetCellValue.
				if (DataAccessor.HasColumn(col))
				{
					DataAccessor[gridRowIndex, col] = Evaluate(gridRowIndex, col);
				}
				else
				{
					SetCellValue(gridRowIndex, col, Evaluate(gridRowIndex, col));
				}
				OnCellUpdated(gridRowIndex, col);
			}
		}
	}

	// evaluate
	public object Evaluate(int gridRowIndex, string columnName)
	{
		object itemCtx;

		if (!IsBound || !TryGetItem(gridRowIndex, out itemCtx))
		{
			return null;
		}

		// ItemContext must be set before evaluating, because the expression is computed against
		// whichever item the target currently holds.
		SetProperty("ItemContext", itemCtx);
		return base.InvokeEvaluate(columnName);
	}
	
	// Update - set new or re-calc all existing
	public void UpdateValue(string name)
	{
		// The collection is created lazily, on the first call for a name that the subclass
		// accepts.
		if (Target == null && ShouldInitialize(name))
		{
			LoadExpressionCollection();
		}

		if (!IsBound)
		{
			return;
		}

		if (IsNonEmpty(name))
		{
			var expr = InvokeEvaluate(name);

			// An empty expression for a name absent from Columns means there is nothing to update.
			// If Columns cannot be read as a list, the update proceeds anyway.
			if (string.IsNullOrEmpty(expr))
			{
				var lc = GetProperty("Columns") as List<string>;
				if (lc != null && !lc.Contains(name))
				{
					return;
				}
			}

			if (ShouldUpdateImmediately(name))
			{
				DataAccessor.Update(name, true);
			}
			else
			{
				DataAccessor.Update();
			}
			InvokeUpdate(name, expr);
			OnColumnUpdated(name);
			return;
		}

		// An empty name is reported as an update of row 0, without touching the accessor or the
		// target.
		OnRowUpdated(0);
	}

	// Rename expression
	public bool Rename(string oldName, string newName)
	{
		if (Target == null && ShouldInitialize(newName))
		{
			LoadExpressionCollection();
		}

		if (IsBound)
		{
			if (IsNonEmpty(newName))
			{
				// With no old name this is treated as adding newName; with an empty newName the
				// old expression is removed instead.
				if (string.IsNullOrEmpty(oldName))
				{
					UpdateValue(newName);
					return true;
				}

				// The accessor is renamed first, then the target; the target's result is returned.
				DataAccessor.Rename(oldName, newName);

				return InvokeRename(oldName, newName);
			}

			return Remove(oldName);
		}

		return false;
	}

	// Remove expression
	public bool Remove(string name)
	{
		if (IsBound)
		{
			DataAccessor?.Remove(name);
			return InvokeRemove(name);
		}

		return false;
	}

	// AddAlias
    public void AddAlias(string name, string alias)
	{
		if ((Target == null) && ShouldInitialize(name))
		{
			LoadExpressionCollection();
		}

		if (!IsBound)
		{
			return;
		}

		if (!IsNonEmpty(name))
		{
			return;
		}

		// An alias equal to the name, or an empty alias, is ignored.
		if (name == alias || string.IsNullOrEmpty(alias))
		{
			return;
		}

		InvokeAddAlias(name, alias);
	}

	// base methods
	protected override void OnDataSourceChanged()
	{
		// Cached rows belong to the old source or member, so they are cleared before Refresh.
		DataAccessor?.ClearRows();
		Refresh();
	}

	protected override void OnDataMemberChanged()
	{
		DataAccessor?.ClearRows();
		Refresh();
	}

	protected override void Dispose(bool disposing)
	{
		// The base clears Target first; then the accessor this binding holds is disposed and
		// dropped.
		base.Dispose(disposing);
		if (disposing)
		{
			DataAccessor?.Dispose();
			DataAccessor = null;
		}
	}

	// virtual methods
	protected virtual void OnCellUpdated(int gridRowIndex, string columnName) { }

	protected virtual void OnColumnUpdated(string name) { }

	protected virtual void OnRowUpdated(int gridRowIndex) { }
}
