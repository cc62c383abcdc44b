/*
 * Concrete product types that LicenseLocator can enable. Each returns a fixed ProductId, display
 * Name and ProductCode, and inherits the executing assembly's version from ProductBase. Products
 * are compared by ProductId, while the key filter and IsLicenseValid match on ProductCode, which
 * is split on commas so one product can answer to several keys. Each ProductId getter parses its
 * literal into a new Guid on every access.
 */
using System;

/// <summary>
/// Shares code S6 with WpfEditionJp, so a key of S6 enables both, while Equals still tells them
/// apart by ProductId.
/// </summary>
internal class WpfEdition : ProductBase
{
    public override Guid ProductId
    {
        // A new Guid is parsed from the literal on each read; keep every literal unique, because
        // Equals and GetHashCode rely on it.
        get { return new Guid("c02c28b7-1c24-4109-8eb3-f99c3905f3f1"); }
    }

    public override string Name
    {
        get { return "VelteNor WPF Edition"; }
    }

    public override string ProductCode
    {
        get { return "S6"; }
    }
}

internal class WinFormsEdition : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("da3d5d14-691f-4908-aa3c-fd3239734232"); }
    }

    public override string Name
    {
        get { return "VelteNor WinForms Edition"; }
    }
    public override string ProductCode
    {
        get { return "S8"; }
    }
}

/// <summary>
/// Answers to keys SE and SU. GetC1DesignLicenseData stops its scan on an InvalidLicense for this
/// exact type.
/// </summary>
internal class StudioEnterpriseEdition : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("331cf6cd-b73c-429f-ba79-fa2f85eebd68"); }
    }

    public override string Name
    {
        get { return "VelteNor Studio Enterprise"; }
    }

    public override string ProductCode
    {
        get { return "SE,SU"; }
    }
}

internal class XamarinIosEdition : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("c2e333e5-6dae-4aaf-8903-fa1dc779d32a"); }
    }

    public override string Name
    {
        get { return "VelteNor Xamarin.iOS Edition"; }
    }
    public override string ProductCode
    {
        get { return "XI"; }
    }
}

internal class XamarinAndroidEdition : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("18dbecd7-edc0-49d0-95d9-bdb9e5e4827f"); }
    }

    public override string Name
    {
        get { return "VelteNor Xamarin.Android Edition"; }
    }
    public override string ProductCode
    {
        get { return "XA"; }
    }
}

/// <summary>
/// Code XE is separate from XI and XA, so a key of XE does not enable the per-platform editions.
/// </summary>
internal class StudioForXamarinEdition : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("de2b5824-e24d-4e7f-86d1-a87c1729993c"); }
    }

    public override string Name
    {
        get { return "VelteNor Studio for Xamarin"; }
    }
    public override string ProductCode
    {
        get { return "XE"; }
    }
}

internal class BlazorEdition : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("6631ee67-fec7-45b0-a771-4ec75cd748e3"); }
    }

    public override string Name
    {
        get { return "VelteNor Blazor Edition"; }
    }
    public override string ProductCode
    {
        get { return "BZ"; }
    }
}

/// <summary>
/// Code AJ; the class name plays no part in matching, only this code does.
/// </summary>
internal class UwpEdition : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("9afa522c-ea0b-47fe-ae14-7d9225612767"); }
    }

    public override string Name
    {
        get { return "VelteNor UWP Edition"; }
    }
    public override string ProductCode
    {
        get { return "AJ"; }
    }
}

/// <summary>
/// Code AH; its JP counterpart declares the same code.
/// </summary>
internal class AspNetMvcEdition : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("839e1737-f256-46ea-b391-50da451c13a4"); }
    }

    public override string Name
    {
        get { return "VelteNor ASP.NET MVC Edition"; }
    }
    public override string ProductCode
    {
        get { return "AH"; }
    }
}

/// <summary>
/// Answers to either S9 or AW. Codes are split on commas only, so they must stay comma-separated
/// without spaces, or a key such as AW would no longer match.
/// </summary>
internal class AspNetWebFormsEdition : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("66129dc3-6206-4481-af49-00d38c22db2d"); }
    }

    public override string Name
    {
        get { return "VelteNor ASP.NET WebForms Edition"; }
    }

    public override string ProductCode
    {
        get { return "S9,AW"; }
    }
}

internal class WinUIEdition : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("2a3824b1-d97d-4084-9803-135f20af54e6"); }
    }

    public override string Name
    {
        get { return "VelteNor WinUI Edition"; }
    }

    public override string ProductCode
    {
        get { return "WU"; }
    }
}

/// <summary>
/// Code WM differs from WinUIEdition's WU, so each key enables only its own edition.
/// </summary>
internal class WinUIMauiEdition : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("3d3dac88-91bd-48be-be2d-c1e72c71a8ae"); }
    }

    public override string Name
    {
        get { return "VelteNor WinUI & MAUI Edition"; }
    }

    public override string ProductCode
    {
        get { return "WM"; }
    }
}

internal class DataServicesEdition : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("c5bb0312-acb6-46b4-9748-9c15cad46228"); }
    }

    public override string Name
    {
        get { return "VelteNor Data Services Edition"; }
    }
    public override string ProductCode
    {
        get { return "DS"; }
    }
}

/// <summary>
/// Code WD is separate from DataServicesEdition's DS and from WinFormsEdition's S8.
/// </summary>
internal class WinFormsDataServicesEdition : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("44f06ce6-f604-4c52-9e69-a00cf1af27fb"); }
    }

    public override string Name
    {
        get { return "VelteNor WinForms Data Services Edition"; }
    }

    public override string ProductCode
    {
        get { return "WD"; }
    }
}
