// Part of the stand-in for the maker's library (Velvario.MPPPCL): the licence check, which accepts no key.
namespace Velvario.MPPPCL.Support.License
{
    /// <summary>
    /// The product licence. This stand-in has no licence keys of the maker and grants no trial:
    /// no key is ever valid. Without a key the result is <see cref="LicenseType.nofile"/>, with a
    /// key it is <see cref="LicenseType.INVALID"/>; no seats and no days are granted.
    /// </summary>
    public class LicenseLogic
    {
        public LicenseLogic(string key, ProductType product, int p2)
        {
            currentProduct = product;
            Result = string.IsNullOrWhiteSpace(key) ? LicenseType.nofile : LicenseType.INVALID;
        }

        public LicenseLogic(string key, PlatformType platform, ApplicationType application, ProductType product,
            VersionType version, RestrictionType restriction, System.DateTime installDate, int p7)
            : this(key, product, p7)
        {
        }

        /// <summary>What the check found: nofile (no key given) or INVALID (the key was not accepted).</summary>
        public LicenseType Result { get; private set; }

        /// <summary>The product the licence was asked for.</summary>
        public ProductType currentProduct { get; private set; }

        /// <summary>No licence is valid.</summary>
        public bool IsValid()
        {
            return false;
        }

        /// <summary>No licence is valid, whatever the number of users.</summary>
        public bool IsValid(int users)
        {
            return false;
        }

        /// <summary>Seats granted: none.</summary>
        public int GetMaxUsers()
        {
            return 0;
        }

        /// <summary>Trial days left: none (no trial is granted).</summary>
        public int DaysRemaining()
        {
            return 0;
        }

        /// <summary>The licence type as text; with details, a sentence saying why it is not valid.</summary>
        public string GetLicenseText(bool details)
        {
            if (Result == LicenseType.nofile)
            {
                return details ? "No license: no license key has been entered." : "No license";
            }
            return details ? "Invalid license: the license key was not accepted." : "Invalid license";
        }

        public enum ApplicationType { Desktop }
        public enum LicenseType { Expiredtrial, NoActiveLicense, ServerPerSeat, Trial, SiteLicense, INVALID, nofile, noroom, MaxUsers, Unlimited }
        public enum PlatformType { Web }
        public enum ProductType { Project }
        public enum RestrictionType { EnterpriseServer, Workgroup }
        public enum VersionType { Standard }
    }
}
