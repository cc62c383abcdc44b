/*
 * Resolves which license object applies to the running assembly and turns it into a
 * System.ComponentModel license. LicenseLocator takes the keys set through ProductKeys and
 * reflects over the product types in the executing assembly plus a fixed default list. It keeps
 * the types whose product code matches a key and reads each one's static DesignTimeLicense or
 * RunTimeLicense property from ProductLicenses<T>. Valid licenses are preferred; an activated but
 * rejected or expired one is kept as an ExpiredLicense. When nothing is found, the general
 * searches return null and the per-product search returns a NoLicense2.
 * ComponentLicenseProvider<T> resolves an ILicense<T>, throws LicenseException when none exists,
 * and fires a one-time notification for non-activated states; it can also end the process.
 * ProductKeys must be assigned before any lookup, because both the type filter and the validity
 * check split it.
 */
using GrapeCity.Common;
using GrapeCity.Common.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Globalization;

#region license type
/// <summary>
/// Wraps another license and forwards its data, but forces the ProductExpired state, a fixed
/// expired message, CanActivate false and IsRevoked false. LicenseLocator uses it for licenses that
/// report ProductActivated but failed the product-code or version check.
/// </summary>
internal sealed class ExpiredLicense<T> : ILicense<T>
    where T : Product, new()
{
    private ILicense<T> _licenseData;

    /// <summary>
    /// licenseData must not be null, because every forwarding member dereferences it.
    /// </summary>
    public ExpiredLicense(ILicense<T> licenseData)
    {
        _licenseData = licenseData;
    }

    public T Product
    {
        get
        {
            return _licenseData.Product;
        }
    }

    /// <summary>
    /// Gets license activation state.
    /// </summary>
    public ActivationState State
    {
        get
        {
            return ActivationState.ProductExpired;
        }
    }

    /// <summary>
    /// Gets the output message string.
    /// </summary>
    public string StatusMessage
    {
        get
        {
            return "Product License, Expired";
        }
    }

    public bool CanActivate
    {
        get
        {
            return false;
        }
    }

    public string LicenseCode
    {
        get
        {
            return _licenseData.LicenseCode;
        }
    }

    public string OwnerName
    {
        get
        {
            return _licenseData.OwnerName;
        }
    }

    public string OwnerEmail
    {
        get
        {
            return _licenseData.OwnerEmail;
        }
    }

    public string SerialNumber
    {
        get
        {
            return _licenseData.SerialNumber;
        }
    }

    public string LicenseNote
    {
        get
        {
            return _licenseData.LicenseNote;
        }
    }

    public bool ShowNotice
    {
        get
        {
            return _licenseData.ShowNotice;
        }
    }

    /// <summary>
    /// Writes go through to the wrapped license, so acceptance recorded here is also visible on the
    /// original object.
    /// </summary>
    public bool IsAccepted
    {
        get
        {
            return _licenseData.IsAccepted;
        }
        set
        {
            _licenseData.IsAccepted = value;
        }
    }

    public bool IsRevoked
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Gets the base date when the trial period starts.
    /// </summary>
    public DateTime BaseDate
    {
        get
        {
            return _licenseData.BaseDate;
        }
    }

    /// <summary>
    /// Forwards the wrapped count unchanged, even though State reports expiry.
    /// </summary>
    public int GetRemainingDays()
    {
        return _licenseData.GetRemainingDays();
    }

    public void GetStatus(out ActivationState state, out string message)
    {
        // The wrapped GetStatus still runs, so any work it does still happens, but both of its
        // outputs are then replaced with this wrapper's state and message.
        _licenseData.GetStatus(out state, out message);
        state = this.State;
        message = this.StatusMessage;
    }
}

