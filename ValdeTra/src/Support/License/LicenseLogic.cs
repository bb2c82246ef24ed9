using System;

namespace ValdeTra.Support.License
{
    /// <summary>
    /// Product-key licence check. The key algorithm of the shipped product is not part of this
    /// source tree, so no key can be recognised: every key is refused (Result is Invalid and
    /// IsValid is false). No key is made anywhere.
    /// </summary>
    public class LicenseLogic
    {
        public enum LicenseType { Invalid, TrialValid, PREMIUM_SHARED }
        public enum PlatformType { Android }
        public enum ApplicationType { Global }
        public enum ProductType { UniversalPlatform, ProjectPlan365Complete }
        public enum VersionType { Development }
        public enum RestrictionType { IsStandAlone }

        /// <summary>The product a key is checked against.</summary>
        public class Product
        {
            public PlatformType Platform { get; }
            public ApplicationType Application { get; }
            public ProductType ProductKind { get; }
            public VersionType Version { get; }
            public RestrictionType Restriction { get; }
            public DateTime InstallDate { get; }

            public Product(PlatformType platform, ApplicationType application, ProductType product,
                VersionType version, RestrictionType restriction, DateTime installDate)
            {
                Platform = platform;
                Application = application;
                ProductKind = product;
                Version = version;
                Restriction = restriction;
                InstallDate = installDate;
            }
        }

        private readonly string m_key;
        private readonly Product m_product;

        public LicenseLogic(string key, Product product, int options)
        {
            m_key = key;
            m_product = product;
            Result = LicenseType.Invalid;
        }

        public LicenseType Result { get; private set; }

        public bool IsValid()
        {
            return Result != LicenseType.Invalid;
        }

        public string GetKey()
        {
            return m_key;
        }

        public int DaysRemaining()
        {
            return 0;
        }

        public string GetLicenseText()
        {
            return Result.ToString();
        }
    }
}
