namespace TalleRex.EnterpriseServer.Base.System
{
    /// <summary>
    /// The licence settings shared by all licences (esSystem/GetLicenseCommonSettings); AutoRenew
    /// is kept in the "LicenseAutoRenew" system setting.
    /// </summary>
    public class LicenseCommonSettings
    {
        public bool AutoRenew { get; set; }
    }
}