/// <summary>
/// Placeholder license for a product with no license found. Its state is NoLicense, every text
/// field is null, IsAccepted is always true with writes ignored, BaseDate is DateTime.MinValue and
/// zero days remain. FindRunTimeLicenseFor returns one when no candidate matched.
/// </summary>
internal sealed class NoLicense2<T> : ILicense<T>
    where T : Product, new()
{
    private T _product;
    private bool _isValid;

    public NoLicense2(T product, bool isValid = false)
    {
        _product = product;
        _isValid = isValid;
    }

    public T Product
    {
        get
        {
            return _product;
        }
    }

    /// <summary>
    /// Gets license activation state.
    /// </summary>
    public ActivationState State
    {
        get
        {
            return ActivationState.NoLicense;
        }
    }

    /// <summary>
    /// Gets the output message string.
    /// </summary>
    public string StatusMessage
    {
        get
        {
            return "No License";
        }
    }

    public bool CanActivate
    {
        get
        {
            return false;
        }
    }

    public string LicenseCode
    {
        get
        {
            return null;
        }
    }

    public string OwnerName
    {
        get
        {
            return null;
        }
    }

    public string OwnerEmail
    {
        get
        {
            return null;
        }
    }

    public string SerialNumber
    {
        get
        {
            return null;
        }
    }

    public string LicenseNote
    {
        get
        {
            return null;
        }
    }

    public bool ShowNotice
    {
        get
        {
            return false;
        }
    }

    public bool IsAccepted
    {
        get
        {
            return true;
        }
        // The value is discarded, so callers cannot mark this license unaccepted.
        set
        {
        }
    }

    public bool IsRevoked
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Gets the base date when the trial period starts.
    /// </summary>
    public DateTime BaseDate
    {
        get
        {
            return DateTime.MinValue;
        }
    }

    public int GetRemainingDays()
    {
        return 0;
    }

    public void GetStatus(out ActivationState state, out string message)
    {
        state = this.State;
        message = this.StatusMessage;
    }
}

/// <summary>
/// Fixed trial license: it reports TrialActivated with a hard-coded 30 remaining days and a
/// matching message, independent of BaseDate, which is DateTime.MinValue. Because LicenseCode is
/// null, IsLicenseValid returns false for it at the empty-key check even though CanActivate is
/// true.
/// </summary>
internal sealed class TrialLicense<T> : ILicense<T>
where T : Product, new()
{
    private T _product;

    public TrialLicense(T product)
    {
        _product = product;
    }

    public T Product
    {
        get
        {
            return _product;
        }
    }

    /// <summary>
    /// Gets license activation state.
    /// </summary>
    public ActivationState State
    {
        get
        {
            return ActivationState.TrialActivated;
        }
    }

    /// <summary>
    /// Gets the output message string.
    /// </summary>
    public string StatusMessage
    {
        get
        {
            return "Trial License, Activated (30 days left)";
        }
    }

    public bool CanActivate
    {
        get
        {
            return true;
        }
    }

    public string LicenseCode
    {
        get
        {
            return null;
        }
    }

    public string OwnerName
    {
        get
        {
            return null;
        }
    }

    public string OwnerEmail
    {
        get
        {
            return null;
        }
    }

    public string SerialNumber
    {
        get
        {
            return null;
        }
    }

    public string LicenseNote
    {
        get
        {
            return null;
        }
    }

    public bool ShowNotice
    {
        get
        {
            return false;
        }
    }

    public bool IsAccepted
    {
        get
        {
            return true;
        }
        set
        {
        }
    }

    public bool IsRevoked
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Gets the base date when the trial period starts.
    /// </summary>
    public DateTime BaseDate
    {
        get
        {
            return DateTime.MinValue;
        }
    }

    /// <summary>
    /// Always 30, matching the text in StatusMessage; changing one without the other makes them
    /// disagree.
    /// </summary>
    public int GetRemainingDays()
    {
        return 30;
    }

    public void GetStatus(out ActivationState state, out string message)
    {
        state = this.State;
        message = this.StatusMessage;
    }
}
#endregion

/// <summary>
/// Static lookup of design-time and runtime licenses for the product types enabled by ProductKeys.
/// It builds a process-wide cache of the enabled types on the first lookup.
/// </summary>
internal static class LicenseLocator
{
    /// <summary>
    /// Holds product keys separated by commas or semicolons; IsLicenseValid and the first type scan
    /// read it. Changing it after that scan does not rebuild the cached type list.
    /// </summary>
    private static string _designTimeLicense;

