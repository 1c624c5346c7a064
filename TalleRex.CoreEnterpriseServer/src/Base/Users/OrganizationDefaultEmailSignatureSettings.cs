/*
 * Static defaults: user control allowed and signature ID zero.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Users
{
    public static class OrganizationDefaultEmailSignatureSettings
    {
        public static readonly bool AllowUserControl = true;
        public static readonly int SignatureId = 0;
    }
}
