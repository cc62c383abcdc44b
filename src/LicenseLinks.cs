/// <summary>
/// Holds fixed web addresses as read-only static properties with no state; each getter returns the
/// same literal on every call, and GetStartedUrl and GetStartedAltUrl return identical strings.
/// </summary>
internal static class LicenseLinks
{
    public static string GetStartedUrl { get { return "https://developer.vendor.example/product/get-started/"; } }
    public static string GetStartedAltUrl { get { return "https://developer.vendor.example/product/get-started/"; } }
    public static string PricingUrl { get { return @"http://developer.vendor.example/product/pricing"; } }
    public static string LicenseOverviewUrl { get { return @"http://developer.vendor.example/product/docs/license/online-license/overview.html"; } }
    public static string FaqUrl { get { return "https://developer.vendor.example/sales/product-faq/"; } }
}