    internal static string ProductKeys
    {
        get { return _designTimeLicense; }
        set { _designTimeLicense = value; }
    }

    #region license generating
    /// <summary>
    /// Accepts a license only if its state is ProductActivated or TrialActivated, its LicenseCode
    /// is non-empty, and one of the keys matches its product code. The state is returned through
    /// the out parameter in every case, so callers can rank rejected licenses.
    /// </summary>
    private static bool IsLicenseValid(ILicense<ProductBase> licenseData, out ActivationState state)
    {
        bool isValid = false;
        state = licenseData.State;
        string licenseKey = licenseData.LicenseCode;
        if (state == ActivationState.ProductActivated || state == ActivationState.TrialActivated)
        {
            // An empty LicenseCode leaves isValid false. Otherwise ProductKeys is upper-cased and
            // split on both separators, while the product code is split on commas only, and a
            // match on any pair is enough; for keys s8;wu and code S8, the keys become S8 and WU
            // and S8 matches.
            if (!string.IsNullOrEmpty(licenseKey))
            {
                // check product code
                if (!ProductKeys.ToUpperInvariant().Split(",;".ToCharArray()).Any(p => licenseData.Product.ProductCode.Split(',').Contains(p)))
                    return false;

                // Activatable licenses, and any code that contains Trial in any letter case, pass
                // without the version check below.
                if (licenseData.CanActivate || licenseKey.IndexOf("Trial", StringComparison.OrdinalIgnoreCase) > -1)
                {
                    isValid = true;
                }
                else if (licenseKey.StartsWith("v", StringComparison.OrdinalIgnoreCase))
                {
                    int year = 0;
                    int month = 0;
                    // A code starting with v is read by position: the four characters after the v
                    // as year and the single character at index 6 as month, with index 5 not read,
                    // so the code needs at least seven characters. For v2023-3, year 2023 and
                    // month 3 give a limit of (2023 + 1) * 10 + 3 = 20243, so a
                    // ProductVersion.Build of 20241 passes.
                    if (int.TryParse(licenseKey.Substring(1, 4), out year) && int.TryParse(licenseKey.Substring(6, 1), out month))
                    {
                        // If either parse fails, the license stays invalid; otherwise it passes
                        // only when the build number is at most the limit.
                        isValid = licenseData.Product.ProductVersion.Build <= (year + 1) * 10 + month;
                    }
                }
            }
        }
        return isValid;
    }

    internal static void Initialize(string url = null)
    {
    }

    internal static ILicense<ProductBase> CreateNoLicense(ProductBase product, bool isValid)
    {
        // isValid is passed straight through to the NoLicense2 constructor.
        return new NoLicense2<ProductBase>(product, isValid);
    }

    internal static ILicense<ProductBase> CreateTrialLicense(ProductBase product)
    {
        return new TrialLicense<ProductBase>(product);
    }

    /// <summary>
    /// Product types always offered to the key filter, in this order. They are appended after any
    /// other ProductBase subclasses found in the assembly, so those are examined first in the
    /// first-match search of GetC1DesignLicenseData.
    /// </summary>
    private static Type[] DefaultC1ProductTypes =
     new Type[]
     { 
        typeof(WpfEdition),
        typeof(WinFormsEdition),
        typeof(StudioForXamarinEdition),
        typeof(XamarinIosEdition),
        typeof(XamarinAndroidEdition),
        typeof(UwpEdition),
        typeof(BlazorEdition),
        typeof(AspNetMvcEdition),
        typeof(AspNetWebFormsEdition),
        typeof(WinUIEdition),
        typeof(WinUIMauiEdition),
        typeof(DataServicesEdition),
        typeof(WinFormsDataServicesEdition),
        typeof(WpfEditionJp),
        typeof(WinFormsEditionJp),
        typeof(StudioForXamarinJp),
        typeof(XamarinIosEditionJp),
        typeof(XamarinAndroidEditionJp),
        typeof(UwpEditionJp),
        typeof(BlazorEditionJp),
        typeof(AspNetMvcEditionJp),
        typeof(AspNetWebFormsEditionJp),
        typeof(WinUIEditionJp),
        typeof(DataServicesEditionJp),
        typeof(StudioEnterpriseEditionJp),
        typeof(StudioEnterpriseEdition)
     };

