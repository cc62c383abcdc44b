using System;

/// <summary>
/// Products compare by ProductId alone, so editions with shared codes but different ids are never
/// equal.
/// </summary>
internal abstract class Product
{
    /// <summary>
    /// Gets the Id of the product.
    /// </summary>
    public abstract Guid ProductId { get; }

    /// <summary>
    /// Gets the Name of the product.
    /// </summary>
    public abstract string Name { get; }

    /// <summary>
    /// Gets the version of the product.
    /// </summary>
    public abstract Version ProductVersion { get; }

    public virtual bool RequiresNetwork
    {
        get { return false; }
    }

    /// <summary>
    /// Determines whether the specified object is a product with the same Id.
    /// </summary>
    /// <param name="obj">The product to compare with this instance.</param>
    /// <returns>True if the specified object is a product whose Id equals the Id of this instance; otherwise, false.</returns>
    public override bool Equals(object obj)
    {
        var product = obj as Product;
        // Any Product subclass with the same id is equal, even if its type differs.
        return product != null && ProductId == product.ProductId;
    }

    /// <summary>
    /// Returns the hash code value for this product instance.
    /// </summary>
    /// <returns>A hash code value.</returns>
    public override int GetHashCode()
    {
        return ProductId.GetHashCode();
    }
}
