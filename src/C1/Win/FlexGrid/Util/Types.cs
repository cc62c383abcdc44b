namespace C1.Win.FlexGrid.Util
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Reflection;

	/// <summary>
	/// Static helpers the grid uses to convert, compare and serialize cell values and to read and
	/// write quoted style strings.
	/// </summary>
	internal class Types
	{
		internal const string QUOTE = "\"";
		internal const string QUOTEQUOTE = "\"\"";
		private static readonly decimal _dec100 = 100;

		// Summary:
		//     Indicates whether a string contains a number according to the current culture.
		//
		// Parameters:
		//   s:
		//     string to check.
		//
		// Returns:
		//     true if the string contains a valid number, false if it does not.
		internal static bool IsNumeric(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return false;
			}
			System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
			// A trailing percent sign is dropped so that "12.5%" is judged by its number alone;
			// only one trailing sign is removed.
			if (s.EndsWith("%"))
			{
				s = s.Substring(0, s.Length - 1);
			}
			string currencySymbol = ci.NumberFormat.CurrencySymbol;
			if (!string.IsNullOrEmpty(currencySymbol))
			{
				// Currency symbols are removed from anywhere in the text, so "$1,234" passes once
				// the current culture's symbol is "$".
				s = s.Replace(currencySymbol, string.Empty);
			}
			double d;
			// NumberStyles.Number allows thousands separators and a decimal point but not
			// exponents, so this is the stricter first check.
			if (double.TryParse(s, System.Globalization.NumberStyles.Number, ci, out d))
			{
				return true;
			}
			// try again to take "E" notation into account, but then non-numeric characters can pass!
			if (double.TryParse(s, System.Globalization.NumberStyles.Any, ci, out d))
			{
				return true;
			}
			return false;
		}

		// Summary:
		//     Checks whether a data type is numeric.
		//
		// Parameters:
		//   type:
		//     The type to verify.
		//
		// Returns:
		//     true if the type is numeric, false otherwise.
		internal static bool IsNumeric(Type type)
		{
			if (IsNullable(type))
			{
				type = type.GetGenericArguments()[0];
			}
			return type == typeof(double) || type == typeof(float) || type == typeof(int) || type == typeof(uint) || type == typeof(long) || type == typeof(ulong) || type == typeof(short) || type == typeof(ushort) || type == typeof(sbyte) || type == typeof(byte) || type == typeof(decimal);
		}

		internal static bool IsNullable(Type type)
		{
			return type != null && type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Nullable<>));
		}

		// Summary:
		//     Gets a double value from its string representation. Handles percentages.
		//
		//     The string should already be validated by IsNumeric.
		//
		// Parameters:
		//   s:
		//     String value to convert to double.
		//
		// Returns:
		//     Converted double value.
		internal static double ParseDouble(string s)
		{
			// Expects text that IsNumeric has already accepted; input it rejects throws
			// InvalidCastException, and a null string throws before any parsing.
			bool isPercent = s.EndsWith("%");
			if (isPercent)
			{
				s = s.Substring(0, s.Length - 1);
			}
			System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
			string currencySymbol = ci.NumberFormat.CurrencySymbol;
			if (!string.IsNullOrEmpty(currencySymbol))
			{
				s = s.Replace(currencySymbol, string.Empty);
			}
			double d;
			if (!double.TryParse(s, System.Globalization.NumberStyles.Number, ci, out d) && !double.TryParse(s, System.Globalization.NumberStyles.Any, ci, out d))
			{
				throw new InvalidCastException("Not a number.");
			}
			if (isPercent)
			{
				// A percent is scaled to a fraction, so "50%" becomes 0.5.
				d /= 100;
			}
			return d;
		}

		/// <summary>
		/// Decimal counterpart of ParseDouble, which keeps the precision needed for decimal and
		/// 64-bit integer targets. When throwInvalidCastException is false, failure sets parsed to
		/// false and returns zero.
		/// </summary>
		internal static decimal ParseDecimal(string s, out bool parsed, bool throwInvalidCastException = true)
		{
			bool isPercent = s.EndsWith("%");
			if (isPercent)
			{
				s = s.Substring(0, s.Length - 1);
			}
			var currencySymbol = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol;
			if (!string.IsNullOrEmpty(currencySymbol))
			{
				s = s.Replace(currencySymbol, string.Empty);
			}
			parsed = true;
			decimal d;
			if (!decimal.TryParse(s, System.Globalization.NumberStyles.Number,
				System.Globalization.CultureInfo.CurrentCulture, out d)
				&& !decimal.TryParse(s, System.Globalization.NumberStyles.Any, null, out d))
			{
				if (throwInvalidCastException)
				{
					throw new InvalidCastException("Not a number.");
				}
				parsed = false;
			}
			if (isPercent)
			{
				// Divides by a decimal 100 so the scaling stays exact, e.g. "12.5%" becomes
				// 0.125m.
				d /= _dec100;
			}
			return d;
		}

		// Summary:
		//     Method for sorting/comparing values
		//
		//     Handles basic comparison and defines null or invalid comparisons to be
		//     lower than valid comparisons.
		//
		// Parameters:
		//   o1:
		//     Object to compare.
		//
		//   o2:
		//     Object to compare.
		//
		// Returns:
		//     An integer value indiciating >, <, or == similar to strcmp().
		internal static int Compare(object o1, object o2)
		{
			// DBNull is folded into null, so database nulls sort together with ordinary nulls at
			// the low end.
			if (o1 == DBNull.Value)
			{
				o1 = null;
			}
			if (o2 == DBNull.Value)
			{
				o2 = null;
			}
			// nulls are always less than anything (for sorting)
			if (o1 == null && o2 != null)
			{
				return -1;
			}
			if (o1 != null && o2 == null)
			{
				return +1;
			}
			if (o1 == null && o2 == null)
			{
				return 0;
			}

			// Equal values return 0 before any type checks, so equal objects of a type that is not
			// IComparable still count as equal.
			if (o1.Equals(o2))
			{
				return 0;
			}

			try
			{
				// compare strings using ordinal comparison
				if (o1 is string && o2 is string)
				{
					return string.Compare(o1.ToString(), o2.ToString(), StringComparison.Ordinal);
				}

				// The raw CompareTo result is clamped to -1, 0 or +1; an exception thrown by
				// CompareTo, such as for mixed types, is swallowed and falls through to -2.
				if (o1 is IComparable)
				{
					int compare = ((IComparable)o1).CompareTo(o2);
					return compare < 0 ? -1 : compare > 0 ? +1 : 0;
				}
			}
			catch
			{ }

			// incomparable objects get a compare value of -2
			return -2;
		}

		// Summary:
		//     Converts a value to the target data type.
		//
		// Parameters:
		//   value:
		//     Value to convert.
		//
		//   targetType:
		//     Target data type.
		//
		// Returns:
		//     The converted value.
		//
		//System.InvalidCastException:
		//     The type passed can't be cast to the target type.
		internal static object Coerce(object value, Type targetType, bool throwInvalidCastException = true)
		{
			// DBNull maps to null for strings
			if (value == DBNull.Value)
			{
				// DBNull becomes null only for string targets; for any other target CheckNull
				// below returns the DBNull unchanged.
				if (targetType == typeof(string))
				{
					return null;
				}
			}
			// check null
			if (CheckNull(value, targetType))
			{
				return value;
			}
			if (IsNullable(targetType))
			{
				if (value == null)
				{
					return value;
				}
				targetType = targetType.GetGenericArguments()[0];
			}

			// check whether it's the sam type already
			Type sourceType = value.GetType();
			// Subclass instances are returned as they are and are not converted to the base type.
			if (sourceType == targetType || sourceType.IsSubclassOf(targetType))
			{
				return value;
			}

			// special case for strings
			var sval = value as string;
			if (sval != null)
			{
				// special case: if the string is empty, it is null for 
				// numeric data types
				if (sval.Length == 0)
				{
					// Empty text maps to null only for numeric targets; for other targets it goes
					// on to the converters below.
					if (IsNumeric(targetType))
					{
						return null;
					}
				}
				else
				{
					// special case: numeric strings:
					// convert string to double before trying to convert to target
					// type, to handle currency symbols and such that would
					// make it impossible to convert raw strings directly
					if (IsNumeric(sval))
					{
						if (IsNumeric(targetType))
						{
							// Decimal, long and ulong go through decimal parsing, because a double
							// cannot hold every 64-bit integer exactly.
							if (targetType == typeof(decimal) 
								|| targetType == typeof(long) || targetType == typeof(ulong))
							{
								bool parsed; 
								value = ParseDecimal(sval, out parsed, throwInvalidCastException);
								if (!parsed)
								{
									// This point is reached only when throwInvalidCastException is
									// false and the parse failed.
									return null;
								}
							}
							else
							{
								value = ParseDouble(sval);
							}
						}
						else
						{
							// numeric string converted to bool
							if (targetType == typeof(bool))
							{
								// Any nonzero numeric text converts to true, e.g. "0.5" gives true
								// and "0" gives false.
								value = ParseDouble(sval) != 0;
							}                            
						}
					}
				}
			}

			// use convertible interface (fastest)
			if (value is IConvertible)
			{
				try
				{
					// A failed conversion here is not an error, because the TypeConverter steps
					// below still get a try.
					return Convert.ChangeType(value, targetType, System.Globalization.CultureInfo.CurrentCulture);
				}
				catch
				{ /* try regular type conversion below... */ }
			}

			TypeConverter tcFrom = TypeDescriptor.GetConverter(sourceType);
			if (tcFrom.CanConvertTo(targetType) && tcFrom.IsValid(value))
			{
				try
				{
					return tcFrom.ConvertTo(value, targetType);
				}
				catch
				{ /* try regular type conversion below... */ }
			}

			TypeConverter tcTo = TypeDescriptor.GetConverter(targetType);
			if (tcTo.CanConvertFrom(sourceType))
			{
				try
				{
					return tcTo.ConvertFrom(value);
				}
				catch
				{ /* try regular type conversion below... */ }
			}


			// some objects here convert to ""
			// let's see if it is a number after all
			sval = value.ToString();
			if (IsNumeric(sval))
			{
				try
				{
					double d = ParseDouble(sval);
					return targetType == typeof(bool) ? d != 0.0 : Convert.ChangeType(ParseDouble(sval), targetType);
				}
				catch { }
			}

			return null;
		}

		internal static object Coerce(object value, System.ComponentModel.PropertyDescriptor pd)
		{
			return Coerce(value, null, pd);
		}
		/// <summary>
		/// Coerces a value to a property's type. Numeric properties get the string-aware path
		/// first, then the property's own converter, and the plain type coercion is used last.
		/// </summary>
		internal static object Coerce(object value, object instance, System.ComponentModel.PropertyDescriptor pd)
		{
			// check null
			if (CheckNull(value, pd.PropertyType))
			{
				return value;
			}

			// check whether it's the sam type already
			Type sourceType = value.GetType();
			if (sourceType == pd.PropertyType || sourceType.IsSubclassOf(pd.PropertyType))
			{
				return value;
			}

			// special case for numbers
			if (IsNumeric(pd.PropertyType))
			{
				try
				{
					object rv = Coerce(value, pd.PropertyType, true);
					if (rv != null)
					{
						return rv;
					}
				}
				catch { }
			}

			// try converter
			try
			{
				// The instance is passed as a descriptor context only when it implements
				// ITypeDescriptorContext; otherwise null is passed.
				return pd.Converter.ConvertFrom(instance as System.ComponentModel.ITypeDescriptorContext,
					System.Globalization.CultureInfo.CurrentCulture, value);
			}
			catch {}

			// last resort
			return Coerce(value, pd.PropertyType, true);
		}

		// check whether the given type should be treated as null
		// we need to do this in several places now
		static bool CheckNull(object value, Type type)
		{
			// A null type or an object type also counts as "null", so values bound for untyped
			// targets pass through unconverted.
			return value == null || value == DBNull.Value || type == null || type == typeof(object);
		}

		// Summary:
		//     Converts a value to a double-precision floating point number, returns NaN
		//     if the conversion's not possible.
		//
		// Parameters:
		//   data:
		//     The value to convert.
		//
		// Returns:
		//     A floating point double-precision value or double.NaN if the value can't
		//     be converted.
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
		internal static double CoerceDouble(object data)
		{
			if (data == null || data == DBNull.Value)
			{
				return double.NaN;
			}
			// Non-numeric strings yield NaN instead of throwing, so callers can test for NaN with
			// no exception handling.
			if (data is string)
			{
				string val = (string)data;
				if (!Types.IsNumeric(val))
				{
					return double.NaN;
				}
				return Types.ParseDouble(val);
			}
			try
			{
				switch (Type.GetTypeCode(data.GetType()))
				{
					case System.TypeCode.Byte:
						return (byte)data;
					case System.TypeCode.Decimal:
						return (double)(decimal)data;
					case System.TypeCode.Double:
						return (double)data;
					case System.TypeCode.Int16:
						return (short)data;
					case System.TypeCode.Int32:
						return (int)data;
					case System.TypeCode.Int64:
						return (long)data;
					case System.TypeCode.SByte:
						return (sbyte)data;
					case System.TypeCode.Single:
						return (float)data;
					case System.TypeCode.UInt16:
						return (ushort)data;
					case System.TypeCode.UInt32:
						return (uint)data;
					case System.TypeCode.UInt64:
						return (ulong)data;
					// Dates are treated as not numeric, even though they could be converted.
					case System.TypeCode.DateTime:
						return double.NaN;
				}
				var provider = data as IConvertible;
				if (provider != null)
				{
					// Other IConvertible values use the invariant culture, unlike string input,
					// which follows the current culture.
					return provider.ToDouble(System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			catch
			{ }
			return double.NaN;
		}

		//------------------------------------------------------------------------------

		// Summary:
		//     Converts a string to to the given data type (generally faster than TypeConverters).
		//
		// Parameters:
		//   data:
		//     String to convert to the given data type.
		//
		//   type:
		//     Target data type.
		//
		// Returns:
		//     Converted data.
		internal static object FromString(string data, Type type)
		{
			try
			{
				// special case: Type converter doesn't convert types
				if (type == typeof(Type))
				{
					// map type name from any loaded assembly
					object t = Type.GetType(data);
					if (t == null)
					{
						Assembly asm = Assembly.GetEntryAssembly();
						if (asm != null)
						{
							t = asm.GetType(data);
						}
					}
					if (t == null)
					{
						foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
						{
							t = a.GetType(data);
							if (t != null)
							{
								break;
							}
						}
					}
					return t;
				}

				// special case: Type converter doesn't convert images
				if (type == typeof(System.Drawing.Image))
				{
					return C1.Win.Util.BinarySerializer.ImageFromBase64String(data);
				}

				// The invariant culture is used so the stored text reads back the same under any
				// locale.
				return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(data);
			}
			catch
			{ }
			return null;
		}

		//------------------------------------------------------------------------------

		// Summary:
		//     Converts a value to a string.
		//
		// Parameters:
		//   data:
		//     Value to convert.
		//
		// Returns:
		//     Converted string.
		internal static string ToString(object data)
		{
			// special: Type converter doesn't handle images
			if (data is System.Drawing.Image)
			{
				// Images are stored as base64 text, which matches FromString.
				return C1.Win.Util.BinarySerializer.ImageToBase64String((System.Drawing.Image)data);
			}

			// try conversion
			TypeConverter tc = TypeDescriptor.GetConverter(data.GetType());
			try
			{
				return tc.ConvertToInvariantString(data);
			}
			catch
			{ }
			return null;
		}

		//------------------------------------------------------------------------------
		// Summary:
		//     cell escaping
		//
		//  This method converts a combination double quotes and tabs 
		//  to a compatible value appropriate for the viewgrid [Format] CSS
		//  --behaves like a CSV format with tab delimiters instead of commas
		//
		//
		// Parameters:
		//   data:
		//     Value to convert.
		//
		// Returns:
		//     Escaped string.
		internal static string EncodeCSSValue(string value)
		{
			//replace tabs, this property is delimited by tabs
			value = value.Replace('\t', ' ');
			//remove quotes, they will be added back
			if (value.Length > 1 && value.StartsWith(QUOTE) && value.EndsWith(QUOTE))
			{
				value = value.Substring(1, value.Length - 2);
			}
			value = QUOTE + value.Replace(QUOTE, QUOTEQUOTE) + QUOTE;
			return value;
		}
		/// <summary>
		/// Returns the value of propName from text like a:1;b:"x;y"; or null when the name is
		/// missing or its value lacks a closing semicolon. A match counts only at the start of the
		/// text or right after a semicolon, so a key that ends in propName is not taken.
		/// </summary>
		internal static string GetCSSValue(string str, string propName)
		{
			int i = IndexOfUnquoted(str, propName + ":");

			while (i > 0 && str[i - 1] != ';')
			{
				i = IndexOfUnquoted(str, propName + ":", i + 1);
			}

			if (i < 0 || (i > 0 && str[i - 1] != ';'))
			{
				return null;
			}

			i += propName.Length;

			int i2 = IndexOfUnquoted(str, ";", i);
			if (i2 < 0)
			{
				return null;
			}

			// Skips the colon: i points at the last character of the name, so i + 1 is the colon
			// and the value starts after it.
			str = str.Substring(i + 1, i2 - i - 1);

			if (str.Length > 1 && str.StartsWith(QUOTE) && str.EndsWith(QUOTE))
			{
				str = str.Substring(1, str.Length - 2);
				str = str.Replace(QUOTEQUOTE, QUOTE);
			}
			return str;
		}
		internal static int IndexOfUnquoted(string str, string strFind)
		{
			return IndexOfUnquoted(str, strFind, 0);
		}

		/// <summary>
		/// A match counts as quoted when an odd number of quote characters come before it; the scan
		/// starts at index 0 whatever start is.
		/// </summary>
		internal static int IndexOfUnquoted(string str, string strFind, int start)
		{
			int i = str.IndexOf(strFind, start);

			while (i > -1)
			{
				// ignore quoted strings
				bool inQuote = false;
				for (int j = 0; j < i; j++)
				{
					if (str[j] == QUOTE[0])
					{
						inQuote = !inQuote;
					}
				}
				if (!inQuote)
				{
					break;
				}

				i = str.IndexOf(strFind, i + 1);
			}

			return i;
		}
		/// <summary>
		/// Copies each readable source property to the writable destination property of the same
		/// name. Types must be compatible, or SetValue throws.
		/// </summary>
		internal static void CopyObjectProperties<T1, T2>(T1 sourceObject,T2 destinationObject)
		{

			var oSourceObjectPropertyInfo = typeof(T1).GetProperties().Where(x => x.CanRead).ToList();
			var oDestinationObjectPropertyInfo = typeof(T2).GetProperties().Where(x => x.CanWrite).ToList();

			oSourceObjectPropertyInfo.ForEach(sourceProperty =>
				{
					if (oDestinationObjectPropertyInfo.Any(x => x.Name == sourceProperty.Name))
					{
						var pi = oDestinationObjectPropertyInfo.First(x => x.Name == sourceProperty.Name);
						if (pi.CanWrite)
						{
							pi.SetValue
								(destinationObject, sourceProperty.GetValue(sourceObject, null), null);
						}
					}
				});
		}
	}
}