    /// <summary>
    /// Cache of the product types whose codes match ProductKeys; it is null until the first member
    /// lookup and is then reused for every later call.
    /// </summary>
    private static List<Type> _availablelicenseTypes = null;

    /// <summary>
    /// For each enabled product type, in cache order, returns the public static member of
    /// ProductLicenses&lt;type&gt; with the given name. The cache is built once from the product
    /// types in the executing assembly, then the default list, then filtered by key. Each
    /// ProductLicenses&lt;type&gt; must declare such a member, because the first match is taken
    /// without a check.
    /// </summary>
    private static MemberInfo[] GetEntryUserControlLicenseMemberInfo(string name)
    {
        if (_availablelicenseTypes == null)
        {
            var entryAssembly = Assembly.GetExecutingAssembly();

            Type[] types = null;
            // If some types fail to load, the ones that did load are kept instead of aborting the
            // scan.
            try
            {
                types = entryAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }

            // Default types are excluded here and appended next, so each appears once and after
            // the assembly's own product types.
            _availablelicenseTypes = new List<Type>(types.Where(p => p.IsSubclassOf(typeof(ProductBase)) && !DefaultC1ProductTypes.Contains(p)));

            _availablelicenseTypes.AddRange(DefaultC1ProductTypes);

            string[] productCodes = ProductKeys.Split(",;".ToCharArray());

            // Each candidate is instantiated through its public parameterless constructor only to
            // read ProductCode, which is split on commas. Unlike IsLicenseValid, keys are not
            // upper-cased here, so matching is case-sensitive. A key of SU keeps both
            // StudioEnterpriseEdition and StudioEnterpriseEditionJp, because both declare SE,SU.
            _availablelicenseTypes = _availablelicenseTypes.Where(p => productCodes.Any(pc => (p.GetConstructor(Type.EmptyTypes).Invoke(null) as ProductBase).ProductCode.Split(',').Contains(pc))).ToList();
        }

        var licenseType = typeof(ProductLicenses<>);
        var members = new MemberInfo[_availablelicenseTypes.Count];

        for (var i = 0; i < _availablelicenseTypes.Count; i++)
        {
            // Closing the generic type for each product gives every product its own set of static
            // license members.
            var genericLicenseType = licenseType.MakeGenericType(new[] { _availablelicenseTypes[i] });

            var memberInfo = genericLicenseType.GetMember(name, BindingFlags.Public | BindingFlags.Static);
            members[i] = memberInfo[0];
        }

        return members;
    }

    /// <summary>
    /// Scans the named license property of every enabled product and returns the first one that
    /// IsLicenseValid accepts. Until then it keeps the best rejected ProductActivated or
    /// ProductExpired license, preferring the ordinally greater StatusMessage, and wraps activated
    /// ones in ExpiredLicense. A TrialExpired license, or an InvalidLicense on
    /// StudioEnterpriseEdition, replaces whatever was kept and stops the scan. Returns null if
    /// nothing qualified.
    /// </summary>
    private static ILicense<ProductBase> GetC1DesignLicenseData(string name)
    {
        ILicense<ProductBase> licenseData = null;
        foreach (var memInfo in GetEntryUserControlLicenseMemberInfo(name))
        {
            // The member must be a property holding a non-null ILicense<ProductBase>, because
            // IsLicenseValid dereferences it.
            var data = (memInfo as PropertyInfo).GetValue(null) as ILicense<ProductBase>;

            ActivationState state;
            if (IsLicenseValid(data, out state))
            {
                licenseData = data;
                break;
            }
            else if (state == ActivationState.ProductActivated || state == ActivationState.ProductExpired)
            {                    
                // found out product in license key, but it is Expired.
                if (licenseData == null || string.CompareOrdinal(licenseData.StatusMessage, data.StatusMessage) < 0)
                {
                    // A license kept earlier as an ExpiredLicense reports the fixed expired
                    // message, so later comparisons are made against that text, not the wrapped
                    // license's own message.
                    licenseData = (state == ActivationState.ProductActivated) ? (ILicense<ProductBase>)new ExpiredLicense<ProductBase>(data) : data;
                }
            }
            // This is checked after the ranking above, so these states override any license kept
            // so far. StudioEnterpriseEditionJp is a separate type and does not match the is test.
            if (state == ActivationState.TrialExpired || (state == ActivationState.InvalidLicense && data.Product is StudioEnterpriseEdition))
            {
                licenseData = data;
                break;
            }
        }
        return licenseData;
    }

