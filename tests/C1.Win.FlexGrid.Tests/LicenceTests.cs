using System;
using System.ComponentModel;
using System.Reflection;
using Xunit;
using static C1.Win.FlexGrid.Tests.Internals;

namespace C1.Win.FlexGrid.Tests
{
    /// <summary>
    /// The licence check as the library's own code runs it behind the stand-in, which refuses every licence.
    /// </summary>
    public class LicenceTests
    {
        static readonly Type Locator = Type("LicenseLocator");

        static object RunTimeLicenseOf(string product)
        {
            var licenses = Library.GetType("GrapeCity.Common.ProductLicenses`1", true).MakeGenericType(Type(product));
            return GetStatic(licenses, "RunTimeLicense");
        }

        static void AssertRefused(object licence, object product)
        {
            Assert.NotNull(licence);
            Assert.Equal("NoLicense", Get(licence, "State").ToString());
            Assert.Equal(product, Get(licence, "Product"));
            Assert.Null(Get(licence, "LicenseCode"));
            Assert.Null(Get(licence, "OwnerName"));
            Assert.Null(Get(licence, "SerialNumber"));
            Assert.Null(Get(licence, "LicenseNote"));
            Assert.False((bool)Get(licence, "ShowNotice"));
        }

        [Theory]
        [InlineData("WinFormsEdition")]   // among the keys: the product's own licence, refused
        [InlineData("WpfEdition")]        // not among the keys: the locator's no-licence placeholder
        public void FindRunTimeLicenseFor_GivesNoLicenceForTheProductAsked(string productType)
        {
            SetStatic(Locator, "ProductKeys", "S8");
            var product = New(productType);

            AssertRefused(Call(Locator, "FindRunTimeLicenseFor", product), product);
            // No valid or expired candidate: the product-less lookups find nothing.
            Assert.Null(Call(Locator, "FindRunTimeLicense"));
            Assert.Null(Call(Locator, "FindDesignTimeLicense"));
        }

        [Fact]
        public void ProviderGetLicense_KeyIsStatusMessage_AndProcessGoesOn()
        {
            var provider = (LicenseProvider)Activator.CreateInstance(Type("ComponentLicenseProvider`1").MakeGenericType(Type("WinFormsEdition")));
            string status = (string)Get(RunTimeLicenseOf("WinFormsEdition"), "StatusMessage");
            Assert.False(string.IsNullOrEmpty(status));

            // With allowExceptions the provider would end the process for a licence that shows a notice;
            // the refusal shows none, so both calls return here.
            foreach (bool allowExceptions in new[] { true, false })
            {
                var licence = provider.GetLicense(new LicenseContext(), typeof(object), null, allowExceptions);
                Assert.Equal(status, licence.LicenseKey);
            }
        }

        [Fact]
        public void IsLicenseValid_RefusesWithoutReadingTheProductKeys()
        {
            var product = New("WinFormsEdition");
            var productBase = Type("ProductBase");
            var refused = RunTimeLicenseOf("WinFormsEdition");
            var candidates = new[]
            {
                Tuple.Create(refused, "NoLicense"),                                                   // not activated
                Tuple.Create(Call(Locator, "CreateNoLicense", product, true), "NoLicense"),            // isValid is not read
                Tuple.Create(Activator.CreateInstance(Type("ExpiredLicense`1").MakeGenericType(productBase), refused), "ProductExpired"),
                Tuple.Create(Call(Locator, "CreateTrialLicense", product), "TrialActivated"),          // activated, but no key
            };

            // A null key list would throw if it were read: none of these licences gets that far.
            var keys = GetStatic(Locator, "ProductKeys");
            SetStatic(Locator, "ProductKeys", null);
            try
            {
                foreach (var c in candidates)
                {
                    var args = new object[] { c.Item1, null };
                    Assert.False((bool)Call(Locator, "IsLicenseValid", args));
                    Assert.Equal(c.Item2, args[1].ToString());
                }
            }
            finally
            {
                SetStatic(Locator, "ProductKeys", keys);
            }
        }

        [Fact]
        public void CreatingAGrid_AsksTheProductProvider_AndTheGridRunsBehindItsRefusal()
        {
            // the provider notes a licence that needs activation once per process: clear that note first
            var provider = Type("ComponentLicenseProvider`1").MakeGenericType(Type("WinFormsEdition"));
            var notifier = provider.GetField("_notifier", BindingFlags.Static | BindingFlags.NonPublic);
            notifier.SetValue(null, null);

            using (var host = new TestHost())
            {
                // the grid's creation asked the provider, which found the refused licence (not activated)
                Assert.NotNull(notifier.GetValue(null));
                // ... and the grid goes on working
                host.Grid[1, 1] = "runs";
                Assert.Equal("runs", host.Grid.GetDataDisplay(1, 1));
            }
        }
    }
}
