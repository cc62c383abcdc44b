/*
 * Exposes grid columns as property descriptors on Row objects, so type-descriptor consumers can
 * read each row's cell value by column. LoadColumns rebuilds the shared descriptor collection, and
 * GetProperties returns that same collection whatever context or value is passed, so it is empty
 * until LoadColumns runs.
 */
using System;
using System.ComponentModel;
using C1.Win.FlexGrid;

internal class ColumnPropertyConverter : TypeConverter
{
	private C1FlexGridBase _gridBase;	
	private PropertyDescriptorCollection _props;

	public ColumnPropertyConverter(C1FlexGridBase gridBase)
	{
		_gridBase = gridBase;
		_props = new PropertyDescriptorCollection(null);
	}

	public void LoadColumns(ColumnCollection cols)
	{
		_props.Clear();

		int count = 0;
		foreach (Column col in cols)
		{
			// The counter advances only for unnamed columns, so the second unnamed column becomes
			// "col1" whatever its position.
			string propName = string.IsNullOrEmpty(col.Name) ? "col" + count++ : col.Name;
			PropertyDescriptor prop = new ColumnPropertyDescriptor(_gridBase, propName, col.DataType, null, col); 
			_props.Add(prop);
		}
	}

	public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
	{
		return _props;
	}

	private class ColumnPropertyDescriptor : SimplePropertyDescriptor
	{
		private C1FlexGridBase _gridBase;
		private Column _column;

		public ColumnPropertyDescriptor(C1FlexGridBase gridBase, string propName, Type propType, Attribute[] attributes, Column column) : base(typeof(Row), propName, propType, attributes)
		{
			_gridBase = gridBase;
			_column = column;
		}

		public override object GetValue(object a)
		{
			if (a is Row)
			{
				Row row = (Row)a;

				// The name is looked up first, and the stored column's index is used only when
				// Cols has no column with that name, as with generated names like "col0".
				int colIndex = _gridBase.Cols.IndexOf(Name);
				if (colIndex < 0 && _column != null)
					colIndex = _column.Index;
				int rowIndex = _gridBase.Rows._list.IndexOf(row);
				return _gridBase.GetData(rowIndex, colIndex);
			}
			else
				return null;
		}

		public override void SetValue(object a, object b)
		{
			throw new NotSupportedException();
		}
	}
}
