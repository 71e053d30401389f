#pragma warning disable
namespace Velvario.MPPPCL.Support.License
{
    public class LicenseLogic {
        public LicenseLogic(string p0, global::Velvario.MPPPCL.Support.License.LicenseLogic.ProductType p1, int p2) { }
        public LicenseLogic(string p0, global::Velvario.MPPPCL.Support.License.LicenseLogic.PlatformType p1, global::Velvario.MPPPCL.Support.License.LicenseLogic.ApplicationType p2, global::Velvario.MPPPCL.Support.License.LicenseLogic.ProductType p3, global::Velvario.MPPPCL.Support.License.LicenseLogic.VersionType p4, global::Velvario.MPPPCL.Support.License.LicenseLogic.RestrictionType p5, System.DateTime p6, int p7) { }
        public int DaysRemaining() { throw null; }
        public string GetLicenseText(bool p0) { throw null; }
        public int GetMaxUsers() { throw null; }
        public bool IsValid() { throw null; }
        public bool IsValid(int p0) { throw null; }
        public global::Velvario.MPPPCL.Support.License.LicenseLogic.LicenseType Result { get; set; }
        public global::Velvario.MPPPCL.Support.License.LicenseLogic.ProductType currentProduct { get; set; }
        public enum ApplicationType { Desktop }
        public enum LicenseType { Expiredtrial, NoActiveLicense, ServerPerSeat, Trial, SiteLicense, INVALID, nofile, noroom, MaxUsers, Unlimited }
        public enum PlatformType { Web }
        public enum ProductType { Project }
        public enum RestrictionType { EnterpriseServer, Workgroup }
        public enum VersionType { Standard }
    }
}
