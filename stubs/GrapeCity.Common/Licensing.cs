// Stand-in for the maker's licensing library (the namespace below), which can't be had here.
// It always refuses: every licence it hands out is in the NoLicense state with no key, owner,
// serial, note or notice, whatever the product, key, setting or date.
using System;

namespace GrapeCity.Common
{
    /// <summary>
    /// The states a licence can be in.
    /// </summary>
    internal enum ActivationState
    {
        NoLicense,
        ProductActivated,
        ProductExpired,
        TrialActivated,
        TrialExpired,
        InvalidLicense
    }

    /// <summary>
    /// The icon a licence message is shown with.
    /// </summary>
    internal enum LicenseIcon
    {
        None,
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// A licence of a product. Covariant, so a licence of an edition is also a licence of its base
    /// product type.
    /// </summary>
    internal interface ILicense<out T>
    {
        T Product { get; }
        ActivationState State { get; }
        string StatusMessage { get; }
        bool CanActivate { get; }
        string LicenseCode { get; }
        string OwnerName { get; }
        string OwnerEmail { get; }
        string SerialNumber { get; }
        string LicenseNote { get; }
        bool ShowNotice { get; }
        bool IsAccepted { get; set; }
        DateTime BaseDate { get; }
        int GetRemainingDays();
        void GetStatus(out ActivationState state, out string message);
    }

    /// <summary>
    /// The licences of product T, looked up by name (LicenseLocator reads them by reflection).
    /// </summary>
    internal static class ProductLicenses<T>
        where T : Product, new()
    {
        /// <summary>
        /// Gets the run-time licence of the product: always a refusal.
        /// </summary>
        public static ILicense<T> RunTimeLicense
        {
            get { return new RefusedLicense<T>(new T()); }
        }

        /// <summary>
        /// Gets the design-time licence of the product: always a refusal.
        /// </summary>
        public static ILicense<T> DesignTimeLicense
        {
            get { return new RefusedLicense<T>(new T()); }
        }
    }

    /// <summary>
    /// The only licence this stand-in hands out: no licence, nothing to show.
    /// </summary>
    internal sealed class RefusedLicense<T> : ILicense<T>
        where T : Product
    {
        private readonly T _product;

        public RefusedLicense(T product)
        {
            _product = product;
        }

        public T Product { get { return _product; } }
        public ActivationState State { get { return ActivationState.NoLicense; } }

        public string StatusMessage
        {
            get
            {
                LicenseDetails details;
                return Resources.LicenseResource.GetLicenseMessage(_product, false, ActivationState.NoLicense, 0, out details);
            }
        }

        public bool CanActivate { get { return false; } }
        public string LicenseCode { get { return null; } }
        public string OwnerName { get { return null; } }
        public string OwnerEmail { get { return null; } }
        public string SerialNumber { get { return null; } }
        public string LicenseNote { get { return null; } }
        public bool ShowNotice { get { return false; } }

        /// <summary>
        /// Never accepted; writes are ignored.
        /// </summary>
        public bool IsAccepted { get { return false; } set { } }

        public DateTime BaseDate { get { return DateTime.MinValue; } }

        public int GetRemainingDays()
        {
            return 0;
        }

        public void GetStatus(out ActivationState state, out string message)
        {
            state = State;
            message = StatusMessage;
        }
    }

    /// <summary>
    /// The details of a licence message (handed out by GetLicenseMessage; nothing here reads them).
    /// </summary>
    internal sealed class LicenseDetails
    {
    }
}
