/*
 * Attribute holding a product code and identifier, repeatable on assemblies and classes; the
 * static reader returns the instances applied to the executing assembly.
 */
using System;
using System.Reflection;

namespace C1.Util.Licensing
{
	/// <summary>
	/// ProductInfo attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, Inherited = false, AllowMultiple=true)]
	internal class C1ProductInfoAttribute : Attribute
	{
		string _productCode;
		string _productGUID;

		public C1ProductInfoAttribute(string productCode, string productGUID)
		{
			_productCode = productCode;
			_productGUID = productGUID;
		}

		public string ProductCode
		{
			get
			{
				return _productCode;
			}
		}

		public string ProductGUID
		{
			get
			{
				return _productGUID;
			}
		}


		public static C1ProductInfoAttribute[] GetProductInfoAttributes()
		{
			// Inherited attributes are ignored; the as-cast gives null, not an exception, if the
			// returned array is not of this element type.
			return Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(C1ProductInfoAttribute), false) as C1ProductInfoAttribute[];
		}
	}
}
