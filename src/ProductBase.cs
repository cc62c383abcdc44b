/*
 * Default product: it has an empty ProductId and Name, the executing assembly's version and no
 * ProductCode, and it builds a ProductCodes list from product-info attributes on first use.
 */
using System;
using System.Reflection;
using C1.Util.Licensing;

internal class ProductBase : Product
{
    internal string CachedProductCodes;

    public override Guid ProductId
    {
        // Every plain ProductBase shares Guid.Empty, so Product.Equals treats them all as equal.
        get { return Guid.Empty; }
    }

    public override string Name
    {
        get { return string.Empty; }
    }

    public override Version ProductVersion
    {
        get { return Assembly.GetExecutingAssembly().GetName().Version; }
    }

    public virtual string ProductCode
    {
        get { return null; }
    }

    internal string ProductCodes
    {
        get
        {
            // Attribute codes are joined with trailing commas, so S6 and S8 give S6,S8,; with no
            // attributes, ProductCode is used instead.
            if (CachedProductCodes == null)
            {
                foreach (C1ProductInfoAttribute attribute in C1ProductInfoAttribute.GetProductInfoAttributes())
                {
                    CachedProductCodes = CachedProductCodes + attribute.ProductCode + ",";
                }
                if (CachedProductCodes == null)
                {
                    CachedProductCodes = ProductCode;
                }
            }
            return CachedProductCodes;
        }
        set
        {
            CachedProductCodes = value;
        }
    }
}
