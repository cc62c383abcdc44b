/*
 * ApplyResources passes the name of CultureInfo.CurrentCulture, the formatting culture rather than
 * the UI culture, to ApplyResourcesForCulture along with the four tables unchanged.
 */
using System.Collections;
using System.Globalization;

internal class LocalizationResources
{
    internal static void ApplyResources(Hashtable first, Hashtable second, Hashtable third, Hashtable fourth)
    {
        ApplyResourcesForCulture(first, second, third, fourth, CultureInfo.CurrentCulture.Name);
    }

    internal static void ApplyResourcesForCulture(Hashtable first, Hashtable second, Hashtable third, Hashtable fourth, string culture)
    {
    }
}
