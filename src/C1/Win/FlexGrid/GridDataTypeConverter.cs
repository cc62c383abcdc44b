/*
 * Converts between Type objects and short type names for design-time editing, offering the fixed
 * type list through the base converter. ConvertTo drops the namespace and ConvertFrom puts the
 * System prefix back, so a listed name such as DateTime maps back to its type.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;

namespace C1.Win.FlexGrid
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GridDataTypeConverter : TypeListConverter
	{
		/// <summary>
		/// Every type here is in the System namespace, which the prefix added by ConvertFrom relies
		/// on.
		/// </summary>
		static System.Type[] types = 
		                  	{
                                typeof(object), 	
                                typeof(string),
		                  		typeof(DateTime),					
								typeof(decimal),
								typeof(int),
								typeof(double),
								typeof(bool),
								typeof(byte),
								typeof(char),								
								typeof(short),
								typeof(long),
								typeof(float),
								typeof(ushort),
								typeof(uint),
								typeof(ulong)
		                  	};

		public GridDataTypeConverter() : base(types) { }

		public override bool CanConvertTo(ITypeDescriptorContext ctx, Type type)
		{			
			if (type == typeof(string)) return true;
			return base.CanConvertTo(ctx, type);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext ctx, Type type)
		{
			if (type == typeof(string)) return true;
			return base.CanConvertFrom(ctx, type);
		}

		public override object ConvertTo(ITypeDescriptorContext ctx, CultureInfo ci, object obj, Type type)
		{
			if (type == typeof(string))
			{
				// A null value is shown as the object type, so it displays as Object.
				if (obj == null) obj = typeof(object);
				string result = obj.ToString();
				// Everything up to the first dot is cut: System.DateTime becomes DateTime.
				int i = result.IndexOf('.');
				if (i > -1) result = result.Substring(i + 1);
				return result;
			}
			return base.ConvertTo(ctx, ci, obj, type);
		}

		public override object ConvertFrom(ITypeDescriptorContext ctx, CultureInfo ci, object obj)
		{
			if (obj is string)
			{
				string s = (string)obj;
				// Int32 becomes System.Int32; a name already holding a dot is passed as is, and
				// Type.GetType returns null for a name it cannot find.
				if (s.IndexOf('.') < 0) s = "System." + s;				
				return System.Type.GetType(s);
			}
			return base.ConvertFrom(ctx, ci, obj);
		}
	}
}