    internal static ILicense<ProductBase> FindDesignTimeLicense()
    {
        // Runs the same search over each product's DesignTimeLicense property and may return null.
        return GetC1DesignLicenseData("DesignTimeLicense");
    }

    internal static ILicense<ProductBase> FindRunTimeLicense()
    {
        // Runs the same search over each product's RunTimeLicense property and may return null.
        return GetC1DesignLicenseData("RunTimeLicense");
    }

    /// <summary>
    /// Searches runtime licenses with a bias toward productInfo. The first license whose Product
    /// equals it, meaning the same ProductId, is the starting result, but any valid, TrialExpired
    /// or rejected ProductActivated license found later replaces it. A valid ProductActivated
    /// license is returned at once, and the result is never null.
    /// </summary>
    internal static ILicense<ProductBase> FindRunTimeLicenseFor(ProductBase productInfo)
    {
        var licMemInfos = GetEntryUserControlLicenseMemberInfo("RunTimeLicense");
        ILicense<ProductBase> licenseData = null;
        foreach (var memInfo in licMemInfos)
        {
            var data = (memInfo as PropertyInfo).GetValue(null) as ILicense<ProductBase>;
            if (licenseData == null && data.Product.Equals(productInfo))
                licenseData = data;
            ActivationState state;
            if (IsLicenseValid(data, out state) || state == ActivationState.TrialExpired)
            {
                if (state == ActivationState.ProductActivated)
                    return data;
                licenseData = data;
            }
            else if (state == ActivationState.ProductActivated)
            {
                licenseData = data;
            }
        }
        // Nothing matched, so a NoLicense2 for the requested product is returned.
        if (licenseData == null)
        {
            licenseData = CreateNoLicense(productInfo, true);
        }
        else if (licenseData.State == ActivationState.ProductActivated)
        {
            // Valid activated licenses are returned inside the loop, so an activated result that
            // reaches this point failed IsLicenseValid and is reported as expired.
            licenseData = new ExpiredLicense<ProductBase>(licenseData);
        }

        return licenseData;
    }
    #endregion //license generating
}

/// <summary>
/// License whose LicenseKey is the status message that ComponentLicenseProvider passes to it; it
/// holds no resources, so Dispose does nothing.
/// </summary>
internal class ComponentLicense : License
{
    private string _license;

    public ComponentLicense(string licenseKey)
    {
        _license = licenseKey;
    }

    public override string LicenseKey
    {
        get { return _license; }
    }

    public override void Dispose()
    {
        return;
    }
}

