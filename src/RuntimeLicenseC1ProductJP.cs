/*
 * Counterpart product types that reuse the product codes of the classes in
 * RuntimeLicenseC1Product.cs but have their own ProductIds and names. A key therefore enables a JP
 * type and its counterpart together, and only a ProductId comparison, as in FindRunTimeLicenseFor,
 * separates them. The JP types are plain ProductBase subclasses, not subclasses of their
 * counterparts, so type tests on a counterpart never match them.
 */
using System;

/// <summary>
/// Listed in DefaultC1ProductTypes after the non-JP editions, so when they share a key the non-JP
/// license is examined first.
/// </summary>
internal class WpfEditionJp : ProductBase
{
    public override Guid ProductId
    {
        // Guid parsing ignores letter case, so upper-case literals here and lower-case ones
        // elsewhere give equal values.
        get { return new Guid("4327EAF8-AA02-40A6-B9F6-3D007C039055"); }
    }

    public override string Name
    {
        get { return "VelteNor WPF Edition JP"; }
    }

    public override string ProductCode
    {
        get { return "S6"; }
    }
}

internal class WinFormsEditionJp : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("1E2DD705-CD7C-42CE-8098-C4717DF794B1"); }
    }

    public override string Name
    {
        get { return "VelteNor WinForms Edition JP"; }
    }
    public override string ProductCode
    {
        get { return "S8"; }
    }
}

/// <summary>
/// Declares SE,SU like StudioEnterpriseEdition but is not that type, so the InvalidLicense stop in
/// GetC1DesignLicenseData does not apply to it.
/// </summary>
internal class StudioEnterpriseEditionJp : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("154B86E3-6B5B-4B2E-ACDC-91D24D249879"); }
    }

    public override string Name
    {
        get { return "VelteNor Studio Enterprise JP"; }
    }

    public override string ProductCode
    {
        get { return "SE,SU"; }
    }
}

internal class XamarinIosEditionJp : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("C617BC79-C041-4111-B472-AD2C5A5AD5F2"); }
    }

    public override string Name
    {
        get { return "VelteNor Xamarin.iOS Edition JP"; }
    }
    public override string ProductCode
    {
        get { return "XI"; }
    }
}

internal class XamarinAndroidEditionJp : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("326784EA-3999-4598-9A3A-BD36CA1142FE"); }
    }

    public override string Name
    {
        get { return "VelteNor Xamarin.Android Edition JP"; }
    }
    public override string ProductCode
    {
        get { return "XA"; }
    }
}

/// <summary>
/// Named without the Edition suffix; it is listed in DefaultC1ProductTypes under this name and
/// matched by code XE.
/// </summary>
internal class StudioForXamarinJp : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("EB58417C-27BB-4F62-ACFA-4D36582D2D0C"); }
    }

    public override string Name
    {
        get { return "VelteNor Studio for Xamarin JP"; }
    }
    public override string ProductCode
    {
        get { return "XE"; }
    }
}

internal class BlazorEditionJp : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("24D9C311-5D6C-4BA1-81E7-7F86B9495596"); }
    }

    public override string Name
    {
        get { return "VelteNor Blazor Edition JP"; }
    }

    public override string ProductCode
    {
        get { return "BZ"; }
    }
}

/// <summary>
/// Code AJ, shared with UwpEdition.
/// </summary>
internal class UwpEditionJp : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("EAAD5427-BBD9-4D82-801F-6F37FB4AF9FE"); }
    }

    public override string Name
    {
        get { return "VelteNor UWP Edition JP"; }
    }

    public override string ProductCode
    {
        get { return "AJ"; }
    }
}

internal class AspNetMvcEditionJp : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("B78FAC6C-CC85-4A78-A08F-FF3556EDFA97"); }
    }

    public override string Name
    {
        get { return "VelteNor ASP.NET MVC Edition JP"; }
    }

    public override string ProductCode
    {
        get { return "AH"; }
    }
}

/// <summary>
/// Answers to S9 or AW, the same pair as AspNetWebFormsEdition.
/// </summary>
internal class AspNetWebFormsEditionJp : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("b874b8f2-1dae-4095-9c10-a4494c370216"); }
    }

    public override string Name
    {
        get { return "VelteNor ASP.NET Web Forms Edition JP"; }
    }

    public override string ProductCode
    {
        get { return "S9,AW"; }
    }
}

internal class WinUIEditionJp : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("7f8926f2-7304-4284-8fe2-b0c0874bdd6b"); }
    }

    public override string Name
    {
        get { return "VelteNor WinUI Edition JP"; }
    }

    public override string ProductCode
    {
        get { return "WU"; }
    }
}

/// <summary>
/// Code DS. It is the last JP type in DefaultC1ProductTypes before the two enterprise editions, so
/// it is examined near the end of each scan.
/// </summary>
internal class DataServicesEditionJp : ProductBase
{
    public override Guid ProductId
    {
        get { return new Guid("a6ccfcc4-6dc5-4584-b5ee-51e5b7a76bb3"); }
    }

    public override string Name
    {
        get { return "VelteNor Data Services Edition JP"; }
    }
    public override string ProductCode
    {
        get { return "DS"; }
    }
}
