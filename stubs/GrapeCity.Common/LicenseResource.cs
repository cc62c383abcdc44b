// Stand-in for the maker's licensing library (the namespace below): the texts of its licence
// messages, in English only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace GrapeCity.Common.Resources
{
    /// <summary>
    /// Texts, titles and icons of licence messages.
    /// </summary>
    internal static class LicenseResource
    {
        private static readonly ResourceManager _resourceManager = new LicenseStrings();

        /// <summary>
        /// Gets the culture the texts are looked up for.
        /// </summary>
        public static CultureInfo Culture
        {
            get { return CultureInfo.CurrentUICulture; }
        }

        /// <summary>
        /// Gets the texts by name; format texts take the component's type name as {0}.
        /// </summary>
        public static ResourceManager LicensingResourceManager
        {
            get { return _resourceManager; }
        }

        public static string GetLicenseTitle()
        {
            return "License";
        }

        public static LicenseIcon GetLicenseIcon(ActivationState state)
        {
            switch (state)
            {
                case ActivationState.ProductActivated:
                    return LicenseIcon.Information;
                case ActivationState.TrialActivated:
                    return LicenseIcon.Warning;
                default:
                    return LicenseIcon.Error;
            }
        }

        public static string GetLicenseMessage(Product product, bool showNotice, ActivationState state, int remainingDays, out LicenseDetails details)
        {
            string message;
            switch (state)
            {
                case ActivationState.ProductActivated:
                    message = string.Format(CultureInfo.InvariantCulture, "{0} is licensed.", product.Name);
                    break;
                case ActivationState.TrialActivated:
                    message = string.Format(CultureInfo.InvariantCulture, "{0} runs as a trial ({1} days left).", product.Name, remainingDays);
                    break;
                case ActivationState.ProductExpired:
                    message = string.Format(CultureInfo.InvariantCulture, "The license of {0} has expired.", product.Name);
                    break;
                case ActivationState.TrialExpired:
                    message = string.Format(CultureInfo.InvariantCulture, "The trial of {0} has expired.", product.Name);
                    break;
                case ActivationState.InvalidLicense:
                    message = string.Format(CultureInfo.InvariantCulture, "The license of {0} is not valid.", product.Name);
                    break;
                default:
                    message = string.Format(CultureInfo.InvariantCulture, "No license was found for {0}.", product.Name);
                    break;
            }
            details = new LicenseDetails();
            return message;
        }

        public static string GetLicenseKeyMessage(Product product, bool showNotice, ActivationState state, int remainingDays)
        {
            return state == ActivationState.ProductActivated || state == ActivationState.TrialActivated
                ? string.Format(CultureInfo.InvariantCulture, "A license key of {0} is in use.", product.Name)
                : string.Format(CultureInfo.InvariantCulture, "No valid license key of {0} is in use.", product.Name);
        }

        public static string GetDesignLicenseDetailMessageHeader()
        {
            return "Design-time license:";
        }

        public static string GetRedirectMessage(Product product, bool showNotice, ActivationState state, DateTime baseDate, string licenseNote, string serialNumber)
        {
            return string.IsNullOrEmpty(serialNumber)
                ? string.Format(CultureInfo.InvariantCulture, "Get a license of {0} to use it.", product.Name)
                : string.Format(CultureInfo.InvariantCulture, "Serial number: {0}. {1}", serialNumber, licenseNote);
        }

        /// <summary>
        /// The named texts, the same for every culture.
        /// </summary>
        private sealed class LicenseStrings : ResourceManager
        {
            private static readonly Dictionary<string, string> _strings = new Dictionary<string, string>
            {
                { "RunNotExistBody", "No run-time license was found for {0}." },
                { "DesignNotExistBody", "No design-time license was found for {0}." },
            };

            /// <summary>
            /// This override ignores the culture argument. A name in the table gives its text, and
            /// any other name gives null. The base ResourceManager instead looks names up in
            /// resource sets for each culture and falls back to the neutral resources.
            /// </summary>
            public override string GetString(string name, CultureInfo culture)
            {
                string text;
                return _strings.TryGetValue(name, out text) ? text : null;
            }
        }
    }
}
