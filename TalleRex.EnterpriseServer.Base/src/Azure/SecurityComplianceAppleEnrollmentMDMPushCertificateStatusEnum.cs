/*
 * Apple MDM push certificate states 0 to 4; the default 0 is NotSetup.
 */
namespace TalleRex.EnterpriseServer.Base.Azure
{
    public enum SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum
    {
        NotSetup,
        Active,
        ExpiringSoon,
        Expired,
        Unknown
    }
}