/// <summary>
/// LicenseProvider that grants a ComponentLicense built from the status of an ILicense&lt;T&gt;.
/// Subclasses change its behaviour through the virtual hooks ResolveLicense, GetDefaultLicense,
/// GetFallbackLicense, NeedsActivation, RequiresExit, ExitApplication and OnLicenseNotified.
/// </summary>
internal class ComponentLicenseProvider<T> : LicenseProvider 
    where T : Product, new()
{
    #region other staff
    /// <summary>
    /// Static for each closed type ComponentLicenseProvider&lt;T&gt;; once it is set, NotifyOnce
    /// does nothing more for that T for the life of the process.
    /// </summary>
    private static LicenseNotifier _notifier;
    #endregion

    /// <summary>
    /// Gets a ComponentLicense.
    /// </summary>
    /// <param name="context">A System.ComponentModel.LicenseContext that specifies where you can use the licensed object.</param>
    /// <param name="type">A System.Type that represents the component requesting the license.</param>
    /// <param name="instance">An object that requests the license. This may be null.</param>
    /// <param name="allowExceptions">true if a System.ComponentModel.LicenseException should be thrown when the component cannot be granted a license; otherwise false.</param>
    /// <returns>A ComponentLicense.</returns>
    public sealed override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
        ILicense<T> licenseData = null;

        try
        {
            licenseData = ResolveLicense(context, type, instance);
        }
        catch(Exception ex)
        {
            // With allowExceptions false, any resolution error is swallowed and the null result
            // below makes the method return null. IO and access errors are rethrown as new
            // exceptions of the same type without a message; other errors are rethrown with their
            // stack.
            if (allowExceptions)
            {
                if (ex is System.IO.IOException)
                    throw new System.IO.IOException();
                else if (ex is System.UnauthorizedAccessException)
                    throw new System.UnauthorizedAccessException();
                else
                    throw;
            }
        }

        if (licenseData == null)
        {
            // When there is no license, a fallback license supplied by a subclass triggers the
            // notification and provides the message; otherwise a localized not-exist text naming
            // the instance type is used. A LicenseException is thrown either way, with a null
            // message when there is neither a fallback nor an instance.
            if (allowExceptions)
            {
                string licenseKey = null;
                licenseData = GetFallbackLicense();
                if (licenseData != null)
                {
                    NotifyOnce(licenseData.Product, ActivationState.NoLicense, licenseData, instance);
                    LicenseDetails licenseStatus;
                    licenseKey = LicenseResource.GetLicenseMessage(licenseData.Product, licenseData.ShowNotice, ActivationState.NoLicense, 0, out licenseStatus);
                }
                else if (instance != null)
                {
                    // The resource key depends on whether LicenseManager reports runtime or
                    // design-time use.
                    string error = LicenseManager.UsageMode == LicenseUsageMode.Runtime ? "RunNotExistBody" : "DesignNotExistBody";
                    error = LicenseResource.LicensingResourceManager.GetString(error, LicenseResource.Culture);
                    licenseKey = string.Format(error, instance.GetType().ToString());
                }
                throw new LicenseException(type, instance, licenseKey);
            }
            else
                return null;
        }

        T product = licenseData.Product;
        ActivationState state;
        string message;
        // The message from GetStatus becomes the granted license's key.
        licenseData.GetStatus(out state, out message);

        if (allowExceptions)
        {
            // Notification and exit apply only when the caller allows exceptions. With the default
            // hooks, any state other than ProductActivated notifies, and a license that shows
            // notices in any state other than ProductActivated or TrialActivated ends the process.
            if (NeedsActivation(product, state, licenseData, instance))
                NotifyOnce(product, state, licenseData, instance);

            if (licenseData.ShowNotice && RequiresExit(product, state, licenseData, instance))
                ExitApplication(product, state, licenseData, instance);
        }

        return new ComponentLicense(message);
    }

    protected virtual ILicense<T> ResolveLicense(LicenseContext context, Type type, object instance)
    {
        // The default resolution ignores context, type and instance and uses the runtime license.
        return GetDefaultLicense();
    }

    /// <summary>
    /// Get runtime license.
    /// </summary>
    protected virtual ILicense<T> GetDefaultLicense()
    {
        return ProductLicenses<T>.RunTimeLicense;
    }

    /// <summary>
    /// Creating the notifier runs OnLicenseNotified from its constructor; because _notifier stays
    /// set, the hook fires once per T.
    /// </summary>
    public virtual void NotifyOnce(T product, ActivationState state, ILicense<T> licenseData, object component)
    {
        if (_notifier == null)
            _notifier = new LicenseNotifier(this, product, state, licenseData, component);
    }

    protected virtual bool NeedsActivation(T product, ActivationState state, ILicense<T> licenseData, object component)
    {
        return state != ActivationState.ProductActivated;
    }

    protected virtual void OnLicenseNotified(T product, ActivationState state, ILicense<T> licenseData, object component)
    {
    }

    /// <summary>
    /// Returns the title, icon and body text for a license dialog. ShowNotice is passed to the
    /// resource lookups as the trial flag.
    /// </summary>
    protected Tuple<string, LicenseIcon, string> BuildLicenseMessage(T product, ActivationState state, ILicense<T> licenseData)
    {
        bool isTrialActivated = licenseData.ShowNotice;
        int daysToValidate = licenseData.GetRemainingDays();

        string title = LicenseResource.GetLicenseTitle();

        LicenseIcon icon = LicenseResource.GetLicenseIcon(state);

        string licenseKeyDetailHeader = LicenseResource.GetLicenseKeyMessage(product, isTrialActivated, state, daysToValidate);

        LicenseDetails licenseStatus;
        string licenseKeyHeader = LicenseResource.GetLicenseMessage(product, isTrialActivated, state, daysToValidate, out licenseStatus);

        string desingLicenseDetailMessageHeader = LicenseResource.GetDesignLicenseDetailMessageHeader();

        string redirectMessage = LicenseResource.GetRedirectMessage(product, isTrialActivated, state, licenseData.BaseDate, licenseData.LicenseNote, licenseData.SerialNumber);

        // The body is the detail header, a blank line, the license message, a blank line, the
        // design detail header, a dashed rule on its own line, then the redirect text; {4} is
        // Environment.NewLine.
        string licenseKeyDetailFormat = string.Format(CultureInfo.InvariantCulture, "{0}{4}{4}{1}{4}{4}{2}{4}--------------------------------------------------------------{4}{3}",
            licenseKeyDetailHeader, licenseKeyHeader, desingLicenseDetailMessageHeader, redirectMessage, Environment.NewLine);

        return new Tuple<string, LicenseIcon, string>(title, icon, licenseKeyDetailFormat);            
    }

    protected virtual bool RequiresExit(T product, ActivationState state, ILicense<T> licenseData, object instance)
    {
        return (state != ActivationState.ProductActivated && state != ActivationState.TrialActivated);
    }

    protected virtual void ExitApplication(T product, ActivationState state, ILicense<T> licenseData, object instance)
    {
        // Ends the process with exit code 0 through Environment.Exit.
        Environment.Exit(0);
    }

    /// <summary>
    /// Detects a host whose entry assembly's full name starts with UserControlTestContainer,
    /// ignoring case; returns false when there is no managed entry assembly.
    /// </summary>
    protected virtual bool IsUserControlTest()
    {
        var entryAssembly = Assembly.GetEntryAssembly();
        if (entryAssembly != null && entryAssembly.FullName.StartsWith("UserControlTestContainer", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        return false;
    }

    protected virtual ILicense<T> GetFallbackLicense()
    {
        // The default has no fallback, which makes GetLicense throw a plain LicenseException when
        // resolution returns null.
        return null;
    }

    /// <summary>
    /// Starts the license manager executable from a fixed folder under the common application data
    /// directory through the shell; does nothing if the file is absent.
    /// </summary>
    internal static void OpenLicenseManager()
    {
        string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GrapeCity", "gclm", "gclm.exe");
        if (File.Exists(file))
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = file;
            psi.UseShellExecute = true;
            Process.Start(psi);
        }
    }

    /// <summary>
    /// Exists only so that constructing it runs the provider's OnLicenseNotified hook.
    /// </summary>
    private class LicenseNotifier
    {
        public LicenseNotifier(ComponentLicenseProvider<T> provider, T product, ActivationState state, ILicense<T> licenseData, object component)
        {
            provider.OnLicenseNotified(product, state, licenseData, component);
        }
    }
}
