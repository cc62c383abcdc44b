// Stand-in for the maker's localization library (C1.Win.Localization): gives the texts of a
// strings class (RuntimeStrings, DesignStrings, ...) from the ResourceManager that class holds,
// for the culture asked or the class's UICulture, and the English default where no resource
// supplies one.
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace C1.Win.Localization
{
    /// <summary>
    /// Looks localized texts up in the resources of a strings class. A strings class is a class
    /// with a static ResourceManager property (null while no resources are given) and, optionally,
    /// a static UICulture property; nested classes share the resources of their outermost class.
    /// </summary>
    public static partial class StringsManager
    {
        /// <summary>
        /// Gets the text of a strings-class member from the accessor that asks for it (as
        /// MethodBase.GetCurrentMethod() gives it). The resource key is the member's name, preceded
        /// by the names of the nested classes below the outermost one: RuntimeStrings.NullString
        /// reads "NullString" and RuntimeStrings.Errors.RowNotInGrid reads "Errors.RowNotInGrid".
        /// Returns defaultValue when no resource supplies the text.
        /// </summary>
        public static string GetString(MethodBase method, string defaultValue)
        {
            string name = method.Name;
            if (name.StartsWith("get_", StringComparison.Ordinal))
                name = name.Substring(4);
            Type type = method.DeclaringType;
            for (Type t = type; t.DeclaringType != null; t = t.DeclaringType)
                name = t.Name + "." + name;
            return GetString(type, name, defaultValue, null);
        }

        /// <summary>
        /// Gets the text stored under key in the resources of the strings class type (or of its
        /// outermost class), for culture, or for the class's UICulture when culture is null.
        /// Returns defaultValue when no resource supplies the text.
        /// </summary>
        public static string GetString(Type type, string key, string defaultValue, CultureInfo culture)
        {
            Type stringsType = GetStringsType(type);
            ResourceManager rm = GetStaticProperty(stringsType, "ResourceManager") as ResourceManager;
            if (rm == null)
                return defaultValue;
            if (culture == null)
                culture = GetStaticProperty(stringsType, "UICulture") as CultureInfo ?? CultureInfo.CurrentUICulture;
            string text = rm.GetString(key, culture);
            return text ?? defaultValue;
        }

        // The outermost class of a nested strings class holds the resources.
        private static Type GetStringsType(Type type)
        {
            while (type.DeclaringType != null)
                type = type.DeclaringType;
            return type;
        }

        private static object GetStaticProperty(Type type, string name)
        {
            PropertyInfo pi = type.GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return pi != null ? pi.GetValue(null, null) : null;
        }
    }
}
